/*
 * Drives a creature that walks the grid and chases the player along A* paths. Update counts down
 * any stun. Then, on each move interval, it checks the player's range and asks the Seeker for a
 * path. OnPathCalculated snaps the first step of that path to one axis and moves, either at once
 * or after half an interval. Health's damage and kill events feed OnDamage, which stuns the
 * creature and may start a faster rage, and OnKill, which adds score, drops loot and returns the
 * object to the pool.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Pathfinding;
using Skeletomb.Common;
using Skeletomb.Signals;

namespace Skeletomb
{
	[ RequireComponent( typeof( Health ) ) ]
	[ RequireComponent( typeof( Character ) ) ]
	public class Creature : MonoBehaviourWhenVisible
	{
		public float MoveInterval = 1.0f;
		public bool IsFriendly = false;
		public float StunDuration = 1.0f;
		public bool RageWhenStunned = false;
		[ Range( 1, 10 ) ] public int RageMinimumHits = 1;
		/// <summary>
		/// Cycles through 0 to RageMinimumHits - 1, and a rage starts only on the hit that wraps it
		/// back to 0.
		/// </summary>
		private int RageHitCounter = 0;
		public float RageMoveInterval = 1.0f;
		[ Range( 1, 10 ) ] public float RageDuration = 5.0f;
		public SoundEffect RageSound = null;
		private float NonRageDuration = 1.0f;
		[ Range( 1, 10 ) ] public int VisualRange = 5;
		[ Range( 1, 20 ) ] public int MemoryRange = 10;
		[ Range( 0, 5 ) ] public int MinimumDistance = 0;
		[ Range( 0, 100 ) ] public int ScoreForKilling = 0;
		public PrefabCollection KillDrop = null;
		private float moveTimer = 0.0f;
		private float stunTimer = 0.0f;
		public bool MoveRandomly = false;
		[ NonSerialized ] public Character Character;
		private Health Health;
		private Seeker Seeker;
		private bool targetWasSpotted = false;

		/// <summary>
		/// True only inside Health's damage window, which Health opens before it invokes OnDamage,
		/// so OnDamage already sees IsDamaging as true.
		/// </summary>
		private bool IsRaging { get { return RageWhenStunned == true && Health.IsDamaging == true && RageHitCounter == 0; } }
		private float CurrentMoveInterval { get { return IsRaging == true ? RageMoveInterval : MoveInterval; } }
		/// <summary>
		/// Not raging, a MinimumDistance of 2 gives 2.5, and Update squares that to 6.25. A rage
		/// drops the keep-away distance so the creature closes in.
		/// </summary>
		private float CurrentMinimumDistance { get { return IsRaging ? 0.0f : MinimumDistance + 0.5f; } }
		/// <summary>
		/// Creatures with RageWhenStunned may move during the damage window, but no creature moves
		/// while stunTimer is still running.
		/// </summary>
		private bool ReadyToMove { get { return ( Health.IsDamaging == false || RageWhenStunned == true ) && stunTimer <= 0.0f; } }

		void OnEnable()
		{
			Character = GetComponent<Character>();
			Health = GetComponent<Health>();
			// Keeps the configured damage window so OnDamage can restore it after a rage has
			// lengthened it.
			NonRageDuration = Health.DamageDelay;
			// The Seeker is added only once and then cached, so re-enabling the creature does not
			// add another.
			if( Seeker == null ) Seeker = gameObject.AddComponent<Seeker>();
			Seeker.pathCallback += OnPathCalculated;
			Health.OnDamage.AddListener( OnDamage );
			Health.OnKill.AddListener( OnKill );
			// Faces one of the four grid directions at random on spawn.
			switch( UnityEngine.Random.Range( 0, 4 ) )
			{
				case 0 : Character.Turn( Vector3.forward ); break;
				case 1 : Character.Turn( Vector3.back ); break;
				case 2 : Character.Turn( Vector3.left ); break;
				case 3 : Character.Turn( Vector3.right ); break;
			}
		}

		void OnDisable()
		{
			// Mirrors the subscriptions in OnEnable, so an enable/disable cycle never leaves
			// duplicate handlers.
			Seeker.pathCallback -= OnPathCalculated;
			Health.OnDamage.RemoveListener( OnDamage );
			Health.OnKill.RemoveListener( OnKill );
		}

		public void OnDamage()
		{
			if( RageWhenStunned == true )
			{
				// With RageMinimumHits 3, hits one and two leave the counter at 1 and 2, and the
				// third wraps it to 0 and rages. With RageMinimumHits 1 every hit rages.
				RageHitCounter = ( RageHitCounter + 1 ) % RageMinimumHits;
				// Health's Update times the current window against DamageDelay, so this sets how
				// long this hit's window lasts.
				Health.DamageDelay = IsRaging == true ? RageDuration : NonRageDuration;
			}

			// Filling the timer to the interval makes the first frame after the stun pass the
			// interval check and request a path at once.
			moveTimer = CurrentMoveInterval;
			stunTimer = StunDuration;

			Character.ClearDoubleMove();
		}

		public void OnKill()
		{
			// Score is added for every kill, friendly or not, but only non-friendly kills count in
			// the statistics.
			Singleton<PlayerProgress>.Instance.Score += ScoreForKilling;

			if( IsFriendly == false )
				Singleton<Statistics>.Instance.GameBaddiesKilled.Increment();

			if( KillDrop != null )
			{
				PrefabEntry nextDrop = KillDrop.RandomPrefabEntry();
				if( nextDrop != null )
				{
					GameObject newDrop = Spawn.InstantiatePrefab( nextDrop.Prefab, null, transform.position );
					newDrop.transform.SetParent( Spawn.GetSpawnParent( transform ), true );
				}
			}
			// Returned to the pool instead of being destroyed, so OnDisable and OnEnable run again
			// on reuse.
			Pool.Destroy( gameObject );
		}

		private void MoveImmediately( Vector3 moveDirection )
		{
			if( Singleton<ThisGame>.Instance.IsBlockingControls == true )
				return;

			Grid.Data newData = Character.ScanAction( moveDirection );
			Character.PerformAction( moveDirection, newData );

			// The rage sound plays only when the action just performed left the character jumping.
			if( IsRaging == true && Character.State == Character.States.Jumping )
			{
				RageSound.Play();
			}
		}

		void OnPathCalculated( Path path )
		{
			if( Singleton<ThisGame>.Instance.IsBlockingControls == true )
				return;

			// Entry 0 is the path's start point, so entry 1 is the first step to take.
			if( path.vectorPath.Count > 1 )
			{
				Vector3 nextPoint = path.vectorPath[ 1 ];
				Vector3 moveDirection = ( nextPoint - transform.position );

				// Snaps to the larger horizontal axis. If the two are equal the step goes along z,
				// so (1, 0, -1) becomes (0, 0, -1).
				if( Mathf.Abs( moveDirection.x ) > Mathf.Abs( moveDirection.z ) )
				{
					moveDirection = new Vector3( moveDirection.x > 0.0f ? 1.0f : - 1.0f, 0.0f, 0.0f );
				}
				else
				{
					moveDirection = new Vector3( 0.0f, 0.0f, moveDirection.z > 0.0f ? 1.0f : -1.0f );
				}

				if( moveDirection.sqrMagnitude >= 0.25f )
				{
					moveDirection.Normalize();
					Character.Turn( moveDirection );

					if( CurrentMoveInterval > 0.0f )
					{
						// The move waits half an interval, and ReadyToMove is checked again when
						// it runs because a hit may have stunned the creature in the meantime.
						this.RunDelayed( () =>
						{
							if( ReadyToMove == true )
							{
								MoveImmediately( moveDirection );
							}
						}, CurrentMoveInterval / 2.0f );
					}
					else if( ReadyToMove == true )
					{
						MoveImmediately( moveDirection );
					}
				}
			}
		}

		void Update()
		{
			if( Singleton<ThisGame>.Instance.IsBlockingControls == true )
				return;

			if( stunTimer > 0.0f )
			{
				stunTimer -= UnityEngine.Time.deltaTime;
				return;
			}

			moveTimer += UnityEngine.Time.deltaTime;
			if( moveTimer > CurrentMoveInterval )
			{
				// Keeps the overshoot. With an interval of 1 and a timer of 1.03 the timer becomes
				// 0.03, and an interval of 0 resets it so a path is requested every frame.
				moveTimer = CurrentMoveInterval > 0.0f ? Mathf.Repeat( moveTimer, CurrentMoveInterval ) : 0.0f;
				if( Character.State != Character.States.Jumping )
				{
					// Get the player directional
					Vector3 target = Singleton<Player>.Instance.transform.position;
					if( IsRaging == true )
						target += UnityEngine.Random.onUnitSphere * 0.5f;

					Vector3 startPoint = transform.position;
					Vector3 delta = target - startPoint;
					delta.y = 0.0f; // Lazy height
					Vector3 deltaNoDepth = delta;
					float sqrDistanceToPlayer = delta.sqrMagnitude;
					float minimumDistance = CurrentMinimumDistance;
					float minSqr = minimumDistance * minimumDistance;

					// If the player is closer than the minimum, the target is pushed back from the
					// player by the shortfall. With a minimum of 2.5 and the player 1 unit away,
					// the target moves 1.5 units back and lands 0.5 behind the creature.
					if( ( minimumDistance ) > 0.0f && sqrDistanceToPlayer < minSqr && sqrDistanceToPlayer > 0.0f )
					{
						float magnitude = Mathf.Sqrt( sqrDistanceToPlayer );
						Vector3 dir = delta / magnitude;
						Vector3 vDistance = -dir * ( minimumDistance - magnitude );
						target += vDistance;
						delta += vDistance;
						sqrDistanceToPlayer = delta.sqrMagnitude;
					}

					delta.y = 0.0f; // HACK: Again to remove height error
					// Uses VisualRange to first notice the player and the usually larger
					// MemoryRange to keep tracking, plus half a cell. VisualRange 5 gives 5.5, or
					// 30.25 squared.
					float spotRange = ( ( targetWasSpotted == true ) ? MemoryRange : VisualRange ) + 0.5f;
					bool isOutsideOfMinimum = sqrDistanceToPlayer > minSqr;
					// Inside the minimum the creature only turns to face the player and requests
					// no path, unless it is raging.
					targetWasSpotted = ( isOutsideOfMinimum && sqrDistanceToPlayer < ( spotRange * spotRange ) ) || IsRaging == true;
					if( isOutsideOfMinimum == false )
					{
						Character.Turn( deltaNoDepth );
					}
					if( targetWasSpotted == true )
					{
						Seeker.StartPath( startPoint, target );
					}
				}
			}
		}
	}
}
