/*
 * Measures the frame rate on a throwaway scene to choose an Android quality tier. On its first
 * Update it builds a test scene in front of a secondary camera that renders offscreen, removes the
 * frame-rate limits and starts a stopwatch. Each later Update counts frames after a one-second
 * settling period. Once BenchmarkTime further seconds pass, it sets FramesPerSecond and
 * QualityType, destroys what it built, releases the texture and sets IsDone, which callers can
 * poll before reading the results.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug=UnityEngine.Debug;

namespace KingdomsClient
{
    public class Benchmark : MonoBehaviour
    {
        #region Inspector configurable

        public float BenchmarkTime = 5f;
        public Material TerrainMaterial;
        public Material WaterLQ;

        #endregion

        /// <summary>
        /// Added to BenchmarkTime, so a run lasts BenchmarkTime + 1 seconds in all, 6 with the
        /// default.
        /// </summary>
        private const float m_extraTime = 1f;
        private readonly GameObject[] m_goPlanes = new GameObject[2];
        private readonly Stopwatch m_stopwatch = new Stopwatch();
        private readonly List<GameObject> m_gos = new List<GameObject>();
        private Camera m_camera;
        private bool m_isInitialized;
        private int m_frameCount;

        public bool IsDone { get; private set; }
        public QualityType QualityType { get; private set; }
        public int FramesPerSecond { get; private set; }

        #region Unity Event Methods

        public void Update()
        {
            // The flag is set before the scene is built, so InitialiseBenchmark runs only on the
            // first Update.
            if (!m_isInitialized)
            {
                m_isInitialized = true;
                InitialiseBenchmark();
            }

            if (!IsDone)
            {
                Updatebenchmark();
            }
        }

        #endregion

        private void InitialiseBenchmark()
        {
            #region Create GameObjs

            var warriorPrefabName = ArmyView.UnitResourceName(UnitType.GreataxeKnights);
            var warriorPath = "Battle/BA_character/pc/BA_" + warriorPrefabName + "01_pc";
            var warriorPrefab = (GameObject)Resources.Load(warriorPath);

            // Takes the first camera that is not Camera.main. At least one such camera must exist,
            // because m_camera is used right after this loop.
            foreach (var cam in Camera.allCameras)
            {
                if (Camera.main != cam)
                {
                    m_camera = cam;
                    break;
                }
            }

            m_camera.transform.position = new Vector3(10, 3, -0.5f);
            // Renders into a screen-sized texture with a 32-bit depth buffer instead of the
            // screen.
            m_camera.targetTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32)
            {generateMips = false, useMipMap = false};

            // Both planes are children of the camera, so their local offsets (x of 100 or -100, 50
            // ahead) stay fixed to the view. The 90-degree x rotation stands the flat XZ quad
            // across the view direction.
            m_goPlanes[0] = new GameObject("PlaneTerrain");
            m_goPlanes[0].transform.parent = m_camera.transform;
            m_goPlanes[0].transform.localPosition = new Vector3(100, 0, 50);
            m_goPlanes[0].transform.localEulerAngles = new Vector3(90f, 0, 0);
            var terrainMeshRenderer = m_goPlanes[0].AddComponent<MeshRenderer>();
            // The material is copied before its shader is swapped, so the TerrainMaterial asset is
            // not changed. The water plane uses WaterLQ directly.
            terrainMeshRenderer.material = Instantiate(TerrainMaterial);
            terrainMeshRenderer.material.shader = Shader.Find("TWD/TerrainMultiTexGrass");

            m_goPlanes[1] = new GameObject("PlaneWater");
            m_goPlanes[1].transform.parent = m_camera.transform;
            m_goPlanes[1].transform.localPosition = new Vector3(-100, 0, 50);
            m_goPlanes[1].transform.localEulerAngles = new Vector3(90f, 0, 0);
            var waterMeshRenderer = m_goPlanes[1].AddComponent<MeshRenderer>();
            waterMeshRenderer.material = WaterLQ;

            foreach (var planeObject in m_goPlanes)
            {
                var planeMesh = planeObject.AddComponent<MeshFilter>();
                // Each quad spans -100 to 100 on x and z. Indices 0,1,2 and 1,3,2 split it into
                // two triangles.
                const float planeRadiusFactor = 100f;
                var vertices = new[]
                {
                    new Vector3(-1, 0, -1)*planeRadiusFactor, new Vector3(1, 0, -1)*planeRadiusFactor,
                    new Vector3(-1, 0, 1)*planeRadiusFactor, new Vector3(1, 0, 1)*planeRadiusFactor
                };
                var uvs = new[]
                {
                    new Vector2(0, 0), new Vector2(1, 0),
                    new Vector2(0, 1), new Vector2(1, 1)
                };
                var normals = new[] {Vector3.up, Vector3.up, Vector3.up, Vector3.up};
                var indices = new[] {0, 1, 2, 1, 3, 2};

                planeMesh.mesh.Clear();

                planeMesh.mesh.vertices = vertices;
                planeMesh.mesh.uv2 = uvs;
                planeMesh.mesh.normals = normals;
                planeMesh.mesh.triangles = indices;
            }
            
            var animationClip = Resources.Load<AnimationClip>("Battle/AllAnims/greataxe_idle_breathe");

            // Places 400 warriors in a 20 by 20 grid. Positions are scaled by 0.5, so x runs from
            // 5 to 14.5 and z from 0 to 9.5.
            for (var y = 0; y < 20; y++)
            {
                for (var x = 0; x < 20; x++)
                {
                    var go = Instantiate(warriorPrefab);
                    go.transform.position = new Vector3(10 + x, 0, y)*.5f;
                    go.GetComponent<Animation>().AddClip(animationClip, "ani");
                    go.GetComponent<Animation>().Play("ani");
                    m_gos.Add(go);
                }
            }

            #endregion

            // With vsync off and no frame cap, the count shows how fast the device renders rather
            // than a refresh limit.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = -1;
            m_stopwatch.Start();
            m_frameCount = 0;
        }

        private void Updatebenchmark()
        {
            // extra 1 sec for skiping first frames (some transition)
            if (m_stopwatch.Elapsed.TotalSeconds > m_extraTime)
            {
                m_frameCount++;

                if (m_stopwatch.Elapsed.TotalSeconds >= BenchmarkTime + m_extraTime)
                {
                    // Divides by BenchmarkTime, the length of the counting window. With the default 5,
                    // 200 frames gives 200/5 = 40 FPS.
                    FramesPerSecond = (int) (m_frameCount/BenchmarkTime);
                    // Below 20 FPS, or on a flagged low-memory device, the tier is Android3Low.
                    // From 20 to 27 it is middle, from 28 to 49 high, and 50 or more very high.
                    // For example, 30 FPS gives Android1High.
                    if (FramesPerSecond < 20 || Client.IsOneGigOrLowerAndroidDevice)
                    {
                        QualityType = QualityType.Android3Low;
                    }
                    else if (FramesPerSecond < 28)
                    {
                        QualityType = QualityType.Android2Middle;
                    }
                    else if (FramesPerSecond < 50)
                    {
                        QualityType = QualityType.Android1High;
                    }
                    else
                    {
                        QualityType = QualityType.Android0VeryHigh;
                    }

                    // Only the objects InitialiseBenchmark created are removed; the camera itself
                    // is kept.
                    foreach (var plane in m_goPlanes)
                    {
                        Destroy(plane);
                    }

                    foreach (var gameObject in m_gos)
                    {
                        Destroy(gameObject);
                    }

                    m_gos.Clear();

                    // Detaches the texture before releasing it, so the camera no longer targets
                    // it.
                    if (m_camera.targetTexture != null)
                    {
                        var renderTexture = m_camera.targetTexture;
                        m_camera.targetTexture = null;
                        renderTexture.Release();
                    }

                    // After this, Update does no more work, since Updatebenchmark runs only while
                    // IsDone is false.
                    IsDone = true;
                }
            }
        }
    }
}
