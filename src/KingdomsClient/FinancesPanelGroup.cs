/*
 * Runs a tabbed finances window with three sub-panels (shop, voucher and gold exchange), each
 * fetched lazily from the panel manager and cached by tab. Tab buttons are found at construction
 * under children named Tab0 to Tab2. A click on a tab's icon maps its parent's name back to a tab
 * type, makes that the current tab and re-shows the group. Show displays the current sub-panel and
 * restarts a frame counter that, two visible frames later, hides any other sub-panel still
 * visible. Hide resets the selection to the shop tab.
 */
using System.Collections.Generic;
using UnityEngine;
namespace KingdomsClient
{
	public class FinancesPanelGroup : GamePanel
	{
		/// <summary>
		/// Holds the scene objects for one tab: its root transform, the background sprite swapped
		/// between selected and deselected art, and the icon sprite whose UIButton component
		/// receives clicks.
		/// </summary>
		private class TabButton
		{
			public FinancesPanelGroupTabType Type { get; set; }
			public Transform Transform { get; set; }
			public UISprite BackgroundSprite { get; set; }
			public UISprite ButtonSprite { get; set; }
			public UIButton Button
			{
				get
				{
					return this.ButtonSprite.GetComponent<UIButton>();
				}
			}
		}

		/// <summary>
		/// Caches one sub-panel per tab in an array indexed by the tab type's integer value, so the
		/// loops over 0 to 2 elsewhere rely on the three tab types casting to those indices.
		/// </summary>
		private class TabPanels
		{
			private readonly FinancesPanelGroup m_panelGroup;
			private readonly GamePanel[] m_panels = new GamePanel[3];
			public TabPanels(FinancesPanelGroup panelGroup)
			{
				this.m_panelGroup = panelGroup;
			}
			/// <summary>
			/// Reports whether the sub-panel has already been fetched, without fetching it; reading
			/// through the indexer below would fetch it as a side effect.
			/// </summary>
			public bool Contains(FinancesPanelGroupTabType panelType)
			{
				return this.m_panels[(int)panelType] != null;
			}
			public GamePanel this[FinancesPanelGroupTabType tabPanelType]
			{
				get
				{
					// On first access the panel manager is asked for the matching panel and the
					// result is kept; a type with no mapping leaves the slot null, so null is
					// returned and the lookup runs again next time.
					if (this.m_panels[(int)tabPanelType] == null)
					{
						GamePanelType gamePanelType = GamePanelType.None;
						switch (tabPanelType)
						{
						case FinancesPanelGroupTabType.Shop:
							gamePanelType = GamePanelType.ShopPanel;
							break;
						case FinancesPanelGroupTabType.Voucher:
							gamePanelType = GamePanelType.ShopVoucherPanel;
							break;
						case FinancesPanelGroupTabType.Exchange:
							gamePanelType = GamePanelType.GoldExchangePanel;
							break;
						}
						if (gamePanelType != GamePanelType.None)
						{
							this.m_panels[(int)tabPanelType] = this.m_panelGroup.GamePanelManager.GetPanel(gamePanelType);
						}
					}
					return this.m_panels[(int)tabPanelType];
				}
			}
		}

		private readonly Dictionary<FinancesPanelGroupTabType, FinancesPanelGroup.TabButton> m_tabs = new Dictionary<FinancesPanelGroupTabType, FinancesPanelGroup.TabButton>();
		private readonly FinancesPanelGroup.TabPanels m_tabPanels;
		private FinancesPanelGroupTabType m_currentTab;
		/// <summary>
		/// Counts frames since the last Show in which the current sub-panel was visible;
		/// PanelFrameStepUpdate acts only when it reaches exactly 2.
		/// </summary>
		private int m_updatePanelVisibility;

		private readonly UIGridExtended m_tabGrid;

		/// <summary>
		/// Maps the scene names of the tab roots to tab types; the constructor and both click
		/// handlers look names up here, so a tab object with any other name throws
		/// KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<string, FinancesPanelGroupTabType> TabNameTypePairs = new Dictionary<string, FinancesPanelGroupTabType>
		{
			{
				"Tab0",
				FinancesPanelGroupTabType.Shop
			},
			{
				"Tab1",
				FinancesPanelGroupTabType.Exchange
			},
			{
				"Tab2",
				FinancesPanelGroupTabType.Voucher
			}
		};
		public FinancesPanelGroupTabType CurrentTab
		{
			get
			{
				return this.m_currentTab;
			}
		}
		/// <summary>
		/// Contains is checked first so that asking about visibility never forces an unfetched
		/// sub-panel to be created.
		/// </summary>
		public bool HasVisiblePanel
		{
			get
			{
				for (int i = 0; i < 3; i++)
				{
					if (this.m_tabPanels.Contains((FinancesPanelGroupTabType)i) && this.m_tabPanels[(FinancesPanelGroupTabType)i].IsVisible)
					{
						return true;
					}
				}
				return false;
			}
		}
		public FinancesPanelGroup(GamePanelManager panelManager) : base(panelManager, GamePanelType.FinancesPanelGroupPanel, null)
		{
			this.m_tabPanels = new FinancesPanelGroup.TabPanels(this);
			this.m_tabGrid = TransformHelpers.FindIncludingInactive(this.Transform, "TabPanel").GetComponent<UIGridExtended>();
			for (int i = 0; i < 3; i++)
			{
				// Each Tab child must contain an Icon with UIButtonClick and UISprite components
				// and a Background with a UISprite; the tab type comes from the object's name, not
				// from i.
				Transform transform = TransformHelpers.FindIncludingInactive(this.Transform, "Tab" + i);
				Transform transform2 = TransformHelpers.FindIncludingInactive(transform, "Icon");
				FinancesPanelGroupTabType type = FinancesPanelGroup.TabNameTypePairs[transform.name];
				transform2.GetComponent<UIButtonClick>().OnClicked = new UIButtonClick.Clicked(this.OnTabClicked);
				transform2.GetComponent<UIButtonClick>().OnClickedDisabled = new UIButtonClick.Clicked(this.OnTabClickedDisabled);
				this.m_tabs.Add(type, new FinancesPanelGroup.TabButton
				{
					Type = type,
					Transform = transform,
					BackgroundSprite = TransformHelpers.FindIncludingInactive(transform, "Background").GetComponent<UISprite>(),
					ButtonSprite = transform2.GetComponent<UISprite>()
				});
			}
			// Paints the initial selection using the default value of m_currentTab.
			this.SetButtonImages();
		}

		public override void PostRealmDeserialization(int ackID)
		{
			// Only the current tab is forwarded, and only if its sub-panel has already been
			// fetched.
			if (this.m_tabPanels.Contains(this.m_currentTab))
			{
				this.m_tabPanels[this.m_currentTab].PostRealmDeserialization(ackID);
			}
		}
		public override void FirstPostRealmDeserialization()
		{
			for (int i = 0; i < 3; i++)
			{
				if (this.m_tabPanels.Contains((FinancesPanelGroupTabType)i))
				{
					this.m_tabPanels[(FinancesPanelGroupTabType)i].FirstPostRealmDeserialization();
				}
			}
			base.FirstPostRealmDeserialization();
		}
		public override void Show(bool fade = false)
		{
			this.SetButtonImages();
			// The sub-panel is shown and its pending changes are cleared before the group's own
			// base Show runs.
			GamePanel gamePanel = this.m_tabPanels[this.m_currentTab];
			gamePanel.Show(fade);
			this.ClientRealmState.ClearPanelChanges(gamePanel.PanelType);
			this.m_updatePanelVisibility = 0;
			base.Show(fade);
			// Pushes the sub-panel's tiled_background to a z of -1 and marks its UIPanel dirty so
			// the new depth is picked up.
			Transform transform = TransformHelpers.FindIncludingInactive(gamePanel.Transform, "tiled_background");
			Vector3 localPosition = transform.localPosition;
			localPosition.z = -1f;
			transform.localPosition = localPosition;
			gamePanel.Transform.GetComponent<UIPanel>().SetDirty();
		}
		public override void Hide(bool fade = false)
		{
			// Resetting to the shop tab means the next Show opens on the shop unless Setup or a
			// click picks another tab; the loop fetches all three sub-panels if they are not yet
			// cached.
			this.m_currentTab = FinancesPanelGroupTabType.Shop;
			for (int i = 0; i < 3; i++)
			{
				this.m_tabPanels[(FinancesPanelGroupTabType)i].Hide(fade);
			}
			base.Hide(fade);
		}

		public void ShowTabs(bool show)
		{
			// TabNode under the parent is always activated; show only toggles the individual tab
			// roots.
			NGUITools.SetActive(TransformHelpers.FindIncludingInactive(this.Transform.parent, "TabNode").gameObject, true);
			foreach (KeyValuePair<FinancesPanelGroupTabType, FinancesPanelGroup.TabButton> current in this.m_tabs)
			{
				NGUITools.SetActive(current.Value.Transform.gameObject, show);
			}
		}
		public GamePanelType Setup(FinancesPanelGroupTabType tabType, bool hideTabs)
		{			
			// Passing None keeps whatever tab is current; the returned panel type tells the caller
			// which sub-panel will be displayed.
			if (tabType != FinancesPanelGroupTabType.None)
			{
				this.m_currentTab = tabType;
			}
			GamePanel result = this.m_tabPanels[this.m_currentTab];
			this.ShowTabs(true);
			this.UpdateTabs();
			return result.PanelType;
		}
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			GamePanel gamePanel = this.m_tabPanels[this.m_currentTab];
			for (int i = 0; i < 3; i++)
			{
				// The counter only advances while the current sub-panel is visible, because &&
				// stops before the increment otherwise. Example: Show sets it to 0, the next such
				// frame makes it 1, and the one after makes it 2 and hides the other visible
				// sub-panels; later frames go past 2 and do nothing more.
				if (this.m_tabPanels.Contains((FinancesPanelGroupTabType)i) && this.m_tabPanels[(FinancesPanelGroupTabType)i].IsVisible && this.m_tabPanels[(FinancesPanelGroupTabType)i] == gamePanel && ++this.m_updatePanelVisibility == 2)
				{
					for (int j = 0; j < 3; j++)
					{
						if (j != i && this.m_tabPanels.Contains((FinancesPanelGroupTabType)j) && this.m_tabPanels[(FinancesPanelGroupTabType)j].IsVisible)
						{
							this.m_tabPanels[(FinancesPanelGroupTabType)j].Hide(false);
						}
					}
				}
			}
		}
		private void UpdateTabs()
		{
		    foreach (KeyValuePair<FinancesPanelGroupTabType, FinancesPanelGroup.TabButton> current in this.m_tabs)
		    {
		        // Every tab button is reactivated and enabled on each state update, then the grid
		        // is laid out again.
		        UIButton button = current.Value.Button;
		        NGUITools.SetActive(button.transform.gameObject, true);
		        button.isEnabled = true;			   
		    }
		    this.m_tabGrid.Reposition();
		}
		/// <summary>
		/// Gives the icon sprite for the selected tab; GetIconSpriteName gives the deselected
		/// counterpart.
		/// </summary>
		private static string GetIconHighlightSpriteName(FinancesPanelGroupTabType tabType)
		{
			switch (tabType)
			{
			case FinancesPanelGroupTabType.Shop:
				return "RE_panel_tab_merchant_guild";
			case FinancesPanelGroupTabType.Voucher:
				return "RE_panel_tab_redeem_code";
			case FinancesPanelGroupTabType.Exchange:
				return "RE_panel_tab_resource_exchange";				
			default:
				return string.Empty;
			}
		}
		private static string GetIconSpriteName(FinancesPanelGroupTabType tabType)
		{
			switch (tabType)
			{
			case FinancesPanelGroupTabType.Shop:
				return "RE_panel_tab_merchant_guild_deselect";
			case FinancesPanelGroupTabType.Voucher:
				return "RE_panel_tab_redeem_code_deselect";
			case FinancesPanelGroupTabType.Exchange:
				return "RE_panel_tab_resource_exchange_deselect";				
			default:
				return string.Empty;
			}
		}
		private void SetButtonImages()
		{
			foreach (KeyValuePair<FinancesPanelGroupTabType, FinancesPanelGroup.TabButton> current in this.m_tabs)
			{
				// The current tab gets the select background and the highlighted icon, and every
				// other tab gets the deselect pair; MarkAsChanged makes the icon sprite redraw.
				if (current.Value.Type == this.m_currentTab)
				{
					current.Value.BackgroundSprite.spriteName = "RE_panel_tab_select";
					current.Value.ButtonSprite.spriteName = FinancesPanelGroup.GetIconHighlightSpriteName(current.Value.Type);
				}
				else
				{
					current.Value.BackgroundSprite.spriteName = "RE_panel_tab_deselect";
					current.Value.ButtonSprite.spriteName = FinancesPanelGroup.GetIconSpriteName(current.Value.Type);
				}
				current.Value.ButtonSprite.MarkAsChanged();
			}
		}
		private void UpdateTabHighlighting()
		{
		}

        private void OnTabClickedDisabled(GameObject button)
        {
            // The clicked object is the Icon, so its parent's name is the tab key.
            FinancesPanelGroupTabType tabType = FinancesPanelGroup.TabNameTypePairs[button.transform.parent.name];
            if (tabType == FinancesPanelGroupTabType.Shop)
            {
                // Only the shop tab shows a message: with the shop available it says the player is
                // not in the kingdom, otherwise it says coming soon.
                LocalizedStringID localisedText = m_clientRealm.Shop.Available ? LocalizedStringID.DisabledTab_NotInKingdom : LocalizedStringID.DisabledTab_ComingSoon;                
				this.ClientRealmState.ShowMessage(localisedText, false, 0f, true);
			}
        }

        private void OnTabClicked(GameObject button)
		{
			FinancesPanelGroupTabType tabType = FinancesPanelGroup.TabNameTypePairs[button.transform.parent.name];
			// Clicking the tab that is already current does nothing.
			if (this.m_currentTab != tabType)
			{
				this.m_currentTab = tabType;
				this.Show(false);
				this.SetButtonImages();
			}
		}
		public override bool PanelStateUpdate(float deltaTime)
		{
			this.UpdateTabs();
			if (this.IsVisible && !this.ClientRealmState.TutorialActive)
			{
				this.UpdateTabHighlighting();
			}
			return base.PanelStateUpdate(deltaTime);
		}
	}
}
