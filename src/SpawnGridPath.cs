/*
 * Carves a winding path across a SpawnGrid, tags its cells "path", and optionally swaps their
 * prefabs for InteriorPrefabs. BuildMap starts in a column at row 0 and walks to the last row,
 * drifting sideways in runs and moving forward only while heading straight. AlongX swaps the axes
 * so the path runs along x instead. Initialize must run to build the map; before that, no cell
 * counts as path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Skeletomb
{
  public class SpawnGridPath : SpawnGridExtension
  {
    public bool SwapPrefabs = true;
    public PrefabCollection InteriorPrefabs;
    private bool[,] PathMap;
    [Range(2, 6)]
    public int MaxTurnSpacing = 4;
    public bool AlongX;
    
    /// <summary>
    /// Returns null for grids narrower than 3 in either dimension. It retries up to 10 times while
    /// the walk never leaves its start column, then returns the last attempt anyway.
    /// </summary>
    public static bool[,] BuildMap(
      int countX, int countY, int maxTurnSpacing, int startX = -1)
    {
      bool[,] ret = null;

      int maxTries = 10;

      // Outside play mode, reseeds from the clock so editor previews differ between runs.
      if (!Application.isPlaying)
      {
        System.DateTime dt = System.DateTime.UtcNow;
        UnityEngine.Random.seed = dt.Second * 1000 + dt.Millisecond;
      }

      while (true)
      {
        if (countX < 3 || countY < 3)
          return null;

        ret = new bool[countX, countY];

        // row by row, generate a pattern.
        int x = startX >= 0 ? Mathf.Min(startX, countX - 2) : UnityEngine.Random.Range(1, countX - 1);

        int y = 0;

        // direction, the number of times to pass before
        // we pick a new direction.
        int dir = 0;
        int passCount = UnityEngine.Random.Range(2, maxTurnSpacing);

        bool hitSnag = true;

        int originalStartX = x;

        while (y < countY)
        {
          // assign
          ret[x, y] = true;

          if (y == countY - 1)
          {
            break;
          }

          // While dir is -1 or +1 the walk moves sideways without advancing y, so one row can get
          // several cells. At the border the clamp holds it on the same cell until the direction
          // changes.
          x = Mathf.Clamp(x + dir, 1, countX - 2);

          y += dir == 0 ? 1 : 0;

          --passCount;
          if (passCount <= 0)
          {
            // The direction shifts by -1, 0 or +1 and is clamped, so going from left to right
            // passes through straight first.
            dir = Mathf.Clamp(dir + UnityEngine.Random.Range(-1, 2), -1, 1);
            passCount = UnityEngine.Random.Range(2, maxTurnSpacing);
          }

          if (x != originalStartX)
            hitSnag = false;
        }

        if (!hitSnag)
          break;

        --maxTries;
        if (maxTries <= 0)
          break;
      }

      return ret;
    }

    private bool isPath(int x, int y)
    {
      if (this.PathMap == null)
        return false;

      // With AlongX the map was built with swapped dimensions, so the coordinates are swapped back
      // here before the bounds check.
      int realX = this.AlongX ? y : x;
      int realY = this.AlongX ? x : y;

      if (realX < 0 || realY < 0 || realX >= this.PathMap.GetLength(0) ||
        realY >= this.PathMap.GetLength(1))
      {
        return false;
      }

      return this.PathMap[realX, realY];
    }

    public override void Initialize()
    {
      this.PathMap = BuildMap(
        this.AlongX ? this.Parent.CountY : this.Parent.CountX,
        this.AlongX ? this.Parent.CountX : this.Parent.CountY,
        this.MaxTurnSpacing, -1);
    }

    public override void Tag(int x, int y, List<string> tags)
    {
      if (isPath(x, y))
        tags.Add("path");
    }

    public override void SwapPrefabCollection(int x, int y,
      ref PrefabCollection collection)
    {
      if (!this.SwapPrefabs)
        return;

      if (isPath(x, y))
      {
        collection = this.InteriorPrefabs;
      }
    }

    void OnDrawGizmosSelected()
    {
      if (this.PathMap == null || this.Parent == null)
        return;

      Gizmos.matrix = this.transform.localToWorldMatrix;
      Gizmos.color = new Color(0f, 1f, 0f, .5f);

      for (int y = 0; y < this.Parent.CountY; ++y)
      {
        for (int x = 0; x < this.Parent.CountX; ++x)
        {
          if (isPath(x, y))
          {
            Gizmos.DrawWireCube(this.Parent.GetLocalPosition(x, y), Vector3.one);
          }
        }
      }
    }
  }
}
