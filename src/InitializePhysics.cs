/*
 * On every enable, sets the attached Rigidbody's linear and angular velocity from configured
 * local-space values, adding a random extra amount on each axis.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    [RequireComponent(typeof(Rigidbody))]
    public class InitializePhysics : MonoBehaviour
    {
        public Vector3 Velocity = Vector3.zero;
        public Vector3 RandomVelocity = Vector3.zero;
        public Vector3 AngularVelocity = Vector3.zero;

        private Rigidbody attachedRigidbody;

        void OnEnable()
        {
            Vector3 vel = this.Velocity;
            // Random.value lies in 0..1, so each axis gains between 0 and its RandomVelocity
            // component: Velocity.y 2 with RandomVelocity.y 3 gives 2 to 5.
            vel.x += (Random.value) * this.RandomVelocity.x;
            vel.y += (Random.value) * this.RandomVelocity.y;
            vel.z += (Random.value) * this.RandomVelocity.z;

            attachedRigidbody = GetComponent<Rigidbody>();
            // Values are given in the object's local frame and converted to world space, so a
            // rotated spawn launches along its own facing.
            attachedRigidbody.velocity = transform.TransformDirection(vel);
            attachedRigidbody.angularVelocity = transform.TransformDirection(this.AngularVelocity);
        }
    }
}
