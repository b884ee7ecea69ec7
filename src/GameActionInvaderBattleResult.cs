/*
 * Records the outcome of a battle against invaders: its type, whether the player won, and
 * optionally the cell. It logs an Invader_Battle_Result metrics event without changing cells.
 */
using KingdomsRealm;

public class GameActionInvaderBattleResult : GameAction
{
    private readonly GridCell m_cell;
    private readonly BattleType m_battleType;
    private readonly bool m_playerWon;

    public GameActionInvaderBattleResult(bool playerWon, BattleType battleType, GridCell cell)
    {
        m_cell = cell;
        m_battleType = battleType;
        m_playerWon = playerWon;
    }

    public override bool CellsChanged
    {
        get { return false; }
    }

    public override string MetricsID
    {
        get
        {
            return "Invader_Battle_Result";
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> MetricsValues
    {
        get
        {
            var parameters = new System.Collections.Generic.Dictionary<string, object>() 
            {
                { "Type", m_battleType }
            };

            parameters.Add("PlayerWon", m_playerWon);

            // Position is added only when a cell was supplied.
            if (m_cell != null)
            {
                parameters.Add("X", m_cell.X);
                parameters.Add("Y", m_cell.Y);
            }

            return parameters;
        }
    }
}
