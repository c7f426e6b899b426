// Stand-in for UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): written from how src/ calls them.
// Only runtime listeners: AddListener, RemoveListener, RemoveAllListeners, Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>( T0 arg0 );

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		internal List<Delegate> calls = new List<Delegate>();

		internal void Remove( Delegate call ) => calls.RemoveAll( c => c.Equals( call ) );

		public void RemoveAllListeners() => calls.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener( UnityAction call ) => calls.Add( call );

		public void RemoveListener( UnityAction call ) => Remove( call );

		/// <summary>
		/// Unity's Invoke also calls persistent listeners saved with the event; here only the
		/// AddListener list is called.
		/// </summary>
		public void Invoke()
		{
			foreach( UnityAction a in calls.ToArray() )
				a();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener( UnityAction<T0> call ) => calls.Add( call );

		public void RemoveListener( UnityAction<T0> call ) => Remove( call );

		public void Invoke( T0 arg0 )
		{
			foreach( UnityAction<T0> a in calls.ToArray() )
				a( arg0 );
		}
	}
}
