/*
 * Drives a rigidbody back and forth along one world axis at a random constant speed, reversing
 * when it strikes a near-vertical surface head-on. OnEnable picks the speed and starting
 * direction. FixedUpdate rewrites the velocity each physics step, keeping the rigidbody's own
 * vertical component and removing yaw. OnCollisionEnter flips the shared reverse flag.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(Rigidbody))]
    public class PhysicalPuck : MonoBehaviour
    {
        public Axis MovementAxis;
        [Range(0.1f, 20f)]
        public float MinSpeed = 3f;
        [Range(0.1f, 20f)]
        public float MaxSpeed = 3f;
        public AudioClip BounceSound;
        public BoxCollider BounceCollider;

        float Speed = 1f;
        bool reverse;
        Rigidbody attachedRigidbody;

        void OnEnable()
        {
            if (BounceCollider == null)
                BounceCollider = GetComponentInChildren<BoxCollider>();

            attachedRigidbody = GetComponent<Rigidbody>();
            // The float overload includes both ends, so with the defaults of 3 and 3 the speed is
            // exactly 3.
            Speed = Random.Range(MinSpeed, MaxSpeed);

            // The integer overload excludes 2, giving 0 or 1, so each direction has an even
            // chance.
            reverse = Random.Range(0, 2) == 0;
        }

        /// <summary>
        /// Any MovementAxis value other than X, Y or Z leaves the direction at zero.
        /// </summary>
        Vector3 GetMoveDirection()
        {
            Vector3 moveDirection = Vector3.zero;
            switch (MovementAxis)
            {
                case Axis.X:
                    moveDirection = (reverse) ? Vector3.left : Vector3.right;
                    break;
                case Axis.Y:
                    moveDirection = (reverse) ? Vector3.down : Vector3.up;
                    break;
                case Axis.Z:
                    moveDirection = (reverse) ? Vector3.back : Vector3.forward;
                    break;
            }
            return moveDirection;
        }

        void FixedUpdate()
        {
            if (BounceCollider == null)
                return;

            Vector3 moveDirection = GetMoveDirection();

            Vector3 velocity = moveDirection * Speed;
            // The rigidbody's current vertical velocity replaces the computed y, so gravity and
            // falls carry over between steps.
            velocity.y = attachedRigidbody.velocity.y;

            attachedRigidbody.velocity = velocity;

            // Zeroing yaw angle and yaw spin lets the body tip on the other axes but never turn
            // away from its path.
            Vector3 angles = transform.eulerAngles;
            angles.y = 0f;
            transform.eulerAngles = angles;

            Vector3 angularVelocity = attachedRigidbody.angularVelocity;
            angularVelocity.y = 0f;
            attachedRigidbody.angularVelocity = angularVelocity;
        }

        void OnCollisionEnter(Collision collision)
        {
            Vector3 moveDirection = GetMoveDirection();
            foreach (ContactPoint point in collision.contacts)
            {
                // Only contacts whose normal is within about 5.7 degrees of horizontal count as
                // walls, and only when that wall faces against the motion within 60 degrees. The
                // return ensures several contacts in one collision flip direction once, not back
                // again.
                if (Mathf.Abs(Vector3.Dot(point.normal, Vector3.up)) < 0.1f)
                {
                    if (Vector3.Dot(moveDirection, point.normal) < -0.5f)
                    {
                        reverse = !reverse;
                        return;
                    }
                }
            }
        }
    }
}
