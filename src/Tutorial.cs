/*
 * Shows the tutorial prompts. OnEnable subscribes to ThisGame's start and end-game events and
 * finds the eight D-pad arrow images by child name under the GameSettings D-pad transforms. On
 * game start, it gives the exit door a zoom transition and a splash icon, and registers
 * OnCompleteTutorial for the next level load. CompletedStep only moves forward: it toggles the
 * panel, images and animator triggers by step and TapBehaviour, picks which arrows pulse, and
 * shows localized text keyed by step. Update tints the chosen arrows each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Skeletomb
{
	public class Tutorial : MonoBehaviour
	{
		public bool UseText = true;
		public SocialElement TutorialAchievement = null;
		public Image VisualPanel = null;
		public Animator VisualAnimator = null;
		public Image BaddieImage = null;
		public Sprite CrateSprite = null;
		public Sprite BaddieSprite = null;
		public Image SwordImage = null;
		public RectTransform SlashRectTransform = null;
		private Image rightUpImage = null;
		private Image rightDownImage = null;
		private Image rightLeftImage = null;
		private Image rightRightImage = null;
		private Image leftUpImage = null;
		private Image leftDownImage = null;
		private Image leftLeftImage = null;
		private Image leftRightImage = null;
		/// <summary>
		/// All eight arrow images; they must be gathered in OnEnable before ResetDPadColors or
		/// CompletedStep runs.
		/// </summary>
		private Image[] DPadImages = null;
		/// <summary>
		/// The arrows Update is pulsing; null means none are pulsing.
		/// </summary>
		private Image[] DPadPulseImages = null;
		public Color DPadPulseColor = Color.red;

		/// <summary>
		/// Sets every arrow back to white and stops the pulse.
		/// </summary>
		private void ResetDPadColors()
		{
			foreach (Image image in DPadImages)
			{
				image.color = Color.white;
			}
			DPadPulseImages = null;
		}

		/// <summary>
		/// Starts at -1 so that step 0 is accepted first.
		/// </summary>
		private int currentStep = -1;

		private static DelayedCallback pl = null;

		private void OnEnable()
		{
			Singleton<ThisGame>.Instance.OnStartGame.AddListener(OnStartGame);
			Singleton<ThisGame>.Instance.OnAfterEndGame.AddListener(OnAfterEndGame);
			VisualPanel.gameObject.SetActive(false);

			// Each lookup expects a child named for the direction that holds a child named
			// "Image".
			rightUpImage = Singleton<GameSettings>.Instance.DPadBottomRight.FindChild("Up").FindChild("Image").GetComponent<Image>();
			rightDownImage = Singleton<GameSettings>.Instance.DPadBottomRight.FindChild("Down").FindChild("Image").GetComponent<Image>();
			rightLeftImage = Singleton<GameSettings>.Instance.DPadBottomRight.FindChild("Left").FindChild("Image").GetComponent<Image>();
			rightRightImage = Singleton<GameSettings>.Instance.DPadBottomRight.FindChild("Right").FindChild("Image").GetComponent<Image>();
			leftUpImage = Singleton<GameSettings>.Instance.DPadBottomLeft.FindChild("Up").FindChild("Image").GetComponent<Image>();
			leftDownImage = Singleton<GameSettings>.Instance.DPadBottomLeft.FindChild("Down").FindChild("Image").GetComponent<Image>();
			leftLeftImage = Singleton<GameSettings>.Instance.DPadBottomLeft.FindChild("Left").FindChild("Image").GetComponent<Image>();
			leftRightImage = Singleton<GameSettings>.Instance.DPadBottomLeft.FindChild("Right").FindChild("Image").GetComponent<Image>();
			DPadImages = new Image[]
			{
				rightUpImage,
				rightDownImage,
				rightLeftImage,
				rightRightImage,
				leftUpImage,
				leftDownImage,
				leftLeftImage,
				leftRightImage
			};
		}
		private void Update()
		{
			if (DPadPulseImages != null)
			{
				for (int i = 0; i < DPadPulseImages.Length; i++)
				{
					// sin(t*7)*0.5+0.5 runs from 0 to 1, so the tint swings between white and
					// DPadPulseColor about every 0.9 seconds.
					DPadPulseImages[i].color = Color.Lerp(Color.white, DPadPulseColor, Mathf.Sin(Time.timeSinceLevelLoad * 7.0f) * 0.5f + 0.5f);
				}
			}
		}
		private void OnStartGame()
		{
			// Removes itself, so it runs once per enable. WorldBuilder clears OnNextLevelLoaded
			// after each invoke, so OnCompleteTutorial is also one-shot.
			Singleton<ThisGame>.Instance.OnStartGame.RemoveListener(OnStartGame);
			Singleton<WorldBuilder>.Instance.OnNextLevelLoaded.AddListener(OnCompleteTutorial);
			Door exitDoor = Singleton<WorldBuilder>.Instance.CurrentStage.GetExitDoor();
			if (exitDoor != null)
			{
				exitDoor.SpecialTransition = true;
				exitDoor.SpecialTransitionEffect = CameraEffects.EffectTypes.Zoom;
				exitDoor.SplashSprite = Singleton<IconManager>.Instance.LabyrinthModeIcon;
			}
			CompletedStep(0);
		}
		private void OnAfterEndGame()
		{
			// Switches game mode and restores the music pitch and volume on the following frame.
			Singleton<GameSettings>.Instance.NextGameMode(true);
			Singleton<ThisGame>.Instance.RunNextFrame(delegate()
				{
					AudioManager.SetMusicPitch(1.0f);
					AudioManager.FadeIn(1.0f);
				});
		}
		private void OnCompleteTutorial()
		{
			// Completion counts only when the loaded stage is past the first one (StageID above
			// 0); only then are the achievement unlocked and the mode advanced.
			if (Singleton<WorldBuilder>.Instance.CurrentStage.StageID > 0)
			{
				TutorialAchievement.UnlockAchievement();
				Singleton<GameSettings>.Instance.NextGameMode(true);
			}
		}
		private void OnDisable()
		{
			// Guarded so unsubscribing is skipped when no ThisGame instance exists.
			if (Singleton<ThisGame>.Instance != null)
			{
				Singleton<ThisGame>.Instance.OnStartGame.RemoveListener(OnStartGame);
				Singleton<ThisGame>.Instance.OnAfterEndGame.RemoveListener(OnAfterEndGame);
			}
			ResetDPadColors();
		}
		public void CompletedStep(int step)
		{
			// Repeated or older steps are ignored; after step 2, a call with 1 or 2 changes
			// nothing.
			if (step <= currentStep)
			{
				return;
			}
			currentStep = step;

			int textAltSuffix = 0; // 1 'Alt', 2 'Alt2', 3 .. 'Alt3'
			switch (step)
			{
			case 0:
				VisualPanel.gameObject.SetActive(true);
				SlashRectTransform.gameObject.SetActive(false);
				BaddieImage.gameObject.SetActive(false);
				SwordImage.gameObject.SetActive(false);
				// Step 0 picks its prompt from the tap behaviour. Swipe-style modes play SwipeUp,
				// screen-edge and D-pad modes hide the panel, and D-pad modes pulse both up
				// arrows.
				switch (Singleton<GameSettings>.Instance.TapBehaviour)
				{
				case TapBehaviours.MoveForward:
				case TapBehaviours.Attack:
				{
					VisualAnimator.SetTrigger("SwipeUp");
					textAltSuffix = 1;
					break;
				}
				case TapBehaviours.ScreenEdge:
				{
					textAltSuffix = 2;
					VisualPanel.gameObject.SetActive(false);
					break;
				}
				case TapBehaviours.DPadBottomRight:
				case TapBehaviours.DPadBottomLeft:
				{
					textAltSuffix = 3;
					VisualPanel.gameObject.SetActive(false);
					DPadPulseImages = new Image[]
					{
						leftUpImage,
						rightUpImage
					};
					break;
				}
				default:
				{
					VisualAnimator.SetTrigger("Tap");
					break;
				}
				}
				break;
			// Step 1 plays the swipe animation; D-pad modes instead pulse both right arrows.
			case 1:
				ResetDPadColors();
				SlashRectTransform.gameObject.SetActive(false);
				BaddieImage.gameObject.SetActive(false);
				SwordImage.gameObject.SetActive(false);
				VisualAnimator.SetTrigger("Swipe");
				switch (Singleton<GameSettings>.Instance.TapBehaviour)
				{
				case TapBehaviours.ScreenEdge:
				{
					textAltSuffix = 2;
					break;
				}
				case TapBehaviours.DPadBottomRight:
				case TapBehaviours.DPadBottomLeft:
				{
					textAltSuffix = 3;
					VisualPanel.gameObject.SetActive(false);
					DPadPulseImages = new Image[]
					{
						leftRightImage,
						rightRightImage
					};
					break;
				}
				}
				break;
			case 2:
				ResetDPadColors();
				VisualPanel.gameObject.SetActive(false);
				switch (Singleton<GameSettings>.Instance.TapBehaviour)
				{
				case TapBehaviours.DPadBottomRight:
				case TapBehaviours.DPadBottomLeft:
				{
					VisualPanel.gameObject.SetActive(false);
					break;
				}
				}
				break;
			case 3:
			case 4:
				ResetDPadColors();
				VisualPanel.gameObject.SetActive(true);
				// Step 3 shows the crate sprite and step 4 the baddie sprite; Attack mode shows a
				// tap instead of a swipe.
				BaddieImage.sprite = (step == 3 ? CrateSprite : BaddieSprite);
				SlashRectTransform.gameObject.SetActive(true);
				BaddieImage.gameObject.SetActive(true);
				SwordImage.gameObject.SetActive(true);
				if (Singleton<GameSettings>.Instance.TapBehaviour == TapBehaviours.Attack)
				{
					VisualAnimator.SetTrigger("Tap");
					textAltSuffix = 1;
				}
				else
				{
					VisualAnimator.SetTrigger("SwipeUp");
				}
				switch (Singleton<GameSettings>.Instance.TapBehaviour)
				{
				case TapBehaviours.ScreenEdge:
				{
					VisualPanel.gameObject.SetActive(false);
					break;
				}
				case TapBehaviours.DPadBottomRight:
				case TapBehaviours.DPadBottomLeft:
				{
					VisualPanel.gameObject.SetActive(false);
					if (step == 3)
					{
						DPadPulseImages = new Image[]
						{
							leftUpImage,
							rightUpImage
						};
					}
					else
					{
						// On step 4, D-pad modes pulse all eight arrows.
						DPadPulseImages = DPadImages;
					}
					break;
				}
				}
				break;
			case 5:
				ResetDPadColors();
				VisualPanel.gameObject.SetActive(false);
				break;
			}

			if (UseText)
			{
				string suffix = string.Empty;
				switch (textAltSuffix)
				{
				case 1:
				{
					suffix = "Alt";
					break;
				}
				case 2:
				{
					suffix = "Alt2";
					break;
				}
				case 3:
				{
					suffix = "Alt3";
					break;
				}
				}
				// The suffix is joined into the format string itself. Step 2 with ScreenEdge gives
				// "TutorialStep3Alt2"; step 0 in a default mode gives "TutorialStep1".
				string key = string.Format("TutorialStep{0}" + suffix, step + 1);
				Singleton<HUD>.Instance.DisplayText(Localization.Translate(key, string.Empty), true);
			}
		}
	}
}
