/*
 * Holds a finished battle's info, its rewards and the PVP rank change. It never marks cells as
 * changed and reports a Battle_Result_Realm metrics event with the battle name, ID, outcome and
 * any rewards.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Implements the result of a battle.
/// </summary>
public class GameActionBattleResult : GameAction
{
    public readonly BattleReward Rewards;
    private readonly int m_pvpRankChange;
    private readonly CompletedBattleInfo m_battleInfo;

    public GameActionBattleResult(CompletedBattleInfo battleInfo, BattleReward rewards, int pvpRankChange)
    {
        m_battleInfo = battleInfo;
        m_pvpRankChange = pvpRankChange;
        Rewards = rewards;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Battle_Result_Realm";
        }
    }

    public CompletedBattleInfo BattleInfo
    {
        get { return m_battleInfo; }
    }

    public int PVPRankchange
    {
        get { return m_pvpRankChange; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Friendly battles are always logged as "Duel". Otherwise spaces in the battle ID
            // become underscores, so "Dark Forest" becomes "Dark_Forest".
            string battleName = m_battleInfo.BattleID;
            if (BattleInfo.Friendly) battleName = "Duel";

            var parameters = new Dictionary<string, object>()
            {
                { "Battle_Name", battleName.Replace(" ", "_") },
                { "Battle_ID", m_battleInfo.NameStringID },
                { "Result", m_battleInfo.PlayerWon ? "win" : "lost" }
            };

            // A reward slot is skipped when its type is ResourceType.Count or its amount is zero
            // or less. If both slots share a type, the second Add throws because the key already
            // exists.
            if (Rewards != null)
            {
                if (Rewards.Type1 != ResourceType.Count && Rewards.Amount1 > 0)
                {
                    parameters.Add("Reward_" + Rewards.Type1, Rewards.Amount1);
                }

                if (Rewards.Type2 != ResourceType.Count && Rewards.Amount2 > 0)
                {
                    parameters.Add("Reward_" + Rewards.Type2, Rewards.Amount2);
                }
            }

            return parameters;
        }
    }
}
