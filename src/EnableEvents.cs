/*
 * Raises one event with this object's transform when the component is enabled, and another when it
 * is disabled.
 */
using UnityEngine;

namespace Skeletomb
{
    public class EnableEvents : MonoBehaviour
    {
        public ComponentEvent _OnEnable;
        public ComponentEvent _OnDisable;

        void OnEnable()
        {
            if (_OnEnable != null) {
                _OnEnable.Invoke(transform);
            }
        }

        void OnDisable()
        {
            if (_OnDisable != null) {
                _OnDisable.Invoke(transform);
            }
        }
    }
}
