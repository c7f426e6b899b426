/*
 * Sends this object's shared mesh, shared material, world matrix and shadow casting mode to the
 * replay manager when recording, and turns Toggle on and off as the component is enabled and
 * disabled.
 */
using UnityEngine;

namespace Skeletomb
{
	public class MeshRendererReplayTracker : ReplayTrackerBase
	{
		private Transform attachedTransform;
		
		private MeshRenderer meshRenderer;
		
		private MeshFilter meshFilter;
		
		private void Awake()
		{
			attachedTransform = transform;
			meshRenderer = GetComponent<MeshRenderer>();
			meshFilter = GetComponent<MeshFilter>();
		}
		
		protected override void OnRecord()
		{
			// Hidden renderers and objects missing either component record nothing.
			if (meshRenderer != null && meshFilter != null && meshRenderer.enabled)
			{
				Matrix4x4 worldMatrix = attachedTransform.localToWorldMatrix;
				Singleton<ReplayManager>.Instance.RecordMesh(meshFilter.sharedMesh, meshRenderer.sharedMaterial, ref worldMatrix, meshRenderer.shadowCastingMode);
			}
		}
		
		void OnEnable()
		{
			Toggle = true;
		}
		
		void OnDisable()
		{
			Toggle = false;
		}
	}
}
