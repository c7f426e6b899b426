using System;
using UnityEngine;

namespace Skeletomb
{
	// a spawn point (SpawnNow creates Prefab here, e.g. BoulderZone's boulders) and the game's way of creating prefab instances:
	// through the PoolManager when the prefab is pooled or always pooled
	public class Spawn : MonoBehaviour
	{
		public static event Action<GameObject, GameObject> GlobalOnSpawned;

		public GameObject Prefab;
		public ObjectEvent OnSpawned;

		public void SpawnNow()
		{
			GameObject instance = InstantiatePrefab( Prefab, GetSpawnParent( transform ), transform.position );
			OnSpawned.Invoke( instance );
		}

		public static GameObject InstantiatePrefab( GameObject prefab )
		{
			return InstantiatePrefab( prefab, null, prefab.transform.position );
		}

		public static GameObject InstantiatePrefab( GameObject prefab, Transform parent, Vector3 position )
		{
			Quaternion rotation = prefab.transform.rotation;
			PoolManager pool = PoolManager.Instance;
			GameObject instance = pool != null && ( pool.IsPooled( prefab ) || prefab.GetComponent<IAlwaysPool>() != null )
				? pool.Instantiate( prefab, position, rotation )
				: UnityEngine.Object.Instantiate( prefab, position, rotation ) as GameObject;
			if( parent != null )
				instance.transform.SetParent( parent, true );
			FireGlobalOnSpawned( prefab, instance );
			return instance;
		}

		// spawned things belong to the room (segment) the spawner is in, so they go when it is unloaded
		public static Transform GetSpawnParent( Transform spawner )
		{
			SegmentProperties segment = spawner.GetComponentInParent<SegmentProperties>();
			return segment != null ? segment.transform : spawner.parent;
		}

		public static void FireGlobalOnSpawned( GameObject prefab, GameObject instance )
		{
			if( GlobalOnSpawned != null )
				GlobalOnSpawned( prefab, instance );
		}
	}
}
