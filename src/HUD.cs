/*
 * Switches between full-screen pages, keeping one active at a time, and shows a message line that
 * can clear itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skeletomb
{
	public class HUD : Singleton<HUD>
	{
		private const float TextSeconds = 3.0f;

		public GameObject GamePage;
		public GameObject CreditsPage;
		public Text MessageText;

		private GameObject currentPage;

		public GameObject CurrentPage
		{
			get { return currentPage; }
			set
			{
				// The old page is hidden before the new one is shown. Assigning null just hides
				// the current page.
				if( currentPage != null )
					currentPage.SetActive( false );
				currentPage = value;
				if( currentPage != null )
					currentPage.SetActive( true );
			}
		}

		private void Awake()
		{
			// Setting the field directly takes GamePage as the page already showing, without
			// activating or deactivating anything.
			currentPage = GamePage;
		}

		public void DisplayCredits()
		{
			CurrentPage = CreditsPage;
		}

		// A persistent text stays until the next one replaces it; otherwise it is cleared after a few seconds.
		public void DisplayText( string text, bool persistent )
		{
			// Cancelling first stops an earlier timed clear from wiping this newer text. Invoke
			// finds ClearText by its name, so renaming the method breaks the timed clear. An empty
			// text hides the label.
			CancelInvoke( "ClearText" );
			MessageText.text = text;
			MessageText.gameObject.SetActive( !string.IsNullOrEmpty( text ) );
			if( !persistent )
				Invoke( "ClearText", TextSeconds );
		}

		private void ClearText()
		{
			DisplayText( string.Empty, true );
		}
	}
}
