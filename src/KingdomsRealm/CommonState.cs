using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State every structure has.
    /// </summary>
    public class CommonState
    {
        /// <summary>
        /// The hex side the structure faces, 0 to 5.
        /// </summary>
        public int Direction { get; set; }

        /// <summary>
        /// Also stands for the burnt flag of cells that are not complete enemy towers
        /// (GridCell.IsBurnt).
        /// </summary>
        public bool EnemyTowerInspected { get; set; }

        /// <summary>
        /// -1 for a cell that is not a raider or invader camp.
        /// </summary>
        public int RaiderInvaderID { get; private set; }

        /// <summary>
        /// -1 for a cell that is not an enemy tower.
        /// </summary>
        public int TowerIndex { get; set; }

        public void Initialise(RealmState realmState, TextReader textReader, CommonSetup setup)
        {
            // Words come in the order direction, tower index, raider/invader id and the inspected
            // flag (True/False). With no reader the structure is new: it faces side 0 and has no
            // tower, camp or inspection yet.
            Direction = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
            TowerIndex = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : -1;
            RaiderInvaderID = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : -1;
            EnemyTowerInspected = textReader != null && bool.Parse(ParsingHelpers.ReadWord(textReader));
        }
    }
}
