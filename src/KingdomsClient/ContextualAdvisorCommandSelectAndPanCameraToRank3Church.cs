/*
 * Selects the first tier 3 church the realm reports and pans to it, waiting for the pan as its
 * base does.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class ContextualAdvisorCommandSelectAndPanCameraToRank3Church : ContextualAdvisorCommandPanCamera
    {
        public ContextualAdvisorCommandSelectAndPanCameraToRank3Church(float zoom, float time)
            : base(0, 0, zoom, time)
        {
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            GridCell churchCell = realmState.FindTier3Church();
            // With no such church, the coordinates stay at the constructor's 0, 0, so cell (0, 0)
            // is selected and panned to.
            if (churchCell != null)
            {
                m_cellX = churchCell.X;
                m_cellY = churchCell.Y;
            }

            realmState.TryChangeSelection(new CellSelection((ClientGridCell)realmState.HexGrid.GetCell(m_cellX, m_cellY), realmState));
            base.Execute(realmState, advisorEvent);
            return !DontWaitForReturnEvent;
        }
    }
}
