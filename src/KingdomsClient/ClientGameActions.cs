/*
 * Client-side game actions: ClientGameAction reports that none of them changes cells, and each
 * subclass only carries what its constructor receives, such as a selected cell, a closed panel
 * type, or the cell or mobile type for a construction popup.
 */
namespace KingdomsClient {
    public abstract class ClientGameAction : GameAction {
        protected ClientGameAction() : base() {}
        public override bool CellsChanged { get { return false; } }
    }
    public class ClientGameActionLowerQuality : ClientGameAction {
        public ClientGameActionLowerQuality() : base() {}
    }
    public class ClientGameActionConstructionPopup : ClientGameAction {
        private readonly GridCellType m_cellType;
        private readonly KingdomsRealm.MobileType m_mobileType;

        public ClientGameActionConstructionPopup(KingdomsRealm.MobileType mobileType) {
            m_mobileType = mobileType;
            m_cellType = GridCellType.None;
        }

        /// <summary>
        /// Each constructor sets one type and leaves the other as None, so CellType is None for a
        /// popup opened for a mobile type.
        /// </summary>
        public ClientGameActionConstructionPopup(GridCellType cellType) {
            m_cellType = cellType;
            m_mobileType = KingdomsRealm.MobileType.None;
        }

        public override GridCellType CellType { get { return m_cellType; } }
    }
    public class ClientGameActionSelectCell : ClientGameAction {
        public KingdomsRealm.GridCell GridCell { get; private set; }
        public ClientGameActionSelectCell(KingdomsRealm.GridCell cell) : base() {
            GridCell = cell;
        }
    }

    public class ClientGameActionPanelClosed : ClientGameAction {
        public GamePanelType PanelType { get; private set; }
        public ClientGameActionPanelClosed(GamePanelType panelType) : base() {
            PanelType = panelType;
        }
    }
    public class ClientGameActionSeasonBought : ClientGameAction {
        public ClientGameActionSeasonBought() : base() { }
    }
}
