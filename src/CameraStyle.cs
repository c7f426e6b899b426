/*
 * Asset holding a camera's rotation, position, offset, zoom, shadow distance and transition time.
 */
using UnityEngine;

namespace Skeletomb
{
	public class CameraStyle : ScriptableObject
	{
		public Vector3 Rotation = new Vector3(31, 345, 0);

		public Vector3 LocalPosition = new Vector3(0, 0, 15);

		public Vector3 WorldOffset = new Vector3(0, 0, 1);

		public float Zoom = 3;

		/// <summary>
		/// Range limits only the inspector slider, not values set by code.
		/// </summary>
		[Range(10, 250)]
		public float ShadowDistance = 35;

		[Range(0, 5)]
		public float TransitionDuration = 1;
	}
}
