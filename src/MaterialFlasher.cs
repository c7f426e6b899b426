/*
 * Loops a shared material's color between ColorA and ColorB along FlashCurve. For example,
 * Duration 2 at 5 s gives phase 0.5.
 */
using UnityEngine;

namespace Skeletomb
{
    public class MaterialFlasher : MonoBehaviour
    {
        public Material Material;
        public AnimationCurve FlashCurve;

        public Color ColorA = Color.white;
        public Color ColorB = Color.white;

        [Range(0.1f, 10.0f)]
        public float Duration = 1.0f;

        void Update()
        {
            var t = Mathf.Repeat(Time.timeSinceLevelLoad, Duration);
            var f = FlashCurve.Evaluate(t / Duration);
            Material.color = Color.Lerp(ColorA, ColorB, f);
        }
    }
}
