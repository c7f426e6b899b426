/*
 * Runs a rune sequence puzzle. At start it builds a shuffled order of the Buttons from the current
 * stage's seed and hooks each button's stepped-on event, reacting only to the player's character.
 * Each step is checked against the next expected rune. A match presses that button and advances; a
 * mismatch fires OnStepFailed and resets every button with the number of steps reached. The final
 * match fires OnComplete instead of OnStepCompleted.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Skeletomb
{
    public class SequencePuzzle : MonoBehaviour
    {
        public GameObject[] Buttons;

        private int[] shuffledRuneOrder;
        private int currentStep;
        /// <summary>
        /// Button indices already pressed in the current attempt; stepping on one again is ignored
        /// rather than treated as a failure.
        /// </summary>
        private List<int> usedSteps = new List<int>();

        public UnityEvent OnStepCompleted;
        public UnityEvent OnStepFailed;
        public UnityEvent OnComplete;

        public int PuzzleSteps
        {
            get { return Buttons.Length; }
        }

        void Start()
        {
            List<int> orderToShuffle = new List<int>();
            for (int i = 0; i < PuzzleSteps; ++i)
            {
                orderToShuffle.Add(i);
            }

            shuffledRuneOrder = new int[PuzzleSteps];
            // Seeding from the stage seed ties the shuffle to the stage; the matching PopSeed
            // follows right after the shuffle.
            Chaos.PushSeed(Singleton<WorldBuilder>.Instance.CurrentStage.Seed);

            for (int i = 0; i < PuzzleSteps; ++i)
            {
                // Draws without replacement. With 3 buttons, picking index 1 from [0,1,2], then
                // index 0 from [0,2], then the last item gives the order 1,0,2.
                int seedIndex = UnityEngine.Random.Range(0, orderToShuffle.Count);
                shuffledRuneOrder[i] = orderToShuffle[seedIndex];
                orderToShuffle.RemoveAt(seedIndex);
            }
            Chaos.PopSeed();

            for (int i = 0; i < PuzzleSteps; ++i)
            {
                GameObject button = Buttons[i];
                BlockProperties properties = button.GetComponentInChildren<BlockProperties>();
                if (properties != null)
                {
                    // A fresh copy per iteration. A C# for-loop variable is shared across
                    // iterations, so capturing i directly would give every delegate its final
                    // value.
                    int localIndex = i;
                    properties.OnSteppedOn += delegate (Character character)
                    {
                        if (character == Singleton<Player>.Instance.Character)
                        {
                            OnRune(localIndex);
                        }
                    };
                }
            }
        }

        private void PuzzleReset()
        {
            // Saved before clearing so the buttons receive the step count reached in this attempt
            // for their record check.
            int completedSteps = currentStep;

            currentStep = 0;
            usedSteps.Clear();

            foreach (GameObject button in Buttons)
            {
                RunePuzzleButton puzzleButton = button.GetComponentInChildren<RunePuzzleButton>();
                // Expects every button to have a RunePuzzleButton child. ResetButton ignores
                // buttons that are not pressed.
                puzzleButton.ResetButton(completedSteps);
            }
        }

        private void PuzzleStepFailed()
        {
            if (this.OnStepFailed != null)
                this.OnStepFailed.Invoke();

            PuzzleReset();
        }

        private void PuzzleStepSuccess()
        {
            RunePuzzleButton puzzleButton = Buttons[shuffledRuneOrder[currentStep]].GetComponentInChildren<RunePuzzleButton>();
            puzzleButton.PressButton();
            usedSteps.Add(shuffledRuneOrder[currentStep]);

            currentStep++;
            if (currentStep == PuzzleSteps)
            {
                PuzzleComplete();
            }
            else
            {
                if (this.OnStepCompleted != null)
                    this.OnStepCompleted.Invoke();
            }
        }

        private void PuzzleComplete()
        {
            if (this.OnComplete != null)
                this.OnComplete.Invoke();
        }

        private void OnRune(int runeIndex)
        {
            // After completion currentStep equals PuzzleSteps, so later steps are ignored; the
            // check also keeps the array index in range.
            if (currentStep < PuzzleSteps && !usedSteps.Contains(runeIndex))
            {
                if (runeIndex == shuffledRuneOrder[currentStep])
                {
                    PuzzleStepSuccess();
                }
                else
                {
                    PuzzleStepFailed();
                }
            }
        }
    }
}
