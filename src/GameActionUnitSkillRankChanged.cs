/// <summary>
/// Implements a game action for a change of a unit's active skill rank; 0 means the skill was
/// reset.
/// </summary>
public class GameActionUnitSkillRankChanged : GameAction
{
    public GameActionUnitSkillRankChanged(int skillRank)
    {
        SkillRank = skillRank;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public int SkillRank { get; private set; }
}
