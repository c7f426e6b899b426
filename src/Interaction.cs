/*
 * Runs an interaction for a character, either at once or after Delay seconds. It can disable
 * itself after one use, and can destroy its object and refresh the A* graph around it.
 * DisableInteraction and EnableInteraction switch Type off and back, remembering the previous
 * value.
 */
using UnityEngine;
using Pathfinding;
using UnityEngine.Events;

namespace Skeletomb
{
	public class Interaction : MonoBehaviour, INotBatchable
	{
		public enum Types
		{
			Undefined,
			Item,
			Generic,
			Baddie,
			Disabled
		}

		public Types Type;
		public bool SingleInteraction = false;
		[ Range( 0.0f, 1.0f ) ] public float Delay = 0.0f;
        public bool DestroyAfter = false;
		public CharacterEvent OnInteract;
		private GraphUpdateObject graphUpdateObject = new GraphUpdateObject();

		private Types previousType = Types.Disabled;

		public void Interact( Character character )
		{
			if( Delay > 0.0f )
			{
				InteractDelayed( character );
			}
			else
			{
				InteractNow( character );
			}
		}

		void InteractDelayed( Character character )
		{
			this.RunDelayed( () =>
			{
				InteractNow( character );
			}, Delay );
		}

		void InteractNow( Character character )
		{
			if( OnInteract != null )
				OnInteract.Invoke( character );

			// Marks the interaction Disabled after one use.
			if( SingleInteraction == true )
				Type = Types.Disabled;

			if( DestroyAfter == true )
			{
                // Destroy in Unity takes effect at the end of the frame, so the transform is still
                // readable below.
                Destroy( gameObject );

				graphUpdateObject.bounds = new Bounds( transform.position, new Vector3( 3, 3, 3 ) );
				// Rescans a 3-unit box around the removed object so paths can go through the space
				// it filled.
				AstarPath.active.UpdateGraphs( graphUpdateObject );
			}
		}

		public void DisableInteraction()
		{
			// Saving only when enabled means a second DisableInteraction call cannot overwrite the
			// remembered type with Disabled.
			if( Type != Types.Disabled )
			{
				previousType = Type;
				Type = Types.Disabled;
			}
		}

		public void EnableInteraction()
		{
			// Before any disable, previousType is Disabled and this call has no effect.
			if( previousType != Types.Disabled )
			{
				Type = previousType;
			}
		}
	}
}
