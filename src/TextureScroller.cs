/*
 * Scrolls each listed material's main texture offset to speed times
 * ReplayManager.TimeSinceLevelLoad, so offsets are set from time rather than accumulated per
 * frame.
 */
using UnityEngine;

namespace Skeletomb
{
	public class TextureScroller: MonoBehaviour {

		public ScrollerEntry[] Materials;
		void Update () {
			foreach (var entry in Materials) {
				// For example, a speed of (0.1,0) gives an offset of (0.5,0) five seconds into the
				// level.
				entry.material.mainTextureOffset = entry.speed * ReplayManager.TimeSinceLevelLoad;
			}
		}

		[System.Serializable]
		public class ScrollerEntry{
			public Material material;
			public Vector2 speed;
		}
	}

}
