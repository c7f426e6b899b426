using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class DelayedEvent : MonoBehaviour
    {
        public bool Realtime;
        public UnityEvent OnComplete;

        void InvokeNow()
        {
            if (OnComplete != null) {
                OnComplete.Invoke();
            }
        }

        void OnDisable()
        {
            // Cancel any pending invokes that might otherwise be triggered after the object is turned off
            CancelInvoke();
        }

        public void InvokeDelayed(float delay)
        {
            if (OnComplete != null) {
                if (Realtime) {
                    this.RunDelayed(InvokeNow, delay, true);
                }
                else {
                    // The string must match InvokeNow's name; renaming the method silently breaks
                    // this path, which Time.timeScale affects.
                    Invoke("InvokeNow", delay);
                }
            }
        }
    }
}
