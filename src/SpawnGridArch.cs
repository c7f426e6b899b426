/*
 * Clears cells outside a ring band centred at the grid's bottom middle, leaving an arch Thickness
 * wide at distance Radius.
 */
using UnityEngine;

namespace Skeletomb
{
  public class SpawnGridArch : SpawnGridExtension
  {
    [Range(1, 10)]
    public float Radius = 5f;

    [Range(1, 10)]
    public float Thickness = 1f;

    public override void SwapPrefabCollection(int x, int y,
      ref PrefabCollection collection)
    {
      // Measures from the cell centre. With CountX 10, cell (7,2) gives (7.5,2.5)-(5,0) =
      // (2.5,2.5), a radius of about 3.54.
      Vector2 localPoint = new Vector2(x + 0.5f, y + 0.5f) -
        new Vector2(this.Parent.CountX / 2f, 0);

      float radius = localPoint.magnitude;
      float distance = Mathf.Abs(radius - this.Radius);

      if (distance > this.Thickness / 2f)
      {
        collection = null;
      }
    }
  }
}
