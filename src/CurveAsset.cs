/*
 * An asset holding one AnimationCurve, which Evaluate samples at the given time.
 */
using UnityEngine;

namespace Skeletomb
{
	public class CurveAsset : ScriptableObject
	{
		public AnimationCurve Curve;

		public float Evaluate( float time )
		{
			return Curve.Evaluate( time );
		}
	}
}
