/*
 * An empty component that requires a ParticleSystem on the same GameObject.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(ParticleSystem))]
    public class PlaybackParticles : MonoBehaviour
    {
    }
}
