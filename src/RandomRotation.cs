/*
 * Rotates the object once on wake by a random multiple of 360/Quantize degrees about each enabled
 * local axis.
 */
using UnityEngine;

namespace Skeletomb
{
  public class RandomRotation : MonoBehaviour
  {
    public bool RotateX;
    public bool RotateZ;
    public bool RotateY = true;

    [Range(1, 64)]
    public int Quantize = 4;

    void Awake()
    {
      // With Quantize 4, inc is 90, so each enabled axis gets 0, 90, 180 or 270 degrees.
      float inc = 360f / Quantize;

      float yAngle = RotateY ? Random.Range(0, Quantize) * inc : 0;
      float xAngle = RotateX ? Random.Range(0, Quantize) * inc : 0;
      float zAngle = RotateZ ? Random.Range(0, Quantize) * inc : 0;

      transform.Rotate(xAngle, yAngle, zAngle, Space.Self);
    }
  }
}
