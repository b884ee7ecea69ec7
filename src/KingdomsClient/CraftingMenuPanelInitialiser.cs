/*
 * Holds a grid cell and hands it to CraftingMenuPanel.Setup. The panel must be a
 * CraftingMenuPanel, or the cast yields null and the call throws.
 */
namespace KingdomsClient
{
    public class CraftingMenuPanelInitialiser : GamePanelInitialiser
    {
        private readonly KingdomsRealm.GridCell m_cell;

        public CraftingMenuPanelInitialiser(KingdomsRealm.GridCell cell)
        {
            m_cell = cell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as CraftingMenuPanel).Setup(m_cell);
            return true;
        }
    }
}
