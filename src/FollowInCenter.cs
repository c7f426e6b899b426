/*
 * Each LateUpdate copies Target's world position to this object, with X forced to zero.
 */
using UnityEngine;

namespace Skeletomb
{
    public class FollowInCenter : MonoBehaviour
    {
        public Transform Target;

        private void LateUpdate()
        {
            var targetPos = Target.position;
            targetPos.x = 0.0f;
            transform.position = targetPos;
        }
    }
}
