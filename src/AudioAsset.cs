using UnityEngine;

namespace Skeletomb
{
	// A music asset: themes and the AudioManager hand it around.
	public class AudioAsset : ScriptableObject
	{
		public AudioClip Clip;
	}
}
