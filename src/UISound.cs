using UnityEngine;

namespace Skeletomb
{
    public class UISound : MonoBehaviour
    {
        public SoundEffect Sound;

        /// <summary>
        /// Calls made during frames 0 to 3 are silently dropped.
        /// </summary>
        public void PlaySound()
        {
            // Don't play the sound when the scene first loads
            if (Time.frameCount > 3) {
                Sound.Play();
            }
        }
    }
}
