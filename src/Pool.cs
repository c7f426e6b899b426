using UnityEngine;

namespace Skeletomb
{
	public static class Pool
	{
		// returns the object to the PoolManager, or destroys it when there is none
		public static void Destroy( GameObject go )
		{
			if( PoolManager.Instance != null )
				PoolManager.Instance.Destroy( go );
			else
				Object.Destroy( go );
		}
	}
}
