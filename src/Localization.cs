/*
 * A fixed static table of English strings, looked up by exact, case-sensitive key.
 */
using System.Collections.Generic;

namespace Skeletomb
{
	// the game's texts by key (English); a key without text gives the caller's fallback
	public static class Localization
	{
		static readonly Dictionary<string, string> table = new Dictionary<string, string>
		{
			{ "Version", "Version" },
			{ "TutorialStep1", "Tap to move forward" },
			{ "TutorialStep1Alt", "Swipe up to move forward" },
			{ "TutorialStep1Alt2", "Tap the top of the screen to move forward" },
			{ "TutorialStep1Alt3", "Press up to move forward" },
			{ "TutorialStep2", "Swipe left or right to move sideways" },
			{ "TutorialStep2Alt2", "Tap the sides of the screen to move sideways" },
			{ "TutorialStep2Alt3", "Press left or right to move sideways" },
			{ "TutorialStep4", "Swipe up into the crate to smash it" },
			{ "TutorialStep4Alt", "Tap to smash the crate" },
			{ "TutorialStep5", "Swipe up into the baddie to attack it" },
			{ "TutorialStep5Alt", "Tap to attack the baddie" },
		};

		/// <summary>
		/// The null check comes first because TryGetValue throws on a null key. An unknown key also
		/// gives the fallback; for example, Translate("TutorialStep3", "x") returns "x" because the
		/// table has no step 3.
		/// </summary>
		public static string Translate( string key, string fallback )
		{
			string text;
			return key != null && table.TryGetValue( key, out text ) ? text : fallback;
		}
	}
}
