/*
 * Public methods that event callers can use to destroy this whole object or set its local scale.
 */
using UnityEngine;

namespace Skeletomb
{
    public class GameObjectActions : MonoBehaviour
    {
        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void SetLocalScale(Vector3 localScale)
        {
            transform.localScale = localScale;
        }
    }
}
