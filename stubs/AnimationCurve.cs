// Stand-in for UnityEngine's AnimationCurve and Keyframe: written from how src/ calls them.
// Hermite interpolation between keyframes with their tangents; clamped outside the keys; an empty curve gives 0.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe( float time, float value ) : this( time, value, 0, 0 ) { }
		public Keyframe( float time, float value, float inTangent, float outTangent ) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public partial class AnimationCurve
	{
		[SerializeField]
		Keyframe[] k = new Keyframe[0];

		public AnimationCurve() { }

		public AnimationCurve( params Keyframe[] keys )
		{
			k = (Keyframe[])keys.Clone();
			Array.Sort( k, ( a, b ) => a.time.CompareTo( b.time ) );
		}

		public int length => k.Length;

		public static AnimationCurve Linear( float t0, float v0, float t1, float v1 )
		{
			float s = ( v1 - v0 ) / ( t1 - t0 );
			return new AnimationCurve( new Keyframe( t0, v0, 0, s ), new Keyframe( t1, v1, s, 0 ) );
		}

		public static AnimationCurve EaseInOut( float t0, float v0, float t1, float v1 ) => new AnimationCurve( new Keyframe( t0, v0 ), new Keyframe( t1, v1 ) );

		/// <summary>
		/// Outside the keys this stub always clamps to the first or last value, as Unity's default
		/// wrap mode does; it has none of Unity's preWrapMode and postWrapMode settings for
		/// looping.
		/// </summary>
		public float Evaluate( float t )
		{
			if( k.Length == 0 )
				return 0;
			if( t <= k[0].time )
				return k[0].value;
			for( int i = 1; i < k.Length; i++ )
			{
				Keyframe a = k[i - 1], b = k[i];
				if( t > b.time )
					continue;
				float d = b.time - a.time, s = ( t - a.time ) / d, s2 = s * s, s3 = s2 * s;
				return ( 2 * s3 - 3 * s2 + 1 ) * a.value + ( s3 - 2 * s2 + s ) * d * a.outTangent + ( -2 * s3 + 3 * s2 ) * b.value + ( s3 - s2 ) * d * b.inTangent;
			}
			return k[k.Length - 1].value;
		}
	}
}
