// Stand-in for UnityEngine's core (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform,
// ScriptableObject, Time, coroutines, LayerMask) and the host's frame step (Host): written from how src/ calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum Space { World, Self }

	[Flags]
	public enum HideFlags { None = 0, NotEditable = 8, DontSave = 52 }

	public partial class Object
	{
		internal bool dead;
		internal string objectName = "";

		public string name
		{
			get { return this is Component c ? c.go.objectName : objectName; }
			set { if( this is Component c ) c.go.objectName = value; else objectName = value; }
		}

		public HideFlags hideFlags { get; set; }

		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Alive( Object o ) => (object)o != null && !o.dead;

		public static implicit operator bool( Object o ) => Alive( o );

		public static bool operator ==( Object a, Object b )
		{
			bool la = Alive( a ), lb = Alive( b );
			if( !la && !lb )
				return (object)a == null || (object)b == null || (object)a == (object)b;
			return la && lb && (object)a == (object)b;
		}

		public static bool operator !=( Object a, Object b ) => !( a == b );

		/// <summary>
		/// Destroyed objects are queued and removed at the end of Host.Step, after LateUpdate, the
		/// camera render and OnGUI; Unity removes them after the current Update loop, before
		/// rendering.
		/// </summary>
		public static void Destroy( Object obj ) => Host.doomed.Add( obj );

		public static void DestroyImmediate( Object obj ) => Host.Kill( obj );

		public static Object Instantiate( Object original ) => Host.Clone( original, false, default( Vector3 ), default( Quaternion ) );

		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) => Host.Clone( original, true, position, rotation );

		public static T Instantiate<T>( T original ) where T : Object => (T)Instantiate( (Object)original );

		public static T FindObjectOfType<T>() where T : Object => (T)Host.Found( typeof( T ), true ).Find( o => true );

		public static T[] FindObjectsOfType<T>() where T : Object => Host.As<T>( Host.Found( typeof( T ), false ) );

		internal virtual Object CloneObject()
		{
			var o = (Object)Activator.CreateInstance( GetType(), true );
			Host.CopyFields( this, o, null, 0 );
			return o;
		}
	}

	public partial class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool asset, activeSelfField = true;

		public GameObject() : this( "New Game Object" ) { }

		public GameObject( string name, params Type[] components )
		{
			this.name = name;
			Attach( transform = new Transform() );
			Host.objects.Add( this );
			foreach( Type t in components )
				AddComponent( t );
		}

		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any number is stored as the layer here, while Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public Transform transform { get; private set; }
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => activeSelfField && ( transform.par == null || transform.par.gameObject.activeInHierarchy );

		internal bool IsAsset
		{
			get
			{
				Transform t = transform;
				while( t.par != null )
					t = t.par;
				return t.go.asset;
			}
		}

		// Seen by Find, FindObjectOfType and the visibility messages: alive, active and not part of a prefab.
		internal bool InScene => !dead && activeInHierarchy && !IsAsset;

		public void SetActive( bool value )
		{
			if( value == activeSelfField )
				return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			Host.Changed( this, was );
		}

		internal void Attach( Component c )
		{
			c.go = this;
			c.msgs = Host.Msgs( c.GetType() );
			comps.Add( c );
		}

		// A RectTransform takes the place of the plain Transform, keeping its pose and links.
		internal void MakeRect()
		{
			Transform o = transform, r = new RectTransform { lp = o.lp, lr = o.lr, ls = o.ls, par = o.par, kids = o.kids };
			if( o.par != null )
				o.par.kids[ o.par.kids.IndexOf( o ) ] = r;
			foreach( Transform k in r.kids )
				k.par = r;
			r.go = this;
			r.msgs = o.msgs;
			comps[ 0 ] = transform = r;
			o.dead = true;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent( typeof( T ) );

		public Component AddComponent( Type type )
		{
			foreach( RequireComponent r in type.GetCustomAttributes( typeof( RequireComponent ), true ) )
				foreach( Type q in r.types )
					if( !q.IsAbstract && GetComponent( q ) == null )
						AddComponent( q );
			if( typeof( Transform ).IsAssignableFrom( type ) )
			{
				if( type == typeof( RectTransform ) && !( transform is RectTransform ) )
					MakeRect();
				return transform;
			}
			var c = (Component)Activator.CreateInstance( type, true );
			Host.Init( c, 0 );
			Attach( c );
			if( activeInHierarchy && !IsAsset )
				Host.Wake( c );
			return c;
		}

		public Component GetComponent( Type type )
		{
			foreach( Component c in comps )
				if( !c.dead && type.IsInstanceOfType( c ) )
					return c;
			return null;
		}

		public T GetComponent<T>() => (T)(object)GetComponent( typeof( T ) );
		public T[] GetComponents<T>() => Host.As<T>( Host.Search( this, typeof( T ), 0, true, false ) );
		public T GetComponentInChildren<T>() => (T)(object)Host.Search( this, typeof( T ), 1, false, true ).Find( c => true );
		public T[] GetComponentsInChildren<T>( bool includeInactive = false ) => Host.As<T>( Host.Search( this, typeof( T ), 1, includeInactive, false ) );
		public T GetComponentInParent<T>() => (T)(object)Host.Search( this, typeof( T ), 2, false, true ).Find( c => true );

		public static GameObject Find( string name ) => Host.objects.Find( g => g.objectName == name && g.InScene );

		public static GameObject FindGameObjectWithTag( string tag ) => Host.objects.Find( g => g.tag == tag && g.InScene );

		/// <summary>
		/// A message that no method receives is ignored silently here, while Unity's default
		/// options log an error for it.
		/// </summary>
		public void SendMessage( string methodName, object value = null )
		{
			if( activeInHierarchy )
				foreach( Component c in comps.ToArray() )
					if( !c.dead )
						Host.Message( c, methodName, value );
		}

		public void BroadcastMessage( string methodName, object value = null )
		{
			SendMessage( methodName, value );
			foreach( Transform k in transform.kids.ToArray() )
				k.go.BroadcastMessage( methodName, value );
		}
	}

	public partial class Component : Object
	{
		internal GameObject go;
		internal MethodInfo[] msgs;
		internal bool awake, started, on;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }

		public bool CompareTag( string tag ) => go.tag == tag;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>( bool includeInactive = false ) => go.GetComponentsInChildren<T>( includeInactive );
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public void SendMessage( string methodName, object value = null ) => go.SendMessage( methodName, value );
	}

	public partial class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				if( value == isEnabled )
					return;
				isEnabled = value;
				Host.Refresh( this );
			}
		}

		public bool isActiveAndEnabled => on;
	}

	public partial class MonoBehaviour : Behaviour
	{
		public void Invoke( string methodName, float time ) => InvokeRepeating( methodName, time, 0 );

		public void InvokeRepeating( string methodName, float time, float repeatRate ) => Host.invokes.Add( new Host.Pending { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate } );

		public void CancelInvoke( string methodName = null )
		{
			foreach( Host.Pending p in Host.invokes )
				if( p.owner == this && ( methodName == null || p.method == methodName ) )
					p.off = true;
		}

		public Coroutine StartCoroutine( IEnumerator routine )
		{
			// On an inactive object this returns null without a message, while Unity logs an
			// error.
			if( !go.activeInHierarchy )
				return null;
			var co = new Coroutine { owner = this, routine = routine };
			Host.routines.Add( co );
			Host.Resume( co );
			return co;
		}

		public void StopAllCoroutines() => Host.routines.ForEach( r => r.done |= r.owner == this );
	}

	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance( typeof( T ) );

		public static ScriptableObject CreateInstance( Type type )
		{
			var o = (ScriptableObject)Activator.CreateInstance( type, true );
			Host.Init( o, 0 );
			Host.Message( o, "Awake", null );
			Host.Message( o, "OnEnable", null );
			return o;
		}
	}

	public partial class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		[NonSerialized]
		internal Transform par;
		[NonSerialized]
		internal List<Transform> kids = new List<Transform>();

		static Vector3 Div( Vector3 a, Vector3 b ) => new Vector3( a.x / b.x, a.y / b.y, a.z / b.z );

		public Transform parent { get => par; set => SetParent( value ); }
		public int childCount => kids.Count;
		public Transform GetChild( int index ) => kids[ index ];
		public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

		public Transform Find( string name )
		{
			Transform t = this;
			foreach( string part in name.Split( '/' ) )
				if( ( t = t.kids.Find( k => k.go.objectName == part ) ) == null )
					return null;
			return t;
		}

		public Transform FindChild( string name ) => Find( name );

		public void SetParent( Transform parent ) => SetParent( parent, true );

		public void SetParent( Transform parent, bool worldPositionStays )
		{
			bool was = go.activeInHierarchy;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			par?.kids.Remove( this );
			if( ( par = parent ) != null )
				parent.kids.Add( this );
			if( worldPositionStays )
			{
				position = p;
				rotation = r;
				ls = parent == null ? s : Div( s, parent.lossyScale );
			}
			Host.Changed( go, was );
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler( value ); }
		public Vector3 position { get => par == null ? lp : par.TransformPoint( lp ); set => lp = par == null ? value : par.InverseTransformPoint( value ); }
		public Quaternion rotation { get => par == null ? lr : par.rotation * lr; set => lr = par == null ? value : Quaternion.Inverse( par.rotation ) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler( value ); }
		public Vector3 lossyScale => par == null ? ls : Vector3.Scale( par.lossyScale, ls );
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;
		public Matrix4x4 localToWorldMatrix => par == null ? Matrix4x4.TRS( lp, lr, ls ) : par.localToWorldMatrix * Matrix4x4.TRS( lp, lr, ls );
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint( Vector3 position )
		{
			position = lp + lr * Vector3.Scale( ls, position );
			return par == null ? position : par.TransformPoint( position );
		}

		public Vector3 InverseTransformPoint( Vector3 position ) => Div( Quaternion.Inverse( lr ) * ( ( par == null ? position : par.InverseTransformPoint( position ) ) - lp ), ls );

		public Vector3 TransformVector( Vector3 vector )
		{
			vector = lr * Vector3.Scale( ls, vector );
			return par == null ? vector : par.TransformVector( vector );
		}

		public Vector3 TransformDirection( Vector3 direction ) => rotation * direction;

		public Vector3 InverseTransformDirection( Vector3 direction ) => Quaternion.Inverse( rotation ) * direction;

		public void Rotate( float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self )
		{
			Quaternion q = Quaternion.Euler( xAngle, yAngle, zAngle );
			if( relativeTo == Space.Self )
				lr = lr * q;
			else
				rotation = q * rotation;
		}
	}

	public partial class RectTransform : Transform
	{
		/// <summary>
		/// Here anchoredPosition is just the local position's x and y, while Unity measures it from
		/// the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get => new Vector2( lp.x, lp.y ); set => lp = new Vector3( value.x, value.y, lp.z ); }
	}

	public struct LayerMask
	{
		int mask;

		public int value { get => mask; set => mask = value; }

		public static implicit operator int( LayerMask mask ) => mask.mask;

		public static implicit operator LayerMask( int intVal ) => new LayerMask { mask = intVal };

		public static int NameToLayer( string layerName ) => Array.IndexOf( Host.LayerNames, layerName );
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal Coroutine waiter;
		internal int frame;
		internal float until;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds( float seconds ) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static float unscaledDeltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	// Host side (not Unity API): the scene registry, the frame step and the settings the stand-ins read.
	public static partial class Host
	{
		internal class Pending
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float at, repeat;
			internal bool off;
		}

		const float Eps = 1e-5f;
		const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnGUI = 6, OnDisable = 7, OnDestroy = 8;
		static readonly string[] names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI", "OnDisable", "OnDestroy" };
		static readonly string[] builtinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		static readonly Assembly core = typeof( Object ).Assembly;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, bool), FieldInfo[]> fields = new Dictionary<(Type, bool), FieldInfo[]>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> live = new List<Component>(), starting = new List<Component>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<Object> doomed = new List<Object>();
		static readonly List<GameObject> unseen = new List<GameObject>();
		static bool visible = true;

		public static event Action OnReset;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxEditor;
		public static int ScreenWidth = 1080, ScreenHeight = 1920;
		public static string Version = "1.0";
		public static bool SupportsImageEffects = true;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<GameObject> StaticBatched = new List<GameObject>();
		public static readonly List<string> LoadedLevels = new List<string>();
		public static readonly string[] LayerNames = new string[ 32 ];

		static Host()
		{
			builtinLayers.CopyTo( LayerNames, 0 );
		}

		/// <summary>
		/// Every scene object with a Renderer is switched between seen and unseen together here,
		/// while Unity decides visibility per renderer from what each camera takes in.
		/// </summary>
		public static bool Visible
		{
			get => visible;
			set
			{
				if( visible == value )
					return;
				visible = value;
				unseen.Clear();
				foreach( GameObject g in objects.ToArray() )
					if( g.InScene && g.GetComponent( typeof( Renderer ) ) != null )
						g.SendMessage( value ? "OnBecameVisible" : "OnBecameInvisible" );
			}
		}

		public static GameObject NewPrefab( string name, Transform parent = null )
		{
			var g = new GameObject( name ) { asset = true };
			if( parent != null )
				g.transform.SetParent( parent, false );
			return g;
		}

		public static void Step( float seconds, int frames )
		{
			for( int i = 0; i < frames; i++ )
				Step( seconds );
		}

		public static void Step( float seconds = 1 / 60f )
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			Time.unscaledTime += seconds;
			Time.realtimeSinceStartup += seconds;
			AudioSource.Advance( seconds );
			for( int i = 0; i < starting.Count; i++ )
			{
				Component c = starting[ i ];
				if( c.on && !c.started )
				{
					c.started = true;
					Send( c, Start );
				}
			}
			starting.RemoveAll( c => c.dead || c.started );
			// FixedUpdate runs exactly once per Step, with Time.deltaTime set to the step's time;
			// Unity runs it as many times as fixedDeltaTime fits into the elapsed time, which can
			// be zero or several times per frame, and reports fixedDeltaTime inside it.
			Run( FixedUpdate );
			Routines( 1 );
			Run( Update );
			int n = invokes.Count;
			for( int i = 0; i < n; i++ )
			{
				Pending p = invokes[ i ];
				if( p.off || p.owner.dead || Time.time + Eps < p.at )
					continue;
				p.at += p.repeat;
				p.off = p.repeat <= 0;
				// A name with no parameterless method is skipped silently, while Unity logs an
				// error when asked to invoke a method it cannot find.
				MethodInfo m = Find( p.owner.GetType(), p.method, 0 );
				if( m != null )
					Call( p.owner, m, null );
			}
			invokes.RemoveAll( p => p.off || p.owner.dead );
			Routines( 0 );
			Run( LateUpdate );
			Camera.RenderAll();
			// as Unity's render: renderers not drawn before become visible
			if( visible && unseen.Count > 0 )
			{
				GameObject[] shown = unseen.ToArray();
				unseen.Clear();
				foreach( GameObject g in shown )
					if( !g.dead && g.activeInHierarchy )
						g.SendMessage( "OnBecameVisible" );
			}
			Run( OnGUI );
			Routines( 2 );
			while( doomed.Count > 0 )
			{
				Object[] due = doomed.ToArray();
				doomed.Clear();
				Array.ForEach( due, Kill );
			}
			routines.RemoveAll( r => r.done );
			live.RemoveAll( c => c.dead );
			objects.RemoveAll( g => g.dead );
		}

		public static void Reset()
		{
			foreach( GameObject g in objects )
			{
				g.dead = true;
				foreach( Component c in g.comps )
				{
					c.dead = true;
					c.on = false;
				}
			}
			routines.ForEach( r => r.done = true );
			objects.Clear();
			live.Clear();
			starting.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			unseen.Clear();
			Time.frameCount = 0;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.unscaledTime = Time.realtimeSinceStartup = Time.timeSinceLevelLoad = 0;
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			visible = true;
			Platform = RuntimePlatform.LinuxEditor;
			ScreenWidth = 1080;
			ScreenHeight = 1920;
			Version = "1.0";
			SupportsImageEffects = true;
			OpenedUrls.Clear();
			StaticBatched.Clear();
			LoadedLevels.Clear();
			Array.Clear( LayerNames );
			builtinLayers.CopyTo( LayerNames, 0 );
			Random.seed = 0;
			OnReset?.Invoke();
		}

		static void Run( int message )
		{
			int n = live.Count;
			for( int i = 0; i < n; i++ )
			{
				Component c = live[ i ];
				if( c.on && c.started && c.msgs[ message ] != null )
					Call( c, c.msgs[ message ], null );
			}
		}

		// kind 0: null, WaitForSeconds and the rest; 1: WaitForFixedUpdate; 2: WaitForEndOfFrame.
		static void Routines( int kind )
		{
			int n = routines.Count;
			for( int i = 0; i < n; i++ )
			{
				Coroutine co = routines[ i ];
				object w = co.wait;
				if( co.done || w is Coroutine )
					continue;
				if( kind == 1 ? w is WaitForFixedUpdate : kind == 2 ? w is WaitForEndOfFrame
					: !( w is WaitForFixedUpdate || w is WaitForEndOfFrame ) && co.frame != Time.frameCount
						&& ( !( w is WaitForSeconds ) || Time.time + Eps >= co.until ) )
					Resume( co );
			}
		}

		internal static void Resume( Coroutine co )
		{
			while( true )
			{
				co.frame = Time.frameCount;
				co.wait = null;
				bool more;
				try
				{
					more = co.routine.MoveNext();
				}
				catch
				{
					// An exception in a coroutine ends it and is thrown on out of Host.Step, while
					// Unity logs it and stops only that coroutine.
					co.done = true;
					throw;
				}
				if( !more )
				{
					co.done = true;
					if( co.waiter != null && !co.waiter.done )
						Resume( co.waiter );
					return;
				}
				object y = co.routine.Current;
				if( y is IEnumerator e )
					y = co.owner.StartCoroutine( e );
				if( y is Coroutine c )
				{
					if( c.done )
						continue;
					c.waiter = co;
				}
				else if( y is WaitForSeconds s )
					co.until = Time.time + s.seconds;
				co.wait = y;
				return;
			}
		}

		internal static MethodInfo Find( Type type, string name, int argc )
		{
			if( methods.TryGetValue( ( type, name, argc ), out MethodInfo m ) )
				return m;
			for( Type t = type; t != null && m == null; t = t.BaseType )
				foreach( MethodInfo x in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					if( x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc )
					{
						m = x;
						break;
					}
			return methods[ ( type, name, argc ) ] = m;
		}

		internal static MethodInfo[] Msgs( Type type )
		{
			if( !messages.TryGetValue( type, out MethodInfo[] m ) )
			{
				m = Array.ConvertAll( names, n => Find( type, n, 0 ) );
				messages[ type ] = m = Array.Exists( m, x => x != null ) ? m : null;
			}
			return m;
		}

		internal static void Call( object target, MethodInfo method, object[] args )
		{
			object r = null;
			try
			{
				r = method.Invoke( target, args );
			}
			catch( TargetInvocationException e )
			{
				// A script's exception is rethrown with its own stack, so it leaves Host.Step and
				// ends the frame there; Unity logs such exceptions and goes on with the other
				// scripts.
				ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
			}
			if( r is IEnumerator routine && target is MonoBehaviour mb )
				mb.StartCoroutine( routine );
		}

		static void Send( Component c, int message )
		{
			MethodInfo m = c.msgs?[ message ];
			if( m != null )
				Call( c, m, null );
		}

		// By name, as SendMessage: a one-parameter method gets the value, else a parameterless one is called.
		internal static void Message( Object target, string name, object value )
		{
			MethodInfo m = Find( target.GetType(), name, 1 );
			Type p = m?.GetParameters()[ 0 ].ParameterType;
			if( m != null && ( value == null ? !p.IsValueType : p.IsInstanceOfType( value ) ) )
				Call( target, m, new[] { value } );
			else if( ( m = Find( target.GetType(), name, 0 ) ) != null )
				Call( target, m, null );
		}

		static bool ShouldBeOn( Component c ) => !c.dead && c.go.activeInHierarchy && ( !( c is Behaviour b ) || b.isEnabled );

		internal static void Refresh( Component c )
		{
			if( !c.awake || c.on == ShouldBeOn( c ) )
				return;
			c.on = !c.on;
			Send( c, c.on ? OnEnable : OnDisable );
		}

		internal static void Wake( Component c )
		{
			c.awake = true;
			if( c is Renderer && !unseen.Contains( c.go ) )
				unseen.Add( c.go );
			if( c.msgs != null )
			{
				live.Add( c );
				starting.Add( c );
			}
			Send( c, Awake );
			Refresh( c );
		}

		internal static void Changed( GameObject g, bool wasActive )
		{
			if( g.activeInHierarchy != wasActive && !g.IsAsset )
				Sync( g );
		}

		static void Sync( GameObject g )
		{
			foreach( Component c in g.comps.ToArray() )
			{
				bool act = g.activeInHierarchy;
				if( c.dead )
					continue;
				if( act && !c.awake )
					Wake( c );
				else
					Refresh( c );
				if( !act && c is MonoBehaviour mb )
					mb.StopAllCoroutines();
			}
			foreach( Transform k in g.transform.kids.ToArray() )
				Sync( k.go );
		}

		static void Off( Component c )
		{
			if( c.on )
			{
				c.on = false;
				Send( c, OnDisable );
			}
			( c as MonoBehaviour )?.StopAllCoroutines();
		}

		static void Off( GameObject g )
		{
			Array.ForEach( g.comps.ToArray(), Off );
			foreach( Transform k in g.transform.kids.ToArray() )
				Off( k.go );
		}

		static void Bury( GameObject g )
		{
			foreach( Component c in g.comps.ToArray() )
				if( !c.dead )
				{
					if( c.awake )
						Send( c, OnDestroy );
					c.dead = true;
				}
			foreach( Transform k in g.transform.kids.ToArray() )
				Bury( k.go );
			g.dead = true;
		}

		internal static void Kill( Object o )
		{
			// Destroying a Transform does nothing here, while Unity refuses it with an error.
			if( !o || o is Transform )
				return;
			if( o is GameObject g )
			{
				Off( g );
				Bury( g );
				g.transform.par?.kids.Remove( g.transform );
			}
			else if( o is Component c )
			{
				Off( c );
				if( c.awake )
					Send( c, OnDestroy );
				c.go.comps.Remove( c );
			}
			o.dead = true;
		}

		internal static List<Object> Found( Type type, bool one )
		{
			var r = new List<Object>();
			foreach( GameObject g in objects )
			{
				if( !g.InScene )
					continue;
				if( type.IsInstanceOfType( g ) )
					r.Add( g );
				foreach( Component c in g.comps )
					if( !c.dead && type.IsInstanceOfType( c ) )
						r.Add( c );
				if( one && r.Count > 0 )
					break;
			}
			return r;
		}

		// Components of g (dir 0), of g and its children depth first (1), or of g and its parents (2).
		internal static List<Component> Search( GameObject g, Type type, int dir, bool inactive, bool one )
		{
			var r = new List<Component>();
			Walk( g, type, dir, inactive, one, r );
			return r;
		}

		static bool Walk( GameObject g, Type type, int dir, bool inactive, bool one, List<Component> r )
		{
			if( inactive || g.activeInHierarchy )
				foreach( Component c in g.comps )
					if( !c.dead && type.IsInstanceOfType( c ) )
					{
						r.Add( c );
						if( one )
							return true;
					}
			if( dir == 1 )
				foreach( Transform k in g.transform.kids )
					if( Walk( k.go, type, dir, inactive, one, r ) )
						return true;
			return dir == 2 && g.transform.par != null && Walk( g.transform.par.go, type, dir, inactive, one, r );
		}

		internal static T[] As<T>( IList list )
		{
			var a = new T[ list.Count ];
			for( int i = 0; i < a.Length; i++ )
				a[ i ] = (T)list[ i ];
			return a;
		}

		internal static Object Clone( Object original, bool place, Vector3 position, Quaternion rotation )
		{
			GameObject src = original as GameObject ?? ( original as Component )?.go;
			if( src == null )
			{
				Object o = original.CloneObject();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree( src, map );
			foreach( var kv in map )
				if( kv.Key is Component c )
				{
					if( c is Behaviour b )
						( (Behaviour)kv.Value ).isEnabled = b.isEnabled;
					CopyFields( c, kv.Value, map, 0 );
				}
			Transform t = copy.transform;
			copy.name = src.name + "(Clone)";
			if( place )
			{
				t.position = position;
				t.rotation = rotation;
			}
			else if( src.transform.par != null )
			{
				t.position = src.transform.position;
				t.rotation = src.transform.rotation;
			}
			if( copy.activeInHierarchy && !copy.IsAsset )
				Sync( copy );
			return original is Component oc ? map[ oc ] : copy;
		}

		static GameObject CopyTree( GameObject s, Dictionary<Object, Object> map )
		{
			var g = new GameObject( s.objectName ) { tag = s.tag, layer = s.layer, activeSelfField = s.activeSelfField };
			map[ s ] = g;
			foreach( Component c in s.comps )
			{
				if( c is RectTransform )
					g.MakeRect();
				if( c is Transform )
					map[ c ] = g.transform;
				else if( !c.dead )
				{
					var n = (Component)Activator.CreateInstance( c.GetType(), true );
					g.Attach( n );
					map[ c ] = n;
				}
			}
			foreach( Transform k in s.transform.kids )
			{
				Transform d = CopyTree( k.go, map ).transform;
				( d.par = g.transform ).kids.Add( d );
			}
			return g;
		}

		static object New( Type t ) => t.GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null ) == null ? null : Activator.CreateInstance( t, true );

		static bool Plain( Type t ) => t.IsDefined( typeof( SerializableAttribute ), false ) && !t.IsAbstract && !t.IsGenericType && !typeof( Delegate ).IsAssignableFrom( t ) && t.Assembly != typeof( object ).Assembly;

		static bool Serializable( Type t )
		{
			if( t.IsArray )
				return t.GetArrayRank() == 1 && Serializable( t.GetElementType() );
			if( t.IsGenericType && t.GetGenericTypeDefinition() == typeof( List<> ) )
				return Serializable( t.GetGenericArguments()[ 0 ] );
			return t.IsPrimitive || t.IsEnum || t == typeof( string ) || t.Assembly == core || typeof( Object ).IsAssignableFrom( t ) || typeof( UnityEventBase ).IsAssignableFrom( t ) || Plain( t );
		}

		// The fields Unity's serializer keeps: public or [SerializeField], of a serializable type. For Instantiate (copy),
		// the stand-ins' own types keep all their fields but [NonSerialized] ones.
		static FieldInfo[] Fields( Type type, bool copy )
		{
			if( fields.TryGetValue( ( type, copy ), out FieldInfo[] r ) )
				return r;
			var l = new List<FieldInfo>();
			for( Type t = type; t != null && t != typeof( object ) && t != typeof( Object ) && t != typeof( Component ) && t != typeof( Behaviour ) && t != typeof( MonoBehaviour ) && t != typeof( ScriptableObject ); t = t.BaseType )
				foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					if( !f.IsInitOnly && !f.IsDefined( typeof( NonSerializedAttribute ) ) && ( ( copy && t.Assembly == core ) || ( ( f.IsPublic || f.IsDefined( typeof( SerializeField ) ) ) && Serializable( f.FieldType ) ) ) )
						l.Add( f );
			return fields[ ( type, copy ) ] = l.ToArray();
		}

		// What the serializer does to a new component or asset: null strings, arrays, lists, events and [Serializable] classes get values.
		internal static void Init( object o, int depth )
		{
			foreach( FieldInfo f in Fields( o.GetType(), false ) )
			{
				Type t = f.FieldType;
				if( f.GetValue( o ) != null || typeof( Object ).IsAssignableFrom( t ) || t.IsAbstract || t.IsInterface )
					continue;
				object v = t == typeof( string ) ? "" : t.IsArray ? Array.CreateInstance( t.GetElementType(), 0 )
					: depth < 7 && ( Plain( t ) || t.IsGenericType || typeof( UnityEventBase ).IsAssignableFrom( t ) ) ? New( t ) : null;
				if( v != null && Plain( t ) )
					Init( v, depth + 1 );
				f.SetValue( o, v );
			}
		}

		internal static void CopyFields( object from, object to, Dictionary<Object, Object> map, int depth )
		{
			foreach( FieldInfo f in Fields( to.GetType(), true ) )
				f.SetValue( to, CopyValue( f.GetValue( from ), map, depth ) );
		}

		static object CopyValue( object v, Dictionary<Object, Object> map, int depth )
		{
			if( v == null )
				return null;
			if( v is Object o )
				return map != null && map.TryGetValue( o, out Object m ) ? m : o;
			// Instantiate gives each copied UnityEvent a new empty event here, while Unity's copy
			// keeps the listeners saved with the event and drops only those added at runtime.
			if( v is UnityEventBase )
				return Activator.CreateInstance( v.GetType() );
			Type t = v.GetType();
			if( v is Array a )
			{
				a = (Array)a.Clone();
				if( !t.GetElementType().IsValueType && a.Rank == 1 )
					for( int i = 0; i < a.Length; i++ )
						a.SetValue( CopyValue( a.GetValue( i ), map, depth ), i );
				return a;
			}
			if( t.IsGenericType && t.GetGenericTypeDefinition() == typeof( List<> ) )
			{
				var l = (IList)Activator.CreateInstance( t );
				foreach( object e in (IList)v )
					l.Add( CopyValue( e, map, depth ) );
				return l;
			}
			if( !t.IsClass || !Plain( t ) || depth >= 7 )
				return v;
			object r = New( t );
			if( r == null )
				return v;
			CopyFields( v, r, map, depth + 1 );
			return r;
		}
	}
}
