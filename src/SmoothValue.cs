using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
	// eases from the value it had when a new target was set to that target over duration seconds of Time.time
	public abstract class SmoothValue<T>
	{
		float duration;
		readonly AnimationCurve curve;
		float startTime;
		T from;
		T to;

		protected SmoothValue( float duration, AnimationCurve curve, T initial )
		{
			this.duration = duration;
			this.curve = curve;
			from = to = initial;
		}

		protected abstract T Lerp( T a, T b, float t );

		public T Value
		{
			get
			{
				float t = duration > 0f ? Mathf.Clamp01( ( Time.time - startTime ) / duration ) : 1f;
				return Lerp( from, to, curve != null && curve.length > 0 ? curve.Evaluate( t ) : t * t * ( 3f - 2f * t ) );
			}
			set
			{
				if( EqualityComparer<T>.Default.Equals( value, to ) )
					return;
				from = Value;
				to = value;
				startTime = Time.time;
			}
		}

		public void SetDuration( float duration )
		{
			this.duration = duration;
		}

		public void SkipAnimation()
		{
			from = to;
		}
	}
}
