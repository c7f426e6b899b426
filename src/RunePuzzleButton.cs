/*
 * Tracks one rune button's pressed state and fires events on a press, on a reset, and on a reset
 * that beats the best step count so far. Press and reset alternate, because each one acts only
 * from the opposite state.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
  public class RunePuzzleButton : MonoBehaviour
  {
    private bool wasPressed;
    private int maxStepsCompleted;

    public UnityEvent OnPressedButton;
    public UnityEvent OnReset;
    public UnityEvent OnNewRecordReset;

    public void PressButton()
    {
      if (wasPressed)
        return;

      if (this.OnPressedButton != null)
        this.OnPressedButton.Invoke();

      this.wasPressed = true;
    }

    /// <summary>
    /// maxStepsCompleted starts at 0, so a first reset after 2 steps fires OnNewRecordReset and
    /// stores 2; a later reset at 2 steps does not fire it.
    /// </summary>
    public void ResetButton(int stepsCompleted)
    {
      if (!wasPressed)
        return;

      if (this.OnReset != null)
        this.OnReset.Invoke();

      if (stepsCompleted > this.maxStepsCompleted)
      {
        if (this.OnNewRecordReset != null)
          this.OnNewRecordReset.Invoke();

        this.maxStepsCompleted = stepsCompleted;
      }

      wasPressed = false;
    }
  }
}
