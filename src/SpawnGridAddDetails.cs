/*
 * Spawns extra detail prefabs on a parent SpawnGrid's cells, using a PrefabMap sized to the grid
 * minus a margin on each side. For each cell it looks up the entry at the margin-shifted
 * coordinates, applies the optional required and forbidden tag filters, and spawns the entry's
 * prefab at the cell position plus Offset with the cell's rotation. Initialize must run first;
 * until then nothing spawns.
 */
using UnityEngine;

namespace Skeletomb
{
  public class SpawnGridAddDetails : SpawnGridExtension
  {
    public PrefabCollection Prefabs;
    public Vector3 Offset = Vector3.up;
    [Range(0, 5)]
    public int MarginX;
    [Range(0, 5)]
    public int MarginY;

    public string OnlyOnTags = string.Empty;
    public string NeverOnTags = string.Empty;

    private PrefabMap prefabMap;

    public override void Initialize()
    {
      // Example: with CountX 10 and MarginX 2 the map is 6 wide, so grid x 2 to 7 maps to entries
      // 0 to 5.
      prefabMap = new PrefabMap(
        this.Parent.CountX - this.MarginX * 2,
        this.Parent.CountY - this.MarginY * 2,
        this.Prefabs, new PrefabMap.GetOffsetFilter(this.Parent.GetLocalOffset));
    }

    public override void SpawnAdditionalPrefabs(int x, int y)
    {
      if (prefabMap == null)
        return;

      PrefabEntry prefabEntry = prefabMap.GetEntry(
        x - MarginX, y - MarginY);

      string[] onlyOnTags = this.Parent.ExplodeTags(this.OnlyOnTags);
      string[] neverOnTags = this.Parent.ExplodeTags(this.NeverOnTags);

      // ignore this position if the position is not tagged correctly.
      if (!string.IsNullOrEmpty(this.OnlyOnTags) && 
        !this.Parent.AllMatchAnyTag(prefabEntry, x, y, onlyOnTags))
      {
        // An empty OnlyOnTags skips this filter entirely; the same holds for NeverOnTags below.
        return;
      }

      // discard this predefined spawn if the position has an inappropriate tag.
      if (!string.IsNullOrEmpty(this.NeverOnTags) &&
        this.Parent.AnyMatchAnyTag(prefabEntry, x, y, neverOnTags))
      {
        return;
      }

      if (prefabEntry != null && prefabEntry.Prefab != null)
      {
        Vector3 localPosition = this.Parent.GetLocalPosition(x, y) + this.Offset;
        Quaternion localRotation = this.Parent.GetLocalRotation(x, y);

        this.Parent.SpawnNow(prefabEntry, localPosition, localRotation);
      }
    }
  }
}
