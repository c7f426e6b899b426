/*
 * Adds AddTag to each cell inside the rectangle that starts at (X, Y), Width cells wide and Height
 * cells tall.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Skeletomb
{
  public class SpawnGridTagSquare : SpawnGridExtension
  {
    public int X;
    public int Y;
    [Range(1, 20)]
    public int Width = 1;
    [Range(1, 20)]
    public int Height = 1;
    public string AddTag = string.Empty;

    public override void Tag(int x, int y, List<string> tags)
    {
      int innerX = x - this.X;
      int innerY = y - this.Y;

      // Example: X 1 and Width 2 cover x 1 and 2.
      if (innerX >= 0 && innerY >= 0 &&
        innerX < this.Width && innerY < this.Height)
      {
        tags.Add(this.AddTag);
      }
    }
  }
}
