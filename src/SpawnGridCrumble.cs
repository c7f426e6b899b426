/*
 * Removes cells along one grid edge to a depth that varies per row or column, giving a broken
 * edge. Each depth is drawn from a seed picked in Initialize, fed forward by the row or column
 * position.
 */
using UnityEngine;

namespace Skeletomb
{
  public class SpawnGridCrumble : SpawnGridExtension
  {
    private int seed;

    public enum Sides
    {
      Front,
      Back,
      Left,
      Right
    }

    public Sides Side = Sides.Back;

    [Range(1, 10)]
    public int Range = 2;

    private int CrumbleLength(int position)
    {
      Chaos.PushSeed(this.seed);
      Chaos.FeedForward(position);
      // Random.Range with int arguments excludes the maximum, so the depth is 0 to Range; with
      // Range 2, a row or column loses 0, 1 or 2 cells.
      int ret = Random.Range(0, Range + 1);
      Chaos.PopSeed();
      return ret;
    }

    public override void Initialize()
    {
      this.seed = Random.Range(0, 10000);
    }

    public override void SwapPrefabCollection(int x, int y,
      ref PrefabCollection collection)
    {
      switch (this.Side)
      {
        case Sides.Left:
          if (x < CrumbleLength(y))
          {
            collection = null;
          }
          break;
        case Sides.Right:
          // Right and Back count from the far edge: with CountX 8 and depth 2, cells at x 6 and 7
          // are cleared.
          if (x >= (this.Parent.CountX - CrumbleLength(y)))
          {
            collection = null;
          }
          break;
        case Sides.Front:
          if (y < CrumbleLength(x))
          {
            collection = null;
          }
          break;
        case Sides.Back:
          if (y >= (this.Parent.CountY - CrumbleLength(x)))
          {
            collection = null;
          }
          break;
      }
    }
  }
}
