/*
 * Sways a UI element back and forth around its starting anchored position in a sine wave.
 */
using UnityEngine;
using UnityEngine.UI;
using Skeletomb;

namespace Skeletomb
{
    [RequireComponent(typeof(RectTransform))]
    public class OscillatingGUI : MonoBehaviour
    {
        RectTransform rectTransform;
        Vector2 startPosition;

        [RangeAttribute(0.01f, 5f)]
        public float Duration = 1.0f;

        public Vector2 Vector = new Vector2(0, 3);

        void Start()
        {
            this.rectTransform = GetComponent<RectTransform>();
            this.startPosition = this.rectTransform.anchoredPosition;
        }

        void Update()
        {
            // One full cycle takes Duration seconds and peaks at Vector. At Duration 1, a quarter
            // second after level load the offset is the full (0, 3).
            this.rectTransform.anchoredPosition = startPosition + Vector * Mathf.Sin(Time.timeSinceLevelLoad / Duration * Mathf.PI * 2);
        }

    }
}
