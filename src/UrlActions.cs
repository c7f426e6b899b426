/*
 * Opens the given URL through Application.OpenURL for event callers.
 */
using UnityEngine;

namespace Skeletomb
{
    public class UrlActions : MonoBehaviour
    {
        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }
}
