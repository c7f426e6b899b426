/*
 * Empty marker component; segments use its transform as a snapping point.
 */
using UnityEngine;

namespace Skeletomb
{
  public class RoomConnector : MonoBehaviour
  {
  }
}
