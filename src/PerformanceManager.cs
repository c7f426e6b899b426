/*
 * Fires OnSlow once the frame rate stays at or below SlowFPS for longer than SecondsBeforeSlow of
 * real time while the game runs unpaused.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace Skeletomb
{
	// debug code to figure out what's causing slow framerate
	public class PerformanceManager : MonoBehaviour
	{
        public UnityEvent OnSlow;
        [Range(1, 10)]
        public float SecondsBeforeSlow = 5;
        public float SlowFPS = 45; //threshold for being too slow
        float slowTimer = 0;

		void Update()
		{
			if (!ThisGame.Instance.GameStarted || ThisGame.Instance.IsPaused) return;

			var fps = 1.0f/Time.unscaledDeltaTime;
			bool slow = fps <= SlowFPS;
			if (slow)
			{
				slowTimer += Time.unscaledDeltaTime;
			}
            else
            {
                slowTimer = 0;
            }
			if (slowTimer > SecondsBeforeSlow)
			{
                if (OnSlow != null)
                {
                    OnSlow.Invoke();
                }
                // Resetting lets an ongoing slowdown fire again after another full interval, every
                // 5 seconds by default.
                slowTimer = 0;
			}
		}
	}
}
