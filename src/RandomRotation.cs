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
      float inc = 360f / (float)Quantize;

      float r1 = RotateY ? Random.Range(0, Quantize) * inc : 0;
      float r2 = RotateX ? Random.Range(0, Quantize) * inc : 0;
      float r3 = RotateZ ? Random.Range(0, Quantize) * inc : 0;

      transform.Rotate(r2, r1, r3, Space.Self);
    }
  }
}
