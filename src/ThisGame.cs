/*
 * Runs the game's lifecycle. NewGame loads a stage and resets score, health and position without
 * starting play; StartGame enables controls and links the player's death to EndGame; EndGame
 * raises its two events once per started game. Pausing works through Time.timeScale, so
 * scaled-time waits and transitions stop while paused. Controls are blocked before the start and
 * while paused.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	public class ThisGame : Singleton<ThisGame>
	{
		public UnityEvent OnNewGame;
		public UnityEvent OnStartGame;
		public UnityEvent OnEndGame;
		public UnityEvent OnAfterEndGame;

		private bool isPaused;

		public bool GameStarted { get; private set; }
		public bool PreventRecording { get; set; }
		public bool IsBlockingControls { get { return !GameStarted || IsPaused; } }

		public bool IsPaused
		{
			get { return isPaused; }
			set
			{
				isPaused = value;
				// Forces timeScale to exactly 0 or 1, replacing any other scale that was set.
				Time.timeScale = value ? 0.0f : 1.0f;
			}
		}

		public void NewGame( int stage )
		{
			GameStarted = false;
			// Unpauses but leaves GameStarted false, so controls stay blocked until StartGame.
			IsPaused = false;
			Singleton<WorldBuilder>.Instance.ShuffleThemes();
			Singleton<WorldBuilder>.Instance.LoadStage( stage, true );
			if( Singleton<PlayerProgress>.Instance != null )
				Singleton<PlayerProgress>.Instance.Score = 0;
			Player player = Singleton<Player>.Instance;
			if( player != null )
			{
				player.Character.Health.ResetHealth();
				SwappableCharacter swappable = player.GetComponentInChildren<SwappableCharacter>();
				if( swappable != null && Singleton<PlayerProgress>.Instance != null )
					swappable.SetCharacter( Singleton<PlayerProgress>.Instance.SelectedCharacter );
				Door entrance = Singleton<WorldBuilder>.Instance.CurrentStage.GetEntranceDoor();
				if( entrance != null )
					player.transform.position = entrance.transform.position;
			}
			OnNewGame.Invoke();
		}

		public void StartGame()
		{
			Player player = Singleton<Player>.Instance;
			if( player != null )
			{
				// Removing before adding keeps a single EndGame listener when StartGame is called
				// again.
				player.Character.Health.OnKill.RemoveListener( EndGame );
				player.Character.Health.OnKill.AddListener( EndGame );
			}
			GameStarted = true;
			IsPaused = false;
			OnStartGame.Invoke();
		}

		// The player's death (Health.OnKill, hooked by StartGame) or whatever finishes the run ends the game.
		public void EndGame()
		{
			// A second death or call after the game has ended is ignored, so OnEndGame fires once
			// per started game.
			if( !GameStarted )
				return;
			GameStarted = false;
			IsPaused = false;
			OnEndGame.Invoke();
			// OnAfterEndGame runs only after every OnEndGame listener has returned.
			OnAfterEndGame.Invoke();
		}

		public void ResumeGameImmediately()
		{
			IsPaused = false;
		}
	}
}
