/*
 * Applies one shadow casting mode to every Renderer on a passed GameObject and its children; by
 * default GetComponentsInChildren skips inactive children.
 */
using UnityEngine;

namespace Skeletomb
{
    public class SetSpawnedShadows : MonoBehaviour
    {
        public UnityEngine.Rendering.ShadowCastingMode ShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

        public void SetProperties(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null) {
                foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>()) {
                    rend.shadowCastingMode = ShadowCastingMode;
                }
            }
        }
    }
}
