/*
 * Derives repeatable child seeds from a parent seed. It reseeds Unity's Random, skips ahead, and
 * restores the previous seed through a stack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
	public static class Chaos
	{
		private static Stack<int> randomSeedStack = new Stack<int>();

		private const int MaxSeed = 1000000;

		public static void FeedForward(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Random.Range(0, MaxSeed);
			}
		}

		/// <summary>
		/// E.g. GetSeed(42, 3) discards three draws after seeding 42 and returns the fourth, in 0
		/// to 999999.
		/// </summary>
		public static int GetSeed(int parentSeed, int childIndex)
		{
			PushSeed(parentSeed);

			FeedForward(childIndex);

			int seed = Random.Range(0, MaxSeed);

			PopSeed();

			return seed;
		}

		public static void PushSeed(int seed)
		{
			randomSeedStack.Push(Random.seed);

			Random.seed = seed;
		}

		public static void PopSeed()
		{
			Random.seed = randomSeedStack.Pop();
		}
	}
}
