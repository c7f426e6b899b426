/*
 * Four parameterless public methods that each invoke their own inspector event, skipping events
 * that are null. Anything able to call a public method by name can fire them.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SolvoRix
{
    public class AnimationEvents : MonoBehaviour
    {
        public UnityEvent OnEventA;
        public UnityEvent OnEventB;
        public UnityEvent OnEventC;
        public UnityEvent OnEventD;

        public void FireEventA()
        {
            if (OnEventA != null) {
                OnEventA.Invoke();
            }
        }

        public void FireEventB()
        {
            if (OnEventB != null) {
                OnEventB.Invoke();
            }
        }

        public void FireEventC()
        {
            if (OnEventC != null) {
                OnEventC.Invoke();
            }
        }

        public void FireEventD()
        {
            if (OnEventD != null) {
                OnEventD.Invoke();
            }
        }
    }
}
