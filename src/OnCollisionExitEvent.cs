/*
 * Invokes a parameterless event whenever this object stops colliding; the callback omits its
 * Collision argument, so no contact data is passed on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class OnCollisionExitEvent : MonoBehaviour
    {
        [Warning("Allocation Warning!")]
        public UnityEvent onCollisionExit;

        void OnCollisionExit()
        {
            if (onCollisionExit != null) {
                onCollisionExit.Invoke();
            }
        }
    }
}
