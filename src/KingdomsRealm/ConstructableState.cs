using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// State of a structure the player builds: its upgrade tier, whether it lies in ruins and, for
    /// a church, the pledges made there.
    /// </summary>
    public class ConstructableState
    {
        /// <summary>
        /// 0 to SharedStructure.MaxUpgradeRanks - 1.
        /// </summary>
        public int Tier { get; set; }

        public bool IsRuined { get; set; }

        public int PledgeCount { get; set; }

        public void Initialise(RealmState realmState, TextReader textReader, ConstructableSetup setup)
        {
            // Words come in the order tier, ruined flag (True/False) and pledge count. With no
            // reader the structure is new: tier 0, whole and without pledges.
            Tier = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
            IsRuined = textReader != null && bool.Parse(ParsingHelpers.ReadWord(textReader));
            PledgeCount = textReader != null ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
        }
    }
}
