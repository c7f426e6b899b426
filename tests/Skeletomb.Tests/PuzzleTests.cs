/*
 * Drives the puzzle components the way play does. Stage loads a seeded one-room tutorial stage, so
 * puzzles that scramble or pick an order draw from that seed. Block makes layer-8 level blocks
 * with BlockProperties, and Hero supplies the player's Character for StepOn and Interact. Each
 * puzzle event is wired through Log to append a one-character marker, and tests compare the
 * resulting string, so both which events fired and their order are checked. System.Numerics
 * supplies only TrailingZeroCount; the alias keeps Vector3 as Unity's.
 */
using System.Numerics;
using SolvoRix;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Vector3 = UnityEngine.Vector3;

namespace Skeletomb.Tests
{
	public class PuzzleTests : Scene
	{
		string log = "";

		void Log( UnityEvent e, string s )
		{
			e.AddListener( () => log += s );
		}

		// loads stage 0 of a one-room tutorial theme the game's way: the puzzles seed from it
		static void Stage( int seed )
		{
			new GameObject( "G", typeof( AstarPath ), typeof( GameSettings ) );
			var room = Host.NewPrefab( "R" );
			room.AddComponent<SegmentProperties>();
			var t = ScriptableObject.CreateInstance<WorldTheme>();
			t.RoomCount = 1;
			t.Rooms = ScriptableObject.CreateInstance<PrefabCollection>();
			t.Rooms.PrefabEntries = new[] { new PrefabEntry { Prefab = room } };
			var w = new GameObject( "W" ).AddComponent<WorldBuilder>();
			w.Seed = seed;
			w.TutorialThemes = new[] { t };
			w.LoadStage( 0 );
		}

		static T Block<T>( float x = 0, float z = 0, Transform parent = null ) where T : Component
		{
			var g = new GameObject( "B", typeof( BoxCollider ), typeof( BlockProperties ) );
			g.layer = 8;
			g.transform.parent = parent;
			g.transform.position = new Vector3( x, -0.5f, z );
			// BoxCollider and BlockProperties are already on the object, so asking for either
			// returns it; any other T is added.
			return g.GetComponent<T>() ?? g.AddComponent<T>();
		}

		static Character Hero()
		{
			// The Player object is expected to carry a Character, which is what StepOn and
			// Interact take.
			return new GameObject( "P", typeof( Player ) ).GetComponent<Character>();
		}

		static CurveAsset Linear()
		{
			var c = ScriptableObject.CreateInstance<CurveAsset>();
			c.Curve = AnimationCurve.Linear( 0, 0, 1, 1 );
			return c;
		}

		[Fact]
		public void AlignmentPuzzle_SwitchesMoveTheStepsIntoLine()
		{
			Stage( 0 );
			var s = new GameObject( "S" ).AddComponent<PuzzleSwitch>();
			var step = new GameObject( "T" ).transform;
			var p = new GameObject( "A" ).AddComponent<AlignmentPuzzle>();
			p.PuzzleSteps = new[] { step };
			Log( p.OnSolved, "!" );
			Host.Step();
			Host.Step( 1.1f );
			// After the first frame and 1.1 s, the seed leaves the step out of line by exactly 1
			// on y.
			Assert.Equal( 1, Mathf.Abs( step.position.y ) );
			s.ToggleSwitch();
			s.ToggleSwitch(); // solved: the switches are disabled
			Host.Step( 1.1f );
			Assert.Equal( "!", log );
			// The second toggle is ignored once the puzzle is solved, so OnSolved fires once and
			// the step settles back to y = 0.
			Assert.Equal( 0, step.position.y );
		}

		[Fact]
		public void LightsOnPuzzle_StartsScrambledAndCompletesWhenAllLit()
		{
			Stage( 2 ); // this stage's scramble presses one cell twice: all lit part-way
			var root = new GameObject( "L" ).transform;
			var b = new BlockProperties[ 4 ];
			for( int i = 0; i < 4; i++ )
				b[ i ] = Block<PuzzleButton>( i % 2, i / 2, root ).GetComponent<BlockProperties>();
			root.gameObject.AddComponent<LightsOnPuzzle>().ButtonRoot = root;
			Log( root.GetComponent<LightsOnPuzzle>().OnComplete, "!" );
			Host.Step();
			var buttons = root.GetComponentsInChildren<PuzzleButton>();
			Assert.Single( buttons, x => x.CurrentState ); // a press toggles a cell and its two neighbours
			var c = Hero();
			for( int i = 1; i < 20; i++ ) // Gray code: every set of presses in turn, once solved the rest are ignored
				b[ BitOperations.TrailingZeroCount( i ) % 4 ].StepOn( c );
			Assert.Equal( "!", log );
			Assert.DoesNotContain( buttons, x => !x.CurrentState );
		}

		BlockProperties[] Runes( out SequencePuzzle p )
		{
			Stage( 2 ); // hidden order 1, 0, 2
			p = new GameObject( "Q" ).AddComponent<SequencePuzzle>();
			p.Buttons = new GameObject[ 3 ];
			var r = new BlockProperties[ 3 ];
			for( int i = 0; i < 3; i++ )
				p.Buttons[ i ] = ( r[ i ] = Block<RunePuzzleButton>().GetComponent<BlockProperties>() ).gameObject;
			Log( p.OnStepCompleted, "+" );
			Log( p.OnStepFailed, "x" );
			Log( p.OnComplete, "!" );
			Host.Step();
			return r;
		}

		[Fact]
		public void SequencePuzzle_AcceptsTheRunesInTheSeededOrder()
		{
			var r = Runes( out _ );
			var c = Hero();
			foreach( int i in new[] { 1, 0, 2 } )
				r[ i ].StepOn( c );
			// Stepping 1, 0, 2 completes two steps and then the puzzle; the last rune fires
			// OnComplete instead of OnStepCompleted.
			Assert.Equal( "++!", log );
		}

		[Fact]
		public void SequencePuzzle_WrongRuneResetsRepeatsAndOthersAreIgnored()
		{
			var r = Runes( out var p );
			var c = Hero();
			Log( p.Buttons[ 1 ].GetComponent<RunePuzzleButton>().OnNewRecordReset, "R" );
			r[ 1 ].StepOn( c );
			r[ 1 ].StepOn( c );
			r[ 0 ].StepOn( new GameObject( "E", typeof( Character ) ).GetComponent<Character>() );
			r[ 2 ].StepOn( c );
			foreach( int i in new[] { 1, 0, 2, 0 } )
				r[ i ].StepOn( c );
			// Rune 1 is right ("+"). Pressing it again is wrong ("x") and resets it with a new
			// record ("R"). The step by a Character that is not the player, the r[2] step and the
			// trailing 0 add nothing. Then 1, 0, 2 succeeds.
			Assert.Equal( "+xR++!", log );
		}

		[Fact]
		public void PuzzleButton_TogglesFiresItsEventsAndSinks()
		{
			var b = Block<PuzzleButton>();
			b.StepBehavior = PuzzleButton.StepBehaviours.Toggle;
			b.VisualTransform = new GameObject( "V" ).transform;
			Log( b.OnTriggered, "t" );
			Log( b.OnButtonOn, "1" );
			Log( b.OnButtonOff, "0" );
			Log( b.OnButtonChanged, "c" );
			Host.Step();
			b.GetComponent<BlockProperties>().StepOn( Hero() );
			Host.Step( 0.6f, 2 );
			// Before the step, "0c" is logged for the initial off state. The step then gives
			// "t1c", and after 1.2 s the visual sits at ButtonOffset.
			Assert.Equal( "0ct1c", log );
			Assert.Equal( b.ButtonOffset, b.VisualTransform.localPosition );
		}

		[Fact]
		public void PuzzleButton_PressHoldsManualWaitsDisabledIgnores()
		{
			var b = Block<PuzzleButton>();
			b.StepBehavior = PuzzleButton.StepBehaviours.Press;
			Log( b.OnTriggered, "t" );
			Log( b.OnButtonOn, "1" );
			Log( b.OnButtonOff, "0" );
			Host.Step();
			var c = Hero();
			var p = b.GetComponent<BlockProperties>();
			p.StepOn( c );
			p.StepOn( c );
			b.StepBehavior = PuzzleButton.StepBehaviours.Manual;
			p.StepOn( c );
			b.DisableButton();
			p.StepOn( c );
			b.SetSwitch( false );
			// Triggered comes before On, as in the toggle test. Both Press steps give t1 with the
			// button staying on, and Manual gives only t. Once the button is disabled, neither
			// StepOn nor SetSwitch(false) logs anything or turns it off.
			Assert.Equal( "0t1t1t", log );
			Assert.True( b.CurrentState );
		}

		[Fact]
		public void PuzzleSwitch_FlipsFiresItsEventsAndTurns()
		{
			var s = new GameObject( "S" ).AddComponent<PuzzleSwitch>();
			var i = s.gameObject.AddComponent<Interaction>();
			i.Type = Interaction.Types.Generic;
			i.OnInteract.AddListener( _ => s.ToggleSwitch() );
			Log( s.OnSwitchOn, "1" );
			Log( s.OnSwitchOff, "0" );
			Log( s.OnSwitchChanged, "c" );
			Host.Step();
			i.Interact( Hero() );
			Host.Step( 0.6f, 2 );
			// After 1.2 s the switch has turned to 25° about z.
			Assert.Equal( 25, s.transform.eulerAngles.z, 3 );
			s.DisableSwitch();
			s.SetSwitch( false );
			Assert.Equal( "0c1c", log );
			// DisableSwitch sets the Interaction to Disabled, and the SetSwitch(false) after it
			// logs nothing.
			Assert.Equal( Interaction.Types.Disabled, i.Type );
		}

		[Fact]
		public void RunePuzzleButton_FiresOncePerPressAndOnARecord()
		{
			var r = new GameObject( "R" ).AddComponent<RunePuzzleButton>();
			Log( r.OnPressedButton, "p" );
			Log( r.OnReset, "r" );
			Log( r.OnNewRecordReset, "R" );
			r.PressButton();
			r.PressButton();
			r.ResetButton( 1 );
			r.PressButton();
			r.ResetButton( 1 );
			// A second press before a reset adds nothing. The first ResetButton(1) fires OnReset
			// then OnNewRecordReset, and a repeat with the same value fires only OnReset.
			Assert.Equal( "prRpr", log );
		}

		[Fact]
		public void BlockPropertiesAnimationTrigger_SpringsOnlyForTrapTriggerers()
		{
			new GameObject( "M" ).AddComponent<LayerManager>().LevelMask = 1 << 8;
			var t = Block<BlockPropertiesAnimationTrigger>( 1 );
			t.IsTrap = true;
			t.OnSteppedOn = t.gameObject.AddComponent<AnimationActions>();
			var a = t.gameObject.AddComponent<Animator>();
			var c = Hero();
			// AutoAction walks the hero right onto the trap at x = 1 within 0.25 s, firing the one
			// "Trigger". With CanTriggerTraps off, the direct StepOn adds none.
			c.AutoAction( Vector3.right );
			Host.Step( 0.25f );
			c.CanTriggerTraps = false;
			t.GetComponent<BlockProperties>().StepOn( c );
			Assert.Equal( new[] { "Trigger" }, a.Triggers );
		}

		[Fact]
		public void BlockPropertiesInvokeEffects_SpawnsAtTheCharacter()
		{
			var e = new GameObject( "E" ).AddComponent<EffectAction>();
			e.Effects = new[] { Host.NewPrefab( "Fx" ) };
			var p = Block<BlockProperties>();
			// Kept inactive while OnSteppedOn and AtCharacter are set, so the enable sees the
			// finished setup.
			p.gameObject.SetActive( false );
			var i = p.gameObject.AddComponent<BlockPropertiesInvokeEffects>();
			i.OnSteppedOn = new[] { e };
			i.AtCharacter = true;
			p.gameObject.SetActive( true );
			var c = Hero();
			c.transform.position = new Vector3( 2, 0, 3 );
			p.StepOn( c );
			// Unity names instances "<name>(Clone)"; with AtCharacter the effect appears at the
			// hero's position.
			Assert.Equal( c.transform.position, GameObject.Find( "Fx(Clone)" ).transform.position );
		}

		[Fact]
		public void BlockPropertiesTriggerBob_BobsTheBlock()
		{
			var b = new GameObject( "B" ).AddComponent<Bobber>();
			b.Curve = Linear();
			// Adding BlockPropertiesTriggerBob is expected to bring a BlockProperties, whose
			// StepOn starts the Bobber.
			b.gameObject.AddComponent<BlockPropertiesTriggerBob>().GetComponent<BlockProperties>().StepOn( Hero() );
			Host.Step( 0.5f );
			// Halfway along the linear curve, the block is 0.5 down.
			Assert.Equal( -0.5f, b.transform.localPosition.y );
		}

		[Fact]
		public void Bobber_EasesFromWhereItIsToTheCurvesEnd()
		{
			var b = new GameObject( "B" ).AddComponent<Bobber>();
			b.Curve = Linear();
			b.TriggerBob();
			Host.Step( 0.5f );
			b.TriggerBob();
			Host.Step( 0.5f );
			// A second trigger mid-bob carries on from -0.5 instead of restarting from 0, giving
			// -0.625 after 0.5 s. A full second later it rests at -1, the curve's end.
			Assert.Equal( -0.625f, b.transform.localPosition.y );
			Host.Step( 0.5f );
			Host.Step( 0.5f );
			Assert.Equal( -1, b.transform.localPosition.y );
		}

		[Fact]
		public void Mirage_ShowsTheFakeThenRevealsTheReal()
		{
			var m = new GameObject( "M" ).AddComponent<Mirage>();
			var real = new GameObject( "R", typeof( MeshRenderer ) ).GetComponent<MeshRenderer>();
			var fake = new GameObject( "F", typeof( MeshRenderer ) ).GetComponent<MeshRenderer>();
			m.RealParent = real.transform;
			m.FakeParent = fake.transform;
			Host.Step();
			// After the first frame, only the fake renders.
			Assert.True( fake.enabled && !real.enabled );
			m.Reveal();
			Host.Step( 0.4f );
			Host.Step( 0.4f );
			m.Reveal();
			Assert.True( real.enabled && !fake.enabled );
			// After the reveal, the fake is flattened to zero height and the real model is back at
			// full size.
			Assert.Equal( new Vector3( 1, 0, 1 ), fake.transform.localScale );
			Assert.Equal( Vector3.one, real.transform.localScale );
		}
	}
}
