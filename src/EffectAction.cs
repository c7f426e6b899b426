/*
 * Spawns every prefab in Effects, unparented, at its own position, a character's or a given point,
 * through Spawn.InstantiatePrefab.
 */
using UnityEngine;

namespace Skeletomb
{
	public class EffectAction : MonoBehaviour
	{
		public GameObject[] Effects;

		public void InvokeEffects()
		{
			InvokeEffectsAtPosition( transform.position );
		}

		public void InvokeEffectsAtCharacter( Character character )
		{
			InvokeEffectsAtPosition( character.transform.position );
		}

		public void InvokeEffectsAtPosition( Vector3 position )
		{
			for( int i = 0; i < Effects.Length; i++ )
				Spawn.InstantiatePrefab( Effects[ i ], null, position );
		}
	}
}
