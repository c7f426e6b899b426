using UnityEngine;

namespace Skeletomb
{
	/// <summary>
	/// Scene-wide holder of the Labyrinth mode sprite, reached through Singleton.
	/// </summary>
	public class IconManager : Singleton<IconManager>
	{
		public Sprite LabyrinthModeIcon;
	}
}
