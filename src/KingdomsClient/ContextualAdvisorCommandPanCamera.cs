/*
 * Pans the camera to a fixed grid cell and makes the advice wait until the pan ends. Completion
 * arrives through the OnCameraPanComplete callback, or through ConsiderPanComplete on the next
 * advisor frame when the pan cannot start and the camera is moved directly.
 */
namespace KingdomsClient
{
    public class ContextualAdvisorCommandPanCamera : ContextualAdvisorCommand
    {
        /// <summary>
        /// Protected so a subclass can retarget the pan before calling this Execute.
        /// </summary>
        protected int m_cellX;
        protected int m_cellY;
        private readonly float m_time;
        private readonly float m_zoom;

        public ContextualAdvisorCommandPanCamera(int cellX, int cellY, float zoom, float time)
        {
            m_cellX = cellX;
            m_cellY = cellY;
            m_zoom = zoom;
            m_time = time;
        }

        public override bool Execute(ClientRealmState realmState, ClientContextualAdvisorEvent advisorEvent)
        {
            UnityEngine.Vector3 position = ((ClientGridCell)realmState.ClientHexGrid.GetCell(m_cellX, m_cellY)).Position;
            if (realmState.TryPanCamera(position, m_time, m_zoom, realmState.ContextualAdvisor.OnCameraPanComplete) == false)
            {
                realmState.MoveCamera(position);
                realmState.ContextualAdvisor.ConsiderPanComplete = true;
            }
            advisorEvent.IsProcessingCommand = WaitForReturnEvent;
            return !DontWaitForReturnEvent;
        }
    }
}
