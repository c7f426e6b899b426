/*
 * Swings its object back and forth along Direction in a sine wave around its starting local
 * position. Start fixes the cycle length, an optional random phase and the start time, then runs
 * Update once so the object is placed before the first frame. Update moves an attached Rigidbody
 * through MovePosition and otherwise sets localPosition directly.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class OscillatingMovement : MonoBehaviour, INotBatchable
    {
        [RangeAttribute(0.01f, 10)]
        public float CycleDuration = 1f;

        [RangeAttribute(0, 10)]
        public float RandomDurationRange;

        public Vector3 Direction = Vector3.right;
        public float Radius = 2f;
        public bool RandomCycleOffset;

        float cycleOffset;
        float cycleSeconds = 1f;
        Vector3 startPosition;
        float startTimestamp;
        public bool LocalDirection = false;

        Rigidbody attachedRigidBody;

        void Start()
        {
            this.attachedRigidBody = GetComponent<Rigidbody>();
            this.startPosition = transform.localPosition;
            // Each instance gets its own period between CycleDuration and CycleDuration +
            // RandomDurationRange, so groups of movers drift out of step.
            this.cycleSeconds = CycleDuration + Random.value * RandomDurationRange;

            if (RandomCycleOffset)
            {
                // A random phase in radians, so the object can start anywhere in its swing.
                this.cycleOffset = Random.Range(0f, Mathf.PI * 2);
            }

            this.startTimestamp = Time.timeSinceLevelLoad;

            Update();
        }

        void Update()
        {
            // The offset is Radius times a sine with period cycleSeconds. With 2 s and no phase
            // offset, 0.5 s after Start the offset is the full Radius along Direction.
            Vector3 adjust = Direction * (Mathf.Sin((Time.timeSinceLevelLoad - this.startTimestamp) * Mathf.PI * 2 / this.cycleSeconds + this.cycleOffset) * Radius);
            if (LocalDirection)
            {
                // TransformVector applies the object's own rotation and scale to the offset.
                adjust = this.transform.TransformVector(adjust);
            }

            if (attachedRigidBody != null)
            {
                Vector3 targetPosition = this.startPosition + adjust;
                Transform parent = this.transform.parent;
                if (parent != null)
                {
                    // MovePosition takes a world position, so the local start plus offset is
                    // converted through the parent.
                    targetPosition = parent.TransformPoint(targetPosition);
                }
                attachedRigidBody.MovePosition(targetPosition);
            }
            else
            {
                transform.localPosition = this.startPosition + adjust;
            }
        }

    }
}
