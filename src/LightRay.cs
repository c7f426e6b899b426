/*
 * On Start, aims and stretches the Visuals child along the first directional light's forward, or
 * along its own forward when UseLightDirection is off. Visuals is hidden when no directional light
 * exists, or when a sphere cast along the beam hits something more than 1 unit from this object.
 */
using System.Linq;
using UnityEngine;
using Rendering = UnityEngine.Rendering;

namespace Skeletomb
{
    public class LightRay : MonoBehaviour, INotBatchable
    {
        public Transform Visuals;

        [Range(1.0f, 100.0f)]
        public float Length = 25.0f;

        public bool UseLightDirection = true;

        Light DirectionalLight
        {
            get
            {
                var lights = Light.GetLights(LightType.Directional, -1);
                return lights.Length > 0 ? lights[0] : null;
            }
        }

        void Start()
        {
            var direction = Visuals.forward;
            if (UseLightDirection)
            {
                var light = DirectionalLight;
                if (light == null)
                {
                    Visuals.gameObject.SetActive(false);
                    return;
                }
                direction = light.transform.forward;
            }

            var rotation = Quaternion.LookRotation(direction);
            // Dividing by the vertical component lengthens the offset for shallow beams. For
            // example, y = -0.5 gives 1. The 0.001 floor caps the offset at 500 for a horizontal
            // direction.
            var offsetLength = 0.5f / Mathf.Max(0.001f, Mathf.Abs(direction.y));
            var origin = direction * offsetLength;
            var end = -direction * Length;

            Visuals.localPosition = origin;
            Visuals.localRotation = rotation;
            // The Z scale spans both the beam length and the offset.
            Visuals.localScale = new Vector3(0.99f, 0.99f, Length + offsetLength);

            // The ray starts one local unit behind Visuals' origin, converted to world space.
            var ray = new Ray(Visuals.TransformPoint(Vector3.back), Visuals.forward);
            var distance = (origin - end).magnitude;
            Visuals.gameObject.SetActive(true);
            RaycastHit hitInfo;
            // Uses the level mask when a LayerManager exists, otherwise all layers (-1).
            if (Physics.SphereCast(ray, 0.45f, out hitInfo, distance, Singleton<LayerManager>.Instance != null ? Singleton<LayerManager>.Instance.LevelMask.value : -1))
            {
                if ((hitInfo.point - transform.position).magnitude > 1.0f)
                {
                    Visuals.gameObject.SetActive(false);
                }
            }
        }
    }
}
