/*
 * Each enabled point adds itself to one shared static list in OnEnable and removes itself in
 * OnDisable. GetLocalBounds turns that list into a single box in the camera's local space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
	// What the camera keeps in view: PlayerCamera frames the bounds of every enabled focus point.
	public class CameraFocusPoint : MonoBehaviour
	{
		private static readonly List<CameraFocusPoint> enabledPoints = new List<CameraFocusPoint>();

		private void OnEnable()
		{
			enabledPoints.Add( this );
		}

		private void OnDisable()
		{
			enabledPoints.Remove( this );
		}

		public static Bounds GetLocalBounds( Camera camera )
		{
			// Entries that compare equal to null (destroyed objects) are dropped before their
			// transforms are read.
			enabledPoints.RemoveAll( point => point == null );
			Bounds bounds = new Bounds();
			for( int i = 0; i < enabledPoints.Count; i++ )
			{
				Vector3 local = camera.transform.InverseTransformPoint( enabledPoints[ i ].transform.position );
				// The first point seeds a zero-size box so that a default Bounds at the origin is
				// not taken into the result. With no points, the default Bounds is returned.
				if( i == 0 )
					bounds = new Bounds( local, Vector3.zero );
				else
					bounds.Encapsulate( local );
			}
			return bounds;
		}
	}
}
