/*
 * Carries a grid cell and the current day number and passes both to DailyRewardPanel.Setup. The
 * day value is stored as given, with no range check here.
 */
namespace KingdomsClient
{
    public class DailyRewardPanelInitialiser : GamePanelInitialiser
    {
        private readonly KingdomsRealm.GridCell m_cell;
        private readonly int m_currentDay;

        public DailyRewardPanelInitialiser(KingdomsRealm.GridCell cell, int currentDay)
        {
            m_cell = cell;
            m_currentDay = currentDay;
        }
        
        public override bool Initialise(GamePanel panel)
        {
            (panel as DailyRewardPanel).Setup(m_cell, m_currentDay);
            return true;
        }
    }
}
