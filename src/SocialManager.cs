/*
 * Signs the local user in through Unity's Social API and raises events for sign-in, sign-in error
 * and sign-out.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	public class SocialManager : Singleton<SocialManager>
	{
		public UnityEvent OnGooglePlaySignIn;
		public UnityEvent OnGooglePlaySignOut;
		public UnityEvent OnGooglePlaySignInError;

		private bool signedIn;

		public void SignIn()
		{
			Social.localUser.Authenticate( success =>
			{
				signedIn = success;
				if( success )
					OnGooglePlaySignIn.Invoke();
				else
					OnGooglePlaySignInError.Invoke();
			} );
		}

		public void SignOut()
		{
			// Signing out only clears the flag and notifies listeners; it does nothing when the
			// user is not signed in.
			if( !signedIn )
				return;
			signedIn = false;
			OnGooglePlaySignOut.Invoke();
		}
	}
}
