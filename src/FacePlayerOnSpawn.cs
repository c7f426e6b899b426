/*
 * On Awake, turns the object to face the player horizontally, ignoring any height difference.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class FacePlayerOnSpawn : MonoBehaviour
    {
        void Awake()
        {
            var vectorToTarget = Player.Instance.transform.position - transform.position;
            vectorToTarget.y = 0;
            vectorToTarget.Normalize();

            // If the player is straight above or below, the flattened vector is zero and the
            // rotation is left alone.
            if (vectorToTarget != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(vectorToTarget);
            }
        }
    }
}
