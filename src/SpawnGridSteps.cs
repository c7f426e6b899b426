/*
 * Offsets each cell's spawn position linearly with its distance from (StartX, StartY), so rows or
 * columns form steps or slopes. Each axis of the offset is a weighted sum of the cell's x and y,
 * optionally capped. Initialize can build a random path map that flattens row pairs off the path.
 * It can also derive the per-step slope from the current room's height change over its length.
 */
using UnityEngine;

namespace Skeletomb
{
  public class SpawnGridSteps : SpawnGridExtension
  {
    public int StartX;
    public int StartY;

    public Vector2 StepOffsetX = Vector2.zero;
    public Vector2 StepOffsetY = Vector2.zero;
    public Vector2 StepOffsetZ = Vector2.zero;

    public bool RandomizeSteps;

    public Vector3 ClampOffset = Vector2.zero;

    private bool[,] randomStepMap;

    public bool RoomHeightSetsStepZX;
    public bool RoomHeightSetsStepYY;

    public override void OffsetPosition(int x, int y,
      ref Vector3 position)
    {
      // Cells before the start count as 0 and get no offset.
      x = Mathf.Max(0, x - StartX);
      y = Mathf.Max(0, y - StartY);

      if (RandomizeSteps)
      {
        // Off the path, y rounds down to even, so rows 2k and 2k+1 share a height; row 5 is
        // treated as row 4.
        if (randomStepMap != null && !randomStepMap[x, y])
          y = (y / 2) * 2;
      }

      // Example: StepOffsetY (0, 0.5) at shifted y 3 gives offsetY 1.5.
      float offsetX = this.StepOffsetX.x * x + this.StepOffsetX.y * y;
      float offsetY = this.StepOffsetY.x * x + this.StepOffsetY.y * y;
      float offsetZ = this.StepOffsetZ.x * x + this.StepOffsetZ.y * y;

      // A positive clamp caps the offset from above, a negative one caps it from below, and zero
      // leaves it unclamped.
      if (this.ClampOffset.x > 0f)
        offsetX = Mathf.Min(offsetX, this.ClampOffset.x);
      else if (this.ClampOffset.x < 0f)
        offsetX = Mathf.Max(offsetX, this.ClampOffset.x);

      if (this.ClampOffset.y > 0f)
        offsetY = Mathf.Min(offsetY, this.ClampOffset.y);
      else if (this.ClampOffset.y < 0f)
        offsetY = Mathf.Max(offsetY, this.ClampOffset.y);

      if (this.ClampOffset.z > 0f)
        offsetZ = Mathf.Min(offsetZ, this.ClampOffset.z);
      else if (this.ClampOffset.z < 0f)
        offsetZ = Mathf.Max(offsetZ, this.ClampOffset.z);

      position += new Vector3(
        offsetX,
        offsetY,
        offsetZ);
    }

    public override void Initialize()
    {
      if (RandomizeSteps)
      {
        // BuildMap keeps the start column 5 within the grid width, clamping it to countX-2.
        randomStepMap = SpawnGridPath.BuildMap(
          this.Parent.CountX, this.Parent.CountY, 4, 5);
      }

      if (this.RoomHeightSetsStepZX || this.RoomHeightSetsStepYY)
      {
        WorldBuilderSegment currentRoom = WorldBuilderSegment.Current;

        if (currentRoom != null && currentRoom.InstanceProperties != null)
        {
          int length = Mathf.RoundToInt(currentRoom.InstanceProperties.Exit.transform.position.z -
            currentRoom.InstanceProperties.Entrance.transform.position.z);

          float height = currentRoom.InstanceProperties.Exit.transform.position.y -
            currentRoom.InstanceProperties.Entrance.transform.position.y;

          // Spreads the room's height change over length-1 steps: an Exit 2 units higher over a
          // length of 5 gives 0.5 per step.
          float c = height / (length - 1);

          if (this.RoomHeightSetsStepYY)
            this.StepOffsetY.y = c;

          if (this.RoomHeightSetsStepZX)
            this.StepOffsetZ.x = c;
        }
      }
    }
  }
}
