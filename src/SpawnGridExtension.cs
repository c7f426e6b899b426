/*
 * Base for components that sit beside a SpawnGrid and hook into its generation: setup, per-cell
 * position offsets, prefab collection swaps, extra spawns and tags. Each hook does nothing unless
 * overridden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
  public class SpawnGridExtension : MonoBehaviour
  {
    private SpawnGrid parent;
    /// <summary>
    /// Finds the SpawnGrid on the same GameObject on first use, then reuses the cached reference.
    /// </summary>
    protected SpawnGrid Parent
    {
      get
      {
        if (this.parent == null)
          this.parent = GetComponent<SpawnGrid>();

        return this.parent;
      }
    }

    public virtual void Initialize()
    {

    }

    public virtual void OffsetPosition(
      int x, int y, ref Vector3 position)
    {

    }

    public virtual void SwapPrefabCollection(int x, int y,
      ref PrefabCollection collection)
    {

    }

    public virtual void SpawnAdditionalPrefabs(int x, int y)
    {

    }

    public virtual void Tag(int x, int y,
      List<string> tags)
    {

    }
  }
}
