/*
 * Play finds the first MeshRenderer under RendererParent and emits particles over its mesh
 * triangles, in proportion to each triangle's area and colored from the submesh's main texture. It
 * then plays the system. After emitting, the system's live particles are handed to ReplayManager
 * together with this transform's matrix.
 */
using UnityEngine;

namespace Skeletomb
{
    [RequireComponent(typeof(ParticleSystem))]
    public class MeshToDust : MonoBehaviour, INotReplayable
    {
        public Transform RendererParent;

        [Range(1, 1000)]
        public int ParticleCount = 100;

        public Vector3 AddVelocity = Vector3.zero;
        public Vector3 AddVelocityRandom = Vector3.zero;

        /// <summary>
        /// Half the cross product's magnitude. For example, (0,0,0), (1,0,0), (1,1,0) give 1/2 =
        /// 0.5.
        /// </summary>
        static float SurfaceArea(Vector3 a, Vector3 b, Vector3 c)
        {
            return Vector3.Cross(b - a, c - b).magnitude / 2.0f;
        }

        void SetParticles(ParticleSystem particleSystem, Renderer renderer, Mesh mesh, int count)
        {
            var vertices = mesh.vertices;
            var uvs = mesh.uv;
            var submeshCount = mesh.subMeshCount;

            var totalSurfaceArea = 0.0f;

            // The first pass sums the area of every submesh, so the second pass can give each
            // triangle its share of the count.
            for (var i = 0; i < submeshCount; ++i)
            {
                var indices = mesh.GetIndices(i);
                for (int s = indices.Length, j = 0; j < s; j += 3)
                {
                    totalSurfaceArea += SurfaceArea(vertices[indices[j]], vertices[indices[j + 1]], vertices[indices[j + 2]]);
                }
            }

            Material[] materials = null;

            if (renderer != null)
            {
                materials = renderer.sharedMaterials;
            }

            var tx = particleSystem.transform.position;

            for (int i = 0; i < submeshCount; ++i)
            {
                Texture2D t = null;
                if (materials != null)
                {
                    // Materials are reused by modulo when there are fewer of them than submeshes.
                    // For example, with 3 submeshes and 2 materials, submesh 2 uses material 0.
                    Material material = materials[i % materials.Length];
                    if (material != null)
                    {
                        t = material.mainTexture as Texture2D;
                    }
                }

                var indices = mesh.GetIndices(i);
                for (int s = indices.Length, jj = 0; jj < s; jj += 3)
                {
                    var a = vertices[indices[jj]];
                    var b = vertices[indices[jj + 1]];
                    var c = vertices[indices[jj + 2]];

                    var area = SurfaceArea(a, b, c);
                    var areaI = area / totalSurfaceArea;
                    
                    // Each triangle rounds its own share, so the total emitted can differ from
                    // ParticleCount. For example, a share of 0.013 with a count of 100 emits
                    // round(1.3) = 1.
                    for (var j = 0; j < Mathf.RoundToInt(areaI * count); ++j)
                    {
                        // Lerping from a toward b, then from that point toward c, keeps the point
                        // inside the triangle.
                        var r = Vector3.Lerp(Vector3.Lerp(a, b, Random.value), c, Random.value);
                        var rw = renderer.transform.TransformPoint(r);
                        // The velocity points horizontally away from the particle system, scaled
                        // by a random fraction of startSpeed. AddVelocity is added in full, and
                        // AddVelocityRandom by one random factor shared by all three axes.
                        var vel = (rw - tx);
                        vel.y = 0.0f;
                        vel = vel.normalized * particleSystem.startSpeed * Random.value;
                        vel = vel + AddVelocity + AddVelocityRandom * Random.value;

                        var col = new Color32(255, 255, 255, 255);

                        if (t != null)
                        {
                            // Samples at the UV of the triangle's first vertex, so every particle
                            // from a triangle gets the same color.
                            var uv = uvs[indices[jj]];
                            var texColor = t.GetPixel((int)(uv.x * t.width), (int)(uv.y * t.height));
                            col = new Color32((byte)(texColor.r * 255.0f), (byte)(texColor.g * 255.0f), (byte)(texColor.b * 255.0f), (byte)(texColor.a * 255.0f));
                        }

                        particleSystem.Emit(rw, vel, particleSystem.startSize, particleSystem.startLifetime, col);
                    }
                }
            }

            // Copies every live particle, including any left from earlier emissions, for the
            // replay record.
            var p = particleSystem.particleCount;
            var pr = new ParticleSystem.Particle[p];
            particleSystem.GetParticles(pr);
            var localToWorld = transform.localToWorldMatrix;

            // Sync
            Singleton<ReplayManager>.Instance.RecordParticles(particleSystem, pr, ref localToWorld);
        }

        /// <summary>
        /// Returns without emitting when the parent, particle system, mesh renderer or mesh filter
        /// is missing.
        /// </summary>
        public void Play()
        {
            if (RendererParent == null)
                return;
            var particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem == null)
                return;
            var renderer = RendererParent.GetComponentInChildren<MeshRenderer>();
            if (renderer == null)
                return;
            var filter = renderer.GetComponent<MeshFilter>();
            if (filter == null)
                return;
            SetParticles(particleSystem, renderer, filter.sharedMesh, ParticleCount);
            particleSystem.Play();
        }
    }
}
