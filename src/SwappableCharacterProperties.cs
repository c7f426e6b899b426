/*
 * Holds inspector settings on a character prefab; SwappableCharacter reads this component from the
 * Unlockable it spawns.
 */
using UnityEngine;

namespace Skeletomb
{
	public class SwappableCharacterProperties: MonoBehaviour {
		public bool TwoHandedFighting;
		public bool ThrustFighting;
		public float ThrustDistance = 0.4f;
		public float JumpHeight = 1f;

		public bool OverrideJumpHeight;

		public bool OverrideMoveCurve;
		public AnimationCurve MoveCurve;

	}

}
