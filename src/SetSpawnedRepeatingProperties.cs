/*
 * Copies period and offset settings onto the first RepeatingEvent found on a passed GameObject or
 * its children.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class SetSpawnedRepeatingProperties : MonoBehaviour
    {
        [Range(0, 10)]
        public float Frequency;

        public Vector3 OffsetByPosition = Vector3.zero;
        public float Offset;

        public void SetProperties(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null) {
                RepeatingEvent repeatingEvent = gameObject.GetComponentInChildren<RepeatingEvent>();
                if (repeatingEvent != null) {
                    // A zero value means the setting is left as it is. RepeatingEvent reads these
                    // fields only in its Start, so this must run before that Start to take effect.
                    if (Frequency != 0) {
                        repeatingEvent.Frequency = Frequency;
                    }
                    if (Offset != 0) {
                        repeatingEvent.Offset = Offset;
                    }
                    if (OffsetByPosition != Vector3.zero) {
                        repeatingEvent.OffsetByPosition = OffsetByPosition;
                    }
                }
            }
        }
    }
}
