/*
 * Shows a discrete meter as a row of child Images, highlighting every image up to and including
 * the current value.
 */
namespace Skeletomb {
    using UnityEngine;
    using UnityEngine.UI;

    public class UIMeter : MonoBehaviour {
        public Color BaseColor = Color.gray;
        public Color HighlightColor = Color.green;

        private Image[] visuals;

        public Image[] Visuals {
            get {
                // Includes inactive children, and stays cached until Steps shrinks the meter.
                if (visuals == null) visuals = GetComponentsInChildren<Image>(true);
                return visuals;
            }
        }

        public int Steps {
            get {
                return Visuals.Length;
            }

            set {
                // Only shrinking is handled: trailing images are destroyed and the cache is
                // cleared so the next read sees the new count, while a larger value changes
                // nothing.
                int count = Visuals.Length - value;
                if (count > 0) {
                    for (int i = 0; i < count; i++) {
                        int index = visuals.Length - 1 - i;
                        DestroyImmediate(visuals[index].gameObject);
                    }
                    visuals = null;
                }
            }
        }

        public float normalizedValue {
            get {
                // With 5 steps, value 2 reads 0.5, and setting 0.75 rounds to value 3.
                return (float)_value / (Steps - 1);
            }

            set {
                Set(Mathf.RoundToInt(value * (Steps - 1)));
            }
        }

        private int _value;

        public void RefreshVisuals() {
            for (int i = 0; i < Steps; i++) {
                // Value 0 still lights the first image.
                Visuals[i].color = i <= _value ? HighlightColor : BaseColor;
            }
        }

        public void Set(int newValue) {
            _value = newValue;
            RefreshVisuals();
        }

        public int Get() {
            return _value;
        }

        public void Cycle() {
            // Wraps from the last step back to 0.
            this.Set((_value + 1) % Steps);
        }

    }
}
