/*
 * Tracks this object's smoothed velocity every frame. It then gives that velocity, capped and plus
 * a share of the last damage velocity, to every Rigidbody of a passed GameObject.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class SetSpawnedVelocity : MonoBehaviour
    {
        Vector3 lastPositionA = Vector3.zero;
        Vector3 lastPositionB = Vector3.zero;

        Vector3 velocity = Vector3.zero;

        [Range(0.1f, 10)]
        public float maxVelocity = 5;

        [Range(0, 1)]
        public float DamageVelocityRatio = 1;

        void OnEnable()
        {
            lastPositionA = transform.position;
        }

        void LateUpdate()
        {
            float deltaTime = Time.deltaTime;
            // A zero deltaTime, as when paused, is skipped to avoid dividing by zero. Each frame
            // moves a third of the way toward the new estimate: for example, 0.1 moved in 0.02 s
            // gives 5, so a body at rest gets a velocity of 1.65.
            if (deltaTime > 0) {
                lastPositionB = lastPositionA;
                lastPositionA = transform.position;
                velocity = Vector3.Lerp(velocity, (lastPositionA - lastPositionB) / deltaTime, 0.33f);
            }
        }

        public void SetVelocity(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null) {
                Vector3 damageVelocity = Vector3.zero;
                if (DamageVelocityRatio > 0) {
                    Health health = GetComponentInParent<Health>();
                    if (health != null) {
                        damageVelocity = health.LastDamageVelocity * DamageVelocityRatio;
                    }
                }
                // For example, a velocity of (10,0,0) with maxVelocity 5 becomes (5,0,0), and
                // damage of (0,2,0) at ratio 0.5 adds (0,1,0) for a result of (5,1,0). The result
                // is stored back, so later smoothing starts from it.
                velocity = velocity.normalized * Mathf.Min(velocity.magnitude, maxVelocity) + damageVelocity;
                foreach (Rigidbody body in gameObject.GetComponentsInChildren<Rigidbody>()) {
                    body.velocity = velocity;
                }
            }
        }
    }
}
