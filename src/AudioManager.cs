/*
 * Keeps the music source playing the current theme's track. While enabled it listens to
 * WorldBuilder's OnLevelLoaded, and on each load it swaps the clip unless that clip is already
 * playing. Static helpers reach the scene's instance through Singleton. FadeIn drops the volume to
 * zero, and Update raises it again in unscaled time until it is full.
 */
using UnityEngine;

namespace Skeletomb
{
	public class AudioManager : Singleton<AudioManager>
	{
		public AudioSource MusicSource;
		public AudioSource EffectSource;
		public AudioAsset EndlessMusic;

		private float fadeSeconds;

		private void OnEnable()
		{
			if( Singleton<WorldBuilder>.Instance != null )
				Singleton<WorldBuilder>.Instance.OnLevelLoaded.AddListener( OnLevelLoaded );
		}

		private void OnDisable()
		{
			if( Singleton<WorldBuilder>.Instance != null )
				Singleton<WorldBuilder>.Instance.OnLevelLoaded.RemoveListener( OnLevelLoaded );
		}

		// The loaded stage's theme's music plays, going on where the next stage has the same.
		private void OnLevelLoaded()
		{
			AudioAsset music = Singleton<WorldBuilder>.Instance.CurrentTheme.GetBackgroundMusic();
			AudioClip clip = music != null ? music.Clip : null;
			if( clip == MusicSource.clip && MusicSource.isPlaying )
				return;
			MusicSource.Stop();
			MusicSource.clip = clip;
			if( clip != null )
				MusicSource.Play();
		}

		public static void SetMusicPitch( float pitch )
		{
			Instance.MusicSource.pitch = pitch;
		}

		public static void FadeIn( float seconds )
		{
			AudioSource music = Instance.MusicSource;
			music.volume = seconds > 0.0f ? 0.0f : 1.0f;
			if( !music.isPlaying )
				music.Play();
			Instance.fadeSeconds = seconds;
		}

		public static void PlaySoundEffect( AudioClip clip, float volume )
		{
			if( Instance != null && clip != null )
				Instance.EffectSource.PlayOneShot( clip, volume );
		}

		private void Update()
		{
			if( fadeSeconds <= 0.0f )
				return;
			// The volume gains unscaledDeltaTime / fadeSeconds each frame: with 2 s and 1/60 s
			// frames it rises by 1/120 per frame and is full after 120 frames, whatever timeScale
			// is.
			MusicSource.volume = Mathf.Min( 1.0f, MusicSource.volume + Time.unscaledDeltaTime / fadeSeconds );
			if( MusicSource.volume >= 1.0f )
				fadeSeconds = 0.0f;
		}
	}
}
