// Stand-in for Unity's services (UnityEngine.Advertisements, UnityEngine.Analytics, UnityEngine.Social,
// UnityEngine.SocialPlatforms(.GameCenter)): written from how src/ calls them.
// Plain: each records what it was asked; Host exposes the records, which Host.Reset clears.
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		internal static string appId;
		internal static readonly List<string> shown = new List<string>();

		static Advertisement()
		{
			Host.OnReset += () => { appId = null; shown.Clear(); };
		}

		/// <summary>
		/// Fixed at true here; Unity reports whether the platform supports ads.
		/// </summary>
		public static bool isSupported { get { return true; } }

		public static void Initialize( string appId )
		{
			Advertisement.appId = appId;
		}

		/// <summary>
		/// Ignores the placement: ready once Initialize has run, unlike Unity, which checks that an
		/// ad is loaded.
		/// </summary>
		public static bool IsReady( string placementId )
		{
			return appId != null;
		}

		public static void Show( string placementId, ShowOptions options )
		{
			ShowResult result = IsReady( placementId ) ? ShowResult.Finished : ShowResult.Failed;
			if( result == ShowResult.Finished )
				shown.Add( placementId );
			if( options != null && options.resultCallback != null )
				options.resultCallback( result );
		}
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		internal static readonly List<(string Name, IDictionary<string, object> Data)> events = new List<(string Name, IDictionary<string, object> Data)>();

		static Analytics()
		{
			Host.OnReset += () => events.Clear();
		}

		public static AnalyticsResult CustomEvent( string customEventName, IDictionary<string, object> eventData )
		{
			events.Add( ( customEventName, eventData ) );
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate( Action<bool> callback );
	}
}

// Only imported by src/: a type makes the namespace exist.
namespace UnityEngine.SocialPlatforms.GameCenter
{
	internal class GameCenterNamespace
	{
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public void Authenticate( Action<bool> callback )
			{
				if( callback != null )
					callback( !Host.SignInFails );
			}
		}

		static readonly LocalUser user = new LocalUser();
		internal static readonly List<string> reported = new List<string>();

		static Social()
		{
			Host.OnReset += () => { reported.Clear(); Host.SignInFails = false; };
		}

		public static ILocalUser localUser { get { return user; } }

		/// <summary>
		/// Always reports success; Unity passes the platform's result.
		/// </summary>
		public static void ReportProgress( string achievementID, double progress, Action<bool> callback )
		{
			reported.Add( achievementID );
			if( callback != null )
				callback( true );
		}
	}

	public static partial class Host
	{
		public static bool SignInFails;
		public static string AdAppId { get { return Advertisement.appId; } }
		public static List<string> AdsShown { get { return Advertisement.shown; } }
		public static List<(string Name, IDictionary<string, object> Data)> AnalyticsEvents { get { return Analytics.Analytics.events; } }
		public static List<string> ReportedAchievements { get { return Social.reported; } }
	}
}
