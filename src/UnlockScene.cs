using UnityEngine;

namespace Skeletomb
{
	public class UnlockScene : MonoBehaviour
	{
		public AnimationCurve ZoomCurve;
		public AnimationCurve SpinCurve;
		public Transform DisplayParent;
		public Transform Background;

		[Range(1, 5)]
		public float Duration = 4;

		[Range(1, 10)]
		public float NumberOfSpins = 5.5f;

		private Transform unlockableInstance;
		private OrthographicSquare cameraOrtho;

		private void ShowUnlockable(Unlockable unlockable)
		{
			//Destroy the previoud object
			foreach (Transform child in DisplayParent)
			{
				// Destroy takes effect at the end of the frame, so the loop's children are not
				// removed during iteration.
				Destroy(child.gameObject);
			}

			cameraOrtho = GetComponentInChildren<OrthographicSquare>();

			//Record ending values
			float endSize = cameraOrtho.OrthographicSize;
			// End values are read before the transition starts, since it overwrites them every
			// step.
			Vector3 endBgSize = Background.localScale;

			//Create the new display object
			unlockableInstance = Instantiate(unlockable.gameObject).transform;
			unlockableInstance.SetParent(DisplayParent, false);
			unlockableInstance.localPosition = Vector3.zero;
			unlockableInstance.localRotation = Quaternion.identity;
			unlockableInstance.localScale = Vector3.one;

			//Transition
			this.BeginTransition((t) =>
			{
				//Spin the object
				float rotY = SpinCurve.Evaluate(t.Progress) * 360 * NumberOfSpins;
				unlockableInstance.localEulerAngles = new Vector3(0, rotY, 0);

				//Zoom in the camera
				float zoom = ZoomCurve.Evaluate(t.Progress);
				// A zoom of 0 gives size 10 and the background scale 0, and a zoom of 1 gives the
				// recorded end values.
				cameraOrtho.OrthographicSize = Mathf.Lerp(10, endSize, zoom);

				//Scale the background
				Background.localScale = endBgSize * zoom;

				//Tidy up
				if (t.IsComplete)
				{
					// Snaps to the exact end values whatever the curves end on.
					cameraOrtho.OrthographicSize = endSize;
					Background.localScale = endBgSize;
				}
			}, Duration);

			//When finished jump the the game scene
			this.RunDelayed(() =>
			{
				Singleton<SceneSelector>.Instance.SetScene(SceneSelector.Scenes.Game);
			}, Duration);
		}

		// Update is called once per frame
		private void Update()
		{
			if (unlockableInstance)
			{
			}
		}
	}
}
