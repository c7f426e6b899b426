/*
 * Moves the object each frame by Direction, in world units per second.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class Move : MonoBehaviour
    {
        public Vector3 Direction = Vector3.zero;

        void Update()
        {
            transform.position = transform.position + (Direction * Time.deltaTime);
        }
    }
}
