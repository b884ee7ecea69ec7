/*
 * Drives a mission-selection screen for three mission tiers: Normal, Challenging and Brutal. Each
 * tier that currently has a mission gets a map pip, drawn from a land or beach pool and coloured
 * by difficulty. The selected tier's title, description, difficulty, rewards and enemy army are
 * shown beside the map. The constructor gathers the pips, labels, buttons and nine enemy unit
 * cards once. Setup rebuilds the tier-to-mission dictionary, picks a selection and places pips.
 * After that, each PanelFrameStepUpdate re-fetches the missions and re-places only the pips whose
 * mission changed. Tiers and pips are linked both ways: m_battlePipItems is indexed by the tier's
 * int value, and each chosen pip's BattlePip component stores its tier so a click can read it
 * back.
 */
using System;
using System.Collections.Generic;
using KingdomsClient;
using UnityEngine;

public class MissionsBattlePanel : GamePanel
{
	/// <summary>
	/// Index of the enemy card last clicked, 0 to 8, or -1 for an unrecognised button name; it is
	/// handed to the army layout on every refresh.
	/// </summary>
	private int m_selectedEnemyUnitIndex;
	private bool m_returnToBattlegrounds;
	/// <summary>
	/// True only until the first Setup, which then selects the first tier that has a mission; later
	/// Setups keep the earlier selection unless it is None.
	/// </summary>
	private bool m_searchForPipSelection = true;
	private MissionType m_selectedMissionType = MissionType.None;
	private readonly UIArmyLayout.UnitStand[] m_unitStands = new UIArmyLayout.UnitStand[9];
	/// <summary>
	/// One slot per tier, indexed by the tier cast to int; null means no pip is placed for that
	/// tier. Pip placement compares pool entries against these slots by reference to tell free pips
	/// from occupied ones.
	/// </summary>
	private readonly BattlePipItem[] m_battlePipItems = new BattlePipItem[3];
	/// <summary>
	/// Pools filled once in the constructor from each pip's type; placement draws from the land or
	/// the beach pool according to the mission's battlefield.
	/// </summary>
	private readonly List<BattlePipItem> m_landPips = new List<BattlePipItem>();
	private readonly List<BattlePipItem> m_beachPips = new List<BattlePipItem>();
	private readonly Dictionary<MissionType, int> m_pipPositions = new Dictionary<MissionType, int>();
	/// <summary>
	/// Missions by tier as last fetched; a null value means the tier has no mission now. Frame
	/// updates compare fresh missions against these values to detect changes.
	/// </summary>
	private readonly Dictionary<MissionType, BattleSystemSetup.MissionSetup> m_battleDictionary = new Dictionary<MissionType, BattleSystemSetup.MissionSetup>();

	// Main UI:
	private readonly UIButton m_exitButton;
	private readonly UILabel m_mapTitleLabel;
	private readonly UILabel m_battleTitleLabel;
	private readonly UILabel m_battleDescLabel;
	private readonly UIButton m_changeButton;
	private readonly UIButton m_battleButton;
	private readonly UILabel m_difficultyTitleLabel;
	private readonly UILabel m_difficultyValueLabel;
	private readonly UILabel m_rewardTitleLabel;
	private readonly UILabel m_rewardValueLabel;
	private readonly UILabel m_rewardExpValueLabel;
	private readonly UILabel m_unitSelectionLabel;
	private readonly UISprite m_separatorSprite;
	private readonly UIGridExtended m_buttonGrid;

	private readonly Transform m_rewardTransform;
	private readonly Transform m_difficultyTransform;


	public MissionsBattlePanel(PanelManager panelManager) :
		base(panelManager, GamePanelType.MissionsBattlePanel)
	{
		// Store Battle Pips:
		Transform pips = Transform.FindIncludingInactive("Pips");
		// Every child of "Pips" becomes a pip item that starts hidden and routes its clicks to
		// OnPipClicked.
		for(int i = 0; i < pips.childCount; i++)
		{
			Transform item = pips.GetChild(i);
			{
				item.GetComponent<UIButtonClick>().OnClicked = OnPipClicked;

				BattlePipItem disasterItem = new BattlePipItem
				{
					Transform = item,
					Background = GetSprite("Background", item),
					Icon = GetSprite("Icon", item),
					Highlight = GetSprite("Highlight", item),
				};

				BattlePip pip = item.GetComponent<BattlePip>();
				// Any pip type other than InLand is treated as a beach pip.
				if(pip.PipType == BattlePip.Type.InLand)
				{
					m_landPips.Add(disasterItem);
				}
				else
				{
					m_beachPips.Add(disasterItem);
				}

				NGUITools.SetActive(item.gameObject, false);
			}
		}

		// Labels:
		InitialiseLabel("Title", LocalizedStringID.Missions_Title);
		InitialiseLabel("DifficultyLabel", LocalizedStringID.Missions_Difficulty);
		InitialiseLabel("RewardLabel", LocalizedStringID.Missions_Reward);
		InitialiseLabel("OpposingArmyTitle", LocalizedStringID.Missions_OpposingArmy);

		// Buttons
		m_exitButton = InitialiseButton("Exit", OnExitClicked);
		m_battleButton = InitialiseButton("BattleButton", OnBattleClicked, OnBattleClickedWhenDisabled, LocalizedStringID.UI_Action_Battle);
		m_changeButton = InitialiseButton("ChangeButton", OnChangeClicked, OnChangeClickedWhenDisabled, LocalizedStringID.UI_Action_Change);

		// Screen Elements
		m_mapTitleLabel = GetLabel("MapTitle");
		m_battleTitleLabel = GetLabel("BattleTitle");
		m_battleDescLabel = GetLabel("BattleDescription");
		m_separatorSprite = GetSprite("Separator");

		m_rewardTitleLabel = GetLabel("RewardLabel");
		m_difficultyTitleLabel = GetLabel("DifficultyLabel");
		m_difficultyValueLabel = GetLabel("DifficultyValue");
		m_rewardValueLabel = GetLabel("RewardValue");
		m_rewardExpValueLabel = GetLabel("RewardExpValue");
		m_unitSelectionLabel = GetLabel("UnitTitle");

		m_difficultyTransform = Transform.FindIncludingInactive("Difficulty");
		m_rewardTransform = Transform.FindIncludingInactive("Reward");

		// Enemy Army Elements:
		Transform buttons = Transform.FindIncludingInactive("Buttons");
		m_buttonGrid = buttons.GetComponent<UIGridExtended>();
		// The cards are found by the names "card0" to "card8", the same names OnUnitClicked maps
		// back to indices.
		for(int i = 0; i < m_unitStands.Length; i++)
		{
			UIButton cardButton = InitialiseButton("card" + i, OnUnitClicked);
			m_unitStands[i] = new UIArmyLayout.UnitStand
			{
				Button = cardButton,
				UnitIcon = GetSprite("icon", cardButton.transform),
				Highlight = GetSprite("highlight", cardButton.transform)
			};
		}

		m_pipPositions.Add(MissionType.Normal, -1);
		m_pipPositions.Add(MissionType.Challenging, -1);
		m_pipPositions.Add(MissionType.Brutal, -1);
	}

	public void Setup(bool returnToBattlegrounds)
	{
		// Setup the callback for the reinforcement icon
		UIArmyLayout.SetReinforcementIconCallbacks(
			Transform,
			() => 
			{
				ClientRealmState.ShowMessage( LocalizedStringID.EnemyArmy_Message_Reinforcements );
			});

		m_returnToBattlegrounds = returnToBattlegrounds;

		LocalizeLabel(m_mapTitleLabel, LocalizedStringID.Missions_SelectMission);

		foreach(BattlePipItem item in m_landPips)
		{
			NGUITools.SetActive(item.Transform.gameObject, false);
		}
		foreach(BattlePipItem item in m_beachPips)
		{
			NGUITools.SetActive(item.Transform.gameObject, false);
		}

		// Rebuilt on every Setup, so missions from an earlier showing are not carried over.
		m_battleDictionary.Clear();
		m_battleDictionary.Add(MissionType.Normal, ClientRealmState.Missions.GetMission(MissionType.Normal));
		m_battleDictionary.Add(MissionType.Challenging, ClientRealmState.Missions.GetMission(MissionType.Challenging));
		m_battleDictionary.Add(MissionType.Brutal, ClientRealmState.Missions.GetMission(MissionType.Brutal));

		// Set initial selection:
		if(m_searchForPipSelection || m_selectedMissionType == MissionType.None)
		{
			m_searchForPipSelection = false;

			// Select any active battle:
			for(int i = 0; i < m_battlePipItems.Length; i++)
			{
				// The cast relies on the values 0, 1 and 2 being the three dictionary keys; any
				// other value would make the lookup below throw. Each slot checked here, up to the
				// first tier with a mission, is cleared so that the loop below re-places it.
				MissionType type = (MissionType) i;
				m_battlePipItems[i] = null;
				if(m_battleDictionary[type] != null)
				{
					m_selectedMissionType = type;
					break;
				}
			}
		}

		// Position any pips that haven't been placed yet:
		for(int i = 0; i < m_battlePipItems.Length; i++)
		{
			// A slot that still holds a pip from an earlier showing keeps it, so the tier keeps
			// its place on the map. That pip was hidden above and is shown again by
			// UpdatePipColours.
			if(m_battlePipItems[i] == null)
			{
				UpdatePipPosition((MissionType) i);
			}
		}

		UpdatePipColours();
		UpdateBattleSection();
		UpdateEnemyArmyUI(true);
		ShowBattleInfo(true);

		UISprite closeButtonSprite = m_exitButton.GetComponent<UISprite>();
		closeButtonSprite.spriteName = m_returnToBattlegrounds ? "RE_menu_button_back" : "RE_panel_cancel_button";

		m_buttonGrid.Reposition();

		// Runs one update at once, so the button states are correct before the first frame; this
		// also replaces the Change button visibility that ShowBattleInfo set.
		PanelFrameStepUpdate(0.0f);
	}

	public override void PanelFrameStepUpdate(float deltaTime)
	{
		base.PanelFrameStepUpdate(deltaTime);

		// Update the battle button based on whether we can be attacked:
		m_battleButton.isEnabled = ClientRealmState.ArmyCanGoToBattle;

		UpdateChangeButton();

		// Check for changes in the battle list:
		for(int i = 0; i < m_battlePipItems.Length; i++)
		{
			MissionType id = (MissionType) i;
			BattleSystemSetup.MissionSetup mission = ClientRealmState.Missions.GetMission(id);
			// Only a tier whose fetched mission differs from the stored one is re-placed, so
			// unchanged pips stay where they are between frames.
			if(m_battleDictionary[id] != mission)
			{
				m_battleDictionary[id] = mission;

				// Pip update:
				UpdatePipPosition(id);
			}
		}

		UpdatePipColours();
		UpdateBattleSection();
		UpdateEnemyArmyUI(false);

		m_buttonGrid.Reposition();
	}

	private void UpdateEnemyArmyUI(bool autoSelect)
	{
		// A selection that is not one of the three keys, such as MissionType.None, passes no
		// mission.
		BattleSystemSetup.MissionSetup missionSetup;
		m_battleDictionary.TryGetValue(m_selectedMissionType, out missionSetup);
		UIArmyLayout.UpdateEnemyArmyStands(ClientRealmState, Transform, 
			m_unitStands, missionSetup, m_unitSelectionLabel, m_selectedEnemyUnitIndex, autoSelect);
	}

	private void UpdateBattleSection()
	{
		BattleSystemSetup.MissionSetup mission = null;
		if(m_battleDictionary.ContainsKey(m_selectedMissionType))
		{
			mission = m_battleDictionary[m_selectedMissionType];
		}

		if(mission != null)
		{
			int armyRank = ClientRealmState.ArmyRank;

			// Both keys come from the mission's name string, and the description key is the name
			// key with "F" put in front. Enum.Parse throws ArgumentException if either string
			// matches no LocalizedStringID member. When there is no mission, the labels keep their
			// previous text.
			LocalizedStringID missionName = (LocalizedStringID) Enum.Parse(typeof(LocalizedStringID), mission.NameStringID);
			LocalizedStringID missionDescription = (LocalizedStringID) Enum.Parse(typeof(LocalizedStringID), "F" + mission.NameStringID);

			string title = LanguageManager.GetLocalizedString(missionName);
			string description = LanguageManager.GetLocalizedString(missionDescription);

			UpdateBattleStats(title, description, armyRank, mission);
		}
	}

	private void UpdateBattleStats(string title, string description, int armyRank, BattleSystemSetup.MissionSetup missionSetup)
	{
		// Difficulty comes from comparing the player's army rank with the mission's army rank, and
		// that one value then sets the label colour, the reward and the experience multiplier.
		DifficultyType battleDifficulty = m_clientRealm.BattleSystemSettings.GetMissionDifficulty(armyRank, missionSetup.ArmyRank);

		m_battleTitleLabel.text = title;
		m_battleDescLabel.text = description;

		m_difficultyValueLabel.text = UIArmyLayout.GetLabelForDifficulty(LanguageManager, battleDifficulty);
		m_difficultyValueLabel.color = UIArmyLayout.GetColorForDifficulty(battleDifficulty);

		KingdomsRealm.BattleReward battleReward = ClientRealmState.GetBattleReward(battleDifficulty, false, missionSetup.Name, false, m_clientRealm.BattleSystemSettings);
		m_rewardValueLabel.text = GetBattleRewardString(battleReward);

		int expMultiplier = ClientRealmState.GetBattleXPMultiplier(BattleType.Mission, battleDifficulty, false);
		m_rewardExpValueLabel.text = UIArmyLayout.GetExpRewardForDifficulty(LanguageManager, battleDifficulty, expMultiplier);
	}

	/// <summary>
	/// Frees the tier's current pip and returns early if the tier has no mission. Otherwise it
	/// searches the pool that matches the battlefield, starting from an index derived from the
	/// mission name, and takes the first pip that no slot holds, wrapping to index 0 at the end.
	/// </summary>
	private void UpdatePipPosition(MissionType missionType)
	{
		// Hide the original:
		BattlePipItem battlePipItem = m_battlePipItems[(int) missionType];
		if(battlePipItem != null)
		{
			NGUITools.SetActive(battlePipItem.Transform.gameObject, false);
			// The old marker is released so the search below may pick it again.
			m_battlePipItems[(int) missionType] = null;
		}

		// A type with no current mission keeps no marker.
		if(m_battleDictionary[missionType] == null)
		{
			return;
		}

		// Seeding System.Random from the name's hash gives the same start index for the same name
		// within a run, so a mission begins its search at the same pip each time.
		int hash = m_battleDictionary[missionType].NameStringID.GetHashCode();
		System.Random pseudoRandom = new System.Random(hash);

		if(m_battleDictionary[missionType].Battlefield == BattlefieldType.Beach)
		{
			// Choose a random starting point:
			int randomStart = pseudoRandom.Next(0, m_beachPips.Count - 1);

			// Loop through looking for a blank space 
			for(int i = randomStart; i < m_beachPips.Count; i++)
			{
				BattlePipItem current = m_beachPips[i];
				bool alreadyUsed = false;
				foreach(BattlePipItem item in m_battlePipItems)
				{
					if(item == current)
					{
						alreadyUsed = true;
						break;
					}
				}

				if(!alreadyUsed)
				{
					battlePipItem = current;
					break;
				}
				// Reached the last item - wrap around to the first:
				else if(i == m_beachPips.Count - 1)
				{
					// Setting i to -1 lets the loop's increment resume at 0. The loop ends only
					// when it finds a free pip, so the pool must hold more pips than the other
					// tiers occupy.
					i = -1;
				}
			}
		}
		else
		{
			// Choose a random starting point:
			int randomStart = pseudoRandom.Next(0, m_landPips.Count - 1);

			// Loop through looking for a blank space 
			for(int i = randomStart; i < m_landPips.Count; i++)
			{
				BattlePipItem current = m_landPips[i];
				bool alreadyUsed = false;
				foreach(BattlePipItem item in m_battlePipItems)
				{
					if(item == current)
					{
						alreadyUsed = true;
						break;
					}
				}

				if(!alreadyUsed)
				{
					battlePipItem = current;
					break;
				}
				// Reached the last item - wrap around to the first:
				else if(i == m_landPips.Count - 1)
				{
					// Example: with 4 land pips, start 2, and pips 2 and 3 held by other tiers,
					// index 3 wraps here and pip 0 is taken if it is free.
					i = -1;
				}
			}
		}

		if(battlePipItem != null)
		{
			// Storing the tier on the pip lets OnPipClicked and the highlight check recover which
			// tier the pip stands for.
			battlePipItem.Transform.GetComponent<BattlePip>().MissionType = missionType;
		}
		// The slot stays null only when the tier has no mission.
		m_battlePipItems[(int) missionType] = battlePipItem;
	}

	private void UpdatePipColours()
	{
		UpdatePipColours(MissionType.Normal);
		UpdatePipColours(MissionType.Challenging);
		UpdatePipColours(MissionType.Brutal);
	}

	/// <summary>
	/// For a tier with a mission, shows its pip coloured by difficulty and lights the highlight
	/// only on the selected tier; it expects UpdatePipPosition to have placed a pip. Tiers without
	/// a mission are left alone, since their pip was hidden when it was released.
	/// </summary>
	private void UpdatePipColours(MissionType misionType)
	{
		BattleSystemSetup.MissionSetup mission = m_battleDictionary[misionType];
		if(mission != null)
		{
			int armyRank = ClientRealmState.ArmyRank;
			DifficultyType battleDifficulty = m_clientRealm.BattleSystemSettings.GetMissionDifficulty(armyRank, mission.ArmyRank);

			BattlePipItem pipItem = m_battlePipItems[(int) misionType];
			pipItem.Background.color = UIArmyLayout.GetColorForDifficulty(battleDifficulty);
			pipItem.Icon.spriteName = "RE_panel_battle_icon_2";
			NGUITools.SetActive(pipItem.Transform.gameObject, true);
			NGUITools.SetActive(pipItem.Highlight.gameObject, pipItem.Transform.GetComponent<BattlePip>().MissionType == m_selectedMissionType);
		}
	}

	private void OnPipClicked(GameObject button)
	{
		BattlePip pip = button.transform.GetComponent<BattlePip>();
		// The selection comes from the tier that UpdatePipPosition wrote onto the pip. This path
		// passes autoSelect true, as Setup does, while frame updates and card clicks pass false.
		m_selectedMissionType = pip.MissionType;
		ShowBattleInfo(true);
		UpdateEnemyArmyUI(true);
	}

	private void OnUnitClicked(GameObject button)
	{
		switch(button.name)
		{
			case "card0":
				m_selectedEnemyUnitIndex = 0;
			break;
			case "card1":
				m_selectedEnemyUnitIndex = 1;
			break;
			case "card2":
				m_selectedEnemyUnitIndex = 2;
			break;
			case "card3":
				m_selectedEnemyUnitIndex = 3;
			break;
			case "card4":
				m_selectedEnemyUnitIndex = 4;
			break;
			case "card5":
				m_selectedEnemyUnitIndex = 5;
			break;
			case "card6":
				m_selectedEnemyUnitIndex = 6;
			break;
			case "card7":
				m_selectedEnemyUnitIndex = 7;
			break;
			case "card8":
				m_selectedEnemyUnitIndex = 8;
			break;
			// Button names other than card0 to card8 clear the selection to -1.
			default:
				m_selectedEnemyUnitIndex = -1;
			break;
		}

		UpdateEnemyArmyUI(false);
	}

	private void UpdateChangeButton()
	{
		// With no selection the button is hidden. Otherwise it is shown, and enabled only when the
		// realm allows changing that tier's mission; clicks while disabled go to
		// OnChangeClickedWhenDisabled.
		if(m_selectedMissionType == MissionType.None)
		{
			NGUITools.SetActive(m_changeButton.gameObject, false);
		}
		else
		{
			bool canChangeMission = ClientRealmState.Missions.CanChangeMission(m_selectedMissionType);
			m_changeButton.isEnabled = canChangeMission;
			NGUITools.SetActive(m_changeButton.gameObject, true);
		}
	}

	/// <summary>
	/// Both calls in this class pass true, so the whole battle info block is shown.
	/// </summary>
	private void ShowBattleInfo(bool show)
	{
		NGUITools.SetActive( m_battleDescLabel.gameObject, show );
		NGUITools.SetActive( m_separatorSprite.gameObject, show );
		NGUITools.SetActive( m_changeButton.gameObject, show );
		NGUITools.SetActive( m_battleButton.gameObject, show );

		NGUITools.SetActive( m_difficultyTitleLabel.gameObject, show );
		NGUITools.SetActive( m_difficultyValueLabel.gameObject, show );
		NGUITools.SetActive( m_rewardTitleLabel.gameObject, show );
		NGUITools.SetActive( m_rewardValueLabel.gameObject, show );
		NGUITools.SetActive( m_rewardExpValueLabel.gameObject, show );

		NGUITools.SetActive(m_battleTitleLabel.parent.gameObject, show);

		NGUITools.SetActive( m_difficultyTransform.gameObject, show );
		NGUITools.SetActive( m_rewardTransform.gameObject, show );

		// The unit selection label is hidden only when hiding; showing leaves it untouched.
		if(!show)
		{
			NGUITools.SetActive(m_unitSelectionLabel.gameObject, false);
		}
	}

	private void OnChangeClicked(GameObject button)
	{
		GamePanelManager.ClientRealmState.IssueChangeMission(m_selectedMissionType);
	}

	private void OnChangeClickedWhenDisabled(GameObject button)
	{
		if(m_selectedMissionType != MissionType.None)
		{
			// The tier's remaining seconds are formatted and placed into the localized message's
			// format placeholder.
			string timeString = UIManager.FormatTimePartial(ClientRealmState.Missions.GetMissionTimeLeftSeconds(m_selectedMissionType), TimeHelpers.TimeFormat.Dynamic);
			string message = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Missions_Message_ChangeMission), timeString);
			ClientRealmState.ShowMessage( message );
		}
	}

	private void OnBattleClicked(GameObject button)
	{
		// Any pending opponent search is cancelled before the mission is started.
		if(ClientRealmState.HasActiveOpponentSearch)
		{
			// Cancel the realm search
			ClientRealmState.HasActiveOpponentSearch = false;
			ClientRealmState.IssueOrderDuelRequestCancel();
		}
		
		// The panel is hidden before the start order, and with a None selection the click only
		// hides the panel.
		GamePanelManager.HideCurrentPanel();

		if(m_selectedMissionType != MissionType.None)
		{
			ClientRealmState clientRealmState = GamePanelManager.ClientRealmState;
			clientRealmState.IssueStartMission(m_selectedMissionType);
		}
	}

	private void OnBattleClickedWhenDisabled(GameObject button)
	{
		ClientRealmState.ShowCannotGoToBattleMessage();
	}

	private void OnExitClicked(GameObject button)
	{
		GamePanelManager.HideCurrentPanel();

		// The exit sprite chosen in Setup reflects this same flag: a back arrow when returning to
		// the battle type panel, a cancel cross otherwise.
		if(m_returnToBattlegrounds)
		{
			GamePanelManager.TryShowBattleTypePanel();
		}
	}

	/// <summary>
	/// Holds a pip's transform and its three sprites. Instances are compared by reference against
	/// m_battlePipItems to decide whether a pip is occupied.
	/// </summary>
	private class BattlePipItem
	{
		public Transform Transform
		{
			get;
			set;
		}

		public UISprite Icon
		{
			get;
			set;
		}

		public UISprite Background
		{
			get;
			set;
		}

		public UISprite Highlight
		{
			get;
			set;
		}
	}
}
