/*
 * Tabbed container for records pages with Heroes and Friends tabs. Tab roots named Tab0 and Tab1
 * map to tab types through TabNameTypePairs. TabPanels fetches each tab's panel from the panel
 * manager the first time it is indexed. Show, Hide and realm deserialization are forwarded to the
 * current tab's panel. PanelFrameStepUpdate hides other visible tab panels once per Show, and
 * PanelStateUpdate keeps the Friends tab highlight in step with pending realm changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class RecordsPanelGroup : GamePanel
	{
		private RecordsPanelGroupTabType m_currentTab;
		/// <summary>
		/// Counts frames since the last Show; the cleanup of other tab panels runs only on the
		/// frame this reaches Count.
		/// </summary>
		private int m_updatePanelVisibility;
		private readonly UIGridExtended m_tabGrid;

		/// <summary>
		/// Scene objects for one tab. Button looks up the UIButton on the icon on every access, and
		/// Active reads the tab root's own active flag rather than its hierarchy state.
		/// </summary>
		private class TabButton
		{
			public RecordsPanelGroupTabType Type { get; set; }
			public Transform Transform { get; set; }
			public UISprite BackgroundSprite { get;  set; }
			public UISprite ButtonSprite { get;  set; }

			public UIButton Button { get { return ButtonSprite.GetComponent<UIButton>(); } }

			public bool Active { get { return Transform.gameObject.activeSelf; } }
		}

		/// <summary>
		/// Cache of tab panels indexed by the tab enum value. Contains reports only panels already
		/// fetched, so checking it never loads one.
		/// </summary>
		private class TabPanels
		{
			private readonly RecordsPanelGroup m_panelGroup;
			private readonly GamePanel[] m_panels = new GamePanel[(int)RecordsPanelGroupTabType.Count];

			public TabPanels(RecordsPanelGroup panelGroup)
			{
				m_panelGroup = panelGroup;
			}

			public bool Contains(RecordsPanelGroupTabType panelType)
			{
				return m_panels[(int)panelType] != null;
			}

			public GamePanel this[RecordsPanelGroupTabType tabPanelType]
			{
				get
				{
					// Only Friends and Heroes map to a panel type. Any other value stays null, so
					// the indexer returns null and runs the switch again on each access.
					if (m_panels[(int)tabPanelType] == null)
					{
						GamePanelType panelType = GamePanelType.None;
						switch (tabPanelType)
						{
							case RecordsPanelGroupTabType.Friends:
								panelType = GamePanelType.FriendsSetupPanel;
								break;
							case RecordsPanelGroupTabType.Heroes:
								panelType = GamePanelType.HeroesPanel;
								break;
						}

						if (panelType != GamePanelType.None)
						{
							m_panels[(int)tabPanelType] = m_panelGroup.GamePanelManager.GetPanel(panelType);
						}
					}

					return m_panels[(int)tabPanelType];
				}
			}
		}

		private readonly Dictionary<RecordsPanelGroupTabType, TabButton> m_tabs = new Dictionary<RecordsPanelGroupTabType, TabButton>();

		public RecordsPanelGroup(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.RecordsPanelGroupPanel, null)
		{
			m_tabPanels = new TabPanels(this);
			m_tabGrid = TransformHelpers.FindIncludingInactive(Transform, "TabPanel").GetComponent<UIGridExtended>();
			// Expects a child Tab{i}, each with Icon and Background children, for every i below
			// Count. The type comes from the root's name through TabNameTypePairs, so a name
			// missing from that dictionary throws KeyNotFoundException, and a repeated type makes
			// m_tabs.Add throw.
			for (int i = 0; i < (int)RecordsPanelGroupTabType.Count; ++i)
			{
				var tabParent = TransformHelpers.FindIncludingInactive(Transform, "Tab" + i);
				var tabButton = TransformHelpers.FindIncludingInactive(tabParent, "Icon");
				RecordsPanelGroupTabType type = TabNameTypePairs[tabParent.name];
				var buttonClick = tabButton.GetComponent<UIButtonClick>();
				buttonClick.OnClicked = OnTabClicked;				
				buttonClick.OnClickedDisabled = OnTabClickedDisabled;
				m_tabs.Add(type, new TabButton { Type = type, Transform = tabParent, BackgroundSprite = TransformHelpers.FindIncludingInactive(tabParent, "Background").GetComponent<UISprite>(), ButtonSprite = tabButton.GetComponent<UISprite>() });
			}
			SetButtonImages();
		}

		public RecordsPanelGroupTabType CurrentTab
		{
			get
			{
				return m_currentTab;
			}
		}

		/// <summary>
		/// Only panels already fetched are checked; a tab never opened counts as not visible.
		/// </summary>
		public bool HasVisiblePanel
		{
			get
			{
				for (int i = 0; i < (int)RecordsPanelGroupTabType.Count; ++i)
				{
					if (m_tabPanels.Contains((RecordsPanelGroupTabType)i) && m_tabPanels[(RecordsPanelGroupTabType)i].IsVisible)
					{
						return true;
					}
				}

				return false;
			}
		}

		private static readonly Dictionary<string, RecordsPanelGroupTabType> TabNameTypePairs = new Dictionary<string, RecordsPanelGroupTabType>{ { "Tab0", RecordsPanelGroupTabType.Heroes },{ "Tab1", RecordsPanelGroupTabType.Friends }};
		private readonly TabPanels m_tabPanels;

		/// <summary>
		/// Per-update deserialization goes only to the current tab's panel, and only if that panel
		/// has been fetched.
		/// </summary>
		public override void PostRealmDeserialization(int ackID)
		{
			if (m_tabPanels.Contains(m_currentTab))
			{
				m_tabPanels[m_currentTab].PostRealmDeserialization(ackID);
			}
		}

		public override void FirstPostRealmDeserialization()
		{
			for (int i = 0; i < (int)RecordsPanelGroupTabType.Count; ++i)
			{
				if (m_tabPanels.Contains((RecordsPanelGroupTabType)i))
				{
					m_tabPanels[(RecordsPanelGroupTabType)i].FirstPostRealmDeserialization();
				}
			}

			// Runs after the fetched tab panels, so each child completes its first deserialization
			// before the group does.
			base.FirstPostRealmDeserialization();
		}

		public override void Show(bool fade = false)
		{
			SetButtonImages();
			// Indexing fetches the current tab's panel if needed. Resetting the counter makes the
			// cleanup in PanelFrameStepUpdate run again Count frames after this Show.
			GamePanel panel = m_tabPanels[m_currentTab];
			panel.Show(fade);
			ClientRealmState.ClearPanelChanges(panel.PanelType);
			m_updatePanelVisibility = 0;

			base.Show(fade);
		}

		public override void Hide(bool fade = false)
		{
			m_tabPanels[m_currentTab].Hide(fade);
			base.Hide(fade);
		}

		public void ShowTabs(bool show)
		{
			// The TabNode sibling under the parent is always enabled; only the individual tabs
			// follow the show flag.
			NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform.parent, "TabNode").gameObject, true);
			foreach (var tab in m_tabs)
			{
				NGUITools.SetActive(tab.Value.Transform.gameObject, show);
			}
		}

		public GamePanelType Setup(RecordsPanelGroupTabType tabType, bool hideTabs)
		{
			// Passing None keeps the previously selected tab.
			if (tabType != RecordsPanelGroupTabType.None)
			{
				m_currentTab = tabType;
			}

			// Indexing here makes sure the tab's panel is fetched before its type is returned to
			// the caller.
			GamePanel panel = m_tabPanels[m_currentTab];

			UpdateTabVisibility();
			ShowTabs(!hideTabs);
			
			return panel.PanelType;
		}

		private void UpdateTabVisibility()
		{
			foreach (var tab in m_tabs)
			{				
				NGUITools.SetActive(tab.Value.Transform.gameObject, true);
				tab.Value.Button.isEnabled = true;
			}
			// Repositioning after re-enabling every tab lays the grid out again over the active
			// tabs.
			m_tabGrid.Reposition();
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			GamePanel currentPanel = m_tabPanels[m_currentTab];
			// For example, with a Count of 2: Show sets the counter to 0, the first frame raises
			// it to 1, and the second raises it to 2 and runs the cleanup. Later frames go past
			// Count and skip it until the next Show.
			if (++m_updatePanelVisibility == (int)RecordsPanelGroupTabType.Count)
			{
				for (int i = 0; i < (int)RecordsPanelGroupTabType.Count; ++i)
				{
					// When the current tab's panel is visible, every other fetched tab panel that
					// is still visible gets hidden, such as the previous tab's panel after a
					// switch.
					if (m_tabPanels.Contains((RecordsPanelGroupTabType)i) && m_tabPanels[(RecordsPanelGroupTabType)i].IsVisible && m_tabPanels[(RecordsPanelGroupTabType)i] == currentPanel)
					{
						for (int j = 0; j < (int)RecordsPanelGroupTabType.Count; ++j)
						{
							if (j != i && m_tabPanels.Contains((RecordsPanelGroupTabType)j) && m_tabPanels[(RecordsPanelGroupTabType)j].IsVisible)
							{
								m_tabPanels[(RecordsPanelGroupTabType)j].Hide();
							}
						}
					}
				}
			}
		}

		private static string GetIconHighlightSpriteName(RecordsPanelGroupTabType tabType)
		{
			switch (tabType)
			{
				case RecordsPanelGroupTabType.Heroes:
					return "RE_panel_tab_chronicle";
				case RecordsPanelGroupTabType.Friends:
					return "RE_panel_tab_friends";
			}
			// Unknown tab types get an empty sprite name.
			return string.Empty;
		}

		private static string GetIconSpriteName(RecordsPanelGroupTabType tabType)
		{
			switch (tabType)
			{
				case RecordsPanelGroupTabType.Heroes:
					return "RE_panel_tab_chronicle_deselect";
				case RecordsPanelGroupTabType.Friends:
					return "RE_panel_tab_friends_deselect";
			}
			return string.Empty;
		}

		private void SetButtonImages()
		{
			foreach (var tab in m_tabs)
			{
				// The selected tab gets the select background and the highlighted icon, and the
				// others get the deselect variants. MarkAsChanged makes the icon sprite refresh
				// with the new name.
				if (tab.Value.Type == m_currentTab)
				{
					tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_select";
					tab.Value.ButtonSprite.spriteName = GetIconHighlightSpriteName(tab.Value.Type);
				}
				else
				{
					tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_deselect";
					tab.Value.ButtonSprite.spriteName = GetIconSpriteName(tab.Value.Type);
				}
				tab.Value.ButtonSprite.MarkAsChanged();
            }
		}

		private void UpdateTabHighlighting()
		{
			// The Friends tab is highlighted while the friends panel has pending changes. The
			// m_tabs lookup throws if no Friends tab was registered.
			bool highlightChanges = ClientRealmState.HasPanelChanged(GamePanelType.FriendsSetupPanel);
			if (highlightChanges && !m_tabs[RecordsPanelGroupTabType.Friends].Active)
			{
				// Clear the changes if the friends tab is not visible
				ClientRealmState.ClearPanelChanges(GamePanelType.FriendsSetupPanel);
				highlightChanges = false;
			}
			m_uiManager.HighlightWidget(m_tabs[RecordsPanelGroupTabType.Friends].ButtonSprite.gameObject, highlightChanges);
		}

		private void OnTabClickedDisabled(UnityEngine.GameObject button)
		{}

		private void OnTabClicked(UnityEngine.GameObject button)
		{
			// The type comes from the name of the clicked icon's parent tab root. Clicking the
			// current tab does nothing; otherwise Show displays the new tab's panel, and the old
			// one is hidden by the frame cleanup.
			RecordsPanelGroupTabType tabType = TabNameTypePairs[button.transform.parent.name];
			if (m_currentTab != tabType)
			{
				m_currentTab = tabType;
				Show();
				SetButtonImages();
			}
		}

		public override bool PanelStateUpdate(float deltaTime)
		{
			// Tab highlighting is refreshed only while the group is visible and no tutorial is
			// running.
			if (IsVisible && !ClientRealmState.TutorialActive)
			{
				UpdateTabHighlighting();
			}

			return base.PanelStateUpdate(deltaTime);
		}
	}
}
