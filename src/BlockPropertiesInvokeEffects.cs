/*
 * Runs the configured effect lists when a character steps on or off the block on the same object,
 * either at that character or with no target. The component subscribes in Awake and then disables
 * itself. The handlers are delegates held by the BlockProperties events, so they keep running
 * while this component is disabled.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(BlockProperties))]
    public class BlockPropertiesInvokeEffects : MonoBehaviour
    {
        public EffectAction[] OnSteppedOn;
        public EffectAction[] OnSteppedOff;

        public bool AtCharacter;

        void Awake()
        {
            BlockProperties blockProperties = GetComponent<BlockProperties>();
            if (blockProperties != null) {
                // Each list subscribes only when it has entries, so an empty list adds no handler
                // call.
                if (OnSteppedOn.Length > 0) {
                    blockProperties.OnSteppedOn += _OnSteppedOn;
                }
                if (OnSteppedOff.Length > 0) {
                    blockProperties.OnSteppedOff += _OnSteppedOff;
                }
            }
            enabled = false;
        }

        void _OnSteppedOn(Character character)
        {
            for (int i = 0, iLen = OnSteppedOn.Length; i < iLen; ++i) {
                // AtCharacter picks the variant that receives the stepping character; otherwise
                // each effect is invoked with no target.
                if (AtCharacter) {
                    OnSteppedOn[i].InvokeEffectsAtCharacter(character);
                }
                else {
                    OnSteppedOn[i].InvokeEffects();
                }
            }
        }

        void _OnSteppedOff(Character character)
        {
            for (int i = 0, iLen = OnSteppedOff.Length; i < iLen; ++i) {
                if (AtCharacter) {
                    OnSteppedOff[i].InvokeEffectsAtCharacter(character);
                }
                else {
                    OnSteppedOff[i].InvokeEffects();
                }
            }
        }
    }
}
