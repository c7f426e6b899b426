/*
 * Holds a damage type and a flag for damage on stay.
 */
using UnityEngine;
using Skeletomb.Common;

namespace Skeletomb
{
	public class DamageProperties : MonoBehaviour
	{
		public DamageTypes Type = DamageTypes.Default;
		public bool DamageOnStay = true;
	}
}
