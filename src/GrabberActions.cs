/*
 * Holds at most one grabbed character at a time. It marks that character grabbed, and releases it
 * when another character is grabbed or when ReleaseCharacter is called.
 */
using UnityEngine;

namespace Skeletomb
{
    public class GrabberActions : MonoBehaviour
    {
        private Character grabbing;

        public void GrabCharacter(Collider collider)
        {
            var character = collider.GetComponent<Character>();
            if (character != null) {
                // The previous character is released first, even when it is the same one, which
                // then ends up grabbed again; a collider without a Character leaves the current
                // grab untouched.
                if (grabbing != null) {
                    grabbing.SetGrabbed(false);
                }
                character.SetGrabbed(true);
                grabbing = character;
            }
        }

        public void ReleaseCharacter()
        {
            if (grabbing != null) {
                grabbing.SetGrabbed(false);
                grabbing = null;
            }
        }
    }
}
