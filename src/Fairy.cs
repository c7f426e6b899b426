/*
 * Moves a flying creature in a random direction at random intervals between MoveIntervalMin and
 * MoveIntervalMax seconds, with FlyingCharacter doing the actual flight.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	[ RequireComponent( typeof( FlyingCharacter ) ) ]
	public class Fairy : MonoBehaviourWhenVisible
	{
		[ Range( 2, 10 ) ] public float MoveIntervalMin = 2.0f;
		[ Range( 2, 10 ) ] public float MoveIntervalMax = 5.0f;

		private float moveTimer = 0.0f;
		private FlyingCharacter flyingCharacter;

		void OnEnable()
		{
			moveTimer = UnityEngine.Random.Range( MoveIntervalMin, MoveIntervalMax );
			flyingCharacter = GetComponent<FlyingCharacter>();
		}

		public void AvoidCollider( Collider collider )
		{
			if( collider != null )
			{
				Vector3 delta = ( transform.position - collider.transform.position );
				// The push away from the collider never points down. FlyingCharacter normalizes
				// the vector, so the distance to the collider does not change how far it moves.
				delta.y = Mathf.Max( 0.0f, delta.y );
				flyingCharacter.Move( delta );
			}
		}

		public void MoveRandomly()
		{
			Vector3 randomDirection = new Vector3( Random.Range( -1.0f, 1.0f ), Random.Range( -1.0f, 1.0f ), Random.Range( -1.0f, 1.0f ) );
			// Biases the flight slightly downward. Because Move normalizes the vector, the bias is
			// larger when the random components are small.
			randomDirection.y -= 0.1f;
			flyingCharacter.Move( randomDirection );
		}

		void Update()
		{
			moveTimer -= UnityEngine.Time.deltaTime;

			// Each move draws a new interval, so the fairies fall out of step with each other.
			if( moveTimer <= 0.0f )
			{
				moveTimer = UnityEngine.Random.Range( MoveIntervalMin, MoveIntervalMax );
				MoveRandomly();
			}
		}
	}
}
