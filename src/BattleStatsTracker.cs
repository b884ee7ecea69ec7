/*
 * Accumulates a player's battle counters and reward totals, and keeps a current and an all-time
 * record of the best duel rank won at. After each battle, UpdateCompletedBattleDetails updates the
 * rank records first, then the win, loss, mission and kill counters. Serialize writes twelve
 * integers that the TextReader constructor reads back through Deserialize in the same order, so
 * the two lists must change together. Reward totals are kept in memory only and are not
 * serialized.
 */
using System.Collections.Generic;
using KingdomsRealm;
using System.IO;

public class BattleStatsTracker
{
    /// <summary>
    /// A key appears only once a positive amount of that resource type arrives.
    /// TotalRewardsObtained returns this same instance, so callers can modify it directly.
    /// </summary>
    readonly Dictionary<ResourceType , int> m_rewardsObtained = new Dictionary<ResourceType , int>();

    /// <summary>
    /// All counters, scores and the current best rank start at zero, and the all-time best rank
    /// starts at 20. A current rank of 0 is only replaced by a duel at rank 0 or below, so callers
    /// may need ResetCurrentHeroesStats or a loaded record first.
    /// </summary>
    public BattleStatsTracker()
    {
        AllTimeBestHeroesRank = 20;
    }

    /// <summary>
    /// Every counter and rank is read from text written by Serialize, not from defaults. The reward
    /// totals start empty because Serialize does not write them. A word that int.Parse cannot read
    /// makes construction throw.
    /// </summary>
    public BattleStatsTracker(TextReader reader)
    {
        Deserialize(reader);
    }

    public int CurrentBestHeroesRank { get; protected set; }
    public int CurrentBestHeroesScore { get; protected set; }
    public int AllTimeBestHeroesRank { get; protected set; }
    public int AllTimeBestHeroesScore { get; protected set; }
    public Dictionary<ResourceType , int> TotalRewardsObtained
    {
        get { return m_rewardsObtained; }
    }

    /// <summary>
    /// Rank 20 lets any non-friendly duel win at rank 20 or lower start a new record. A win at 20
    /// raises the score to 1, and a win at 18 sets the rank to 18 and the score to 1.
    /// </summary>
    public void ResetCurrentHeroesStats()
    {
        CurrentBestHeroesRank = 20;
        CurrentBestHeroesScore = 0;
    }

    /// <summary>
    /// ResourceType.Count marks an empty reward slot. Amounts of zero or less are also skipped, so
    /// (A, 5, Count, 3) adds 5 to A only.
    /// </summary>
    public void OnRewardsObtained(ResourceType type1 , int amount1 , ResourceType type2 , int amount2)
    {
        if (type1 != ResourceType.Count && amount1 > 0)
        {
            if (!m_rewardsObtained.ContainsKey(type1))
            {
                m_rewardsObtained.Add(type1 , 0);
            }
            m_rewardsObtained[type1] += amount1;
        }

        if (type2 != ResourceType.Count && amount2 > 0)
        {
            if (!m_rewardsObtained.ContainsKey(type2))
            {
                m_rewardsObtained.Add(type2 , 0);
            }
            m_rewardsObtained[type2] += amount2;
        }
    }

    /// <summary>
    /// The rank records are updated before the counters and use the same pvpRank. militaryConfig is
    /// read only after a won mission at Brutal or harder difficulty.
    /// </summary>
    public virtual void UpdateCompletedBattleDetails(RealmState realmState , CompletedBattleInfo completedBattleInfo , PVPRank pvpRank , MilitaryConfig militaryConfig)
    {
        UpdateHeroesStats(completedBattleInfo , pvpRank);

        // Duels at rank 15 or any higher number count here.
        bool wasRank15DuelBattle = completedBattleInfo.WasDuelBattle && pvpRank.Rank >= 15;
        bool wasMissionChallengeOrHarderBattle = completedBattleInfo.WasMissionBattle && (completedBattleInfo.Difficulty >= DifficultyType.Challenging);

        // Fixed at 1, so every counter below moves by exactly one battle, or by one battle's kill
        // counts.
        int battleSuccessMultiplier = 1;

        // A won mission at Challenging or harder takes priority, so each win adds to at most one
        // of these two counters. Losing a rank-15 duel resets the streak, while losing a mission
        // leaves it unchanged.
        if (completedBattleInfo.PlayerWon)
        {
            if (wasMissionChallengeOrHarderBattle)
            {
                MissionsChallengingOrHarderWonCount += battleSuccessMultiplier;
            }
            else if (wasRank15DuelBattle)
            {
                ConsecutiveRank15DuelsWonCount += battleSuccessMultiplier;
            }
        }
        else if (wasRank15DuelBattle)
        {
            ConsecutiveRank15DuelsWonCount = 0;
        }

        if (completedBattleInfo.PlayerWon)
        {
            BattlesWonCount += battleSuccessMultiplier;

            if (completedBattleInfo.WasMissionBattle)
            {
                MissionsWonCount += battleSuccessMultiplier;

                if (completedBattleInfo.Difficulty >= DifficultyType.Brutal)
                {
                    // Check if the current mission battle was brutal and had 6 tier 3 units
                    int tier3UnitsNum = 0;
                    // Counts assigned units whose RankIndex is 2 or more. For example, six
                    // assigned units at RankIndex 2 add one brutal-mission win.
                    foreach (MilitaryConfig.ArmyUnitConfig unit in militaryConfig.GetAssignedUnits())
                    {
                        MilitaryConfig.Unit unitConfig = militaryConfig.GetUnit(unit.ID);

                        if (unitConfig.RankIndex >= 2)
                        {
                            tier3UnitsNum++;
                        }
                    }

                    if (tier3UnitsNum >= 6)
                        BrutalMissionsWith6Tier3UnitsWonCount += battleSuccessMultiplier;
                }
            }
        }
        else
        {
            BattlesLostCount += battleSuccessMultiplier;
        }

        // Kill counts are added whether the battle was won or lost.
        KilledUnitsCount += completedBattleInfo.KilledEnemyUnitCount * battleSuccessMultiplier;
        PictUnitsDefeatedCount += completedBattleInfo.KilledEnemyPictsCount * battleSuccessMultiplier;
    }

    public string Serialize()
    {
        // Ends with a trailing space. The field order must match Deserialize exactly.
        return MissionsWonCount + " " + ConsecutiveRank15DuelsWonCount + " " + MissionsChallengingOrHarderWonCount + " " + PictUnitsDefeatedCount + " " + BrutalMissionsWith6Tier3UnitsWonCount + " " + BattlesWonCount + " " + BattlesLostCount + " " + KilledUnitsCount + " " + CurrentBestHeroesRank + " " + CurrentBestHeroesScore + " " + AllTimeBestHeroesRank + " " + AllTimeBestHeroesScore + " ";
    }

    /// <summary>
    /// Derived from the two stored counters, so it is not serialized itself.
    /// </summary>
    protected int BattlesPlayedCount
    {
        get { return BattlesWonCount + BattlesLostCount; }
    }

    protected int BattlesWonCount { get; private set; }
    int BattlesLostCount { get; set; }
    protected int KilledUnitsCount { get; private set; }
    int MissionsWonCount { get; set; }
    int ConsecutiveRank15DuelsWonCount { get; set; }
    int MissionsChallengingOrHarderWonCount { get; set; }
    int PictUnitsDefeatedCount { get; set; }
    int BrutalMissionsWith6Tier3UnitsWonCount { get; set; }

    /// <summary>
    /// Only non-friendly duel wins count, and a lower rank number is better. A win at a lower
    /// number than the record starts the score at 1, and a win at the same number adds 1. A win at
    /// a higher number leaves the record unchanged. For example, from 20/0, a win at 18 gives 18/1,
    /// another gives 18/2, and a win at 19 changes nothing. The current and all-time records follow
    /// this rule independently.
    /// </summary>
    void UpdateHeroesStats(CompletedBattleInfo completedBattleInfo , PVPRank pvpRank)
    {
        // Heroes stats
        if (completedBattleInfo.PlayerWon && completedBattleInfo.WasDuelBattle
            && !completedBattleInfo.Friendly)
        {
            // Current best possible rank
            if (pvpRank.Rank <= CurrentBestHeroesRank)
            {
                // If the player secures a new best possible rank in the current week, update his info
                if (pvpRank.Rank < CurrentBestHeroesRank)
                {
                    CurrentBestHeroesRank = pvpRank.Rank;
                    CurrentBestHeroesScore = 1;
                }
                else
                {
                    // Just increase the rank obtained
                    CurrentBestHeroesScore += 1;
                }
            }

            // All time best possible rank
            if (pvpRank.Rank <= AllTimeBestHeroesRank)
            {
                // If the player secures a new best possible rank at all time, update his info
                if (pvpRank.Rank < AllTimeBestHeroesRank)
                {
                    AllTimeBestHeroesRank = pvpRank.Rank;
                    AllTimeBestHeroesScore = 1;
                }
                else
                {
                    AllTimeBestHeroesScore += 1;
                }
            }
        }
    }

    /// <summary>
    /// Reads twelve whitespace-separated words in the order Serialize writes them.
    /// </summary>
    void Deserialize(TextReader reader)
    {
        MissionsWonCount = int.Parse(ParsingHelpers.ReadWord(reader));
        ConsecutiveRank15DuelsWonCount = int.Parse(ParsingHelpers.ReadWord(reader));
        MissionsChallengingOrHarderWonCount = int.Parse(ParsingHelpers.ReadWord(reader));
        PictUnitsDefeatedCount = int.Parse(ParsingHelpers.ReadWord(reader));
        BrutalMissionsWith6Tier3UnitsWonCount = int.Parse(ParsingHelpers.ReadWord(reader));
        BattlesWonCount = int.Parse(ParsingHelpers.ReadWord(reader));
        BattlesLostCount = int.Parse(ParsingHelpers.ReadWord(reader));
        KilledUnitsCount = int.Parse(ParsingHelpers.ReadWord(reader));
        CurrentBestHeroesRank = int.Parse(ParsingHelpers.ReadWord(reader));
        CurrentBestHeroesScore = int.Parse(ParsingHelpers.ReadWord(reader));
        AllTimeBestHeroesRank = int.Parse(ParsingHelpers.ReadWord(reader));
        AllTimeBestHeroesScore = int.Parse(ParsingHelpers.ReadWord(reader));
    }
}
