using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Skeletomb.Tests
{
	// Every test starts from an empty scene, as when Unity opens a new one.
	public abstract class Scene : IDisposable
	{
		protected Scene()
		{
			Host.Reset();
			// Cleared so that values saved by an earlier test do not leak in.
			PlayerPrefs.DeleteAll();
		}

		public void Dispose()
		{
			Host.Reset();
		}
	}
}
