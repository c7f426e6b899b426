/*
 * Grid constants and a struct describing what occupies a cell. Quantize snaps a point to the
 * nearest cell centre on X and Z, in the given space or in world space when space is null, and
 * leaves Y unchanged.
 */
using UnityEngine;

namespace Skeletomb
{
	public static class Grid
	{
		public const float CellSize = 1.0f;

		public enum Actions { None, Move, Attack, Interact, Blocked }

		public struct Data
		{
			public Actions Action;
			public Vector3 Position;
			public Transform Ground;
			public BlockProperties Block;
			public Character Character;
			public Interaction Interaction;
		}

		public static Vector3 Quantize( Vector3 position, Transform space )
		{
			Vector3 local = space ? space.InverseTransformPoint( position ) : position;
			// Mathf.RoundToInt rounds halves to even, so with CellSize 1 a local x of 2.5 snaps to
			// 2 and 3.5 snaps to 4.
			local.x = Mathf.RoundToInt( local.x / CellSize ) * CellSize;
			local.z = Mathf.RoundToInt( local.z / CellSize ) * CellSize;
			return space ? space.TransformPoint( local ) : local;
		}
	}
}
