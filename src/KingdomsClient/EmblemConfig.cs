/*
 * Stores one emblem arrangement: a name and a square grid of per-cell scales and positions, which
 * Resize keeps at GridSize squared entries.
 */
using UnityEngine;

namespace KingdomsClient
{
    [System.Serializable]
    public class EmblemConfig
    {
        public string Name;
        public int GridSize = 1;
        public float[] Scales = new float[1];
        public Vector2[] Positions = new Vector2[1];

        public void Resize(int gridSize)
        {
            GridSize = gridSize;
            System.Array.Resize(ref Scales, gridSize * gridSize);
            System.Array.Resize(ref Positions, gridSize * gridSize);
        }
    }
}
