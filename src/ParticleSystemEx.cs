/*
 * Wraps the attached particle system so callers can read whether it is emitting, a flag seeded
 * from playOnAwake on enable and set by Play and Stop.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemEx : MonoBehaviour
    {
        public bool IsEmitting { get; private set; }

        ParticleSystem attachedParticleSystem;

        void OnEnable()
        {
            attachedParticleSystem = GetComponent<ParticleSystem>();
            IsEmitting = attachedParticleSystem.playOnAwake;
        }

        public void Play()
        {
            attachedParticleSystem.Play();
            IsEmitting = true;
        }

        public void Stop()
        {
            attachedParticleSystem.Stop();
            IsEmitting = false;
        }
    }
}
