/*
 * Drives a full-screen post effect whose strength is EffectAmount. The setter scales camera shake
 * through the linked CameraShaker and switches the component on or off. OnEnable picks the shader
 * pass, and OnRenderImage feeds the amount, curve values, noise and player and spirit screen
 * positions to a lazily built material before blitting. Without image-effect support, Update
 * instead pushes the amount to the shared CameraFader as a white fade.
 */
using System;
using UnityEngine;

namespace Skeletomb {
	public class CameraEffects : MonoBehaviour {
		public CameraShaker CameraShaker;

		public Color EffectColor = Color.white;
		[Range(0,1)]
		public float ShakeAmount = 0.5f;

		public Shader Shader;
		public Texture2D NoiseTexture;

		private float effectAmount;
		private Material material;

		private bool imageEffectsSupported = true;
		public EffectTypes EffectType;

		protected int effectIndex;
		private Transform spiritTransform;

		public float EffectAmount {
			get {
				return effectAmount;
			}
			set {
				effectAmount = value;
				// Example: EffectAmount 0.5 with ShakeAmount 0.5 gives a shake of 0.25.
				CameraShaker.ShakeAmount = value * ShakeAmount;
				this.enabled = value > 0.01f;
				// A disabled component gets no Update calls, so it runs once here to push the
				// final amount to the fader fallback.
				if (!enabled) Update();
			}
		}

		/// <summary>
		/// Reports the pass actually in use, which differs from EffectType when that is Random.
		/// </summary>
		public EffectTypes ActualEffectType {
			get {
				return (EffectTypes)effectIndex;
			}
			set {
				effectIndex = (int)value;
			}
		}

		public void CopyFrom(CameraEffects other) {
			CameraShaker = other.CameraShaker;
			EffectColor = other.EffectColor;
			ShakeAmount = other.ShakeAmount;
			// Runs after CameraShaker and ShakeAmount are copied, so the setter scales the copied
			// shaker by the copied strength.
			EffectAmount = other.EffectAmount;
			EffectType = other.EffectType;
			effectIndex = other.effectIndex;
			Shader = other.Shader;
		}

		public enum EffectTypes {
			Random = 0,
			Experimental,
			Fade,
			Disolve,
			Glitch,
			Wave,
			Invert,
			RGB,
			Fisheye,
			Zoom,
			MAX,
			FIRST = Fade
		};

		private void OnEnable() {
			imageEffectsSupported = SystemInfo.supportsImageEffects;
			if (CameraShaker == null) CameraShaker = GetComponent<CameraShaker>();
			effectIndex = (int)EffectType;
			if (EffectType == EffectTypes.Random) {
				// The integer Random.Range excludes its upper bound, so this picks Fade through
				// Zoom and never Random or Experimental.
				effectIndex = UnityEngine.Random.Range((int)EffectTypes.FIRST, (int)EffectTypes.MAX);
			}

			GameObject spiritObject = GameObject.Find("Spirit");
			// Looked up only here, so a Spirit created later is not seen until the component is
			// re-enabled.
			spiritTransform = spiritObject != null ? spiritObject.transform : null;
		}

		private void OnDisable() {
			if (material) {
				// The material is rebuilt on the next render.
				DestroyImmediate(material);
			}
		}

		void Update() {
			if (!imageEffectsSupported) {
				Singleton<FadeManager>.Instance.CameraFader.FadeAmount = effectAmount;
				if (effectAmount > 0) {
					Singleton<FadeManager>.Instance.CameraFader.FadeColor = Color.white;
				}
			}
		}

		void OnRenderImage(RenderTexture src, RenderTexture dest) {
			if (material == null) {
				material = new Material(Shader);
				material.SetTexture("_NoiseTex", NoiseTexture);
			}

			if (material == null) {
				Graphics.Blit(src, dest);
				return;
			}

			material.color = EffectColor;
			// x is the raw amount; y, z and w are the same amount passed through the basic, hide
			// and show curves.
			material.SetVector("_ProgressCurves", new Vector4(EffectAmount, Singleton<CurveManager>.Instance.BasicCurve.Evaluate(EffectAmount), Singleton<CurveManager>.Instance.HideCurve.Evaluate(EffectAmount), Singleton<CurveManager>.Instance.ShowCurve.Evaluate(EffectAmount)));
			material.SetVector("_Random", new Vector4(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value));

			material.SetVector("_PlayerCoord", Camera.main.WorldToViewportPoint(Singleton<Player>.Instance.transform.position + new Vector3(0, 0.2f, 0)));
			// Without a spirit the shader gets the screen centre.
			material.SetVector("_SpiritCoord", spiritTransform != null ? Camera.main.WorldToViewportPoint(spiritTransform.position + new Vector3(0, 1, 0)) : new Vector3(0.5f, 0.5f, 0.5f));
			// The index wraps by the shader's pass count: index 9 with 4 passes uses pass 1.
			Graphics.Blit(src, dest, material, effectIndex % material.passCount);
		}
	}
}
