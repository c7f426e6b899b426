/*
 * Helpers for Unity types: a layer-mask test, exact quaternion comparison, a component-wise vector
 * product, a destroyed-object check and coroutine-based scheduling. The scheduling helpers start
 * their coroutine on a behaviour, so the work stops if that behaviour's object is deactivated or
 * destroyed. RunAfterFrames also accepts components that are not behaviours by adding a
 * CoroutineRunner to their object.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Skeletomb
{
	public static class Extensions
	{
		// runs coroutines for components that are not MonoBehaviours
		public class CoroutineRunner : MonoBehaviour { }

		public static bool ContainsLayer( this LayerMask mask, int layer )
		{
			// The layer must be 0..31. For example, layer 3 is bit 8, so a mask of 12 (bits for
			// layers 2 and 3) contains it.
			return ( mask & ( 1 << layer ) ) != 0;
		}

		public static TransitionInstance BeginTransition( this MonoBehaviour behaviour, Action<TransitionInstance> action, float seconds, bool realtime = false )
		{
			TransitionInstance transition = new TransitionInstance( action, seconds, realtime );
			behaviour.StartCoroutine( transition.Run() );
			return transition;
		}

		public static void RunDelayed( this MonoBehaviour behaviour, Action action, float seconds, bool realtime = false )
		{
			behaviour.StartCoroutine( Delayed( action, seconds, realtime ) );
		}

		static IEnumerator Delayed( Action action, float seconds, bool realtime )
		{
			// Unscaled time keeps advancing while timeScale is 0 (ThisGame's pause), whereas
			// WaitForSeconds counts scaled time and would stall during a pause.
			if( realtime )
			{
				float end = Time.unscaledTime + seconds;
				while( Time.unscaledTime < end )
					yield return null;
			}
			else
				yield return new WaitForSeconds( seconds );
			action();
		}

		public static void RunNextFrame( this MonoBehaviour behaviour, Action action )
		{
			behaviour.StartCoroutine( AfterFrames( action, 1 ) );
		}

		public static void RunAfterFrames( this Component component, Action action, int frames )
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if( behaviour == null )
			{
				// A runner already on the object is reused, so repeated calls don't pile up
				// components.
				behaviour = component.GetComponent<CoroutineRunner>();
				if( behaviour == null )
					behaviour = component.gameObject.AddComponent<CoroutineRunner>();
			}
			behaviour.StartCoroutine( AfterFrames( action, frames ) );
		}

		static IEnumerator AfterFrames( Action action, int frames )
		{
			// With frames of 0 or less the loop never yields, so the action runs at once inside
			// StartCoroutine.
			for( int i = 0; i < frames; i++ )
				yield return null;
			action();
		}

		public static bool ActuallyEquals( this Quaternion a, Quaternion b )
		{
			// Compares every component exactly, unlike Unity's == operator for quaternions, which
			// allows a small tolerance.
			return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
		}

		public static bool WasDestroyed( this UnityEngine.Object obj )
		{
			// True only for a Unity object that was destroyed but is still referenced: Unity's
			// overloaded == reports it as null while the C# reference is not null.
			return obj == null && !ReferenceEquals( obj, null );
		}

		public static Vector3 Multiply( this Vector3 a, Vector3 b )
		{
			return new Vector3( a.x * b.x, a.y * b.y, a.z * b.z );
		}
	}
}
