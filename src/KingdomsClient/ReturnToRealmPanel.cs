/*
 * Shows a confirmation dialog with a localized title and message and two buttons. Both buttons
 * hide the current panel, and only Confirm then calls ClientRealmState.ReturnToBritain.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ReturnToRealmPanel : GamePanel
    {
        public ReturnToRealmPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.ReturnToRealmPanel, null)
        {
            InitialiseLabel("Title", LocalizedStringID.Outpost_Title_ReturnToRealm);
            InitialiseLabel("Message", LocalizedStringID.Outpost_Description_ReturnToRealm);

            InitialiseButton("Confirm", OnConfirmClicked);
            InitialiseButton("Cancel", OnCancelClicked);
        }

        private void OnConfirmClicked(GameObject button)
        {
            // The panel is hidden first, so the dialog is already dismissed when ReturnToBritain
            // runs.
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.ReturnToBritain();
        }

        private void OnCancelClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }
    }
}
