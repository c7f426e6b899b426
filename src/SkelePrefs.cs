/*
 * Thin wrappers over PlayerPrefs that add bool and long values and a hook that runs before saving.
 */
using System;
using UnityEngine;

namespace Skeletomb
{
	// the game's saved settings, kept in PlayerPrefs
	public static class SkelePrefs
	{
		public static event Action OnBeforeSaved;

		public static bool GetBool( string key )
		{
			// Any nonzero int reads as true, and a missing key reads as false.
			return GetInt( key ) != 0;
		}

		public static void SetBool( string key, bool value )
		{
			SetInt( key, value ? 1 : 0 );
		}

		public static int GetInt( string key, int defaultValue = 0 )
		{
			return PlayerPrefs.GetInt( key, defaultValue );
		}

		public static void SetInt( string key, int value )
		{
			PlayerPrefs.SetInt( key, value );
		}

		public static long GetLong( string key, long defaultValue = 0 )
		{
			// Longs are stored as strings because PlayerPrefs holds only 32-bit ints; a missing or
			// unparsable string gives the default.
			long value;
			return long.TryParse( PlayerPrefs.GetString( key ), out value ) ? value : defaultValue;
		}

		public static void SetLong( string key, long value )
		{
			PlayerPrefs.SetString( key, value.ToString() );
		}

		public static void Save()
		{
			// Listeners run first, so values they set, such as statistics written with SetLong, go
			// into the same save.
			if( OnBeforeSaved != null )
				OnBeforeSaved();
			PlayerPrefs.Save();
		}
	}
}
