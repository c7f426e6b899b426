/*
 * Sets the local scale of a passed GameObject or Transform to Scale.
 */
using UnityEngine;

namespace Skeletomb
{
    public class ScaleObjectAction : MonoBehaviour
    {
        public Vector3 Scale = Vector3.one;

        public void ScaleObject(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null) {
                gameObject.transform.localScale = Scale;
            }
            else {
                // Any other Object type, or null, is ignored.
                Transform scaledTransform = obj as Transform;
                if (scaledTransform != null) {
                    scaledTransform.localScale = Scale;
                }
            }
        }
    }
}
