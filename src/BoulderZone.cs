/*
 * Spawns a boulder from a child Spawn at a random x lane every Frequency seconds while the player
 * is far enough short of the zone along z. OnEnable finds the Spawn if none is assigned and tries
 * a spawn at once. Update retries each time the timer reaches Frequency.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
    public class BoulderZone : MonoBehaviour
    {
        [RangeAttribute(1f, 5)]
        public float PlayerCutoffRange = 3;

        [RangeAttribute(1f, 10)]
        public float Frequency = 4f;

        [RangeAttribute(0, 10)]
        public int Range = 5;

        public Spawn Spawner;

        private float timer = 0;

        void OnEnable()
        {
            if (Spawner == null)
            {
                Spawner = GetComponentInChildren<Spawn>();
            }
            SpawnNow();
        }

        private void SpawnNow()
        {
            // Spawning stops once the player gets within PlayerCutoffRange of the zone: with zone
            // z 10, cutoff 3 and player z 7.5, 10.5 > 10, so nothing spawns. The timer is not
            // reset here, so Update tries again every frame after that.
            if (Player.Instance.transform.position.z + this.PlayerCutoffRange > this.transform.position.z)
            {
                return;
            }

            var position = Spawner.transform.position;
            // The integer overload of Random.Range excludes its max, so Range 5 picks x from -5 to
            // 5 inclusive.
            position.x = Random.Range(-Range, Range + 1);
            Spawner.transform.position = position;
            Spawner.SpawnNow();
            this.timer = 0;
        }

        void Update()
        {
            timer += Time.deltaTime;
            if (timer >= Frequency)
            {
                SpawnNow();
            }
        }
    }
}
