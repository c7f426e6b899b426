/*
 * Tests for the camera, screen capture, share-file, transition, replay-recording and particle
 * components. Each test builds a small scene from new objects, moves the host clock with Host.Step
 * and asserts on the transforms, sizes, colours, pixels, files or recorded frames that result.
 * Shared helpers at the top make styles whose angle follows their zoom, wire a player and a
 * PlayerCamera over a level block, and make a camera with a red background. Other helpers read
 * back what a ReplayManager kept in its latest frame, along with the position held in each
 * record's matrix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Skeletomb;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Skeletomb.Tests
{
	public class CameraTests : Scene
	{
		static T Add<T>( string name = "o" ) where T : Component => new GameObject( name ).AddComponent<T>();

		/// <summary>
		/// Compares by distance with a 0.001 tolerance rather than by exact components, and puts
		/// both vectors in the failure message.
		/// </summary>
		static void Near( Vector3 a, Vector3 b ) => Assert.True( ( a - b ).magnitude < 0.001f, a + " != " + b );

		/// <summary>
		/// The yaw is ten times the zoom, so Style( 6 ) has Rotation (30, 60, 0) and Style( 2 ) has
		/// (30, 20, 0); two styles with different zooms also differ in angle.
		/// </summary>
		static CameraStyle Style( float zoom )
		{
			CameraStyle s = ScriptableObject.CreateInstance<CameraStyle>();
			s.Zoom = zoom;
			s.Rotation = new Vector3( 30, zoom * 10, 0 );
			return s;
		}

		// The game camera over a player at the origin; one cell to the right a block with blockStyle (or a baddie).
		static PlayerCamera Rig( CameraStyle title, CameraStyle blockStyle, out Player player, bool baddie = false )
		{
			// The LayerManager's LevelMask is 1 << 8, which matches the block's layer 8, so the
			// block counts as level geometry.
			GameObject game = new GameObject( "Game", typeof( ThisGame ), typeof( WorldBuilder ), typeof( PlayerProgress ) );
			game.AddComponent<LayerManager>().LevelMask = 1 << 8;
			player = Add<Player>( "Player" );
			player.gameObject.AddComponent<CameraFocusPoint>();
			GameObject block = new GameObject( "Block", typeof( BoxCollider ) ) { layer = 8 };
			// A BoxCollider's default size is one unit, so a block centred at y = -0.5 has its top
			// face at y = 0, level with the player at the origin, one cell to the right.
			block.transform.position = new Vector3( 1, -0.5f, 0 );
			block.AddComponent<BlockProperties>().CameraStyle = blockStyle;
			if( baddie )
				Add<Character>( "Baddie" ).gameObject.AddComponent<BoxCollider>().transform.position = new Vector3( 1, 0.5f, 0 );
			PlayerCamera cam = new GameObject( "Camera", typeof( OrthographicSquare ), typeof( PlayerCamera ) ).GetComponent<PlayerCamera>();
			cam.Target = player.transform;
			cam.TitleStyle = cam.DefaultStyle = title;
			cam.BobRadius = 0;
			Host.Step();
			return cam;
		}

		/// <summary>
		/// Gives the records of the newest entry in Frames, copied to an array; it throws if no
		/// frame has been recorded yet.
		/// </summary>
		static ReplayManager.Record[] Recorded( ReplayManager replay ) => replay.Frames[ replay.Frames.Count - 1 ].ToArray();

		/// <summary>
		/// Matrix4x4 indexes cells as row + col * 4, so cells 12, 13 and 14 are rows 0 to 2 of
		/// column 3, where TRS puts the position.
		/// </summary>
		static Vector3 At( Matrix4x4 m ) => new Vector3( m[ 12 ], m[ 13 ], m[ 14 ] );

		/// <summary>
		/// The red background gives the capture tests a known pixel colour, and CameraEffects is
		/// disabled until a test turns it on.
		/// </summary>
		static Camera GameCamera()
		{
			Add<ThisGame>();
			Camera cam = new GameObject( "Camera", typeof( CameraShaker ), typeof( CameraEffects ), typeof( OrthographicSquare ) ).GetComponent<Camera>();
			cam.backgroundColor = Color.red;
			cam.GetComponent<CameraEffects>().enabled = false;
			return cam;
		}

		[Fact]
		public void PlayerCamera_EasesToTheStyleOfTheBlockAndFollows()
		{
			CameraStyle block = Style( 6 );
			PlayerCamera cam = Rig( Style( 2 ), block, out Player player );
			OrthographicSquare square = cam.GetComponent<OrthographicSquare>();
			Singleton<ThisGame>.Instance.StartGame();
			player.QuickRight();
			Host.Step( 0.25f );
			// A quarter of a second after the move, the size still shows the title style's zoom of
			// 2.
			Assert.Equal( 2, square.OrthographicSize );
			Host.Step( 0.5f );
			// Four is midway between the title zoom 2 and the block zoom 6; the check allows three
			// decimal places.
			Assert.Equal( 4, square.OrthographicSize, 3 );
			Host.Step( 0.2f, 40 );
			Assert.Equal( 6, square.OrthographicSize );
			// On quaternions, == compares the dot product with 0.999999, so this passes for
			// rotations within a very small angle of Euler( 30, 60, 0 ).
			Assert.True( cam.transform.rotation == Quaternion.Euler( block.Rotation ) );
			Near( block.LocalPosition, cam.transform.InverseTransformPoint( player.transform.position + block.WorldOffset ) );
			Assert.Equal( 50, QualitySettings.shadowDistance );
		}

		[Fact]
		public void PlayerCamera_SnapsOnLoadAndLongJumps_ZoomsOnAttack()
		{
			PlayerCamera cam = Rig( Style( 2 ), null, out Player player, true );
			OrthographicSquare square = cam.GetComponent<OrthographicSquare>();
			Singleton<ThisGame>.Instance.StartGame();
			cam.DefaultStyle = Style( 5 );
			// Invoking the level-loaded event should apply the new default zoom of 5 at once, with
			// no step taken between.
			Singleton<WorldBuilder>.Instance.OnLevelLoaded.Invoke();
			Assert.Equal( 5, square.OrthographicSize );
			player.QuickRight();
			Host.Step( 1, 2 );
			// 4.875 is 0.125 below the default zoom of 5, with the baddie beside the player; after
			// the later steps the size is back at exactly 5.
			Assert.Equal( 4.875f, square.OrthographicSize, 3 );
			Host.Step( 3, 2 );
			Assert.Equal( 5, square.OrthographicSize );
			float z = cam.transform.position.z;
			player.transform.position = new Vector3( 0, 0, 40 );
			Host.Step();
			// A 40-unit jump along z moves the camera by the same 40 units within a single step,
			// instead of easing toward it.
			Assert.Equal( 40, cam.transform.position.z - z, 3 );
		}

		[Fact]
		public void CameraStyle_DefaultsFrameTheTitleAtOnce()
		{
			PlayerCamera cam = Rig( ScriptableObject.CreateInstance<CameraStyle>(), null, out _ );
			Assert.True( cam.transform.rotation == Quaternion.Euler( 31, 345, 0 ) );
			// A fresh CameraStyle should frame at zoom 3 on the first step, which comes out as 3 *
			// 1920 / 1080 ≈ 5.333 on the Camera, the same conversion checked in
			// OrthographicSquare_ShowsTheSizeOnTheShorterSide.
			Assert.Equal( 3 * 1920 / 1080f, cam.GetComponent<Camera>().orthographicSize, 4 );
			Assert.Equal( 50, QualitySettings.shadowDistance );
		}

		[Fact]
		public void CameraEffects_DrivesTheShakerAndTheFader()
		{
			Host.SupportsImageEffects = false;
			CameraFader fader = Add<CameraFader>();
			fader.gameObject.AddComponent<FadeManager>().CameraFader = fader;
			CameraEffects effects = GameCamera().GetComponent<CameraEffects>();
			effects.EffectType = CameraEffects.EffectTypes.Glitch;
			effects.EffectAmount = 0.8f;
			Host.Step();
			Assert.Equal( CameraEffects.EffectTypes.Glitch, effects.ActualEffectType );
			// An effect amount of 0.8 is expected to give a shake amount of 0.4, half of it, and a
			// white GUI colour with alpha 0.8.
			Assert.Equal( 0.4f, effects.CameraShaker.ShakeAmount );
			Assert.Equal( new Color( 1, 1, 1, 0.8f ), GUI.color );
			effects.EffectAmount = 0;
			// Setting the amount to 0 should disable the effects and clear the fader at once, with
			// no step in between.
			Assert.Equal( ( false, 0f ), ( effects.enabled, fader.FadeAmount ) );
		}

		[Fact]
		public void CameraEffects_FrameStepRendersThroughTheEffect()
		{
			Add<Player>( "Player" );
			CurveManager curves = Add<CurveManager>();
			// Each of the three curves maps 0 to 0 and 1 to 1 in a straight line.
			curves.BasicCurve = curves.ShowCurve = curves.HideCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
			Camera cam = GameCamera();
			cam.tag = "MainCamera";
			cam.GetComponent<CameraEffects>().EffectAmount = 0.5f;
			Texture2D shot = null;
			CaptureScreenshot.Capture( t => shot = t, cam, 5, new ScreenshotResolution( 2, 2 ) );
			Host.Step( 0.1f, 3 );
			// With the effect half on, pixel (1, 1) of the 2 by 2 shot is still expected to be the
			// camera's red background.
			Assert.Equal( Color.red, shot.GetPixel( 1, 1 ) );
		}

		[Fact]
		public void CameraFader_FadesAndForcesColours()
		{
			ThisGame game = Add<ThisGame>();
			CameraFader fader = game.gameObject.AddComponent<CameraFader>();
			fader.FadeColor = Color.red;
			fader.FadeAmount = 0.5f;
			Host.Step();
			Assert.Equal( new Color( 1, 0, 0, 0.5f ), GUI.color );
			fader.BeginForceColor( Color.blue );
			Host.Step();
			// Forcing blue replaces the fade entirely, with full alpha rather than the fade's 0.5.
			Assert.Equal( Color.blue, GUI.color );
			fader.EndForceColor();
			game.IsPaused = true;
			// After the forced colour ends, pausing the game is expected to reset the fade amount
			// to 0, and setting it to 0 disables the fader.
			Assert.Equal( 0, fader.FadeAmount );
			fader.FadeAmount = 0;
			Assert.False( fader.enabled );
		}

		[Fact]
		public void CameraShaker_ShakesAndRestores()
		{
			ThisGame game = Add<ThisGame>();
			CameraShaker shaker = Add<CameraShaker>();
			Vector3 rest = new Vector3( 1, 2, 3 );
			shaker.transform.position = rest;
			shaker.transform.rotation = Quaternion.Euler( 0, 90, 0 );
			shaker.ShakeAmount = 1;
			Host.Step();
			Vector3 offset = shaker.transform.position - rest;
			// The shaken position has to move by a nonzero amount, at most 0.71 from rest.
			Assert.InRange( offset.magnitude, 0.0001f, 0.71f );
			// The offset is at right angles to the camera's forward, so the shake moves only
			// across the view, never along it.
			Assert.Equal( 0, Vector3.Dot( offset, shaker.transform.forward ), 4 );
			game.IsPaused = true;
			Host.Step();
			// While paused the shaken position is held rather than reshaken; disabling the shaker
			// puts the camera straight back at rest.
			Near( rest + offset, shaker.transform.position );
			shaker.enabled = false;
			Near( rest, shaker.transform.position );
		}

		[Fact]
		public void OrthographicSquare_ShowsTheSizeOnTheShorterSide()
		{
			OrthographicSquare square = Add<OrthographicSquare>();
			square.OrthographicSize = 4;
			Host.Step();
			Camera cam = square.GetComponent<Camera>();
			// A size of 4 on the host's default screen is expected as 4 * 1920 / 1080 ≈ 7.111 on
			// the Camera; once the width is 3000 it is exactly 4.
			Assert.Equal( 4 * 1920 / 1080f, cam.orthographicSize, 4 );
			Host.ScreenWidth = 3000;
			Host.Step();
			Assert.Equal( 4, cam.orthographicSize );
		}

		[Fact]
		public void CaptureScreenshot_RendersTheCameraAtTheResolution()
		{
			Camera cam = GameCamera();
			Texture2D shot = null;
			CaptureScreenshot.Capture( t => shot = t, cam, 5, new ScreenshotResolution( 8, 4 ) );
			Host.Step( 0.1f, 3 );
			Assert.Equal( ( 8, 4 ), ( shot.width, shot.height ) );
			// Pixel (7, 3) is the far corner of the 8 by 4 shot, and it should be the background
			// red.
			Assert.Equal( Color.red, shot.GetPixel( 7, 3 ) );
			// Only the one camera the test made is left after capture.
			Assert.Single( Object.FindObjectsOfType<Camera>() );
		}

		[Fact]
		public void CaptureSequence_HandsEachFrameOn_BlankAnswersAtOnce()
		{
			Camera cam = GameCamera();
			List<int> read = new List<int>();
			bool? done = null;
			// Before frame f, the background's blue is set to f / 10; reading it back records f *
			// 10 + round( blue * 10 ), so frame f adds 11 * f, giving 0, 11, 22 and 33 for the
			// four frames.
			CaptureScreenshot.CaptureSequence( ( c, f ) => c.backgroundColor = new Color( 0, 0, f / 10f ), ( t, f ) => read.Add( f * 10 + Mathf.RoundToInt( t.GetPixel( 1, 1 ).b * 10 ) ), ok => done = ok, cam, new ScreenshotResolution( 4, 4 ), 4 );
			Host.Step( 0.1f, 20 );
			Assert.True( done );
			Assert.Single( Object.FindObjectsOfType<Camera>() );
			CaptureScreenshot.Capture( t => read.Add( t == null ? -1 : 0 ), cam, 5, new ScreenshotResolution( 8, 0 ) );
			CaptureScreenshot.CaptureSequence( null, null, ok => read.Add( ok ? 1 : -2 ), cam, ScreenshotResolution.Blank, 3 );
			// The last two entries come from the zero-height capture, which hands back null (-1),
			// and the Blank sequence, which reports false (-2); both land in the list with no step
			// taken.
			Assert.Equal( new[] { 0, 11, 22, 33, -1, -2 }, read );
		}

		[Fact]
		public void PlatformShareImage_WritesThePngAndGifReplacingOlderShots()
		{
			string dir = Application.persistentDataPath;
			File.WriteAllText( Path.Combine( dir, "SkeletombScreenshot-old.png" ), "" );
			Texture2D tex = new Texture2D( 2, 2 );
			PlatformShareImage.ShareImage( tex );
			// The stale png written above must be gone, leaving one file whose bytes equal the
			// texture's PNG encoding.
			Assert.Equal( tex.EncodeToPNG(), File.ReadAllBytes( Assert.Single( Directory.GetFiles( dir, "SkeletombScreenshot*" ) ) ) );
			PlatformShareImage.ShareGif( new byte[] { 71, 73, 70 } );
			string gif = Assert.Single( Directory.GetFiles( dir, "SkeletombScreenshot*" ) );
			// Sharing a gif replaces the png, so again just one screenshot file is left, now
			// ending in .gif.
			Assert.EndsWith( ".gif", gif );
			Assert.Equal( new byte[] { 71, 73, 70 }, File.ReadAllBytes( gif ) );
			File.Delete( gif );
		}

		[Fact]
		public void ZoomTransition_ScalesBySquaredVisibility()
		{
			ZoomTransition zoom = Add<ZoomTransition>();
			zoom.AnimateTransition( 0.5f );
			Host.Step();
			// A visibility of 0.5 gives a scale of 0.5 squared, which is 0.25 on each axis.
			Near( Vector3.one * 0.25f, zoom.transform.localScale );
		}

		[Fact]
		public void RevealTransition_SetsTheRevealShaderGlobals()
		{
			Add<RevealTransition>().AnimateTransition( 0.3f );
			Host.Step( 2 );
			// For t = 2 the expected vector is t / 20, t, 2t and 3t, which is 0.1, 2, 4 and 6.
			Assert.Equal( new Vector4( 0.1f, 2, 4, 6 ), Shader.GetGlobalVector( "_RealTime" ) );
			Assert.Equal( 0.3f, Shader.GetGlobalFloat( "_RevealProgress" ) );
		}

		[Fact]
		public void ObjectMotionBlur_RecordsCopiesBetweenLastAndCurrentFrame()
		{
			ReplayManager replay = Add<ReplayManager>();
			GameObject blur = new GameObject( "Blur" );
			MeshFilter part = Add<MeshFilter>( "Part" );
			part.sharedMesh = new Mesh();
			part.gameObject.AddComponent<MeshRenderer>();
			part.transform.SetParent( blur.transform );
			part.transform.localPosition = Vector3.up;
			blur.AddComponent<ObjectMotionBlur>();
			Host.Step();
			blur.transform.position = new Vector3( 5, 0, 0 );
			Host.Step();
			// The part moves from world (0, 1, 0) to (5, 1, 0) between steps, so copies are
			// expected at the four whole-unit points between them, x = 4 down to 1, with neither
			// end included; the strings follow Vector3.ToString's one-decimal format.
			Assert.Equal( new[] { "(4.0, 1.0, 0.0)", "(3.0, 1.0, 0.0)", "(2.0, 1.0, 0.0)", "(1.0, 1.0, 0.0)" }, Recorded( replay ).Where( r => r.Source == part.sharedMesh ).Select( r => At( r.Matrix ).ToString() ) );
		}

		[Fact]
		public void MeshRendererReplayTracker_RecordsTheMeshWhileShown()
		{
			ReplayManager replay = Add<ReplayManager>();
			MeshRenderer r = Add<MeshRenderer>( "Mesh" );
			r.transform.position = new Vector3( 1, 2, 3 );
			r.shadowCastingMode = ShadowCastingMode.TwoSided;
			r.sharedMaterial = new Material( (Shader)null );
			Mesh mesh = r.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			r.gameObject.AddComponent<MeshRendererReplayTracker>();
			Host.Step();
			ReplayManager.Record rec = Assert.Single( Recorded( replay ) );
			Assert.Equal( ( mesh, r.sharedMaterial, ShadowCastingMode.TwoSided ), ( (Mesh)rec.Source, rec.Material, rec.ShadowCastingMode ) );
			Near( r.transform.position, At( rec.Matrix ) );
			r.enabled = false;
			Host.Step();
			// Once the renderer is disabled, the next frame holds no record for it.
			Assert.Empty( Recorded( replay ) );
		}

		[Fact]
		public void ParticleSystemReplayTracker_RecordsWhatIsEmitted()
		{
			ReplayManager replay = Add<ReplayManager>();
			ParticleSystem ps = Add<ParticleSystem>();
			ps.emissionRate = 600;
			ps.transform.position = Vector3.one;
			ps.gameObject.AddComponent<ParticleSystemReplayTracker>();
			Host.Step();
			ReplayManager.Record rec = Assert.Single( Recorded( replay ) );
			Assert.Equal( ps, rec.Source );
			// One step at 600 particles a second is expected to record one entry of 10 or 11
			// particles, placed at the system's position; after Stop nothing is recorded.
			Assert.InRange( rec.ParticleCount, 10, 11 );
			Near( Vector3.one, At( rec.Matrix ) );
			ps.Stop();
			Host.Step();
			Assert.Empty( Recorded( replay ) );
		}

		[Fact]
		public void ParticleSystemReplayTracker_FollowsParticleSystemExAndThePrefab()
		{
			ReplayManager replay = Add<ReplayManager>();
			GameObject prefab = Host.NewPrefab( "Fx" );
			prefab.AddComponent<ParticleSystemEx>().GetComponent<ParticleSystem>().playOnAwake = false;
			prefab.AddComponent<ParticleSystemReplayTracker>();
			GameObject fx = Object.Instantiate( prefab );
			fx.GetComponent<ParticleSystemReplayTracker>().prefabParticleSystem = prefab.GetComponent<ParticleSystem>();
			ParticleSystem ps = fx.GetComponent<ParticleSystem>();
			ps.emissionRate = 600;
			ps.Play();
			Host.Step();
			// Playing the ParticleSystem directly records nothing; only ParticleSystemEx.Play
			// does.
			Assert.Empty( Recorded( replay ) );
			fx.GetComponent<ParticleSystemEx>().Play();
			Host.Step();
			// Once it plays, the record names the prefab's system as its source rather than the
			// instance's.
			Assert.Equal( prefab.GetComponent<ParticleSystem>(), Assert.Single( Recorded( replay ) ).Source );
		}

		[Fact]
		public void MeshToDust_EmitsOverTheMeshColouredByItsTexture()
		{
			ReplayManager replay = Add<ReplayManager>();
			MeshToDust dust = Add<MeshToDust>( "Dust" );
			MeshRenderer body = Add<MeshRenderer>( "Body" );
			// A unit quad in the xy plane, split into two triangles; the uv entries are Vector3
			// values turned into Vector2 by the implicit conversion.
			body.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, new Vector3( 1, 1, 0 ), Vector3.up }, uv = new Vector2[] { Vector3.zero, Vector3.right, Vector3.one / 2, Vector3.up }, triangles = new[] { 0, 1, 2, 2, 0, 3 } };
			Texture2D tex = new Texture2D( 2, 2 );
			tex.SetPixels( new[] { Color.red, Color.red, Color.red, Color.blue } );
			body.sharedMaterial = new Material( (Shader)null ) { mainTexture = tex };
			dust.RendererParent = body.transform;
			dust.transform.position = Vector3.left * 5;
			ParticleSystem ps = dust.GetComponent<ParticleSystem>();
			ps.Stop();
			dust.Play();
			ParticleSystem.Particle[] p = Assert.Single( Recorded( replay ) ).Particles;
			// Play records at once, with no step: 100 particles, half taking the red texels and
			// half the blue one, and the system is playing again although it was stopped.
			Assert.Equal( ( 100, 50, 50, true ), ( p.Length, p.Count( q => q.color.r == 255 ), p.Count( q => q.color.b == 255 ), ps.isPlaying ) );
			// Every particle lies inside the unit quad, in the body's space, although the dust
			// object itself sits at x = -5.
			Assert.All( p, q => Assert.True( q.position.x >= 0 && q.position.x <= 1 && q.position.y >= 0 && q.position.y <= 1 ) );
		}

		[Fact]
		public void ParticleSystemEx_TracksEmitting()
		{
			ParticleSystemEx ex = Add<ParticleSystemEx>();
			ParticleSystem ps = ex.GetComponent<ParticleSystem>();
			Assert.True( ex.IsEmitting );
			ex.Stop();
			// Stop clears both the system's playing state and IsEmitting; Play sets both again.
			Assert.False( ps.isPlaying || ex.IsEmitting );
			ex.Play();
			Assert.True( ps.isPlaying && ex.IsEmitting );
		}

		[Fact]
		public void ParticleSystemKiller_DestroysTheSpentEffect()
		{
			ParticleSystem ps = Add<ParticleSystem>();
			GameObject fx = ps.gameObject;
			// The emitted particle has a size of 1 and a lifetime of one second.
			ps.Emit( Vector3.zero, Vector3.zero, 1, 1, new Color32() );
			fx.AddComponent<ParticleSystemKiller>();
			Host.Step();
			Assert.True( fx );
			ps.Stop();
			Host.Step();
			// The effect survives while its one particle is alive, even after Stop.
			Assert.True( fx );
			ps.emissionRate = 0;
			// Advancing one second outlives the particle's one-second lifetime, so the next step
			// is expected to destroy the spent object.
			ps.Simulate( 1, true, false );
			Host.Step();
			Assert.False( fx );
		}

		[Fact]
		public void PlaybackParticles_BringsItsParticleSystem()
		{
			Assert.NotNull( Add<PlaybackParticles>().GetComponent<ParticleSystem>() );
		}

		[Fact]
		public void WarmupParticles_StartsAlreadyPopulated()
		{
			ParticleSystem ps = Add<WarmupParticles>().GetComponent<ParticleSystem>();
			ps.Stop();
			Host.Step();
			// Even after Stop and one step, the system is expected to hold 20 particles, be
			// playing and stand at time 2.
			Assert.Equal( ( 20, true ), ( ps.particleCount, ps.isPlaying ) );
			Assert.Equal( 2, ps.time, 4 );
		}
	}
}
