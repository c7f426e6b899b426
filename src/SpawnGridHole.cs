/*
 * Clears every cell inside the rectangle that starts at (X, Y) and spans Width by Height cells,
 * leaving a hole.
 */
using UnityEngine;

namespace Skeletomb
{
  public class SpawnGridHole : SpawnGridExtension
  {
    public int X;
    public int Y;
    [Range(1, 20)]
    public int Width = 1;
    [Range(1, 20)]
    public int Height = 1;

    public override void SwapPrefabCollection(int x, int y,
      ref PrefabCollection collection)
    {
      int innerX = x - this.X;
      int innerY = y - this.Y;

      // Example: X 2 and Width 3 clear x 2, 3 and 4.
      if (innerX >= 0 && innerY >= 0 && 
        innerX < this.Width && innerY < this.Height)
      {
        collection = null;
      }
    }
  }
}
