/*
 * Decides which game UI panel is on screen and keeps UI layers, input and per-frame updates in
 * step with that choice. Panels occupy two slots: a normal one and an overlay stacked above it.
 * TryShowPanel decides whether a requested panel may take a slot, initialises it and sets the
 * camera layers; most TryShow and Show wrappers just build an initialiser for it, while info and
 * advisor panels are shown directly. Each frame FrameStepUpdate retries queued modal panels,
 * recomputes which always-present info panels should show, shows or hides the cell options panel
 * and then steps panel updates. Panels report their show and hide transitions through the OnPanel
 * callbacks, which maintain the modal, options and transitioning sets that the other checks read.
 */
namespace KingdomsClient {
	using System.Collections.Generic;
	using KingdomsRealm;
	using UnityEngine;

	public class GamePanelManager : PanelManager
	{
		/// <summary>
		/// Slot for the base panel. It stays set while an overlay sits above it, and ActivePanel
		/// falls back to it once the overlay slot is cleared.
		/// </summary>
		private GamePanel m_activeNormalPanel;
		/// <summary>
		/// Slot for the top overlay panel. While it is set it is the ActivePanel, and the NGUI2
		/// layer takes input.
		/// </summary>
		private GamePanel m_activeOverlayPanel;
		/// <summary>
		/// Raised by OnPanelFinishedHiding when a modal panel finishes hiding. UpdateActivePanels
		/// stops its modal loop at its next check and clears the flag.
		/// </summary>
		private bool m_breakModalUpdates;
		/// <summary>
		/// Mode of the last TryShowTutorialAdvisor call, reset to None by HideAdvisor.
		/// UpdateAdvisorPanel acts only in Instruction mode.
		/// </summary>
		private AdvisorPanelMode m_advisorPanelMode;
		/// <summary>
		/// Modal non-overlay panels from OnPanelStartShowing until OnPanelFinishedHiding. A
		/// non-empty set makes HasActiveModalPanel true and holds back queued modal panels.
		/// </summary>
		private readonly HashSet<GamePanel> m_modalUpdatables;
		/// <summary>
		/// Cell options panels between starting to show and finishing hiding.
		/// </summary>
		private readonly List<GamePanel> m_optionsUpdatables;
		/// <summary>
		/// Panels in the middle of a show or hide. IsButtonPanelTransitioning reports whether a
		/// button lies in one of these.
		/// </summary>
		private readonly List<GamePanel> m_transitioningPanels;
		/// <summary>
		/// Modal panels queued by TryShowPanel when GetPanel gave no panel. The key is the type, so
		/// each type is queued once with its first initialiser. TryShowPendingModalPanels retries
		/// them.
		/// </summary>
		private readonly Dictionary<GamePanelType, GamePanelInitialiser> m_pendingModalPanels;
		/// <summary>
		/// Render-to-texture object. Its layer is moved between the base and overlay UI layers to
		/// follow whichever slot is on top.
		/// </summary>
		private readonly GameObject m_goRender2Texture;
		/// <summary>
		/// Per-frame gate for each info panel, rewritten by FrameStepUpdate. It is empty until the
		/// first FrameStepUpdate, so UpdateNonModalShowStates does nothing before then.
		/// </summary>
		private readonly Dictionary<GamePanelType, bool> m_nonModalPanelShowFilters;
		/// <summary>
		/// Wanted visibility of each info panel; a panel shows only when both its filter and its
		/// state are true. FrameStepUpdate sets most states; the user info panels are set by
		/// TryShowUserInfoPanel and ShowOutpostUserInfoPanel.
		/// </summary>
		private readonly Dictionary<GamePanelType, bool> m_nonModalPanelShowStates;

		/// <summary>
		/// Every panel that has a show filter starts with a hidden show state, since
		/// UpdateNonModalShowStates reads the state of each filtered panel.
		/// </summary>
		public GamePanelManager(UIManager uiManager, ClientRealm clientRealm, ClientRealmState clientRealmState)
			: base(clientRealm.DynamicTextureManager)
		{
			UIManager = uiManager;
			ClientRealm = clientRealm;
			ClientRealmState = clientRealmState;
			m_modalUpdatables = new HashSet<GamePanel>();
			m_optionsUpdatables = new List<GamePanel>();
			m_transitioningPanels = new List<GamePanel>();
			m_pendingModalPanels = new Dictionary<GamePanelType, GamePanelInitialiser>();
			// Looked up once under the UI root, including inactive objects, and kept for layer
			// switching in TryShowPanel and HidePanel.
			m_goRender2Texture = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "Render2Texture").gameObject;
			m_nonModalPanelShowFilters = new Dictionary<GamePanelType, bool>();
			m_nonModalPanelShowStates = new Dictionary<GamePanelType, bool>
			{
				{ GamePanelType.TopPanel, false },
				{ GamePanelType.UserInfoPanel, false },
				{ GamePanelType.OutpostUserInfoPanel, false },
				{ GamePanelType.RealmMenuPanel, false },
				{ GamePanelType.CellInfoPanel, false },
				{ GamePanelType.QuestsInfoPanel, false }
			};
		}

		#region Misc Utilities

		public GamePanel ActivePanel
		{
			// The overlay wins when both slots are filled, so every Active property and the
			// canShow rules in TryShowPanel see the top panel.
			get { return m_activeOverlayPanel ?? m_activeNormalPanel; }
		}

		public override bool AreOptionsPanelsVisible
		{
			get { return (ActivePanelType == GamePanelType.GameMenuPanel || ActivePanelType == GamePanelType.GameOptionsPanel); }
		}

		public bool ActivePanelIsOverlay
		{
			get { return m_activeOverlayPanel != null; }
		}

		public SelectionOptionsPanel ActiveOptionsPanel { get; set; }
		/// <summary>
		/// Any non-zero value makes FrameStepUpdate hide every info panel except TopPanel. The
		/// value is only ever compared with zero here.
		/// </summary>
		public int ExclusivePanel { get; set; }

		public bool IsSeasonPanelVisible
		{
			get { return ActivePanelType == GamePanelType.SeasonInfoPanel; }
		}

		#endregion
		#region Generic TryShow

		public SetupsPanelGroup SetupsPanelGroup
		{
			get { return (SetupsPanelGroup)this.GetPanel(GamePanelType.SetupsPanelGroupPanel); }
		}

		public RecordsPanelGroup RecordsPanelGroup
		{
			get { return (RecordsPanelGroup)this.GetPanel(GamePanelType.RecordsPanelGroupPanel); }
		}

		public FinancesPanelGroup FinancesPanelGroup
		{
			get { return (FinancesPanelGroup)this.GetPanel(GamePanelType.FinancesPanelGroupPanel); }
		}
		#endregion
		public bool IsBattlePanelVisible
		{
			get { return ActivePanelType == GamePanelType.BattleTypePanel || ActivePanelType == GamePanelType.MissionsBattlePanel || ActivePanelType == GamePanelType.QuestBattlePanel; }
		}

		public UIManager UIManager { get; private set; }
		public ClientRealm ClientRealm { get; private set; }
		public ClientRealmState ClientRealmState { get; private set; }

		public GamePanelType ActivePanelType
		{
			// None when neither slot holds a panel.
			get { return (ActivePanel != null) ? ActivePanel.PanelType : GamePanelType.None; }
		}

		public GamePanelType ActiveNonOverlayPanelType
		{
			// Type of the panel in the normal slot, ignoring any overlay above it.
			get { return (m_activeNormalPanel != null) ? m_activeNormalPanel.PanelType : GamePanelType.None; }
		}

		#region UserInfoPanels
		public QuestsInfoPanel QuestsInfoPanel
		{
			get { return (QuestsInfoPanel)this.GetPanel(GamePanelType.QuestsInfoPanel); }
		}

		public TopPanel TopPanel
		{
			get { return (TopPanel)this.GetPanel(GamePanelType.TopPanel); }
		}

		public CellInfoPanel CellInfoPanel
		{
			get { return (CellInfoPanel) this.GetPanel(GamePanelType.CellInfoPanel); }
		}

		public RealmMenuPanel RealmMenuPanel
		{
			get { return (RealmMenuPanel) this.GetPanel(GamePanelType.RealmMenuPanel); }
		}

		public ConstructionOptionsPanel ConstructionOptionsPanel
		{
			get { return (ConstructionOptionsPanel)this.GetPanel(GamePanelType.ConstructionOptionsPanel); }
		}

		public StructureOptionsPanel StructureOptionsPanel
		{
			get { return (StructureOptionsPanel) this.GetPanel(GamePanelType.StructureOptionsPanel); }
		}

		public GrazerOptionsPanel GrazerOptionsPanel
		{
			get { return (GrazerOptionsPanel) this.GetPanel(GamePanelType.GrazerOptionsPanel); }
		}

		private UserInfoPanel UserInfoPanel
		{
			get { return (UserInfoPanel)this.GetPanel(GamePanelType.UserInfoPanel); }
		}

		public ConstructionPopupPanel ConstructionPopupPanel
		{
			get
			{
				bool firstTime;
				// firstTime limits the scale tweak to the fetch that GetPanel reports as the
				// first. On normal screens the factor is 1, leaving the scale unchanged.
				ConstructionPopupPanel constructionPopupPanel = (ConstructionPopupPanel)this.GetPanel(GamePanelType.ConstructionPopupPanel, out firstTime);

				if(firstTime)
				{
					TransformHelpers.FindIncludingInactive(constructionPopupPanel.Transform, "ConstructionPopupPanel").localScale = Vector3.one * (Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.AdditionalConstructionPopupScale : 1.0f);
				}

				return constructionPopupPanel;
			}
		}

		private AdvisorSmallPanel AdvisorSmallPanel
		{
			get
			{
				bool firstTime;
				AdvisorSmallPanel advisorSmallPanel = (AdvisorSmallPanel)this.GetPanel(GamePanelType.AdvisorSmallPanel, out firstTime);

				// On small screens only, the inner AdvisorSmallPanel transform is scaled once by
				// the small-screen advisor factor.
				if(Client.IsSmallScreen && firstTime)
				{
					TransformHelpers.FindIncludingInactive(advisorSmallPanel.Transform, "AdvisorSmallPanel").localScale = Vector3.one * (Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.AdditionalAdvisorScale : 1.0f);
				}

				return advisorSmallPanel;
			}
		}

		private AdvisorVerySmallPanel AdvisorVerySmallPanel
		{
			get
			{
				bool firstTime;
				AdvisorVerySmallPanel advisorVerySmallPanel = (AdvisorVerySmallPanel)this.GetPanel(GamePanelType.AdvisorVerySmallPanel, out firstTime);

				if(Client.IsSmallScreen && firstTime)
				{
					Transform root = TransformHelpers.FindIncludingInactive(advisorVerySmallPanel.Transform, "AdvisorVerySmallPanel");
					root.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalAdvisorScale;
				}

				return advisorVerySmallPanel;
			}
		}

		#endregion
		#region FinancesPanel
		public FinancesPanelGroupTabType CurrentFinancePanelGroupTab
		{
			// None unless the finances group has a visible sub-panel.
			get { return IsFinancePanelGroupVisible ? ((FinancesPanelGroup)this.GetPanel(GamePanelType.FinancesPanelGroupPanel)).CurrentTab : FinancesPanelGroupTabType.None; }
		}

		public SetupsPanelGroupTabType CurrentSetupsPanelGroupTab
		{
			get { return IsSetupsPanelGroupVisible ? ((SetupsPanelGroup)this.GetPanel(GamePanelType.SetupsPanelGroupPanel)).CurrentTab : SetupsPanelGroupTabType.None; }
		}

		public bool IsFinancePanelGroupVisible
		{
			// Checking m_panels first means the group is not fetched through GetPanel unless it is
			// already there.
			get { return (m_panels.ContainsKey(GamePanelType.FinancesPanelGroupPanel) && ((FinancesPanelGroup)this.GetPanel(GamePanelType.FinancesPanelGroupPanel)).HasVisiblePanel); }
		}

		public RecordsPanelGroupTabType CurrentRecordsPanelGroupTab
		{
			get { return IsRecordsPanelGroupVisible ? ((RecordsPanelGroup)this.GetPanel(GamePanelType.RecordsPanelGroupPanel)).CurrentTab : RecordsPanelGroupTabType.None; }
		}

		public bool IsSetupsPanelGroupVisible
		{
			get { return (m_panels.ContainsKey(GamePanelType.SetupsPanelGroupPanel) && ((SetupsPanelGroup)this.GetPanel(GamePanelType.SetupsPanelGroupPanel)).HasVisiblePanel); }
		}

		public bool IsRecordsPanelGroupVisible
		{
			get { return (m_panels.ContainsKey(GamePanelType.RecordsPanelGroupPanel) && ((RecordsPanelGroup)this.GetPanel(GamePanelType.RecordsPanelGroupPanel)).HasVisiblePanel); }
		}

		public bool IsPanelVisible(GamePanelType panelType)
		{
			// True for the top panel by type, or for any panel already in m_panels that reports
			// itself visible, such as an info panel or a panel under an overlay.
			return this.ActivePanelType == panelType || (m_panels.ContainsKey(panelType) && this.GetPanel(panelType).IsVisible);
		}
		#endregion
		#region Handling panel transitions

		/// <summary>
		/// True while the popup is being shown or is already visible. Reading this property fetches
		/// the popup through the ConstructionPopupPanel getter.
		/// </summary>
		public bool ConstructionPopupActive { get { return this.ConstructionPopupPanel.IsBeingShown || this.ConstructionPopupPanel.IsVisible; } }

		public void OnAddFriendStatusChanged(string playerName, AddFriendStatus status)
		{
			// A status of None carries no response, so the friends panel is left alone.
			if(status != AddFriendStatus.None)
			{
				FriendsSetupPanel panel = (FriendsSetupPanel)this.GetPanel(GamePanelType.FriendsSetupPanel);
				panel.SetupForFriendResponse(playerName, status);
			}
		}

		public override void OnExitTermsAndConditions()
		{
			RegistrationPanel panel = (RegistrationPanel)this.GetPanel(GamePanelType.RegistrationPanel);
			panel.OnExitTermsAndConditions();
		}

		#endregion
		public bool IsPanelButton(GameObject gameObject)
		{
			// Matches by hierarchy only. A child of any panel root in m_panels counts, whether or
			// not that panel is visible.
			foreach(GamePanel panel in m_panels.Values)
			{
				if(TransformHelpers.HasParent(gameObject.transform, panel.GameObject.transform))
				{
					return true;
				}
			}

			return false;
		}

		public void PostRealmDeserialization(int ackID, bool first)
		{
			// The first pass sets the user info state and lets every created panel do its
			// first-time work. Later passes refresh the user info state and notify only the panels
			// on screen.
			if(first)
			{
				FirstPostRealmDeserialization();
			}
			else
			{
				TryShowUserInfoPanel();

				if(ActivePanel != null)
				{
					ActivePanel.PostRealmDeserialization(ackID);
				}

				if(ActiveOptionsPanel != null)
				{
					ActiveOptionsPanel.PostRealmDeserialization(ackID);
				}

				// The remaining visible non-modal panels are notified, skipping the active and
				// options panels already called above so none gets the ackID twice. A visible
				// modal panel that is not the active one is not notified.
				foreach(GamePanel panel in m_panels.Values)
				{
					if(!panel.IsModal)
					{
						if(panel.IsVisible && (panel != ActiveOptionsPanel && panel != ActivePanel))
						{
							panel.PostRealmDeserialization(ackID);
						}
					}
				}
			}
		}

		#region UserInfoPanel
		public void UpdateUserAvatar(PortraitConfig avatarPortraitConfig)
		{
			this.UserInfoPanel.UpdateAvatar(avatarPortraitConfig);
		}
		#endregion
		#region AdvisorPanel
		public void HideAdvisor(AdvisorPanelMode mode)
		{
			// Instruction mode uses the two small advisor panels, and the other listed modes use
			// the full AdvisorPanel. None, or any unlisted mode, hides nothing but still resets
			// the mode below.
			switch(mode)
			{
				case AdvisorPanelMode.Instruction:
					{
						this.AdvisorSmallPanel.Hide();
						this.AdvisorVerySmallPanel.Hide();
						break;
					}

				case AdvisorPanelMode.Story:
				case AdvisorPanelMode.Quest:
				case AdvisorPanelMode.Registration:
					{
						m_panels[GamePanelType.AdvisorPanel].Hide();
						break;
					}
			}

			m_advisorPanelMode = AdvisorPanelMode.None;
		}

		public void UpdateAdvisorPanel()
		{
			if(m_advisorPanelMode == AdvisorPanelMode.Instruction)
			{
				// When the small panel is showing but TutorialAdvisorPanelToUse now picks the very
				// small one, the text is copied across and the two panels swap.
				if (this.AdvisorSmallPanel.IsVisible && this.TutorialAdvisorPanelToUse != this.AdvisorSmallPanel)
				{
					this.AdvisorSmallPanel.Hide();
					this.AdvisorVerySmallPanel.Setup(this.AdvisorSmallPanel.Text);
					this.AdvisorVerySmallPanel.Show();
				}

				// Focus is refreshed only while the small panel's GameObject is active, using the
				// camera controllable from the realm state.
				if (NGUITools.GetActive(this.AdvisorSmallPanel.GameObject))
				{
					this.AdvisorSmallPanel.UpdateFocus(this.ClientRealmState.CameraControllable);
				}
			}
		}
		#endregion
		#region SimpleConfirmationPanel
		public void TryShowSimpleConfirmationPanel(string title, string message, SimpleConfirmationPanelInitialiser.ConfirmDelegate onConfirm, SimpleConfirmationPanelInitialiser.CancelDelegate onCancel)
		{
			this.TryShowPanel(GamePanelType.SimpleConfirmationPanel, new SimpleConfirmationPanelInitialiser(title, message, onConfirm, onCancel));
		}
		#endregion
		#region SetupsPanel
		public void ShowSetupsPanelGroupTabs(bool show)
		{
			this.SetupsPanelGroup.ShowTabs(show);
		}
		#endregion
		#region RecordsPanel
		public void ShowRecordsPanelGroupTabs(bool show)
		{
			this.RecordsPanelGroup.ShowTabs(show);
		}
		#endregion
		#region FinancesPanel
		#endregion
		#region OptionsPanels
		public void HideSelectedCellOptionsPanel()
		{
			// Clearing the reference stops ShowOrHideCellOptionsPanel from bringing the panel back
			// once no panel is active.
			if(ActiveOptionsPanel != null)
			{
				ActiveOptionsPanel.Hide();
				ActiveOptionsPanel = null;
			}
		}
		#endregion
		#region StructuresPanels
		#endregion

		#region Generic.

		public override void HideAllPanels()
		{
			// Each HideCurrentPanel call clears one slot through HidePanel, overlay first, so with
			// both slots filled this loops twice.
			while(ActivePanel != null)
			{
				HideCurrentPanel();
			}
		}

		public void HidePanel(GamePanelType panelType)
		{
			// The top panel goes through HideCurrentPanel so the panel-closed action is
			// dispatched. Otherwise only a modal panel still in m_modalUpdatables can be hidden,
			// and without that notification. A type that matches neither is ignored.
			if(ActivePanel != null && ActivePanel.PanelType == panelType)
			{
				HideCurrentPanel();
			}
			else
			{
				foreach(GamePanel panel in m_modalUpdatables)
				{
					// Only the first match of the type is hidden, and returning at once ends the
					// foreach straight after HidePanel.
					if(panel.PanelType == panelType)
					{
						HidePanel(panel);
						return;
					}
				}
			}
		}

		public override void HideCurrentPanel(bool toOpenAnother = false)
		{
			if(ActivePanel != null)
			{
				// The type is read first because HidePanel clears the slot, after which
				// ActivePanel is the normal panel or null.
				GamePanelType panelType = this.ActivePanel.PanelType;
				HidePanel(this.ActivePanel);

				// The contextual advisor hears of forced closes, meaning those made to open
				// another panel, and only outside the tutorial.
				if (this.ClientRealmState.TutorialActive == false)
                {
					if (toOpenAnother == true && this.ClientRealmState.ContextualAdvisor != null)
					{
						this.ClientRealmState.ContextualAdvisor.OnPanelForceClosed(panelType);
					}
				}

				// Every close of the top panel, forced or not, reaches the realm state as a
				// panel-closed game action.
				this.ClientRealmState.HandleGameAction(new ClientGameActionPanelClosed(panelType));

			}
		}

		/// <summary>
		/// A panel in one of the active slots is cleared from that slot, even when it is not the
		/// one currently on top; any other panel leaves both slots as they are. Input and
		/// visibility return to the base layer only when it was the top panel.
		/// </summary>
		private void HidePanel(GamePanel panel)
		{
			//Deactivate overlay stuff...
			if(panel == this.ActivePanel)
			{
				// Input and visibility go back to the NGUI layer alone. When an overlay closes
				// over a normal panel, this is the layer that normal panel uses.
				UICamera.VisibleLayer = UICamera.InputLayer = "NGUI";
				m_goRender2Texture.layer = KingdomsClient.UIManager.UIBaseLayer;
			}

			// Closing the registration panel is reported to the realm state before the hide
			// starts.
			if(panel.PanelType == GamePanelType.RegistrationPanel)
			{
				this.ClientRealmState.OnRegistrationPanelClosed();
			}

			// The panel counts as transitioning until OnPanelFinishedHiding removes it. The
			// Contains check keeps the list free of duplicates.
			if(m_transitioningPanels.Contains(panel) == false)
			{
				m_transitioningPanels.Add(panel);
			}

			panel.RemoveUnlockHighlight();
			panel.Hide();

			if(panel == m_activeOverlayPanel)
			{
				m_activeOverlayPanel = null;
			}
			else if(panel == m_activeNormalPanel)
			{
				m_activeNormalPanel = null;
			}
		}

		#endregion

		#region GetPowerName, GetPowerDescription

		public static string GetPowerName(PowerType powerType)
		{
			// Resolves the power type's name string ID and looks it up in the client language
			// manager. The method is static, so it needs no manager instance.
			LocalizedStringID id = PowerTypeInfo.GetNameLocalizedStringID(powerType);
			return Client.Instance.LanguageManager.GetLocalizedString(id);
		}

		public static string GetPowerDescriptionText(PowerType powerType)
		{
			LocalizedStringID id = PowerTypeInfo.GetDescriptionLocalizedStringID(powerType);
			return Client.Instance.LanguageManager.GetLocalizedString(id);
		}

		#endregion

		#region Imperial panels

		public bool TryShowConfirmLowerQualityPanel()
		{
			return TryShowPanel(GamePanelType.ConfirmLowerQualityPanel, null);
		}

		public void TryShowUserInfoPanel()
		{
			// The avatar is hidden only while the tutorial is active and the first portrait is
			// still to be chosen. This sets the wanted state only; the next FrameStepUpdate
			// applies it through the filters.
			bool showAvatar = !ClientRealmState.TutorialActive || !ClientRealmState.AvatarSettings.InitialPortraitSelection;

			m_nonModalPanelShowStates[GamePanelType.UserInfoPanel] = showAvatar;
		}

		public bool TryShowOutpostCargoPanel()
		{
			return TryShowPanel(GamePanelType.OutpostCargoPanel, null);
		}

		public bool TryShowOutpostLeaderboardPanel(bool previousOutpost, bool fromVikingOutpostsPanel)
		{
			return TryShowPanel(GamePanelType.OutpostLeaderboardPanel, new OutpostLeaderboardPanelInitialiser(previousOutpost, fromVikingOutpostsPanel));
		}


		public bool TryShowDemolishPanel(DemolishPanelInitialiser initialiser)
		{
			// Like the other one-line wrappers, this returns TryShowPanel's result. It is false
			// when the panel is already on top, cannot displace the current panel, or its
			// initialiser declines.
			return TryShowPanel(GamePanelType.DemolishPanel, initialiser);
		}

		public bool TryShowDailyRewardPanel(DailyRewardPanelInitialiser initialiser)
		{
			return TryShowPanel(GamePanelType.DailyRewardPanel, initialiser);
		}

		public bool TryShowRateUsPanel(bool fromGameOptions)
		{
			return TryShowPanel(GamePanelType.RateUsPanel, new RateUsPanelInitialiser(fromGameOptions));
		}

		public bool TryShowSeasonChangePanel(SeasonType season)
		{
			return TryShowSeasonsPanelGroupPanel();
		}

		public bool TryShowConfirmDestroyCraftItemPanel(ConfirmDestroyCraftingItemPanelInitialiser initialiser)
		{
			// Shares AdvanceConfirmationPanel with TryShowConfirmDisbandUnitPanel; only the
			// initialiser differs.
			return TryShowPanel(GamePanelType.AdvanceConfirmationPanel, initialiser);
		}

		public void TryShowFriendlyDuelRequest(int friendID, int duration)
		{
			TryShowPanel(GamePanelType.FriendlyDuelRequestPanel, new FriendlyDuelRequestPanelnitialiser(friendID, duration));
		}

		public void TryShowFriendlyDuelConfirm(int friendID, int duration)
		{
			TryShowPanel(GamePanelType.FriendlyDuelConfirmPanel, new FriendlyDuelConfirmPanelnitialiser(friendID, duration));
		}
		// Crafting

		public bool TryShowCraftingMenuPanel(KingdomsRealm.GridCell cell)
		{
			return TryShowPanel(GamePanelType.CraftingMenuPanel, new CraftingMenuPanelInitialiser(cell));
		}

		public bool TryShowCraftingItemMenuPanel(KingdomsRealm.GridCell cell, bool craftStart = false, CraftingItemType itemType = CraftingItemType.None, int itemIndex = 0, MilitaryConfig.Unit unit = null, KingdomsRealm.GridCell selectUnitCell = null)
		{
			return TryShowPanel(GamePanelType.CraftingItemPanel, new CraftingItemPanelInitialiser(cell, craftStart, itemType, itemIndex, unit, selectUnitCell));
		}

		public void TryShowEquipmentCraftingResultPanel(KingdomsRealm.GridCell cell)
		{
			TryShowPanel(GamePanelType.EquipmentCraftingResultPanel, new EquipmentCraftingResultPanelInitialiser(cell));
		}

		public void TryShowSellCraftingItemPanel(KingdomsRealm.GridCell cell)
		{
			TryShowPanel(GamePanelType.SellCraftingItemPanel, new SellCraftingItemPanelInitialiser(cell));
		}

		public void TryShowCraftingResultPanel(KingdomsRealm.GridCell cell)
		{
			TryShowPanel(GamePanelType.CraftingResultPanel, new CraftingResultPanelInitialiser(cell));
		}

		public void TryShowCraftingFailedPanel(KingdomsRealm.GridCell cell)
		{
			TryShowPanel(GamePanelType.CraftingFailedPanel, new CraftingFailedPanelInitialiser(cell));
		}

		// Quests
		public bool TryShowKingsPathPanel(int stage)
		{
			return TryShowPanel(GamePanelType.KingsPathPanel, new KingsPathPanelInitialiser(stage));
		}

		public void TryShowCourtAdvisorsPanel()
		{
			TryShowPanel(GamePanelType.CourtAdvisorsPanel, new CourtAdvisorsPanelInitialiser());
		}

		public bool TryShowMastersCompletePanel(MasterType masterType)
		{
			return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(masterType));
		}

		public void TryShowQuestDetailsPanel(ActiveQuestObjectivesSet questObjectiveSet)
		{
			TryShowPanel(GamePanelType.QuestDetailsPanel, new QuestDetailsPanelInitialiser(questObjectiveSet));
		}

		public void TryShowTrainWorkersPanel(KingdomsRealm.GridCell castleCell)
		{
			TryShowPanel(GamePanelType.TrainWorkersPanel, new TrainWorkersPanelInitialiser(castleCell));
		}

		public void ShowDisconnectPanel()
		{
			// DisconnectPanel passes the canShow rules in TryShowPanel unconditionally, so it is
			// shown even over a panel the user must close.
			TryShowPanel(GamePanelType.DisconnectPanel, null);
		}

		#endregion

		public void FrameStepUpdate(float deltaTime)
		{
			// Queued modal panels are retried before the filters are computed, so a panel admitted
			// here already counts as ActivePanel this frame.
			TryShowPendingModalPanels();

			// Forces the user info panels off when a top panel other than AdvisorPanel is up and
			// either the screen is small or the panel is a big one.
			bool forceHideUserInfoPanels = ActivePanel != null && ActivePanel.PanelType != GamePanelType.AdvisorPanel && (Client.IsSmallScreen || GamePanelInfo.IsBigPanel(ActivePanel.PanelType));
			// An exclusive panel, the resolution confirmation or the daily reward panel hides the
			// info panels regardless of screen size.
			bool forceHideUserInfoPanelsForPanelType = this.ExclusivePanel != 0 || this.ActivePanelType == GamePanelType.ConfirmResolutionPanel || this.ActivePanelType == GamePanelType.DailyRewardPanel;
			bool forceHideUserInfoPanelsForQuest = this.ClientRealm.IsFadingSeason;

			m_nonModalPanelShowFilters[GamePanelType.TopPanel] = true;
 
			// Example: on a large screen with a big panel open, the first term is still true, so
			// the user info panels stay unless a panel-type or fading-season reason applies. On a
			// small screen the same big panel hides them.
			bool showUserInfoPanels = (!Client.IsSmallScreen || !forceHideUserInfoPanels) && (!forceHideUserInfoPanelsForPanelType) && (!forceHideUserInfoPanelsForQuest);
			// Only the user info panel for the current realm mode passes its filter: Normal mode
			// for UserInfoPanel and Outpost mode for OutpostUserInfoPanel.
			m_nonModalPanelShowFilters[GamePanelType.UserInfoPanel] = showUserInfoPanels && this.ClientRealmState.RealmMode == RealmModeType.Normal;
			m_nonModalPanelShowFilters[GamePanelType.OutpostUserInfoPanel] = showUserInfoPanels && this.ClientRealmState.RealmMode == RealmModeType.Outpost;

			m_nonModalPanelShowFilters[GamePanelType.RealmMenuPanel] = showUserInfoPanels;
			m_nonModalPanelShowFilters[GamePanelType.CellInfoPanel] = true;
			// Quests info is filtered only on small screens, and there only by the big-panel and
			// panel-type reasons, not by the fading season.
			m_nonModalPanelShowFilters[GamePanelType.QuestsInfoPanel] = !Client.IsSmallScreen || (!forceHideUserInfoPanels && !forceHideUserInfoPanelsForPanelType);
 
			// The top panel's state is off while either small advisor panel is visible.
			m_nonModalPanelShowStates[GamePanelType.TopPanel] = !this.AdvisorSmallPanel.IsVisible && !this.AdvisorVerySmallPanel.IsVisible;
			// The realm menu wants to show only while the current panel could be auto-dismissed.
			m_nonModalPanelShowStates[GamePanelType.RealmMenuPanel] = CanAutoDismissPanel;
			// Cell info needs a selected cell and no pending quest rewards or unlocked content, on
			// top of the forced-hide reasons.
			m_nonModalPanelShowStates[GamePanelType.CellInfoPanel] = (this.ClientRealmState.SelectedCell != null && !forceHideUserInfoPanels && !forceHideUserInfoPanelsForPanelType && !this.ClientRealmState.HasPendingQuestRewards && !this.ClientRealmState.HasPendingUnlockedContent);
			bool allowQuestInfoPanel =  ((this.ClientRealmState.ActiveMasterObjective != null) || (this.ClientRealmState.ActiveRealmQuests != null && this.ClientRealmState.ActiveRealmQuests.Count > 0) || this.ClientRealmState.ActiveBattleQuest != null);
			// Quests info needs an active master objective, at least one realm quest or a battle
			// quest. During the tutorial it ignores CanAutoDismissPanel.
			m_nonModalPanelShowStates[GamePanelType.QuestsInfoPanel] = allowQuestInfoPanel && !forceHideUserInfoPanels && !forceHideUserInfoPanelsForPanelType &&  (this.ClientRealmState.TutorialActive || CanAutoDismissPanel);

			// Order matters here. Info panels are applied first, then the options panel reacts to
			// the top panel, and updates run last on the resulting state.
			UpdateNonModalShowStates();
			ShowOrHideCellOptionsPanel();
			UpdateActivePanels(deltaTime);
		}

		private void ShowOutpostUserInfoPanel()
		{
			m_nonModalPanelShowStates[GamePanelType.OutpostUserInfoPanel] = true;
		}

		private void UpdateNonModalShowStates()
		{
			foreach(KeyValuePair<GamePanelType, bool> pair in m_nonModalPanelShowFilters)
			{
				GamePanelType panelType = pair.Key;
				GamePanel panel = GetPanel(panelType);
				bool showFilter = pair.Value;

				// Both values must hold. For example, CellInfoPanel has a filter of true every
				// frame, so its visibility follows its state alone.
				bool shouldShow = showFilter && m_nonModalPanelShowStates[panelType];

				if(shouldShow)
				{
					// Show and Hide are called only on a change, so a panel in mid transition is
					// not restarted every frame.
					if(panel.IsVisible == false && panel.IsBeingShown == false)
					{
						panel.Show();
					}
				}
				else if(panel.IsVisible == true || panel.IsBeingShown == true)
				{
					panel.Hide();
				}
			}
		}

		private void UpdateActivePanels(float deltaTime)
		{
			// Iterates a copy of the keys so panel updates may change m_panels. A type removed in
			// the meantime is skipped by the ContainsKey check.
			List<GamePanelType> otherPanelTypes = new List<GamePanelType>(m_panels.Keys);

			foreach(GamePanelType panelType in otherPanelTypes)
			{
				if(m_panels.ContainsKey(panelType))
				{
					GamePanel panel = m_panels[panelType];

					// Non-modal and overlay panels update here. Modal non-overlay panels are
					// updated below from m_modalUpdatables, which never holds overlays, so no
					// panel is stepped twice.
					if(panel.IsModal == false || panel.IsOverlay == true)
					{
						// PanelFrameStepUpdate runs only when PanelStateUpdate returns true for
						// that frame.
						if(panel.PanelStateUpdate(deltaTime))
						{
							panel.PanelFrameStepUpdate(deltaTime);
						}
					}
				}
			}

			// A copy is taken again, since a modal panel that finishes hiding is removed from
			// m_modalUpdatables during the loop.
			HashSet<GamePanel> modalPanelsToUpdate = new HashSet<GamePanel>(m_modalUpdatables);

			foreach(GamePanel panel in modalPanelsToUpdate)
			{
				if(panel.PanelStateUpdate(deltaTime))
				{
					panel.PanelFrameStepUpdate(deltaTime);
				}

				// Once a modal panel has finished hiding, the rest of this frame's modal updates
				// are skipped. If the flag was raised before the loop began, the loop still stops
				// after its first panel.
				if(m_breakModalUpdates)
				{
					m_breakModalUpdates = false;
					break;
				}
			}
		}

		private void ShowOrHideCellOptionsPanel()
		{
			//Cell options panels.
			if(ActivePanel != null && ActivePanel.IsOverlay == false && ActivePanel.HideOptionsPanel && ActiveOptionsPanel != null && ActiveOptionsPanel.IsVisible == true && ActiveOptionsPanel.IsHiding == false)
			{
				ActiveOptionsPanel.Hide();
			}
			else if(ActivePanel == null && ActiveOptionsPanel != null && ActiveOptionsPanel.IsVisible == false && ActiveOptionsPanel.IsBeingShown == false && this.ClientRealmState.GatedContent.LastUnlocked.Count == 0 && this.ClientRealmState.SelectedCell != null)
			{
				ActiveOptionsPanel.SetupAndShow(this.ClientRealmState.SelectedCell);
			}
		}

		private void TryShowPendingModalPanels()
		{
			// Only one queued panel is tried per frame, and only while no modal panel is showing
			// or hiding.
			if(m_modalUpdatables.Count == 0 && m_pendingModalPanels.Count > 0)
			{
				// Takes the first key the dictionary enumerates.
				GamePanelType panelType = m_pendingModalPanels.Keys.First();
				GamePanelInitialiser initialiser = m_pendingModalPanels[panelType];

				if(TryShowPanel(panelType, initialiser))
				{
					// A successful TryShowPanel already removes the entry itself, so this check
					// usually finds it gone.
					if(m_pendingModalPanels.ContainsKey(panelType))
					{
						m_pendingModalPanels.Remove(panelType);
					}
				}
			}
		}

		public void OnPanelFinishedShowing(GamePanel gamePanel)
		{
			if(m_transitioningPanels.Contains(gamePanel))
			{
				m_transitioningPanels.Remove(gamePanel);
			}
		}

		public void OnPanelStartShowing(GamePanel gamePanel)
		{
			if(m_transitioningPanels.Contains(gamePanel) == false)
			{
				m_transitioningPanels.Add(gamePanel);
			}

			// Modal non-overlay panels count as active modals from the start of their show, so
			// HasActiveModalPanel turns true before the show finishes.
			if(gamePanel.IsModal && gamePanel.IsOverlay == false)
			{
				m_modalUpdatables.Add(gamePanel);
			}

			if(gamePanel.IsCellOptionsPanel)
			{
				m_optionsUpdatables.Add(gamePanel);
			}

			this.UIManager.OnPanelShowing(gamePanel);
		}


		public void OnPanelStartHiding(GamePanel gamePanel)
		{
			if(m_transitioningPanels.Contains(gamePanel) == false)
			{
				m_transitioningPanels.Add(gamePanel);
			}

			// UIManager hears of the hide when it starts, not when it finishes.
			this.UIManager.OnPanelHidden(gamePanel);
		}

		public void OnPanelFinishedHiding(GamePanel gamePanel)
		{
			if(m_transitioningPanels.Contains(gamePanel))
			{
				m_transitioningPanels.Remove(gamePanel);
			}
			
			// Any modal panel that finishes hiding, overlay or not, raises the break flag.
			if(gamePanel.IsModal)
			{
				m_breakModalUpdates = true;
				m_modalUpdatables.Remove(gamePanel);
			}

			if(gamePanel.IsCellOptionsPanel)
			{
				m_optionsUpdatables.Remove(gamePanel);
			}

			// A deferred registration popup is shown after the next panel finishes hiding. The
			// flag is cleared first so the popup is tried once.
			if(this.ClientRealm.PendingRegistrationWindowPopup)
			{
				this.ClientRealm.PendingRegistrationWindowPopup = false;
				this.TryShowRegistrationPanel();
			}
		}

		public void OnMatchmakingEnded(bool opponentFound, bool failed, string opponentName, PortraitConfig opponentPortraitConfig, MilitaryConfig opponentMilitaryConfig)
		{
			if(opponentFound)
			{
				// The duel timer starts only when an opponent was found. A failed search still
				// shows the duel panel below.
				this.ClientRealmState.StartDuelTimer(5.0f);
			}

			if(opponentFound || failed)
			{
				TryShowPanel(GamePanelType.DuelBattlePanel, new DuelBattlePanelInitialiser(false));

				// The result is forwarded whenever the duel panel is on top, whether it was just
				// shown or was already active. This matters because TryShowPanel returns false for
				// an already active panel.
				if(this.ActivePanel != null && this.ActivePanel.PanelType == GamePanelType.DuelBattlePanel)
				{
					DuelBattlePanel panel = (DuelBattlePanel)this.ActivePanel;
					panel.OnMatchmakingEnded(opponentFound, opponentName, opponentPortraitConfig, opponentMilitaryConfig);
				}
			}
		}

		#region Modal
		
		public delegate void ModalResponseCallback(ModalResponse response);

		public void OnAdvisorSmallFocus()
		{
			this.UIManager.OnAdvicePanelFocus();
		}

		/// <summary>
		/// Counts only modal non-overlay panels, from the start of their show until they finish
		/// hiding.
		/// </summary>
		public bool HasActiveModalPanel { get { return m_modalUpdatables.Count > 0; } }

		public bool OnAttemptedCellSelection()
		{
			// True at once when no modal blocks. Otherwise the selection is handled only by
			// closing a dismissible top panel; false means the modal keeps the click.
			bool handledIt = !this.HasActiveModalPanel;

			if(handledIt == false)
			{
				if(this.CanAutoDismissPanel)
				{
					this.HideCurrentPanel();
					handledIt = true;
				}
			}

			return handledIt;
		}

		public void OnAdvicePanelDismissed(GamePanel panel)
		{
			// During the tutorial, when the next advisor panel flows straight on, the panels stay
			// up. The realm state is told of the dismissal either way.
			if(!this.ClientRealmState.TutorialActive || !this.ClientRealmState.Tutorial.NextAdvisorPanelIsFlowing)
			{
				this.AdvisorSmallPanel.Hide();
				this.AdvisorVerySmallPanel.Hide();
				HidePanel(panel);
			}

			this.ClientRealmState.OnAdvicePanelDismissed();
		}

		public bool CanAutoDismissPanel
		{
			get
			{
				// With no modal, anything may be dismissed. With a modal, the top panel decides
				// through UserMustClose; a modal with no panel in either slot does not block.
				if(HasActiveModalPanel == false)
				{
					return true;	
				}
				else
				{
					if(ActivePanel != null)
					{
						return !ActivePanel.UserMustClose;
					}
					
					return true;
				}
			}
		}

		#endregion
		#region Extra utilities.

		public bool IsButtonPanelTransitioning(UIButton button)
		{
			foreach(GamePanel panel in m_transitioningPanels)
			{
				// Collects buttons afresh on each call. GetComponentsInChildren without arguments
				// skips inactive children.
				UIButton[] buttons = panel.GameObject.GetComponentsInChildren<UIButton>();

				foreach(UIButton btn in buttons)
				{
					if(btn == button)
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion

		public override void ShowTermsOfServicePanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> typesList, int preseletedIndex)
		{
			TryShowPanel(GamePanelType.TermsOfServicePanel, new TermsOfServicePanelInitialiser(typesList, preseletedIndex));
		}

		public bool TryShowGiftCelebrationPanel(Gift gift)
		{
			// Allowed over the voucher tab of the finances group as well as when no modal is
			// active. A blocked gift returns false and is not queued.
			if (this.HasActiveModalPanel == false || this.CurrentFinancePanelGroupTab == FinancesPanelGroupTabType.Voucher)
			{
				CelebrationType celebrationType = CelebrationType.VoucherGift;

				// A null gifter name means a voucher gift. A name equal to one of the special
				// celebration type names selects that type; for example, "HOTDGift" gives
				// HOTDGift. Any other name is treated as a player gift.
				if(gift.GifterName != null)
				{
					if(gift.GifterName == CelebrationType.RegistrationGift.ToString())
					{
						celebrationType = CelebrationType.RegistrationGift;
					}
					else if(gift.GifterName == CelebrationType.CrossPlatformGift.ToString())
					{
						celebrationType = CelebrationType.CrossPlatformGift;
					}
					else if(gift.GifterName == CelebrationType.RealmResetCompensationGift.ToString())
					{
						celebrationType = CelebrationType.RealmResetCompensationGift;
					}
					else if(gift.GifterName == CelebrationType.HOTDGift.ToString())
					{
						celebrationType = CelebrationType.HOTDGift;
					}
					else if(gift.GifterName == CelebrationType.OutpostResults.ToString())
					{
						celebrationType = CelebrationType.OutpostResults;
					}
					else
					{
						celebrationType = CelebrationType.PlayerGift;
					}
				}
				
				CelebrationPanelInitialiser initialiser = new CelebrationPanelInitialiser(celebrationType, gift);
				return TryShowPanel(GamePanelType.CelebrationPanel, initialiser);
			}

			return false;
		}

		public bool TryShowTransactionCelebrationPanel(ShopTransactionResult result)
		{
			if (this.HasActiveModalPanel == false)
			{
				return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(CelebrationType.GoldPurchased, result));
			}
			return false;
		}

		public bool TryShowCelebrationDailyRewardPanel(string nameReward, int amountReward, ClientGridCell cellPickup)
		{
			
			if (this.HasActiveModalPanel == false)
			{
				CelebrationType celebrationType;
				// Unknown reward names fall back to the gold celebration.
				switch(nameReward)
				{
					case "Gold":
					celebrationType = CelebrationType.RewardDailyGold;
					break;

					case "Honour":
					celebrationType = CelebrationType.RewardDailyHonour;
				break;
					case "SkilledWorker":
					celebrationType = CelebrationType.RewardDailySkilledWorker;
				break;
					case "Silver":
					celebrationType = CelebrationType.RewardDailySilver;
				break;
					default:
					celebrationType = CelebrationType.RewardDailyGold;
				break;

				}
				return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(celebrationType, amountReward, cellPickup));
			}
			return false;
		}

		public bool TryShowMastersAssignmentPanel(KingdomsRealm.GridCell assignmentCell)
		{
			return TryShowPanel(GamePanelType.MastersAssignmentPanel, new MastersAssignmentPanelInitialiser(assignmentCell));
		}

		public bool TryShowCelebrationPanel(GatedContentType unlockedContent)
		{
			return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(unlockedContent));
		}

		public bool TryShowCelebrationPanel(CelebrationType celebrationType)
		{
			// Uses an amount of zero and no cell, giving the plain celebration of the given type.
			return TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(celebrationType, 0, null));
		}

		#region SetupsPanelGroupPanel

		/// <summary>
		/// Empty when the setups group is not active.
		/// </summary>
		public string ArmySetupPanelSwordsmenItemName { get { return this.SetupsPanelGroup.Active ? this.SetupsPanelGroup.ArmySetupPanelSwordsmenItemName : string.Empty; } }

		public bool TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType panelType, KingdomsRealm.GridCell gridCell = null)
		{
			// A panel the user must close blocks the group, so the call returns false without
			// touching it.
			if(!this.CanAutoDismissPanel)
			{
				return false;
			}

			bool alreadyActive = this.ActivePanelType == GamePanelType.SetupsPanelGroupPanel;

			// Reopening on the current tab is refused. A different tab hides the group first, so
			// TryShowPanel below no longer sees it as active and shows it afresh.
			if(alreadyActive)
			{
				if(SetupsPanelGroup.CurrentTab == panelType)
				{
					return false;
				}
				else
				{
					HideCurrentPanel();
				}
			}

			// True when the requested tab is the portrait or crest tab and the avatar settings
			// still wait for that initial choice.
			bool wasTutorialWaitingForSetting = (panelType == SetupsPanelGroupTabType.Portrait && ClientRealmState.AvatarSettings.InitialPortraitSelection) || (panelType == SetupsPanelGroupTabType.Crest && ClientRealmState.AvatarSettings.InitialCrestSelection);
			// Setup returns the sub-panel to open first, and only the four listed sub-panels need
			// extra setup here. Any other leaves the group as Setup made it.
			GamePanelType defaultPanel = this.SetupsPanelGroup.Setup(panelType, wasTutorialWaitingForSetting);

			switch(defaultPanel)
			{
				case GamePanelType.ArmySetupPanel:
					this.SetupsPanelGroup.SetupArmySetupPanel();
				break;

				case GamePanelType.PortraitSetupPanel:
					this.SetupsPanelGroup.SetupPortraitSetupPanel();
				break;

				case GamePanelType.CrestSetupPanel:
					this.SetupsPanelGroup.SetupCrestSetupPanel();
				break;

				case GamePanelType.PowerSetupPanel:
					this.SetupsPanelGroup.SetupPowerSetupPanel(gridCell);
				break;
			}

			// No initialiser is passed, because the group was prepared directly above.
			return TryShowPanel(GamePanelType.SetupsPanelGroupPanel);
		}
		#endregion
		#region RecordsPanelGroupPanel

		public bool TryShowRecordsPanelGroupPanel()
		{
			if(!this.CanAutoDismissPanel)
			{
				return false;
			}

			// Unlike the setups and finances groups, an already active records group is always
			// closed and reopened with a new initialiser.
			bool alreadyActive = this.ActivePanelType == GamePanelType.RecordsPanelGroupPanel;

			if(alreadyActive)
			{
				HideCurrentPanel();
			}

			return TryShowPanel(GamePanelType.RecordsPanelGroupPanel, new RecordsPanelGroupInitialiser());
		}
		#endregion

		#region FinancesPanelGroupPanel

		public bool TryShowFinancesPanelGroupPanel(FinancesPanelGroupTabType preselectedTab)
		{
			if(!this.CanAutoDismissPanel)
			{
				return false;
			}

			bool alreadyActive = this.ActivePanelType == GamePanelType.FinancesPanelGroupPanel;

			if(alreadyActive)
			{
				if(this.FinancesPanelGroup.CurrentTab == preselectedTab)
				{
					return false;
				}
				else
				{
					HideCurrentPanel();
				}
			}

			// The requested tab is set on the group directly, and TryShowPanel is then called
			// without an initialiser.
			this.FinancesPanelGroup.Setup(preselectedTab, false);

			return TryShowPanel(GamePanelType.FinancesPanelGroupPanel);
		}

		/// <summary>
		/// Like the records group, an already active seasons group is closed and reopened.
		/// TryShowSeasonChangePanel also lands here.
		/// </summary>
		public bool TryShowSeasonsPanelGroupPanel()
		{
			if(!this.CanAutoDismissPanel)
			{
				return false;
			}

			bool alreadyActive = this.ActivePanelType == GamePanelType.SeasonsPanelGroupPanel;

			if(alreadyActive)
			{
				HideCurrentPanel();
			}

			return TryShowPanel(GamePanelType.SeasonsPanelGroupPanel, null);
		}

		#endregion

		#region Refreshing avatars.
		public void RecreatePortrait()
		{
			this.SetupsPanelGroup.SetupPortraitSetupPanel();
		}

		#endregion
		#region Commands.

		public bool TryShowConfirmDisbandUnitPanel(ConfirmDisbandUnitPanelInitialiser initialiser)
		{
			return TryShowPanel(GamePanelType.AdvanceConfirmationPanel, initialiser);
		}

		public bool TryShowConfirmResolutionPanel()
		{
			return TryShowPanel(GamePanelType.ConfirmResolutionPanel, new ConfirmResolutionPanelInitialiser());
		}

		#endregion

		public void ShowPreviousPanel()
		{
			// PreviousPanelType is read before HideCurrentPanel closes the current panel, and that
			// type is then shown with no initialiser.
			GamePanelType panelType = this.PreviousPanelType;
			HideCurrentPanel();
			TryShowPanel(panelType);
		}

		public override void ShowGameOptionsPanel()
		{
			TryShowPanel(GamePanelType.GameOptionsPanel, new GameOptionsPanelInitialiser());
		}

		public override void ShowCreditsPanel()
		{
			TryShowPanel(GamePanelType.GameCreditsPanel, null);
		}

		public bool TryShowRegistrationPanel()
		{
			return TryShowPanel(GamePanelType.RegistrationPanel, null);
		}

		public bool TryShowNameSetupPanel()
		{
			return TryShowPanel(GamePanelType.NameSetupPanel, new NameSetupPanelInitialiser());
		}

		public bool TryShowPostBattlePanel(CompletedBattleInfo completedBattleInfo)
		{
			return TryShowPanel(GamePanelType.PostBattlePanel, new PostBattlePanelInitialiser(completedBattleInfo));
		}

		public bool TryShowUnitSelectionPanel(ClientGridCell unitsCell)
		{
			return TryShowPanel(GamePanelType.UnitSelectionPanel, new UnitSelectionPanelInitialiser(unitsCell));
		}

		public bool TryShowEnemyTowerPanel(KingdomsRealm.GridCell towerCell, int towerIndex)
		{
			return TryShowPanel(GamePanelType.EnemyTowerPanel, new EnemyTowerPanelInitialiser(towerCell, towerIndex));
		}

		public bool TryShowEnemyInvaderPanel(KingdomsRealm.GridCell invaderCell)
		{
			return TryShowPanel(GamePanelType.EnemyInvaderPanel, new EnemyInvaderPanelInitialiser(invaderCell));
		}

		public bool TryShowMarketExchangePanel(KingdomsRealm.GridCell cell)
		{
			// The as cast yields null for any other structure, so a cell without a market returns
			// false without showing anything.
			ClientMarketStructure structure = cell.Structure as ClientMarketStructure;

			if(structure != null)
			{
				return TryShowPanel(GamePanelType.MarketExchangePanel, new MarketExchangePanelInitialiser(structure));
			}
			else
			{
				return false;
			}
		}

		public bool TryShowChurchPledgePanel(KingdomsRealm.GridCell churchCell)
		{
			ClientChurchStructure structure = churchCell.Structure as ClientChurchStructure;

			if(structure != null)
			{
				return TryShowPanel(GamePanelType.ChurchPledgePanel, new ChurchPledgePanelInitialiser(structure));
			}
			else
			{
				return false;
			}
		}

		public bool TryShowUnitCustomizationPanel(MilitaryConfig.Unit unit, bool returnToArmySetupScreen)
		{
			return TryShowPanel(GamePanelType.UnitCustomizationPanel, new UnitCustomizationPanelInitialiser(unit, returnToArmySetupScreen));
		}

		public bool TryShowRaidersInvadersPanel(RaiderInvaderEvent raiderInvaderEvent)
		{
			// Raider events do not displace a modal panel; while one is up, the call returns
			// false.
			if (HasActiveModalPanel == false)
            {
				return TryShowPanel(GamePanelType.RaidersInvadersPanel, new RaidersInvadersPanelInitialiser(raiderInvaderEvent));
			}
			else
            {
				return false;
            }
		}

		public bool TryShowUpgradeBuildingPanel(ClientGridCell cell)
		{
			return TryShowPanel(GamePanelType.UpgradeBuildingPanel, new UpgradeBuildingPanelInitialiser(cell));
		}
		// Masters 
		public void ShowMastersSetupPanel()
		{
			TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Masters);
		}

		public bool TryShowDecadeEndPanel()
		{
			return TryShowPanel(GamePanelType.DecadeEndPanel);
		}

		public void ShowMissionsBattlePanel(bool returnToBattlegrounds)
		{
			TryShowPanel(GamePanelType.MissionsBattlePanel, new MissionsBattlePanelInitialiser(returnToBattlegrounds));
		}

		public void ShowQuestBattlePanel(bool returnToBattlegrounds)
		{
			TryShowPanel(GamePanelType.QuestBattlePanel, new QuestBattlePanelInitialiser(returnToBattlegrounds));
		}

		public void TryShowDuelBattlePanel(bool returnToBattlegrounds)
		{
			TryShowPanel(GamePanelType.DuelBattlePanel, new DuelBattlePanelInitialiser(returnToBattlegrounds));
		}

		public void TryShowJoinOutpostPanel()
		{
			TryShowPanel(GamePanelType.JoinOutpostPanel, null);
		}

		public bool TryShowChurchPanel(KingdomsRealm.GridCell churchCell)
		{
			return TryShowPanel(GamePanelType.ChurchPanel, new ChurchPanelInitialiser(churchCell));
		}

		public bool TryShowBattleTypePanel()
		{
			return TryShowPanel(GamePanelType.BattleTypePanel, new BattleTypePanelInitialiser());
		}

		public override void ShowGameMenuPanel()
		{
			// The menu flag is true only for an unregistered player outside the tutorial in the
			// normal realm mode.
			TryShowPanel(GamePanelType.GameMenuPanel, new GameMenuPanelInitialiser(!ClientRealm.IsRegistered && !this.ClientRealmState.TutorialActive && this.ClientRealmState.RealmMode == RealmModeType.Normal));
		}

		public bool TryShowMotdMessage(string message, UIButtonClick.Clicked onAccept)
		{
			return TryShowPanel(GamePanelType.MotdPanel, new MotdPanelInitialiser(message, onAccept));
		}

		public bool TryShowWarningPanel(LocalizedStringID textID, UIButtonClick.Clicked onAccept = null, UIButtonClick.Clicked onCancel = null, LocalizedStringID serverMessage = LocalizedStringID.None)
		{
			return TryShowPanel(GamePanelType.WarningPanel, new WarningPanelInitialiser(textID, onAccept, onCancel, serverMessage));
		}

		public bool TryShowTutorialAdvisor(AdvisorPanelMode mode, string textOrQuestNameLabel, bool hideDismiss, bool showCancel = false, KingdomsRealm.QuestReward[] questRewards = null)
		{
			bool gameAdvisorStarted = false;
			
			// The mode is recorded before the switch, so UpdateAdvisorPanel and HideAdvisor act on
			// it even if nothing is shown.
			m_advisorPanelMode = mode;

			switch(mode)
			{
				case AdvisorPanelMode.Instruction:
				{
					this.AdvisorSmallPanel.Hide();
					this.AdvisorVerySmallPanel.Hide();

					// Picks the very small or the small advisor from what is currently on screen;
					// both were hidden just above.
					GamePanel modalPanelToUse = this.TutorialAdvisorPanelToUse;

					// Empty text leaves both small advisors hidden. Instruction mode always
					// returns false.
					if(!string.IsNullOrEmpty(textOrQuestNameLabel))
					{
						((IAdvisorPanel)modalPanelToUse).Setup(textOrQuestNameLabel);
						modalPanelToUse.Show();

						// The top panel is hidden directly here. FrameStepUpdate also keeps its
						// state off while either small advisor is visible.
						if(this.TopPanel.IsVisible || this.TopPanel.IsBeingShown)
						{
							this.TopPanel.Hide();
						}
					}
					
					break;
				}

				case AdvisorPanelMode.Story:
				case AdvisorPanelMode.Registration:
				{
					this.AdvisorSmallPanel.Hide();
					this.AdvisorVerySmallPanel.Hide();

					// The full advisor goes through TryShowPanel and may be refused. Only on
					// success is the top panel shown and true returned.
					if(TryShowPanel(GamePanelType.AdvisorPanel, new AdvisorPanelInitialiser(textOrQuestNameLabel, hideDismiss)))
					{
						this.TopPanel.Show();
						gameAdvisorStarted = true;
					}
					
					break;
				}

				case AdvisorPanelMode.Quest:
				{
					// Quest mode shows the quest name and rewards in the celebration panel and
					// returns whether that panel was admitted.
					gameAdvisorStarted = TryShowPanel(GamePanelType.CelebrationPanel, new CelebrationPanelInitialiser(textOrQuestNameLabel, questRewards));
					
					break;
				}
			}

			// Refreshes the user info state for whatever the tutorial now requires, whichever mode
			// ran.
			TryShowUserInfoPanel();
			return gameAdvisorStarted;
		}
		#region Construction.

		protected override GamePanel CreatePanel(GamePanelType panelType)
		{
			// Maps each listed type to its panel; CelebrationPanel also receives the dynamic
			// texture manager. Types not listed, such as the game menu, options and terms of
			// service panels, fall through to base.CreatePanel.
			switch(panelType)
			{
				case GamePanelType.SetupsPanelGroupPanel:										return new SetupsPanelGroup(this);
				case GamePanelType.ArmySetupPanel:												return new ArmySetupPanel(this);
				case GamePanelType.PowerSetupPanel:												return new PowerSetupPanel(this);
				case GamePanelType.PortraitSetupPanel:											return new PortraitSetupPanel(this);
				case GamePanelType.CrestSetupPanel:												return new CrestSetupPanel(this);
				case GamePanelType.MastersSetupPanel:											return new KingdomsRealm.MastersSetupPanel(this);

				case GamePanelType.RecordsPanelGroupPanel:										return new RecordsPanelGroup(this);
				case GamePanelType.HeroesPanel:													return new HeroesPanel(this);

				case GamePanelType.FriendsSetupPanel:											return new FriendsSetupPanel(this);

				case GamePanelType.FinancesPanelGroupPanel:										return new FinancesPanelGroup(this);
				case GamePanelType.ShopPanel:													return new ShopPanel(this);
				case GamePanelType.ShopVoucherPanel:											return new ShopVoucherPanel(this);
				case GamePanelType.GoldExchangePanel:											return new GoldExchangePanel(this);

				case GamePanelType.FriendlyDuelRequestPanel:									return new KingdomsRealm.FriendlyDuelRequestPanel(this);
				case GamePanelType.FriendlyDuelConfirmPanel:									return new KingdomsRealm.FriendlyDuelConfirmPanel(this);

				case GamePanelType.StructureOptionsPanel:										return new StructureOptionsPanel(this);
				case GamePanelType.GrazerOptionsPanel:											return new GrazerOptionsPanel(this);

                case GamePanelType.DisconnectPanel:												return new DisconnectPanel(this);
				case GamePanelType.RealmMenuPanel:												return new RealmMenuPanel(this);
				case GamePanelType.UnitCustomizationPanel:										return new UnitCustomizationPanel(this);
				case GamePanelType.EnemyTowerPanel:												return new EnemyTowerPanel(this);
				case GamePanelType.EnemyInvaderPanel:											return new EnemyInvaderPanel(this);
				case GamePanelType.UnitSelectionPanel:											return new UnitSelectionPanel(this);
				case GamePanelType.PostBattlePanel:												return new PostBattlePanel(this);
				case GamePanelType.MarketExchangePanel:											return new MarketExchangePanel(this);
				case GamePanelType.ChurchPledgePanel:											return new ChurchPledgePanel(this);
				case GamePanelType.BattleTypePanel:												return new BattleTypePanel(this);
				case GamePanelType.SimpleConfirmationPanel:										return new SimpleConfirmationPanel(this);
				case GamePanelType.AdvanceConfirmationPanel:									return new AdvanceConfirmationPanel(this);

				case GamePanelType.MissionsBattlePanel:											return new MissionsBattlePanel(this);
				case GamePanelType.QuestBattlePanel:											return new QuestBattlePanel(this);
				case GamePanelType.DuelBattlePanel:												return new DuelBattlePanel(this);

				case GamePanelType.ChurchPanel:													return new ChurchPanel(this);
				
				case GamePanelType.UserInfoPanel:												return new UserInfoPanel(this);
				case GamePanelType.AdvisorPanel:												return new AdvisorPanel(this);
				case GamePanelType.AdvisorSmallPanel:											return new AdvisorSmallPanel(this);
				case GamePanelType.AdvisorVerySmallPanel:										return new AdvisorVerySmallPanel(this);
				case GamePanelType.NameSetupPanel:												return new NameSetupPanel(this);
				case GamePanelType.WarningPanel:												return new WarningPanel(this);
				case GamePanelType.MotdPanel:													return new MotdPanel(this);
				case GamePanelType.TopPanel:													return new TopPanel(this);
				case GamePanelType.CelebrationPanel:											return new CelebrationPanel(this, m_dynamicTextureManager);
				
				case GamePanelType.SplashScreenPanel:											return new SplashScreenPanel(this);
				case GamePanelType.AcceptConditionsPanel:										return new AcceptConditionsPanel(this);
				case GamePanelType.VerifyEmailPanel:											return new VerifyEmailPanel(this);
				
				case GamePanelType.RegistrationPanel:											return new RegistrationPanel(this);
				case GamePanelType.RegistrationSuccessfulPanel:									return new RegistrationSuccessfulPanel(this);

				case GamePanelType.CellInfoPanel:												return new CellInfoPanel(this);

				case GamePanelType.ConstructionOptionsPanel:									return new ConstructionOptionsPanel(this);
				case GamePanelType.ConstructionPopupPanel:										return new ConstructionPopupPanel(this);
				case GamePanelType.QuestsInfoPanel:												return new QuestsInfoPanel(this);
				case GamePanelType.CourtAdvisorsPanel:											return new CourtAdvisorsPanel(this);
				case GamePanelType.SeasonsPanelGroupPanel:										return new SeasonsPanelGroup(this);
				case GamePanelType.SetSeasonPanel:												return new SetSeasonPanel(this);
				case GamePanelType.MastersAssignmentPanel:										return new MastersAssignmentPanel(this);
				case GamePanelType.TrainWorkersPanel:											return new TrainWorkersPanel(this);
				case GamePanelType.ConfirmResolutionPanel:										return new ConfirmResolutionPanel(this);
				case GamePanelType.QuestDetailsPanel:										return new QuestDetailsPanel(this);
				case GamePanelType.CraftingMenuPanel:											return new CraftingMenuPanel(this);
				case GamePanelType.CraftingItemPanel:											return new CraftingItemPanel(this);
				case GamePanelType.CraftingResultPanel:											return new CraftingResultPanel(this);
				case GamePanelType.EquipmentCraftingResultPanel:								return new EquipmentCraftingResultPanel(this);
				case GamePanelType.SellCraftingItemPanel:										return new SellCraftingItemPanel(this);
				case GamePanelType.CraftingFailedPanel:											return new CraftingFailedPanel(this);
				case GamePanelType.KingsPathPanel:												return new KingdomsRealm.KingsPathPanel(this);
				case GamePanelType.SeasonInfoPanel:												return new SeasonInfoPanel(this);
				case GamePanelType.UpgradeBuildingPanel:										return new UpgradeBuildingPanel(this);
				case GamePanelType.RaidersInvadersPanel:										return new RaidersInvadersPanel(this);
				case GamePanelType.DecadeEndPanel:												return new DecadeEndPanel(this);
				case GamePanelType.RateUsPanel:													return new RateUsPanel(this);

				// Imperial changes.
				case GamePanelType.DemolishPanel:												return new DemolishPanel(this);
				case GamePanelType.DailyRewardPanel:											return new DailyRewardPanel(this);
				case GamePanelType.OutpostDiscoveredPanel:										return new OutpostDiscoveredPanel(this);
				case GamePanelType.VikingOutpostsPanel:											return new VikingOutpostsPanel(this);
				case GamePanelType.JoinOutpostPanel:											return new JoinOutpostPanel(this);

				case GamePanelType.OutpostUserInfoPanel:										return new OutpostUserInfoPanel(this);
				case GamePanelType.ReturnToRealmPanel:											return new ReturnToRealmPanel(this);
				case GamePanelType.OutpostCargoPanel:											return new OutpostCargoPanel(this);
				case GamePanelType.OutpostLeaderboardPanel:										return new OutpostLeaderboardPanel(this);
				case GamePanelType.OutpostCompletePanel:										return new OutpostCompletePanel(this);
				case GamePanelType.ConfirmLowerQualityPanel:									return new ConfirmLowerQualityPanel(this);
			}

			return base.CreatePanel(panelType);
		}

		private void FirstPostRealmDeserialization()
		{
			// Outpost realms mark the outpost user info panel as wanted, and normal realms set the
			// user info state through TryShowUserInfoPanel. The FrameStepUpdate filters then pick
			// the one matching the realm mode.
			if (this.ClientRealmState.RealmMode == RealmModeType.Outpost)
            {
				ShowOutpostUserInfoPanel();
			}
			else
            {
				TryShowUserInfoPanel();
			}


			// Every panel created so far gets the first-deserialization call, visible or not.
			foreach(GamePanel panel in m_panels.Values)
			{
				panel.FirstPostRealmDeserialization();
			}
		}
		
		private GamePanel TutorialAdvisorPanelToUse
		{
			get
			{
				// The very small advisor is used while the setups group is visible or one of these
				// three panels is on top; otherwise the small one is used.
				if(this.SetupsPanelGroup.IsVisible || this.ActivePanelType == GamePanelType.UnitCustomizationPanel || this.ActivePanelType == GamePanelType.ChurchPanel || this.ActivePanelType == GamePanelType.UnitSelectionPanel)
				{
					return this.AdvisorVerySmallPanel;
				}
				else
				{
					return this.AdvisorSmallPanel;
				}
			}
		}

		public bool TryShowPanel(GamePanelType panelType, GamePanelInitialiser initialiser = null)
		{
			// Re-requesting the top panel never shows it again. The initialiser is applied in
			// place if the panel allows it, and false is returned either way.
			if(this.ActivePanelType == panelType)
			{
				if(initialiser != null && this.ActivePanel.CanInitialiseWhilstActive)
				{
					initialiser.Initialise(this.ActivePanel);
				}

				return false;
			}

			bool firstTime;
			GamePanel panel = GetPanel(panelType, out firstTime);

			// On small screens the large advisor is moved and scaled once, on its first fetch.
			if(Client.IsSmallScreen && panelType == GamePanelType.AdvisorPanel && firstTime == true)
			{
				Transform root = TransformHelpers.FindIncludingInactive(panel.Transform, "AdvisorPanel");
				Vector3 position = root.localPosition;
				position.y += Client.DisplaySettings.SmallScreenSettings.LargeAdvisorYOffset;
				root.localPosition = position;
				root.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalAdvisorScale;
			}

			// An empty UI always admits the panel; otherwise one of the rules below must admit it.
			bool canShow = (this.ActivePanel == null);

			// Other conditions on canShow.
			if(canShow == false)
			{
				// Disconnect and terms of service panels are admitted over anything.
				if(panel.PanelType == GamePanelType.DisconnectPanel || panel.PanelType == GamePanelType.TermsOfServicePanel)
				{
					canShow = true;
				}
				else if(this.ActivePanel.IsOverlay == false && panel.IsOverlay == true)
				{
					// An overlay requested over a normal panel is admitted, and the normal panel
					// keeps its slot.
					canShow = true;
				}
				else if(this.CanAutoDismissPanel == true)
				{
					// Anything else needs the current panel to be dismissible, for example not a
					// modal marked UserMustClose.
					canShow = true;
				}
			}

			if(canShow == false)
			{
				return false;
			}

			if(panel != null)
			{
				// Example: overlay B sits over normal A, and A's type is requested again. The
				// first check missed because B is on top. Here B is closed and true is returned,
				// so A is revealed without the initialiser being applied.
				bool redundantOverlayShow = (this.ActivePanel != null && this.ActivePanel.IsOverlay);
				bool samePanelTypeAsOverlayBase = (m_activeNormalPanel != null && m_activeNormalPanel.PanelType == panelType);

				if(redundantOverlayShow && !panel.IsOverlay && samePanelTypeAsOverlayBase)
				{
					HideCurrentPanel(true);
					return true;
				}

				if(initialiser != null)
				{
					// An initialiser that declines aborts the show before anything is hidden or
					// slotted.
					bool handled = initialiser.Initialise(panel);

					if(handled == false)
					{
						return false;
					}
				}

				if(this.ActivePanel != null)
				{
					// A normal panel replaces whatever is on top, and an overlay replaces an
					// overlay. Only the top panel is hidden, with toOpenAnother set.
					if(panel.IsOverlay == false || this.ActivePanel.IsOverlay == true)
					{
						HideCurrentPanel(true);
					}
				}

				// We shouldn't hide the construction popup just because an advisor panel is starting.
				if(!panel.IsOverlay && !this.ClientRealmState.TutorialActive && panel.PanelType != GamePanelType.AdvisorPanel && IsPanelVisible(GamePanelType.ConstructionPopupPanel))
				{
					// This applies only outside the tutorial and only for non-overlay panels;
					// overlays leave the popup as it is.
					this.ConstructionPopupPanel.Hide();
				}

				if(panel.IsModal)
				{
					// The panel is dropped here; OnPanelStartShowing adds a modal non-overlay
					// panel back when its show starts.
					if(m_modalUpdatables.Contains(panel))
					{
						m_modalUpdatables.Remove(panel);
					}
				}

				if(panel.IsOverlay)
				{
					m_activeOverlayPanel = panel;

					// Input moves to NGUI2 while NGUI stays visible, unless the overlay hides the
					// normal layer.
					UICamera.InputLayer = "NGUI2";
					UICamera.AddVisibleLayer("NGUI2");

					if(panel.OverlayHidesNormalLayer)
					{
						UICamera.RemoveVisibleLayer("NGUI");

						// On small screens, with the normal layer hidden, the ModalPanels anchor
						// offset is reset to zero.
						if(Client.IsSmallScreen)
						{
							Transform modalPanels = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ModalPanels");

							if(modalPanels != null)
							{
								UIAnchor uiAnchor = modalPanels.GetComponent<UIAnchor>();

								if(uiAnchor != null)
								{
									uiAnchor.pixelOffset = Vector2.zero;
								}
							}
						}
					}

					m_goRender2Texture.layer = KingdomsClient.UIManager.UIOverlayLayer;
				}
				else
				{
					m_activeNormalPanel = panel;

					// The visible and input layers both become NGUI alone, dropping NGUI2 from any
					// earlier overlay.
					UICamera.VisibleLayer = UICamera.InputLayer = "NGUI";

					if(Client.IsSmallScreen)
					{
						Transform modalPanels = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ModalPanels");

						if(modalPanels != null)
						{
							UIAnchor uiAnchor = modalPanels.GetComponent<UIAnchor>();

							if(uiAnchor != null)
							{
								// On small screens, modal panels are pushed down by the configured
								// offset that avoids the top panel.
								uiAnchor.pixelOffset = new Vector2(0.0f, Client.DisplaySettings.SmallScreenSettings.ModalPanelsYOffsetAvoidingTopPanel);
							}
						}
					}

					m_goRender2Texture.layer = KingdomsClient.UIManager.UIBaseLayer;
				}

				// ActivePanel is now the panel just slotted, since any overlay above a new normal
				// panel was hidden earlier. ClearPanelChanges is then called for its type.
				if(ActivePanel != null)
				{
					ActivePanel.Show();
					this.ClientRealmState.ClearPanelChanges(this.ActivePanel.PanelType);
				}
				
				// A queued entry of this type is dropped once the panel is shown by any route.
				if(m_pendingModalPanels.ContainsKey(panelType))
				{
					m_pendingModalPanels.Remove(panelType);
				}

				return true;
			}

			// Reached only when GetPanel returned no panel. Modal types are queued once, keeping
			// their first initialiser, for TryShowPendingModalPanels to retry.
			if(GamePanelInfo.IsModal(panelType) && !m_pendingModalPanels.ContainsKey(panelType))
			{
				m_pendingModalPanels.Add(panelType, initialiser);
			}
        
			return false;
		}

		#endregion
	}
}
