/*
 * Tracks non-flying characters inside water. On entry and exit it plays a splash effect and
 * toggles IsInWater. While a character is inside, the zone listens to its move begin and move
 * complete events to play ripples. The Zone<Character> base calls OnTouchEnter and OnTouchExit
 * from trigger events and when the zone is disabled.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class WaterZone : Zone<Character>
    {
        public EffectAction SplashEffect;
        public EffectAction RippleEffect;
        public bool SlowsCharacters = true;

        /// <summary>
        /// Frame on which the zone was enabled, used to hold back effects right after enabling.
        /// </summary>
        int startFrame;

        void OnEnable()
        {
            this.startFrame = Time.frameCount;
        }

        void InvokeEffectAtCharacter(EffectAction effect, Character character)
        {
            // Skips effects on the enable frame and the one after, so characters already
            // overlapping when the zone appears don't all splash at once. If the zone is enabled
            // at frame 100, effects start at frame 102.
            if (Time.frameCount - startFrame < 2)
            {
                return;
            }

            Vector3 position = character.transform.position;
            // The effect keeps the character's x and z but takes its height from the effect
            // object.
            position.y = effect.transform.position.y;
            effect.InvokeEffectsAtPosition(position);
        }

        public void OnCharacterSplash(Character character)
        {
            if (character.FlyingCharacter)
            {
                return;
            }

            InvokeEffectAtCharacter(this.SplashEffect, character);
        }

        public void OnCharacterRipple(Character character)
        {
            if (character.FlyingCharacter)
            {
                return;
            }

            InvokeEffectAtCharacter(this.RippleEffect, character);
        }

        public override void OnTouchEnter(Character character)
        {
            if (character.FlyingCharacter)
            {
                return;
            }

            // One handler serves both events, so a ripple plays at the start and at the end of
            // each move while the character is in the zone.
            character.OnMoveBegin.AddListener(OnCharacterRipple);
            character.OnMoveComplete.AddListener(OnCharacterRipple);
            if (SlowsCharacters)
            {
                character.IsInWater = true;
            }

            OnCharacterSplash(character);
        }

        public override void OnTouchExit(Character character, bool isDisabling)
        {
            if (character.FlyingCharacter)
            {
                return;
            }

            // Removing both listeners here balances the two added on entry.
            character.OnMoveBegin.RemoveListener(OnCharacterRipple);
            character.OnMoveComplete.RemoveListener(OnCharacterRipple);
            if (SlowsCharacters)
            {
                character.IsInWater = false;
            }

            // An exit caused by the zone being disabled plays no splash.
            if (!isDisabling)
            {
                OnCharacterSplash(character);
            }
        }
    }
}
