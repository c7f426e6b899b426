/*
 * Draws extra copies of each child mesh at poses between this frame and the last to smear motion.
 * Every MeshRenderer under this object is tracked with its matrix relative to this transform for
 * the current and previous frame, alongside this transform's own world matrix. Each LateUpdate
 * moves both snapshots forward. It then blends root and child matrices for Steps samples, draws
 * each sample with Graphics.DrawMesh and records it with ReplayManager. Tracking is rebuilt on
 * enable when any tracked renderer has been destroyed.
 */
using UnityEngine;
using Rendering = UnityEngine.Rendering;

namespace Skeletomb
{
    public class ObjectMotionBlur : MonoBehaviour
    {
        private TrackedObject[] trackedObjects;

        [Range(1, 10)]
        public int Steps = 4;

        private Matrix4x4 lastLocalToWorld = Matrix4x4.identity;
        private Matrix4x4 currentLocalToWorld = Matrix4x4.identity;

        /// <summary>
        /// Holds a renderer, its filter and the renderer's pose relative to the root for the
        /// current and previous frames.
        /// </summary>
        public class TrackedObject
        {
            public MeshRenderer meshRenderer;
            public MeshFilter meshFilter;

            public bool IsValid
            {
                get
                {
                    return meshRenderer != null && meshFilter != null;
                }
            }

            public Matrix4x4 lastLocalMatrix = Matrix4x4.identity;
            public Matrix4x4 currentLocalMatrix = Matrix4x4.identity;

            /// <summary>
            /// Shifts the current matrix into last. Multiplying the root's worldToLocal by the
            /// renderer's localToWorld gives the renderer's pose in root space.
            /// </summary>
            public void Update(Matrix4x4 worldToLocal)
            {
                lastLocalMatrix = currentLocalMatrix;
                currentLocalMatrix = worldToLocal * meshRenderer.localToWorldMatrix;
            }
        }

        private void OnEnable()
        {
            TrackObjectsIfNeeded();
            UpdateCurrentFrame();
        }

        /// <summary>
        /// Rebuilds when no list exists yet or any tracked renderer compares equal to null. This
        /// check runs only on enable.
        /// </summary>
        private void TrackObjectsIfNeeded()
        {
            if (trackedObjects == null)
            {
                TrackObjects();
            }
            else
            {
                for (var i = 0; i < trackedObjects.Length; ++i)
                {
                    if (trackedObjects[i].meshRenderer == null)
                    {
                        TrackObjects();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// After a rebuild, this call together with OnEnable's own call fills both the last and
        /// current matrices with the present pose. Otherwise new objects would start from identity.
        /// </summary>
        private void TrackObjects()
        {
            var meshRenderers = GetComponentsInChildren<MeshRenderer>();
            trackedObjects = new TrackedObject[meshRenderers.Length];
            for (var i = 0; i < meshRenderers.Length; ++i)
            {
                var o = new TrackedObject();
                o.meshRenderer = meshRenderers[i];
                o.meshFilter = o.meshRenderer.GetComponent<MeshFilter>();
                trackedObjects[i] = o;
            }
            UpdateCurrentFrame();
        }

        /// <summary>
        /// Blends all 16 entries linearly: progress 0 returns from, and 1 returns to.
        /// </summary>
        private Matrix4x4 Lerp(Matrix4x4 from, Matrix4x4 to, float progress)
        {
            var m = from;
            for (int i = 0; i < 16; ++i)
            {
                m[i] = from[i] + (to[i] - from[i]) * progress;
            }
            return m;
        }

        private void UpdateCurrentFrame()
        {
            lastLocalToWorld = currentLocalToWorld;
            currentLocalToWorld = transform.localToWorldMatrix;
            for (var o = 0; o < trackedObjects.Length; ++o)
            {
                var trackedObject = trackedObjects[o];
                if (trackedObject.IsValid)
                {
                    trackedObject.Update(transform.worldToLocalMatrix);
                }
            }
        }

        void LateUpdate()
        {
            UpdateCurrentFrame();

            for (var s = 0; s < Steps; ++s)
            {
                // Samples strictly between the two poses. For example, Steps 4 gives 0.2, 0.4, 0.6
                // and 0.8.
                var t = (float)(s + 1) / (float)(Steps + 1);
                var localToWorld = Lerp(currentLocalToWorld, lastLocalToWorld, t);
                for (int o = 0, oMax = trackedObjects.Length; o < oMax; ++o)
                {
                    var trackedObject = trackedObjects[o];
                    if (!trackedObject.IsValid)
                    {
                        continue;
                    }

                    var localMatrix = Lerp(trackedObject.currentLocalMatrix, trackedObject.lastLocalMatrix, t);
                    // Rebuilds the world matrix from the blended root pose and the blended child
                    // pose.
                    var matrix = localToWorld * localMatrix;
                    var mesh = trackedObject.meshFilter.sharedMesh;
                    var material = trackedObject.meshRenderer.sharedMaterial;

                    Graphics.DrawMesh(mesh, matrix, material, trackedObject.meshRenderer.gameObject.layer);
                    // Each sample is recorded with shadow casting on.
                    Singleton<ReplayManager>.Instance.RecordMesh(mesh, material, ref matrix, Rendering.ShadowCastingMode.On);
                }
            }
        }
    }
}
