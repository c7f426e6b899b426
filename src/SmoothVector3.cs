/*
 * Eases a Vector3 starting at zero. The blend is not clamped, so a curve that overshoots 1 also
 * overshoots the target.
 */
using UnityEngine;

namespace Skeletomb
{
	public class SmoothVector3 : SmoothValue<Vector3>
	{
		public SmoothVector3( float duration, AnimationCurve curve = null ) : base( duration, curve, Vector3.zero ) { }

		protected override Vector3 Lerp( Vector3 a, Vector3 b, float t )
		{
			return a + ( b - a ) * t;
		}
	}
}
