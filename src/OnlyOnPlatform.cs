/*
 * Deactivates its GameObject at start unless running on the chosen platform.
 */
using UnityEngine;

public class OnlyOnPlatform : MonoBehaviour
{
    public RuntimePlatform Platform;
    void Start()
    {
        gameObject.SetActive(Platform == Application.platform);
    }
}
