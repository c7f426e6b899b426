/*
 * Renders a camera's view off-screen into textures. Capture clones the given camera onto a
 * temporary camera that renders into a render texture, waits a few frames, then reads the pixels
 * into a Texture2D for a callback. CaptureSequence runs a transition callback every frame and
 * cycles five render textures, so each frame is read back five callbacks after it was rendered. It
 * stops when the requested frame count has been read or the transition ends. Only the latest
 * sequence is tracked for cancelling.
 */
using UnityEngine;

namespace Skeletomb
{
    [System.Serializable]
    public struct ScreenshotResolution
    {
        public int Width;
        public int Height;

        public ScreenshotResolution(int Width, int Height)
        {
            this.Width = Width;
            this.Height = Height;
        }

        public static readonly ScreenshotResolution Blank = new ScreenshotResolution(0, 0);

        public bool IsBlank
        {
            // Either dimension at zero or below counts as blank, e.g. 0x1080.
            get { return Width <= 0 || Height <= 0; }
        }

        public float Aspect
        {
            // Width over height, e.g. 1920x1080 gives about 1.78; blank sizes give 1, so callers
            // never divide by zero.
            get { return IsBlank ? 1 : (float) Width/(float) Height; }
        }

        public void Swap()
        {
            int tmp = Width;
            Width = Height;
            Height = tmp;
        }

        /// <summary>
        /// Scales both dimensions by multiplier, e.g. 320x180 times 3 gives 960x540.
        /// </summary>
        public ScreenshotResolution ResolutionFromMinDimension(int multiplier)
        {
            var newRes = new ScreenshotResolution();
            newRes.Width = Width * multiplier;
            newRes.Height = Height * multiplier;
            return newRes;
        }

        public ScreenshotResolution DividedBy(int divisor)
        {
            // Integer division truncates, e.g. 1921x1081 divided by 2 gives 960x540; a divisor of
            // zero throws DivideByZeroException.
            return new ScreenshotResolution(Width / divisor, Height / divisor);
        }
    }

    public static class CaptureScreenshot
    {
        /// <summary>
        /// Creates the temporary camera object on the first call, or reuses the one passed by ref.
        /// It matches that camera's transform, camera settings and CameraEffects to cam, then
        /// points it at rt with rt's aspect and the given orthographic square size.
        /// </summary>
        private static void SetupCaptureCamera(Camera cam, RenderTexture rt, float squareSize, ref Camera tempCamera)
        {
            //Copy the settings of the main camera
            var effects = cam.GetComponent<CameraEffects>();

            var go = tempCamera != null ? tempCamera.gameObject : new GameObject("Temp Camera");

            go.transform.position = cam.transform.position;
            go.transform.rotation = cam.transform.rotation;

            if (tempCamera == null)
            {
                tempCamera = go.AddComponent<Camera>();
            }

            var square = go.GetComponent<OrthographicSquare>();
            if (square == null)
            {
                square = go.AddComponent<OrthographicSquare>();
            }

            var newEffects = go.GetComponent<CameraEffects>();
            if (newEffects == null)
            {
                newEffects = go.AddComponent<CameraEffects>();
            }

            newEffects.CopyFrom(effects);

            // Camera.CopyFrom also copies cam's aspect and target texture, so the overrides below
            // must come after it.
            tempCamera.CopyFrom(cam);

            var res = new ScreenshotResolution(rt.width, rt.height);

            tempCamera.aspect = res.Aspect;
            square.OrthographicSize = squareSize;
            square.RefreshValues();
            tempCamera.targetTexture = rt;
        }

        public static void Capture(ScreenshotHandler onScreenshot, Camera cam, float squareSize, ScreenshotResolution resolution)
        {
            // A blank resolution reports null at once without creating anything.
            if (resolution.Width <= 0 || resolution.Height <= 0)
            {
                if (onScreenshot != null) onScreenshot(null);
                return;
            }

            //Setup a render texture the source camera can render into
            var rt = new RenderTexture(resolution.Width, resolution.Height, 24, RenderTextureFormat.ARGB32);
            if (rt != null)
            {
                Camera tempCamera = null;
                SetupCaptureCamera(cam, rt, squareSize, ref tempCamera);

                // The wait lets the temporary camera render into rt before the pixels are read.
                tempCamera.RunAfterFrames(() =>
                {
                    //Render the final texture
                    RenderTexture.active = rt;
                    var tex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, true);
                    tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
                    RenderTexture.active = null;
                    // The render texture and camera are freed before the callback; the Texture2D
                    // goes to the callback, which owns it from here.
                    rt.Release();
                    UnityEngine.Object.Destroy(rt);
                    UnityEngine.Object.Destroy(tempCamera.gameObject);

                    if (onScreenshot != null) onScreenshot(tex);
                }, 3);
            }
            else
            {
                if (onScreenshot != null) onScreenshot(null);
            }
        }

        /// <summary>
        /// Transition of the running sequence, set on each callback and cleared when the sequence
        /// ends or is cancelled.
        /// </summary>
        private static TransitionInstance currentCaptureSequenceTransition = null;

        public static void CancelCaptureSequence()
        {
            if (currentCaptureSequenceTransition != null)
            {
                // CompleteNow ends the transition; the sequence callback reports false once it
                // sees IsComplete.
                currentCaptureSequenceTransition.CompleteNow();
                currentCaptureSequenceTransition = null;
            }
        }

        public static void CaptureSequence(ScreenshotSequenceWriteFrameHandler onWriteFrame, ScreenshotSequenceReadFrameHandler onReadFrame, BoolHandler onComplete, Camera cam, ScreenshotResolution resolution, int totalFrames)
        {
            if (resolution.Width <= 0 || resolution.Height <= 0)
            {
                if (onComplete != null) onComplete(false);
                return;
            }
            // Ring buffer: a frame rendered into slot writeFrame mod 5 is read back when that slot
            // comes round again.
            int maxRenderTextures = 5;
            RenderTexture[] renderTextures = new RenderTexture[maxRenderTextures];
            Camera tempCamera = null;

            bool success = true;
            for (int i = 0; i < maxRenderTextures; i++)
            {
                renderTextures[i] = new RenderTexture(resolution.Width, resolution.Height, 24, RenderTextureFormat.ARGB32);
                if (renderTextures[i] == null)
                    success = false;
            }

            if (success)
            {
                int writeFrame = 0;
                // Callbacks up to and including the next frame are skipped.
                int startFrameCount = Time.frameCount + 1;

                cam.GetComponent<OrthographicSquare>().BeginTransition(t =>
                {
                    currentCaptureSequenceTransition = t;

                    if (Time.frameCount <= startFrameCount)
                    {
                        return;
                    }

                    // With 5 textures, writeFrame 0 to 4 only render, because readFrame is
                    // negative. At writeFrame 5, slot 0 is read as frame 0 and then reused to
                    // render frame 5.
                    int readFrame = writeFrame - maxRenderTextures;
                    int idx = writeFrame % maxRenderTextures;
                    RenderTexture rt = renderTextures[idx];

                    if (readFrame >= 0)
                    {
                        //Render the to texture
                        RenderTexture.active = rt;
                        var tex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
                        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0, false);
                        RenderTexture.active = null;

                        if (onReadFrame != null) onReadFrame(tex, readFrame);

                        UnityEngine.Object.Destroy(tex);
                    }

                    // onWriteFrame can pose the camera for the frame index. The index is clamped,
                    // so writes past totalFrames - 1 repeat the last index while the buffer
                    // drains.
                    SetupCaptureCamera(cam, rt, 1, ref tempCamera);

                    if (onWriteFrame != null)
                    {
                        onWriteFrame(tempCamera, Mathf.Min(writeFrame, totalFrames - 1));
                    }

                    // With totalFrames 10 this ends at writeFrame 14, when frame 9 is read.
                    // Success is true only when the frame count, not the transition, ended it.
                    if (t.IsComplete || readFrame >= totalFrames - 1)
                    {
                        //no more frames
                        if (onComplete != null) onComplete(!t.IsComplete);

                        //tidy up
                        if (tempCamera != null) UnityEngine.Object.Destroy(tempCamera.gameObject);

                        foreach (var _rt in renderTextures)
                        {
                            if (_rt != null)
                            {
                                _rt.Release();
                                UnityEngine.Object.Destroy(_rt);
                            }
                        }

                        t.Kill();
                        currentCaptureSequenceTransition = null;

                    }

                    writeFrame++;
                },
                99999,
                true);
            }
            else
            {
                // Creation failed, so whatever was made is freed and false is reported.
                foreach (var rt in renderTextures)
                {
                    if (rt != null) UnityEngine.Object.Destroy(rt);
                }

                if (onComplete != null) onComplete(false);
            }
        }
    }
}
