// Stand-in for Unity's UI (UnityEngine.UI Graphic, Image, Text, Button; UnityEngine's CanvasRenderer and UIVertex): written from how src/ calls them.
// Plain: nothing is drawn; CanvasRenderer keeps what it was given, readable through Material, Texture and Vertices.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color color;
		public Vector2 uv0;
	}

	public partial class CanvasRenderer : Component
	{
		public Material Material { get; private set; }
		public Texture Texture { get; private set; }
		public List<UIVertex> Vertices { get; } = new List<UIVertex>();

		public void Clear()
		{
			Vertices.Clear();
		}

		public void SetMaterial( Material material, Texture texture )
		{
			Material = material;
			Texture = texture;
		}

		public void SetVertices( List<UIVertex> vertices )
		{
			Vertices.Clear();
			Vertices.AddRange( vertices );
		}
	}
}

namespace UnityEngine.UI
{
	public partial class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public partial class Image : Graphic
	{
		public Sprite sprite;
	}

	public partial class Text : Graphic
	{
		public string text;
	}

	public partial class Button : MonoBehaviour
	{
		public Graphic targetGraphic;

		public Image image
		{
			get
			{
				if( targetGraphic == null )
					targetGraphic = GetComponent<Image>();
				return targetGraphic as Image;
			}
		}
	}
}
