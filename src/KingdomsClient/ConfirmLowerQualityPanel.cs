/*
 * Asks the player to accept lower graphics quality. Exit closes the panel and reports a decline to
 * the contextual advisor, and Confirm reports acceptance without closing the panel here.
 */
using KingdomsClient;
using UnityEngine;

namespace KingdomsClient {
	
	public class ConfirmLowerQualityPanel : GamePanel {
		
		public ConfirmLowerQualityPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.ConfirmLowerQualityPanel) {
			InitialiseLabel("Title", LocalizedStringID.ContextualAdvisor_Title_Performance);
			
			Transform exitPanel = TransformHelpers.FindIncludingInactive(Transform, "Exit");
			UIButtonClick panelUICancelClick = exitPanel.GetComponent<UIButtonClick>();
			panelUICancelClick.OnClicked = OnExitClicked;
			
			UILabel messageLabel = TransformHelpers.FindIncludingInactive(Transform, "Message").GetComponent<UILabel>();
			messageLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.ContextualAdvisor_Performance);
			
			Transform confirmButton = TransformHelpers.FindIncludingInactive(Transform, "ConfirmButton");
			UIButtonClick confirmButtonClick = confirmButton.GetComponent<UIButtonClick>();
			confirmButtonClick.OnClicked = OnConfirmClicked;
			
			UILabel confirmLabel = TransformHelpers.FindIncludingInactive(confirmButton, "ConfirmLabel").GetComponent<UILabel>();
			confirmLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Action_Confirmation);
		}
		
		/// <summary>
		/// The panel is hidden before the decline is reported.
		/// </summary>
		private void OnExitClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel(false);
			ClientRealmState.ContextualAdvisor.OnLowerQualityDeclined();
		}
		
		/// <summary>
		/// Unlike exit, this handler leaves hiding the panel to other code.
		/// </summary>
		private void OnConfirmClicked(GameObject button)
		{
			ClientRealmState.ContextualAdvisor.OnLowerQualityAccepted();
		}
	}
}
