using UnityEngine;

namespace Skeletomb
{
    public class OnTriggerEnterEvent : MonoBehaviour
    {
        public ColliderEvent onTriggerEnter;

        /// <summary>
        /// Default -1 is Everything; any other mask filters by the other collider's layer, not this
        /// one's.
        /// </summary>
        [Warning("Allocates Memory")]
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
    }
}
