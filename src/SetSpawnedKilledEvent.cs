/*
 * Given a GameObject with a Character, makes that character's kill event also raise this object's
 * OnKilled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb
{
    public class SetSpawnedKilledEvent : MonoBehaviour
    {
        public UnityEvent OnKilled;

        public void SetupCharacter(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null) {
                Character character = gameObject.GetComponent<Character>();
                if (character != null) {
                    // Each call adds a further listener, so setting up the same character twice
                    // raises OnKilled twice per kill.
                    character.Health.OnKill.AddListener(() => {
                        if (OnKilled != null) {
                            OnKilled.Invoke();
                        }
                    });
                }
            }
        }
    }
}
