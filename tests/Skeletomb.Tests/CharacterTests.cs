/*
 * Builds small scenes in code and checks how the character, health, damage-zone, creature and
 * spawn-helper components behave. Host steps time and delivers trigger and collision messages, so
 * nothing depends on real frames. Static helpers create each object with its position and layer
 * set before the component is attached. Game wires up the singletons a game needs. Most tests
 * start from Game, add floor cells and props, step the host, and assert on health, position, score
 * or counts of cloned prefabs; several asserts sit between steps timed to fall just before or just
 * after a delay ends.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Skeletomb.Tests
{
	/// <summary>
	/// Tests depend on Host, inherited from Scene. Count and GameObject.Find search every loaded
	/// object, so the asserts assume the scene holds only what the current test built.
	/// </summary>
	public class CharacterTests : Scene
	{
		static T Make<T>( float x = 0, float z = 0, int layer = 0, float y = 0 ) where T : Component
		{
			// The layer is set in the initializer and the position before AddComponent, so the new
			// component already sees both when Unity runs its Awake during AddComponent.
			GameObject g = new GameObject( typeof( T ).Name ) { layer = layer };
			g.transform.position = new Vector3( x, y, z );
			return g.AddComponent<T>();
		}

		static T Child<T>( Component parent ) where T : Component
		{
			T c = Make<T>();
			// Passing false keeps the child's local position at zero, so it sits exactly on the
			// parent rather than keeping its own world position.
			c.transform.SetParent( parent.transform, false );
			return c;
		}

		// Layers: 8 level, 9 solid, 10 kill, 11 damage. The player stands at the origin with a 1x1x1 collider.
		static Player Game( bool start = true )
		{
			// Each mask has one bit per layer; for example, 1 << 8 is 256 for layer 8. The layer
			// numbers passed to Make elsewhere in this file only take on meaning through these
			// masks.
			LayerManager l = Make<LayerManager>();
			l.LevelMask = 1 << 8;
			l.SolidMask = 1 << 9;
			l.KillMask = 1 << 10;
			l.DamageMask = 1 << 11;
			Make<GameSettings>();
			Make<PlayerProgress>();
			Make<AstarPath>();
			Make<CurveManager>().BasicCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
			// The collider and Player share one object, so GetComponent<Collider>() on the player
			// returns this unit box in the tests.
			Player p = Make<BoxCollider>().gameObject.AddComponent<Player>();
			// With start false the ThisGame singleton still exists but StartGame is never called;
			// BaddiePushZone_PushesIdleCreatures relies on this.
			if( start )
				Make<ThisGame>().StartGame();
			else
				Make<ThisGame>();
			return p;
		}

		static void Floor( params int[] xz )
		{
			// Arguments are x,z pairs, so Floor(0, 0, 0, 1) makes cells at z 0 and z 1. Each cell
			// is a unit box on layer 8 centred at y = -0.5, which puts its top face at y = 0. An
			// odd count makes xz[i + 1] run past the end and throw.
			for( int i = 0; i < xz.Length; i += 2 )
				Make<BoxCollider>( xz[ i ], xz[ i + 1 ], 8, -0.5f ).gameObject.AddComponent<BlockProperties>();
		}

		static Health HP( Health h, int hp )
		{
			// Setting both limits and then calling ResetHealth makes CurrentHealth equal hp, so
			// HP(h, 3) leaves a character at 3 of 3.
			h.MaxHealth = h.StartingHealth = hp;
			h.ResetHealth();
			return h;
		}

		static Collider Sensor( Player p, bool pickups = false )
		{
			// The trigger box is a child of the player, so it moves with it. AllowPickups is
			// turned on only where a test needs items, as in
			// Interaction_TakesItemsFromSensorAfterDelay.
			BoxCollider c = Child<BoxCollider>( p );
			c.isTrigger = true;
			c.gameObject.AddComponent<CharacterSensor>().AllowPickups = pickups;
			return c;
		}

		static int Count( string name )
		{
			// Object.Instantiate names copies with a (Clone) suffix, so this counts spawned copies
			// and not the source prefab. FindObjectsOfType skips inactive objects, so inactive
			// copies are not counted either.
			return Object.FindObjectsOfType<Transform>().Count( t => t.name == name + "(Clone)" );
		}

		static PrefabCollection Collection( GameObject prefab )
		{
			// The collection holds a single entry, so whatever is drawn from it is this prefab.
			PrefabCollection c = ScriptableObject.CreateInstance<PrefabCollection>();
			c.PrefabEntries = new[] { new PrefabEntry { Prefab = prefab } };
			return c;
		}

		// A one-cell SpawnGrid spawns the prefab when enabled, handing it to the target through OnSpawned.
		static GameObject Spawned( GameObject prefab, UnityEngine.Events.UnityAction<Object> target )
		{
			// The object stays inactive while the grid is configured, so its enable-time spawn
			// sees CountX, Prefabs and the listener; turning it on triggers the spawn. The result
			// is read as the grid's first child, so GetChild(0) throws if nothing was spawned
			// under it.
			GameObject g = new GameObject();
			g.SetActive( false );
			SpawnGrid grid = g.AddComponent<SpawnGrid>();
			grid.CountX = grid.CountY = 1;
			grid.Prefabs = Collection( prefab );
			grid.OnSpawned.AddListener( target );
			g.SetActive( true );
			return g.transform.GetChild( 0 ).gameObject;
		}

		static Unlockable Item( string name )
		{
			Unlockable u = Make<Unlockable>();
			u.Name = name;
			return u;
		}

		static WaterZone Water()
		{
			WaterZone w = Make<BoxCollider>().gameObject.AddComponent<WaterZone>();
			// The splash effect object is raised to y = 0.3; WaterZone_SplashesRipplesAndSlows
			// expects the splash clone to appear at that same height.
			w.SplashEffect = Make<EffectAction>( 0, 0, 0, 0.3f );
			w.SplashEffect.Effects = new[] { Host.NewPrefab( "splash" ) };
			w.RippleEffect = Make<EffectAction>();
			w.RippleEffect.Effects = new[] { Host.NewPrefab( "ripple" ) };
			// The host is stepped before returning, so the zone has been updated before a test
			// sends its first trigger.
			Host.Step( 1 / 60f, 2 );
			return w;
		}

		static SwappableCharacter Swap( Player p, GameObject model )
		{
			// Two floor cells, at the origin and one cell forward, give QuickUp somewhere to land.
			Floor( 0, 0, 0, 1 );
			SwappableCharacter s = Child<SwappableCharacter>( p );
			// SetCharacter receives the model through an Unlockable component added to it here.
			s.SetCharacter( model.AddComponent<Unlockable>() );
			return s;
		}

		[Fact]
		public void Health_ScaledDamageFiresOnKillAtZero()
		{
			// From 4 health with scaling on, the first Damage(1) is expected to leave 2, so the
			// hit costs TutorialDamage rather than 1.
			Health h = HP( Game().Character.Health, 4 );
			h.DamageScaling = true;
			h.TutorialDamage = 2;
			int kills = 0;
			h.OnKill.AddListener( () => kills++ );
			h.Damage( 1 );
			Assert.Equal( 2, h.CurrentHealth );
			Host.Step();
			// Switching to Adventure with a WorldBuilder at stage 5 changes the state the second
			// hit lands in. The test expects Damage(1) to take the remaining 2 to 0 and fire
			// OnKill exactly once.
			GameSettings.Instance.GameMode = GameModes.Adventure;
			WorldBuilder w = Make<WorldBuilder>();
			w.AdventureThemes = new[] { ScriptableObject.CreateInstance<WorldTheme>() };
			w.AdventureThemes[ 0 ].RoomCount = 0;
			w.CurrentStage = new WorldBuilderStage( w, 5 );
			h.Damage( 1 );
			Assert.Equal( 1, kills );
			Assert.Equal( 0, h.CurrentHealth );
		}

		[Fact]
		public void Health_InvulnerableAfterDamageIgnoresNonPositiveAmounts()
		{
			Health h = HP( Make<Health>(), 3 );
			h.DamageDelay = 1;
			string log = "";
			h.OnDamage.AddListener( () => log += "d" );
			h.OnHeal.AddListener( () => log += "h" );
			h.OnChange.AddListener( () => log += "c" );
			h.OnKill.AddListener( () => log += "k" );
			h.OnGainedFullHealth.AddListener( () => log += "+" );
			h.OnLostFullHealth.AddListener( () => log += "-" );
			// Log trace. Zero and negative damage, a zero heal and a heal at full health add
			// nothing. The first real hit logs d, c and - (3 to 2, no longer full). The next two
			// hits fall inside the one-second DamageDelay (at 0 s and 0.5 s) and add nothing.
			// After 1.1 s the hit logs d and c (2 to 1). Heal(5) logs h, c and + at 3.
			// SetHealth(3) changes nothing. SetMax(2) logs only c, since health is still full. The
			// first Kill logs k, c and -, and the second logs nothing.
			h.Damage( 0 );
			h.Damage( -1 );
			h.Heal( 0 );
			h.Heal( 5 );
			h.Damage( 1 );
			h.Damage( 1 );
			Host.Step( 0.5f );
			h.Damage( 1 );
			Host.Step( 0.6f );
			h.Damage( 1 );
			h.Heal( 5 );
			h.SetHealth( 3 );
			h.SetMax( 2 );
			h.Kill();
			h.Kill();
			Assert.Equal( "dc-dchc+ckc-", log );
		}

		[Fact]
		public void HealthZone_HurtsOrHealsWhatIsInside()
		{
			HealthZone z = Make<BoxCollider>().gameObject.AddComponent<HealthZone>();
			z.Damage = true;
			z.Frequency = 0.5f;
			// The health box sits at x = 3, away from the zone at the origin, so only the explicit
			// TriggerEnter puts it inside.
			Health h = HP( Make<BoxCollider>( 3 ).gameObject.AddComponent<Health>(), 3 );
			Collider zc = z.GetComponent<Collider>(), hc = h.GetComponent<Collider>();
			Host.TriggerEnter( zc, hc );
			// With Frequency 0.5, each 0.5 s step is one tick. Damaging takes health from 3 to 2,
			// the next tick with Damage off heals it back to 3, and after TriggerExit a tick
			// changes nothing.
			Host.Step( 0.5f );
			Assert.Equal( 2, h.CurrentHealth );
			z.Damage = false;
			Host.Step( 0.5f );
			Assert.Equal( 3, h.CurrentHealth );
			Host.TriggerExit( zc, hc );
			z.Damage = true;
			Host.Step( 0.5f );
			Assert.Equal( 3, h.CurrentHealth );
		}

		[Fact]
		public void Zone_TracksEntriesOnceAndUnhooksWhenDisabled()
		{
			Player p = Game();
			WaterZone w = Water();
			Collider wc = w.GetComponent<Collider>(), pc = p.GetComponent<Collider>();
			// A repeated TriggerEnter from the player and one from a box with no character must
			// add no entries. Touching holds the character once and only one splash is spawned.
			Host.TriggerEnter( wc, pc );
			Host.TriggerEnter( wc, pc );
			Host.TriggerEnter( wc, Make<BoxCollider>( 5 ) );
			Assert.Equal( new[] { p.Character }, w.Touching );
			// Disabling the zone clears Touching and the character's IsInWater without any exit
			// message.
			w.enabled = false;
			Assert.Empty( w.Touching );
			Assert.False( p.Character.IsInWater );
			Assert.Equal( 1, Count( "splash" ) );
		}

		[Fact]
		public void CharacterSensor_DamagesOnDamageLayerKillsOnKillLayer()
		{
			Player p = Game();
			Health h = HP( p.Character.Health, 3 );
			Collider s = Sensor( p );
			// Layer 11 is the damage layer, so this hit takes health from 3 to 2. A stay on kill
			// layer 10 then kills outright.
			Host.TriggerEnter( s, Make<BoxCollider>( 5, 5, 11 ) );
			Assert.Equal( 2, h.CurrentHealth );
			Host.TriggerStay( s, Make<BoxCollider>( 5, 5, 10 ) );
			Assert.False( h.IsAlive );
		}

		[Fact]
		public void DamageProperties_TypeImmunityStayAndLayerFilter()
		{
			Player p = Game();
			Health h = HP( p.Character.Health, 3 );
			Collider s = Sensor( p ), fire = Make<BoxCollider>( 5, 5, 11 ), spikes = Make<BoxCollider>( 5, 5, 11 );
			s.GetComponent<CharacterSensor>().FireImmunity = true;
			fire.gameObject.AddComponent<DamageProperties>().Type = DamageTypes.Fire;
			DamageProperties sharp = spikes.gameObject.AddComponent<DamageProperties>();
			sharp.Type = DamageTypes.Sharp;
			sharp.DamageOnStay = false;
			spikes.gameObject.AddComponent<Rigidbody>().velocity = Vector3.up;
			// Three contacts must not hurt: fire, which the sensor is immune to; a box on solid
			// layer 9, which is not a damage layer; and a stay on spikes whose DamageOnStay is
			// off. Only the later TriggerEnter on the spikes costs a point, and it records Sharp
			// and the rigidbody's velocity.
			Host.TriggerEnter( s, fire );
			Host.TriggerEnter( s, Make<BoxCollider>( 5, 5, 9 ) );
			Host.TriggerStay( s, spikes );
			Assert.Equal( 3, h.CurrentHealth );
			Host.TriggerEnter( s, spikes );
			Assert.Equal( 2, h.CurrentHealth );
			Assert.Equal( DamageTypes.Sharp, h.LastDamageType );
			Assert.Equal( Vector3.up, h.LastDamageVelocity );
		}

		[Fact]
		public void Interaction_TakesItemsFromSensorAfterDelay()
		{
			Player p = Game();
			Interaction item = Make<BoxCollider>( 5 ).gameObject.AddComponent<Interaction>();
			item.Type = Interaction.Types.Item;
			item.Delay = 0.5f;
			item.DestroyAfter = true;
			Character got = null;
			item.OnInteract.AddListener( c => got = c );
			Host.TriggerEnter( Sensor( p, true ), item.GetComponent<Collider>() );
			// At 0.25 s the 0.5 s Delay has not run out, so nothing has happened yet. At 0.55 s
			// OnInteract has fired with the player's character, the item is destroyed (Unity's ==
			// reports null), and one pathfinding graph update has been queued.
			Host.Step( 0.25f );
			Assert.Null( got );
			Host.Step( 0.3f );
			Assert.Same( p.Character, got );
			Assert.True( item == null );
			Assert.Single( AstarPath.active.GraphUpdates );
		}

		[Fact]
		public void Chest_ConsumeUnlocksByModeAndHealth()
		{
			Player p = Game();
			PlayerProgress pp = PlayerProgress.Instance;
			pp.TreasureLoot = Item( "loot" );
			pp.HeartContainer = Item( "heart" );
			pp.RandomItems = new[] { Item( "rod" ) };
			Chest chest = Make<Chest>();
			// One Consume in Endless and two in Adventure with the player at 3 health should
			// unlock each of the three rewards once and leave MaxHealth at 4.
			GameSettings.Instance.GameMode = GameModes.Endless;
			chest.Consume();
			GameSettings.Instance.GameMode = GameModes.Adventure;
			HP( p.Character.Health, 3 );
			chest.Consume();
			chest.Consume();
			Assert.Equal( new[] { 1, 1, 1 }, new[] { pp.TreasureLoot.UnlockCount, pp.HeartContainers, pp.RandomItems[ 0 ].UnlockCount } );
			Assert.Equal( 4, p.Character.Health.MaxHealth );
		}

		[Fact]
		public void Creature_ChasesAttacksAndIsPooledWithLootWhenKilled()
		{
			Player p = Game();
			// Floor cells at z 0, 1 and 2 connect the creature's spawn point at z = 2 to the
			// player at the origin.
			Floor( 0, 0, 0, 1, 0, 2 );
			Make<WorldBuilder>();
			Make<Statistics>();
			Make<PoolManager>();
			GameObject prefab = Host.NewPrefab( "baddie" );
			prefab.AddComponent<BoxCollider>();
			Creature c = prefab.AddComponent<Creature>();
			c.ScoreForKilling = 10;
			c.KillDrop = Collection( Host.NewPrefab( "loot" ) );
			// The creature comes from PoolManager rather than the prefab itself, which lets the
			// later check compare the next pool request with this object.
			c = PoolManager.Instance.Instantiate( prefab, new Vector3( 0, 0, 2 ), Quaternion.identity ).GetComponent<Creature>();
			// After the steps the creature should stand one cell from the player at z = 1 and have
			// killed it with Baddie damage.
			Host.Step( 0.1f, 30 );
			Assert.Equal( 1, c.transform.position.z, 3 );
			Assert.Equal( DamageTypes.Baddie, p.Character.Health.LastDamageType );
			Assert.False( p.Character.Health.IsAlive );
			// Killing the creature should score its 10 points and drop one loot clone from
			// KillDrop. The next pool request should hand back this same object, still carrying a
			// single Seeker.
			c.GetComponent<Health>().Kill();
			Assert.Equal( 10, PlayerProgress.Instance.Score );
			Assert.Equal( 1, Count( "loot" ) );
			Assert.Same( c.gameObject, PoolManager.Instance.Instantiate( prefab ) );
			Assert.Single( c.GetComponents<Pathfinding.Seeker>() );
		}

		[Fact]
		public void Creature_IgnoresFarPlayerRagesWhenHitScoresOnce()
		{
			// The player at z = 9 is far from the creature at x = 2, so over the steps the
			// creature must stay at (2, 0, 0).
			Game().transform.position = new Vector3( 0, 0, 9 );
			Floor( 2, 0, 2, 1 );
			Make<WorldBuilder>();
			Make<Statistics>();
			Creature c = Make<BoxCollider>( 2 ).gameObject.AddComponent<Creature>();
			c.RageWhenStunned = true;
			c.ScoreForKilling = 5;
			Health h = HP( c.GetComponent<Health>(), 2 );
			Host.Step( 0.5f, 6 );
			Assert.Equal( new Vector3( 2, 0, 0 ), c.transform.position );
			// With RageWhenStunned, a hit sets the creature's DamageDelay to its RageDuration. The
			// second Kill must not score again, so the score stays at 5.
			h.Damage( 1 );
			Assert.Equal( c.RageDuration, h.DamageDelay );
			h.Kill();
			h.Kill();
			Assert.Equal( 5, PlayerProgress.Instance.Score );
		}

		[Fact]
		public void BaddiePushZone_PushesIdleCreatures()
		{
			// Game(false) skips StartGame. The zone at (5, 0, 5) is away from the creature, so
			// only the trigger message places it inside, and the push should move the creature
			// onto the floor cell at z = -1.
			Game( false );
			Floor( 2, 0, 2, -1 );
			Creature c = Make<BoxCollider>( 2 ).gameObject.AddComponent<Creature>();
			BaddiePushZone zone = Make<BoxCollider>( 5, 5 ).gameObject.AddComponent<BaddiePushZone>();
			Host.TriggerEnter( zone.GetComponent<Collider>(), c.GetComponent<Collider>() );
			Host.Step( 0.25f, 5 );
			Assert.Equal( -1, c.transform.position.z, 3 );
		}

		[Fact]
		public void BoulderZone_SpawnsBouldersAheadOfPlayer()
		{
			Player p = Game();
			Transform zone = new GameObject().transform;
			zone.position = new Vector3( 0, 0, 10 );
			Child<Spawn>( zone ).Prefab = Host.NewPrefab( "boulder" );
			zone.gameObject.AddComponent<BoulderZone>();
			// There is one 4.1 s step with the player at the origin and another with the player at
			// z = 8. By the end two boulders exist, and the one found sits on the zone's z = 10
			// row at a whole-number x within 5 of centre.
			Host.Step( 4.1f );
			p.transform.position = new Vector3( 0, 0, 8 );
			Host.Step( 4.1f );
			Assert.Equal( 2, Count( "boulder" ) );
			Vector3 at = GameObject.Find( "boulder(Clone)" ).transform.position;
			Assert.InRange( at.x, -5, 5 );
			Assert.Equal( (float)Math.Round( at.x ), at.x );
			Assert.Equal( 10, at.z );
		}

		[Fact]
		public void WaterZone_SplashesRipplesAndSlows()
		{
			Player p = Game();
			Floor( 0, 0, 0, 1 );
			WaterZone w = Water();
			Collider wc = w.GetComponent<Collider>(), pc = p.GetComponent<Collider>();
			Host.TriggerEnter( wc, pc );
			Assert.Equal( 0.3f, GameObject.Find( "splash(Clone)" ).transform.position.y );
			p.QuickUp();
			// The test expects the character, still in the water, to be Jumping 0.25 s after
			// QuickUp.
			Host.Step( 0.25f );
			Assert.Equal( Character.States.Jumping, p.Character.State );
			Host.Step( 0.25f );
			// By the exit there should be two ripples and two splashes, and IsInWater is cleared.
			Host.TriggerExit( wc, pc );
			Assert.Equal( 2, Count( "ripple" ) );
			Assert.Equal( 2, Count( "splash" ) );
			Assert.False( p.Character.IsInWater );
		}

		[Fact]
		public void CanopicJar_HealsHurtsOrScoresAtRandom()
		{
			Player p = Game();
			// Health is 5 of 9, so both healing and hurting have room. Twenty interactions are
			// expected to hit both outcomes, move health off 5 and change the score.
			Health h = HP( p.Character.Health, 9 );
			h.SetHealth( 5 );
			CanopicJar jar = Make<CanopicJar>();
			int good = 0, bad = 0;
			jar.OnPositiveEffect.AddListener( () => good++ );
			jar.OnNegativeEffect.AddListener( () => bad++ );
			for( int i = 0; i < 20; i++ )
				jar.GetComponent<Interaction>().Interact( p.Character );
			Assert.True( good > 0 && bad > 0 );
			Assert.NotEqual( 5, h.CurrentHealth );
			Assert.NotEqual( 0, PlayerProgress.Instance.Score );
		}

		[Fact]
		public void CanopicJar_GivesNoHealthInEndless()
		{
			Player p = Game();
			// In Endless the jar only changes the score, by +300 per positive effect and -100 per
			// negative one. Health stays at the 1 the player starts with here.
			GameSettings.Instance.GameMode = GameModes.Endless;
			int good = 0, bad = 0;
			CanopicJar jar = Make<CanopicJar>();
			jar.OnPositiveEffect.AddListener( () => good++ );
			jar.OnNegativeEffect.AddListener( () => bad++ );
			for( int i = 0; i < 20; i++ )
				jar.RandomEffect( p.Character );
			Assert.Equal( 300 * good - 100 * bad, PlayerProgress.Instance.Score );
			Assert.Equal( 20, good + bad );
			Assert.Equal( 1, p.Character.Health.CurrentHealth );
		}

		[Fact]
		public void GrabberActions_HoldAndReleaseCharacter()
		{
			Player p = Game();
			Floor( 0, 0, 0, 1 );
			GrabberActions g = Make<GrabberActions>();
			// While grabbed, QuickUp must not move the player off z = 0; after release, the same
			// input carries it one cell to z = 1.
			g.GrabCharacter( p.GetComponent<Collider>() );
			p.QuickUp();
			Host.Step( 0.25f );
			Assert.Equal( 0, p.transform.position.z );
			g.ReleaseCharacter();
			p.QuickUp();
			Host.Step( 0.25f );
			Assert.Equal( 1, p.transform.position.z, 3 );
		}

		[Fact]
		public void PlayerActions_HealsPlayer()
		{
			Player p = Game();
			HP( p.Character.Health, 3 ).SetHealth( 1 );
			// From 1 of 3, HealPlayer(1) gives 2.
			Make<PlayerActions>().HealPlayer( 1 );
			Assert.Equal( 2, p.Character.Health.CurrentHealth );
		}

		[Fact]
		public void ProgressActions_AddsScore()
		{
			Game();
			Make<ProgressActions>().Score( 50 );
			Assert.Equal( 50, PlayerProgress.Instance.Score );
		}

		[Fact]
		public void Puck_SlidesAndBouncesOffWalls()
		{
			Game();
			// Solid walls on layer 9 sit at x = -2 and x = 2. As unit boxes their inner faces are
			// at -1.5 and 1.5, so a unit puck between them turns at x = ±1, and the ranges allow
			// 0.1 either way.
			Make<BoxCollider>( -2, 3, 9 );
			Make<BoxCollider>( 2, 3, 9 );
			Puck puck = Make<BoxCollider>( 0, 3 ).gameObject.AddComponent<Puck>();
			puck.GravityRatio = 0;
			float min = 0, max = 0;
			for( int i = 0; i < 120; i++ )
			{
				Host.Step();
				min = Mathf.Min( min, puck.transform.position.x );
				max = Mathf.Max( max, puck.transform.position.x );
			}
			Assert.InRange( max, 0.9f, 1.1f );
			Assert.InRange( min, -1.1f, -0.9f );
		}

		[Fact]
		public void PhysicalPuck_SlidesAndTurnsOnSideHits()
		{
			BoxCollider c = Make<BoxCollider>();
			Rigidbody body = c.gameObject.AddComponent<PhysicalPuck>().GetComponent<Rigidbody>();
			body.velocity = Vector3.down;
			// Started moving straight down, the puck should gain a sideways speed of 3 while
			// keeping y at -1 after one step.
			Host.Step();
			float vx = body.velocity.x;
			Assert.Equal( 3, Mathf.Abs( vx ) );
			Assert.Equal( -1, body.velocity.y );
			// First comes a hit from a box below, then a hit from a box on the side the puck is
			// heading to; only the side hit should reverse x.
			Host.CollisionEnter( c, Make<BoxCollider>( 0, 0, 0, -1 ) );
			Host.CollisionEnter( c, Make<BoxCollider>( Math.Sign( vx ) ) );
			Host.Step();
			Assert.Equal( -vx, body.velocity.x );
		}

		[Fact]
		public void FlyingCharacter_MovesStoppedShortBySphereCast()
		{
			Game();
			// The obstacle at x = 1.5 on level layer 8 lies in the flyer's path at z = 3. The
			// rightward move stops at 0.45, short of the box's face at 1.0. The leftward move is
			// unobstructed: 0.45 - 2 = -1.55.
			Make<BoxCollider>( 1.5f, 3, 8 );
			FlyingCharacter f = Make<FlyingCharacter>( 0, 3 );
			f.MinDistance = f.MaxDistance = 2;
			f.Move( Vector3.right );
			Host.Step( 1.1f );
			Assert.Equal( 0.45f, f.transform.position.x, 3 );
			f.Move( Vector3.left );
			Host.Step( 1.1f );
			Assert.Equal( -1.55f, f.transform.position.x, 3 );
		}

		[Fact]
		public void Fairy_AvoidsCollidersAndWanders()
		{
			Game();
			Fairy f = Make<BoxCollider>( 0, 3 ).gameObject.AddComponent<Fairy>();
			// AvoidCollider is hooked through OnTriggerEnterEvent so the trigger message reaches
			// it. An obstacle at x = -1 should drive the fairy to x between 1 and 2, after which
			// it keeps moving.
			f.gameObject.AddComponent<OnTriggerEnterEvent>().onTriggerEnter.AddListener( f.AvoidCollider );
			Host.TriggerEnter( f.GetComponent<Collider>(), Make<BoxCollider>( -1, 3 ) );
			Host.Step( 1.1f );
			Vector3 at = f.transform.position;
			Assert.InRange( at.x, 1, 2 );
			Host.Step( 0.5f, 12 );
			Assert.NotEqual( at, f.transform.position );
		}

		[Fact]
		public void FacePlayerOnSpawn_TurnsToPlayer()
		{
			// The player at (3, 1, 0) is to the right of and above the spawn point. Expecting a
			// forward of exactly Vector3.right means the height difference is ignored.
			Game().transform.position = new Vector3( 3, 1, 0 );
			GameObject prefab = Host.NewPrefab( "bat" );
			prefab.AddComponent<FacePlayerOnSpawn>();
			Transform t = Spawn.InstantiatePrefab( prefab, null, Vector3.zero ).transform;
			Assert.True( ( Vector3.right - t.forward ).magnitude < 0.001f );
		}

		[Fact]
		public void SetSpawnedKilledEvent_FiresWhenSpawnedCharacterDies()
		{
			SetSpawnedKilledEvent k = Make<SetSpawnedKilledEvent>();
			int killed = 0;
			k.OnKilled.AddListener( () => killed++ );
			GameObject prefab = Host.NewPrefab( "mummy" );
			prefab.AddComponent<Character>();
			Spawned( prefab, k.SetupCharacter ).GetComponent<Health>().Kill();
			Assert.Equal( 1, killed );
		}

		[Fact]
		public void SetSpawnedRepeatingProperties_OverridesNonZeroValues()
		{
			SetSpawnedRepeatingProperties s = Make<SetSpawnedRepeatingProperties>();
			// Frequency and OffsetByPosition are set and Offset is left at zero. The spawned
			// RepeatingEvent should take 3 and Vector3.one but keep its own Offset of 0.5.
			s.Frequency = 3;
			s.OffsetByPosition = Vector3.one;
			GameObject prefab = Host.NewPrefab( "spikes" );
			Host.NewPrefab( "timer", prefab.transform ).AddComponent<RepeatingEvent>().Offset = 0.5f;
			RepeatingEvent r = Spawned( prefab, s.SetProperties ).GetComponentInChildren<RepeatingEvent>();
			Assert.Equal( new object[] { 3f, 0.5f, Vector3.one }, new object[] { r.Frequency, r.Offset, r.OffsetByPosition } );
		}

		[Fact]
		public void SetSpawnedShadows_SetsEveryRenderer()
		{
			SetSpawnedShadows s = Make<SetSpawnedShadows>();
			s.ShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			GameObject prefab = Host.NewPrefab( "torch" );
			// The renderer is on a child of the prefab, so SetProperties has to reach children.
			Host.NewPrefab( "flame", prefab.transform ).AddComponent<MeshRenderer>();
			Assert.Equal( s.ShadowCastingMode, Spawned( prefab, s.SetProperties ).GetComponentInChildren<Renderer>().shadowCastingMode );
		}

		[Fact]
		public void SetSpawnedVelocity_GivesSpawnedBodiesItsVelocity()
		{
			Health h = Make<Health>();
			SetSpawnedVelocity v = Child<SetSpawnedVelocity>( h );
			// The Health object moves 0.1 along x each step for 30 steps and is then killed with
			// Vector3.up. The spawned body is expected to get about 5 on x and 1 on y.
			for( int i = 0; i < 30; i++ )
			{
				h.transform.position += Vector3.right * 0.1f;
				Host.Step();
			}
			h.Kill( Vector3.up );
			GameObject prefab = Host.NewPrefab( "bones" );
			prefab.AddComponent<Rigidbody>();
			Vector3 got = Spawned( prefab, v.SetVelocity ).GetComponent<Rigidbody>().velocity;
			Assert.Equal( 5, got.x, 2 );
			Assert.Equal( 1, got.y, 2 );
		}

		[Fact]
		public void SwappableCharacter_SwapsModelAndDrivesLimbs()
		{
			Player p = Game();
			GameObject knight = Host.NewPrefab( "knight" ), frog = Host.NewPrefab( "frog" );
			// The knight has two limbs and the frog one leg with JumpAngles.x of 90. After
			// swapping to the frog, only one model child should remain and Limbs should hold just
			// that leg, at 45 degrees 0.1 s into the jump.
			Host.NewPrefab( "arm", knight.transform ).AddComponent<RestlessLimb>();
			Host.NewPrefab( "arm", knight.transform ).AddComponent<RestlessLimb>();
			Host.NewPrefab( "leg", frog.transform ).AddComponent<RestlessLimb>().JumpAngles = new Vector3( 90, 0, 0 );
			SwappableCharacter s = Swap( p, knight );
			Host.Step();
			s.SetCharacter( frog.AddComponent<Unlockable>() );
			Host.Step();
			p.QuickUp();
			Host.Step( 0.1f );
			Assert.Equal( 1, s.transform.childCount );
			Assert.Equal( 45, Assert.Single( s.Limbs ).transform.localEulerAngles.x, 1 );
		}

		[Fact]
		public void SwappableCharacterProperties_OverrideJumpHeight()
		{
			Player p = Game();
			GameObject model = Host.NewPrefab( "frog" );
			SwappableCharacterProperties props = model.AddComponent<SwappableCharacterProperties>();
			// With the override on, the player should be at y = 2, the JumpHeight, 0.1 s into
			// QuickUp.
			props.OverrideJumpHeight = true;
			props.JumpHeight = 2;
			Swap( p, model );
			p.QuickUp();
			Host.Step( 0.1f );
			Assert.Equal( 2, p.transform.position.y, 3 );
		}

		[Fact]
		public void Squish_SquishesWhileJumpingAndFlattens()
		{
			Player p = Game();
			Floor( 0, 0, 0, 1 );
			Squish s = Child<Squish>( p );
			p.QuickUp();
			// Three 0.05 s steps into the jump, scale y is below 0.95. Two more 0.25 s steps bring
			// it back to 1, and IsFlattening then takes it to 0.1.
			Host.Step( 0.05f, 3 );
			Assert.True( s.transform.localScale.y < 0.95f );
			Host.Step( 0.25f, 2 );
			Assert.Equal( 1, s.transform.localScale.y, 3 );
			s.IsFlattening = true;
			Host.Step( 0.25f );
			Assert.Equal( 0.1f, s.transform.localScale.y, 3 );
		}

		[Fact]
		public void CharacterCustomization_RecoloursSkinAndKeepsChoice()
		{
			CharacterCustomizationManager m = Make<CharacterCustomizationManager>();
			m.SkinColors = new[] { Color.white, Color.red };
			m.HairColors = m.EyeColors = new[] { Color.black };
			// In this two-pixel texture, green matches _SkinColor and blue does not. Picking skin
			// index 1 on one instance should turn the green pixel red on a second instance and
			// leave blue alone. The choice is saved as 1 under the Unlockable--skinColor key.
			Texture2D tex = new Texture2D( 2, 1 );
			tex.SetPixels( new[] { Color.green, Color.blue } );
			Material mat = new Material( (Shader)null ) { mainTexture = tex };
			mat.SetColor( "_SkinColor", Color.green );
			GameObject prefab = Host.NewPrefab( "hero" );
			prefab.AddComponent<MeshRenderer>().sharedMaterial = mat;
			prefab.AddComponent<CharacterCustomization>();
			Object.Instantiate( prefab ).GetComponent<CharacterCustomization>().IncrementSkin();
			GameObject hero = Object.Instantiate( prefab );
			Texture2D done = (Texture2D)hero.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
			Assert.Equal( new[] { Color.red, Color.blue }, done.GetPixels() );
			Assert.Equal( 1, SkelePrefs.GetInt( "Unlockable--skinColor" ) );
		}

		[Fact]
		public void CharacterCustomizationManager_ClampsAndWrapsPalettes()
		{
			CharacterCustomizationManager m = Make<CharacterCustomizationManager>();
			m.SkinColors = m.HairColors = m.EyeColors = new[] { Color.white, Color.red };
			// With two colours, 3 and 2 wrap to red and white (3 mod 2 = 1, 2 mod 2 = 0), and -3
			// is expected to give the first colour, white.
			Assert.Equal( new[] { Color.white, Color.red, Color.white }, new[] { m.GetSkinColor( -3 ), m.GetHairColor( 3 ), m.GetEyeColor( 2 ) } );
		}

		[Fact]
		public void GUIControls_MovePlayerOneCellPerButton()
		{
			Player p = Game();
			// The floor square is (0,0), (0,1), (1,1) and (1,0). Up, right, down and left in turn
			// walk the player around it and back to the origin, one cell per 0.25 s step.
			Floor( 0, 0, 0, 1, 1, 1, 1, 0 );
			GUIControls g = Make<GUIControls>();
			Action[] pads = { g.OnUp, g.OnRight, g.OnDown, g.OnLeft };
			Vector3[] cells = { Vector3.forward, new Vector3( 1, 0, 1 ), Vector3.right, Vector3.zero };
			for( int i = 0; i < 4; i++ )
			{
				pads[ i ]();
				Host.Step( 0.25f );
				Assert.True( ( cells[ i ] - p.transform.position ).magnitude < 0.001f );
			}
		}

		[Fact]
		public void PlayerInputActions_CreatesFourMoveActions()
		{
			PlayerInputActions a = new PlayerInputActions();
			// The four actions are expected in Forward, Back, Left, Right order, each named by its
			// direction.
			Assert.Equal( new[] { "Move Forward", "Move Back", "Move Left", "Move Right" }, new[] { a.Forward, a.Back, a.Left, a.Right }.Select( x => x.Name ) );
		}
	}
}
