/*
 * Lets a UnityEvent set a trigger on the Animator of this object or one of its children.
 */
using UnityEngine;

namespace SolvoRix
{
	public class AnimationActions : MonoBehaviour
	{
		public void SetTrigger( string trigger )
		{
			GetComponentInChildren<Animator>().SetTrigger( trigger );
		}
	}
}
