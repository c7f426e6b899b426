using UnityEngine;
using System.Collections.Generic;

/*
 * Persistence is used so we can create variables in the editor with the default value and then we can change them mid game
 * 
 * since Prefabs are destroyed and recreated it causes problems to change it since the unity inspector keeps setting the script back to the prefabs value
 * 
 * advantages:
 * - easy to create in editor
 * 
 * disadvantages:
 * - easy to mess up in play/edit mode
 * - no editor code hints in code (have to type the key exactly and its case sensitive)
 * 
*/
namespace Skeletomb
{
	/// <summary>
	/// Static state outlives scene reloads and destroyed prefabs, so values stay until Clear is
	/// called. String and int keys are kept in separate stores.
	/// </summary>
	public static class Persistence
	{
		private static Dictionary<string, bool> StringBools = new Dictionary<string, bool>();
		private static Dictionary<int, bool> IntBools = new Dictionary<int, bool>();

		public static void Clear()
		{
			StringBools.Clear();
			IntBools.Clear();
		}

		/// <summary>
		/// String keys are case sensitive, so "Door" and "door" are different entries.
		/// </summary>
		public static void SetBool(string key, bool value)
		{
			if (!StringBools.ContainsKey(key))
			{
				StringBools.Add (key, value);
			}
			else
			{
				StringBools[key] = value;
			}
		}

		/// <summary>
		/// A missing key returns defaultValue without storing it.
		/// </summary>
		public static bool GetBool(string key, bool defaultValue = false)
		{
			return StringBools.ContainsKey(key) ? StringBools[key] : defaultValue;
		}

		public static void SetBool(int key, bool value)
		{
			if (!IntBools.ContainsKey(key))
			{
				IntBools.Add (key, value);
			}
			else
			{
				IntBools[key] = value;
			}
		}
		
		public static bool GetBool(int key, bool defaultValue = false)
		{
			return IntBools.ContainsKey(key) ? IntBools[key] : defaultValue;
		}
	}
}
