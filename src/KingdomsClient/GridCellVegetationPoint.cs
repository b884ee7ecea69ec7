/*
 * Plain data pairing a world position with grid cells, each carrying its own amount.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class GridCellVegetationPoint
    {
        public Vector3 Position;
        public float TotalInfluence;
        public Influence[] Influences;

        /// <summary>
        /// Holds one cell's entry for this point.
        /// </summary>
        public struct Influence
        {
            public ClientGridCell Cell;
            public float Amount;
        }
    }
}
