/*
 * Tracks an on/off switch state with the same events and defaulting as PuzzleButton but without
 * any step handling. Update swings the visual's world euler angles toward SwitchAngles when on and
 * toward their negation when off. DisableSwitch and EnableSwitch also turn an attached Interaction
 * component off or on; while the switch is disabled, SetSwitch and ToggleSwitch are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	public class PuzzleSwitch : MonoBehaviour 
	{
		public bool DefaultEnabled;
		public bool RandomDefault;

		public UnityEvent OnSwitchOn;
		public UnityEvent OnSwitchOff;
		public UnityEvent OnSwitchChanged;

		public Vector3 SwitchAngles = new Vector3(0,0,25);
		public Transform VisualTransform;

		public SmoothVector3 smoothAngle = new SmoothVector3(0.5f);

		public bool CurrentState{ get; private set; }

		Transform GetTransform{ get{ return VisualTransform != null ? VisualTransform : this.transform; }}

		/// <summary>
		/// Set only by SetSwitch, so a state set before Start, as AlignmentPuzzle does, is not
		/// overwritten by the default.
		/// </summary>
		private bool wasSet = false;
		void Start()
		{

			if (!wasSet)
			{
				if (RandomDefault)
					CurrentState = Random.Range(0,2) == 0;
				else
					CurrentState = DefaultEnabled;
				FireChangeEvents();
			}
		}

		void FireChangeEvents()
		{
			if (CurrentState && OnSwitchOn != null)
				OnSwitchOn.Invoke();
			if (!CurrentState && OnSwitchOff != null)
				OnSwitchOff.Invoke();
			if (OnSwitchChanged != null)
				OnSwitchChanged.Invoke();
		}

		void Update () 
		{


            smoothAngle.Value = CurrentState ? SwitchAngles : -SwitchAngles;
            // With the default angles, on targets (0,0,25) and off targets (0,0,-25) in world
            // space.
            GetTransform.eulerAngles = smoothAngle.Value;
        }

        bool switchEnabled = true;

        public void DisableSwitch()
        {
            this.switchEnabled = false;
            var interaction = GetComponent<Interaction>();
            if (interaction != null)
                interaction.DisableInteraction();
        }

        public void EnableSwitch()
        {
            this.switchEnabled = true;
            var interaction = GetComponent<Interaction>();
            if (interaction != null)
                interaction.EnableInteraction();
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
