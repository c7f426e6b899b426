// Stand-in for UnityEngine's rendering side (Camera, Light, Graphics, GUI, Gizmos, RenderSettings, QualitySettings,
// StaticBatchingUtility, UnityEngine.Rendering enums): written from how src/ calls them. Projection is real; drawing is plain (nothing is drawn).
using System;
using System.Reflection;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point, Area }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public partial class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public Color backgroundColor = new Color( 0.19f, 0.3f, 0.47f, 0 );
		public RenderTexture targetTexture;
		float aspectSet;

		public static Camera main
		{
			get
			{
				foreach( Camera c in FindObjectsOfType<Camera>() )
					if( c.isActiveAndEnabled && c.CompareTag( "MainCamera" ) )
						return c;
				return null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				return targetTexture != null ? new Rect( 0, 0, targetTexture.width, targetTexture.height ) : new Rect( 0, 0, Host.ScreenWidth, Host.ScreenHeight );
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get { return aspectSet > 0 ? aspectSet : pixelRect.width / pixelRect.height; }
			set { aspectSet = value; }
		}

		public void CopyFrom( Camera other )
		{
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			fieldOfView = other.fieldOfView;
			backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture;
			aspectSet = other.aspectSet;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		public Vector3 WorldToViewportPoint( Vector3 position )
		{
			Vector3 p = transform.InverseTransformDirection( position - transform.position );
			float halfHeight = orthographic ? orthographicSize : p.z * (float)Math.Tan( fieldOfView * Math.PI / 360 );
			return new Vector3( 0.5f + p.x / ( 2 * halfHeight * aspect ), 0.5f + p.y / ( 2 * halfHeight ), p.z );
		}

		[NonSerialized]
		RenderTexture source;

		// Fills its target with the background; enabled components with OnRenderImage( source, destination ) get the
		// picture in turn, the last one writing to the target (null: the screen).
		public void Render()
		{
			var effects = new System.Collections.Generic.List<(Component, MethodInfo)>();
			if( Host.SupportsImageEffects )
				foreach( Component c in gameObject.comps )
				{
					MethodInfo m = c.on ? Host.Find( c.GetType(), "OnRenderImage", 2 ) : null;
					if( m != null )
						effects.Add( ( c, m ) );
				}
			if( effects.Count == 0 )
			{
				if( targetTexture != null )
					Array.Fill( targetTexture.pixels, backgroundColor );
				return;
			}
			if( source == null || source.width != pixelWidth || source.height != pixelHeight )
				source = new RenderTexture( pixelWidth, pixelHeight, 24 );
			Array.Fill( source.pixels, backgroundColor );
			RenderTexture from = source;
			for( int i = 0; i < effects.Count; i++ )
			{
				RenderTexture to = i == effects.Count - 1 ? targetTexture : new RenderTexture( pixelWidth, pixelHeight, 24 );
				Host.Call( effects[ i ].Item1, effects[ i ].Item2, new object[] { from, to } );
				from = to;
			}
		}

		// The host's frame step: every enabled camera renders after all the updates.
		internal static void RenderAll()
		{
			foreach( Camera c in FindObjectsOfType<Camera>() )
				if( c.isActiveAndEnabled )
					c.Render();
		}
	}

	public partial class Light : Behaviour
	{
		public LightType type = LightType.Point;

		/// <summary>
		/// The layer argument is ignored: every active, enabled light of the type is returned,
		/// whereas Unity filters by layer too.
		/// </summary>
		public static Light[] GetLights( LightType type, int layer )
		{
			return Array.FindAll( FindObjectsOfType<Light>(), l => l.type == type && l.isActiveAndEnabled );
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Copies, by nearest-pixel scaling, only when source is a RenderTexture and dest is not
		/// null; Unity blits any texture and treats a null dest as the screen.
		/// </summary>
		public static void Blit( Texture source, RenderTexture dest )
		{
			RenderTexture src = source as RenderTexture;
			if( src == null || dest == null )
				return;
			for( int y = 0; y < dest.height; y++ )
				for( int x = 0; x < dest.width; x++ )
					dest.pixels[ y * dest.width + x ] = src.pixels[ y * src.height / dest.height * src.width + x * src.width / dest.width ];
		}

		/// <summary>
		/// mat and pass are ignored, so this is a plain copy; Unity renders the source through that
		/// shader pass.
		/// </summary>
		public static void Blit( Texture source, RenderTexture dest, Material mat, int pass )
		{
			Blit( source, dest );
		}

		public static void DrawMesh( Mesh mesh, Matrix4x4 matrix, Material material, int layer )
		{
		}
	}

	// The renderer's part: static batching only records the objects it was given.
	public static class StaticBatchingUtility
	{
		public static void Combine( GameObject[] gos, GameObject staticBatchRoot )
		{
			Host.StaticBatched.AddRange( gos );
		}
	}

	public static class GUI
	{
		public static Color color = Color.white;

		static GUI()
		{
			Host.OnReset += () => color = Color.white;
		}

		public static void DrawTexture( Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill )
		{
		}
	}

	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix;

		public static void DrawWireCube( Vector3 center, Vector3 size )
		{
		}
	}

	public static class RenderSettings
	{
		public static Rendering.AmbientMode ambientMode;
		public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor;
		public static float ambientIntensity;

		static RenderSettings()
		{
			Reset();
			Host.OnReset += Reset;
		}

		static void Reset()
		{
			ambientMode = Rendering.AmbientMode.Skybox;
			ambientSkyColor = ambientEquatorColor = ambientGroundColor = Color.black;
			ambientIntensity = 1;
		}
	}

	public static class QualitySettings
	{
		public static float shadowDistance;

		static QualitySettings()
		{
			Reset();
			Host.OnReset += Reset;
		}

		static void Reset()
		{
			shadowDistance = 150;
		}
	}
}
