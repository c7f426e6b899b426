/*
 * Invokes OnRepeat once per period, optionally only while the object is rendered. Start fixes the
 * period and phase once. Update then fires whenever the clock, wrapped into that period, drops
 * back down.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class RepeatingEvent : MonoBehaviour, INotBatchable
    {
        [Range(0.1f, 10)]
        public float Frequency = 1;

        [Range(0, 10)]
        public float RandomFrequency;

        public Vector3 OffsetByPosition = Vector3.zero;
        public float Offset;

        public bool WaitFirst;
        public bool OnlyWhenVisible;
        public bool Realtime;
        public UnityEvent OnRepeat;

        float frequency = 1;
        float timeOffset;
        float lastTime;
        bool isVisible;

        void OnBecameVisible()
        {
            isVisible = true;
        }

        void OnBecameInvisible()
        {
            isVisible = false;
        }

        bool VisibilityOK
        {
            get
            {
                return !OnlyWhenVisible || isVisible;
            }
        }

        void Start()
        {
            // For example, an Offset of 0.5 and an OffsetByPosition of (1,0,0) at x = 2 give 2.5,
            // which the Repeat below cuts to 0.5 for a period of 1.
            timeOffset = Offset + Vector3.Dot(transform.position, OffsetByPosition);
            // Random.value lies between 0 and 1, so the period falls between Frequency and
            // Frequency + RandomFrequency seconds.
            frequency = Frequency + Random.value * RandomFrequency;
            timeOffset = Mathf.Repeat(timeOffset, frequency);
            lastTime = 0;

            if (!WaitFirst && VisibilityOK && OnRepeat != null) {
                OnRepeat.Invoke();
            }
        }

        void Update()
        {
            float newTime = Mathf.Repeat(timeOffset + (Realtime ? Time.realtimeSinceStartup : Time.timeSinceLevelLoad), frequency);
            // A drop in the wrapped time means a wrap: with phase 0.5 and period 1, this fires at
            // 0.5 s, 1.5 s and so on. Wraps that happen while the object is hidden are not
            // replayed, and a frame that spans several periods fires only once.
            if (newTime < lastTime && VisibilityOK && OnRepeat != null) {
                OnRepeat.Invoke();
            }
            lastTime = newTime;
        }
    }
}
