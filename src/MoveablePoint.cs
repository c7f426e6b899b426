/*
 * Keeps a point in the local space of a transform it is latched to, so the point follows that
 * transform as it moves. Update turns the stored position back into world space and records how
 * far it moved. Without a latch, the local and world positions are the same.
 */
using UnityEngine;

namespace Skeletomb
{
	public class MoveablePoint
	{
		public Transform latchTransform;
		private Vector3 localPosition = Vector3.zero;
		private Vector3 worldPosition = Vector3.zero;
		private int lastUpdateFrame = -1;
		private Vector3 movementDelta = Vector3.zero;

		public Vector3 WorldPosition { get { return worldPosition; } }

		public Vector3 MovementDelta
		{
			get
			{
				// Updates lazily, at most once per frame, so several reads in one frame return the
				// same delta.
				if( UnityEngine.Time.frameCount != lastUpdateFrame )
				{
					Update();
					lastUpdateFrame = UnityEngine.Time.frameCount;
				}
				return movementDelta;
			}
		}

		public void Reset()
		{
			latchTransform = null;
			localPosition = Vector3.zero;
			worldPosition = Vector3.zero;
		}
        
		public void AutoLatch( Vector3 newWorldPosition )
		{
			// Casts from 1 unit above the position down a distance of 2, so it finds level
			// geometry within 1 unit above or below.
			Ray ray = new Ray( newWorldPosition + Vector3.up, Vector3.down );
			RaycastHit hit;
			if( Physics.Raycast( ray, out hit, 2.0f, Singleton<LayerManager>.Instance.LevelMask ) == true )
			{
				Latch( hit.transform, hit.point );
			}
			else
			{
				// With nothing below, the point stays unlatched at the given position.
				Latch( null, newWorldPosition );
			}
        }

		public void Latch( Transform newLatchTransform, Vector3 newLatchWorldPosition )
		{
			latchTransform = newLatchTransform;
			worldPosition = newLatchWorldPosition;
			// The local position is taken in the latch's space, so later moves of that transform
			// carry the point along.
			localPosition = latchTransform ? latchTransform.InverseTransformPoint( newLatchWorldPosition ) : newLatchWorldPosition;
		}

		public void Quantize()
		{
			worldPosition = Grid.Quantize( worldPosition, latchTransform );
			// The local position is derived again so the snapped world position survives the next
			// Update.
			localPosition = latchTransform ? latchTransform.InverseTransformPoint( worldPosition ) : worldPosition;
		}

		Vector3 GetWorldPosition()
		{
			return latchTransform ? latchTransform.TransformPoint( localPosition ) : localPosition;
		}

		public void Update()
		{
			Vector3 newPosition = GetWorldPosition();
			// The delta is the distance the latch transform carried the point since the last
			// Update.
			Vector3 delta = newPosition - worldPosition;
			worldPosition = newPosition;

			movementDelta = delta;
		}
	}
}
