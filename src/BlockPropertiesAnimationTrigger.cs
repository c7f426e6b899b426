/*
 * Sets an animation trigger when a character steps onto the block on the same object, gated by
 * whether the block counts as a trap.
 */
using SolvoRix;
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(BlockProperties))]
    public class BlockPropertiesAnimationTrigger : MonoBehaviour
    {
        public AnimationActions OnSteppedOn;
        public bool IsTrap;
        public string Trigger = "Trigger";

        void Awake()
        {
            BlockProperties blockProperties = GetComponent<BlockProperties>();
            if (blockProperties != null) {
                blockProperties.OnSteppedOn += _OnSteppedOn;
            }
        }

        void _OnSteppedOn(Character character)
        {
            // Make sure we match the trap conditions
            if (!IsTrap || character.CanTriggerTraps) {
                // Non-trap blocks fire for any character, while trap blocks fire only for
                // characters whose CanTriggerTraps is set.
                OnSteppedOn.SetTrigger(Trigger);
            }
        }
    }
}
