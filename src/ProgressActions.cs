/*
 * Adds the given amount to the shared player progress score.
 */
using UnityEngine;

namespace Skeletomb
{
	public class ProgressActions : MonoBehaviour
	{
		public void Score(int score)
		{
			PlayerProgress.Instance.Score += score;
		}
	}
}
