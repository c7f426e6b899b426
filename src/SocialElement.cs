/*
 * An asset naming one achievement. UnlockAchievement reports it as fully done (100) through
 * Unity's Social API and logs a warning if the report fails.
 */
using UnityEngine;

namespace Skeletomb
{
	public class SocialElement : ScriptableObject
	{
		public string AchievementID;

		public void UnlockAchievement()
		{
			Social.ReportProgress( AchievementID, 100.0, success =>
			{
				if( !success )
					Debug.LogWarning( "Achievement not reported: " + AchievementID );
			} );
		}
	}
}
