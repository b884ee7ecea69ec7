
/*
 * Tells the player a new outpost island was found. Show builds the title and top text from the
 * current map's name and fills the shipment display from ShipmentDesc. Hide destroys what the
 * display built, and Confirm just closes the panel. Show reads VikingOutpostDetails without a null
 * check, so outpost details must be loaded before the panel is shown.
 */
namespace KingdomsClient
{
    public class OutpostDiscoveredPanel : GamePanel
    {
        private readonly UIOutpostShipmentDisplay m_shipmentDisplay;

        public OutpostDiscoveredPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.OutpostDiscoveredPanel, null)
        {
            InitialiseLabel("BottomText", LocalizedStringID.Outpost_Description_IslandDiscovered2);
            InitialiseButton("Confirm", OnConfirmClicked);
            // Built once over the Shipment/Resources node and refilled on every Show.
            m_shipmentDisplay = new UIOutpostShipmentDisplay(TransformHelpers.FindIncludingInactive(Transform, "Shipment/Resources"));
        }

        public override void Hide(bool fade = false)
        {
            base.Hide(fade);
            m_shipmentDisplay.Destroy();
        }

        public override void Show(bool fade = false)
        {
            base.Show(fade);

            var mapIndex = ClientRealmState.VikingOutpostDetails.MapIndex;
            var mapName = ClientRealmState.BattleSystemSettings.OutpostSettings.MapSetups[mapIndex].MapName;
            SetTitle(string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Title_IslandDiscovered), mapName));
            InitialiseLabel("TopText", string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_IslandDiscovered1), mapName));
            InitialiseLabel("Shipment/Title", LocalizedStringID.Outpost_Header_ShipmentRequirement);
            m_shipmentDisplay.Populate(ClientRealmState.VikingOutpostDetails.ShipmentDesc);
        }

        private void OnConfirmClicked(UnityEngine.GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
