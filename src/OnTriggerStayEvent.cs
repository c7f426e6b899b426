/*
 * Invokes an event with the other collider on every physics step that collider stays inside this
 * trigger, provided its layer is in Mask.
 */
using UnityEngine;

namespace Skeletomb
{
    public class OnTriggerStayEvent : MonoBehaviour
    {
        public ColliderEvent onTriggerStay;

        [Warning("Allocates Memory")]
        public LayerMask Mask = -1;

        /// <summary>
        /// -1 sets every layer bit, so the default Mask accepts all layers without calling
        /// ContainsLayer.
        /// </summary>
        bool MatchesMask(Collider collider)
        {
            return Mask == -1 || Mask.ContainsLayer(collider.gameObject.layer);
        }

        void OnTriggerStay(Collider collider)
        {
            if (MatchesMask(collider) && onTriggerStay != null) {
                onTriggerStay.Invoke(collider);
            }
        }
    }
}
