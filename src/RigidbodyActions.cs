/*
 * Sets the linear or angular velocity of the Rigidbody on this object from events, in world space
 * or in this object's local space.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyActions : MonoBehaviour
    {
        Rigidbody attachedRigidBody;

        void OnEnable()
        {
            attachedRigidBody = GetComponent<Rigidbody>();
        }

        public void SetVelocity(Vector3 velocity)
        {
            attachedRigidBody.velocity = velocity;
        }

        public void SetLocalVelocity(Vector3 velocity)
        {
            // TransformDirection rotates the vector by this object's rotation and ignores its
            // scale, so (0,0,1) becomes its forward direction.
            attachedRigidBody.velocity = transform.TransformDirection(velocity);
        }

        public void SetAngularVelocity(Vector3 angularVelocity)
        {
            attachedRigidBody.angularVelocity = angularVelocity;
        }
    }
}
