/*
 * Wraps a selector object that hovers over a selected cell and owns a HeightLevelDisplay for the
 * cells around it. Construction hides the object. Show binds a SelectionItem and activates it;
 * FrameStepUpdate then repositions it and refreshes the height display each frame while active.
 * Hide deactivates it and drops the item. Destroy releases both the display and the object.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    using GameObject = UnityEngine.GameObject;
    
    public class CellHighlight
    {
        private SelectionItem m_selectionItem;
        private readonly HeightLevelDisplay m_heightLevelDisplay;
        
        public CellHighlight(GameObject gameObject)
        {
            GameObject = gameObject;
            GameObject.SetActive(false);
            m_heightLevelDisplay = new HeightLevelDisplay();
        }

        public GameObject GameObject { get; private set; }

        public void Destroy()
        {
            m_heightLevelDisplay.Destroy();
            Object.Destroy(GameObject);
            GameObject = null;
        }

        /// <summary>
        /// Passes the cell on to the display, which clears its current arrows and arms blocking
        /// arrows for its next Update.
        /// </summary>
        public void ShowBlockingCells(ClientGridCell forCell)
        {
            m_heightLevelDisplay.ShowBlockingCells(forCell);
        }

        public void EnableInfoHeightLevels(bool enable)
        {
            m_heightLevelDisplay.Enable = enable;

            // A refresh happens here only when an item is bound, because Update needs a centre
            // cell; otherwise the next FrameStepUpdate picks up the change.
            if (m_selectionItem != null)
                m_heightLevelDisplay.Update(m_selectionItem.Cell);
        }

        public void Show(SelectionItem selectionItem)
        {
            m_selectionItem = selectionItem;

            GameObject.SetActive(true);
            
            UpdatePosition();
        }

        public void Hide()
        {
            // The null check lets Hide run after Destroy has released the object.
            if(GameObject != null) GameObject.SetActive(false);
            m_selectionItem = null;
        }

        public void FrameStepUpdate(HashSet<GridCell> blockingCells = null, bool lowering = false)
        {
            // The object is active only between Show and Hide, so m_selectionItem is set whenever
            // this branch runs.
            if (GameObject.activeSelf)
            {
                UpdatePosition();
                m_heightLevelDisplay.Update(m_selectionItem.Cell, blockingCells, lowering);
            }
        }

        private void UpdatePosition()
        {
            var cell = m_selectionItem.Cell;
            var pos = cell.Position;
            // A cell under water lifts the selector by the pool depth plus one. For example,
            // height 10 and pool height 13 give a depth of 3, so pos.y rises by 4.
            if (cell.HasWater)
            {
                float depth = cell.WaterPoolHeight - cell.Height;
                pos.y += depth + 1f;
            }

            GameObject.transform.localScale = UnityEngine.Vector3.one;
            // The root sits 51.5 units above the cell. The diamond child is then placed in world
            // space at the cell's surface plus a per-type height, independent of that 51.5 offset.
            GameObject.transform.position = pos + new Vector3(0f, 51.5f, 0f);
            var diamond = GameObject.transform.FindIncludingInactive("RE_hex_selector_diamond").transform;
            var diamondPos = diamond.position;
            diamondPos.y = pos.y + ClientRealm.RealmUISettings.HexSelectionHeight(cell.CellType);
            diamond.position = diamondPos;
        }
    }
}
