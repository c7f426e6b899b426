/*
 * Tests for world generation, stage flow, spawn-grid extensions, environments, checkpoints and
 * game services, run against a scripted Unity host. Static helpers build throwaway fixtures:
 * prefab collections, room prefabs with entrance and exit connectors, themes, a WorldBuilder with
 * its settings and pathfinding components, and a grid carrying one extension. Host supplies
 * prefabs, frame steps, trigger events and records of reported achievements and static batching.
 * Many tests reach singletons such as GameSettings.Instance or ThisGame.Instance, so the helper
 * that adds that component has to run before the instance is read or changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Skeletomb.Tests
{
	public class WorldTests : Scene
	{
		static PrefabCollection Set( params GameObject[] prefabs )
		{
			// Each prefab becomes one PrefabEntry, with every other entry field left at its
			// default. Set() with no arguments gives an empty collection, which
			// EmptyCollection_SpawnsNothing relies on.
			PrefabCollection c = ScriptableObject.CreateInstance<PrefabCollection>();
			c.PrefabEntries = prefabs.Select( p => new PrefabEntry { Prefab = p } ).ToArray();
			return c;
		}

		// a room prefab: entrance at z 0, exit at z length
		static SegmentProperties Room( string name, float length = 3 )
		{
			// The room is built from three host prefabs: the root holding SegmentProperties, and
			// In and Out children holding the connectors.
			GameObject room = Host.NewPrefab( name );
			SegmentProperties p = room.AddComponent<SegmentProperties>();
			p.Entrance = Host.NewPrefab( "In", room.transform ).AddComponent<RoomConnector>();
			p.Exit = Host.NewPrefab( "Out", room.transform ).AddComponent<RoomConnector>();
			// Only the exit moves, so a room's length is the z distance between its connectors.
			// With the default of 3, rooms chained from the origin start at z 0, 3, 6 and so on.
			p.Exit.transform.localPosition = Vector3.forward * length;
			return p;
		}

		static WorldTheme Theme( int rooms, params string[] names )
		{
			WorldTheme t = ScriptableObject.CreateInstance<WorldTheme>();
			t.RoomCount = rooms;
			// Every theme name becomes a separate room prefab, so Rooms() later reports these
			// names without a clone suffix.
			t.Rooms = Set( names.Select( n => Room( n ).gameObject ).ToArray() );
			return t;
		}

		static WorldBuilder World( GameModes mode, params WorldTheme[] themes )
		{
			GameObject go = new GameObject( "World" );
			// GameSettings sits on the same object as the WorldBuilder, and tests later change the
			// mode through GameSettings.Instance.
			go.AddComponent<GameSettings>().GameMode = mode;
			// AstarPath is needed because stage loads are expected to trigger scans, which the
			// first test counts through AstarPath.active.ScanCount.
			go.AddComponent<AstarPath>();
			WorldBuilder w = go.AddComponent<WorldBuilder>();
			// All four mode lists share one array, so switching GameSettings.Instance.GameMode
			// changes only how stages map to themes, not which themes exist.
			w.TutorialThemes = w.AdventureThemes = w.EndlessThemes = w.LabyrinthThemes = themes;
			// One stage per world makes each adventure stage move on to the next theme, unless a
			// test raises this value.
			w.StagesPerWorldAdventure = 1;
			return w;
		}

		static string Rooms( WorldBuilder w )
		{
			// It reads the source prefab names of the current stage's segments in build order, so
			// order and repeats show up in the result.
			return string.Join( ",", w.CurrentStage.Segments.Select( s => s.Prefab.name ) );
		}

		static int Count( Component root, string name )
		{
			// GetComponentsInChildren includes the root itself, so a root with a matching name
			// would also be counted.
			return root.GetComponentsInChildren<Transform>().Count( t => t.name == name );
		}

		// a live size x size SpawnGrid of "Block" prefabs, set up (T added unless it is the grid) before it is enabled
		static SpawnGrid Fill<T>( int size, Action<T> setup ) where T : Component
		{
			// The object starts inactive so the setup delegate can configure the grid or extension
			// first. The tests read the spawned children as soon as Fill returns.
			GameObject go = new GameObject( "Grid" );
			go.SetActive( false );
			SpawnGrid g = go.AddComponent<SpawnGrid>();
			g.CountX = g.CountY = size;
			g.Prefabs = Set( Host.NewPrefab( "Block" ) );
			// When T is SpawnGrid the existing grid is handed to setup. For any other type a new
			// component of that type is added beside the grid.
			setup( go.GetComponent<T>() ?? go.AddComponent<T>() );
			go.SetActive( true );
			return g;
		}

		static bool Has( SpawnGrid g, float x, float y, float z, string name = "Block(Clone)" )
		{
			// Only direct children are checked, matched by both name and exact local position.
			// Cell x maps to local x and cell y maps to local z.
			foreach( Transform t in g.transform )
				if( t.name == name && t.localPosition == new Vector3( x, y, z ) )
					return true;
			return false;
		}

		static SpawnGridAddDetails Details( Component c, string onlyOn )
		{
			// The detail spawner goes on the same object as the grid. OnlyOnTags limits it to
			// cells carrying that tag, and an empty string is expected to allow every cell that
			// the margins allow.
			SpawnGridAddDetails d = c.gameObject.AddComponent<SpawnGridAddDetails>();
			d.Prefabs = Set( Host.NewPrefab( "Detail" ) );
			d.OnlyOnTags = onlyOn;
			return d;
		}

		static Player Game( WorldBuilder w )
		{
			// These services sit on the world object so NewGame, scoring and statistics can find
			// them beside the WorldBuilder.
			w.gameObject.AddComponent<ThisGame>();
			w.gameObject.AddComponent<PlayerProgress>();
			w.gameObject.AddComponent<Statistics>();
			return new GameObject( "Player" ).AddComponent<Player>();
		}

		/// <summary>
		/// The test expects two load events, two unload events, one next-level event and two
		/// pathfinding scans. Reaching a theme's last stage and moving past it reports the theme's
		/// CompleteAchievement ID.
		/// </summary>
		[Fact]
		public void WorldBuilder_LoadsNextStageInPlaceOfTheLast()
		{
			WorldTheme a = Theme( 2, "A1", "A2" );
			a.CompleteAchievement = ScriptableObject.CreateInstance<SocialElement>();
			a.CompleteAchievement.AchievementID = "tombA";
			WorldBuilder w = World( GameModes.Adventure, a, Theme( 2, "B1", "B2" ) );
			int loaded = 0, unloaded = 0, next = 0;
			w.OnLevelLoaded.AddListener( () => loaded++ );
			w.OnLevelUnloaded.AddListener( () => unloaded++ );
			w.OnNextLevelLoaded.AddListener( () => next++ );
			w.LoadStage( 0 );
			w.LoadNextStage();
			Assert.Equal( new[] { "tombA" }, Host.ReportedAchievements );
			w.LoadStage( 1 );
			// The step lets the previous stage's teardown finish before children are counted, so
			// only B's two rooms remain under the builder.
			Host.Step();
			Assert.Equal( "B1(Clone),B2(Clone)", string.Join( ",", w.GetComponentsInChildren<SegmentProperties>().Select( p => p.name ).OrderBy( n => n ) ) );
			Assert.Equal( (2, 2, 1, 2), (loaded, unloaded, next, AstarPath.active.ScanCount) );
			w.LoadPreviousStage();
			Assert.Same( a, w.CurrentTheme );
		}

		/// <summary>
		/// The test expects these mappings: in Adventure with five stages per world, stage 7 is
		/// world 2, level 3, playthrough 1, and stage 12 starts playthrough 2. Theme 7 follows
		/// b.NextTheme to c, and stage 30 falls to FinalTheme.
		/// </summary>
		[Fact]
		public void WorldBuilder_ModesMapStagesToWorldsLevelsAndThemes()
		{
			WorldTheme a = Theme( 1, "A" ), b = Theme( 1, "B" ), c = Theme( 1, "C" ), end = Theme( 1, "E" );
			b.NextTheme = c;
			WorldBuilder w = World( GameModes.Adventure, a, b );
			w.StagesPerWorldAdventure = 5;
			w.FinalTheme = end;
			w.LabyrinthEndingThemes = new[] { end };
			Assert.Equal( (2, 3, 1), (w.WorldOf( 7 ), w.LevelOf( 7 ), w.PlaythroughOf( 7 )) );
			Assert.Equal( new[] { b, c, a, end }, new[] { w.ThemeOf( 6 ), w.ThemeOf( 7 ), w.ThemeOf( 12 ), w.ThemeOf( 30 ) } );
			Assert.Equal( 2, w.PlaythroughOf( 12 ) );
			// In Endless the same stage 7 is expected to be world 8, level 1, playthrough 4.
			// Labyrinth is expected to use LabyrinthEndingThemes at stage 8, and Tutorial stays on
			// a.
			GameSettings.Instance.GameMode = GameModes.Endless;
			Assert.Equal( (8, 1, 4), (w.WorldOf( 7 ), w.LevelOf( 7 ), w.PlaythroughOf( 7 )) );
			GameSettings.Instance.GameMode = GameModes.Labyrinth;
			Assert.Equal( new[] { b, end }, new[] { w.ThemeOf( 7 ), w.ThemeOf( 8 ) } );
			GameSettings.Instance.GameMode = GameModes.Tutorial;
			Assert.Equal( (8, 0, a), (w.WorldOf( 7 ), w.PlaythroughOf( 7 ), w.ThemeOf( 7 )) );
		}

		/// <summary>
		/// A fixed Seed must rebuild identical room sequences. The second argument to LoadStage
		/// reloads stage 0 in place. A different seed must give another order.
		/// </summary>
		[Fact]
		public void WorldBuilder_SameSeedSameRoomsOtherSeedOtherRooms()
		{
			WorldBuilder w = World( GameModes.Tutorial, Theme( 4, "A", "B", "C", "D", "E", "F" ) );
			w.Seed = 1;
			w.LoadStage( 0 );
			string first = Rooms( w );
			w.LoadStage( 0, true );
			Assert.Equal( first, Rooms( w ) );
			w.Seed = 2;
			w.LoadStage( 0, true );
			Assert.NotEqual( first, Rooms( w ) );
		}

		[Fact]
		public void WorldBuilderStage_RunsEntranceRoomsJointsToExit()
		{
			// A three-room theme is expected to lay out entrance, room, joint, room, joint, room.
			// A following theme exists, so the closing piece is the TransitionExits prefab Gate
			// rather than Exit.
			WorldTheme t = Theme( 3, "R1", "R2", "R3" );
			t.Entrances = Set( Room( "Door" ).gameObject );
			t.Joints = Set( Room( "J" ).gameObject );
			t.Exits = Set( Room( "Exit" ).gameObject );
			t.TransitionExits = Set( Room( "Gate" ).gameObject );
			WorldBuilder w = World( GameModes.Adventure, t, Theme( 1, "B" ) );
			w.LoadStage( 0 );
			Assert.Matches( "^Door,R.,J,R.,J,R.,Gate$", Rooms( w ) );
			// All three room prefabs must appear once each, so rooms are drawn without repeats
			// within a stage.
			Assert.Equal( 3, Rooms( w ).Split( ',' ).Where( n => n[ 0 ] == 'R' ).Distinct().Count() );
			Assert.Equal( "1-1", w.CurrentStage.Title );
		}

		[Fact]
		public void WorldBuilderSegment_SnapsEachRoomOntoTheLast()
		{
			// Each room is three long, so the snapped rooms sit at z 0, 3 and 6. That is why the
			// third one is checked at 6.
			WorldBuilder w = World( GameModes.Tutorial, Theme( 3, "A", "B", "C" ) );
			w.LoadStage( 0 );
			List<WorldBuilderSegment> s = w.CurrentStage.Segments;
			for( int i = 1; i < s.Count; i++ )
				Assert.Equal( s[ i - 1 ].InstanceProperties.Exit.transform.position, s[ i ].InstanceProperties.Entrance.transform.position );
			Assert.Equal( 6, s[ 2 ].InstanceProperties.transform.position.z );
			// Get finds the owning segment from any transform inside the built room, including a
			// connector.
			Assert.Same( s[ 2 ], WorldBuilderSegment.Get( s[ 2 ].InstanceProperties.Exit.transform ) );
			// A segment's seed is derived from the stage seed and the segment's index, here 2.
			Assert.Equal( Chaos.GetSeed( w.CurrentStage.Seed, 2 ), s[ 2 ].Seed );
		}

		[Fact]
		public void WorldTheme_RedirectsCollectionsAndPicksMusic()
		{
			WorldTheme t = Theme( 1, "R" );
			// A 3 by 3 Stone grid inside the room prefab, with a collection pair that swaps Stone
			// for Gold. All 9 spawned cells must be Gold and none Stone.
			SpawnGrid g = Host.NewPrefab( "Floor", t.Rooms.PrefabEntries[ 0 ].Prefab.transform ).AddComponent<SpawnGrid>();
			g.CountX = g.CountY = 3;
			g.Prefabs = Set( Host.NewPrefab( "Stone" ) );
			t.CollectionPairs = new[] { new WorldTheme.CollectionPair { Original = g.Prefabs, Replacement = Set( Host.NewPrefab( "Gold" ) ) } };
			t.BackgroundMusicAsset = ScriptableObject.CreateInstance<AudioAsset>();
			WorldBuilder w = World( GameModes.Tutorial, t );
			w.LoadStage( 0 );
			Assert.Equal( (9, 0), (Count( w, "Gold(Clone)" ), Count( w, "Stone(Clone)" )) );
			Assert.Same( t.BackgroundMusicAsset, t.GetBackgroundMusic() );
			// In Endless mode the theme's own music is expected to give way to
			// AudioManager.EndlessMusic.
			GameSettings.Instance.GameMode = GameModes.Endless;
			AudioManager audio = w.gameObject.AddComponent<AudioManager>();
			audio.EndlessMusic = ScriptableObject.CreateInstance<AudioAsset>();
			Assert.Same( audio.EndlessMusic, t.GetBackgroundMusic() );
		}

		[Fact]
		public void AudioManager_PlaysEachStagesThemeMusic()
		{
			WorldTheme a = Theme( 1, "A" ), b = Theme( 1, "B" );
			a.BackgroundMusicAsset = ScriptableObject.CreateInstance<AudioAsset>();
			a.BackgroundMusicAsset.Clip = new AudioClip( "crypt", 60000, 1000 );
			b.BackgroundMusicAsset = ScriptableObject.CreateInstance<AudioAsset>();
			b.BackgroundMusicAsset.Clip = new AudioClip( "forest", 60000, 1000 );
			WorldBuilder w = World( GameModes.Adventure, a, b );
			// Two stages per world: the first LoadNextStage stays in theme a, so the crypt clip is
			// expected to keep playing at its advanced position of 500 samples. The second stage
			// change enters theme b and starts the forest clip.
			w.StagesPerWorldAdventure = 2;
			Game( w );
			AudioManager audio = w.gameObject.AddComponent<AudioManager>();
			AudioSource music = audio.MusicSource = w.gameObject.AddComponent<AudioSource>();
			ThisGame.Instance.NewGame( 0 );
			Host.Step( 0.5f );
			w.LoadNextStage();
			Assert.Equal( ("crypt", 500), (music.clip.name, music.timeSamples) );
			w.LoadNextStage();
			Assert.Equal( ("forest", true), (music.clip.name, music.isPlaying) );
		}

		[Fact]
		public void Chaos_StacksSeedsAndDerivesChildSeeds()
		{
			// The pushed seed must be replaced and later restored. After PushSeed(10) and
			// FeedForward(2), the next Range draw must equal GetSeed(10, 2), and PopSeed must
			// bring the global seed back to 3.
			UnityEngine.Random.seed = 3;
			int seed = Chaos.GetSeed( 10, 2 );
			Assert.Equal( seed, Chaos.GetSeed( 10, 2 ) );
			Assert.NotEqual( seed, Chaos.GetSeed( 10, 3 ) );
			Chaos.PushSeed( 10 );
			Chaos.FeedForward( 2 );
			Assert.Equal( seed, UnityEngine.Random.Range( 0, 1000000 ) );
			Chaos.PopSeed();
			Assert.Equal( 3, UnityEngine.Random.seed );
		}

		[Fact]
		public void PrefabCollection_PicksByChanceThroughNestedCollections()
		{
			GameObject a = Host.NewPrefab( "A" ), b = Host.NewPrefab( "B" );
			// The outer collection only nests the inner one. Its large ChanceOfNothing should make
			// real picks rare: between 1 and 50 in 1000 draws.
			PrefabCollection inner = Set( a, b ), outer = ScriptableObject.CreateInstance<PrefabCollection>();
			inner.PrefabEntries[ 0 ].Chance = 1;
			outer.PrefabEntries = new[] { new PrefabEntry { Collection = inner } };
			outer.ChanceOfNothing = 10000;
			Assert.InRange( Enumerable.Range( 0, 1000 ).Count( i => outer.RandomPrefab() != null ), 1, 50 );
			// Passing true as the second argument is expected to force a real pick, so every
			// result comes from the inner collection. A, given Chance 1, should still be rare
			// among 500 forced picks.
			GameObject[] forced = Enumerable.Range( 0, 500 ).Select( i => outer.RandomPrefabEntry( null, true ).Prefab ).ToArray();
			Assert.InRange( forced.Count( p => p == a ), 1, 50 );
			// A filter that accepts only a must return a whatever the chances are.
			Assert.Same( a, inner.RandomPrefab( e => e.Prefab == a ) );
		}

		[Fact]
		public void EmptyCollection_SpawnsNothing()
		{
			// An empty collection returns no entry even when a pick is forced, and an empty grid
			// spawns no children.
			Assert.Null( Set().RandomPrefabEntry( null, true ) );
			Assert.Equal( 0, Fill<SpawnGrid>( 3, g => g.Prefabs = Set() ).transform.childCount );
		}

		[Fact]
		public void PrefabMap_KeepsBlockingOffThePathAndEdgePiecesOnEdges()
		{
			GameObject p = Host.NewPrefab( "P" );
			PrefabEntry wall = new PrefabEntry { Prefab = p, Blocking = true }, torch = new PrefabEntry { Prefab = p, Placement = PrefabEntry.Placements.EdgeMaxX };
			PrefabCollection c = ScriptableObject.CreateInstance<PrefabCollection>();
			c.PrefabEntries = new[] { wall, torch };
			// Only columns 0 to 2 of the 5 by 5 map get a collection. Blocking walls must avoid
			// safe cells, EdgeMaxX torches must sit only in column 2, the last filled column, and
			// columns 3 and 4 must stay empty.
			PrefabMap map = new PrefabMap( 5, 5, ( x, y ) => x < 3 ? c : null, ( x, y ) => Vector3.zero );
			// The query is deferred, so each assertion below runs it again against the same map.
			var cells = from x in Enumerable.Range( 0, 5 ) from y in Enumerable.Range( 0, 5 ) select (x, y, e: map.GetEntry( x, y ));
			Assert.DoesNotContain( cells, k => k.e == wall && map.IsSafe( k.x, k.y ) || k.e == torch && k.x != 2 || k.e != null && k.x > 2 );
			Assert.Contains( cells, k => k.e == torch );
			Assert.Contains( cells, k => k.e == wall );
			c.PrefabEntries = new[] { torch };
			map = new PrefabMap( 3, 3, c, ( x, y ) => Vector3.zero );
			// With a single edge-only entry on a 3 by 3 map, exactly three cells, one per row,
			// must hold the torch, all at x = i % 3 = 2.
			Assert.Equal( new[] { 2, 2, 2 }, Enumerable.Range( 0, 9 ).Where( i => map.GetEntry( i % 3, i / 3 ) == torch ).Select( i => i % 3 ) );
		}

		[Fact]
		public void SpawnGrid_FillsEachCellAndReportsEachSpawn()
		{
			List<UnityEngine.Object> spawned = new List<UnityEngine.Object>();
			// OnSpawned is hooked up before the grid is enabled, so it sees all 9 spawns. Each
			// spawned cell must be parented to the grid at local height -0.5.
			SpawnGrid g = Fill<SpawnGrid>( 3, s => s.OnSpawned.AddListener( spawned.Add ) );
			Assert.Equal( 9, spawned.Count );
			Assert.All( spawned, o => Assert.Same( g.transform, ( (GameObject)o ).transform.parent ) );
			for( int i = 0; i < 9; i++ )
				Assert.True( Has( g, i % 3, -0.5f, i / 3 ) );
		}

		[Fact]
		public void SpawnGridExtension_BaseHooksLeaveTheGridAlone()
		{
			// An extension that changes nothing must leave a full 3 by 3 grid. The corner cell (0,
			// 0) must carry the tags minX, minY and safe.
			SpawnGrid g = Fill<SpawnGridExtension>( 3, e => { } );
			Assert.Equal( 9, g.transform.childCount );
			Assert.True( Has( g, 2, -0.5f, 2 ) );
			Assert.Equal( new[] { "minX", "minY", "safe" }, g.GetTags( 0, 0 ) );
		}

		[Fact]
		public void SpawnGridAddDetails_DecoratesInsideTheMargins()
		{
			// A 4 by 4 grid with margins of 1 leaves the inner 2 by 2 cells, so 4 details are
			// expected, placed one unit above the blocks at y 0.5.
			SpawnGrid g = Fill<SpawnGrid>( 4, s => { SpawnGridAddDetails d = Details( s, "" ); d.MarginX = d.MarginY = 1; } );
			Assert.Equal( 4, Count( g, "Detail(Clone)" ) );
			Assert.True( Has( g, 1, 0.5f, 1, "Detail(Clone)" ) && Has( g, 2, 0.5f, 2, "Detail(Clone)" ) );
		}

		[Fact]
		public void SpawnGridArch_KeepsOnlyTheRing()
		{
			// With radius 2 on a 5 by 5 grid, the corner (0,0) and the centre (2,2) must stay,
			// while (1,0) and (0,4) must be removed.
			SpawnGrid g = Fill<SpawnGridArch>( 5, a => a.Radius = 2 );
			Assert.True( Has( g, 0, -0.5f, 0 ) && Has( g, 2, -0.5f, 2 ) );
			Assert.False( Has( g, 1, -0.5f, 0 ) || Has( g, 0, -0.5f, 4 ) );
		}

		[Fact]
		public void SpawnGridCrumble_RagsTheBackEdge()
		{
			// Rows 0 to 2 must stay full, giving 15 blocks, and only the back rows may lose cells.
			// For row 3, a block may be missing only when the cell behind it in row 4 is missing
			// too.
			SpawnGrid g = Fill<SpawnGridCrumble>( 5, c => c.Range = 2 );
			Assert.InRange( g.transform.childCount, 15, 24 );
			for( int x = 0; x < 5; x++ )
				for( int y = 0; y < 4; y++ )
					Assert.True( y < 3 ? Has( g, x, -0.5f, y ) : Has( g, x, -0.5f, y ) || !Has( g, x, -0.5f, y + 1 ) );
		}

		[Fact]
		public void SpawnGridHole_LeavesTheRectangleEmpty()
		{
			// The 2 by 2 hole starting at (1,1) removes 4 of the 16 cells, leaving 12.
			SpawnGrid g = Fill<SpawnGridHole>( 4, h => { h.X = h.Y = 1; h.Width = h.Height = 2; } );
			Assert.Equal( 12, g.transform.childCount );
			Assert.False( Has( g, 1, -0.5f, 1 ) || Has( g, 2, -0.5f, 2 ) );
			Assert.True( Has( g, 3, -0.5f, 3 ) );
		}

		[Fact]
		public void SpawnGridPath_LaysInteriorAlongAWindingPath()
		{
			// Every cell still spawns exactly one object. Each row must have a Floor tagged path
			// somewhere in columns 1 to 3, and the corner (0,0) must stay a block.
			SpawnGrid g = Fill<SpawnGridPath>( 5, p => p.InteriorPrefabs = Set( Host.NewPrefab( "Floor" ) ) );
			Assert.Equal( 25, g.transform.childCount );
			for( int y = 0; y < 5; y++ )
				Assert.Contains( new[] { 1, 2, 3 }, x => Has( g, x, -0.5f, y, "Floor(Clone)" ) && g.GetTags( x, y ).Contains( "path" ) );
			Assert.False( Has( g, 0, -0.5f, 0, "Floor(Clone)" ) );
		}

		[Fact]
		public void SpawnGridPyramid_RaisesInnerRings()
		{
			// With StepFrequency 1, each ring further in rises by 0.5: the corner at -0.5, (1,3)
			// at 0 and the centre at 0.5, which is tagged step2.
			SpawnGrid g = Fill<SpawnGridPyramid>( 5, p => p.StepFrequency = 1 );
			Assert.True( Has( g, 2, 0.5f, 2 ) && Has( g, 1, 0, 3 ) && Has( g, 0, -0.5f, 0 ) );
			Assert.Contains( "step2", g.GetTags( 2, 2 ) );
		}

		[Fact]
		public void SpawnGridSquareOffset_ShiftsTheRectangle()
		{
			// Columns 1 and 2 of row 0 must be lifted from -0.5 to 0.5. Column 0 and the row above
			// must stay at -0.5 while Height is left unset.
			SpawnGrid g = Fill<SpawnGridSquareOffset>( 3, s => { s.X = 1; s.Width = 2; s.Offset = Vector3.up; } );
			Assert.True( Has( g, 1, 0.5f, 0 ) && Has( g, 2, 0.5f, 0 ) && Has( g, 0, -0.5f, 0 ) && Has( g, 1, -0.5f, 1 ) );
		}

		[Fact]
		public void SpawnGridSteps_ClimbsRowByRowUpToTheClamp()
		{
			// Rows before StartY stay at -0.5. From row 1 each row climbs 0.5, until ClampOffset
			// caps the climb at -0.5 + 1 = 0.5, which gives the listed heights.
			SpawnGrid g = Fill<SpawnGridSteps>( 5, s => { s.StartY = 1; s.StepOffsetY = new Vector2( 0, 0.5f ); s.ClampOffset = Vector3.up; } );
			float[] heights = { -0.5f, -0.5f, 0, 0.5f, 0.5f };
			for( int y = 0; y < 5; y++ )
				Assert.True( Has( g, 4, heights[ y ], y ) );
			// Randomised steps may change heights but must still fill all 16 cells of a 4 by 4
			// grid.
			Assert.Equal( 16, Fill<SpawnGridSteps>( 4, s => s.RandomizeSteps = true ).transform.childCount );
		}

		[Fact]
		public void SpawnGridTagColumn_TagsOneColumn()
		{
			// The tag extension is added before the detail spawner, and details are limited to tag
			// c, so exactly the 4 cells of column 2 get one.
			SpawnGrid g = Fill<SpawnGridTagColumn>( 4, t => { t.Column = 2; t.AddTag = "c"; Details( t, "c" ); } );
			Assert.Equal( 4, Count( g, "Detail(Clone)" ) );
			Assert.True( Enumerable.Range( 0, 4 ).All( y => Has( g, 2, 0.5f, y, "Detail(Clone)" ) ) );
		}

		[Fact]
		public void SpawnGridTagRow_TagsOneRow()
		{
			// Row 1 gets tag r, so exactly its 4 cells are decorated.
			SpawnGrid g = Fill<SpawnGridTagRow>( 4, t => { t.Row = 1; t.AddTag = "r"; Details( t, "r" ); } );
			Assert.Equal( 4, Count( g, "Detail(Clone)" ) );
			Assert.True( Enumerable.Range( 0, 4 ).All( x => Has( g, x, 0.5f, 1, "Detail(Clone)" ) ) );
		}

		[Fact]
		public void SpawnGridTagSquare_TagsTheRectangle()
		{
			// X 2 with Width 2 and Height left unset must tag only cells (2,0) and (3,0), so 2
			// details are expected.
			SpawnGrid g = Fill<SpawnGridTagSquare>( 4, t => { t.X = 2; t.Width = 2; t.AddTag = "s"; Details( t, "s" ); } );
			Assert.Equal( 2, Count( g, "Detail(Clone)" ) );
			Assert.True( Has( g, 2, 0.5f, 0, "Detail(Clone)" ) && Has( g, 3, 0.5f, 0, "Detail(Clone)" ) );
		}

		[Fact]
		public void SegmentProperties_SnapsRoomsTogetherAndSetsLength()
		{
			SegmentProperties a = UnityEngine.Object.Instantiate( Room( "A" ) ), b = UnityEngine.Object.Instantiate( Room( "B", 2 ) );
			// a's exit is at z 4 + 3 = 7, so SnapAfter must put b's entrance there. SnapBefore
			// must put b's exit on a's entrance at z 4, and since b is 2 long its entrance lands
			// at z 2.
			a.transform.position = new Vector3( 1, 0, 4 );
			b.SnapAfter( a );
			Assert.Equal( new Vector3( 1, 0, 7 ), b.Entrance.transform.position );
			b.SnapBefore( a );
			Assert.Equal( new Vector3( 1, 0, 2 ), b.Entrance.transform.position );
			// Setting RoomLength is expected to move the exit to 4 + 5 = 9. Reading it back on b
			// must give its length of 2.
			a.RoomLength = 5;
			Assert.Equal( (9f, 2f), (a.Exit.transform.position.z, b.RoomLength) );
		}

		[Fact]
		public void Difficulty_AddsToTheRoomsPoints()
		{
			WorldTheme t = Theme( 1, "R" );
			GameObject room = t.Rooms.PrefabEntries[ 0 ].Prefab;
			// The room has base points, one Difficulty with points and a multiplier, and a second
			// Difficulty with points only. The built segment is expected to total 12.
			room.GetComponent<SegmentProperties>().BasePoints = 2;
			Difficulty d = Host.NewPrefab( "D1", room.transform ).AddComponent<Difficulty>();
			d.Points = 3;
			d.MultiplierPoints = 1;
			Host.NewPrefab( "D2", room.transform ).AddComponent<Difficulty>().Points = 1;
			World( GameModes.Tutorial, t ).LoadStage( 0 );
			Assert.Equal( 12, WorldBuilder.Instance.CurrentStage.Segments[ 0 ].Points );
		}

		[Fact]
		public void RoomConnector_AnchorsSideRooms()
		{
			WorldTheme t = Theme( 1, "R" );
			SegmentProperties room = t.Rooms.PrefabEntries[ 0 ].Prefab.GetComponent<SegmentProperties>(), side = Room( "Side" );
			// The room's left connector sits at local (-2, 0, 1) and the side room's right
			// connector at local (1, 0, 0). Joining them puts the side room at (-2, 0, 1) - (1, 0,
			// 0) = (-3, 0, 1).
			room.LeftSide = Host.NewPrefab( "L", room.transform ).AddComponent<RoomConnector>();
			room.LeftSide.transform.localPosition = new Vector3( -2, 0, 1 );
			side.RightSide = Host.NewPrefab( "R", side.transform ).AddComponent<RoomConnector>();
			side.RightSide.transform.localPosition = Vector3.right;
			t.LeftSides = Set( side.gameObject );
			WorldBuilder w = World( GameModes.Tutorial, t );
			w.LoadStage( 0 );
			SegmentProperties built = w.CurrentStage.Segments[ 0 ].InstanceProperties;
			Transform s = built.transform.Find( "Side(Clone)" );
			Assert.Equal( new Vector3( -3, 0, 1 ), s.position );
			Assert.Equal( 1, Count( w, "Side(Clone)" ) );
			// Only the left connector was filled, so exactly one side room is spawned and only
			// HasLeftSide is set.
			Assert.True( built.HasLeftSide && !built.HasRightSide );
		}

		[Fact]
		public void ThemedRenderer_SwapsMaterialAndMeshUnderTheTheme()
		{
			WorldTheme t = Theme( 1, "R" );
			GameObject wall = Host.NewPrefab( "Wall", t.Rooms.PrefabEntries[ 0 ].Prefab.transform );
			Material stone = new Material( Shader.Find( "S" ) ), moss = new Material( Shader.Find( "S" ) );
			Mesh plain = new Mesh(), carved = new Mesh();
			wall.AddComponent<MeshRenderer>().sharedMaterial = stone;
			wall.AddComponent<MeshFilter>().sharedMesh = plain;
			wall.AddComponent<ThemedRenderer>();
			// Both pairs are registered on the theme. The wall built from the prefab must end up
			// with moss and the carved mesh.
			t.MaterialPairs = new[] { new WorldTheme.MaterialPair { Original = stone, Replacement = moss } };
			t.MeshPairs = new[] { new WorldTheme.MeshPair { Original = plain, Replacement = carved } };
			World( GameModes.Tutorial, t ).LoadStage( 0 );
			ThemedRenderer built = UnityEngine.Object.FindObjectOfType<ThemedRenderer>();
			Assert.Same( moss, built.GetComponent<Renderer>().sharedMaterial );
			Assert.Same( carved, built.GetComponent<MeshFilter>().sharedMesh );
		}

		static Environment Env( string name )
		{
			Environment e = Host.NewPrefab( name ).AddComponent<Environment>();
			// Red fog, start height 2 and a 1 by 1 canopy texture, which is enough for the canopy
			// shadow keyword.
			e.Color = Color.red;
			e.StartHeight = 2;
			e.CanopyTexture = new Texture2D( 1, 1 );
			return e;
		}

		[Fact]
		public void Environment_SetsFogAmbientAndCanopy()
		{
			Camera cam = new GameObject( "Cam" ).AddComponent<Camera>();
			cam.tag = "MainCamera";
			// Instantiating the environment must push its color to the fog global and the main
			// camera background. The test also expects a blue ambient sky and the fog range x to
			// equal StartHeight 2.
			Environment e = UnityEngine.Object.Instantiate( Env( "Env" ) );
			Assert.Equal( (Color.red, Color.red, Color.blue), (Shader.GetGlobalColor( "_SkelefogColor" ), cam.backgroundColor, RenderSettings.ambientSkyColor) );
			Assert.Equal( 2, Shader.GetGlobalVector( "_SkelefogRange" ).x );
			Assert.True( Shader.IsKeywordEnabled( "CANOPY_SHADOWS" ) && !Shader.IsKeywordEnabled( "CANOPY_MASK" ) );
			// Disabling the environment must clear the fog color global to transparent black.
			e.gameObject.SetActive( false );
			Assert.Equal( new Color( 0, 0, 0, 0 ), Shader.GetGlobalColor( "_SkelefogColor" ) );
		}

		[Fact]
		public void GlobalShaderProperty_CarriesEnvironmentValuesByName()
		{
			Environment e = Env( "Env" );
			// After one second at CanopySpeed (1, 0), the canopy offset is expected to have moved
			// by 1 in x.
			e.CanopySpeed = new Vector2( 1, 0 );
			UnityEngine.Object.Instantiate( e );
			Host.Step( 1 );
			Assert.Equal( new Vector4( 1, 0, 0.1f, 0.1f ), Shader.GetGlobalVector( "_CanopyOffsetScale" ) );
			Assert.Equal( 0.25f, Shader.GetGlobalVector( "_CanopyData" ).x );
		}

		[Fact]
		public void EnvironmentManager_SpawnsEachStagesEnvironment()
		{
			WorldTheme a = Theme( 1, "A" ), b = Theme( 1, "B" );
			a.Environments = Set( Env( "EnvA" ).gameObject );
			b.Environments = Set( Env( "EnvB" ).gameObject );
			b.Environments.PrefabEntries[ 0 ].Prefab.GetComponent<Environment>().Color = Color.green;
			WorldBuilder w = World( GameModes.Adventure, a, b );
			Player player = new GameObject( "Player" ).AddComponent<Player>();
			EnvironmentManager m = new GameObject( "Envs" ).AddComponent<EnvironmentManager>();
			m.EnvironmentParent = m.transform;
			// The player is moved after the next stage loads and the frame is stepped. The first
			// environment must be destroyed by then, and B's environment must be parented to
			// EnvironmentParent at the player's z of 5.
			w.LoadStage( 0 );
			Environment first = m.CurrentEnvironment;
			w.LoadNextStage();
			player.transform.position = Vector3.forward * 5;
			Host.Step();
			Assert.True( first == null );
			Assert.Equal( ("EnvB(Clone)", m.transform, 5f), (m.CurrentEnvironment.name, m.CurrentEnvironment.transform.parent, m.CurrentEnvironment.transform.position.z) );
			Assert.Equal( Color.green, Shader.GetGlobalColor( "_SkelefogColor" ) );
			GameObject envA = a.Environments.PrefabEntries[ 0 ].Prefab;
			// Clearing the environment and setting it again must still leave a live
			// CurrentEnvironment. It is checked through Unity's bool conversion, which is false
			// for destroyed objects.
			m.SetEnvironment( envA );
			m.SetEnvironment( null );
			m.SetEnvironment( envA );
			Assert.True( m.CurrentEnvironment );
		}

		[Fact]
		public void ThisGame_NewGameShufflesTheThemesOfItsMode()
		{
			WorldTheme[] themes = { Theme( 1, "A" ), Theme( 1, "B" ), Theme( 1, "C" ) };
			// Each theme has two environment prefabs, so NewGame has environments to choose from.
			foreach( WorldTheme t in themes )
				t.Environments = Set( Env( "Day" ).gameObject, Env( "Night" ).gameObject );
			WorldBuilder w = World( GameModes.Adventure, themes );
			Game( w );
			new GameObject( "Envs" ).AddComponent<EnvironmentManager>();
			ThisGame.Instance.NewGame( 0 );
			// Changing the mode and starting again must work, and a new Seed is expected to
			// shuffle a different theme to the front.
			GameSettings.Instance.NextGameMode( true );
			ThisGame.Instance.NewGame( 0 );
			WorldTheme first = w.CurrentTheme;
			w.Seed = 4;
			ThisGame.Instance.NewGame( 0 );
			Assert.NotSame( first, w.CurrentTheme );
		}

		[Fact]
		public void ThisGame_NewGameDressesThePlayerAsTheSelectedCharacter()
		{
			WorldBuilder w = World( GameModes.Adventure, Theme( 1, "A" ) );
			SwappableCharacter model = new GameObject( "Model" ).AddComponent<SwappableCharacter>();
			// The SwappableCharacter must sit under the player, so NewGame can replace its visuals
			// with an instance of the selected Unlockable.
			model.transform.SetParent( Game( w ).transform );
			PlayerProgress.Instance.SelectedCharacter = Host.NewPrefab( "Frog" ).AddComponent<Unlockable>();
			ThisGame.Instance.NewGame( 0 );
			Assert.Equal( "Frog(Clone)", model.Visuals.name );
		}

		// an exit segment: its door's trigger takes the player on to the next stage
		static GameObject ExitRoom()
		{
			SegmentProperties room = Room( "Exit" );
			GameObject door = Host.NewPrefab( "Door", room.transform );
			door.AddComponent<Door>().DoorType = Door.DoorTypes.Exit;
			door.AddComponent<BoxCollider>().isTrigger = true;
			return room.gameObject;
		}

		[Fact]
		public void Door_ExitCountsAndScoresTheClearedStage()
		{
			WorldTheme a = Theme( 1, "A" ), b = Theme( 1, "B" );
			a.ScorePerStage = 10;
			b.ScorePerStage = 20;
			// Both themes share the exit room, so each stage ends in a door the test can trigger
			// with the player's collider.
			a.Exits = b.Exits = Set( ExitRoom() );
			WorldBuilder w = World( GameModes.Adventure, a, b );
			Collider body = Game( w ).gameObject.AddComponent<BoxCollider>();
			ThisGame.Instance.NewGame( 0 );
			// Each pass enters the current exit door and steps a frame so the next stage loads.
			// Two clears must give StageID 2, two cleared stages and a score of 10 + 20 = 30.
			for( int i = 0; i < 2; i++ )
			{
				Host.TriggerEnter( w.CurrentStage.GetExitDoor().GetComponent<Collider>(), body );
				Host.Step();
			}
			Assert.Equal( (2, 2L, 30), (w.CurrentStage.StageID, Statistics.Instance.GameStagesCleared.Value, PlayerProgress.Instance.Score) );
		}

		[Fact]
		public void Batcher_HandsTheSegmentsStaticMeshesToBatching()
		{
			WorldTheme t = Theme( 1, "R" );
			Transform room = t.Rooms.PrefabEntries[ 0 ].Prefab.transform;
			GameObject wall = Host.NewPrefab( "Wall", room ), bob = Host.NewPrefab( "Bob", room );
			foreach( GameObject g in new[] { wall, bob } )
				g.AddComponent<MeshRenderer>().gameObject.AddComponent<MeshFilter>();
			// The moving component must keep Bob out of static batching, so Wall is the only
			// object batched.
			bob.AddComponent<OscillatingMovement>();
			World( GameModes.Tutorial, t ).LoadStage( 0 );
			Host.Step();
			Assert.Equal( "Wall", Assert.Single( Host.StaticBatched ).name );
		}

		[Fact]
		public void CheckpointManager_SavesAndResumesTheRunThenGivesUp()
		{
			WorldBuilder w = World( GameModes.Adventure, Theme( 1, "A" ), Theme( 1, "B" ) );
			Player player = Game( w );
			player.Character.Health.MaxHealth = player.Character.Health.StartingHealth = 3;
			CheckpointManager cm = w.gameObject.AddComponent<CheckpointManager>();
			// Seed 7 and a start at stage 1 are saved by the running game, along with the damaged
			// health of 2 and score 5. The mode, seed and stage are then changed so that loading
			// the checkpoint has to restore all of them.
			w.Seed = 7;
			ThisGame.Instance.NewGame( 1 );
			ThisGame.Instance.StartGame();
			Host.Step( 1 / 60f, 61 );
			PlayerProgress.Instance.Score = 5;
			player.Character.Health.Damage( 1 );
			GameSettings.Instance.GameMode = GameModes.Tutorial;
			w.Seed = 0;
			ThisGame.Instance.NewGame( 0 );
			Assert.True( cm.LoadCheckpoint() );
			Assert.Equal( (GameModes.Adventure, 7, 1, 2, 5), (GameSettings.Instance.GameMode, w.Seed, w.CurrentStage.StageID, player.Character.Health.CurrentHealth, PlayerProgress.Instance.Score) );
			// A second load must still succeed, but a third must fail and leave no checkpoint
			// stored.
			Assert.True( cm.LoadCheckpoint() );
			Assert.False( cm.LoadCheckpoint() || cm.HasCheckpoint );
		}

		[Fact]
		public void CheckpointManager_SkipsTheTitleStageAndBarredRooms()
		{
			WorldTheme a = Theme( 1, "A" );
			WorldBuilder w = World( GameModes.Adventure, a, Theme( 1, "B" ) );
			Game( w );
			CheckpointManager cm = w.gameObject.AddComponent<CheckpointManager>();
			ThisGame.Instance.NewGame( 0 );
			ThisGame.Instance.StartGame();
			// A checkpoint taken on the first stage of a new game must store nothing.
			cm.Checkpoint();
			Assert.False( cm.HasCheckpoint );
			// Theme a is barred from checkpoints after this point. A checkpoint taken at stage 2
			// is expected to store 3 under StageKey.
			a.CheckpointAllowed = false;
			w.LoadStage( 2 );
			cm.Checkpoint();
			Assert.Equal( 3, SkelePrefs.GetInt( CheckpointManager.StageKey ) );
		}

		[Fact]
		public void Statistics_CountsGamesAndAdsIntoThePrefs()
		{
			WorldBuilder w = World( GameModes.Tutorial, Theme( 1, "A" ) );
			Game( w );
			AdvertismentManager ads = w.gameObject.AddComponent<AdvertismentManager>();
			// A campaign for the current platform lets ShowAdvert count a view in this host.
			ads.Campaigns = new[] { new AdvertismentManager.PlatformCampaign { Platform = Application.platform, AppID = "1" } };
			Host.Step();
			// loaded before the first save: earlier tests' destroyed Statistics stay on SkelePrefs.OnBeforeSaved and write theirs
			Assert.Equal( (0L, 0L), (Statistics.Instance.GamesPlayed.Value, Statistics.Instance.AdsViewed.Value) );
			ThisGame.Instance.NewGame( 0 );
			ads.ShowAdvert();
			// Loading the next stage is expected to write the statistics, so the prefs must show
			// one game played and one ad viewed.
			w.LoadNextStage();
			Assert.Equal( (1L, 1L), (SkelePrefs.GetLong( "Stat_GamesPlayed" ), SkelePrefs.GetLong( "Stat_AdsViewed" )) );
		}

		[Fact]
		public void AnimatedPathfindingZone_KeepsItsBoxInTheBuiltRoom()
		{
			WorldTheme t = Theme( 1, "R" );
			// Offset and Size must carry over unchanged from the prefab to the zone in the built
			// room.
			AnimatedPathfindingZone z = Host.NewPrefab( "Zone", t.Rooms.PrefabEntries[ 0 ].Prefab.transform ).AddComponent<AnimatedPathfindingZone>();
			z.Offset = Vector3.up;
			z.Size = Vector3.one * 2;
			World( GameModes.Tutorial, t ).LoadStage( 0 );
			AnimatedPathfindingZone built = WorldBuilder.Instance.GetComponentInChildren<AnimatedPathfindingZone>();
			Assert.Equal( (Vector3.up, Vector3.one * 2), (built.Offset, built.Size) );
		}
	}
}
