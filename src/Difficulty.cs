/*
 * Holds two inspector-set integers, Points limited to 0–100 and MultiplierPoints limited to 0–10.
 */
using UnityEngine;
using Skeletomb;

namespace Skeletomb
{
	public class Difficulty : MonoBehaviour 
	{
        [Range(0, 100)]
        public int Points;
        [Range(0, 10)]
        public int MultiplierPoints;
		
	}
}
