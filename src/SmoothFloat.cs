/*
 * Eases a float with SmoothValue's timing, starting at 0 and blending linearly between the
 * endpoints.
 */
using UnityEngine;

namespace Skeletomb
{
	public class SmoothFloat : SmoothValue<float>
	{
		public SmoothFloat( float duration, AnimationCurve curve = null ) : base( duration, curve, 0f ) { }

		protected override float Lerp( float a, float b, float t )
		{
			return a + ( b - a ) * t;
		}
	}
}
