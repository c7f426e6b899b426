/*
 * Keeps tap behaviour, graphics quality and game mode. Only the mode is saved: it is stored under
 * one SkelePrefs key, restored in Awake and written on every set of GameMode.
 */
using UnityEngine;

namespace Skeletomb
{
	public class GameSettings : Singleton<GameSettings>
	{
		private const string ModeKey = "GameMode";

		public TapBehaviours TapBehaviour;
		public int GraphicsQuality;
		public Transform DPadBottomRight;
		public Transform DPadBottomLeft;

		[SerializeField] private GameModes gameMode;

		public GameModes GameMode
		{
			get { return gameMode; }
			set
			{
				gameMode = value;
				SkelePrefs.SetInt( ModeKey, (int)value );
			}
		}

		private void Awake()
		{
			// When nothing is saved, the mode falls back to the value serialized in the inspector.
			gameMode = (GameModes)SkelePrefs.GetInt( ModeKey, (int)gameMode );
		}

		// Cycles Tutorial -> Adventure -> Endless -> Labyrinth -> ...; skipTutorial leaves the tutorial out of the cycle.
		public void NextGameMode( bool skipTutorial )
		{
			int count = System.Enum.GetValues( typeof( GameModes ) ).Length;
			// With four modes, Labyrinth (3) + 1 = 4, and 4 % 4 = 0 gives Tutorial; with
			// skipTutorial, one more step gives Adventure.
			GameModes next = (GameModes)( ( (int)gameMode + 1 ) % count );
			if( skipTutorial && next == GameModes.Tutorial )
				next = (GameModes)( ( (int)next + 1 ) % count );
			GameMode = next;
			WriteToUI();
		}

		/// <summary>
		/// Shows only the D-pad that matches TapBehaviour and hides the other one; D-pad slots that
		/// are null are skipped.
		/// </summary>
		public void WriteToUI()
		{
			if( DPadBottomRight != null )
				DPadBottomRight.gameObject.SetActive( TapBehaviour == TapBehaviours.DPadBottomRight );
			if( DPadBottomLeft != null )
				DPadBottomLeft.gameObject.SetActive( TapBehaviour == TapBehaviours.DPadBottomLeft );
		}
	}
}
