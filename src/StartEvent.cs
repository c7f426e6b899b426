/*
 * Raises an event with this object's transform once, in Start.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class StartEvent : MonoBehaviour
    {
        public ComponentEvent _Start;

        void Start()
        {
            if (_Start != null) {
                _Start.Invoke(transform);
            }
        }
    }
}
