/*
 * Adds AddTag to every cell whose x equals Column, whatever its y; an empty AddTag is still added.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Skeletomb
{
  public class SpawnGridTagColumn : SpawnGridExtension
  {
    [Range(0, 100)]
    public int Column;

    public string AddTag = string.Empty;

    public override void Tag(int x, int y,
      List<string> tags)
    {
      if (x == this.Column)
        tags.Add(this.AddTag);
    }
  }
}
