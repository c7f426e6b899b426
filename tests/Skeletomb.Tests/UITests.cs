/*
 * Covers HUD, menu and service components by assembling just enough of the game scene and driving
 * it through game calls and Host frames. Game adds settings, a world builder with a zero-room
 * tutorial theme, pathfinding, the player, progress and ThisGame. Outcomes are read from UI state
 * such as text, colours, sprites and enabled flags. They are also read from Host's records of
 * loaded levels, achievements, ads and analytics events. Components whose setup must be complete
 * before they enable are built on inactive objects and activated last.
 */
using System.Collections.Generic;
using System.Linq;
using Skeletomb;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Skeletomb.Tests
{
	public class UITests : Scene
	{
		static T Add<T>( string name = "" ) where T : Component
		{
			return new GameObject( name ).AddComponent<T>();
		}

		// the game scene's managers: a world of empty stages, the player, an A* graph
		static ThisGame Game()
		{
			Add<GameSettings>();
			WorldTheme theme = ScriptableObject.CreateInstance<WorldTheme>();
			theme.RoomCount = 0;
			WorldBuilder world = Add<WorldBuilder>();
			world.TutorialThemes = new[] { theme };
			Add<AstarPath>();
			Add<Player>();
			Add<PlayerProgress>();
			return Add<ThisGame>();
		}

		// a D-pad: Up/Down/Left/Right buttons, each with an Image child
		static Transform DPad()
		{
			Transform pad = new GameObject().transform;
			foreach( string d in new[] { "Up", "Down", "Left", "Right" } )
			{
				Transform button = new GameObject( d ).transform;
				button.SetParent( pad );
				// Each button gets an Image child named "Image", giving paths such as "Up/Image"
				// that the tutorial test looks up.
				Add<Image>( "Image" ).transform.SetParent( button );
			}
			return pad;
		}

		[Fact]
		public void Tutorial_ShowsStepsThenCompletesOnNextLevel()
		{
			ThisGame game = Game();
			GameSettings settings = GameSettings.Instance;
			// One pad serves as both bottom-left and bottom-right, so the tint read through
			// DPadBottomLeft is the one applied for the bottom-right tap layout.
			settings.DPadBottomLeft = settings.DPadBottomRight = DPad();
			settings.TapBehaviour = TapBehaviours.DPadBottomRight;
			Text message = Add<Text>();
			Add<HUD>().MessageText = message;
			GameObject go = new GameObject();
			// The tutorial's references must be in place before it enables, so the object is
			// activated only after they are set.
			go.SetActive( false );
			Tutorial tutorial = go.AddComponent<Tutorial>();
			tutorial.VisualPanel = Add<Image>();
			tutorial.VisualAnimator = Add<Animator>();
			tutorial.BaddieImage = Add<Image>();
			tutorial.SwordImage = Add<Image>();
			tutorial.SlashRectTransform = Add<RectTransform>();
			tutorial.BaddieSprite = new Sprite();
			tutorial.TutorialAchievement = ScriptableObject.CreateInstance<SocialElement>();
			tutorial.TutorialAchievement.AchievementID = "tutorial";
			go.SetActive( true );
			game.NewGame( 0 );
			game.StartGame();
			Host.Step( 0.1f );
			Assert.Equal( "Press up to move forward", message.text );
			// The first step highlights the Up button, so its Image is no longer white.
			Assert.NotEqual( Color.white, settings.DPadBottomLeft.Find( "Up/Image" ).GetComponent<Image>().color );
			// With tap-to-attack selected, completing steps 4 then 3 moves the tutorial on to the
			// attack prompt.
			settings.TapBehaviour = TapBehaviours.Attack;
			tutorial.CompletedStep( 4 );
			tutorial.CompletedStep( 3 );
			Assert.Equal( "Tap to attack the baddie", message.text );
			Assert.Equal( new[] { "Tap" }, tutorial.VisualAnimator.Triggers );
			Assert.Same( tutorial.BaddieSprite, tutorial.BaddieImage.sprite );
			Assert.True( tutorial.VisualPanel.gameObject.activeSelf );
			// Loading the next stage ends the tutorial: its achievement ID is reported and the
			// game mode becomes Adventure.
			WorldBuilder.Instance.LoadNextStage();
			Assert.Equal( new[] { "tutorial" }, Host.ReportedAchievements );
			Assert.Equal( GameModes.Adventure, settings.GameMode );
		}

		[Fact]
		public void UIMeter_ColoursSegmentsFromValue()
		{
			UIMeter meter = Add<UIMeter>();
			for( int i = 0; i < 3; i++ )
				Add<Image>().transform.SetParent( meter.transform );
			meter.normalizedValue = 0.5f;
			// With three segments at value 0.5, the first two are highlighted and the third keeps
			// the base colour.
			Assert.Equal( new[] { meter.HighlightColor, meter.HighlightColor, meter.BaseColor }, meter.Visuals.Select( v => v.color ) );
		}

		[Fact]
		public void UIMultiToggle_CyclesSkippingDeprecatedShowingDisabled()
		{
			GameObject go = new GameObject();
			go.SetActive( false );
			var toggle = go.AddComponent<UIMultiToggle>();
			Image image = go.AddComponent<Image>();
			toggle.StateSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
			toggle.DepricatedStates = new[] { 1 };
			toggle.DisabledStates = new[] { 2 };
			toggle.DisabledImage = Add<Image>();
			go.SetActive( true );
			// From state 0 the toggle skips deprecated state 1 and lands on 2, a disabled state,
			// so DisabledImage shows. The next toggle wraps to 0 and hides it.
			toggle.Toggle();
			Assert.Equal( 2, toggle.Value );
			Assert.Same( toggle.StateSprites[ 2 ], image.sprite );
			Assert.True( toggle.DisabledImage.enabled );
			toggle.Toggle();
			Assert.Same( toggle.StateSprites[ 0 ], image.sprite );
			Assert.False( toggle.DisabledImage.enabled );
		}

		[Fact]
		public void UISound_PlaysOnlyAfterTheFirstFrames()
		{
			var audio = Add<AudioManager>();
			audio.EffectSource = audio.gameObject.AddComponent<AudioSource>();
			UISound sound = Add<UISound>();
			sound.Sound = ScriptableObject.CreateInstance<SoundEffect>();
			sound.Sound.Clip = new AudioClip( "click", 1, 1 );
			// The call made before any frame is silent. After four 0.1 s frames the second call
			// plays, so exactly one one-shot is recorded.
			sound.PlaySound();
			Host.Step( 0.1f, 4 );
			sound.PlaySound();
			Assert.Equal( new[] { sound.Sound.Clip }, audio.EffectSource.OneShots );
		}

		[Fact]
		public void UnlockScene_ShowsSpinsZoomsThenReturnsToGame()
		{
			Add<SceneSelector>();
			var unlock = Add<UnlockScene>();
			unlock.ZoomCurve = unlock.SpinCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
			unlock.DisplayParent = new GameObject().transform;
			GameObject previous = new GameObject();
			previous.transform.SetParent( unlock.DisplayParent );
			unlock.Background = new GameObject().transform;
			var ortho = Add<OrthographicSquare>();
			ortho.OrthographicSize = 2;
			ortho.transform.SetParent( unlock.transform );
			unlock.SendMessage( "ShowUnlockable", Add<Unlockable>( "Sword" ) );
			// After 1 s the old display child is gone and the unlockable's clone is shown turned
			// 135° about y. The orthographic size has gone from 2 to 8, and the background is at
			// 0.25, i.e. 2/8. No level is loaded yet.
			Host.Step( 1 );
			Transform shown = unlock.DisplayParent.GetChild( 0 );
			Assert.True( previous == null );
			Assert.Equal( "Sword(Clone)", shown.name );
			Assert.Equal( 135, shown.localEulerAngles.y, 2 );
			Assert.Equal( 8, ortho.OrthographicSize, 4 );
			Assert.True( unlock.Background.localScale == Vector3.one * 0.25f );
			Assert.Empty( Host.LoadedLevels );
			// Three more seconds bring the size back to 2 and load the Game scene.
			Host.Step( 1.5f, 2 );
			Assert.Equal( 2, ortho.OrthographicSize );
			Assert.Equal( new[] { "Game" }, Host.LoadedLevels );
		}

		[Fact]
		public void VersionText_ShowsTranslatedWordAndVersion()
		{
			Host.Version = "2.3";
			// The text is set when the component is added, joining the word with Host.Version.
			Assert.Equal( "Version 2.3", new GameObject( "", typeof( Text ), typeof( VersionText ) ).GetComponent<Text>().text );
		}

		[Fact]
		public void VoxelImage_TurnsQuadsIntoUIVertices()
		{
			Vector3[] corners = { Vector3.zero, Vector3.right, Vector3.up, Vector3.one };
			GameObject go = new GameObject();
			go.SetActive( false );
			VoxelImage image = go.AddComponent<VoxelImage>();
			image.Mesh = new Mesh { vertices = corners, normals = new Vector3[ 4 ], tangents = new Vector4[ 4 ], uv = new Vector2[ 4 ], triangles = new[] { 0, 1, 2, 2, 3, 0 } };
			image.Material = new Material( (Shader)null );
			go.SetActive( true );
			// The quad's four corners come out as UI vertices in the order 1, 2, 0, 3.
			Assert.Equal( new[] { corners[ 1 ], corners[ 2 ], corners[ 0 ], corners[ 3 ] }, go.GetComponent<CanvasRenderer>().Vertices.Select( v => v.position ) );
		}

		[Fact]
		public void OscillatingGUI_Oscillates()
		{
			RectTransform rect = (RectTransform)Add<OscillatingGUI>().transform;
			rect.anchoredPosition = new Vector2( 5, 0 );
			Host.Step( 0.25f );
			// After 0.25 s the y offset is 3, while x keeps its 5.
			Assert.True( rect.anchoredPosition == new Vector2( 5, 3 ) );
		}

		static AdvertismentManager Ads()
		{
			AdvertismentManager ads = Add<AdvertismentManager>();
			ads.Campaigns = new[] { new AdvertismentManager.PlatformCampaign { Platform = RuntimePlatform.Android, AppID = "droid" } };
			return ads;
		}

		[Fact]
		public void AdvertismentManager_InitialisesAndRewardsAFinishedAd()
		{
			ThisGame game = Game();
			var stats = Add<Statistics>();
			var ads = Ads();
			Host.Platform = RuntimePlatform.Android;
			// On Android, the first frame initialises ads with that campaign's AppID.
			Host.Step();
			Assert.Equal( "droid", Host.AdAppId );
			int rewards = 0;
			ads.OnSuccess.AddListener( () => rewards++ );
			game.StartGame();
			game.IsPaused = true;
			// A finished ad rewards twice, once through OnSuccess and once through the callback
			// passed in. It also adds a view to the statistics, records the placement and unpauses
			// the game.
			ads.ShowAdvert( "video", () => rewards++ );
			Assert.Equal( 2, rewards );
			Assert.Equal( 1, stats.AdsViewed.Value );
			Assert.Equal( new[] { "video" }, Host.AdsShown );
			Assert.False( game.IsPaused );
		}

		[Fact]
		public void AdvertismentManager_ShowsNothingWithoutACampaignOrAReadyAd()
		{
			var ads = Ads();
			Host.Step(); // LinuxEditor: no campaign
			Assert.Null( Host.AdAppId );
			bool called = false;
			// Without a campaign no ad is ready, so neither callback runs.
			ads.ShowAdvert( null, () => called = true, r => called = true );
			Assert.False( called );
		}

		[Fact]
		public void AnalyticsManager_SendsGameEventsWithTheirData()
		{
			ThisGame game = Game();
			var progress = PlayerProgress.Instance;
			progress.SelectedCharacter = Add<Unlockable>();
			progress.SelectedCharacter.Name = "Bones";
			Add<AnalyticsManager>();
			Host.Step();
			game.NewGame( 0 );
			game.StartGame();
			WorldBuilder.Instance.LoadNextStage();
			game.StartGame();
			progress.Unlock( progress.SelectedCharacter );
			Player.Instance.Character.Health.Kill();
			var events = Host.AnalyticsEvents;
			// Starting, finishing a stage, continuing, unlocking and dying produce these events in
			// order, and the death adds both killed and endGame.
			Assert.Equal( new[] { "startGame", "completedStage", "continueGame", "unlocked", "killed", "endGame" }, events.Select( e => e.Name ) );
			Assert.Equal( "Bones", events[ 0 ].Data[ "character" ] );
			Assert.Equal( 1, events[ 1 ].Data[ "level" ] );
			Assert.Equal( 1, events[ 3 ].Data[ "unlockCount" ] );
			Assert.Equal( (int)DamageTypes.Kill, events[ 4 ].Data[ "damageType" ] );
		}

		[Fact]
		public void GooglePlayEvents_RelaysSignInSignOutAndError()
		{
			var social = Add<SocialManager>();
			var relay = Add<GooglePlayEvents>();
			var log = new List<string>();
			relay.OnGooglePlaySignIn.AddListener( () => log.Add( "in" ) );
			relay.OnGooglePlaySignOut.AddListener( () => log.Add( "out" ) );
			relay.OnGooglePlaySignInError.AddListener( () => log.Add( "error" ) );
			relay.OnGooglePlayAny.AddListener( () => log.Add( "any" ) );
			social.SignIn();
			social.SignOut();
			Host.SignInFails = true;
			social.SignIn();
			// Once the relay is disabled, a successful sign-in is not relayed, so the log ends
			// with the error.
			relay.enabled = false;
			Host.SignInFails = false;
			social.SignIn();
			Assert.Equal( new[] { "in", "any", "out", "any", "error", "any" }, log );
		}
	}
}
