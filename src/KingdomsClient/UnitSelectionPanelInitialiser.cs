/*
 * Unlike the initialisers that take a KingdomsRealm.GridCell, this one stores a ClientGridCell and
 * forwards it to UnitSelectionPanel.Setup.
 */
namespace KingdomsClient
{
    public class UnitSelectionPanelInitialiser : GamePanelInitialiser
    {
        private readonly ClientGridCell m_unitsCell;
        
        public UnitSelectionPanelInitialiser(ClientGridCell unitsCell)
        {
            m_unitsCell = unitsCell;
        }
        
        public override bool Initialise(GamePanel panel)
        {
            (panel as UnitSelectionPanel).Setup(m_unitsCell);
            return true;
        }
    }
}
