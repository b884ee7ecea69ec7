/*
 * Pairs a tower's grid cell with an integer tower index and passes both to EnemyTowerPanel.Setup.
 * The index is stored as given, with no bounds check here.
 */
namespace KingdomsClient
{
    public class EnemyTowerPanelInitialiser : GamePanelInitialiser
    {
        private readonly KingdomsRealm.GridCell m_towerCell;
        private readonly int m_towerIndex;

        public EnemyTowerPanelInitialiser(KingdomsRealm.GridCell towerCell, int towerIndex)
        {
            m_towerCell = towerCell;
            m_towerIndex = towerIndex;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as EnemyTowerPanel).Setup(m_towerCell, m_towerIndex);
            return true;
        }
    }
}
