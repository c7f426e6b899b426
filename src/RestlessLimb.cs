/*
 * Turns a limb away from its rest pose by Euler angles scaled by jump and attack progress. Setting
 * either progress re-poses the limb at once.
 */
using UnityEngine;

namespace Skeletomb
{
	// A limb of a character model that swings with the jump and attack animations.
	public class RestlessLimb : MonoBehaviour
	{
		public Vector3 JumpAngles;
		public Vector3 AttackAngles;

		private Quaternion restRotation;
		private float jumpProgress;
		private float attackProgress;

		public float JumpProgress
		{
			get { return jumpProgress; }
			set { jumpProgress = value; Pose(); }
		}

		public float AttackProgress
		{
			get { return attackProgress; }
			set { attackProgress = value; Pose(); }
		}

		private void Awake()
		{
			// The starting local rotation is taken as the rest pose that both offsets are applied
			// to.
			restRotation = transform.localRotation;
		}

		private void Pose()
		{
			// Both offsets add up in Euler space. For example, JumpAngles (0,0,30) at 0.5 plus
			// AttackAngles (20,0,0) at 1 gives Euler (20,0,15), applied after the rest rotation.
			transform.localRotation = restRotation * Quaternion.Euler( JumpAngles * jumpProgress + AttackAngles * attackProgress );
		}
	}
}
