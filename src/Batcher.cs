using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
	// Added to each built segment: groups the segment's static meshes by material, leaving out anything under an INotBatchable.
	public class Batcher : MonoBehaviour
	{
		private readonly Dictionary<Material, List<MeshFilter>> batches = new Dictionary<Material, List<MeshFilter>>();

		private void Start()
		{
			batches.Clear();
			foreach( MeshFilter filter in GetComponentsInChildren<MeshFilter>() )
			{
				MeshRenderer meshRenderer = filter.GetComponent<MeshRenderer>();
				if( meshRenderer == null || filter.GetComponentInParent<INotBatchable>() != null )
					continue;
				List<MeshFilter> batch;
				if( !batches.TryGetValue( meshRenderer.sharedMaterial, out batch ) )
					batches[ meshRenderer.sharedMaterial ] = batch = new List<MeshFilter>();
				batch.Add( filter );
			}
		}
	}
}
