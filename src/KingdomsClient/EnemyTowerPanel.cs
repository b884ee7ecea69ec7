/*
 * Shows an enemy watchtower, where the player opens the next region either by paying a tribute
 * cost or by meeting a renown requirement. The constructor finds the portrait, both action
 * buttons, the renown section and two layout grids, and sets the fixed labels. Setup stores the
 * tower cell and uses the tower index to pick the region title, lord texts and portrait. It shows
 * the renown option only when a requirement exists. While the panel is open, each frame update
 * hides it if the tower is no longer connected to the castle; otherwise it refreshes the tribute
 * cost and both buttons' enabled states. Both action handlers issue the open-region request, then
 * hide the panel and clear the selection.
 */
using KingdomsRealm;
using UnityEngine;


namespace KingdomsClient
{
	public class EnemyTowerPanel : GamePanel
	{
		public EnemyTowerPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.EnemyTowerPanel)
		{
			m_lordPortraitSprite = GetSprite("Portrait");

			m_payTributeButton = InitialiseButton("1 TributeButton", OnPayTributeButtonClicked, OnPayTributeDisabledButtonClicked, LocalizedStringID.Watchtower_Action_PayTribute);
			m_useRenownButton = InitialiseButton("2 RenownButton", OnUseRenownButtonClicked, OnUseRenownClickedWhenDisabled, LocalizedStringID.Watchtower_Action_UseRenown);

			m_renownTextLabel = GetLabel("RenownSectionTextLabel");
			m_renownSection = TransformHelpers.FindIncludingInactive(Transform, "RenownSection").gameObject;
			m_buttonsGrid = TransformHelpers.FindIncludingInactive(GameObject.transform, "CenterButtons").GetComponent<UIGridExtended>();
			m_openOptionsGrid = TransformHelpers.FindIncludingInactive(GameObject.transform, "OpenOptions").GetComponent<UIGridExtended>();

			InitialiseButton("Exit", OnExitClicked);

			InitialiseLabel("TributeSectionTitleLabel", LocalizedStringID.Watchtower_Header_PayTribute);
			InitialiseLabel("RenownSectionTitleLabel", LocalizedStringID.Watchtower_Header_UseRenown);
			InitialiseLabel("OrLabel", LocalizedStringID.Watchtower_Header_Or);

			InitialiseConstructionCostLabels();
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// A null tower cell counts as disconnected, so an update before Setup closes the
			// panel.
			bool connected = m_towerCell != null && m_towerCell.IsPathOrEnemyTowerConnectedToCastle;
			if (!connected)
			{
				GamePanelManager.HideCurrentPanel();
			}
			else
			{
				// The tribute cost is fetched again each frame, so the shown cost and the button's
				// enabled state follow the current resources.
				ConstructionCost tributeCost = ClientRealmState.GetEnemyTowerTributeCost();
				m_payTributeButton.isEnabled = ClientRealmState.CanAfford(tributeCost);
				ShowConstructionCost(tributeCost);
				m_useRenownButton.isEnabled = ClientRealmState.HasRequiredRenownToOpenNextRegion;
			}
		}

		public void Setup(GridCell cell, int index)
		{
			m_towerCell = cell;
			LocalizedStringID lordString = LocalizedStringID.None;
			LocalizedStringID slainLordString = LocalizedStringID.None;
			LocalizedStringID regionString = LocalizedStringID.None;
			string spriteName = null;

			// Only indexes 0 to 4 are mapped. Any other index leaves all three string IDs as None
			// and the portrait sprite name null.
			switch(index)
			{
				case 0:
					lordString = LocalizedStringID.Watchtower_Grasswell_Name;
					slainLordString = LocalizedStringID.Realm_EnemyTower1;
					regionString = LocalizedStringID.Region2_Name;
					spriteName = "RE_npc_portrait_01";
					break;
				case 1:
					lordString = LocalizedStringID.Watchtower_Wedgeford_Name;
					slainLordString = LocalizedStringID.Realm_EnemyTower2;
					regionString = LocalizedStringID.Region3_Name;
					spriteName = "RE_npc_portrait_fem_01";
					break;
				case 2:
					lordString = LocalizedStringID.Watchtower_Brookshire_Name;
					slainLordString = LocalizedStringID.Realm_EnemyTower3;
					regionString = LocalizedStringID.Region4_Name;
					spriteName = "RE_npc_portrait_02";
					break;
				case 3:
					lordString = LocalizedStringID.Watchtower_Leythorpe_Name;
					slainLordString = LocalizedStringID.Realm_EnemyTower4;
					regionString = LocalizedStringID.Region5_Name;
					spriteName = "RE_npc_portrait_03";
					break;
				case 4:
					lordString = LocalizedStringID.Watchtower_Avamore_Name;
					slainLordString = LocalizedStringID.Realm_EnemyTower5;
					regionString = LocalizedStringID.Region6_Name;
					spriteName = "RE_npc_portrait_04";
					break;

			}

			SetTitle(regionString);
			InitialiseLabel("LordSectionTitleLabel", lordString);
			InitialiseLabel("LordSectionTextLabel", slainLordString);
			m_lordPortraitSprite.spriteName = spriteName;

			GatedContentType requiredContentToOpenRegion = ClientRealmState.RequiredRenownToOpenNextRegion;

			// Count is used to mean there is no renown requirement, and then both the renown
			// button and its section are hidden.
			bool renownSectionVisible = requiredContentToOpenRegion != GatedContentType.Count;
			NGUITools.SetActive(m_useRenownButton.gameObject, renownSectionVisible);
			NGUITools.SetActive(m_renownSection, renownSectionVisible);
			// The button grid is laid out again right after the renown button is shown or hidden,
			// so the remaining buttons close the gap.
			m_buttonsGrid.Reposition();
			if (renownSectionVisible)
			{
				bool hasRequiredRenown = ClientRealmState.HasRequiredRenownToOpenNextRegion;
				m_useRenownButton.isEnabled = hasRequiredRenown;
				m_renownTextLabel.text = "<BULLET> " + ClientRealmState.GatedContent.UnlockRequirementsText(requiredContentToOpenRegion);
				m_renownTextLabel.color = hasRequiredRenown ? Color.white : Color.gray;
				
			}
            m_openOptionsGrid.Reposition();
		}

		void OnExitClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.ClearSelection();
		}

		#region Events
		void OnPayTributeButtonClicked(GameObject button)
		{
			// The argument picks the route: true pays the tribute, false uses renown in
			// OnUseRenownButtonClicked.
			ClientRealmState.IssueTryOpenRegion(true);
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.ClearSelection();
		}

		void OnUseRenownButtonClicked(GameObject button)
		{
			ClientRealmState.IssueTryOpenRegion(false);
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.ClearSelection();
		}
		/// <summary>
		/// Runs when the tribute button is disabled and shows which resources are short for the
		/// current tribute cost.
		/// </summary>
		void OnPayTributeDisabledButtonClicked(GameObject button)
		{
			ShowInsufficientResourcesMessage(button, ClientRealmState.GetEnemyTowerTributeCost());
		}

		/// <summary>
		/// Runs when the renown button is disabled and shows the unlock requirements text as a
		/// message.
		/// </summary>
		void OnUseRenownClickedWhenDisabled(GameObject button)
		{
			GatedContentType requiredRenownToOpenNextRegion = ClientRealmState.RequiredRenownToOpenNextRegion;
			ClientRealmState.ShowMessage(ClientRealmState.GatedContent.UnlockRequirementsText(requiredRenownToOpenNextRegion));
		}
		#endregion

		readonly GameObject m_renownSection;
		readonly UISprite m_lordPortraitSprite;

		readonly UIButton m_payTributeButton;
		readonly UIButton m_useRenownButton;
		readonly UILabel m_renownTextLabel;
        readonly UIGridExtended m_buttonsGrid;
        readonly UIGridExtended m_openOptionsGrid;

        /// <summary>
        /// Set by Setup; while it is null, every frame update hides the panel.
        /// </summary>
        GridCell m_towerCell;
	}
}
