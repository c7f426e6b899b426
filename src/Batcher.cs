using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
	// Added to each built segment: hands the segment's static meshes to the engine's static batching, leaving out anything under an INotBatchable.
	public class Batcher : MonoBehaviour
	{
		private void Start()
		{
			List<GameObject> meshes = new List<GameObject>();
			// Only renderers with a MeshFilter are combined. GetComponentInParent also checks the
			// renderer's own object, and this object is the batching root.
			foreach( MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>() )
				if( meshRenderer.GetComponent<MeshFilter>() != null && meshRenderer.GetComponentInParent<INotBatchable>() == null )
					meshes.Add( meshRenderer.gameObject );
			StaticBatchingUtility.Combine( meshes.ToArray(), gameObject );
		}
	}
}
