/*
 * Generic trigger zone that keeps a list of the components of type T currently inside it. Trigger
 * enter and exit add or remove an entry and call the virtual OnTouchEnter and OnTouchExit, which
 * subclasses override. Disabling the zone releases every entry with isDisabling set.
 */
using System.Collections.Generic;
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class Zone<T> : MonoBehaviour where T : UnityEngine.Component
    {
        /// <summary>
        /// Kept out of serialization, so it reflects only live trigger contacts.
        /// </summary>
        [System.NonSerialized]
        public List<T> Touching = new List<T>();

        void OnDisable()
        {
            // Walks backward because Unhook removes the current entry, which would shift later
            // entries under a forward loop.
            for (int i = Touching.Count - 1; i >= 0; --i)
            {
                Unhook(Touching[i], true);
            }
        }

        public virtual void OnTouchEnter(T component)
        {
        }

        void Hook(T component)
        {
            // Because of the duplicate check, a component whose object has several colliders in
            // the zone is added once, and the first exit from any of those colliders removes it.
            if (!this.Touching.Contains(component))
            {
                this.Touching.Add(component);
                OnTouchEnter(component);
            }
        }

        public virtual void OnTouchExit(T component, bool isDisabling)
        {
        }

        void Unhook(T component, bool isDisabling)
        {
            if (this.Touching.Contains(component))
            {
                this.Touching.Remove(component);
                OnTouchExit(component, isDisabling);
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            // Only the collider's own GameObject is searched, so a T on a parent of the collider
            // is not found.
            T component = collider.GetComponent<T>();
            if (component != null)
            {
                Hook(component);
            }
        }

        void OnTriggerExit(Collider collider)
        {
            T component = collider.GetComponent<T>();
            if (component != null)
            {
                Unhook(component, false);
            }
        }
    }
}
