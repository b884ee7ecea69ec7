/*
 * Shows a confirmation panel for demolishing one grid cell. The constructor sets the fixed labels
 * and wires both buttons. It also takes the "Item" child out of the hierarchy and keeps it hidden
 * as a template for refund entries. Setup must run before each showing: it stores the cell and two
 * callbacks, then fills in the warning text, the building icon and name, the two refund-rate lines
 * and one cloned entry per refunded resource. Either button hides the current panel and then calls
 * the matching stored callback, if one was given.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KingdomsClient
{
	public class DemolishPanel : GamePanel
	{
		public DemolishPanel(PanelManager panelManager) : base(panelManager, GamePanelType.DemolishPanel)
		{
			string demolishString = LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Demolish);
			
			TransformHelpers.FindIncludingInactive(Transform, "Title").GetComponent<UILabel>().text = demolishString;
			TransformHelpers.FindIncludingInactive(Transform, "Refund").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Header_Refund);
			
			Transform demolishButton = TransformHelpers.FindIncludingInactive(Transform, "DemolishButton");
			demolishButton.GetComponent<UIButtonClick>().OnClicked = OnDemolishClicked;
			TransformHelpers.FindIncludingInactive(demolishButton, "Label").GetComponent<UILabel>().text = demolishString;
			
			Transform cancelButton = TransformHelpers.FindIncludingInactive(Transform, "Cancel");
			cancelButton.GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;

			m_resourceItem = TransformHelpers.FindIncludingInactive(Transform, "Item").gameObject;
			// Once detached, the template is no longer a child of the grid, so the clearing loop
			// in Setup cannot destroy it and grid layout ignores it.
			m_resourceItem.transform.parent = null;
			NGUITools.SetActive(m_resourceItem, false);
		}
		
		public void Setup(KingdomsRealm.GridCell cell, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel)
		{
			m_cell = cell;
			m_onAccept = onAccept;
			m_onCancel = onCancel;

			bool castle = m_cell.IsCastle;
			UILabel topTextLabel = TransformHelpers.FindIncludingInactive(Transform, "TopText").GetComponent<UILabel>();
			// For a castle, a red warning comes first, followed by the castle-specific text; any
			// other cell gets only the plain demolish info.
			topTextLabel.text = castle ? HTMLHelpers.Colour(LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Info_Castle_Warning), Color.red) + LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Info_Castle) : LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Info);
			topTextLabel.color = Color.white;

			TransformHelpers.FindIncludingInactive(Transform, "Icon").GetComponent<UISprite>().spriteName = ConstructionButtonAction.SpriteName(m_cell.CellType);
			var buildingLabel = TransformHelpers.FindIncludingInactive(Transform, "BuildingLabel").GetComponent<UILabel>();
			// The rank suffix is added only for upgradable types; other types get an empty string
			// after the trailing space.
			buildingLabel.text = LanguageManager.GetLocalizedString(ClientGridCell.GetLocalizedNameID(m_cell.CellType, false, m_cell.ExtractableResource)) + " "
			                     + (m_cell.IsUpgradableType ? UIManager.GetRankString(m_cell.Tier, "<RANK0>") : string.Empty);

			bool hasAdvisor = ClientRealmState.HasActiveAdvisor;
			// The two colours are swapped by advisor state, so whichever refund line currently
			// applies is white and the other is gray.
			Color inactiveColour = hasAdvisor ? Color.gray : Color.white;
			Color activeColour = hasAdvisor ? Color.white : Color.gray;
			string regularString = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Refund_NoAdvisor), 50);
			// The advisor line adds the advisor's Demolish effect percentage to the base of 50, so
			// an effect of 25 would show 75.
			string advisorString = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Demolish_Refund_Advisor), 50 + ClientRealmState.BattleSystemSettings.AdvisorEffectPercentages[(int)AdvisorEffectType.Demolish]);
			TransformHelpers.FindIncludingInactive(Transform, "RefundText").GetComponent<UILabel>().text = "<BULLET> " + HTMLHelpers.Colour(regularString, inactiveColour) + "\n<BULLET> " + HTMLHelpers.Colour(advisorString, activeColour);
			
			KingdomsRealm.ConstructionCost refund = ClientRealmState.GetDemolishRefund(m_cell);
			UIGridExtended grid = TransformHelpers.FindIncludingInactive(Transform, "Resources").GetComponent<UIGridExtended>();
			// The loop always removes child 0 and stops only when childCount reaches zero, so each
			// destroyed child must leave the grid straight away.
			while (grid.transform.childCount > 0)
			{
				NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
			}
			foreach (KeyValuePair<ResourceType, int> item in refund.Items)
			{
				ResourceType res = item.Key;
				int amount = item.Value;

				// Each clone starts inactive because the template is inactive, which is why it is
				// activated after its sprite and amount are set.
				GameObject newResourceItem = NGUITools.AddChild(grid.gameObject, m_resourceItem);
				newResourceItem.GetComponent<UISprite>().spriteName = IconTypeInfo.GetIconSpriteName(IconTypeInfo.GetIconType(res));
				TransformHelpers.FindIncludingInactive(newResourceItem.transform, "Label").GetComponent<UILabel>().text = amount.ToString();
				NGUITools.SetActive(newResourceItem, true);
			}
			// Layout runs once, after every clone has been added; an empty refund leaves the grid
			// empty.
			grid.Reposition();
		}
		
		#region Events

		private void OnDemolishClicked(GameObject button)
		{
			// The panel is hidden before the callback runs, so any panel the callback opens is not
			// the one hidden here.
			GamePanelManager.HideCurrentPanel();
			if (m_onAccept != null)
			{
				m_onAccept(button);
			}
		}

		private void OnCancelClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			if (m_onCancel != null)
			{
				m_onCancel(button);
			}
		}

		#endregion

		#region Private fields

		/// <summary>
		/// Set by Setup; it is read only inside Setup, to fill in the view.
		/// </summary>
		private KingdomsRealm.GridCell m_cell;
		private UIButtonClick.Clicked m_onAccept;
		private UIButtonClick.Clicked m_onCancel;
		
		/// <summary>
		/// The detached, inactive template that Setup clones for each refunded resource.
		/// </summary>
		private readonly GameObject m_resourceItem;

		#endregion
	}
}
