/*
 * Each recorded frame is a list of Records. Meshes and particle systems add to the list for the
 * current Time.frameCount, and LateUpdate opens that frame's list and asks every tracker to
 * record. Only the last 600 frames are kept, with the oldest dropped first. Recording pauses while
 * ThisGame.PreventRecording is set and runs when there is no ThisGame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Skeletomb
{
	// records what is drawn each frame (meshes and particles) so the run can be replayed
	public class ReplayManager : Singleton<ReplayManager>
	{
		public class Record
		{
			public Object Source;
			public Material Material;
			public Matrix4x4 Matrix;
			public ShadowCastingMode ShadowCastingMode;
			public ParticleSystem.Particle[] Particles;
			public int ParticleCount;
		}

		const int MaxFrames = 600;

		public readonly List<List<Record>> Frames = new List<List<Record>>();

		/// <summary>
		/// -1 matches no real frame number, so the first call always starts a new list.
		/// </summary>
		int currentFrameCount = -1;

		public static float TimeSinceLevelLoad
		{
			get { return Time.timeSinceLevelLoad; }
		}

		bool IsRecording
		{
			get
			{
				ThisGame game = Singleton<ThisGame>.Instance;
				return game == null || !game.PreventRecording;
			}
		}

		List<Record> CurrentFrame()
		{
			// A new list starts whenever the frame number changes. The Count check also covers the
			// public Frames list being emptied from outside.
			if( currentFrameCount != Time.frameCount || Frames.Count == 0 )
			{
				currentFrameCount = Time.frameCount;
				Frames.Add( new List<Record>() );
				// Removing index 0 shifts the whole list, which happens once per new frame after
				// the 600 cap is reached.
				if( Frames.Count > MaxFrames )
					Frames.RemoveAt( 0 );
			}
			return Frames[ Frames.Count - 1 ];
		}

		void LateUpdate()
		{
			if( !IsRecording )
				return;
			// Opening the frame here gives each recorded frame a list, even an empty one, before
			// the trackers add to it.
			CurrentFrame();
			ReplayTrackerBase.RecordAll();
		}

		public void RecordMesh( Mesh mesh, Material material, ref Matrix4x4 matrix, ShadowCastingMode shadowCastingMode )
		{
			if( IsRecording )
				CurrentFrame().Add( new Record { Source = mesh, Material = material, Matrix = matrix, ShadowCastingMode = shadowCastingMode } );
		}

		public void RecordParticles( ParticleSystem particleSystem, ParticleSystem.Particle[] particles, ref Matrix4x4 matrix )
		{
			if( IsRecording )
				CurrentFrame().Add( new Record { Source = particleSystem, Matrix = matrix, Particles = particles, ParticleCount = particles.Length } );
		}

		public void RecordParticles( ParticleSystem particleSystem, int count, ref Matrix4x4 matrix )
		{
			// This overload stores only a count, with no particle data, and skips systems with no
			// particles.
			if( IsRecording && count > 0 )
				CurrentFrame().Add( new Record { Source = particleSystem, Matrix = matrix, ParticleCount = count } );
		}
	}
}
