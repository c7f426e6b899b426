using UnityEngine;

namespace Skeletomb
{
	// one component of type T in the scene, found on first use and found again once the cached one is destroyed
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if( instance == null )
					instance = FindObjectOfType<T>();
				return instance;
			}
		}
	}
}
