/*
 * Snaps the object onto level geometry after the first physics step: it casts a two-unit ray
 * straight down from one unit above its position against the level mask and moves to the hit point
 * if there is one.
 */
using UnityEngine;
using System.Collections;

namespace Skeletomb
{
	public class PlaceOnGround: MonoBehaviour 
	{
		void Start()
		{
			StartCoroutine (PlaceOnGroundAfterPhysics());
		}

		IEnumerator PlaceOnGroundAfterPhysics()
		{
			yield return new WaitForFixedUpdate();
			Ray ray = new Ray (transform.position + Vector3.up, Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, 2f, Singleton<LayerManager>.Instance.LevelMask))
			{
				transform.position = hit.point;
			}
		}

	}

}
