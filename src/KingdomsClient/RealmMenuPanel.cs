/*
 * Realm menu bar whose buttons open the battles, setups, records, finances and options panels, or
 * the return-to-realm panel. The constructor picks the layout from the realm mode: in outpost mode
 * it hides the setups, records and finances buttons and the XP icons, swaps battles for
 * back-to-realm, and moves buttons into the freed slots. Outside outpost mode,
 * PanelFrameStepUpdate toggles the XP multiplier icons every frame, shows battles only once
 * missions or dueling are unlocked, and highlights buttons whose panel groups changed while
 * hidden. The click handlers clear their own highlight outside the tutorial before opening a
 * panel.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class RealmMenuPanel : GamePanel
	{
		private readonly UIButton m_battlesButton;
		private readonly UIButton m_backToRealmButton;
		private readonly UIButton m_setupsButton;
		private readonly UIButton m_recordsButton;
		private readonly UIButton m_financesButton;
		private readonly UISprite m_battleXPx3Icon;
		private readonly UISprite m_battleXPx2Icon;

		public RealmMenuPanel(PanelManager panelManager)
			: base(panelManager, GamePanelType.RealmMenuPanel, null)
		{
			m_battlesButton = InitialiseButton("BattlesButton", OnBattlesButtonClicked);
			m_backToRealmButton = InitialiseButton("BackToRealmButton", OnBackToRealmButtonClicked);
			// The two buttons are mutually exclusive: in outpost mode back-to-realm shows and
			// battles hides, and the reverse in every other mode.
			m_battlesButton.gameObject.SetActive(ClientRealmState.RealmMode != RealmModeType.Outpost);
			m_backToRealmButton.gameObject.SetActive(ClientRealmState.RealmMode == RealmModeType.Outpost);

			m_setupsButton = InitialiseButton("SetupsButton", OnSetupsButtonClicked);
			m_recordsButton = InitialiseButton("RecordsButton", OnRecordsButtonClicked);
			m_financesButton = InitialiseButton("FinancesButton", OnFinancesButtonClicked);

			m_battleXPx3Icon = GetSprite("BattleXPx3Icon");
			m_battleXPx2Icon = GetSprite("BattleXPx2Icon");

			var optionsButton = InitialiseButton("OptionsButton", OnOptionsButtonClicked);

			if (ClientRealmState.RealmMode == RealmModeType.Outpost)
			{
				m_setupsButton.gameObject.SetActive(false);
				m_recordsButton.gameObject.SetActive(false);
				m_financesButton.gameObject.SetActive(false);
				m_battleXPx3Icon.gameObject.SetActive(false);
				m_battleXPx2Icon.gameObject.SetActive(false);

				// The battles button takes the x position of the finances button, which is hidden
				// in outpost mode.
				var position = m_battlesButton.transform.localPosition;
				position.x = m_financesButton.transform.localPosition.x;
				m_battlesButton.transform.localPosition = position;

				// On small screens the options button moves up to the row of the now hidden
				// records button.
				if (Client.IsSmallScreen)
				{
					position = optionsButton.transform.localPosition;
					position.y = m_recordsButton.transform.localPosition.y;
					optionsButton.transform.localPosition = position;
				}
			}

			NGUIHelpers.SetActive(Transform.gameObject, true);
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			// The outpost layout is fixed in the constructor. Returning early here also keeps the
			// battles button hidden, because the unlock check below would otherwise show it again.
			if (ClientRealmState.RealmMode == RealmModeType.Outpost)
			{
				return;
			}

			int battleXPMultiplier = this.ClientRealmState.BattleXPMultiplier;
			// A multiplier of 3 shows only the x3 icon, 2 shows only the x2 icon, and any other
			// value shows neither.
			NGUITools.SetActive(m_battleXPx3Icon.gameObject, battleXPMultiplier == 3);
			NGUITools.SetActive(m_battleXPx2Icon.gameObject, battleXPMultiplier == 2);
			bool haveMissionOrDuelUnlocked = ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Missions) || ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling);
			NGUITools.SetActive(m_battlesButton.gameObject, haveMissionOrDuelUnlocked);

			if (!ClientRealmState.TutorialActive)
			{
				// A group counts as changed only while it is not visible, so opening it drops the
				// highlight on the next frame.
				bool setupPanelsChanged = ClientRealmState.HaveSetupsGroupPanelsChanged && !GamePanelManager.IsSetupsPanelGroupVisible;
				m_uiManager.HighlightWidget(m_setupsButton.gameObject, setupPanelsChanged);

				bool recordsPanelsChanged = ClientRealmState.HaveRecordsGroupPanelsChanged && !GamePanelManager.IsRecordsPanelGroupVisible;
				if (recordsPanelsChanged)
				{
					m_uiManager.HighlightWidget(m_recordsButton.gameObject, true);
				}
				else if (ClientRealmState.ContextualAdvisor != null && !ClientRealmState.ContextualAdvisor.IsHighlighting(m_recordsButton.gameObject))
				{
					m_uiManager.HighlightWidget(m_recordsButton.gameObject, false);
				}

				bool battlePanelsChanged = ClientRealmState.HaveBattlePanelsChanged && !GamePanelManager.IsBattlePanelVisible;
				m_uiManager.HighlightWidget(m_battlesButton.gameObject, battlePanelsChanged);
			}
		}

		private void OnRecordsButtonClicked(GameObject button)
		{
			if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_recordsButton.gameObject))
			{
				m_uiManager.HighlightWidget(m_recordsButton.gameObject, false);
			}

			GamePanelManager.TryShowRecordsPanelGroupPanel();
		}

		private void OnBackToRealmButtonClicked(GameObject button)
		{
			GamePanelManager.TryShowPanel(GamePanelType.ReturnToRealmPanel);
		}

		private void OnBattlesButtonClicked(GameObject button)
		{
			if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_battlesButton.gameObject))
			{
				m_uiManager.HighlightWidget(m_battlesButton.gameObject, false);
			}

			GamePanelManager.TryShowBattleTypePanel();
		}

		private void OnFinancesButtonClicked(GameObject button)
		{
			if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_financesButton.gameObject))
			{
				m_uiManager.HighlightWidget(m_financesButton.gameObject, false);
			}

			GamePanelManager.TryShowFinancesPanelGroupPanel(FinancesPanelGroupTabType.Shop);
		}

		private void OnOptionsButtonClicked(GameObject button)
		{
			GamePanelManager.ShowGameMenuPanel();
		}

		private void OnSetupsButtonClicked(GameObject button)
		{
			if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_setupsButton.gameObject))
			{
				m_uiManager.HighlightWidget(m_setupsButton.gameObject, false);
			}

			// During the tutorial the setups group opens on the tab the tutorial names; otherwise
			// it opens on Army.
			SetupsPanelGroupTabType setupsTabType = ClientRealmState.TutorialActive ? ClientRealmState.ClientRealmTutorial.SetupsPanelGroupStartPanel : SetupsPanelGroupTabType.Army;
			GamePanelManager.TryShowSetupsPanelGroupPanel(setupsTabType);
		}
	}
}
