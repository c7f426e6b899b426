/*
 * Eases a rotation starting from identity. Quaternion.Slerp follows the arc between the two
 * rotations and clamps t to 0..1.
 */
using UnityEngine;

namespace Skeletomb
{
	public class SmoothQuaternion : SmoothValue<Quaternion>
	{
		public SmoothQuaternion( float duration, AnimationCurve curve = null ) : base( duration, curve, Quaternion.identity ) { }

		protected override Quaternion Lerp( Quaternion a, Quaternion b, float t )
		{
			return Quaternion.Slerp( a, b, t );
		}
	}
}
