/*
 * Replaces this character's visuals with a fresh instance of an Unlockable's prefab and forwards
 * jump and attack progress to every RestlessLimb inside that instance. SetCharacter must run
 * before JumpProgress or AttackProgress is set, because their setters iterate Limbs, which stays
 * unassigned until then.
 */
using UnityEngine;

namespace Skeletomb
{
	public class SwappableCharacter: MonoBehaviour 
	{
		/// <summary>
		/// These fields are not saved by Unity serialization; they are assigned only by
		/// SetCharacter.
		/// </summary>
		[System.NonSerialized]
		public Transform Visuals;

		[System.NonSerialized]
		public RestlessLimb[] Limbs;

		[System.NonSerialized]
		public Unlockable CurrentCharacter;
		[System.NonSerialized]
		public SwappableCharacterProperties CurrentCharacterProperties;

		public void SetCharacter( Unlockable character )
		{
			// A null character leaves the current visuals untouched.
			if (character == null)
				return;
			
			foreach( Transform child in transform )
			{
				// Destroy is deferred until the end of the frame, so the old children still exist
				// for the rest of this frame.
				Destroy( child.gameObject );
			}
			CurrentCharacterProperties = character.GetComponent<SwappableCharacterProperties>();
			Visuals = Spawn.InstantiatePrefab ( character.gameObject ).transform;
			// The instance is parented without keeping its world pose, then reset so it sits
			// exactly on this transform.
			Visuals.SetParent ( transform, false );
			Visuals.localPosition = Vector3.zero;
			Visuals.localRotation = Quaternion.identity;
			Visuals.localScale = Vector3.one;
			Limbs = Visuals.GetComponentsInChildren<RestlessLimb> ();

			CurrentCharacter = character;
		}

		float jumpAmount;
		public float JumpProgress{
			get{ return this.jumpAmount; }
			set{
				this.jumpAmount = value;
				for (int i = Limbs.Length - 1; i >= 0; i--) {
					Limbs [i].JumpProgress = this.jumpAmount;
				}
			}
		}

		float attackAmount;
		public float AttackProgress{
			get{ return this.attackAmount; }
			set{
				this.attackAmount = value;
				for (int i = Limbs.Length - 1; i >= 0; i--) {
					Limbs [i].AttackProgress = this.attackAmount;
				}
			}
		}
	}

}
