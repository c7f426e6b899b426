// Stand-in for UnityEngine's Application, Screen, SystemInfo, PlayerPrefs, Debug and RuntimePlatform: written from how src/ calls them.
// Settings come from Host; OpenURL and LoadLevel are recorded there (scenes are not written); PlayerPrefs live in a file under persistentDataPath (written by Save).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public static class Application
	{
		/// <summary>
		/// Always true in this stub, whereas Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isEditor => Host.Platform == RuntimePlatform.OSXEditor || Host.Platform == RuntimePlatform.WindowsEditor || Host.Platform == RuntimePlatform.LinuxEditor;
		public static RuntimePlatform platform => Host.Platform;
		public static string version => Host.Version;

		public static string persistentDataPath
		{
			get
			{
				string path = System.Environment.GetEnvironmentVariable( "SKELETOMB_DATA_PATH" );
				path = string.IsNullOrEmpty( path ) ? Path.Combine( Path.GetTempPath(), "Skeletomb" ) : path;
				Directory.CreateDirectory( path );
				return path;
			}
		}

		public static void OpenURL( string url ) => Host.OpenedUrls.Add( url );

		// scenes are not written: the host records the request
		public static void LoadLevel( string name ) => Host.LoadedLevels.Add( name );
	}

	public static class Screen
	{
		public static int width => Host.ScreenWidth;
		public static int height => Host.ScreenHeight;
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects => Host.SupportsImageEffects;
	}

	public static class Debug
	{
		/// <summary>
		/// Log and LogWarning discard the message in this stub, whereas Unity writes it to the
		/// console and log.
		/// </summary>
		public static void Log( object message ) { }

		public static void LogWarning( object message ) { }

		public static void DrawLine( Vector3 start, Vector3 end, Color color = default( Color ), float duration = 0 ) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static string FilePath => Path.Combine( Application.persistentDataPath, "PlayerPrefs.txt" );

		// One line a key: type (i or s), key and value, tab-separated and escaped.
		static Dictionary<string, object> Prefs
		{
			get
			{
				if( prefs != null )
					return prefs;
				prefs = new Dictionary<string, object>();
				string file = FilePath;
				if( File.Exists( file ) )
					foreach( string line in File.ReadAllLines( file ) )
					{
						string[] p = line.Split( '\t' );
						string v = Uri.UnescapeDataString( p[ 2 ] );
						prefs[ Uri.UnescapeDataString( p[ 1 ] ) ] = p[ 0 ] == "i" ? int.Parse( v, CultureInfo.InvariantCulture ) : (object)v;
					}
				return prefs;
			}
		}

		public static int GetInt( string key, int defaultValue = 0 ) => Prefs.TryGetValue( key, out object v ) && v is int i ? i : defaultValue;
		public static string GetString( string key, string defaultValue = "" ) => Prefs.TryGetValue( key, out object v ) && v is string s ? s : defaultValue;
		public static void SetInt( string key, int value ) => Prefs[ key ] = value;
		public static void SetString( string key, string value ) => Prefs[ key ] = value;
		public static bool HasKey( string key ) => Prefs.ContainsKey( key );
		public static void DeleteAll() => Prefs.Clear();

		/// <summary>
		/// Values reach the file only here, whereas Unity also writes preferences when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			var lines = new List<string>();
			foreach( var kv in Prefs )
				lines.Add( ( kv.Value is int ? "i" : "s" ) + "\t" + Uri.EscapeDataString( kv.Key ) + "\t"
					+ Uri.EscapeDataString( Convert.ToString( kv.Value, CultureInfo.InvariantCulture ) ) );
			File.WriteAllLines( FilePath, lines );
		}
	}
}
