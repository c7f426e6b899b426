/*
 * Passes this object to Pool.Destroy when an event calls PoolNow.
 */
using UnityEngine;

namespace Skeletomb
{
    public class PoolActions : MonoBehaviour
    {
        public void PoolNow()
        {
            Pool.Destroy(this.gameObject);
        }
    }
}
