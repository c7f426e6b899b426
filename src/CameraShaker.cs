/*
 * Jitters the camera each LateUpdate by a random offset in its own right/up plane. The previous
 * offset is removed first, so offsets never accumulate and the base position is kept.
 */
using System;
using UnityEngine;

namespace Skeletomb {
	[RequireComponent(typeof(Camera))]
	public class CameraShaker : MonoBehaviour {
		private float shakeAmount;
		private Vector2 shakeOffset = Vector2.zero;

		public float ShakeAmount {
			get {
				return shakeAmount;
			}
			set {
				shakeAmount = value;
			}
		}

		void OnDisable() {
			// Restores the unshaken position when disabled.
			UndoShake();
		}
		
		void LateUpdate() {
			// While paused the last offset stays in place.
			if (Singleton<ThisGame>.Instance.IsPaused) return;

			ApplyShake();
		}

		private void ApplyShake() {
			UndoShake();
			// Each axis lies within plus or minus half the amount, e.g. ±0.125 for 0.25.
			shakeOffset = new Vector2(
				UnityEngine.Random.Range(-0.5f, 0.5f) * shakeAmount,
				UnityEngine.Random.Range(-0.5f, 0.5f) * shakeAmount
			);
			Vector3 pos = this.transform.position;
			pos += this.transform.right * shakeOffset.x;
			pos += this.transform.up * shakeOffset.y;
			this.transform.position = pos;

		}

		private void UndoShake() {
			if (shakeOffset == Vector2.zero) return;
			Vector3 pos = this.transform.position;
			pos -= this.transform.right * shakeOffset.x;
			pos -= this.transform.up * shakeOffset.y;
			this.transform.position = pos;

			shakeOffset = Vector2.zero;
		}
	}
}
