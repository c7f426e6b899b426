using UnityEngine;
using System;
using System.Collections.Generic;

namespace Skeletomb
{
    // recycles GameObject so Instantiate/Destroy isn't used
    // GameObjects are hidden and reused when Instantiate is called
	public class PoolManager : Singleton<PoolManager>
	{
		/// <summary>
		/// Keyed by source prefab. Each list holds only inactive instances waiting for reuse.
		/// </summary>
		Dictionary<GameObject, List<PooledInstance>> ObjectPools = new Dictionary<GameObject, List<PooledInstance>>();

		public bool IsPooled(GameObject Prefab)
		{
			return ObjectPools.ContainsKey(Prefab);
		}

		/// <summary>
		/// Order is not kept, because the last item fills the removed slot. Callers walk backwards
		/// so the moved item has already been visited.
		/// </summary>
		static void RemovePooledInstanceAt(List<PooledInstance> list, int index)
		{
			int last = list.Count - 1;
			//move the object to the end so we can remove it faster
			list[index] = list[list.Count - 1];
            //remove (which is faster now since its last)
            list.RemoveAt(last);
        }

        // use as a drop in replacement for GameObject.Instantiate which recycles objects instead of reallocating
        // for some reason Humble crashes in OSX standalone when I used Instantiate/Destroy too much
        public GameObject Instantiate(GameObject Prefab)
		{
			return Instantiate (Prefab, Vector3.zero, Quaternion.identity);
		}
		/// <summary>
		/// Only position, rotation and active state are reset. A reused instance stays parented
		/// under the pool manager and keeps any other state from its last use.
		/// </summary>
		public GameObject Instantiate(GameObject Prefab, Vector3 position, Quaternion rotation)
		{
			//null can happen if you reload scene and PrefabEntry is still stored in the value of ContainsKey
            //check for & remove null values
			//if PrefabEntry exists in list then we haven't instantiated it yet and can use that instead of instantiating a new one
			if (ObjectPools.ContainsKey(Prefab))
			{
				List<PooledInstance> list = ObjectPools[Prefab];
				// Destroyed instances are dropped first. Walking backwards means a swap only moves
				// items that were already checked.
				for (int i = list.Count-1; i >= 0; i--)
				{
					//same as comparing to null so slow path only occurs when object was destroyed so it used to work
					if (list[i].WasDestroyed())
					{
						RemovePooledInstanceAt(list, i);
					}
				}
                // Takes from the end, so removal never shifts other items.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    //take instance and remove from list
                    var item = list[i];
                    RemovePooledInstanceAt(list, i);

                    //pool can return null if the instance was destroyed after its no longer active *shrug
                    if (item != null)
                    {
                        //return previously instantiated PrefabEntry
                        var xform = item.transform;
                        xform.position = position;
                        xform.rotation = rotation;
                        // Follows the prefab's own active state, so an inactive prefab yields an
                        // inactive instance.
                        item.gameObject.SetActive(Prefab.activeSelf);
                        return item.gameObject;
                    }
                }
			}

			//create a new GameObject
			GameObject go = UnityEngine.Object.Instantiate(Prefab, position, rotation) as GameObject;
			//mark its prefab so we can return it to the pool
			var pooled = go.AddComponent<PooledInstance>();
			// This tag is what lets Destroy return the object to this pool instead of destroying
			// it.
			pooled.OriginalPrefab = Prefab;
			return go;
		}

        // add GameObject back into pool
        // PooledInstance must be added for the Pool code to work otherwise the GameObject gets destroyed as a regular Instantiate/Destroyed GameObject
        public void Destroy(GameObject go)
        {
            // Unity's null check also covers objects that are already destroyed.
            if (go == null)
            {
                return;
            }

            var pooled = go.GetComponent<PooledInstance>();
            if (pooled != null) {
                if (!ObjectPools.ContainsKey (pooled.OriginalPrefab)) {
                    ObjectPools.Add (pooled.OriginalPrefab, new List<PooledInstance> ());
                }
                var list = ObjectPools [pooled.OriginalPrefab];
                // Guards against a double Destroy, which would otherwise hand the same instance
                // out twice.
                if (!list.Contains (pooled)) {
                    list.Add (pooled);
                }

                go.SetActive (false);

                //set parent to pool manager so there aren't a lot of unparented gameobjects in hierarchy
                go.transform.SetParent(transform);
            } else {
                // Objects not created by this pool get a regular destroy.
                UnityEngine.Object.Destroy (go);
            }
        }
	}

    // marks an instantiated GameObejct as being part of a pool
	public class PooledInstance : MonoBehaviour
	{
		public GameObject OriginalPrefab;
	}
}
