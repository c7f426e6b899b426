/*
 * Tracks an on/off button state, raises change events, and slides the visual to ButtonOffset while
 * the button is on. Start hooks the required BlockProperties step event to FirePlayerSteppedOn,
 * which raises OnTriggered and then presses or toggles according to StepBehavior; Manual leaves
 * the state to outside callers. After DisableButton, stepping, SetSwitch and ToggleSwitch do
 * nothing until EnableButton is called.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	[RequireComponent(typeof(BlockProperties))]
	public class PuzzleButton : MonoBehaviour 
	{
		public bool DefaultEnabled;
		public bool RandomDefault;

		public UnityEvent OnButtonOn;
		public UnityEvent OnButtonOff;
		public UnityEvent OnButtonChanged;
		public UnityEvent OnTriggered;

		public Vector3 ButtonOffset = new Vector3(0,-0.25f,0);
		public Transform VisualTransform;

        public enum StepBehaviours
        {
            Manual,
            Toggle,
            Press,
        }

        public StepBehaviours StepBehavior;

		public SmoothVector3 smoothOffset = new SmoothVector3(0.5f);

		public bool CurrentState{ get; private set; }

		Transform GetTransform{ get{ return VisualTransform != null ? VisualTransform : this.transform; }}

		/// <summary>
		/// Set only by SetSwitch, so a state assigned through it before Start is kept instead of
		/// being replaced by the default.
		/// </summary>
		private bool wasSet = false;
		void Start()
		{

			var block = GetComponent<BlockProperties>();
			if (block)
				block.OnSteppedOn += (Character character) => 
			{
				FirePlayerSteppedOn();
			};


			if (!wasSet)
			{
				if (RandomDefault)
					CurrentState = Random.Range(0,2) == 0;
				else
					CurrentState = DefaultEnabled;
				FireChangeEvents();
			}
		}

		bool switchEnabled = true;

		void FirePlayerSteppedOn()
		{
			if (!switchEnabled)
				return;
			// OnTriggered fires before the state change, so its listeners still see the old state.
			if (OnTriggered != null)
				OnTriggered.Invoke();
            switch (StepBehavior)
            {
                case StepBehaviours.Press:
                    this.SetSwitch(true);
                    break;
                case StepBehaviours.Toggle:
                    this.ToggleSwitch();
                    break;
            }
		}

		void FireChangeEvents()
		{
			if (CurrentState && OnButtonOn != null)
				OnButtonOn.Invoke();
			if (!CurrentState && OnButtonOff != null)
				OnButtonOff.Invoke();
			if (OnButtonChanged != null)
				OnButtonChanged.Invoke();
		}

		void Update () 
		{
			// The offset is smoothed toward its target each frame and applied as a local position,
			// so a disabled button still animates to its current state.
			smoothOffset.Value = CurrentState ? ButtonOffset : Vector3.zero;
			GetTransform.localPosition = smoothOffset.Value;
		}

		public void DisableButton()
		{
			this.switchEnabled = false;
		}

		public void EnableButton()
		{
			this.switchEnabled = true;
		}

		public void SetSwitch( bool state )
		{
			if (!switchEnabled)
				return;
			CurrentState = state;
			FireChangeEvents ();
			wasSet = true;
		}

		public void ToggleSwitch()
		{
			if (!switchEnabled)
				return;
			CurrentState = !CurrentState;
			FireChangeEvents ();
		}

	}
}
