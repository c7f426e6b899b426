/*
 * Swaps visibility between the renderers under RealParent and those under FakeParent. A frame
 * after enabling, only the fake set is shown. Reveal runs a 0.75 s transition that grows the real
 * set in Y while shrinking the fake set. The two sets blink back and forth during the transition,
 * which ends with only the real set shown. After it completes, further Reveal calls do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
    public class Mirage : MonoBehaviour, INotBatchable
    {
        public Transform RealParent;
        public Transform FakeParent;

        private bool isRevealed;

        /// <summary>
        /// Stores each renderer's local scale the first time a reveal touches it, so later scaling
        /// multiplies that first scale instead of compounding. Cleared once amount reaches 1.
        /// </summary>
        private Dictionary<Renderer, Vector3> originalScales = new Dictionary<Renderer, Vector3>();  

        /// <summary>
        /// True shows the real renderers and hides the fake ones; false does the opposite.
        /// </summary>
        private void ToggleReveal(bool toggle)
        {
            var realRenderers = RealParent.GetComponentsInChildren<Renderer>();
            for (int i = 0, iMax = realRenderers.Length; i < iMax; ++i)
            {
                var r = realRenderers[i];
                r.enabled = toggle;
            }

            var fakeRenderers = FakeParent.GetComponentsInChildren<Renderer>();
            for (int i = 0, iMax = fakeRenderers.Length; i < iMax; ++i)
            {
                var r = fakeRenderers[i];
                r.enabled = !toggle;
            }
        }

        private void SmoothReveal(float amount)
        {
            amount = Mathf.Clamp01(amount);

            var realRenderers = RealParent.GetComponentsInChildren<Renderer>();
            for (int i = 0, iMax = realRenderers.Length; i < iMax; ++i)
            {
                var r = realRenderers[i];
                if (!originalScales.ContainsKey(r))
                {
                    originalScales.Add(r, r.transform.localScale);
                }
                var originalScale = originalScales[r];
                r.transform.localScale = new Vector3(originalScale.x, originalScale.y * amount, originalScale.z);
                // The real renderers are hidden at amount 0, and the fake ones at amount 1.
                r.enabled = amount > 0.0f;
            }

            var fakeRenderers = FakeParent.GetComponentsInChildren<Renderer>();
            for (int i = 0, iMax = fakeRenderers.Length; i < iMax; ++i)
            {
                var r = fakeRenderers[i];
                if (!originalScales.ContainsKey(r))
                {
                    originalScales.Add(r, r.transform.localScale);
                }
                var originalScale = originalScales[r];
                r.transform.localScale = new Vector3(originalScale.x, originalScale.y * (1.0f - amount), originalScale.z);
                r.enabled = amount < 1.0f;
            }

            // Reset
            if (amount >= 1.0f)
            {
                originalScales.Clear();
            }
        }

        public void Reveal()
        {
            if (isRevealed)
                return;

            this.BeginTransition(((t) =>
            {
                SmoothReveal(t.Progress);

                // Gives three blink cycles over the transition. For example, progress 0.2 maps to
                // 0.6, which shows the real set, and 0.4 maps to 0.2, which shows the fake set.
                var blinkReveal = Mathf.Repeat(t.Progress * 3.0f, 1.0f) > 0.5f;

                // Runs after SmoothReveal, so the blink's enable state replaces the one
                // SmoothReveal set. On completion the real set is shown.
                ToggleReveal(t.IsComplete ? true : blinkReveal);

                if (t.IsComplete)
                    isRevealed = true;
            }), 0.75f);
        }

        private void OnEnable()
        {
            // Hides the real set one frame after enabling, not at once.
            this.RunNextFrame(() =>
            {
                ToggleReveal(false);
            });
        }
    }
}
