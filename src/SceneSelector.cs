using UnityEngine;

namespace Skeletomb
{
	public class SceneSelector : Singleton<SceneSelector>
	{
		public enum Scenes
		{
			Game
		}

		// the engine loads the scene of that name
		public void SetScene( Scenes scene )
		{
			Application.LoadLevel( scene.ToString() );
		}
	}
}
