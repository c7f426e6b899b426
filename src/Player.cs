/*
 * The player's component: it passes four directional commands to its Character unless the game is
 * blocking controls.
 */
using UnityEngine;

namespace Skeletomb
{
	[ RequireComponent( typeof( Character ) ) ]
	public class Player : Singleton<Player>
	{
		private Character character;

		/// <summary>
		/// Looks up the Character once and then uses the cached one; RequireComponent keeps a
		/// Character on the same object.
		/// </summary>
		public Character Character { get { if( character == null ) character = GetComponent<Character>(); return character; } }

		public void QuickLeft() { Quick( Vector3.left ); }
		public void QuickUp() { Quick( Vector3.forward ); }
		public void QuickRight() { Quick( Vector3.right ); }
		public void QuickDown() { Quick( Vector3.back ); }

		private void Quick( Vector3 direction )
		{
			// IsBlockingControls is true before the game starts and while paused, so input in
			// those states is ignored.
			if( Singleton<ThisGame>.Instance.IsBlockingControls == false )
				Character.AutoAction( direction );
		}
	}
}
