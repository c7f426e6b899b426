/*
 * Eases two amounts toward the IsSquishing and IsFlattening targets and blends the target
 * transform's local scale from one, through SquishScale, to FlattenScale.
 */
using UnityEngine;

namespace Skeletomb
{
	public class Squish : MonoBehaviour
	{
		public Transform SquishTransform;
		public Vector3 SquishScale = new Vector3(1.1f, 0.9f, 1.1f);
		public float Speed = 10.0f;
		[System.NonSerialized] public bool IsSquishing;
		public Vector3 FlattenScale = new Vector3(1.3f, 0.1f, 1.3f);
		public float FlattenSpeed = 10.0f;
		[System.NonSerialized] public bool IsFlattening;
		
		public float SquishAmount { get; private set; }
		public float FlattenAmount { get; private set; }
		
		void Update()
		{
			float squishTarget     = IsSquishing  ? 1.0f : 0.0f;
			float deltaSquishAmount = squishTarget - SquishAmount;
			// Each frame closes a deltaTime times Speed share of the gap: at Speed 10 and a
			// deltaTime of 0.016 that is 16%, and the clamp makes a long frame snap to the target
			// instead of overshooting.
			SquishAmount += deltaSquishAmount * Mathf.Clamp01(Time.deltaTime * Speed);

			float flattenTarget     = IsFlattening  ? 1.0f : 0.0f;
			float deltaFlattenAmount = flattenTarget - FlattenAmount;
			FlattenAmount += deltaFlattenAmount * Mathf.Clamp01(Time.deltaTime * FlattenSpeed);
			
			Vector3 changeableScale = Vector3.Lerp(Vector3.one, SquishScale, SquishAmount);
			// Flattening is blended on top of the squished scale, so at FlattenAmount 1 it
			// replaces the squish entirely.
			changeableScale = Vector3.Lerp(changeableScale, FlattenScale, FlattenAmount);
			
			(SquishTransform ? SquishTransform : transform).localScale = changeableScale;
		}
	}
}
