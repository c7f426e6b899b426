/*
 * Holds an inspector-set offset and size, and has no behaviour.
 */
using Pathfinding;
using UnityEngine;

namespace Skeletomb
{
	public class AnimatedPathfindingZone : MonoBehaviour
	{
		public Vector3 Offset;

		public Vector3 Size;
	}
}
