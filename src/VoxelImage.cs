/*
 * Copies submesh 0 of Mesh into this object's CanvasRenderer as UI quads, reading each pair of
 * triangles as one quad. The geometry is built only in OnEnable, also in edit mode, so changes to
 * Mesh or Material take effect after re-enabling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Skeletomb {
	[RequireComponent(typeof(CanvasRenderer))]
	[ExecuteInEditMode()]
	public class VoxelImage : MonoBehaviour {
		public Mesh Mesh;
		public Material Material;
		public float Scale = 1;

		private List<UIVertex> uiVertices = new List<UIVertex>();

		void OnEnable() {
			if (Mesh == null || Material == null)
				return;
			
			CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();

			canvasRenderer.Clear();
			canvasRenderer.SetMaterial(Material, Material.mainTexture);

			int[] indices = Mesh.GetIndices(0);
			int numIndices = indices.Length;

			Vector3[] vertices = Mesh.vertices;
			Vector3[] normals = Mesh.normals;
			Vector4[] tangents = Mesh.tangents;
			Vector2[] uv1 = Mesh.uv;

			int numTriangles = numIndices / 3;
			// Integer division drops a leftover triangle: 7 triangles give 3 quads.
			int numSquares = numTriangles / 2;

			uiVertices.Clear();

			for(int i = 0; i < numSquares; i++) {
				for(int j = 0; j < 4; j++) {
					UIVertex uiVertex = new UIVertex();

					int offset = 0;
					switch(j) {
						case 0: offset = 1; break;
						case 1: offset = 2; break;
						case 2: offset = 0; break;
						case 3: offset = 4; break;
					}

					// Quad i reads its corners from indices 6i+1, 6i+2, 6i and 6i+4, so quad 1
					// uses entries 7, 8, 6 and 10.
					int index = indices[i * 6 + offset];
					Vector3 position = vertices[index];
					uiVertex.position = position;
					uiVertex.normal = normals[index];
					uiVertex.tangent = tangents[index];
					uiVertex.uv0 = uv1[index];
					uiVertex.color = Color.white;

					uiVertices.Add(uiVertex);
				}
			}

			canvasRenderer.SetVertices(uiVertices);
		}
	}
}
