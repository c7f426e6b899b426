/*
 * Shows one sprite per state on the attached Button and lets Toggle step through the states.
 * States listed as deprecated are skipped, and DisabledImage is shown while the state is in
 * DisabledStates.
 */
namespace Skeletomb {
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class UIMultiToggle : MonoBehaviour {
        public Sprite[] StateSprites;
        public int[] DisabledStates;
        public int[] DepricatedStates;
        public Image DisabledImage;

        private Button attachedButton;
        private int state;

        private Button AttachedButton {
            get {
                if (attachedButton == null) {
                    attachedButton = GetComponent<Button>();
                }
                return attachedButton;
            }
        }
        public int Value {
            get { return state; }
            set {
                // Out-of-range values are clamped to the last sprite.
                int newValue = Mathf.Clamp(value, 0, Mathf.Max(0, StateSprites.Length - 1));
                // Each deprecated entry is checked once in list order and bumps the state by one
                // with wraparound, so with [2,3] a request for 2 lands on 4.
                for (int i = 0; i < DepricatedStates.Length; i++) {
                    if (newValue == DepricatedStates[i]) {
                        newValue = (newValue + 1) % StateSprites.Length;
                    }
                }
                // The sprite refreshes only on an actual change; OnEnable covers the first
                // display.
                if (newValue != state) {
                    state = newValue;
                    RefreshSprite();
                }
            }
        }

        private void RefreshSprite() {
            AttachedButton.image.sprite = this.StateSprites[state];
            if (DisabledImage != null) {
                bool isDisabledState = false;
                for (int i = 0; i < DisabledStates.Length; i++) {
                    if (DisabledStates[i] == state) {
                        isDisabledState = true;
                    }
                }
                DisabledImage.enabled = isDisabledState;
            }
        }

        public void Toggle() {
            // Goes through the Value setter, so deprecated states are skipped on the way round.
            this.Value = (state + 1) % StateSprites.Length;
        }

        private void OnEnable() {
            RefreshSprite();
        }
    }
}
