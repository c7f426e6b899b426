/*
 * Raises an event with this object's transform when the component is destroyed.
 */
using UnityEngine;

namespace Skeletomb
{
    public class DestroyEvent : MonoBehaviour
    {
        public ComponentEvent _OnDestroy;

        void OnDestroy()
        {
            if (_OnDestroy != null) {
                _OnDestroy.Invoke(transform);
            }
        }
    }
}
