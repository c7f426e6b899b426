/*
 * Checks movement, rendering and timing components by placing objects at known positions, stepping
 * Host frames, and comparing positions, shader globals or event frames with hand-computed values.
 * Block lazily creates a single LayerManager whose LevelMask is layer 8 and puts level colliders
 * on that layer. The ground-snapping, latching and light-blocking tests therefore share one level
 * setup. Watchdog and Credits build started-game scenes for the performance and end-credits tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Skeletomb.Tests
{
	public class MotionTests : Scene
	{
		static Transform At( float x, float y, float z )
		{
			var t = new GameObject().transform;
			t.position = new Vector3( x, y, z );
			return t;
		}

		static T Add<T>( float x = 0, float y = 0, float z = 0 ) where T : Component
		{
			return At( x, y, z ).gameObject.AddComponent<T>();
		}

		// a 1x1x1 block on the level layer (LevelMask = layer 8)
		static Transform Block( Vector3 p )
		{
			// Only the first block of a test creates the LayerManager; later calls find the
			// singleton and reuse its mask.
			if( Singleton<LayerManager>.Instance == null )
				Add<LayerManager>().LevelMask = 1 << 8;
			// A unit box centred at y = -0.5 has its top at y = 0, which is where the ground tests
			// expect things to land.
			var b = Add<BoxCollider>( p.x, p.y, p.z );
			b.gameObject.layer = 8;
			return b.transform;
		}

		static void Near( Vector3 e, Vector3 a )
		{
			// Fails, showing both vectors, when they differ by 0.001 or more.
			Assert.True( ( e - a ).magnitude < 1e-3f, e + " != " + a );
		}

		[Fact]
		public void MaterialFlasher_LerpsColourAlongCurve()
		{
			var f = Add<MaterialFlasher>();
			f.Material = new Material( Shader.Find( "s" ) );
			f.FlashCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
			f.ColorA = Color.black;
			f.Duration = 2;
			Host.Step( 2.5f );
			Assert.Equal( 0.25f, f.Material.color.g, 3 );
		}

		[Fact]
		public void TextureScroller_OffsetsBySpeedTimesTime()
		{
			var m = new Material( Shader.Find( "s" ) );
			Add<TextureScroller>().Materials = new[] { new TextureScroller.ScrollerEntry { material = m, speed = new Vector2( 1, -2 ) } };
			Host.Step( 0.5f );
			// The offset is speed × elapsed time: (1, -2) × 0.5 = (0.5, -1).
			Assert.Equal( new Vector2( 0.5f, -1 ), m.mainTextureOffset );
		}

		[Fact]
		public void LoadingScroller_SetsTimeAndProgressGlobals()
		{
			Add<DialogManager>().Progress = 0.3f;
			var s = Add<LoadingScroller>();
			Host.Step( 0.5f );
			// After 0.5 s the vector reads (t/20, t, 2t, 3t) = (0.025, 0.5, 1, 1.5).
			Assert.Equal( new Vector4( 0.025f, 0.5f, 1, 1.5f ), Shader.GetGlobalVector( "_RealTime" ) );
			Assert.Equal( 0.3f, Shader.GetGlobalFloat( "_Progress" ) );
			s.enabled = false;
			// Disabling the scroller sets _Progress back to 0.
			Assert.Equal( 0, Shader.GetGlobalFloat( "_Progress" ) );
		}

		static Light Sun()
		{
			var l = Add<Light>();
			l.type = LightType.Directional;
			// A 60° pitch points the light down and forward.
			l.transform.rotation = Quaternion.Euler( 60, 0, 0 );
			return l;
		}

		static GameObject Shaft( float x )
		{
			var r = Add<LightRay>( x );
			r.Visuals = new GameObject().transform;
			r.Visuals.SetParent( r.transform, false );
			return r.Visuals.gameObject;
		}

		[Fact]
		public void LightRay_AimsShaftAlongLight()
		{
			var sun = Sun();
			var v = Shaft( 0 );
			Host.Step();
			Assert.True( v.activeSelf );
			Near( sun.transform.forward, v.transform.forward );
			// The expected length is 25 plus 0.5 / sin 60° ≈ 0.577, so about 25.577.
			Assert.Equal( 25 + 0.5f / Mathf.Sin( 60 * Mathf.Deg2Rad ), v.transform.localScale.z, 3 );
		}

		[Fact]
		public void LightRay_HidesWhenLevelBlocksItOrNoSun()
		{
			var sun = Sun();
			var open = Shaft( 0 );
			var shut = Shaft( 5 );
			// The first block lies below the open shaft and does not block it. The second sits 6
			// units back along the light from the shaft at x = 5, so that shaft is hidden.
			Block( new Vector3( 0, -0.5f, 0 ) );
			Block( new Vector3( 5, 0, 0 ) - 6 * sun.transform.forward );
			Host.Step();
			Assert.True( open.activeSelf );
			Assert.False( shut.activeSelf );
			// With the sun disabled, a shaft added afterwards stays hidden.
			sun.enabled = false;
			var dark = Shaft( 0 );
			Host.Step();
			Assert.False( dark.activeSelf );
		}

		[Fact]
		public void Wave_RipplesNeighbouringTiles()
		{
			var a = Add<Wave>();
			var b = Add<Wave>( 0, 0, 1.25f );
			a.Duration = b.Duration = 4;
			Host.Step( 1 );
			// With Duration 4, the first tile has risen 0.25 after 1 s, while the tile 1.25 away
			// has not moved yet.
			Assert.Equal( 0.25f, a.transform.position.y, 3 );
			Assert.Equal( 0, b.transform.position.y, 3 );
		}

		[Fact]
		public void Move_DriftsByDirectionPerSecond()
		{
			var m = Add<Move>( 1, 1, 1 );
			m.Direction = new Vector3( 2, 0, -4 );
			Host.Step( 0.25f, 2 );
			// 0.5 s at (2, 0, -4) per second moves it (1, 0, -2) from (1, 1, 1).
			Near( new Vector3( 2, 1, -1 ), m.transform.position );
		}

		[Fact]
		public void Follow_EasesBackToOffsetOnConstrainedAxes()
		{
			var t = At( 0, 0, 5 );
			var f = Add<Follow>();
			f.Target = t;
			Host.Step();
			t.position = new Vector3( 3, 0, 10 );
			Host.Step( 0.1f );
			// x stays 0 although the target moved 3 on x. On z the goal moved by 5, and 0.1 s
			// covers half of that, 2.5.
			Near( new Vector3( 0, 0, 2.5f ), f.transform.position );
		}

		[Fact]
		public void FollowInCenter_CopiesTargetWithXZero()
		{
			var f = Add<FollowInCenter>();
			f.Target = At( 3, 2, 7 );
			Host.Step();
			// x is forced to 0; y and z copy the target.
			Near( new Vector3( 0, 2, 7 ), f.transform.position );
		}

		[Fact]
		public void FollowSpring_SnapsThreeFramesThenSprings()
		{
			var s = new FollowSpring( Vector3.zero, 0.5f, 0.1f );
			Host.Step( 0.5f );
			for( int i = 0; i < 3; i++ )
				s.Update( Vector3.right );
			// The first three updates snap, so the offset stays zero although the target moved.
			Near( Vector3.zero, s.Offset );
			s.Update( new Vector3( 2, 0, 0 ) );
			// The fourth update springs and leaves offset x at -0.775; SkipAnimation then clears
			// the offset.
			Assert.Equal( -0.775f, s.Offset.x, 3 );
			s.SkipAnimation();
			Near( Vector3.zero, s.Offset );
		}

		[Fact]
		public void OscillatingMovement_SwingsAlongDirection()
		{
			var o = Add<OscillatingMovement>( 0, 1, 0 );
			Host.Step( 0.25f, 2 );
			// After 0.5 s the test expects a displacement of 2 along x from the start at (0, 1,
			// 0).
			Near( new Vector3( 2, 1, 0 ), o.transform.localPosition );
		}

		[Fact]
		public void OscillatingMovement_LocalDirectionMovesBodyInParentSpace()
		{
			var o = Add<OscillatingMovement>( 10, 1, 0 );
			o.transform.SetParent( At( 10, 0, 0 ) );
			o.transform.rotation = Quaternion.Euler( 0, 90, 0 );
			o.LocalDirection = true;
			o.gameObject.AddComponent<Rigidbody>();
			Host.Step( 0.25f, 2 );
			// With LocalDirection, the same 2-unit swing follows the 90° yaw, so world x maps to
			// -z and (10, 1, 0) ends at (10, 1, -2).
			Near( new Vector3( 10, 1, -2 ), o.transform.position );
		}

		[Fact]
		public void RandomRotation_TurnsByQuarterTurnsAboutY()
		{
			var seen = new HashSet<Vector3>();
			for( int i = 0; i < 8; i++ )
			{
				var t = Add<RandomRotation>().transform;
				// |forward.x| + |forward.z| + up.y is 2 only when forward lies on the x or z axis
				// and up points straight up, that is, after a whole quarter-turn about y.
				Assert.Equal( 2, Mathf.Abs( t.forward.x ) + Mathf.Abs( t.forward.z ) + t.up.y, 3 );
				seen.Add( new Vector3( Mathf.RoundToInt( t.forward.x ), 0, Mathf.RoundToInt( t.forward.z ) ) );
			}
			// Eight instances must show more than one heading, so the turn is not fixed.
			Assert.True( seen.Count > 1 );
		}

		[Fact]
		public void PlaceOnGround_SnapsToLevelBelow()
		{
			Block( new Vector3( 2, -0.5f, 3 ) );
			var p = Add<PlaceOnGround>( 2, 0.6f, 3 );
			var q = Add<PlaceOnGround>( 9, 0.6f, 3 );
			Host.Step();
			Near( new Vector3( 2, 0, 3 ), p.transform.position );
			// q at x = 9 has no level below, so it keeps its height.
			Near( new Vector3( 9, 0.6f, 3 ), q.transform.position );
		}

		[Fact]
		public void MoveablePoint_TracksLatchedBlockOncePerFrame()
		{
			var b = Block( new Vector3( 0, -0.5f, 0 ) );
			var p = new MoveablePoint();
			p.AutoLatch( new Vector3( 0.3f, 0.2f, 0 ) );
			Assert.Equal( b, p.latchTransform );
			p.Quantize();
			// AutoLatch picks the block under the point, and Quantize rounds (0.3, 0.2, 0) to the
			// origin.
			Near( Vector3.zero, p.WorldPosition );
			b.position += Vector3.right;
			Host.Step();
			Near( Vector3.right, p.MovementDelta );
			// Read twice in one frame, MovementDelta returns the same block move both times.
			Near( Vector3.right, p.MovementDelta );
			Near( Vector3.right, p.WorldPosition );
			p.AutoLatch( new Vector3( 9, 0, 0 ) );
			// With no block near (9, 0, 0), the latch is cleared.
			Assert.Null( p.latchTransform );
		}

		[Fact]
		public void Drop_Unused_SnapsToAndRidesGround()
		{
			var b = Block( new Vector3( 0, -0.5f, 0 ) );
			var d = Add<Drop_Unused>( 0.3f, 0.8f, 0 );
			// It snaps as soon as it is added, before any Step: x stays 0.3 and y drops to the
			// block top at 0.
			Near( new Vector3( 0.3f, 0, 0 ), d.transform.position );
			b.position += Vector3.up;
			Host.Step();
			// Raising the block by 1 carries the object with it after one frame.
			Near( new Vector3( 0.3f, 1, 0 ), d.transform.position );
		}

		static PerformanceManager Watchdog( List<int> calls )
		{
			Add<ThisGame>().StartGame();
			var m = Add<PerformanceManager>();
			m.SecondsBeforeSlow = 1;
			// Records the frame number of each OnSlow call, so tests can check when it fired.
			m.OnSlow.AddListener( () => calls.Add( Time.frameCount ) );
			return m;
		}

		[Fact]
		public void PerformanceManager_ReportsLongSlowSpell()
		{
			var calls = new List<int>();
			Watchdog( calls );
			Host.Step( 0.25f, 10 );
			// Over ten 0.25 s frames the calls come at frames 5 and 10, so a continued slow run is
			// reported again, not just once.
			Assert.Equal( new[] { 5, 10 }, calls );
		}

		[Fact]
		public void PerformanceManager_FastFrameOrPauseHoldsOff()
		{
			var calls = new List<int>();
			Watchdog( calls );
			Host.Step( 0.25f, 3 );
			// One default Step between two runs of three slow frames breaks the spell, and the
			// paused frames that follow do not count, so nothing is reported.
			Host.Step();
			Host.Step( 0.25f, 3 );
			Singleton<ThisGame>.Instance.IsPaused = true;
			Host.Step( 0.25f, 8 );
			Assert.Empty( calls );
		}

		// the end-credits scene of a started game: 48 s of music, playing from its start
		static Party Credits()
		{
			Add<ThisGame>().StartGame();
			Add<HUD>().CreditsPage = new GameObject();
			Singleton<HUD>.Instance.CreditsPage.SetActive( false );
			var a = Add<AudioManager>();
			a.MusicSource = a.gameObject.AddComponent<AudioSource>();
			a.MusicSource.clip = new AudioClip( "song", 48000, 1000 );
			a.MusicSource.Play();
			return Add<Party>();
		}

		[Fact]
		public void Party_ShowsCreditsAndClocksBeatsToMusic()
		{
			var p = Credits();
			// Adding Party shows the credits page that Credits hid.
			Assert.True( Singleton<HUD>.Instance.CreditsPage.activeSelf );
			Host.Step( 0.1f, 246 );
			// After 246 frames of 0.1 s (24.6 s of music), the expected progress is 0.3 through
			// the measure and 0.2 through each beat.
			Assert.Equal( 0.3f, p.MeasureProgress, 3 );
			Assert.Equal( 0.2f, p.BeatProgress, 3 );
			Assert.Equal( 0.2f, p.Beat2Progress, 3 );
		}

		[Fact]
		public void Party_EndGameScoresAndClosesParty()
		{
			var p = Credits();
			var cam = Add<Camera>();
			cam.tag = "MainCamera";
			Add<PlayerProgress>();
			// Recording is blocked while the party runs and released after EndGame.
			Assert.True( Singleton<ThisGame>.Instance.PreventRecording );
			Singleton<ThisGame>.Instance.EndGame();
			Host.Step();
			// Ending the game over the party gives a score of 1000, deactivates the party and
			// moves the main camera to y = 1000.
			Assert.Equal( 1000, Singleton<PlayerProgress>.Instance.Score );
			Assert.False( p.gameObject.activeSelf );
			Assert.Equal( 1000, cam.transform.position.y );
			Assert.False( Singleton<ThisGame>.Instance.PreventRecording );
		}
	}
}
