using System;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State of a building that belongs to a town.
    /// </summary>
    public class TownBuildingState
    {
        /// <summary>
        /// The power a church has unlocked; None elsewhere.
        /// </summary>
        public PowerType BuildingPower { get; set; }

        /// <summary>
        /// The castle of the town this building belongs to, or null.
        /// </summary>
        public GridCell TownCastleCell { get; set; }

        /// <summary>
        /// Skilled workers the building needs at each tier, indexed by tier.
        /// </summary>
        public int[] SkilledWorkersRequired { get; private set; }

        public bool CanHaveTownWalls { get; private set; }

        public void Initialise(RealmState realmState, GridCell cell, TextReader textReader)
        {
            // Words come in the order power name, castle x and y (-1 -1 for none), the wall flag
            // (True/False), then one skilled worker count for each tier.
            BuildingPower = (PowerType)Enum.Parse(typeof(PowerType), ParsingHelpers.ReadWord(textReader));
            var castleX = int.Parse(ParsingHelpers.ReadWord(textReader));
            var castleY = int.Parse(ParsingHelpers.ReadWord(textReader));
            TownCastleCell = realmState.HexGrid.GetCell(castleX, castleY);
            CanHaveTownWalls = bool.Parse(ParsingHelpers.ReadWord(textReader));
            SkilledWorkersRequired = new int[SharedStructure.MaxUpgradeRanks];
            for (var tier = 0; tier < SkilledWorkersRequired.Length; ++tier)
            {
                SkilledWorkersRequired[tier] = int.Parse(ParsingHelpers.ReadWord(textReader));
            }
        }
    }
}
