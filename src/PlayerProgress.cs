/*
 * Holds the run's score and the player's unlockables, and tracks which stage segment the player is
 * in. Unlock raises an unlockable's saved count, saves preferences, adds health for a heart
 * container and then raises OnUnlockable. Update recomputes the current room every frame and fires
 * OnRoomChanged when it changes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	public class PlayerProgress : Singleton<PlayerProgress>
	{
		public Unlockable SelectedCharacter;
		public Unlockable TreasureLoot;
		public Unlockable HeartContainer;
		public Unlockable[] RandomItems;
		public UnityEvent OnRoomChanged;

		public event Action<Unlockable> OnUnlockable;

		public int Score { get; set; }
		public WorldBuilderSegment CurrentRoom { get; private set; }

		public int HeartContainers
		{
			// The number of heart containers is the saved unlock count of that one Unlockable;
			// with none assigned, it is 0.
			get { return HeartContainer != null ? HeartContainer.UnlockCount : 0; }
		}

		public void Unlock( Unlockable unlockable )
		{
			if( unlockable == null )
				return;
			unlockable.UnlockCount++;
			// Writes every preference to disk, including the count just raised.
			SkelePrefs.Save();
			if( unlockable == HeartContainer && Singleton<Player>.Instance != null )
			{
				Health health = Singleton<Player>.Instance.Character.Health;
				health.SetMax( health.MaxHealth + 1 );
				health.Heal( 1 );
			}
			if( OnUnlockable != null )
				OnUnlockable( unlockable );
		}

		public void UnlockRandomItem()
		{
			// Nothing happens for an empty array. The integer Random.Range excludes its upper
			// bound, so any index from 0 to Length-1 can be picked.
			if( RandomItems.Length > 0 )
				Unlock( RandomItems[ UnityEngine.Random.Range( 0, RandomItems.Length ) ] );
		}

		private void Update()
		{
			WorldBuilder builder = Singleton<WorldBuilder>.Instance;
			Player player = Singleton<Player>.Instance;
			if( builder == null || player == null || builder.CurrentStage == null )
				return;
			float z = player.transform.position.z;
			WorldBuilderSegment room = null;
			foreach( WorldBuilderSegment segment in builder.CurrentStage.Segments )
			{
				SegmentProperties properties = segment.InstanceProperties;
				if( properties == null )
					continue;
				// A segment starts at its entrance if it has one, otherwise at its own transform.
				Transform start = properties.Entrance != null ? properties.Entrance.transform : properties.transform;
				// The last segment in list order whose start is at or behind the player's z wins.
				// For example, starts at 0, 10 and 20 with player z 14 give the second segment;
				// before the first start, room stays null.
				if( start.position.z <= z )
					room = segment;
			}
			// Fires only on a change, including a change to null.
			if( room != CurrentRoom )
			{
				CurrentRoom = room;
				OnRoomChanged.Invoke();
			}
		}
	}
}
