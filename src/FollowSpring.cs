/*
 * Plain spring that chases a moving target. Each Update call pulls velocity toward the target by
 * Stiffness, damps it and integrates position. Offset reports how far the spring lags behind the
 * last target.
 */
using UnityEngine;

namespace Skeletomb
{
    public class FollowSpring
    {
        /// <summary>
        /// The constructor assigns Stiffness and Dampening without clamping, so values outside 0..1
        /// are accepted.
        /// </summary>
        [RangeAttribute(0, 1)]
        public float Stiffness = 0.5f;

        [RangeAttribute(0, 1)]
        public float Dampening = 0.1f;

        public FollowSpring(Vector3 position, float Stiffness, float Dampening)
        {
            this.position = position;
            this.Stiffness = Stiffness;
            this.Dampening = Dampening;
            this.velocity = Vector3.zero;
        }

        public Vector3 Offset
        {
            get { return position - targetPosition; }
        }

        public void Update(Vector3 newTarget)
        {
            // Stiffness and Dampening are applied once per call, not scaled by deltaTime; only the
            // position step uses deltaTime.
            Vector3 acceleration = (newTarget - position);
            velocity += acceleration * Stiffness;
            velocity *= (1 - Dampening);

            targetPosition = newTarget;
            // For the first three calls the spring snaps to the target with zero velocity, so it
            // starts settled instead of swinging in from its constructed position.
            if (frameCountdown <= 0)
            {
                position += velocity * Time.deltaTime;
            }
            else
            {
                frameCountdown--;
                position = targetPosition;
                velocity = Vector3.zero;
            }
        }

        /// <summary>
        /// Snaps to the last target given to Update and stops all motion. Before any Update call,
        /// that target is zero.
        /// </summary>
        public void SkipAnimation()
        {
            position = targetPosition;
            velocity = Vector3.zero;
        }

        private Vector3 position = Vector3.zero;
        private Vector3 targetPosition = Vector3.zero;
        private Vector3 velocity = Vector3.zero;
        private int frameCountdown = 3;
    }
}
