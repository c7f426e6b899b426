// Stand-in for UnityEngine's renderers and assets (Renderer, MeshRenderer, MeshFilter, Mesh, Material, Shader, Texture,
// Texture2D, RenderTexture, Sprite and their enums): written from how src/ calls them. Real: texture pixels and PNG
// encoding, the material property store, shader globals and keywords. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp }

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public partial class Renderer : Component
	{
		public bool enabled = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		public Material[] sharedMaterials = new Material[0];

		/// <summary>
		/// Reads Host.Visible instead of asking any camera; in Unity this is true only when some
		/// camera renders the renderer.
		/// </summary>
		public bool isVisible => Host.Visible && enabled && gameObject.activeInHierarchy;

		public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[ 0 ] : null; }
			set
			{
				Material[] m = sharedMaterials.Length > 0 ? (Material[])sharedMaterials.Clone() : new Material[ 1 ];
				m[ 0 ] = value;
				sharedMaterials = m;
			}
		}

		// As in Unity, reading materials gives this renderer its own copies (once), which it then uses.
		public Material[] materials
		{
			get
			{
				Material[] m = (Material[])sharedMaterials.Clone();
				for( int i = 0; i < m.Length; i++ )
					if( m[ i ] != null && m[ i ].owner != this )
					{
						Material copy = (Material)m[ i ].CloneObject();
						copy.name = m[ i ].name + " (Instance)";
						copy.owner = this;
						m[ i ] = copy;
					}
				sharedMaterials = m;
				return (Material[])m.Clone();
			}
		}
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public partial class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		/// <summary>
		/// Fixed at 1 in this stub, unlike Unity, where it is the mesh's number of submeshes.
		/// </summary>
		public int subMeshCount => 1;

		/// <summary>
		/// The submesh argument is ignored: every triangle comes back, whereas Unity returns only
		/// the given submesh's indices.
		/// </summary>
		public int[] GetIndices( int submesh )
		{
			return (int[])triangles.Clone();
		}

		internal override Object CloneObject()
		{
			return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), normals = (Vector3[])normals.Clone(), tangents = (Vector4[])tangents.Clone(), uv = (Vector2[])uv.Clone(), triangles = (int[])triangles.Clone() };
		}
	}

	public partial class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		internal Renderer owner;

		public Shader shader;
		public Vector2 mainTextureOffset;

		public Material( Shader shader )
		{
			this.shader = shader;
		}

		/// <summary>
		/// Fixed at 1 here; Unity gives the number of passes in the material's shader.
		/// </summary>
		public int passCount => 1;

		public Color color
		{
			get { return GetColor( "_Color" ); }
			set { SetColor( "_Color", value ); }
		}

		public Texture mainTexture
		{
			get { return GetTexture( "_MainTex" ); }
			set { SetTexture( "_MainTex", value ); }
		}

		T Get<T>( string name )
		{
			object v;
			return props.TryGetValue( name, out v ) && v is T ? (T)v : default( T );
		}

		public void SetColor( string name, Color value ) { props[ name ] = value; }
		public Color GetColor( string name ) => Get<Color>( name );
		public void SetVector( string name, Vector4 value ) { props[ name ] = value; }
		public void SetTexture( string name, Texture value ) { props[ name ] = value; }
		public Texture GetTexture( string name ) => Get<Texture>( name );

		internal override Object CloneObject()
		{
			return new Material( shader ) { name = name, mainTextureOffset = mainTextureOffset, props = new Dictionary<string, object>( props ) };
		}
	}

	public partial class Shader : Object
	{
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static Dictionary<string, int> ids = new Dictionary<string, int>();
		static Dictionary<int, object> globals = new Dictionary<int, object>();
		static HashSet<string> keywords = new HashSet<string>();

		static Shader()
		{
			Host.OnReset += () => { globals.Clear(); keywords.Clear(); };
		}

		/// <summary>
		/// Any name yields a shader, made once and then reused; Unity returns null when no shader
		/// of that name exists.
		/// </summary>
		public static Shader Find( string name )
		{
			Shader s;
			if( !found.TryGetValue( name, out s ) || s == null )
				found[ name ] = s = new Shader { name = name };
			return s;
		}

		public static int PropertyToID( string name )
		{
			int id;
			if( !ids.TryGetValue( name, out id ) )
				ids[ name ] = id = ids.Count + 1;
			return id;
		}

		public static void SetGlobalFloat( string name, float value ) { globals[ PropertyToID( name ) ] = value; }
		public static void SetGlobalVector( string name, Vector4 value ) { globals[ PropertyToID( name ) ] = value; }
		public static void SetGlobalVector( int id, Vector4 value ) { globals[ id ] = value; }
		public static void SetGlobalColor( int id, Color value ) { globals[ id ] = value; }
		public static void SetGlobalTexture( int id, Texture value ) { globals[ id ] = value; }

		static T Get<T>( string name )
		{
			object v;
			return globals.TryGetValue( PropertyToID( name ), out v ) && v is T ? (T)v : default( T );
		}

		public static float GetGlobalFloat( string name ) => Get<float>( name );
		public static Vector4 GetGlobalVector( string name ) => Get<Vector4>( name );
		public static Color GetGlobalColor( string name ) => Get<Color>( name );

		public static void EnableKeyword( string keyword ) { keywords.Add( keyword ); }
		public static void DisableKeyword( string keyword ) { keywords.Remove( keyword ); }
		public static bool IsKeywordEnabled( string keyword ) => keywords.Contains( keyword );
	}

	public partial class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
	}

	public partial class Texture2D : Texture
	{
		static Texture2D white;
		Color[] pixels;

		public TextureFormat format { get; private set; }

		public Texture2D( int width, int height ) : this( width, height, TextureFormat.RGBA32, true )
		{
		}

		public Texture2D( int width, int height, TextureFormat format, bool mipmap )
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[ width * height ];
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if( white == null )
				{
					white = new Texture2D( 4, 4 ) { name = "UnityWhite" };
					Array.Fill( white.pixels, Color.white );
				}
				return white;
			}
		}

		// An RGB24 texture keeps no alpha: it reads back as 1.
		Color Store( Color c )
		{
			return format == TextureFormat.RGB24 ? new Color( c.r, c.g, c.b, 1 ) : c;
		}

		int Index( int x, int y )
		{
			if( wrapMode == TextureWrapMode.Clamp )
				return Mathf.Clamp( y, 0, height - 1 ) * width + Mathf.Clamp( x, 0, width - 1 );
			return ( ( y % height + height ) % height ) * width + ( x % width + width ) % width;
		}

		public Color GetPixel( int x, int y ) => pixels[ Index( x, y ) ];

		public Color[] GetPixels() => (Color[])pixels.Clone();

		public void SetPixels( Color[] colors )
		{
			for( int i = 0; i < pixels.Length; i++ )
				pixels[ i ] = Store( colors[ i ] );
		}

		/// <summary>
		/// Empty in this stub, where pixels are read straight from the array; Unity's Apply uploads
		/// pixel changes to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		// Copies the source rectangle of RenderTexture.active (row 0 at the bottom on both sides) to (destX, destY).
		public void ReadPixels( Rect source, int destX, int destY, bool recalculateMipMaps = true )
		{
			RenderTexture rt = RenderTexture.active;
			if( rt == null )
				return;
			int sx = (int)source.x, sy = (int)source.y;
			for( int y = 0; y < (int)source.height; y++ )
				for( int x = 0; x < (int)source.width; x++ )
					pixels[ ( destY + y ) * width + destX + x ] = Store( rt.pixels[ ( sy + y ) * rt.width + sx + x ] );
		}

		// An 8-bit RGBA PNG, top row first.
		public byte[] EncodeToPNG()
		{
			MemoryStream data = new MemoryStream();
			using( ZLibStream z = new ZLibStream( data, CompressionLevel.Optimal, true ) )
			{
				byte[] row = new byte[ 1 + width * 4 ];
				for( int y = height - 1; y >= 0; y-- )
				{
					for( int x = 0; x < width; x++ )
					{
						Color32 c = pixels[ y * width + x ];
						row[ 1 + x * 4 ] = c.r;
						row[ 2 + x * 4 ] = c.g;
						row[ 3 + x * 4 ] = c.b;
						row[ 4 + x * 4 ] = c.a;
					}
					z.Write( row );
				}
			}
			byte[] header = new byte[ 13 ];
			BigEndian( width ).CopyTo( header, 0 );
			BigEndian( height ).CopyTo( header, 4 );
			header[ 8 ] = 8;
			header[ 9 ] = 6;
			MemoryStream png = new MemoryStream();
			png.Write( new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 } );
			Chunk( png, "IHDR", header );
			Chunk( png, "IDAT", data.ToArray() );
			Chunk( png, "IEND", new byte[0] );
			return png.ToArray();
		}

		static byte[] BigEndian( int v ) => new[] { (byte)( v >> 24 ), (byte)( v >> 16 ), (byte)( v >> 8 ), (byte)v };

		static void Chunk( Stream s, string type, byte[] data )
		{
			byte[] body = new byte[ 4 + data.Length ];
			Encoding.ASCII.GetBytes( type ).CopyTo( body, 0 );
			data.CopyTo( body, 4 );
			uint crc = 0xFFFFFFFF;
			foreach( byte b in body )
			{
				crc ^= b;
				for( int k = 0; k < 8; k++ )
					crc = ( crc & 1 ) != 0 ? 0xEDB88320 ^ ( crc >> 1 ) : crc >> 1;
			}
			s.Write( BigEndian( data.Length ) );
			s.Write( body );
			s.Write( BigEndian( (int)~crc ) );
		}

		internal override Object CloneObject()
		{
			return new Texture2D( width, height, format, true ) { name = name, filterMode = filterMode, wrapMode = wrapMode, pixels = (Color[])pixels.Clone() };
		}
	}

	public partial class RenderTexture : Texture
	{
		public static RenderTexture active;
		internal Color[] pixels;

		static RenderTexture()
		{
			Host.OnReset += () => active = null;
		}

		public RenderTexture( int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default )
		{
			this.width = width;
			this.height = height;
			pixels = new Color[ width * height ];
		}

		/// <summary>
		/// Zeros the pixels; Unity instead frees the texture's GPU memory.
		/// </summary>
		public void Release()
		{
			Array.Clear( pixels );
		}
	}

	public partial class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot is ignored and not kept, unlike Unity's sprite, which stores it.
		/// </summary>
		public static Sprite Create( Texture2D texture, Rect rect, Vector2 pivot )
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}
}
