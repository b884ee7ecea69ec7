using KingdomsRealm;

/// <summary>
/// Implements a game action for the rewards of a won battle being paid.
/// </summary>
public class GameActionBattleRewardsObtained : GameAction
{
    public GameActionBattleRewardsObtained(BattleReward battleRewards)
    {
        BattleRewards = battleRewards;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public BattleReward BattleRewards { get; private set; }
}
