/*
 * Adds Offset to the spawn position of cells inside the rectangle that starts at (X, Y) and spans
 * Width by Height; other cells are untouched.
 */
using UnityEngine;

namespace Skeletomb
{
  public class SpawnGridSquareOffset : SpawnGridExtension
  {
    public int X;
    public int Y;
    [Range(1, 10)]
    public int Width = 1;
    [Range(1, 10)]
    public int Height = 1;
    public Vector3 Offset = Vector3.zero;

    public override void OffsetPosition(int x, int y,
      ref Vector3 position)
    {
      int innerX = x - this.X;
      int innerY = y - this.Y;

      if (innerX >= 0 && innerY >= 0 &&
        innerX < this.Width && innerY < this.Height)
      {
        position += Offset;
      }
    }
  }
}
