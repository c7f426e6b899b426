// Stand-in for the A* Pathfinding Project (AstarPath; namespace Pathfinding: Seeker, Path, GraphUpdateObject): written from how src/ calls them.
// Plain: no graph is built. AstarPath records Scan and UpdateGraphs requests (ScanCount, GraphUpdates); Seeker returns a straight path.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate( Path p );

	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
	}

	public class GraphUpdateObject
	{
		public Bounds bounds;
	}

	public partial class Seeker : MonoBehaviour
	{
		[NonSerialized] public OnPathDelegate pathCallback;

		public Path StartPath( Vector3 start, Vector3 end )
		{
			Path path = new Path();
			path.vectorPath.Add( start );
			path.vectorPath.Add( end );
			if( pathCallback != null )
				pathCallback( path );
			return path;
		}
	}
}

// Only imported by src/: a type makes each namespace exist.
namespace Pathfinding.Serialization.JsonFx
{
	internal class JsonFxNamespace
	{
	}
}

namespace Pathfinding.Ionic.Zip
{
	internal class ZipNamespace
	{
	}
}

public partial class AstarPath : MonoBehaviour
{
	public static AstarPath active { get { return FindObjectOfType<AstarPath>(); } }

	public int ScanCount { get; private set; }
	public List<Bounds> GraphUpdates { get; } = new List<Bounds>();

	public void Scan()
	{
		ScanCount++;
	}

	public void UpdateGraphs( Bounds bounds )
	{
		GraphUpdates.Add( bounds );
	}

	public void UpdateGraphs( Pathfinding.GraphUpdateObject ob )
	{
		UpdateGraphs( ob.bounds );
	}
}
