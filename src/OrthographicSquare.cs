/*
 * Sizes an orthographic camera so its shorter half-extent equals OrthographicSize, recomputed
 * every LateUpdate and also in edit mode.
 */
using UnityEngine;
using System;

namespace Skeletomb
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class OrthographicSquare : MonoBehaviour
    {
        private Camera orthoCamera;
        [Range(0.1F, 100)]
        public float OrthographicSize = 10;

        void OnEnable()
        {
            orthoCamera = GetComponent<Camera>();
        }

        public void RefreshValues()
        {
            float aspectRatio = (float)orthoCamera.pixelWidth / (float)orthoCamera.pixelHeight;
            // For example, at 1080x1920 the aspect is 0.5625, so the size becomes 10/0.5625 ≈ 17.8
            // and the half-width stays 10.
            var targetOrthoSize = aspectRatio >= 1 ? OrthographicSize : OrthographicSize / aspectRatio;
            if (orthoCamera.orthographicSize != targetOrthoSize)
            {
                orthoCamera.orthographicSize = targetOrthoSize;
            }
        }

        void LateUpdate()
        {
            RefreshValues();
        }
    }
}
