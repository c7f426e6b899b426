/*
 * Scene-wide holder of four layer masks set in the inspector and read through
 * Singleton<LayerManager>.Instance.
 */
using UnityEngine;

namespace Skeletomb
{
	public class LayerManager : Singleton<LayerManager>
	{
		public LayerMask LevelMask;
		public LayerMask SolidMask;
		public LayerMask KillMask;
		public LayerMask DamageMask;
	}
}
