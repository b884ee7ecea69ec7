/*
 * Plain data for one submodel in a mesh batch: its mesh, scale, Euler rotation and offset, a
 * lighting mode of unlit or diffuse, a main colour, a material and a batch name, plus vertex and
 * triangle arrays.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class BatchSubmodelInfo
    {
        public Mesh Mesh;
        public Vector3 Scale;
        public Vector3 Euler;
        public Vector3 Offset;
        public LightingType Lighting;
        public Color MainColour;
        public Material BatchMaterial;
        public string BatchName;
        public Vector3[] VertexPositions;
        public Vector3[] VertexNormals;
        public Color[] VertexColours;
        public Vector2[] VertexUVs;
        public int[] Triangles;

        public enum LightingType
        {
            Unlit,
            Diffuse
        };
    }
}
