/*
 * Invokes a parameterless event on every physics step that this object keeps colliding; no
 * Collision data is passed on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class OnCollisionStayEvent : MonoBehaviour
    {
        [Warning("Allocation Warning!")]
        public UnityEvent onCollisionStay;

        void OnCollisionStay()
        {
            if (onCollisionStay != null) {
                onCollisionStay.Invoke();
            }
        }
    }
}
