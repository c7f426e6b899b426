/*
 * Builds in code the scene a stage needs, then drives it frame by frame with Host.Step. It
 * registers two layer names, makes a one-theme WorldTheme whose segments are prefabs with
 * connectors and a SpawnGrid of blocks, and adds the managers, the player and an orthographic
 * camera. It then starts a game and prints the stage the builder made. Next it walks the player
 * with QuickUp until a move leaves it in place or 40 moves are done. Last it fires the exit door's
 * trigger to load the next stage and prints that one.
 */
using System;
using UnityEngine;
using Skeletomb;

// The start: what Unity does when it opens the game's scene. The scene's objects are made here from the game's own
// classes with the field values a scene would hold (art is blank: prefabs are plain GameObjects with the components the
// code needs); then a game is started and the player walks up through the stage the seed built.
static class Program
{
	/// <summary>
	/// The two numbers are both the names' slots in Host.LayerNames and bit positions: the masks
	/// given to the LayerManager are 1 &lt;&lt; 8 = 256 and 1 &lt;&lt; 9 = 512.
	/// </summary>
	const int LevelLayer = 8, SolidLayer = 9;

	static void Main( string[] args )
	{
		// LayerMask.NameToLayer looks names up in this array, so these slots are filled before
		// anything is built.
		Host.LayerNames[ LevelLayer ] = "Level";
		Host.LayerNames[ SolidLayer ] = "Solid";

		// the prefabs and the theme (assets)
		GameObject floor = Block( "Floor", LevelLayer, Vector3.zero ), wall = Block( "Wall", SolidLayer, Vector3.up );
		WorldTheme theme = ScriptableObject.CreateInstance<WorldTheme>();
		theme.name = "Crypt";
		theme.RoomCount = 3;
		theme.ScorePerStage = 100;
		// Entrance and exit are 3 wide and 2 long with no random extra length; WithDoor puts a
		// trigger Door inside each, the entrance's at local z 0 and the exit's at z 1.
		theme.Entrances = Collection( WithDoor( Segment( "Entrance", 3, 2, 0, floor ), Door.DoorTypes.Entrance, 0 ) );
		theme.Exits = Collection( WithDoor( Segment( "Exit", 3, 2, 0, floor ), Door.DoorTypes.Exit, 1 ) );
		theme.Joints = Collection( Segment( "Corridor", 1, 1, 3, floor ) );
		theme.Rooms = Collection( Segment( "Hall", 5, 4, 3, floor ), Segment( "Crypt", 7, 3, 2, floor ), Segment( "Ossuary", 3, 6, 0, floor ), Segment( "Tomb", 5, 5, 4, floor ) );
		theme.LeftSides = theme.RightSides = Collection( Segment( "Side", 1, 1, 0, wall ) );
		theme.Environments = Collection( Host.NewPrefab( "Night" ) );
		theme.Environments.PrefabEntries[ 0 ].Prefab.AddComponent<Skeletomb.Environment>();

		// the scene: managers, player, camera
		GameObject managers = new GameObject( "Managers" );
		managers.AddComponent<GameSettings>().GameMode = GameModes.Adventure;
		ThisGame game = managers.AddComponent<ThisGame>();
		WorldBuilder builder = new GameObject( "World" ).AddComponent<WorldBuilder>();
		// The seed is the first argument when one is given, else 0; int.Parse throws on text that
		// is not a whole number.
		builder.Seed = args.Length > 0 ? int.Parse( args[ 0 ] ) : 0;
		builder.AdventureThemes = new WorldTheme[] { theme };
		managers.AddComponent<PlayerProgress>();
		managers.AddComponent<Statistics>();
		LayerManager layers = managers.AddComponent<LayerManager>();
		layers.LevelMask = 1 << LevelLayer;
		layers.SolidMask = 1 << SolidLayer;
		CurveManager curves = managers.AddComponent<CurveManager>();
		curves.BasicCurve = curves.ShowCurve = curves.HideCurve = AnimationCurve.EaseInOut( 0, 0, 1, 1 );
		managers.AddComponent<PoolManager>();
		managers.AddComponent<AstarPath>();
		managers.AddComponent<EnvironmentManager>();

		Player player = new GameObject( "Player" ).AddComponent<Player>();
		player.gameObject.AddComponent<BoxCollider>();
		player.gameObject.AddComponent<CameraFocusPoint>();
		Health health = player.Character.Health;
		health.StartingHealth = health.MaxHealth = 3;

		GameObject eye = new GameObject( "Camera" ) { tag = "MainCamera" };
		eye.AddComponent<Camera>().orthographic = true;
		eye.AddComponent<OrthographicSquare>();
		PlayerCamera view = eye.AddComponent<PlayerCamera>();
		view.Target = player.transform;
		view.TransitionCurve = AnimationCurve.EaseInOut( 0, 0, 1, 1 );
		view.DefaultStyle = ScriptableObject.CreateInstance<CameraStyle>();
		view.TitleStyle = ScriptableObject.CreateInstance<CameraStyle>();

		// play
		Host.Step();
		// The Host.Step just before this ran Start on the components added so far, so the game
		// begins with them started.
		game.NewGame( 0 );
		game.StartGame();
		// 30 frames of 1/60 s advance Time.time by half a second before the stage is read.
		Host.Step( 1 / 60f, 30 );

		WorldBuilderStage stage = builder.CurrentStage;
		Console.WriteLine( "Seed {0}: stage {1} of theme {2}", builder.Seed, stage.Title, stage.Theme.name );
		foreach( WorldBuilderSegment segment in stage.Segments )
		{
			SegmentProperties room = segment.InstanceProperties;
			Console.WriteLine( "  {0,-9} at z {1,3}, {2} x {3}", segment.Prefab.name, room.transform.position.z, room.GetComponentInChildren<SpawnGrid>().CountX, room.RoomLength );
		}
		Print( "Start", player );
		// Each QuickUp gets 15 frames, 0.25 s at 60 fps; a Character move lasts 0.2 s (12 frames),
		// or 0.4 s in water.
		for( int i = 1; i <= 40; i++ )
		{
			Vector3 from = player.transform.position;
			WorldBuilderSegment room = Singleton<PlayerProgress>.Instance.CurrentRoom;
			player.QuickUp();
			Host.Step( 1 / 60f, 15 );
			// A position equal to the one before the call means nothing moved, so the walk ends
			// there.
			if( player.transform.position == from )
			{
				Print( "QuickUp " + i + " blocked:", player );
				break;
			}
			if( Singleton<PlayerProgress>.Instance.CurrentRoom != room )
				Print( "QuickUp " + i + ":", player );
		}
		// the player stands in the exit door's trigger: Unity's physics tells the door
		Door exit = stage.GetExitDoor();
		Host.TriggerEnter( exit.GetComponent<Collider>(), player.GetComponent<Collider>() );
		Host.Step( 1 / 60f, 15 );
		// Door's trigger handler has loaded the next stage, so CurrentStage is the new one, and it
		// has added the theme's ScorePerStage, 100 here, to the score printed next.
		Console.WriteLine( "Exit door: stage {0} of {1} segments", builder.CurrentStage.Title, builder.CurrentStage.Segments.Count );
		Print( "Next stage", player );
	}

	static void Print( string what, Player player )
	{
		WorldBuilderSegment room = Singleton<PlayerProgress>.Instance.CurrentRoom;
		Console.WriteLine( "{0,-18} player at {1} in {2}, health {3}/{4}, score {5}", what, player.transform.position, room != null ? room.Prefab.name : "-",
			player.Character.Health.CurrentHealth, player.Character.Health.MaxHealth, Singleton<PlayerProgress>.Instance.Score );
	}

	// a 1x1x1 block: Floor on the level layer (walked on), Wall on the solid layer one up (blocks a move)
	static GameObject Block( string name, int layer, Vector3 offset )
	{
		// NewPrefab marks the object as an asset, so its components get no Awake or Start and
		// scene searches skip it until it is instantiated.
		GameObject block = Host.NewPrefab( name );
		block.layer = layer;
		block.transform.position = offset;
		block.AddComponent<BoxCollider>();
		block.AddComponent<BlockProperties>();
		return block;
	}

	// a segment (room, joint, entrance, exit or side) width cells wide: its SpawnGrid fills it with blocks along its length
	static GameObject Segment( string name, int width, int length, int lengthIncrease, GameObject block )
	{
		GameObject prefab = Host.NewPrefab( name );
		SegmentProperties segment = prefab.AddComponent<SegmentProperties>();
		segment.RandomLengthIncrease = lengthIncrease;
		segment.Entrance = Connector( prefab, 0, 0 );
		segment.Exit = Connector( prefab, 0, length );
		segment.LeftSide = Connector( prefab, -width / 2.0f, 0 );
		segment.RightSide = Connector( prefab, width / 2.0f, 0 );
		SpawnGrid grid = Host.NewPrefab( "Grid", prefab.transform ).AddComponent<SpawnGrid>();
		// Integer division puts the grid's first column at -(width / 2): width 5 gives -2, width 3
		// gives -1, width 1 gives 0.
		grid.transform.localPosition = new Vector3( -( width / 2 ), 0, 0 );
		grid.Prefabs = Collection( block );
		grid.CountX = width;
		grid.RoomLengthSetsY = true;
		return prefab;
	}

	static RoomConnector Connector( GameObject segment, float x, float z )
	{
		GameObject connector = Host.NewPrefab( "Connector", segment.transform );
		connector.transform.localPosition = new Vector3( x, 0, z );
		return connector.AddComponent<RoomConnector>();
	}

	static GameObject WithDoor( GameObject segment, Door.DoorTypes type, float z )
	{
		GameObject door = Host.NewPrefab( type.ToString() + "Door", segment.transform );
		door.transform.localPosition = new Vector3( 0, 0, z );
		// Character.Probe passes through trigger colliders that are neither characters nor Generic
		// interactions, so the door never blocks a move; entering it is reported as a trigger.
		door.AddComponent<Door>().DoorType = type;
		door.AddComponent<BoxCollider>().isTrigger = true;
		return segment;
	}

	static PrefabCollection Collection( params GameObject[] prefabs )
	{
		PrefabCollection collection = ScriptableObject.CreateInstance<PrefabCollection>();
		collection.PrefabEntries = Array.ConvertAll( prefabs, prefab => new PrefabEntry { Prefab = prefab } );
		return collection;
	}
}
