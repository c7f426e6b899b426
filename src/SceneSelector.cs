namespace Skeletomb
{
	public class SceneSelector : Singleton<SceneSelector>
	{
		public enum Scenes
		{
			Game,
			Unlock
		}

		public Scenes CurrentScene { get; private set; }

		public void SetScene( Scenes scene )
		{
			CurrentScene = scene;
		}
	}
}
