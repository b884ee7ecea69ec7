/*
 * Pairs a fixed set of cells with the per-cell highlights that
 * HighlightRenderer.CreateAreaFillHighlight adds, one per cell. RemoveAreaFillHighlight empties
 * the list again.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class AreaFillHighlight
    {
        public AreaFillHighlight(List<GridCell> cells)
        {
            Cells = cells;
        }

        public List<GridCell> Cells { get; private set; }
        public readonly List<CellHighlight> CellHighlights = new List<CellHighlight>();
    }
}
