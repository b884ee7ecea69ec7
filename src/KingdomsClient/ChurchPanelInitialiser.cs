/*
 * Keeps a church's grid cell and passes it to ChurchPanel.Setup. A panel of another type makes the
 * cast null and the Setup call throw.
 */
using KingdomsRealm;
namespace KingdomsClient
{
    public class ChurchPanelInitialiser : GamePanelInitialiser
    {
        private readonly GridCell m_churchCell;

        public ChurchPanelInitialiser(GridCell churchCell)
        {
            m_churchCell = churchCell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as ChurchPanel).Setup(m_churchCell);
            return true;
        }
    }
}
