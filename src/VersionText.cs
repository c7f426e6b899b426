/*
 * On Awake, writes the localized Version label, a space and Application.version into this object's
 * Text, and does nothing if there is no Text.
 */
namespace Skeletomb {
    using UnityEngine;
    using UnityEngine.UI;

    public class VersionText : MonoBehaviour {
        private void Awake() {
            Text text = GetComponent<Text>();
            if (text != null) {
                text.text = Localization.Translate("Version", string.Empty) + string.Format(" {0}", Application.version);
            }
        }
    }
}
