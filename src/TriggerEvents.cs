/*
 * Forwards trigger enter, exit and stay callbacks, with the other collider, to inspector events.
 * It ignores colliders whose object's layer is outside Mask.
 */
using UnityEngine;

namespace Skeletomb
{
    public class TriggerEvents : MonoBehaviour
    {
        public ColliderEvent onTriggerEnter;
        public ColliderEvent onTriggerExit;
        public ColliderEvent onTriggerStay;

        [Warning("Allocates Memory?")]
        public LayerMask Mask = -1;

        bool MatchesMask(Collider collider)
        {
            // Only test the mask if it's been set to anything but "Everything"
            return Mask == -1 || Mask.ContainsLayer(collider.gameObject.layer);
        }

        void OnTriggerEnter(Collider collider)
        {
            if (MatchesMask(collider) && onTriggerEnter != null) {
                onTriggerEnter.Invoke(collider);
            }
        }

        void OnTriggerExit(Collider collider)
        {
            if (MatchesMask(collider) && onTriggerExit != null) {
                onTriggerExit.Invoke(collider);
            }
        }

        /// <summary>
        /// Stay runs on every physics step while the colliders overlap, so its listeners run far
        /// more often than those for enter or exit.
        /// </summary>
        void OnTriggerStay(Collider collider)
        {
            if (MatchesMask(collider) && onTriggerStay != null) {
                onTriggerStay.Invoke(collider);
            }
        }
    }
}
