/*
 * Runs a switch puzzle where every switch that differs from its hidden correct state shifts each
 * step platform by that switch's own offset of -1, 0 or 1 along OffsetVector. Start records the
 * step positions, seeds randomness from the current stage, randomizes switch states, correct
 * states and offsets, and subscribes UpdatePuzzle to each switch's change event. UpdatePuzzle
 * writes the summed offsets into smoothed values and, once solved, disables the switches and
 * raises OnSolved. Update moves each step toward its smoothed value every frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
	public class AlignmentPuzzle: MonoBehaviour 
	{
		public PuzzleSwitch[] Switches;

		public UnityEngine.Transform[] PuzzleSteps;
		public Vector3 OffsetVector = Vector3.up;

		public bool SolvedIfOffsetsAreEqual = false;

		public UnityEvent OnSolved;

		bool[] correctStates;
		/// <summary>
		/// Indexed [switch, step]; each entry is -1, 0 or 1 because the integer Random.Range
		/// excludes its upper bound.
		/// </summary>
		float[,] incorrectOffsets;

		Vector3[] stepStartPositions;
		SmoothFloat[] stepCurrentOffsets;
		void Start()
		{
			stepStartPositions = new Vector3[PuzzleSteps.Length];
			stepCurrentOffsets = new SmoothFloat[stepStartPositions.Length];
			for (int i = 0; i < stepStartPositions.Length; i++) 
			{
				stepStartPositions [i] = PuzzleSteps [i].position;
				stepCurrentOffsets [i] = new SmoothFloat (1);
				// Setting the value to 0 and skipping the animation makes the steps start at their
				// placed positions with no opening slide.
				stepCurrentOffsets [i].Value = 0;
				stepCurrentOffsets [i].SkipAnimation();
			}

			// Seeding from the stage makes the same stage always produce the same layout; PopSeed
			// below restores the previous seed.
			Chaos.PushSeed (Singleton<WorldBuilder>.Instance.CurrentStage.Seed);
			{

				
				//Switches
				if (Switches == null || Switches.Length <= 0)
					Switches = UnityEngine.Object.FindObjectsOfType<PuzzleSwitch>();
				
				foreach (var switchpuzzle in Switches)
				{
					// The switch state is set before the listener is added, so UpdatePuzzle cannot
					// run before correctStates and incorrectOffsets exist.
					switchpuzzle.SetSwitch (Random.Range(0,2) == 0);
					switchpuzzle.OnSwitchChanged.AddListener (UpdatePuzzle);
				}

				//Puzzle
				{
					correctStates = new bool[Switches.Length];
					incorrectOffsets = new float[Switches.Length,PuzzleSteps.Length];
					for (int i = 0; i < correctStates.Length; i++) 
					{
						correctStates[i] = Random.Range(0,2) == 0;
						bool anyNonZero = false;
						// Redraws the whole row until at least one step gets a nonzero offset, so
						// each switch moves something when wrong.
						while(!anyNonZero)
						{
							for (int j = 0; j < PuzzleSteps.Length; j++) 
							{
								incorrectOffsets[i,j] = Random.Range(-1,2);
								if (incorrectOffsets[i,j] != 0)
									anyNonZero = true;
							}
						}
					}
				}

				int attemps = 0;
				// Flips one random correct state per pass while the puzzle would start solved, for
				// at most ten flips; it can still start solved after that.
				while (IsSolved() && attemps++ < 10)
				{
					//re-randomize correct states if they will start solved!
					int index = Random.Range(0,correctStates.Length);
					correctStates[index] = !correctStates[index];
				}
			}
			Chaos.PopSeed ();
			UpdatePuzzle ();
		}

		/// <summary>
		/// Sums the offsets of the switches that are currently wrong, e.g. switch 0 wrong with +1
		/// and switch 1 wrong with -1 give 0 for this step.
		/// </summary>
		float GetStepOffset(int stepIndex)
		{
			float offset = 0;
			for (int i = 0; i < Switches.Length; i++)
			{
				if (Switches [i].CurrentState != correctStates [i])
					offset += incorrectOffsets [i, stepIndex];
			}
			return offset;
		}

		bool IsSolved()
		{
			bool solved = true;
			// In this mode any common offset counts as solved, e.g. every step at +1; otherwise
			// every step must be back at 0.
			if (SolvedIfOffsetsAreEqual)
			{
				float optimal = GetStepOffset(0);
				for (int i = 1; i < stepCurrentOffsets.Length; i++) 
				{
					if (GetStepOffset(i) != optimal)
						solved = false;
				}
			}
			else
			{
				for (int i = 0; i < stepCurrentOffsets.Length; i++) 
				{
					if (GetStepOffset(i) != 0)
						solved = false;
				}
			}
			return solved;
		}

		public void UpdatePuzzle()
		{
			for (int i = 0; i < stepCurrentOffsets.Length; i++) 
			{
				stepCurrentOffsets[i].Value = GetStepOffset(i);
			}

			if (IsSolved())
			{
				foreach (var puzzleSwitch in Switches)
				{
					puzzleSwitch.DisableSwitch();
				}
				if (OnSolved != null)
					OnSolved.Invoke ();
			}
		}

		void Update()
		{

			for (int i = 0; i < stepCurrentOffsets.Length; i++) 
			{
				// The step sits at its start position plus OffsetVector scaled by the smoothed
				// offset, e.g. an offset of -1 lowers it by one OffsetVector.
				PuzzleSteps [i].position = stepStartPositions [i] + OffsetVector * stepCurrentOffsets[i].Value;
			}
			
		}
	}

}
