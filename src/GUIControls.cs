/*
 * Forwards each of four public direction callbacks to the matching quick-move call on the Player
 * singleton, so the callbacks can be wired to on-screen controls.
 */
using UnityEngine;

namespace Skeletomb
{
	public class GUIControls: MonoBehaviour 
    {


			
        public void OnLeft()
        {
			Singleton<Player>.Instance.QuickLeft ();

        }

        public void OnUp()
        {
			Singleton<Player>.Instance.QuickUp ();
        }

        public void OnRight()
        {
			Singleton<Player>.Instance.QuickRight ();
        }

        public void OnDown()
        {
			Singleton<Player>.Instance.QuickDown ();
        }



    }

}
