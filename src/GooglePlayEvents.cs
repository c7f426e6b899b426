/*
 * Relays the shared SocialManager's sign-in, sign-out and sign-in error events to this object's
 * own events, and fires OnGooglePlayAny after each of them. Listeners are added in OnEnable and
 * removed in OnDisable. As a result, a disabled object receives nothing, and enabling it again
 * does not stack duplicate listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Skeletomb
{
    public class GooglePlayEvents : MonoBehaviour
    {
        public UnityEvent OnGooglePlaySignIn;
        public UnityEvent OnGooglePlaySignOut;
        public UnityEvent OnGooglePlaySignInError;
        public UnityEvent OnGooglePlayAny;

        void OnEnable()
        {
            SocialManager.Instance.OnGooglePlaySignIn.AddListener(_OnGooglePlaySignIn);
            SocialManager.Instance.OnGooglePlaySignOut.AddListener(_OnGooglePlaySignOut);
            SocialManager.Instance.OnGooglePlaySignInError.AddListener(_OnGooglePlaySignInError);
        }

        /// <summary>
        /// Removing the same method references that OnEnable added is what detaches them, so
        /// SocialManager.Instance must still be reachable when this runs.
        /// </summary>
        void OnDisable()
        {
            SocialManager.Instance.OnGooglePlaySignIn.RemoveListener(_OnGooglePlaySignIn);
            SocialManager.Instance.OnGooglePlaySignOut.RemoveListener(_OnGooglePlaySignOut);
            SocialManager.Instance.OnGooglePlaySignInError.RemoveListener(_OnGooglePlaySignInError); 
        }

        void _OnGooglePlaySignIn()
        {
            // The specific event is invoked before OnGooglePlayAny, so Any listeners run after the
            // specific ones in all three handlers.
            if (OnGooglePlaySignIn != null) {
                OnGooglePlaySignIn.Invoke();
            }
            if (OnGooglePlayAny != null) {
                OnGooglePlayAny.Invoke();
            }
        }

        void _OnGooglePlaySignOut()
        {
            if (OnGooglePlaySignOut != null) {
                OnGooglePlaySignOut.Invoke();
            }
            if (OnGooglePlayAny != null) {
                OnGooglePlayAny.Invoke();
            }
        }

        void _OnGooglePlaySignInError()
        {
            if (OnGooglePlaySignInError != null) {
                OnGooglePlaySignInError.Invoke();
            }
            if (OnGooglePlayAny != null) {
                OnGooglePlayAny.Invoke();
            }
        }
    }
}
