/*
 * Scales the object uniformly by the square of a 0–1 visibility value; outside play mode, Update
 * applies TestProgress so the effect can be previewed in the editor.
 */
using UnityEngine;

namespace Skeletomb
{
	[ExecuteInEditMode]
	public class ZoomTransition: MonoBehaviour {

		[Range(0, 1)]
		public float TestProgress;

		public void AnimateTransition(float visibility)
		{
			// Squaring eases the scale in, e.g. a visibility of 0.5 gives a scale of 0.25.
			transform.localScale = Vector3.one * visibility * visibility;
		}

		void Update()
		{
			if (Application.isPlaying)
				return;
			transform.localScale = Vector3.one * TestProgress * TestProgress;
		}
	}

}
