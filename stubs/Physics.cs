// Stand-in for UnityEngine's physics (Physics queries, colliders, Rigidbody, Collision, RaycastHit) and the host's
// trigger/collision message delivery: written from how src/ calls them. Queries are real, against collider bounds; no solver.
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity;

		static Physics()
		{
			Reset();
			Host.OnReset += Reset;
		}

		static void Reset()
		{
			gravity = new Vector3( 0, -9.81f, 0 );
		}

		public static bool Raycast( Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers )
		{
			return SphereCast( ray, 0, out hitInfo, maxDistance, layerMask );
		}

		public static bool SphereCast( Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers )
		{
			hitInfo = default( RaycastHit );
			Vector3 dir = ray.direction.normalized;
			bool found = false;
			foreach( Collider c in Object.FindObjectsOfType<Collider>() )
			{
				if( !c.enabled || ( layerMask & ( 1 << c.gameObject.layer ) ) == 0 )
					continue;
				float dist;
				Vector3 point, normal;
				if( c.Cast( ray.origin, dir, radius, out dist, out point, out normal ) && dist <= maxDistance && ( !found || dist < hitInfo.distance ) )
				{
					found = true;
					hitInfo = new RaycastHit { point = point, normal = normal, distance = dist, collider = c };
				}
			}
			return found;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public abstract partial class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public abstract Bounds bounds { get; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// Sweeps a sphere of the radius (0: a ray) from o along the unit direction d; the hit is its first touch.
		internal virtual bool Cast( Vector3 origin, Vector3 dir, float r, out float dist, out Vector3 point, out Vector3 normal )
		{
			Bounds b = bounds;
			float[] o = ToArray( origin ), d = ToArray( dir ), lo = ToArray( b.min ), hi = ToArray( b.max ), n = new float[ 3 ];
			float enter = 0, exit = float.PositiveInfinity;
			int axis = -1;
			dist = 0;
			point = normal = Vector3.zero;
			for( int i = 0; i < 3; i++ )
			{
				if( Math.Abs( d[ i ] ) < 1e-9f )
				{
					if( o[ i ] < lo[ i ] - r || o[ i ] > hi[ i ] + r )
						return false;
					continue;
				}
				float t0 = ( lo[ i ] - r - o[ i ] ) / d[ i ], t1 = ( hi[ i ] + r - o[ i ] ) / d[ i ];
				if( t0 > t1 )
				{
					float s = t0; t0 = t1; t1 = s;
				}
				if( axis < 0 || t0 > enter )
				{
					enter = t0;
					axis = i;
				}
				exit = Math.Min( exit, t1 );
			}
			if( axis < 0 || enter > exit || Gap( b, origin ) <= r )
				return false;
			enter = Math.Max( enter, 0 );
			// In an edge or corner region of the grown box the rounded shape is reached later: march on to it.
			for( int i = 0; i < 64; i++ )
			{
				float gap = Gap( b, origin + dir * enter ) - r;
				if( gap < 1e-5f )
					break;
				enter += gap;
				if( enter > exit )
					return false;
			}
			dist = enter;
			Vector3 p = origin + dir * enter;
			point = Clamp( b, p );
			normal = ( p - point ).normalized;
			if( r <= 0 || ( p - point ).magnitude < 1e-6f )
			{
				n[ axis ] = -Math.Sign( d[ axis ] );
				normal = new Vector3( n[ 0 ], n[ 1 ], n[ 2 ] );
			}
			return true;
		}

		static float[] ToArray( Vector3 v )
		{
			return new[] { v.x, v.y, v.z };
		}

		internal static Vector3 Clamp( Bounds b, Vector3 p )
		{
			return Vector3.Max( b.min, Vector3.Min( b.max, p ) );
		}

		static float Gap( Bounds b, Vector3 p )
		{
			return ( p - Clamp( b, p ) ).magnitude;
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				// The eight transformed corners make the world axis-aligned box that casts test.
				// For a rotated collider this box is larger than the oriented box Unity's physics
				// would hit.
				Bounds b = new Bounds( transform.TransformPoint( center ), Vector3.zero );
				for( int i = 0; i < 8; i++ )
					b.Encapsulate( transform.TransformPoint( center + Vector3.Scale( size, new Vector3( ( i & 1 ) - 0.5f, ( i >> 1 & 1 ) - 0.5f, ( i >> 2 ) - 0.5f ) ) ) );
				return b;
			}
		}
	}

	public partial class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		Vector3 WorldCenter { get { return transform.TransformPoint( center ); } }

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max( Math.Abs( s.x ), Math.Max( Math.Abs( s.y ), Math.Abs( s.z ) ) );
			}
		}

		public override Bounds bounds { get { return new Bounds( WorldCenter, Vector3.one * ( WorldRadius * 2 ) ); } }

		internal override bool Cast( Vector3 o, Vector3 d, float r, out float dist, out Vector3 point, out Vector3 normal )
		{
			Vector3 c = WorldCenter, m = o - c;
			float R = WorldRadius, reach = R + r, b = Vector3.Dot( m, d ), disc = b * b - ( m.sqrMagnitude - reach * reach );
			dist = -b - (float)Math.Sqrt( Math.Max( disc, 0 ) );
			normal = ( o + d * dist - c ).normalized;
			point = c + normal * R;
			return disc >= 0 && dist >= 0 && m.magnitude > reach;
		}
	}

	public partial class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>
		/// This and MoveRotation set the transform at once; Unity applies a kinematic body's
		/// MovePosition and MoveRotation during the next physics step.
		/// </summary>
		public void MovePosition( Vector3 position )
		{
			transform.position = position;
		}

		public void MoveRotation( Quaternion rotation )
		{
			transform.rotation = rotation;
		}

		// Sleeping when at rest.
		public bool IsSleeping()
		{
			// Unity reports sleep only once the solver has kept the body's energy under
			// sleepThreshold; here near-zero velocities count at once.
			return velocity.sqrMagnitude < 1e-6f && angularVelocity.sqrMagnitude < 1e-6f;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }

		// What self receives from touching other: one contact on other's bounds, its normal pointing toward self.
		internal Collision( Collider self, Collider other )
		{
			collider = other;
			Bounds a = self.bounds, b = other.bounds;
			Vector3 delta = a.center - b.center, overlap = ( a.size + b.size ) * 0.5f;
			float[] o = { overlap.x - Math.Abs( delta.x ), overlap.y - Math.Abs( delta.y ), overlap.z - Math.Abs( delta.z ) }, d = { delta.x, delta.y, delta.z }, n = new float[ 3 ];
			int axis = o[ 0 ] <= o[ 1 ] && o[ 0 ] <= o[ 2 ] ? 0 : o[ 1 ] <= o[ 2 ] ? 1 : 2;
			n[ axis ] = d[ axis ] < 0 ? -1 : 1;
			Vector3 point = Collider.Clamp( b, a.center ), normal = new Vector3( n[ 0 ], n[ 1 ], n[ 2 ] );
			contacts = new[] { new ContactPoint { point = point, normal = normal } };
		}
	}

	public static partial class Host
	{
		public static void TriggerEnter( Collider a, Collider b )
		{
			Trigger( "OnTriggerEnter", a, b );
		}

		public static void TriggerStay( Collider a, Collider b )
		{
			Trigger( "OnTriggerStay", a, b );
		}

		public static void TriggerExit( Collider a, Collider b )
		{
			Trigger( "OnTriggerExit", a, b );
		}

		public static void CollisionEnter( Collider a, Collider b )
		{
			Collide( "OnCollisionEnter", a, b );
		}

		public static void CollisionStay( Collider a, Collider b )
		{
			Collide( "OnCollisionStay", a, b );
		}

		public static void CollisionExit( Collider a, Collider b )
		{
			Collide( "OnCollisionExit", a, b );
		}

		static void Trigger( string message, Collider a, Collider b )
		{
			a.gameObject.SendMessage( message, b );
			b.gameObject.SendMessage( message, a );
		}

		static void Collide( string message, Collider a, Collider b )
		{
			Collision toA = new Collision( a, b ), toB = new Collision( b, a );
			a.gameObject.SendMessage( message, toA );
			b.gameObject.SendMessage( message, toB );
		}
	}
}
