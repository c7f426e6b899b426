using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
	// a component that ReplayManager asks to record itself each recorded frame while Toggle is on
	public class ReplayTrackerBase : MonoBehaviour
	{
		static readonly List<ReplayTrackerBase> trackers = new List<ReplayTrackerBase>();

		bool toggle;

		public bool Toggle
		{
			get { return toggle; }
			set
			{
				if( value == toggle )
					return;
				toggle = value;
				if( value )
					trackers.Add( this );
				else
					trackers.Remove( this );
			}
		}

		protected virtual void OnRecord() { }

		internal static void RecordAll()
		{
			trackers.RemoveAll( t => t.WasDestroyed() );
			foreach( ReplayTrackerBase tracker in trackers.ToArray() )
				tracker.OnRecord();
		}
	}
}
