/*
 * Pushes idle creatures standing in this zone along a fixed direction on a timer. The
 * Zone<Creature> base fills Touching from trigger events. Every Frequency seconds, Update has each
 * idle creature's character face Direction, finish the turn at once and take an automatic action
 * that way.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class BaddiePushZone : Zone<Creature>
    {
        private float timer = 0;

        [RangeAttribute(0.1f, 5f)]
        public float Frequency = 1f;

        public Vector3 Direction = Vector3.back;

        void Update()
        {
            timer += Time.deltaTime;
            if (timer >= Frequency)
            {
                // Resetting to zero rather than subtracting Frequency drops any overshoot, so each
                // tick lands slightly after an exact period.
                timer = 0;

                for (int i = 0, c = this.Touching.Count; i < c; ++i)
                {
                    var creature = this.Touching[i];

                    // Only idle characters are pushed, so a creature already moving or acting
                    // waits for a later tick.
                    if (creature.Character.State == Character.States.Idle)
                    {
                        creature.Character.Turn(Direction);
                        creature.Character.CompleteTurn();
                        creature.Character.AutoAction(Direction);
                        creature.Character.ClearDoubleMove();
                    }
                }
            }
        }
    }
}
