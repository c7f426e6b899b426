/*
 * Moves its object along Vector by a curve-driven offset for BobDuration seconds each time
 * TriggerBob is called. TriggerBob arms the timer and remembers the current offset. Update then
 * fades from that offset toward 0, eases toward 1 by the curve, and writes the result to
 * localPosition.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class Bobber : MonoBehaviour, INotBatchable
    {
        public CurveAsset Curve;

        [RangeAttribute(0.01f, 10f)]
        public float BobDuration = 1.0f;

        public Vector3 Vector = Vector3.down;

        private float BobFrom;
        private float BobCurrent;
        private float BobTimer;

        /// <summary>
        /// Static form of the same blend Update performs: fades the start value out by amount, then
        /// eases toward 1 by the curve.
        /// </summary>
        static float GetBobAmount(float from, float amount, AnimationCurve curve)
        {
            float bobFrom = Mathf.Lerp(from, 0, amount);
            float bobValue = Mathf.Lerp(bobFrom, 1, curve.Evaluate(amount));
            return bobValue;
        }

        public void TriggerBob()
        {
            this.BobTimer = this.BobDuration;
            // Starting from the present offset lets a bob that is retriggered mid-motion continue
            // from where the object is instead of jumping.
            this.BobFrom = this.BobCurrent;
        }

        void Update()
        {
            if (this.BobTimer > 0)
            {
                this.BobTimer -= Time.deltaTime;
                // amount runs from 0 to 1 as the timer drains. With BobDuration 1 and BobTimer
                // 0.25 it is 0.75, and the clamp holds it at 1 once the timer goes negative on the
                // last frame.
                float amount = Mathf.Clamp01(1f - (this.BobTimer / this.BobDuration));
                float bobFrom = Mathf.Lerp(this.BobFrom, 0, amount);
                this.BobCurrent = Mathf.Lerp(bobFrom, 1, this.Curve.Evaluate(amount));

                this.transform.localPosition = this.Vector * this.BobCurrent;
            }
        }
    }
}
