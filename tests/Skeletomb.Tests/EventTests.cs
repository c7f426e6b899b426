/*
 * Exercises the game's event-relay and action components against a simulated Unity host. Each test
 * builds objects in an empty scene and wires listeners that append to the shared log string or the
 * got list. It then drives physics callbacks or frames through Host and compares what was
 * recorded. Physics relays go through Touch, which runs the phases of Triggers or Collisions
 * against a layer-9 and a layer-8 collider. The log therefore shows both which phase fired and,
 * through collider names, which layers got past a mask. The later tests use the same build, step
 * and assert pattern for pooling, persistence, the ring buffer and platform filtering.
 */
using System;
using System.Collections.Generic;
using Skeletomb;
using SolvoRix;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Skeletomb.Tests
{
	public class EventTests : Scene
	{
		/// <summary>
		/// Phase invokers in enter, stay, exit order. Touch walks them in that order, so the first,
		/// second and third comma-separated slots of its result belong to enter, stay and exit.
		/// </summary>
		static readonly Action<Collider, Collider>[] Triggers = { Host.TriggerEnter, Host.TriggerStay, Host.TriggerExit };
		static readonly Action<Collider, Collider>[] Collisions = { Host.CollisionEnter, Host.CollisionStay, Host.CollisionExit };
		/// <summary>
		/// Per-test record of what listeners saw. xUnit builds a new class instance per test, so it
		/// starts empty each time. Touch returns it, so anything logged before Touch is part of the
		/// compared string.
		/// </summary>
		string log = "";
		/// <summary>
		/// Components handed to listeners, compared in order with the expected sequence.
		/// </summary>
		readonly List<Component> got = new List<Component>();

		/// <summary>
		/// Adds T to the given object, or to a fresh one named after the type when g is null.
		/// </summary>
		static T New<T>( GameObject g = null ) where T : Component => ( g ?? new GameObject( typeof( T ).Name ) ).AddComponent<T>();

		/// <summary>
		/// Names the object after its layer number, so Log writes "8" or "9" and shows which
		/// colliders got past a relay's Mask.
		/// </summary>
		static Collider Box( int layer ) => New<BoxCollider>( new GameObject( "" + layer ) { layer = layer } );

		void Log( Component c ) => log += c.name;

		// enter, stay, exit: a layer-9 then a layer-8 collider touch the relay's own; "," ends each phase in the log
		string Touch( Component relay, Action<Collider, Collider>[] phases )
		{
			// The relay's own collider is the first argument to every phase call; the other
			// collider is a new object on each call.
			Collider self = New<BoxCollider>( relay.gameObject );
			foreach( var phase in phases )
			{
				phase( self, Box( 9 ) );
				phase( self, Box( 8 ) );
				log += ",";
			}
			return log;
		}

		[Fact]
		public void OnCollisionEnterEvent_FiresOnEnter()
		{
			var r = New<OnCollisionEnterEvent>();
			r.onCollisionEnter.AddListener( () => log += "x" );
			// No mask is set, so both the layer-9 and the layer-8 contact fire on enter. That
			// gives two x in the first slot and none in the later ones.
			Assert.Equal( "xx,,,", Touch( r, Collisions ) );
		}

		[Fact]
		public void OnCollisionStayEvent_FiresOnStay()
		{
			var r = New<OnCollisionStayEvent>();
			r.onCollisionStay.AddListener( () => log += "x" );
			Assert.Equal( ",xx,,", Touch( r, Collisions ) );
		}

		[Fact]
		public void OnCollisionExitEvent_FiresOnExit()
		{
			var r = New<OnCollisionExitEvent>();
			r.onCollisionExit.AddListener( () => log += "x" );
			Assert.Equal( ",,xx,", Touch( r, Collisions ) );
		}

		[Fact]
		public void OnTriggerEnterEvent_PassesMaskedColliderOnEnter()
		{
			var r = New<OnTriggerEnterEvent>();
			// 1 << 8 = 256 selects only layer 8, so the layer-9 contact is dropped and Log writes
			// just "8".
			r.Mask = 1 << 8;
			r.onTriggerEnter.AddListener( Log );
			Assert.Equal( "8,,,", Touch( r, Triggers ) );
		}

		[Fact]
		public void OnTriggerStayEvent_PassesMaskedColliderOnStay()
		{
			var r = New<OnTriggerStayEvent>();
			r.Mask = 1 << 8;
			r.onTriggerStay.AddListener( Log );
			Assert.Equal( ",8,,", Touch( r, Triggers ) );
		}

		[Fact]
		public void OnTriggerExitEvent_PassesMaskedColliderOnExit()
		{
			var r = New<OnTriggerExitEvent>();
			r.Mask = 1 << 8;
			r.onTriggerExit.AddListener( Log );
			Assert.Equal( ",,8,", Touch( r, Triggers ) );
		}

		[Fact]
		public void TriggerEvents_PassMaskedColliders()
		{
			var r = New<TriggerEvents>();
			r.Mask = 1 << 8;
			foreach( var e in new[] { r.onTriggerEnter, r.onTriggerStay, r.onTriggerExit } )
				e.AddListener( Log );
			// One relay covering all three phases passes the layer-8 collider once per phase.
			Assert.Equal( "8,8,8,", Touch( r, Triggers ) );
		}

		[Fact]
		public void CollisionEventsDetailed_PassMaskedCollisions()
		{
			var r = New<CollisionEventsDetailed>();
			r.Mask = 1 << 8;
			foreach( var e in new[] { r.onCollisionEnter, r.onCollisionStay, r.onCollisionExit } )
				e.AddListener( c => Log( c.collider ) );
			Assert.Equal( "8,8,8,", Touch( r, Collisions ) );
		}

		[Fact]
		public void DelayedEvent_FiresAfterDelayInScaledAndRealTime()
		{
			var d = New<DelayedEvent>();
			d.OnComplete.AddListener( () => log += "x" );
			d.InvokeDelayed( 0.5f );
			// With a 0.5 s delay nothing has fired after 0.4 s. The next 0.2 s step takes scaled
			// time to 0.6 s, past the delay, which is why the later check expects exactly one x.
			Host.Step( 0.4f );
			Assert.Equal( "", log );
			Host.Step( 0.2f );
			d.Realtime = true;
			// timeScale 0 stops scaled time, so the second call can only complete because Realtime
			// counts unscaled time: 0.4 s is still short, and 0.6 s fires it.
			Time.timeScale = 0;
			d.InvokeDelayed( 0.5f );
			Host.Step( 0.4f );
			Assert.Equal( "x", log );
			Host.Step( 0.2f );
			Assert.Equal( "xx", log );
		}

		[Fact]
		public void DelayedEvent_DisablingCancelsPendingCall()
		{
			var d = New<DelayedEvent>();
			d.OnComplete.AddListener( () => log += "x" );
			d.InvokeDelayed( 0.1f );
			// Disabling before any frame passes drops the pending call, so a full second later
			// nothing has fired.
			d.enabled = false;
			Host.Step( 1 );
			Assert.Equal( "", log );
		}

		[Fact]
		public void RepeatingEvent_RepeatsAtFrequencyAndOffset()
		{
			var r = New<RepeatingEvent>();
			r.Frequency = 2;
			r.Offset = 0.5f;
			r.OffsetByPosition = Vector3.right;
			r.transform.position = new Vector3( 1, 0, 0 );
			r.OnRepeat.AddListener( () => log += Time.time + " " );
			r.WaitFirst = true;
			// Ten 0.25 s frames cover 2.5 s. The expected calls at 0.5 and 2.5 are two seconds
			// apart, with none before 0.5.
			Host.Step( 0.25f, 10 );
			Assert.Equal( "0.5 2.5 ", log );
		}

		[Fact]
		public void RepeatingEvent_OnlyWhileVisibleAndOnRealClock()
		{
			var r = New<RepeatingEvent>();
			New<MeshRenderer>( r.gameObject );
			r.OnlyWhenVisible = r.Realtime = true;
			r.OnRepeat.AddListener( () => log += Time.realtimeSinceStartup + " " );
			Time.timeScale = 0;
			// timeScale 0 freezes scaled time, so only Realtime lets the event repeat. Two 0.5 s
			// frames reach real time 1 and log "1 "; once Host.Visible is false, the next second
			// adds nothing.
			Host.Step( 0.5f, 2 );
			Host.Visible = false;
			Host.Step( 0.5f, 2 );
			Assert.Equal( "1 ", log );
		}

		[Fact]
		public void StartEvent_PassesTransformAtStart()
		{
			var s = New<StartEvent>();
			// The expectation stays empty until the first Step, so the event fires when the frame
			// starts, not when the component is added.
			s._Start.AddListener( got.Add );
			Assert.Empty( got );
			Host.Step();
			Assert.Equal( new Component[] { s.transform }, got );
		}

		[Fact]
		public void DestroyEvent_PassesTransformOnDestroy()
		{
			var d = New<DestroyEvent>();
			// Kept before destruction because the transform is what the event passes, and Destroy
			// only takes effect on the next Step.
			Transform t = d.transform;
			d._OnDestroy.AddListener( got.Add );
			Object.Destroy( d.gameObject );
			Host.Step();
			Assert.Equal( new Component[] { t }, got );
		}

		[Fact]
		public void EnableEvents_PassTransformOnEnableAndDisable()
		{
			var e = New<EnableEvents>();
			// Listeners attach after the component is already enabled, so that first enable is not
			// recorded; only the deactivate and reactivate calls are.
			e._OnEnable.AddListener( got.Add );
			e._OnDisable.AddListener( got.Add );
			e.gameObject.SetActive( false );
			Assert.Equal( new Component[] { e.transform }, got );
			e.gameObject.SetActive( true );
			Assert.Equal( new Component[] { e.transform, e.transform }, got );
		}

		[Fact]
		public void DisableWhileActive_HidesTargetWhileEnabled()
		{
			var target = new GameObject( "Sign" );
			var holder = new GameObject();
			// The holder is inactive while DisableByName is set, so the enable that hides the
			// target happens with the name already in place.
			holder.SetActive( false );
			var d = New<DisableWhileActive>( holder );
			d.DisableByName = "Sign";
			holder.SetActive( true );
			Assert.False( target.activeSelf );
			d.enabled = false;
			Assert.True( target.activeSelf );
		}

		[Fact]
		public void GameObjectActions_ScaleAndDestroy()
		{
			var a = New<GameObjectActions>();
			a.SetLocalScale( new Vector3( 2, 3, 4 ) );
			Assert.True( a.transform.localScale == new Vector3( 2, 3, 4 ) );
			GameObject g = a.gameObject;
			a.Destroy();
			// Destroy is deferred to the step. Afterwards the destroyed GameObject compares equal
			// to null under Unity's overloaded ==.
			Host.Step();
			Assert.True( g == null );
		}

		[Fact]
		public void RigidbodyActions_SetVelocities()
		{
			var a = New<RigidbodyActions>();
			// The Rigidbody is fetched, not added, so RigidbodyActions is expected to bring one
			// with it.
			var body = a.GetComponent<Rigidbody>();
			// A 90° yaw turns local forward into world right. That is why
			// SetLocalVelocity(forward) gives velocity right, while SetVelocity(forward) keeps it
			// forward.
			a.transform.rotation = Quaternion.Euler( 0, 90, 0 );
			a.SetAngularVelocity( Vector3.up );
			a.SetLocalVelocity( Vector3.forward );
			Assert.True( body.velocity == Vector3.right && body.angularVelocity == Vector3.up );
			a.SetVelocity( Vector3.forward );
			Assert.True( body.velocity == Vector3.forward );
		}

		[Fact]
		public void RigidbodyEvents_FireOnSleepWhenBodyComesToRest()
		{
			var e = New<RigidbodyEvents>();
			var body = e.GetComponent<Rigidbody>();
			e.OnSleep.AddListener( got.Add );
			body.velocity = Vector3.up;
			Host.Step();
			Assert.Empty( got );
			// While the body moves no sleep is reported; once velocity is zero, the next step
			// fires OnSleep with the body itself.
			body.velocity = Vector3.zero;
			Host.Step();
			Assert.Equal( new Component[] { body }, got );
		}

		[Fact]
		public void InitializePhysics_GivesStartingVelocity()
		{
			GameObject prefab = Host.NewPrefab( "Bone" );
			// The 90° yaw maps local forward to world right and local right to world -z. Velocity
			// forward becomes (1,0,0), AngularVelocity forward becomes right, and RandomVelocity
			// (2,0,0) becomes (0,0,-2) scaled by the random draw.
			prefab.transform.rotation = Quaternion.Euler( 0, 90, 0 );
			var p = New<InitializePhysics>( prefab );
			p.Velocity = Vector3.forward;
			p.RandomVelocity = new Vector3( 2, 0, 0 );
			p.AngularVelocity = Vector3.forward;
			// Seeding with 7 before reading r and again before Instantiate makes r the same value
			// the component draws, so the expected z is -2 * r.
			Random.seed = 7;
			float r = Random.value;
			Random.seed = 7;
			var body = Object.Instantiate( prefab ).GetComponent<Rigidbody>();
			Assert.True( body.velocity == new Vector3( 1, 0, -2 * r ) && body.angularVelocity == Vector3.right );
		}

		[Fact]
		public void ScaleObjectAction_ScalesGameObjectOrTransform()
		{
			var s = New<ScaleObjectAction>();
			s.Scale = new Vector3( 2, 2, 2 );
			var start = New<StartEvent>( s.gameObject );
			// The StartEvent passes the transform to ScaleObject on the first Step, while other
			// goes through the GameObject overload directly, so one frame checks both paths.
			start._Start.AddListener( s.ScaleObject );
			var other = new GameObject();
			s.ScaleObject( other );
			Host.Step();
			Assert.True( s.transform.localScale == s.Scale && other.transform.localScale == s.Scale );
		}

		[Fact]
		public void UrlActions_OpensUrl()
		{
			New<UrlActions>().OpenURL( "https://skeletomb.example" );
			Assert.Equal( new[] { "https://skeletomb.example" }, Host.OpenedUrls );
		}

		[Fact]
		public void AnimationEvents_RelayAToD()
		{
			var a = New<AnimationEvents>();
			a.OnEventA.AddListener( () => log += "A" );
			a.OnEventB.AddListener( () => log += "B" );
			a.OnEventC.AddListener( () => log += "C" );
			a.OnEventD.AddListener( () => log += "D" );
			// Firing in reverse order checks that each FireEvent message reaches its own event.
			foreach( char c in "DCBA" )
				a.SendMessage( "FireEvent" + c );
			Assert.Equal( "DCBA", log );
		}

		[Fact]
		public void PoolActions_ReturnsObjectToPool()
		{
			var pool = New<PoolManager>();
			GameObject prefab = Host.NewPrefab( "Bone" );
			New<PoolActions>( prefab );
			GameObject g = pool.Instantiate( prefab );
			// PoolNow takes effect by the next Step: the object survives, deactivated and
			// reparented under the pool.
			g.GetComponent<PoolActions>().PoolNow();
			Host.Step();
			Assert.True( g != null && !g.activeSelf && g.transform.parent == pool.transform );
		}

		[Fact]
		public void PoolManager_HandsBackPooledInstance()
		{
			var pool = New<PoolManager>();
			GameObject prefab = Host.NewPrefab( "Bone" );
			GameObject a = pool.Instantiate( prefab );
			// Returning a to the pool lets the next Instantiate of the same prefab reuse it,
			// reactivated at the new position.
			pool.Destroy( a );
			GameObject b = pool.Instantiate( prefab, Vector3.one, Quaternion.identity );
			Assert.Same( a, b );
			Assert.True( b.activeSelf && b.transform.position == Vector3.one );
		}

		[Fact]
		public void AlwaysPool_MakesSpawnPoolThePrefab()
		{
			New<PoolManager>();
			GameObject prefab = Host.NewPrefab( "Bone" );
			New<AlwaysPool>( prefab );
			// Spawn.InstantiatePrefab and Pool.Destroy are static entry points. AlwaysPool on the
			// prefab routes them through the PoolManager, so the destroyed instance comes back.
			GameObject a = Spawn.InstantiatePrefab( prefab );
			Pool.Destroy( a );
			Assert.Same( a, Spawn.InstantiatePrefab( prefab ) );
		}

		[Fact]
		public void PoolManager_DestroysUnpooledAndSkipsDestroyedInstances()
		{
			var pool = New<PoolManager>();
			GameObject prefab = Host.NewPrefab( "Bone" ), plain = new GameObject();
			GameObject a = pool.Instantiate( prefab );
			pool.Destroy( a );
			// plain never came from the pool, so Destroy removes it for real. a is pooled but then
			// destroyed outside the pool, so the next Instantiate must skip it and build a new
			// instance.
			pool.Destroy( plain );
			Object.Destroy( a );
			Host.Step();
			GameObject b = pool.Instantiate( prefab );
			Assert.True( plain == null && b != null && b != a );
		}

		[Fact]
		public void Persistence_KeepsBoolsByStringAndIntKeys()
		{
			Persistence.Clear();
			Persistence.SetBool( "door", true );
			Persistence.SetBool( 7, true );
			Persistence.SetBool( 7, false );
			Assert.True( Persistence.GetBool( "door" ) );
			// Int and string keys are kept apart. 7 was last set to false, so GetBool(7, true) is
			// false, while the string "7" was never set and returns its default of true.
			Assert.False( Persistence.GetBool( 7, true ) );
			Assert.True( Persistence.GetBool( "7", true ) );
		}

		[Fact]
		public void RingBuffer_WrapsAroundKeepingNewest()
		{
			var b = new RingBuffer<int>( 3 );
			for( int i = 1; i <= 5; i++ )
				b.Log( i );
			// Capacity 3 after logging 1..5 holds 3, 4, 5. Get(0) is the newest (5), Get(2) the
			// oldest (3), and Get(3) wraps back to 5.
			Assert.Equal( new[] { 5, 4, 3, 5 }, new[] { b.Get( 0 ), b.Get( 1 ), b.Get( 2 ), b.Get( 3 ) } );
		}

		[Fact]
		public void OnlyOnPlatform_KeepsObjectOnlyOnItsPlatform()
		{
			var here = New<OnlyOnPlatform>();
			var other = New<OnlyOnPlatform>();
			here.Platform = RuntimePlatform.Android;
			// With Host.Platform set to Android, only the object whose Platform matches stays
			// active after the first Step.
			Host.Platform = RuntimePlatform.Android;
			other.Platform = RuntimePlatform.IPhonePlayer;
			Host.Step();
			Assert.True( here.gameObject.activeSelf );
			Assert.False( other.gameObject.activeSelf );
		}
	}
}
