/*
 * Shows a menu of four battle modes, each bound by index to scene objects named BattleType0–3 and
 * Padlock0–3. Every frame, PanelFrameStepUpdate reads the gated-content unlock state to enable
 * each button and show or hide its padlock. It also highlights a button whose target panel
 * ClientRealmState reports as changed. An enabled click opens that mode's panel and then clears
 * the panel's change flag, so the highlight is gone on the next update. A click on a disabled
 * button shows a message about the unlock requirement instead.
 */
using KingdomsRealm;
using UnityEngine;


namespace KingdomsClient
{
	public class BattleTypePanel : GamePanel
	{
		/// <summary>
		/// Each field pairs a UIButton with its padlock object. The index given at construction
		/// decides which scene objects these are, and the highlight lookups in PanelFrameStepUpdate
		/// use the same indices.
		/// </summary>
		private readonly Button m_missionsButton;
		private readonly Button m_questsButton;
		private readonly Button m_duelsButton;
		private readonly Button m_vikingOutpostButton;

		//////////////////////////////////////////////////////////////////////////////////////////////
		//
		// GamePanel Interface
		//
		//////////////////////////////////////////////////////////////////////////////////////////////
		public BattleTypePanel(PanelManager panelManager)
			: base(panelManager, GamePanelType.BattleTypePanel)
		{
			SetTitle(LocalizedStringID.Encounter_Title);

			Transform footer = Transform.FindIncludingInactive("Footer");
			// Exit only hides the current panel; it opens nothing else in its place.
			footer.FindIncludingInactive("Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

			// The index must match the BattleType/Padlock name suffix in the scene and the
			// highlight lookups below (0 missions, 1 quests, 2 duels, 3 outposts). A mismatch
			// would pair a button with the wrong padlock or highlight.
			m_missionsButton   = InitialiseButton(index: 0, labelStringID: LocalizedStringID.Encounter_Mission     , clicked: OnMissionsBattleClicked, clickedDisabled: OnMissionsClickedWhenDisabled);
			m_questsButton     = InitialiseButton(index: 1, labelStringID: LocalizedStringID.Unlock_Header_BattleQuests  , clicked: OnQuestBattleClicked   , clickedDisabled: OnQuestClickedWhenDisabled);
			m_duelsButton      = InitialiseButton(index: 2, labelStringID: LocalizedStringID.Encounter_Raid        , clicked: OnDuelClicked          , clickedDisabled: OnDuelClickedWhenDisabled);
			m_vikingOutpostButton = InitialiseButton(index: 3, labelStringID: LocalizedStringID.Outpost_Title_Short, clicked: OnVikingOutpostClicked , clickedDisabled: OnVikingOutpostClickedWhenDisabled);
		}
		
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// Lock state is read again every frame, so buttons follow new unlocks while the panel
			// stays open.
			GatedContent gatedContent = ClientRealmState.GatedContent;

			bool missionsBattleUnlocked = gatedContent.IsUnlocked(GatedContentType.Missions);
			UpdateButton(m_missionsButton, enabled: missionsBattleUnlocked, showPadlock: !missionsBattleUnlocked);

			bool questBattleUnlocked = gatedContent.IsUnlocked(GatedContentType.BattleQuests);
			
			
			
			// Being unlocked is not enough for quests: the button also needs an active battle
			// quest, while the padlock follows only the unlock. An unlocked quest mode with no
			// active quest therefore shows a disabled button without a padlock, and
			// OnQuestClickedWhenDisabled tells these cases apart.
			UpdateButton(m_questsButton, enabled: questBattleUnlocked && ClientRealmState.ActiveBattleQuest != null, showPadlock: !questBattleUnlocked);

			bool duelsModeUnlocked = gatedContent.IsUnlocked(GatedContentType.Dueling);
			UpdateButton(m_duelsButton, enabled: duelsModeUnlocked, showPadlock: !duelsModeUnlocked);

			bool vikingOutpostModeUnlocked = gatedContent.IsUnlocked(GatedContentType.VikingOutpost);
			UpdateButton(m_vikingOutpostButton, enabled: vikingOutpostModeUnlocked, showPadlock: !vikingOutpostModeUnlocked);

			// Highlights look up BattleType0..3 by name on every frame and use the same index
			// order as the constructor.
			bool missionBattleChanged = ClientRealmState.HasPanelChanged(GamePanelType.MissionsBattlePanel);
			m_uiManager.HighlightWidget(Transform.FindIncludingInactive("BattleType0").gameObject, missionBattleChanged);

			bool questBattleChanged = ClientRealmState.HasPanelChanged(GamePanelType.QuestBattlePanel);
			m_uiManager.HighlightWidget(Transform.FindIncludingInactive("BattleType1").gameObject, questBattleChanged);

			bool duelBattleChanged = ClientRealmState.HasPanelChanged(GamePanelType.DuelBattlePanel);
			m_uiManager.HighlightWidget(Transform.FindIncludingInactive("BattleType2").gameObject, duelBattleChanged);

			bool vikingOutPostBattleChanged = ClientRealmState.HasPanelChanged(GamePanelType.VikingOutpostsPanel);
			m_uiManager.HighlightWidget(Transform.FindIncludingInactive("BattleType3").gameObject, vikingOutPostBattleChanged);
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		//
		// Private
		//
		//////////////////////////////////////////////////////////////////////////////////////////////
		private Button InitialiseButton(
			int index, LocalizedStringID labelStringID, UIButtonClick.Clicked clicked, UIButtonClick.Clicked clickedDisabled)
		{
			// For example, index 2 builds the button from BattleType2 and the padlock from
			// Padlock2. The label is the child named Label under that button.
			var button = new Button
			{
				UIButton = InitialiseButton("BattleType" + index, clicked, clickedDisabled),
				PadLock  = Transform.FindIncludingInactive("Padlock" + index).gameObject,
			};

			InitialiseLabel("Label", labelStringID, button.UIButton.transform);

			return button;
		}
		
		/// <summary>
		/// Enabled state and padlock visibility are set separately, because the quest button can be
		/// disabled while its mode is unlocked.
		/// </summary>
		private static void UpdateButton(Button button, bool enabled, bool showPadlock)
		{
			button.UIButton.isEnabled = enabled;
			NGUITools.SetActive(button.PadLock, showPadlock);
		}

		//////////////////////////////////////////////////////////////////////////////////////////////
		//
		// UI Callbacks
		//
		//////////////////////////////////////////////////////////////////////////////////////////////
		private void OnExitClicked          (GameObject button) { GamePanelManager.HideCurrentPanel(); }
		/// <summary>
		/// Missions and quests open without hiding this panel first, while duels and outposts hide
		/// it before showing theirs. Each handler clears its panel's change flag after the show
		/// call, which removes the highlight.
		/// </summary>
		private void OnMissionsBattleClicked(GameObject button) { GamePanelManager.ShowMissionsBattlePanel(true); ClientRealmState.ClearPanelChanges(GamePanelType.MissionsBattlePanel); }
		private void OnQuestBattleClicked   (GameObject button) { GamePanelManager.ShowQuestBattlePanel(true);    ClientRealmState.ClearPanelChanges(GamePanelType.QuestBattlePanel); }
		private void OnDuelClicked          (GameObject button) { GamePanelManager.HideCurrentPanel(); GamePanelManager.TryShowDuelBattlePanel(true);    ClientRealmState.ClearPanelChanges(GamePanelType.DuelBattlePanel); }
		private void OnVikingOutpostClicked (GameObject button) { GamePanelManager.HideCurrentPanel(); GamePanelManager.TryShowPanel(GamePanelType.VikingOutpostsPanel, new VikingOutpostsPanelInitialiser(true));    ClientRealmState.ClearPanelChanges(GamePanelType.VikingOutpostsPanel); }

		private void OnMissionsClickedWhenDisabled(GameObject button)
		{
			ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.Missions));
		}

		private void OnQuestClickedWhenDisabled(GameObject button)
		{
			// This handler runs for the disabled quest button. Here an unlocked state means there
			// is no active battle quest left, so the all-complete message replaces the unlock
			// requirements.
			if (ClientRealmState.GatedContent.IsUnlocked(GatedContentType.BattleQuests))
			{
				ClientRealmState.ShowMessage(LocalizedStringID.BattleQuests_Message_AllComplete);
			}
			else
			{
				ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.BattleQuests));
			}
		}

		private void OnDuelClickedWhenDisabled(GameObject button)
		{
			ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.Dueling));
		}

		private void OnVikingOutpostClickedWhenDisabled(GameObject button)
		{
			ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.VikingOutpost));
		}

		/// <summary>
		/// Holder pairing a button with its padlock; both fields are set once in InitialiseButton.
		/// </summary>
		private class Button
		{
			public UIButton   UIButton;
			public GameObject PadLock;
		}
	}
}
