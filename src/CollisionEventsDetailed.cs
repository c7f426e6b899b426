/*
 * Forwards this object's collision enter, exit and stay callbacks, with their Collision data, to
 * inspector events. It drops any collision whose other object is on a layer outside Mask.
 */
using UnityEngine;

namespace Skeletomb
{
    public class CollisionEventsDetailed : MonoBehaviour
    {
        public CollisionEvent onCollisionEnter;
        public CollisionEvent onCollisionExit;
        public CollisionEvent onCollisionStay;

        [Warning("Allocation Warning!")]
        public LayerMask Mask = -1;

        /// <summary>
        /// As an int, -1 has every layer bit set, so the default Mask passes all layers; the layer
        /// tested is that of collision.gameObject.
        /// </summary>
        bool MatchesMask(Collision collision)
        {
            // Only test the mask if it's been set to anything but "Everything"
            return Mask == -1 || Mask.ContainsLayer(collision.gameObject.layer);
        }

        void OnCollisionEnter(Collision collision)
        {
            if (MatchesMask(collision) && onCollisionEnter != null) {
                onCollisionEnter.Invoke(collision);
            }
        }

        void OnCollisionExit(Collision collision)
        {
            if (MatchesMask(collision) && onCollisionExit != null) {
                onCollisionExit.Invoke(collision);
            }
        }

        void OnCollisionStay(Collision collision)
        {
            if (MatchesMask(collision) && onCollisionStay != null) {
                onCollisionStay.Invoke(collision);
            }
        }
    }
}
