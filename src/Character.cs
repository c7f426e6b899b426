/*
 * Moves a grid character one cell at a time. ScanAction casts rays to sort the neighbouring cell
 * in a direction into move, attack, interact or blocked, and PerformAction starts a timed jump or
 * attack from that result. Update animates it, and Finish lands, swaps the block stood on and
 * replays a move asked for in the meantime. While idle the character rides along with the
 * transform it landed on through MoveablePoint. Turning is a separate slerp that runs alongside.
 */
using UnityEngine;

namespace Skeletomb
{
	[ RequireComponent( typeof( Health ) ) ]
	public class Character : MonoBehaviour
	{
		public enum States { Idle, Jumping, Attacking }

		private const float MoveDuration = 0.2f, WaterSlowdown = 2.0f, AttackDuration = 0.2f, TurnDuration = 0.1f;
		private const float JumpHeight = 0.5f, StepHeight = 0.6f, ScanHeight = 1.5f, DropHeight = 2.0f;

		public bool CanTriggerTraps = true;
		public bool FlyingCharacter = false;
		public CharacterEvent OnMoveBegin = new CharacterEvent();
		public CharacterEvent OnMoveComplete = new CharacterEvent();
		public CharacterEvent OnAttack = new CharacterEvent();

		public States State { get; private set; }
		public bool IsInWater { get; set; }
		public BlockProperties CurrentBlockProperties { get; private set; }

		private Health health;
		public Health Health { get { if( health == null ) health = GetComponent<Health>(); return health; } }

		private MoveablePoint point = new MoveablePoint();
		private BlockProperties targetBlock;
		private Vector3 start;
		private float timer, duration, height;
		private AnimationCurve curve;
		private Quaternion turnFrom, facing;
		private float turnTimer;
		private bool turning, grabbed, hasQueued;
		private Vector3 queued;
		private SwappableCharacter swappable;
		private Squish squish;

		public void Turn( Vector3 direction )
		{
			direction.y = 0.0f;
			// A direction with no horizontal part keeps the current facing, since LookRotation
			// needs a non-zero vector.
			if( direction.sqrMagnitude < 0.0001f )
				return;
			turnFrom = transform.rotation;
			facing = Quaternion.LookRotation( direction );
			turnTimer = 0.0f;
			turning = true;
		}

		public void CompleteTurn()
		{
			if( turning == true )
				transform.rotation = facing;
			turning = false;
		}

		public void ClearDoubleMove()
		{
			hasQueued = false;
		}

		public void SetGrabbed( bool isGrabbed )
		{
			grabbed = isGrabbed;
			ClearDoubleMove();
		}

		public void AutoAction( Vector3 direction )
		{
			PerformAction( direction, ScanAction( direction ) );
		}

		public Grid.Data ScanAction( Vector3 direction )
		{
			LayerManager layers = Singleton<LayerManager>.Instance;
			Grid.Data data = new Grid.Data();
			// Any direction is snapped to one axis, so (0.3, 0, -0.8) becomes (0, 0, -1); a zero
			// direction returns the character's own position with no action set.
			direction = MainAxis( direction );
			data.Position = transform.position + direction * Grid.CellSize;
			if( direction == Vector3.zero )
				return data;

			RaycastHit hit;
			// The wall probe runs one cell forward at step height 0.6. The ground probe runs 3.5
			// units down from 1.5 above the target cell, so it finds ground from 1.5 above to 2
			// below the character's level.
			bool wall = Probe( transform.position + Vector3.up * StepHeight, direction, Grid.CellSize, layers.SolidMask, out hit );
			bool ground = wall == false && Probe( data.Position + Vector3.up * ScanHeight, Vector3.down, ScanHeight + DropHeight, layers.LevelMask, out hit );
			// hit is only read when one of the probes returned true; Probe also stops on
			// characters and Generic interactions on any layer.
			Character other = wall || ground ? hit.collider.GetComponentInParent<Character>() : null;
			Interaction interaction = wall || ground ? hit.collider.GetComponentInParent<Interaction>() : null;
			if( other != null )
			{
				data.Character = other;
				// Two Creatures block each other instead of attacking, while a Creature and a
				// non-Creature fight.
				bool baddies = GetComponent<Creature>() != null && other.GetComponent<Creature>() != null;
				data.Action = baddies ? Grid.Actions.Blocked : Grid.Actions.Attack;
			}
			else if( interaction != null && interaction.Type == Interaction.Types.Generic )
			{
				data.Interaction = interaction;
				// Only a Player interacts; any other character treats a Generic interaction as a
				// wall.
				data.Action = GetComponent<Player>() != null ? Grid.Actions.Interact : Grid.Actions.Blocked;
			}
			else if( wall == true )
				data.Action = Grid.Actions.Blocked;
			else if( FlyingCharacter == true )
				data.Action = Grid.Actions.Move;
			else if( ground == true && hit.point.y - transform.position.y <= StepHeight )
			{
				data.Action = Grid.Actions.Move;
				data.Ground = hit.transform;
				data.Block = hit.collider.GetComponentInParent<BlockProperties>();
				data.Position = Grid.Quantize( new Vector3( data.Position.x, hit.point.y, data.Position.z ), hit.transform );
			}
			else
				data.Action = Grid.Actions.Blocked;
			return data;
		}

		public void PerformAction( Vector3 direction, Grid.Data data )
		{
			if( grabbed == true || Health.IsAlive == false )
				return;
			if( State != States.Idle )
			{
				// Only the latest direction is kept, and it is scanned again when the current
				// action ends, so it meets the world as it is then.
				queued = direction;
				hasQueued = true;
				return;
			}

			Turn( direction );
			if( data.Action == Grid.Actions.Move )
			{
				start = transform.position;
				point.Latch( data.Ground, data.Position );
				targetBlock = data.Block;
				// Water doubles the 0.2 s move to 0.4 s.
				Begin( States.Jumping, IsInWater == true ? MoveDuration * WaterSlowdown : MoveDuration );
				OnMoveBegin.Invoke( this );
			}
			else if( data.Action == Grid.Actions.Attack )
			{
				Begin( States.Attacking, AttackDuration );
				OnAttack.Invoke( this );
				data.Character.Health.Damage( 1, true, MainAxis( direction ), GetComponent<Creature>() != null ? DamageTypes.Baddie : DamageTypes.Default );
			}
			else if( data.Action == Grid.Actions.Interact )
			{
				Begin( States.Attacking, AttackDuration );
				data.Interaction.Interact( this );
			}
		}

		private void Begin( States state, float seconds )
		{
			State = state;
			timer = 0.0f;
			duration = seconds;
			swappable = GetComponentInChildren<SwappableCharacter>();
			squish = GetComponentInChildren<Squish>();
			SwappableCharacterProperties properties = swappable != null ? swappable.CurrentCharacterProperties : null;
			// A SwappableCharacterProperties override replaces the 0.5 jump height and the linear
			// timing; these components are looked up again for every action.
			height = properties != null && properties.OverrideJumpHeight == true ? properties.JumpHeight : JumpHeight;
			curve = properties != null && properties.OverrideMoveCurve == true ? properties.MoveCurve : null;
		}

		void Update()
		{
			if( turning == true )
			{
				turnTimer += Time.deltaTime;
				transform.rotation = Quaternion.Slerp( turnFrom, facing, Mathf.Clamp01( turnTimer / TurnDuration ) );
				turning = turnTimer < TurnDuration;
			}

			if( State == States.Idle )
			{
				// While idle, the character follows its latch's movement only while the latched
				// transform exists and is active.
				if( point.latchTransform && point.latchTransform.gameObject.activeInHierarchy )
					transform.position += point.MovementDelta;
				return;
			}

			timer += Time.deltaTime;
			float progress = Mathf.Clamp01( timer / duration );
			if( State == States.Jumping )
			{
				if( point.latchTransform )
					point.Update();
				float t = curve != null ? curve.Evaluate( progress ) : progress;
				// The horizontal part follows the curve, while the arc follows the raw progress:
				// with height 0.5 the character is 0.5 above the line halfway through and back on
				// it at the end.
				transform.position = Vector3.Lerp( start, point.WorldPosition, t ) + Vector3.up * ( height * Mathf.Sin( progress * Mathf.PI ) );
			}
			Animate( progress );
			if( progress >= 1.0f )
				Finish();
		}

		private void Finish()
		{
			bool landed = State == States.Jumping;
			State = States.Idle;
			Animate( 0.0f );
			if( landed == true )
			{
				transform.position = point.WorldPosition;
				// State is already Idle here, so StepOff, StepOn and OnMoveComplete handlers may
				// start a new action; a queued move then stays queued, because the check below
				// replays it only when nothing has begun.
				BlockProperties previous = CurrentBlockProperties;
				CurrentBlockProperties = targetBlock;
				if( previous != null )
					previous.StepOff( this );
				if( CurrentBlockProperties != null )
					CurrentBlockProperties.StepOn( this );
				OnMoveComplete.Invoke( this );
			}
			if( hasQueued == true && State == States.Idle )
			{
				hasQueued = false;
				AutoAction( queued );
			}
		}

		private void Animate( float progress )
		{
			if( swappable != null )
			{
				swappable.JumpProgress = State == States.Jumping ? progress : 0.0f;
				swappable.AttackProgress = State == States.Attacking ? progress : 0.0f;
			}
			if( squish != null )
				squish.IsSquishing = State == States.Jumping;
		}

		// Follows the ray through its own colliders and others' triggers (stepping just inside each: casts ignore a collider
		// around their origin) to another character, a Generic interaction or a solid collider on the wanted layers.
		private bool Probe( Vector3 origin, Vector3 direction, float distance, LayerMask wanted, out RaycastHit hit )
		{
			// At most 8 hits are stepped through; each skipped hit moves the origin 0.001 past the
			// hit point and shortens the remaining distance by as much.
			for( int i = 0; i < 8 && Physics.Raycast( new Ray( origin, direction ), out hit, distance, -1 ) == true; i++ )
			{
				Character character = hit.collider.GetComponentInParent<Character>();
				Interaction interaction = hit.collider.GetComponentInParent<Interaction>();
				if( character != this && ( character != null || ( interaction != null && interaction.Type == Interaction.Types.Generic ) ) )
					return true;
				// Other colliders stop the ray only when they are solid and on a wanted layer;
				// this character's own colliders and plain triggers are passed.
				if( character == null && hit.collider.isTrigger == false && wanted.ContainsLayer( hit.collider.gameObject.layer ) )
					return true;
				origin = hit.point + direction * 0.001f;
				distance -= hit.distance + 0.001f;
			}
			hit = default( RaycastHit );
			return false;
		}

		private static Vector3 MainAxis( Vector3 d )
		{
			// Ties go to z: (1, 0, 1) gives (0, 0, 1); a direction with no x or z, such as
			// straight up, gives zero.
			if( d.x == 0.0f && d.z == 0.0f )
				return Vector3.zero;
			if( Mathf.Abs( d.x ) > Mathf.Abs( d.z ) )
				return new Vector3( d.x > 0.0f ? 1.0f : -1.0f, 0.0f, 0.0f );
			return new Vector3( 0.0f, 0.0f, d.z > 0.0f ? 1.0f : -1.0f );
		}
	}
}
