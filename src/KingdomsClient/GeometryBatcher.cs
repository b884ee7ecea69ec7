/*
 * Merges many small model meshes into combined Unity meshes that share one material, and later
 * rewrites the vertex colours in ranges of those merged meshes. AddModel bakes each model's
 * placement into a matrix, replaces its vertex colours with the given variation and queues it.
 * FinishBatching turns the queue into one GameObject under the parent transform and empties the
 * queue, so models must be added before it is called. The colour helpers treat a vertex's global
 * index as two parts: index / 65000 picks the GameObject in GameObjects and index % 65000 picks
 * the vertex in its mesh. ClearBatchedModels destroys every built mesh and object.
 */
using System.Collections.Generic;
using static KingdomsClient.RealmRendering;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace KingdomsClient
{
    /// <summary>
    /// Holds where a model's vertices start in the batcher and their base colours, so tints can be
    /// reapplied from the untinted values.
    /// </summary>
    public class BatchedModelInfo
    {
        /// <summary>
        /// Midpoint of the x and y bounds, with z taken from the first vertex; for x in -2..4 and y
        /// in 0..6 it is (1, 3, z).
        /// </summary>
        public Vector3 Center { get; private set; }

        /// <summary>
        /// Last tint applied, compared so that models already carrying the requested tint are
        /// skipped.
        /// </summary>
        private Color32 m_lastColorTint;
        private readonly Color32[] m_colors;
        private readonly GeometryBatcher m_batcher;
        private readonly int m_startVert;

        /// <summary>
        /// The vertex array must hold at least one element, because its first vertex supplies the z
        /// of Center.
        /// </summary>
        public BatchedModelInfo(Vector3[] verts, GeometryBatcher batcher = null, Color32[] colors = null, int startVert = 0)
        {
            m_batcher = batcher;
            m_colors = colors;
            m_startVert = startVert;

            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int i = 0; i < verts.Length; i++)
            {
                minX = Mathf.Min(minX, verts[i].x);
                maxX = Mathf.Max(maxX, verts[i].x);
                minY = Mathf.Min(minY, verts[i].y);
                maxY = Mathf.Max(maxY, verts[i].y);
            }
            Center = new Vector3(Mathf.Lerp(minX, maxX, 0.5f), Mathf.Lerp(minY, maxY, 0.5f), verts[0].z);
        }

        /// <summary>
        /// Returns at once if every model already has the tint. Otherwise each base colour is
        /// multiplied channel by channel by the tint, with alpha kept, so base (200,100,50) with
        /// tint (0.5,1,0) becomes (100,100,0). All models are written through the first model's
        /// batcher.
        /// </summary>
        public static void SetModelColorsTints(List<BatchedModelInfo> modelInfos, Color colour)
        {
            bool changedColour = false;
            foreach (var i in modelInfos)
            {
                if (i.m_lastColorTint != colour)
                {
                    changedColour = true;
                    break;
                }
            }
            if (!changedColour)
                return;

            // Work starts in the block holding the first model's first vertex.
            int lastIndex = modelInfos[0].m_startVert / 65000;
            GameObject go = modelInfos[0].m_batcher.GameObjects[lastIndex];
            // Unity returns a copy of the colour array, so edits reach the mesh only when the
            // array is assigned back.
            var colours = go.GetComponent<MeshFilter>().sharedMesh.colors32;

            foreach (var i in modelInfos)
            {
                if (i.m_lastColorTint == colour)
                    continue;
                i.m_lastColorTint = colour;
                for (int v = 0; v < i.m_colors.Length; v++)
                {
                    var index = (i.m_startVert + v) / 65000;
                    // When a vertex lies in another 65000-vertex block, the edited array is
                    // written back before the next mesh's colours are loaded.
                    if (index != lastIndex)
                    {
                        go.GetComponent<MeshFilter>().sharedMesh.colors32 = colours;
                        go = modelInfos[0].m_batcher.GameObjects[index];
                        colours = go.GetComponent<MeshFilter>().sharedMesh.colors32;
                        lastIndex = index;
                    }
                    
                    colours[(i.m_startVert + v) % 65000] = new Color32((byte)(i.m_colors[v].r * colour.r),
                        (byte)(i.m_colors[v].g * colour.g),
                        (byte)(i.m_colors[v].b * colour.b),
                        i.m_colors[v].a);
                    i.m_lastColorTint = colour;
                }
            }

            // The last block edited is written back here, since the loop flushes only when it
            // switches blocks.
            go.GetComponent<MeshFilter>().sharedMesh.colors32 = colours;
        }
    }

    public class GeometryBatcher
    {
        private readonly RealmRendering.MaterialBatch m_material;
        private readonly List<CombineInstance> m_combines = new List<CombineInstance>();
        private readonly List<GameObject> m_gameObjects = new List<GameObject>();
        private readonly Transform m_parentGroup;
        /// <summary>
        /// A negative value draws with the batch material itself; zero or more selects that entry
        /// of its Materials list.
        /// </summary>
        private readonly int m_queueAlpha;

        public List<GameObject> GameObjects => m_gameObjects;
        public int Layer { get; set; }

        public GeometryBatcher(Material material, Transform parentGroup, int maxVertexCount, int layer,
            int queueAlpha)
        {
            m_material = material as MaterialBatch;
            m_parentGroup = parentGroup;
            Layer = layer;
            m_queueAlpha = queueAlpha;
        }

        /// <summary>
        /// Overwrites vertex colours starting at a global index and may span blocks; for example
        /// start 64998 with 4 colours writes vertices 64998 and 64999 of the first mesh and 0 and 1
        /// of the second.
        /// </summary>
        public void SetVertColors(int start, Color32[] colors)
        {
            var lastIndex = start / 65000;
            GameObject go = m_gameObjects[lastIndex];
            var colours = new List<Color32>(go.GetComponent<MeshFilter>().sharedMesh.colors32);

            for (int v = start; v < start + colors.Length; v++)
            {
                var index = v % 65000;
                var vertindex = v / 65000;
                if (lastIndex != vertindex)
                {
                    go.GetComponent<MeshFilter>().sharedMesh.colors32 = colours.ToArray();
                    lastIndex = vertindex;
                    go = m_gameObjects[vertindex];
                    colours = new List<Color32>(go.GetComponent<MeshFilter>().sharedMesh.colors32);
                }
                colours[index] = colors[v - start];
            }

            go.GetComponent<MeshFilter>().sharedMesh.colors32 = colours.ToArray();
        }

        public void ClearBatchedModels()
        {
            foreach (var go in m_gameObjects)
            {
                // Null entries are skipped, and both the shared and the instance mesh are
                // destroyed before the object, so mesh memory is freed as well.
                if (go == null)
                    continue;
                var mesh = go.GetComponent<MeshFilter>();
                if (mesh != null)
                {
                    if (mesh.sharedMesh != null)
                    {
                        UnityEngine.Object.Destroy(mesh.sharedMesh);
                        mesh.sharedMesh = null;
                    }
                    if (mesh.mesh != null)
                    {
                        UnityEngine.Object.Destroy(mesh.mesh);
                        mesh.mesh = null;
                    }
                }
                UnityEngine.Object.Destroy(go);
            }
            // The list is emptied so the colour helpers cannot index destroyed objects.
            m_gameObjects.Clear();
        }

        public void FinishBatching()
        {
            // An empty queue creates no object; the queue is cleared in either case, so a batch is
            // built at most once.
            if (m_combines.Count > 0)
            {
                var go = CreateGameObject();
                m_gameObjects.Add(go);
            }
            m_combines.Clear();
        }

        public BatchedModelInfo AddModel(BatchSubmodelInfo model, Vector3 position, Quaternion rotation, Vector3 scale, Color colourVariation, bool flipX)
        {
            // The model offset is scaled and, when mirrored, negated on x, and the x scale is
            // negated too, so the copy is reflected about its position.
            var offset = model.Offset.Mul(scale);
            if (flipX)
                offset.x = -offset.x;
            var matrix = Matrix4x4.TRS(position + offset, rotation, new Vector3(model.Scale.x * (flipX ? -scale.x : scale.x), model.Scale.y * scale.y, model.Scale.z * scale.z));

            BatchedModelInfo info = null;
            
            // Models are queued only when the GrassTab quality setting is on or the model uses
            // diffuse lighting; other models are left out of the batch.
            if (Client.PlatformQualitySettings.GrassTab ||
                model.Lighting == BatchSubmodelInfo.LightingType.Diffuse)
            {
                // Vertices are copied into a new mesh so the source model mesh is not changed by
                // the colour rewrite.
                var combine = new CombineInstance
                {
                    mesh = new Mesh
                    {
                        vertices = model.Mesh.vertices
                    },
                    transform = matrix
                };
                var c = colourVariation;
                c.a = 0;
                var colours = new Color[model.Mesh.vertices.Length];
                // RGB always comes from the colour variation; alpha is copied from the model's own
                // colours when their count matches the vertex count, otherwise alpha stays 0.
                if (model.Mesh.colors.Length == colours.Length)
                {
                    for (int i = 0; i < colours.Length; i++)
                    {
                        colours[i] = c;
                        colours[i].a = model.Mesh.colors[i].a;
                    }
                }
                else
                {
                    for (int i = 0; i < colours.Length; i++)
                        colours[i] = c;
                }
                combine.mesh.colors = colours;
                combine.mesh.uv = model.Mesh.uv;
                combine.mesh.normals = model.Mesh.normals;
                combine.mesh.triangles = model.Mesh.triangles;

                m_combines.Add(combine);
            }
            return info;
        }

        /// <summary>
        /// Builds the object for the queued models, turning shadows off below high quality and
        /// picking the material according to the alpha queue index.
        /// </summary>
        private GameObject CreateGameObject()
        {
            var go = new GameObject
            {
                name = m_material.name
            };
            go.transform.parent = m_parentGroup;
            go.layer = Layer;

            if (m_combines.Count > 0)
            {
                var meshFilter = go.AddComponent<MeshFilter>();
                var mesh = new Mesh();
                mesh.CombineMeshes(m_combines.ToArray());
                meshFilter.mesh = mesh;

                var meshRenderer = go.AddComponent<MeshRenderer>();

                if (!Client.PlatformQualitySettings.HighQuality)
                {
                    meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    meshRenderer.receiveShadows = false;
                }

                // The choice matches m_queueAlpha: the batch material itself when negative,
                // otherwise its indexed entry.
                meshRenderer.sharedMaterial = m_queueAlpha < 0 ? m_material : m_material.Materials[m_queueAlpha];

                var realm = Client.Instance.ActiveComponent as ClientRealm;
                // Brightness starts at 0.5 and is scaled by the season's light intensity, for
                // example 0.5 × 0.8 = 0.4; a season not listed keeps 0.5.
                float level = 0.5f;
                switch (realm.ClientRealmState.Season)
                {
                    case SeasonType.Autumn:
                        level *= Client.PlatformQualitySettings.RealmAutumnLightIntensity;
                        break;
                    case SeasonType.Spring:
                        level *= Client.PlatformQualitySettings.RealmSpringLightIntensity;
                        break;
                    case SeasonType.Summer:
                        level *= Client.PlatformQualitySettings.RealmSummerLightIntensity;
                        break;
                    case SeasonType.Winter:
                        level *= Client.PlatformQualitySettings.RealmWinterLightIntensity;
                        break;
                }
                // The colour is set on the shared material, so every renderer using that material
                // takes the new brightness.
                meshRenderer.sharedMaterial.SetColor("_Color", new Color(level, level, level, 1));
            }

            return go;
        }
    }
}
