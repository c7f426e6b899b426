/*
 * Heals the current player's character by the given amount when called from an event.
 */
using UnityEngine;

namespace Skeletomb
{
    public class PlayerActions : MonoBehaviour
    {
        public void HealPlayer(int Amount)
        {
            Player.Instance.Character.Health.Heal(Amount);
        }
    }
}
