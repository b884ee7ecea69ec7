/*
 * Shows the outpost cargo hold: the resources one shipment needs, the number of shipments made,
 * and a button that issues a make-shipment order. Each frame step reads the outpost details from
 * the realm state and greys any needed amount the player's resources don't cover. The button is
 * enabled only when no blocking order is pending, details exist and every amount is met. When the
 * shipment count changes, the count label swells and brightens, then eases back over half a
 * second. Hiding the panel also destroys the shipment display.
 */
using UnityEngine;

using System.Collections.Generic;

namespace KingdomsClient
{
    public class OutpostCargoPanel : GamePanel
    {
        /// <summary>
        /// Duration, in seconds, of the pulse played on the shipments label.
        /// </summary>
        private const float ShipmentsAnimTime = 0.5f;

        /// <summary>
        /// Seconds left in the current pulse. It counts down from ShipmentsAnimTime to zero, and
        /// zero means no pulse is playing.
        /// </summary>
        private float m_shipmentsAnimStart;

        /// <summary>
        /// Seeded in the constructor so the first frame step does not pulse for shipments made
        /// before the panel existed.
        /// </summary>
        private int m_lastShipmentsMade;

        private readonly UIOutpostShipmentDisplay m_shipmentDisplay;
        private readonly UILabel m_shipmentsLabel;
        private readonly UIButton m_makeShipmentButton;

        public OutpostCargoPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.OutpostCargoPanel, null)
        {
            SetTitle(LocalizedStringID.Outpost_Title_CargoHold);

            InitialiseLabel("Message", LocalizedStringID.AdvInfoPanel_Description_VikingOutpost);

            InitialiseLabel("Shipment/Title", LocalizedStringID.InfoPanel_Header_Shipments);
            InitialiseLabel("ShipmentsMade/Title", LocalizedStringID.Outpost_Header_ShipmentsMade);

            InitialiseLabel("MakeShipmentButton/Label", LocalizedStringID.Outpost_Action_MakeShipment);

            m_shipmentsLabel = GetLabel("ShipmentsMade/Amount");

            m_makeShipmentButton = InitialiseButton("MakeShipmentButton", OnMakeShipmentClicked, OnMakeShipmentClickedDisabled, null);
            InitialiseButton("Exit", OnExitClicked, null, null);

            m_shipmentDisplay = new UIOutpostShipmentDisplay(Transform.FindIncludingInactive("Shipment/Resources"));

            VikingOutpostDetails outpostDetails = ClientRealmState.VikingOutpostDetails;

            if (outpostDetails != null)
            {
                m_lastShipmentsMade = outpostDetails.ShipmentsMade;
            }
        }

        public override void Hide(bool fade = false)
        {
            base.Hide(fade);

            m_shipmentDisplay.Destroy();
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            VikingOutpostDetails outpostDetails = ClientRealmState.VikingOutpostDetails;

            // The && chain means UpdateShipmentResources, which refreshes the resource cells, runs
            // only when no order is blocking and the details exist. That method dereferences the
            // outpost details without checking them itself.
            bool isEnabled = !ClientRealmState.HasBlockingPendingOrder && outpostDetails != null && UpdateShipmentResources();

            m_makeShipmentButton.isEnabled = isEnabled;

            m_shipmentsLabel.text = (outpostDetails != null ? outpostDetails.ShipmentsMade : 0).ToString();

            if (outpostDetails == null)
            {
                return;
            }

            // A change in the count restarts the pulse at full length, even if a previous pulse is
            // still running.
            if (m_lastShipmentsMade != outpostDetails.ShipmentsMade)
            {
                m_shipmentsAnimStart = ShipmentsAnimTime;
                m_lastShipmentsMade = outpostDetails.ShipmentsMade;
                m_shipmentsLabel.text = outpostDetails.ShipmentsMade.ToString();
            }

            if (m_shipmentsAnimStart > 0.0f)
            {
                m_shipmentsAnimStart = Mathf.Max(0.0f, m_shipmentsAnimStart - deltaTime);

                // scaleChange rises from 0 to 1 as the timer runs down, so sin(PI * scaleChange)
                // goes 0, 1, 0. For example, with 0.25s left, scaleChange is 0.5, animFraction is
                // 1, and the label is drawn at scale 2 with full overbright.
                float scaleChange = (1.0f - m_shipmentsAnimStart / ShipmentsAnimTime);
                float animFraction = Mathf.Sin(Mathf.PI * scaleChange);

                Vector2 offset = Vector2.one + Vector2.one * animFraction;
                m_shipmentsLabel.transform.localScale = new Vector3(offset.x, offset.y, 1.0f);

                m_shipmentsLabel.overbright = animFraction;
            }
        }

        private bool UpdateShipmentResources()
        {
            bool outpostCanMakeShipment = true;

            Dictionary<ResourceType, GameObject> shipmentCells = m_shipmentDisplay.Populate(ClientRealmState.VikingOutpostDetails.ShipmentDesc);
            Dictionary<string, int> resources = ClientRealmState.GetPlayerResources();

            foreach (KeyValuePair<ResourceType, GameObject> resourceItem in shipmentCells)
            {
                ResourceType resourceType = resourceItem.Key;

                // Player resources are keyed by the enum's name string, so a resource type missing
                // from that dictionary throws KeyNotFoundException.
                int resourceAmount = resources[resourceType.ToString()];
                int amountNeeded = ClientRealmState.VikingOutpostDetails.ShipmentDesc.Amount(resourceType);

                UILabel amountLabel = resourceItem.Value.GetComponentInChildren<UILabel>();
                amountLabel.text = amountNeeded.ToString();

                // The loop continues past a shortfall, so every short amount is greyed, not just
                // the first. For example, needing 10 of a resource while holding 7 greys that
                // label and makes the method return false.
                bool hasEnough = resourceAmount >= amountNeeded;

                amountLabel.color = hasEnough ? Color.white : Color.gray;

                if (!hasEnough)
                {
                    outpostCanMakeShipment = false;
                }
            }

            return outpostCanMakeShipment;
        }

        private void OnMakeShipmentClicked(GameObject button)
        {
            ClientRealmState.IssueMakeShipmentOrder();
        }

        private void OnMakeShipmentClickedDisabled(GameObject button)
        {
            // A pending blocking order also disables the button, so the resource message is shown
            // only when no such order exists.
            if (!ClientRealmState.HasBlockingPendingOrder)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.CargoPanel_NotEnoughResources, false, 0.0f, true);
            }
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
