using UnityEngine;

namespace Skeletomb
{
	public class Drop_Unused : MonoBehaviour, INotBatchable
	{
		private MoveablePoint groundPoint = new MoveablePoint();
        
		/// <summary>
		/// Snaps the object to the ground point found below it. After that, LateUpdate keeps it
		/// riding along with whatever transform that point is latched to, if any.
		/// </summary>
		void OnEnable()
		{
			groundPoint.AutoLatch( transform.position );
			transform.position = groundPoint.WorldPosition;
		}

		void LateUpdate()
		{
			if( groundPoint.latchTransform == null )
				return;
			groundPoint.Update();
			transform.position = groundPoint.WorldPosition;
		}
	}
}
