/*
 * Invokes a parameterless event whenever this object starts colliding; the callback omits its
 * Collision argument, so no contact data is passed on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class OnCollisionEnterEvent : MonoBehaviour
    {
        [Warning("Allocation Warning!")]
        public UnityEvent onCollisionEnter;

        void OnCollisionEnter()
        {
            if (onCollisionEnter != null) {
                onCollisionEnter.Invoke();
            }
        }
    }
}
