/*
 * Scene-wide holder of a progress value; Range limits it to 0..1 only in the inspector.
 */
using UnityEngine;

namespace Skeletomb
{
	public class DialogManager : Singleton<DialogManager>
	{
		[Range( 0, 1 )] public float Progress;
	}
}
