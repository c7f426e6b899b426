/*
 * Holds the customization palettes and maps stored indices to colours.
 */
using UnityEngine;

namespace Skeletomb {
	public class CharacterCustomizationManager : Singleton<CharacterCustomizationManager> {
		public Color[] SkinColors;
		public Color[] HairColors;
		public Color[] EyeColors;

		public Color GetSkinColor(int index) {
			// Negative indices read the first entry and large ones wrap, so 7 with 5 colours gives
			// entry 2; an empty array fails on the modulo.
			return SkinColors[Mathf.Max(0, index) % SkinColors.Length];
		}

		public Color GetHairColor(int index) {
			return HairColors[Mathf.Max(0, index) % HairColors.Length];
		}

		public Color GetEyeColor(int index) {
			return EyeColors[Mathf.Max(0, index) % EyeColors.Length];
		}
	}
}
