/*
 * Records this particle system's emission to the replay manager as a particle count and a world
 * matrix, and turns Toggle on and off as the component is enabled and disabled.
 */
using UnityEngine;

namespace Skeletomb
{
	public class ParticleSystemReplayTracker : ReplayTrackerBase
	{
		
		/// <summary>
		/// When this is set, the replay plays back this system instead of the attached one.
		/// </summary>
		[System.NonSerialized] 
		public ParticleSystem prefabParticleSystem;
		
		private ParticleSystem attachedParticleSystem;
		private ParticleSystemEx attachedParticleSystemEx;
		private Transform attachedTransform;
		
		[Multiline(10)]
		public string DebugRecording = string.Empty;
		
		private void Awake()
		{
			attachedParticleSystem = GetComponent<ParticleSystem>();
			attachedParticleSystemEx = GetComponent<ParticleSystemEx>();
			attachedTransform = transform;
		}
		
		protected override void OnRecord()
		{
			if ((attachedParticleSystem != null) && attachedParticleSystem.isPlaying)
			{
				// Without a ParticleSystemEx, a playing system always records.
				if ((attachedParticleSystemEx == null) || attachedParticleSystemEx.IsEmitting)
				{
					Matrix4x4 worldMatrix = Matrix4x4.TRS(attachedTransform.position, attachedTransform.rotation, attachedTransform.localScale);
					// Adding Random.value before truncating rounds the fractional count up at
					// random, so low rates still emit over time: at 30 per second and a deltaTime
					// of 0.02, the expected 0.6 gives 1 on about 60% of frames.
					Singleton<ReplayManager>.Instance.RecordParticles(prefabParticleSystem != null ? prefabParticleSystem : attachedParticleSystem, (int)(attachedParticleSystem.emissionRate * Time.deltaTime + Random.value), ref worldMatrix);
				}
			}
		}
		
		void OnEnable()
		{
			Toggle = true;
		}
		
		void OnDisable()
		{
			Toggle = false;
		}
	}
}
