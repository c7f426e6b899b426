/*
 * Drives a timed action from a coroutine that Extensions.BeginTransition starts on a
 * MonoBehaviour. Kill stops it without a final call, and CompleteNow jumps straight to the end.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Skeletomb
{
	// one running transition: calls its action every frame with Progress going 0..1 over its seconds, the last call with Progress 1
	public class TransitionInstance
	{
		readonly Action<TransitionInstance> action;
		readonly float seconds;
		readonly bool realtime;
		bool stopped;

		public float Progress { get; private set; }

		public bool IsComplete
		{
			get { return Progress >= 1f; }
		}

		public TransitionInstance( Action<TransitionInstance> action, float seconds, bool realtime )
		{
			this.action = action;
			this.seconds = seconds;
			this.realtime = realtime;
		}

		float Now
		{
			get { return realtime ? Time.unscaledTime : Time.time; }
		}

		internal IEnumerator Run()
		{
			float start = Now;
			while( !stopped )
			{
				// Zero or negative seconds finish on the first call. For example, 2 seconds with
				// 0.5 s elapsed gives Progress 0.25.
				Progress = seconds > 0f ? Mathf.Clamp01( ( Now - start ) / seconds ) : 1f;
				// The first call happens at once inside StartCoroutine, with Progress 0.
				action( this );
				if( IsComplete )
					stopped = true;
				else
					yield return null;
			}
		}

		public void Kill()
		{
			stopped = true;
		}

		public void CompleteNow()
		{
			// After completion or Kill, CompleteNow does nothing, so the final call with Progress
			// 1 happens at most once.
			if( stopped )
				return;
			stopped = true;
			Progress = 1f;
			action( this );
		}
	}
}
