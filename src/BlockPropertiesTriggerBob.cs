/*
 * Makes a Bobber bob each time a character steps onto the block on the same object.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(BlockProperties))]
    public class BlockPropertiesTriggerBob : MonoBehaviour
    {
        public Bobber Bob;

        void Awake()
        {
            // A Bobber assigned in the inspector takes priority; otherwise one on this object is
            // used, and Bob stays null if there is none.
            if (Bob == null) {
                Bob = GetComponent<Bobber>();
            }
            BlockProperties blockProperties = GetComponent<BlockProperties>();
            if (blockProperties != null) {
                blockProperties.OnSteppedOn += _OnSteppedOn;
            }
        }

        void _OnSteppedOn(Character character)
        {
            // Make sure a bobber has been configured
            if (Bob != null) {
                Bob.TriggerBob();
            }
        }
    }
}
