/*
 * Recolours a character by reading skin, hair and eye colour indices from SkelePrefs, under keys
 * taken from the Unlockable. It paints a private copy of the renderers' main texture wherever
 * pixels match marker colours stored on the material. Awake loads and tries the recolour, Update
 * retries once any renderer is visible, and the Increment methods advance an index, repaint and
 * save. While all indices are 0 and nothing has been painted, the shared material is left
 * untouched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb {
	[RequireComponent(typeof(Unlockable))]
	public class CharacterCustomization : MonoBehaviour {
		/// <summary>
		/// Marks textures generated here so they can be told apart from originals.
		/// </summary>
		private const string modifiedTextureName = "MODIFIED_CHARACTER_TEXTURE";

		public Color SkinColor {
			get {
				return Singleton<CharacterCustomizationManager>.Instance.GetSkinColor(skinColorIndex);
			}
		}

		public Color HairColor {
			get {
				return Singleton<CharacterCustomizationManager>.Instance.GetHairColor(hairColorIndex);
			}
		}

		public Color EyeColor {
			get {
				return Singleton<CharacterCustomizationManager>.Instance.GetEyeColor(eyeColorIndex);
			}
		}

		/// <summary>
		/// Maps each original texture to the copy painted from it; the copies belong to this
		/// component and are destroyed in OnDestroy.
		/// </summary>
		private Dictionary<Texture2D, Texture2D> modifiedTextures = new Dictionary<Texture2D, Texture2D>();

		private Unlockable unlockable;
		private MeshRenderer[] renderers;
		private Material material;
		private Texture2D customTexture;
		private int skinColorIndex;
		private int hairColorIndex;
		private int eyeColorIndex;
	    private bool hasSetupMaterials = false;

		void Awake() {
			unlockable = GetComponent<Unlockable>();
			renderers = GetComponentsInChildren<MeshRenderer>();

			Load();
		}

		void OnDestroy() {
			foreach(KeyValuePair<Texture2D, Texture2D> kvp in modifiedTextures) {
				if (kvp.Value != null) {
					Destroy(kvp.Value);
				}
			}
			modifiedTextures.Clear();

			// The material is this component's own copy made in SetupMaterials.
			if (material != null) {
				Destroy(material);
			}
		}

	    private void Update() {
	        if (!hasSetupMaterials) {
	            // With all indices at 0 setup declines, so this keeps polling each frame while not
	            // set up.
	            for (int i = 0, iMax = renderers.Length; i < iMax; i++) {
	                if (renderers[i].isVisible) {
	                    SetupMaterials();
	                    break;
	                }
	            }
	        }
	    }

		/// <summary>
		/// Returns 1 when every RGB channel is within 0.05 of the other colour, otherwise 0,
		/// ignoring alpha; the result serves as a lerp weight.
		/// </summary>
		private float SameColor(Color a, Color b) {
			float delta = 0.05f;
			return Mathf.Abs(a.r - b.r) < delta && Mathf.Abs(a.g - b.g) < delta && Mathf.Abs(a.b - b.b) < delta ? 1 : 0;
		}

		private void SetupMaterials() {
			if (renderers.Length > 0) {
	            // Once setup has run it keeps running on later calls, so cycling back to index 0
	            // still repaints with the first palette colour.
	            if (this.skinColorIndex > 0 || this.hairColorIndex > 0 || this.eyeColorIndex > 0 || this.hasSetupMaterials) {
	                this.hasSetupMaterials = true;
	                if (material == null) {
	                    Material originalMaterial = renderers[0].sharedMaterial;
	                    material = GameObject.Instantiate(originalMaterial);
	                }
	                material.name = "Custom Character Material";

	                Color skinColor = SkinColor;
	                Color hairColor = HairColor;
	                Color eyeColor = EyeColor;

					Texture2D basicTexture = material.mainTexture as Texture2D;
					// After the first run the material holds the painted copy; the reverse lookup
					// recovers the original so pixels are read from unpainted source, where the
					// markers still match.
					if (basicTexture.name == modifiedTextureName) {
						foreach(KeyValuePair<Texture2D, Texture2D> kvp in modifiedTextures) {
							if (kvp.Value == basicTexture) {
								basicTexture = kvp.Key;
								break;
							}
						}
					}

					if (basicTexture.name != modifiedTextureName && !modifiedTextures.ContainsKey(basicTexture)) {
						Texture2D newTexture = new Texture2D(basicTexture.width, basicTexture.height, basicTexture.format, false);
						newTexture.name = modifiedTextureName;
						newTexture.wrapMode = basicTexture.wrapMode;
						newTexture.filterMode = basicTexture.filterMode;
						modifiedTextures.Add(basicTexture, newTexture);
					}
	                if (customTexture == null) {
						customTexture = basicTexture.name == modifiedTextureName ? basicTexture : modifiedTextures[basicTexture];
	                }

	                // GetPixels requires the source texture to be readable.
	                Color[] pixels = basicTexture.GetPixels();

	                // Marker colours come from the material, and their alpha scales how strongly a
	                // match is replaced, so alpha 0 turns that region off.
	                Color basicSkinColor = material.GetColor("_SkinColor");
	                Color basicHairColor = material.GetColor("_HairColor");
	                Color basicAltHairColor = material.GetColor("_AltHairColor");
	                Color basicEyeColor = material.GetColor("_EyeColor");

	                for (int i = 0, length = pixels.Length; i < length; i++) {
	                    Color pixel = pixels[i];
	                    float skin = SameColor(pixel, basicSkinColor);
	                    float hair1 = SameColor(pixel, basicHairColor);
	                    float hair2 = SameColor(pixel, basicAltHairColor);
	                    float eye = SameColor(pixel, basicEyeColor);
	                    if (skin > 0) {
	                        pixel = Color.Lerp(pixel, skinColor, skin * basicSkinColor.a * skinColor.a);
	                    }
	                    if (hair1 > 0) {
	                        pixel = Color.Lerp(pixel, hairColor, hair1 * basicHairColor.a * hairColor.a);
	                    }
	                    if (hair2 > 0) {
	                        // The alternate hair shade keeps its offset from the main marker:
	                        // markers (0.5,0.3,0.1) and (0.4,0.2,0.1) with hair (0.8,0.8,0.8) give
	                        // (0.7,0.7,0.8).
	                        pixel = Color.Lerp(pixel, hairColor + (basicAltHairColor - basicHairColor), hair2 * basicAltHairColor.a * hairColor.a);
	                    }
	                    if (eye > 0) {
	                        pixel = Color.Lerp(pixel, eyeColor, eye * basicEyeColor.a * eyeColor.a);
	                    }
	                    // The painted texture is opaque regardless of the source alpha.
	                    pixel.a = 1;
	                    pixels[i] = pixel;
	                }
	                customTexture.SetPixels(pixels);
	                customTexture.Apply();
	                material.mainTexture = customTexture;
	                for (int i = 0; i < renderers.Length; i++) {
	                    renderers[i].sharedMaterial = material;
	                }
	            }
			}
		}

		private void Load() {
			skinColorIndex = SkelePrefs.GetInt(unlockable.CustomPropKey("skinColor"), 0);
			hairColorIndex = SkelePrefs.GetInt(unlockable.CustomPropKey("hairColor"), 0);
			eyeColorIndex = SkelePrefs.GetInt(unlockable.CustomPropKey("eyeColor"), 0);

			SetupMaterials();
		}

		private void Save() {
			SkelePrefs.SetInt(unlockable.CustomPropKey("skinColor"), skinColorIndex);
			SkelePrefs.SetInt(unlockable.CustomPropKey("hairColor"), hairColorIndex);
			SkelePrefs.SetInt(unlockable.CustomPropKey("eyeColor"), eyeColorIndex);
		}

		public void IncrementSkin() {
			// Wraps to 0 after the last colour, so with 3 colours index 2 becomes 0; the repaint
			// runs before the save.
			skinColorIndex = (skinColorIndex + 1) % Singleton<CharacterCustomizationManager>.Instance.SkinColors.Length;
			SetupMaterials();
			Save();
		}

		public void IncrementHair() {
			hairColorIndex = (hairColorIndex + 1) % Singleton<CharacterCustomizationManager>.Instance.HairColors.Length;
			SetupMaterials();
			Save();
		}

		public void IncrementEye() {
			eyeColorIndex = (eyeColorIndex + 1) % Singleton<CharacterCustomizationManager>.Instance.EyeColors.Length;
			SetupMaterials();
			Save();
		}
	}
}
