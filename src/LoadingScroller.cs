/*
 * While enabled, publishes global shader time values and a progress value every frame, and zeroes
 * both on enable and on disable.
 */
using UnityEngine;

namespace Skeletomb
{
    public class LoadingScroller : MonoBehaviour
    {
        private void OnEnable()
        {
            ResetShaderValues();
        }

        private void OnDisable()
        {
            ResetShaderValues();
        }

        private void ResetShaderValues()
        {
            Shader.SetGlobalVector("_RealTime", Vector4.zero);
            Shader.SetGlobalFloat("_Progress", 0.0f);
        }

        private void Update()
        {
            var time = Time.realtimeSinceStartup;
            // Uses unscaled real time. For example, 40 s gives (2, 40, 80, 120).
            var realTime = new Vector4(time / 20.0f, time, time * 2.0f, time * 3.0f);
            Shader.SetGlobalVector("_RealTime", realTime);
            Shader.SetGlobalFloat("_Progress", Singleton<DialogManager>.Instance.Progress);
        }
    }
}
