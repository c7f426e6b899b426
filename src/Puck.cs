/*
 * Moves an object along one axis with raycasts against the solid layer mask instead of physics
 * forces. Each LateUpdate, a forward ray from the collider center stops the object at walls and
 * reverses it, counting rapid repeat hits. A downward ray from above the collider bottom seats it
 * on the ground and launches a vertical bounce; without ground, gravity builds after a few frames.
 * Movement goes through the rigidbody when one exists, otherwise the transform. The object
 * destroys itself after falling below y = -100 or bouncing too quickly, raising OnKill first.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class Puck : MonoBehaviour, INotBatchable
    {
        public Axis MovementAxis;
        [Range(0f, 10f)]
        public float BounceVelocity = 0f;
        [Range(0f, 10f)]
        public float RandomBounceVelocity = 0f;
        [Range(0.1f, 20f)]
        public float MinSpeed = 3f;
        [Range(0.1f, 20f)]
        public float MaxSpeed = 3f;
        [Range(0.25f, 1f)]
        public float ScanHeight;
        [Range(0f, 1f)]
        public float GravityRatio = 1f;
        public Vector3 MovementRotation = Vector3.zero;
        public AudioClip BounceSound;
        public Collider BounceCollider;
        public UnityEvent OnKill;

        float Speed = 1f;
        bool reverse;
        float VelocityY;
        Rigidbody attachedRigidBody;
        /// <summary>
        /// Consecutive frames without ground under the puck; reset on every ground hit.
        /// </summary>
        int airCounter;
        float lastBounceTime;
        /// <summary>
        /// Wall hits in a row that each came within 0.25 seconds of the previous hit.
        /// </summary>
        int quickBounceCounter;

        void OnEnable()
        {
            if (BounceCollider == null)
                BounceCollider = GetComponentInChildren<Collider>();

            // Speed and starting direction are re-rolled every time the object is enabled.
            Speed = Random.Range(MinSpeed, MaxSpeed);
            reverse = Random.Range(0, 2) == 0;
            attachedRigidBody = GetComponent<Rigidbody>();
        }

        void LateUpdate()
        {
            if (BounceCollider == null)
                return;

            Bounds ColliderBounds = BounceCollider.bounds;
            Vector3 sweepDirection = Vector3.zero;

            switch (MovementAxis)
            {
                case Axis.X:
                    sweepDirection = (reverse) ? Vector3.left : Vector3.right;
                    break;
                case Axis.Y:
                    sweepDirection = (reverse) ? Vector3.down : Vector3.up;
                    break;
                case Axis.Z:
                    sweepDirection = (reverse) ? Vector3.back : Vector3.forward;
                    break;
            }

            Vector3 moveBy = sweepDirection * (Speed * Time.deltaTime);

            Vector3 center = ColliderBounds.center;
            // Destroy takes effect at the end of the frame, so the rest of this update still runs.
            if (center.y < -100)
                Kill();

            Vector3 size = ColliderBounds.size;
            Vector3 leadingEdge = center + sweepDirection.Multiply(size) * 0.5f;
            float rayLength = (leadingEdge - center).magnitude;

            Ray ray = new Ray(center, sweepDirection);

            RaycastHit raycastHit;
            if (Physics.Raycast(ray, out raycastHit, rayLength, Singleton<LayerManager>.Instance.SolidMask))
            {
                Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.red, 0.5f);
                // Pulls the step back by the overshoot, so the net move is the nominal step minus
                // how far the leading edge passed the hit point.
                moveBy += (raycastHit.point - leadingEdge);
                reverse = !reverse;

                // Hits at 0, 0.1, 0.2 and 0.3 seconds push the counter to 1, 2 and 3, and the
                // fourth hit kills. One slower gap resets the count.
                if (Time.timeSinceLevelLoad - lastBounceTime < 0.25f)
                {
                    quickBounceCounter++;
                    if (quickBounceCounter >= 3)
                    {
                        Kill();
                    }
                }
                else
                {
                    quickBounceCounter = 0;
                }

                lastBounceTime = Time.timeSinceLevelLoad;

                if (BounceSound != null)
                    AudioManager.PlaySoundEffect(BounceSound,1f);
            }
            else
            {
                Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.red, 0.5f);
            }

            // The ground ray starts ScanHeight above the collider bottom and reaches 0.01 below
            // it. With ScanHeight 0.5 and a hit at 0.3, the ground is 0.2 above the bottom, so the
            // puck is lifted 0.2.
            ray.origin += Vector3.up * (ScanHeight - size.y / 2f);
            ray.direction = Vector3.down;
            rayLength = ScanHeight + 0.01f;
            if (Physics.Raycast(ray, out raycastHit, rayLength, Singleton<LayerManager>.Instance.SolidMask))
            {
                Debug.DrawLine(ray.origin, ray.origin + ray.direction * raycastHit.distance, Color.yellow, 0.5f);
                // Re-rolled on every grounded frame; with both bounce values at 0 the puck simply
                // rides the ground.
                VelocityY = BounceVelocity + Random.value * RandomBounceVelocity;
                moveBy.y += ScanHeight - raycastHit.distance;
                airCounter = 0;
            }
            else
            {
                Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.blue, 0.5f);
                // Gravity only starts after more than three ungrounded frames in a row, so brief
                // gaps do not start a fall.
                airCounter++;
                if (airCounter > 3)
                    VelocityY += Physics.gravity.y * GravityRatio * Time.deltaTime;
            }

            moveBy.y += VelocityY * Time.deltaTime;

            if (attachedRigidBody != null)
            {
                attachedRigidBody.MovePosition(attachedRigidBody.position + moveBy);
                if (MovementRotation != Vector3.zero)
                {
                    // Rotation depends on world x position, not on the travel axis:
                    // MovementRotation (0, 0, -90) at x = 2 gives -180 degrees about z.
                    attachedRigidBody.MoveRotation(Quaternion.Euler(MovementRotation * transform.position.x));
                }
            }
            else
            {
                transform.position += moveBy;
                if (MovementRotation != Vector3.zero)
                {
                    transform.eulerAngles = MovementRotation * transform.position.x;
                }
            }
        }

        void Kill()
        {
            // Listeners run before the object is destroyed.
            if (OnKill != null)
                OnKill.Invoke();
            Destroy(gameObject);
        }
    }
}
