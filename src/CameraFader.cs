/*
 * Draws a full-screen overlay through OnGUI, using either the fade colour at FadeAmount opacity or
 * an opaque forced colour, with an optional splash sprite on top. Each setter re-evaluates
 * enabled, so OnGUI runs only while there is something to draw.
 */
using UnityEngine;

namespace Skeletomb {
	public class CameraFader : MonoBehaviour {
		[System.NonSerialized]
		public Sprite SplashSprite;
		[System.NonSerialized]
		public float SplashSpriteOpacity = 1.0f;

		public Color FadeColor = Color.black;
		private Color forcedColor = Color.black;
		
		private float fadeAmount;
		private bool forcingColor;
		
		public float FadeAmount {
			// Reads zero while paused, so the overlay turns invisible but the stored amount is
			// kept.
			get { return Singleton<ThisGame>.Instance.IsPaused ? 0.0f : this.fadeAmount; }
			set {
				fadeAmount = value;
				RefreshFadeImage();
			}
		}

		public void BeginForceColor(Color color) {
			forcingColor = true;
			forcedColor = color;

			RefreshFadeImage();
		}

		public void EndForceColor() {
			forcingColor = false;
			RefreshFadeImage();
		}

		private void RefreshFadeImage() {
			this.enabled = forcingColor || fadeAmount > 0.01f;
		}

		void OnGUI() {
			Color color = forcingColor ? forcedColor : FadeColor;
			color.a = forcingColor ? 1.0f : FadeAmount;
			GUI.color = color;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);

			if(SplashSprite != null) {
				GUI.color = new Color(1,1,1, SplashSpriteOpacity);

				Rect screenRect = Camera.main.pixelRect;
				Vector2 paddingFraction = new Vector2(0.75f, 0.75f);
				Vector2 sizeFraction = new Vector2(1-paddingFraction.x, 1-paddingFraction.y);
				// With 0.75 padding the sprite box is a quarter of each dimension, centred: on a
				// 1920-wide rect x moves by 720 and width becomes 480.
				screenRect.position += new Vector2(screenRect.width * paddingFraction.x * 0.5f, screenRect.height * paddingFraction.y * 0.5f);
				screenRect.width *= sizeFraction.x;
				screenRect.height *= sizeFraction.y;
				
				GUI.DrawTexture(screenRect, SplashSprite.texture, ScaleMode.ScaleToFit);
			}
		}
	}
}
