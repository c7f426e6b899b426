/*
 * On Start, runs the particle system ahead for SimulatedDuration seconds in ten equal steps and
 * then plays it, so it begins already populated.
 */
using UnityEngine;

namespace Skeletomb
{
	[RequireComponent(typeof(ParticleSystem))]
	public class WarmupParticles: MonoBehaviour {
		[Range(1f, 5f)]
		public float SimulatedDuration = 2f;

		void Start()
		{
			ParticleSystem particle = GetComponent<ParticleSystem>();
			if (particle != null)
			{
				// With restart false the steps accumulate; e.g. the default 2 seconds runs as ten
				// 0.2-second steps.
				for (int i = 0; i < 10; i++)
					particle.Simulate(this.SimulatedDuration/10f, true, false);
				particle.Play();
			}
		}
	}
}
