/*
 * Scene-wide holder of the CameraFader; Door sets a splash sprite on it during special
 * transitions.
 */
namespace Skeletomb
{
	public class FadeManager : Singleton<FadeManager>
	{
		public CameraFader CameraFader;
	}
}
