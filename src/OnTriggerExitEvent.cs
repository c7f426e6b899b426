using UnityEngine;

namespace Skeletomb
{
    public class OnTriggerExitEvent : MonoBehaviour
    {
        public ColliderEvent onTriggerExit;

        [Warning("Allocates Memory")]
        public LayerMask Mask = -1;

        bool MatchesMask(Collider collider)
        {
            // Only test the mask if it's been set to anything but "Everything"
            return Mask == -1 || Mask.ContainsLayer(collider.gameObject.layer);
        }

        /// <summary>
        /// Filtering uses the other collider's layer; with the default -1 mask every exit is
        /// forwarded.
        /// </summary>
        void OnTriggerExit(Collider collider)
        {
            if (MatchesMask(collider) && onTriggerExit != null) {
                onTriggerExit.Invoke(collider);
            }
        }
    }
}
