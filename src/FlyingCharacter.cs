/*
 * Moves a flying object by a random distance in the given direction, eased over MoveSeconds. A
 * sphere cast against the level layers stops it short of walls, and each new move cancels any
 * flight still in progress.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
	public class FlyingCharacter : MonoBehaviour
	{
		[ Range( 0.01f, 1.0f ) ] public float Radius = 0.5f;
		[ Range( 0.01f, 10.0f ) ] public float MinDistance = 1.0f;
		[ Range( 0.01f, 10.0f ) ] public float MaxDistance = 2.0f;
		[ Range( 0.2f, 2.0f ) ] public float MoveSeconds = 1.0f;
		
		private TransitionInstance moveTransitionInstance;

		public void Move( Vector3 direction )
		{
			// A zero vector has no direction to normalize, so the call does nothing.
			if( direction == Vector3.zero )
				return;

			Vector3 startPosition = this.transform.position;
			direction.Normalize();
			Ray ray = new Ray( startPosition, direction );
			float distance = UnityEngine.Random.Range( MinDistance, MaxDistance );
			Vector3 endPosition = startPosition + ( ray.direction * distance );

			RaycastHit hit;
			if( Physics.SphereCast( ray, Radius, out hit, distance, Singleton<LayerManager>.Instance.LevelMask ) == true )
			{
				// Stops at 90% of the distance to the hit, so the sphere ends short of the wall
				// instead of touching it.
				endPosition = startPosition + ( ray.direction * ( hit.distance * 0.9f ) );
			}

			if( moveTransitionInstance != null )
			{
				// Without this, two transitions would both drive the position and fight each
				// other.
				moveTransitionInstance.Kill();
				moveTransitionInstance = null;
			}

			this.BeginTransition( ( t ) =>
			{
				// The handle is known only once the transition calls back, so it is stored here
				// and cleared when the flight completes.
				moveTransitionInstance = t;
				transform.position = Vector3.Lerp( startPosition, endPosition, Singleton<CurveManager>.Instance.BasicCurve.Evaluate( t.Progress ) );
				if( t.IsComplete == true )
				{
					moveTransitionInstance = null;
				}

			}, MoveSeconds );
		}
	}
}
