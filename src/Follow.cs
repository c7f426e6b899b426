/*
 * Each LateUpdate, eases this object toward Target while keeping the offset it had from Target at
 * Start, moving only on the axes Constraint allows.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class Follow : MonoBehaviour, INotBatchable
    {
        public Transform Target;
        public Vector3 Constraint = Vector3.forward;
        public float Speed = 5f;
        private Vector3 targetDelta = Vector3.zero;

        void Start()
        {
            if (Target)
            {
                // The offset taken here stays fixed. If Target is assigned after Start, the offset
                // stays zero and the object converges onto Target itself.
                targetDelta = Target.position - transform.position;
            }
        }

        void LateUpdate()
        {
            if (!Target)
            {
                return;
            }

            var vectorToTarget = Target.position - transform.position;
            var finalVector = vectorToTarget - targetDelta;

            // Constraint scales each axis. The default forward keeps only z, so the object trails
            // along z and holds its x and y.
            finalVector.x *= Constraint.x;
            finalVector.y *= Constraint.y;
            finalVector.z *= Constraint.z;

            // Clamp01 keeps the step from overshooting: Speed 5 with a 0.02 s frame moves a tenth
            // of the remaining gap.
            Vector3 step = finalVector * Mathf.Clamp01(Time.deltaTime * Speed);
            transform.position = transform.position + step;
        }
    }
}
