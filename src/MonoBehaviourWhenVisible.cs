using UnityEngine;

namespace Skeletomb
{
	// the subclass runs (is enabled) only while its renderer is visible
	public class MonoBehaviourWhenVisible : MonoBehaviour
	{
		void Start()
		{
			Renderer attachedRenderer = GetComponent<Renderer>();
			if( attachedRenderer != null )
				enabled = attachedRenderer.isVisible;
		}

		void OnBecameVisible()
		{
			enabled = true;
		}

		void OnBecameInvisible()
		{
			enabled = false;
		}
	}
}
