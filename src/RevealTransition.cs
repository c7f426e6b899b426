/*
 * Publishes real time to shaders every frame, and in edit mode drives the global reveal value from
 * TestProgress.
 */
using UnityEngine;

namespace Skeletomb
{
	[ExecuteInEditMode]
	public class RevealTransition : MonoBehaviour
	{
		[Range(0, 1)]
		public float TestProgress;
		
		public void AnimateTransition(float visibility)
		{
			Shader.SetGlobalFloat("_RevealProgress", visibility);
		}
		
		private void Update()
		{
			float time = Time.realtimeSinceStartup;
			Shader.SetGlobalVector("_RealTime", new Vector4(time / 20, time, time * 2, time * 3));

			// In play mode only AnimateTransition sets the reveal value.
			if (Application.isPlaying == true)
				return;
			
			Shader.SetGlobalFloat("_RevealProgress", TestProgress);
		}
	}
}
