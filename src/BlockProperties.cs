/*
 * Holds per-block settings and lets other code subscribe to a character stepping on or off the
 * block. StepOn and StepOff raise those events and do nothing when no one listens.
 */
using System;
using UnityEngine;

namespace Skeletomb
{
	public class BlockProperties : MonoBehaviour
	{
		public bool IsDynamic;
		public CameraStyle CameraStyle;

		public event Action<Character> OnSteppedOn;
		public event Action<Character> OnSteppedOff;

		public void CopyFrom( BlockProperties other )
		{
			IsDynamic = other.IsDynamic;
			CameraStyle = other.CameraStyle;
		}

		public void StepOn( Character character )
		{
			if( OnSteppedOn != null )
				OnSteppedOn( character );
		}

		public void StepOff( Character character )
		{
			if( OnSteppedOff != null )
				OnSteppedOff( character );
		}
	}
}
