// Stand-in for UnityEngine's math types (Vector2/3/4, Quaternion, Matrix4x4, Mathf, Random, Bounds, Rect, Color,
// Color32, Ray): written from how src/ calls them. Left-handed, Y up, angles in degrees, Euler order Z, X, Y.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public partial struct Vector2
	{
		public float x, y;
		public Vector2( float x, float y ) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2( 0, 0 );
		public float magnitude => MathF.Sqrt( x * x + y * y );
		public static Vector2 operator +( Vector2 a, Vector2 b ) => new Vector2( a.x + b.x, a.y + b.y );
		public static Vector2 operator -( Vector2 a, Vector2 b ) => new Vector2( a.x - b.x, a.y - b.y );
		public static Vector2 operator *( Vector2 a, float d ) => new Vector2( a.x * d, a.y * d );
		public static bool operator ==( Vector2 a, Vector2 b ) => ( a - b ).magnitude < 1e-5f;
		public static bool operator !=( Vector2 a, Vector2 b ) => !( a == b );
		public static implicit operator Vector3( Vector2 v ) => new Vector3( v.x, v.y, 0 );
		public static implicit operator Vector2( Vector3 v ) => new Vector2( v.x, v.y );
	}

	public partial struct Vector3
	{
		public float x, y, z;
		public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3( 0, 0, 0 );
		public static Vector3 one => new Vector3( 1, 1, 1 );
		public static Vector3 up => new Vector3( 0, 1, 0 );
		public static Vector3 down => new Vector3( 0, -1, 0 );
		public static Vector3 left => new Vector3( -1, 0, 0 );
		public static Vector3 right => new Vector3( 1, 0, 0 );
		public static Vector3 forward => new Vector3( 0, 0, 1 );
		public static Vector3 back => new Vector3( 0, 0, -1 );
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt( sqrMagnitude );
		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}
		public void Normalize() { this = normalized; }
		public static float Dot( Vector3 a, Vector3 b ) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross( Vector3 a, Vector3 b ) => new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
		public static Vector3 Lerp( Vector3 a, Vector3 b, float t ) => a + ( b - a ) * Mathf.Clamp01( t );
		public static Vector3 Scale( Vector3 a, Vector3 b ) => new Vector3( a.x * b.x, a.y * b.y, a.z * b.z );
		public static Vector3 Min( Vector3 a, Vector3 b ) => new Vector3( MathF.Min( a.x, b.x ), MathF.Min( a.y, b.y ), MathF.Min( a.z, b.z ) );
		public static Vector3 Max( Vector3 a, Vector3 b ) => new Vector3( MathF.Max( a.x, b.x ), MathF.Max( a.y, b.y ), MathF.Max( a.z, b.z ) );
		public static Vector3 operator +( Vector3 a, Vector3 b ) => new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
		public static Vector3 operator -( Vector3 a, Vector3 b ) => new Vector3( a.x - b.x, a.y - b.y, a.z - b.z );
		public static Vector3 operator -( Vector3 a ) => new Vector3( -a.x, -a.y, -a.z );
		public static Vector3 operator *( Vector3 a, float d ) => new Vector3( a.x * d, a.y * d, a.z * d );
		public static Vector3 operator *( float d, Vector3 a ) => a * d;
		public static Vector3 operator /( Vector3 a, float d ) => new Vector3( a.x / d, a.y / d, a.z / d );
		public static bool operator ==( Vector3 a, Vector3 b ) => ( a - b ).sqrMagnitude < 1e-10f;
		public static bool operator !=( Vector3 a, Vector3 b ) => !( a == b );
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public partial struct Vector4
	{
		public float x, y, z, w;
		public Vector4( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Vector4 zero => new Vector4( 0, 0, 0, 0 );
		public static implicit operator Vector4( Vector3 v ) => new Vector4( v.x, v.y, v.z, 0 );
	}

	public partial struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion( 0, 0, 0, 1 );

		/// <summary>
		/// Private in this stub, so nothing outside the struct can call it; Unity's
		/// Quaternion.AngleAxis is public.
		/// </summary>
		static Quaternion AngleAxis( float angle, Vector3 axis )
		{
			float h = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin( h );
			axis = axis.normalized;
			return new Quaternion( axis.x * s, axis.y * s, axis.z * s, MathF.Cos( h ) );
		}

		public static Quaternion Euler( float x, float y, float z ) => AngleAxis( y, Vector3.up ) * AngleAxis( x, Vector3.right ) * AngleAxis( z, Vector3.forward );
		public static Quaternion Euler( Vector3 e ) => Euler( e.x, e.y, e.z );

		public Vector3 eulerAngles
		{
			get
			{
				Vector3 r = this * Vector3.right, u = this * Vector3.up, f = this * Vector3.forward;
				float h = MathF.Sqrt( f.x * f.x + f.z * f.z ), ex = MathF.Atan2( -f.y, h ), ey, ez;
				if( h > 1e-5f )
				{
					ey = MathF.Atan2( f.x, f.z );
					ez = MathF.Atan2( r.y, u.y );
				}
				else
				{
					ey = MathF.Atan2( -r.z, r.x );
					ez = 0;
				}
				return new Vector3( Mathf.Repeat( ex * Mathf.Rad2Deg, 360 ), Mathf.Repeat( ey * Mathf.Rad2Deg, 360 ), Mathf.Repeat( ez * Mathf.Rad2Deg, 360 ) );
			}
			set { this = Euler( value ); }
		}

		public static Quaternion LookRotation( Vector3 forward ) => LookRotation( forward, Vector3.up );

		public static Quaternion LookRotation( Vector3 forward, Vector3 up )
		{
			Vector3 f = forward.normalized;
			// A zero forward returns identity silently here; Unity also returns identity but logs
			// "Look rotation viewing vector is zero".
			if( f == Vector3.zero )
				return identity;
			Vector3 r = Vector3.Cross( up, f );
			if( r.sqrMagnitude < 1e-10f )
				r = Vector3.Cross( MathF.Abs( f.y ) < 0.9f ? Vector3.up : f.y > 0 ? Vector3.back : Vector3.forward, f );
			r.Normalize();
			Vector3 u = Vector3.Cross( f, r );
			float t = r.x + u.y + f.z, s;
			if( t > 0 )
			{
				s = MathF.Sqrt( t + 1 ) * 2;
				return new Quaternion( ( u.z - f.y ) / s, ( f.x - r.z ) / s, ( r.y - u.x ) / s, s / 4 );
			}
			if( r.x > u.y && r.x > f.z )
			{
				s = MathF.Sqrt( 1 + r.x - u.y - f.z ) * 2;
				return new Quaternion( s / 4, ( u.x + r.y ) / s, ( f.x + r.z ) / s, ( u.z - f.y ) / s );
			}
			if( u.y > f.z )
			{
				s = MathF.Sqrt( 1 + u.y - r.x - f.z ) * 2;
				return new Quaternion( ( u.x + r.y ) / s, s / 4, ( f.y + u.z ) / s, ( f.x - r.z ) / s );
			}
			s = MathF.Sqrt( 1 + f.z - r.x - u.y ) * 2;
			return new Quaternion( ( f.x + r.z ) / s, ( f.y + u.z ) / s, s / 4, ( r.y - u.x ) / s );
		}

		static float Dot( Quaternion a, Quaternion b ) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static Quaternion Inverse( Quaternion q ) => new Quaternion( -q.x, -q.y, -q.z, q.w );

		public static Quaternion Slerp( Quaternion a, Quaternion b, float t )
		{
			t = Mathf.Clamp01( t );
			float d = Dot( a, b );
			if( d < 0 )
			{
				d = -d;
				b = new Quaternion( -b.x, -b.y, -b.z, -b.w );
			}
			float ka = 1 - t, kb = t;
			if( d < 0.9995f )
			{
				float th = MathF.Acos( d ), s = MathF.Sin( th );
				ka = MathF.Sin( ka * th ) / s;
				kb = MathF.Sin( kb * th ) / s;
			}
			return Normalize( new Quaternion( a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb ) );
		}

		static Quaternion Normalize( Quaternion q )
		{
			float m = MathF.Sqrt( Dot( q, q ) );
			return m < 1e-6f ? identity : new Quaternion( q.x / m, q.y / m, q.z / m, q.w / m );
		}

		public static Quaternion operator *( Quaternion a, Quaternion b ) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );

		public static Vector3 operator *( Quaternion q, Vector3 v )
		{
			Vector3 u = new Vector3( q.x, q.y, q.z ), t = 2 * Vector3.Cross( u, v );
			return v + q.w * t + Vector3.Cross( u, t );
		}

		public static bool operator ==( Quaternion a, Quaternion b ) => Dot( a, b ) > 0.999999f;
		public static bool operator !=( Quaternion a, Quaternion b ) => !( a == b );
	}

	public partial struct Matrix4x4
	{
		[InlineArray( 16 )]
		struct Cells
		{
			float e;
		}

		Cells m;
		public float this[int i] { get => m[i]; set => m[i] = value; }
		public float this[int row, int col] { get => m[row + col * 4]; set => m[row + col * 4] = value; }

		public static Matrix4x4 identity
		{
			get
			{
				var r = new Matrix4x4();
				r[0] = r[5] = r[10] = r[15] = 1;
				return r;
			}
		}

		public static Matrix4x4 TRS( Vector3 pos, Quaternion q, Vector3 s )
		{
			var r = identity;
			Vector3[] cols = { q * Vector3.right * s.x, q * Vector3.up * s.y, q * Vector3.forward * s.z, pos };
			for( int c = 0; c < 4; c++ )
			{
				r[0, c] = cols[c].x;
				r[1, c] = cols[c].y;
				r[2, c] = cols[c].z;
			}
			return r;
		}

		public Matrix4x4 inverse
		{
			get
			{
				var a = this;
				var r = identity;
				for( int c = 0; c < 4; c++ )
				{
					int p = c;
					for( int i = c + 1; i < 4; i++ )
						if( MathF.Abs( a[i, c] ) > MathF.Abs( a[p, c] ) )
							p = i;
					if( a[p, c] == 0 )
						return new Matrix4x4();
					for( int k = 0; k < 4; k++ )
					{
						(a[c, k], a[p, k]) = (a[p, k], a[c, k]);
						(r[c, k], r[p, k]) = (r[p, k], r[c, k]);
					}
					float d = a[c, c];
					for( int k = 0; k < 4; k++ )
					{
						a[c, k] /= d;
						r[c, k] /= d;
					}
					for( int i = 0; i < 4; i++ )
					{
						float f = a[i, c];
						if( i == c || f == 0 )
							continue;
						for( int k = 0; k < 4; k++ )
						{
							a[i, k] -= f * a[c, k];
							r[i, k] -= f * r[c, k];
						}
					}
				}
				return r;
			}
		}

		public static Matrix4x4 operator *( Matrix4x4 a, Matrix4x4 b )
		{
			var r = new Matrix4x4();
			for( int i = 0; i < 4; i++ )
				for( int j = 0; j < 4; j++ )
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return r;
		}
	}

	public static class Mathf
	{
		public const float PI = MathF.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
		public static float Sin( float f ) => MathF.Sin( f );
		public static float Cos( float f ) => MathF.Cos( f );
		public static float Sqrt( float f ) => MathF.Sqrt( f );
		public static float Abs( float f ) => MathF.Abs( f );
		public static int Abs( int i ) => Math.Abs( i );
		public static float Min( float a, float b ) => a < b ? a : b;
		public static int Min( int a, int b ) => a < b ? a : b;
		public static float Max( float a, float b ) => a > b ? a : b;
		public static int Max( int a, int b ) => a > b ? a : b;
		public static int RoundToInt( float f ) => (int)MathF.Round( f );
		public static float Clamp( float v, float min, float max ) => v < min ? min : v > max ? max : v;
		public static int Clamp( int v, int min, int max ) => v < min ? min : v > max ? max : v;
		public static float Clamp01( float v ) => Clamp( v, 0, 1 );
		public static float Lerp( float a, float b, float t ) => a + ( b - a ) * Clamp01( t );
		public static float Repeat( float t, float length ) => Clamp( t - MathF.Floor( t / length ) * length, 0, length );
	}

	public static class Random
	{
		static int lastSeed;
		static uint s0, s1, s2, s3;

		/// <summary>
		/// Every run starts from seed 0 here, so the sequence repeats between runs; Unity seeds its
		/// generator from an arbitrary value at startup.
		/// </summary>
		static Random() { seed = 0; }

		public static int seed
		{
			get => lastSeed;
			set
			{
				lastSeed = value;
				s0 = (uint)value;
				s1 = s0 * 1812433253 + 1;
				s2 = s1 * 1812433253 + 1;
				s3 = s2 * 1812433253 + 1;
			}
		}

		static uint Next()
		{
			uint t = s0 ^ ( s0 << 11 );
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ ( s3 >> 19 ) ^ t ^ ( t >> 8 );
			return s3;
		}

		public static float value => ( Next() & 0x7FFFFF ) / (float)0x7FFFFF;
		public static float Range( float min, float max ) => min + ( max - min ) * value;
		public static int Range( int min, int max ) => max <= min ? min : (int)( min + Next() % ( (long)max - min ) );

		public static Vector3 onUnitSphere
		{
			get
			{
				while( true )
				{
					var v = new Vector3( Range( -1f, 1f ), Range( -1f, 1f ), Range( -1f, 1f ) );
					float m = v.sqrMagnitude;
					if( m > 1e-4f && m <= 1 )
						return v / MathF.Sqrt( m );
				}
			}
		}
	}

	public partial struct Bounds
	{
		public Vector3 center, extents;
		public Bounds( Vector3 center, Vector3 size ) { this.center = center; extents = size * 0.5f; }
		public Vector3 size => extents * 2;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public void SetMinMax( Vector3 min, Vector3 max )
		{
			extents = ( max - min ) * 0.5f;
			center = min + extents;
		}

		public void Encapsulate( Vector3 p ) => SetMinMax( Vector3.Min( min, p ), Vector3.Max( max, p ) );
	}

	public partial struct Ray
	{
		public Vector3 origin;
		Vector3 dir;
		public Ray( Vector3 origin, Vector3 direction ) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get => dir; set => dir = value.normalized; }
	}

	public partial struct Rect
	{
		public float x, y, width, height;
		public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public Vector2 position
		{
			get => new Vector2( x, y );
			set
			{
				x = value.x;
				y = value.y;
			}
		}

		public bool Overlaps( Rect o ) => o.x + o.width > x && o.x < x + width && o.y + o.height > y && o.y < y + height;
	}

	public partial struct Color
	{
		public float r, g, b, a;
		public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color( float r, float g, float b ) : this( r, g, b, 1 ) { }
		public static Color white => new Color( 1, 1, 1 );
		public static Color black => new Color( 0, 0, 0 );
		public static Color red => new Color( 1, 0, 0 );
		public static Color green => new Color( 0, 1, 0 );
		public static Color blue => new Color( 0, 0, 1 );
		public static Color yellow => new Color( 1, 0.92f, 0.016f );
		public static Color grey => new Color( 0.5f, 0.5f, 0.5f );
		public static Color gray => grey;
		public static Color Lerp( Color a, Color b, float t ) => a + ( b - a ) * Mathf.Clamp01( t );
		public static Color operator +( Color a, Color b ) => new Color( a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a );
		public static Color operator -( Color a, Color b ) => new Color( a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a );
		public static Color operator *( Color c, float f ) => new Color( c.r * f, c.g * f, c.b * f, c.a * f );
	}

	public partial struct Color32
	{
		public byte r, g, b, a;
		public Color32( byte r, byte g, byte b, byte a ) { this.r = r; this.g = g; this.b = b; this.a = a; }
		static byte ToByte( float f ) => (byte)MathF.Round( Mathf.Clamp01( f ) * 255 );
		public static implicit operator Color32( Color c ) => new Color32( ToByte( c.r ), ToByte( c.g ), ToByte( c.b ), ToByte( c.a ) );
		public static implicit operator Color( Color32 c ) => new Color( c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f );
	}
}
