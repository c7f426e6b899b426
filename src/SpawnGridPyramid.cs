/*
 * Raises cells in square terraces around a centre, tags each cell "stepN" with its level, and
 * lifts it by StepHeight per level.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Skeletomb
{
  public class SpawnGridPyramid : SpawnGridExtension
  {
    [Range(-10, 10)]
    public int StepOffset;
    public int CenterOffsetX;
    public int CenterOffsetY;
    [Range(-1f, 1f)]
    public float StepHeight = .5f;
    [Range(1, 10)]
    public int StepFrequency = 2;
    [Range(1, 10)]
    public int StepCount = 2;

    private int StepIndex(int x, int y)
    {
      int cx = this.Parent.CountX / 2 + CenterOffsetX;
      int cy = this.Parent.CountY / 2 + CenterOffsetY;

      int steps = Mathf.Max(0, Mathf.Max(Mathf.Abs(x - cx), Mathf.Abs(y - cy)) - StepOffset);
      steps = steps / this.StepFrequency;

      // Example: StepOffset 0, StepFrequency 2 and StepCount 2 put the centre and the first ring
      // at level 2, rings 2 and 3 at level 1, and farther rings at level 0.
      return this.StepCount - Mathf.Min(steps, this.StepCount);
    }

    public override void Tag(int x, int y, List<string> tags)
    {
      tags.Add(string.Format("step{0}", StepIndex(x, y)));
    }

    public override void OffsetPosition(int x, int y,
      ref Vector3 position)
    {
      position.y += StepHeight * StepIndex(x, y);
    }
  }
}
