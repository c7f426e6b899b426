/*
 * Bobs this object up and down around its starting local position, as part of a sine wave
 * travelling along WaveDirection.
 */
using System;
using UnityEngine;

namespace Skeletomb
{
	public class Wave : MonoBehaviour
	{
		[Range(0.0f, 1.0f)]
		public float Height = 0.5f;
		[Range(0.1f, 10.0f)]
		public float Duration = 3.0f;
		[Range(1.0f, 100.0f)]
		public float Wavelength = 5.0f;
		public Vector3 WaveDirection = Vector3.forward;

		private Vector3 startPosition;

		private void Start()
		{
			startPosition = transform.localPosition;
			WaveDirection = WaveDirection.normalized;
		}
		private void Update()
		{
			Vector3 newPosition = startPosition;
			float dot = Vector3.Dot(startPosition, WaveDirection);
			// Phase advances one cycle per Duration and shifts with the position's projection on
			// the direction; amplitude is Height*0.5, so Height 0.5 moves ±0.25.
			newPosition.y += Mathf.Sin((Time.timeSinceLevelLoad / Duration + dot / Wavelength) * Mathf.PI * 2.0f) * Height * 0.5f;
			transform.localPosition = newPosition;
		}
	}
}
