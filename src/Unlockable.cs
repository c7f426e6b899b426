/*
 * Saves how many times this item was unlocked in SkelePrefs, under a key built from its Name.
 */
using UnityEngine;

namespace Skeletomb
{
	public class Unlockable : MonoBehaviour
	{
		public string Name;

		public int UnlockCount
		{
			get { return SkelePrefs.GetInt( CustomPropKey( "unlockCount" ), 0 ); }
			set { SkelePrefs.SetInt( CustomPropKey( "unlockCount" ), value ); }
		}

		public string CustomPropKey( string property )
		{
			// For example, Name "Sword" gives the key "Unlockable-Sword-unlockCount"; two
			// unlockables with the same Name share one count.
			return string.Format( "Unlockable-{0}-{1}", Name, property );
		}
	}
}
