/*
 * An asset pairing a clip with a volume; Play hands both to AudioManager.PlaySoundEffect.
 */
using UnityEngine;

namespace Skeletomb
{
	public class SoundEffect : ScriptableObject
	{
		public AudioClip Clip;
		[Range( 0, 1 )] public float Volume = 1.0f;

		public void Play()
		{
			AudioManager.PlaySoundEffect( Clip, Volume );
		}
	}
}
