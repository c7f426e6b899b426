using UnityEngine;

namespace Skeletomb
{
	// A stage's entrance or exit: the player walking into the exit loads the next stage and starts at its entrance.
	public class Door : MonoBehaviour
	{
		public enum DoorTypes
		{
			Entrance,
			Exit
		}

		private const float TransitionSeconds = 1.0f;

		public DoorTypes DoorType;
		public bool SpecialTransition;
		public CameraEffects.EffectTypes SpecialTransitionEffect;
		public Sprite SplashSprite;

		private void OnTriggerEnter( Collider other )
		{
			Player player = other.GetComponentInParent<Player>();
			if( DoorType != DoorTypes.Exit || player == null )
				return;
			WorldBuilder builder = Singleton<WorldBuilder>.Instance;
			int score = builder.CurrentTheme.ScorePerStage;
			builder.LoadNextStage();
			Singleton<Statistics>.Instance.GameStagesCleared.Increment();
			Singleton<PlayerProgress>.Instance.Score += score;
			Door entrance = builder.CurrentStage.GetEntranceDoor();
			if( entrance != null )
				player.transform.position = entrance.transform.position;
			CameraEffects effects = FindObjectOfType<CameraEffects>();
			if( SpecialTransition && effects != null )
				Reveal( builder, effects );
		}

		// The new stage appears through the door's own camera effect, with its splash sprite on the fader.
		private void Reveal( WorldBuilder builder, CameraEffects effects )
		{
			CameraEffects.EffectTypes type = SpecialTransitionEffect;
			CameraFader fader = Singleton<FadeManager>.Instance.CameraFader;
			fader.SplashSprite = SplashSprite;
			builder.BeginTransition( t =>
			{
				effects.EffectAmount = 1.0f - t.Progress;
				effects.ActualEffectType = type;
				if( t.IsComplete )
					fader.SplashSprite = null;
			}, TransitionSeconds );
		}
	}
}
