/*
 * When enabled, replaces the renderer's shared material and, if present, the mesh filter's shared
 * mesh with the versions WorldTheme.Current returns. It does nothing when no theme is current.
 */
using UnityEngine;

namespace Skeletomb
{
	[RequireComponent(typeof(Renderer))]
	public class ThemedRenderer: MonoBehaviour {

		void OnEnable()
		{
			
			if (WorldTheme.Current == null)
				return;
			
			Renderer renderer = GetComponent<Renderer>();
			if (renderer != null)
				renderer.sharedMaterial = WorldTheme.Current.ApplyTheme (renderer.sharedMaterial);

			MeshFilter mFilter = GetComponent<MeshFilter> ();
			if (mFilter != null)
				mFilter.sharedMesh = WorldTheme.Current.ApplyTheme (mFilter.sharedMesh);
		}

	}
}
