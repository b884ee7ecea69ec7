/*
 * Tracks the grid cell a mobile last occupied and the game time when that cell was set, and loads
 * and saves it as space-separated words. Initialise stores the realm before it assigns
 * PreviousCell, because the setter reads the realm's GameTime for any non-null cell.
 */
using System.IO;
using UnityEngine;

namespace KingdomsRealm
{
    public class CommonMobileState
    {
        private GridCell m_previousCell;
        private RealmState m_realmState;

        #region Properties

        public GridCell PreviousCell
        {
            get
            {
                return m_previousCell;
            }
            set
            {
                if (m_previousCell != value)
                {
                    m_previousCell = value;
                    // This runs only on an actual change: a non-null cell records the current
                    // GameTime, and clearing the cell resets the time to 0.
                    LastMoveTimeForClientOnly = m_previousCell != null ? m_realmState.GameTime : 0;
                }
            }
        }
        #endregion

        // client says this is the last time this thing moved, so it knows where the previous cell is
        
        public float LastMoveTimeForClientOnly { get; set; }

        #region Constructors

        public CommonMobileState()
        {
            
        }

        #endregion

        public void Initialise(RealmState realmState, TextReader textReader, CommonMobileSetup setup)
        {
            m_realmState = realmState;

            // Reads X and then Y, the order Serialize writes them; with no reader both are -1. A
            // negative X, as in "-1 -1", gives no previous cell.
            var prevCellX = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : -1;
            var prevCellY = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : -1; 

            var prevCell = prevCellX >= 0 ? realmState.HexGrid.GetCell(prevCellX, prevCellY) : null;
       
            PreviousCell = prevCell;
        }

        /// <summary>
        /// Server saves always write "-1 -1 ", so reloading one of them leaves PreviousCell null.
        /// </summary>
        public string Serialize(bool serverSave)
        {
            var data = string.Empty;

            data += (!serverSave && PreviousCell != null ? PreviousCell.X : -1) + " " 
                + (!serverSave && PreviousCell != null ? PreviousCell.Y : -1) + " ";

            return data;
        }
    }
}
