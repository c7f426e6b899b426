/*
 * Adds AddTag to every cell whose y equals Row, whatever its x, even when AddTag is empty.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Skeletomb
{
  public class SpawnGridTagRow : SpawnGridExtension
  {
    [Range(0, 100)]
    public int Row;

    public string AddTag = string.Empty;

    public override void Tag(int x, int y, 
      List<string> tags)
    {
      if (y == this.Row)
        tags.Add(this.AddTag);
    }
  }
}
