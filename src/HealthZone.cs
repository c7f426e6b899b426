/*
 * Every Frequency seconds, damages or heals each Health component inside the zone by one point,
 * depending on Damage. The Zone<Health> base fills Touching from trigger events.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class HealthZone : Zone<Health>
    {
        private float timer = 0;

        [RangeAttribute(0.1f, 5f)]
        public float Frequency = 1f;

        public bool Damage = false;

        void Update()
        {
            timer += Time.deltaTime;
            if (timer >= Frequency)
            {
                timer = 0;
                // The tick timer is shared by the whole zone, so a target that enters just before
                // a tick is affected almost at once.
                foreach (var health in this.Touching)
                {
                    if (this.Damage)
                    {
                        health.Damage(1);
                    }
                    else
                    {
                        health.Heal(1);
                    }
                }
            }
        }
    }
}
