/*
 * Polls the Rigidbody on this object each frame and raises OnSleep when the body goes from awake
 * to sleeping.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyEvents : MonoBehaviour
    {
        Rigidbody attachedRigidBody;
        bool wasSleeping;
        public ComponentEvent OnSleep;

        void OnEnable()
        {
            attachedRigidBody = GetComponent<Rigidbody>();
            // Reading the sleep state on enable stops an object that is already asleep from firing
            // at once.
            wasSleeping = attachedRigidBody.IsSleeping();
        }

        void Update()
        {
            bool isSleeping = attachedRigidBody.IsSleeping();
            if (isSleeping != wasSleeping) {
                if (isSleeping) {
                    FireOnSleep();
                }
                wasSleeping = isSleeping;
            }
        }

        /// <summary>
        /// Public so other events can raise OnSleep directly; it passes the Rigidbody as the
        /// component argument.
        /// </summary>
        public void FireOnSleep()
        {
            if (OnSleep != null) {
                OnSleep.Invoke(attachedRigidBody);
            }
        }
    }
}
