/*
 * Shows a church's pledge screen: the pledge count and the order bonus, plus one button that
 * starts or cancels a pledge. Setup stores the church's cell and draws at once. Each update then
 * picks one of two layouts. While the cell is pledging, the button cancels and a countdown
 * replaces the cost. Otherwise the pledge cost is shown and the button is enabled only if it is
 * affordable.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient {
	
	public class ChurchPledgePanel : GamePanel {
		
		private readonly UILabel m_pledgesMadeLabel;
		/// <summary>
		/// Localized once here and formatted on each update with the current cooldown reduction
		/// percent.
		/// </summary>
		private readonly string m_orderBonusFormatString;
		private readonly UILabel m_orderBonusLabel;
		private readonly UIButton m_confirmButton;
		private readonly UILabel m_costSectionTitleLabel;
		private readonly UILabel m_timeRemainingInfoLabel;
		
		/// <summary>
		/// Set by Setup; PanelFrameStepUpdate reads it, so Setup has to run before any update.
		/// </summary>
		private KingdomsRealm.GridCell m_churchCell;
		
		public ChurchPledgePanel(PanelManager panelManager) : base(panelManager, GamePanelType.ChurchPledgePanel) {
			SetTitle(LocalizedStringID.Church_Title_Pledge);
			
			InitialiseLabel("PledgesMadeTitle", LocalizedStringID.Church_Header_Pledge_PledgesMade);
			InitialiseLabel("OrderBonusTitle", LocalizedStringID.Church_Header_Pledge_OrderBonus);
			InitialiseLabel("Text", LocalizedStringID.Church_Description_Pledge);

			InitialiseButton("Exit", OnCancelClicked);
			
			m_costSectionTitleLabel = GetLabel("PledgeCostTitle");
			m_timeRemainingInfoLabel = GetLabel("TimeRemainingInfo");

			m_pledgesMadeLabel = GetLabel("PledgesMadeCount");
			
			m_orderBonusFormatString = LanguageManager.GetLocalizedString(LocalizedStringID.Church_Info_Pledge_OrderBonus);
			
			m_orderBonusLabel = GetLabel("OrderBonusInfo");
			
			m_confirmButton = InitialiseButton("PledgeButton", OnConfirmClicked, OnConfirmDisabledClicked);
			
			InitialiseConstructionCostLabels();
		}
		
		public void Setup(ClientChurchStructure church)
		{
			m_churchCell = church.GridCell;
			PanelFrameStepUpdate(0f);
		}
		
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			
			m_pledgesMadeLabel.text = ClientRealmState.PledgeCount.ToString();
			m_orderBonusLabel.text = string.Format(m_orderBonusFormatString,
					ClientRealmState.MilitaryConfig.PowerCooldownReductionPercent);
			
			// While pledging, the button becomes a cancel action, the cost is hidden and the
			// pledge timer's seconds are shown in its place.
			if (m_churchCell.IsPledging) {
				LocalizeLabel(m_costSectionTitleLabel, LocalizedStringID.Church_Header_Pledge_TimeRemaining);
				SetButtonlabel(m_confirmButton, LocalizedStringID.Structure_Action_CancelPledge);
				TransformHelpers.FindIncludingInactive(m_confirmButton.transform, "Icon").GetComponent<UISprite>().spriteName = "RE_icon_cross";
				HideConstructionCost();
				
				m_confirmButton.isEnabled = true;
				NGUITools.SetActive(m_timeRemainingInfoLabel.gameObject, true);
				
				EventTimer eventTimer = ClientRealmState.GetCellActionTimer(m_churchCell, CellActionType.Pledging);
				m_timeRemainingInfoLabel.text = UIManager.FormatTimePartial(eventTimer.Seconds);
			} else {
				LocalizeLabel(m_costSectionTitleLabel, LocalizedStringID.Church_Header_Pledge_PledgeCost);
				SetButtonlabel(m_confirmButton, LocalizedStringID.Structure_Action_Pledge);
				TransformHelpers.FindIncludingInactive(m_confirmButton.transform, "Icon").GetComponent<UISprite>().spriteName = "RE_icon_pledge";
				ConstructionCost pledgeCost = m_clientRealm.ChurchPledgeCost;
				ShowConstructionCost(pledgeCost);
				NGUITools.SetActive(m_timeRemainingInfoLabel.gameObject, false);
				
				// Outside a pledge the button is enabled only when the pledge cost is affordable.
				m_confirmButton.isEnabled = ClientRealmState.CanAfford(pledgeCost);
			}
		}
		
		private void OnCancelClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel(false);
		}
		
		/// <summary>
		/// The same button issues a pledge or a cancel depending on the cell's current state; the
		/// panel stays open, and later updates redraw it.
		/// </summary>
		private void OnConfirmClicked(GameObject button)
		{
			if (m_churchCell.IsPledging) {
                ClientRealmState.IssueCancelChurchPledgeOrder(m_churchCell);
            } else {
                ClientRealmState.IssueChurchPledgeOrder(m_churchCell);
            }
		}
		
		/// <summary>
		/// The button is disabled only in the non-pledging layout, so a disabled click always
		/// explains the pledge cost.
		/// </summary>
		private void OnConfirmDisabledClicked(GameObject button)
		{
			ShowInsufficientResourcesMessage(button, m_clientRealm.ChurchPledgeCost);
		}
	}
}
