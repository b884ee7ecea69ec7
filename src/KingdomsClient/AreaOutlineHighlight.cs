/*
 * Pairs the cells of an outlined area with the single mesh object that
 * HighlightRenderer.BuildGeometry builds for them. RemoveAreaOutlineHighlight destroys that object
 * and unregisters the pair.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    using GameObject = UnityEngine.GameObject;
    
    public class AreaOutlineHighlight
    {
        public AreaOutlineHighlight(List<GridCell> cells, GameObject gameObject)
        {
            Cells = cells;
            GameObject = gameObject;
        }

        public List<GridCell> Cells { get; private set; }

        public GameObject GameObject { get; private set; }
    }
}
