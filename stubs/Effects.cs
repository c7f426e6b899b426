// Stand-in for UnityEngine's effects (ParticleSystem, AudioSource, AudioClip, Animator): written from how src/ calls them.
// Plain: particles are a list that Emit fills and Simulate ages; audio keeps its state and a playing source's position moves with the frames; Animator records triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float size, lifetime;
			public Color32 color;
		}

		public bool playOnAwake = true;
		public float emissionRate = 10, startSpeed = 5, startSize = 1, startLifetime = 5;

		List<Particle> particles = new List<Particle>();
		float toEmit;

		public bool isPlaying { get; private set; }
		public float time { get; private set; }
		public int particleCount => particles.Count;

		void OnEnable()
		{
			if( playOnAwake )
				Play();
		}

		/// <summary>
		/// This only sets the flag, so particles come only from Emit or Simulate; Unity also emits
		/// while playing.
		/// </summary>
		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }

		public void Emit( Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color )
		{
			particles.Add( new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, color = color } );
		}

		// Fast-forwards t seconds, from the start when restart: particles move and age (dead ones go), and emissionRate * t new ones are born.
		public void Simulate( float t, bool withChildren = true, bool restart = true )
		{
			if( restart )
			{
				particles.Clear();
				time = toEmit = 0;
			}
			time += t;
			for( int i = particles.Count - 1; i >= 0; i-- )
			{
				Particle p = particles[ i ];
				p.position += p.velocity * t;
				p.lifetime -= t;
				if( p.lifetime > 0 )
					particles[ i ] = p;
				else
					particles.RemoveAt( i );
			}
			for( toEmit += emissionRate * t; toEmit >= 1; toEmit-- )
				Emit( transform.position, transform.forward * startSpeed, startSize, startLifetime, new Color32( 255, 255, 255, 255 ) );
		}

		public int GetParticles( Particle[] output )
		{
			int n = Math.Min( output.Length, particles.Count );
			particles.CopyTo( 0, output, 0, n );
			return n;
		}
	}

	public partial class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length => samples / (float)frequency;

		// Host side: Unity loads clips from assets; a test or the example makes one here.
		public AudioClip( string name, int samples, int frequency )
		{
			this.name = name;
			this.samples = samples;
			this.frequency = frequency;
		}
	}

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;

		[NonSerialized]
		public List<AudioClip> OneShots = new List<AudioClip>();

		public bool isPlaying { get; private set; }
		public int timeSamples { get; set; }

		public void Play() { isPlaying = true; }

		public void Stop()
		{
			isPlaying = false;
			timeSamples = 0;
		}

		/// <summary>
		/// This only records the clip and ignores volumeScale; Unity plays the clip.
		/// </summary>
		public void PlayOneShot( AudioClip clip, float volumeScale = 1 ) { OneShots.Add( clip ); }

		// The host's frame step: a playing source's position moves on by the frame's seconds, wrapping at the clip's end.
		internal static void Advance( float seconds )
		{
			// Pitch is ignored here, while in Unity the position moves at pitch times the normal
			// rate.
			foreach( AudioSource s in FindObjectsOfType<AudioSource>() )
				if( s.isPlaying && s.isActiveAndEnabled && s.clip != null && s.clip.samples > 0 )
					s.timeSamples = ( s.timeSamples + (int)Math.Round( s.clip.frequency * seconds ) ) % s.clip.samples;
		}
	}

	public partial class Animator : Behaviour
	{
		[NonSerialized]
		public List<string> Triggers = new List<string>();

		public void SetTrigger( string name ) { Triggers.Add( name ); }
	}
}
