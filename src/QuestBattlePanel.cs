/*
 * Shows the active battle quest as a chain of pips on one of several maps, lets the player pick an
 * objective to view its title, difficulty, rewards and enemy army, and starts the next quest
 * mission. The constructor caches widgets and the nine unit cards once. Setup must run before the
 * panel is used: it rebuilds the per-map pip lists, selects the first incomplete objective's
 * mission and calls UpdateInfo. UpdateInfo shows only the map that matches the active quest,
 * colours its pips, records the selected pip index, then refreshes the text and enemy stands. Pip
 * clicks change the selected index and mission and rerun UpdateInfo, while each frame step
 * recomputes the battle button and the text from that shared selection.
 */
using UnityEngine;
using KingdomsClient;
using System.Collections.Generic;


public class QuestBattlePanel : KingdomsClient.GamePanel
{
    /// <summary>
    /// Caps both the pips looked up per map in SetupMaps and the pips walked in UpdateInfo, so
    /// objectives beyond the fourth get no pip.
    /// </summary>
    private const int MaxPipShown = 4;

    /// <summary>
    /// One pip's widgets, plus the arrow transforms that lead into it from the previous pip.
    /// </summary>
    private class BattlePipItem
    {
        public BattlePipItem()
        {
            Roads = new List<Transform>();
        }

        public Transform Transform { get; set; }
        public UISprite Icon { get; set; }
        public UISprite Background { get; set; }
        public UISprite Highlight { get; set; }
        public List<Transform> Roads { get; private set; }

        /// <summary>
        /// The background takes the first colour; the pip's root widget, its button default colour
        /// and the icon all take the second.
        /// </summary>
        public void SetColours(Color backgroundColour, Color foregroundColour)
        {
            Background.color = backgroundColour;
            // Setting UIButtonColor.defaultColor as well as the widget colour makes the button
            // return to this colour after hover or press.
            Transform.GetComponent<UIWidget>().color = Transform.GetComponent<UIButtonColor>().defaultColor = foregroundColour;
            Icon.color = foregroundColour;
        }
    }

    /// <summary>
    /// A map root paired with its pips in Pip0, Pip1, ... order.
    /// </summary>
    private class Map
    {
        public Transform MapTransform { get; set; }
        public List<BattlePipItem> Pips { get; set; }

    }

    public QuestBattlePanel(PanelManager panelManager)
        : base(panelManager, GamePanelType.QuestBattlePanel, null)
    {
        SetTitle(LocalizedStringID.Unlock_Header_BattleQuests);
        InitialiseLabel("DifficultyLabel", LocalizedStringID.Missions_Difficulty);
        InitialiseLabel("RewardLabel", LocalizedStringID.Missions_Reward);

        // The description section is only used to scope the searches for the Difficulty and Reward
        // containers below.
        Transform infoSection = TransformHelpers.FindIncludingInactive(this.Transform, "DescriptionSection");
        
        m_questTitle = GetLabel("QuestTitleLabel");
        m_battleTitle = GetLabel("BattleTitleLabel");
        m_battleDescription = GetLabel("BattleDescription");
        m_separator = GetSprite("Separator");

        m_difficultyTransform = TransformHelpers.FindIncludingInactive(infoSection, "Difficulty");
        m_rewardTransform = TransformHelpers.FindIncludingInactive(infoSection, "Reward");

        m_rewardTitle = GetLabel("RewardLabel");
        m_difficultyTitle = GetLabel("DifficultyLabel");
        m_difficultyValue = GetLabel("DifficultyValue");
        m_rewardValue = GetLabel("RewardValue");
        m_rewardExpValue = GetLabel("RewardExpValue");
        
        Transform armyTransform = TransformHelpers.FindIncludingInactive(this.Transform, "ArmySection");
        m_unitSelectionLabel = TransformHelpers.FindIncludingInactive(armyTransform, "UnitTitle").GetComponent<UILabel>();

        // The second handler receives clicks made while the button is disabled, so the player gets
        // a reason instead of nothing.
        m_battleButton = InitialiseButton("BattleButton", BattleButtonClicked, BattleButtonClickedWhenDisabled, LocalizedStringID.UI_Action_Battle);

        // Cards card0 to card8 fill m_unitStands in index order; UnitClicked maps the same names
        // back to these indices.
        for (int index = 0; index < 9; index++)
        {
            Transform cardTransform = TransformHelpers.FindIncludingInactive(this.Transform, "card" + index);
            cardTransform.GetComponent<UIButtonClick>().OnClicked = UnitClicked;
            m_unitStands[index] = new UIArmyLayout.UnitStand
            {
                Button = cardTransform.GetComponent<UIButton>(),
                UnitIcon = TransformHelpers.FindIncludingInactive(cardTransform, "icon").GetComponent<UISprite>(),
                Highlight = TransformHelpers.FindIncludingInactive(cardTransform, "highlight").GetComponent<UISprite>(),
            };
        }

        m_exitButton = InitialiseButton("Exit", OnExitClicked, null, null);

        TransformHelpers.FindIncludingInactive(armyTransform, "OpposingArmyTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(
            LocalizedStringID.Missions_OpposingArmy);
    }

    /// <summary>
    /// Expects ClientRealmState.ActiveBattleQuest to be set and to have a FirstIncomplete
    /// objective.
    /// </summary>
    public void Setup(bool returnToBattlegrounds)
    {
        UIArmyLayout.SetReinforcementIconCallbacks(Transform, () => {ClientRealmState.ShowMessage(LocalizedStringID.EnemyArmy_Message_Reinforcements);} );

        // Must come before UpdateInfo, which indexes m_maps by quest setup position.
        SetupMaps();
        m_returnToBattlegrounds = returnToBattlegrounds;

        // Uses a back-style sprite when exiting returns to the battlegrounds, and a cancel sprite
        // when it just closes.
        m_exitButton.GetComponent<UISprite>().spriteName = m_returnToBattlegrounds ? "RE_menu_button_back" : "RE_panel_cancel_button";

        m_questTitle.text = LanguageManager.GetLocalizedString(ClientRealmState.ActiveBattleQuest.Name);
        // m_selectedIndex is not set here; UpdateInfo assigns it when it reaches the pip whose
        // mission equals this selection.
        this.m_selectedMission = m_clientRealm.BattleSystemSettings.GetMission(ClientRealmState.ActiveBattleQuest.FirstIncomplete.Name);

        UpdateInfo();
    }

    private void SetupMaps()
    {
        // Rebuilt on every Setup; map i is the transform named "Map" + i, matched by position to
        // BattleQuestsSetup[i].
        m_maps.Clear();
        for (int mapIndex = 0; mapIndex < ClientRealmState.BattleQuestsSetup.Length; mapIndex++)
        {
            Transform mapTransform = TransformHelpers.FindIncludingInactive(this.Transform, "Map" + mapIndex);
            Map map = new Map { MapTransform = mapTransform, Pips = new List<BattlePipItem>() };
            m_maps.Add(map);

            for (int pipIndex = 0; pipIndex < MaxPipShown; pipIndex++)
            {
                Transform mapOrArrow = TransformHelpers.FindIncludingInactive(this.Transform, "Map" + mapIndex);
                Transform pipTransform = TransformHelpers.FindIncludingInactive(mapOrArrow, "Pip" + pipIndex);
                // The search stops at the first missing pip, so a map's pips are always contiguous
                // from Pip0.
                if (pipTransform != null)
                {
                    BattlePipItem pipItem = new BattlePipItem 
                    { 
                        Transform = pipTransform, 
                        Background = TransformHelpers.FindIncludingInactive(pipTransform, "Background").GetComponent<UISprite>(),
                        Highlight = TransformHelpers.FindIncludingInactive(pipTransform, "Highlight").GetComponent<UISprite>(),
                        Icon = TransformHelpers.FindIncludingInactive(pipTransform, "Icon").GetComponent<UISprite>()
                    };
                    // Pip0 has no roads; pip n takes every transform named Arrow(n-1), so Pip2
                    // gets the Arrow1 arrows joining it to Pip1.
                    if (pipIndex > 0)
                    {
                        var roads = TransformHelpers.FindAllIncludingInactive(mapOrArrow, "Arrow" + (pipIndex - 1));
                        pipItem.Roads.AddRange(roads);

                    }

                    // PipClicked reads the pip's BattleIndex component, not its position in this
                    // list.
                    pipTransform.GetComponent<UIButtonClick>().OnClicked = PipClicked;
                    map.Pips.Add(pipItem);
                }
                else
                {
                    break;
                }
            }
        }
    }

    private void UpdateInfo()
    {
        for (int mapIndex = 0; mapIndex < ClientRealmState.BattleQuestsSetup.Length; mapIndex++)
        {
            BattleSystemSetup.QuestSetup questSetup = ClientRealmState.BattleQuestsSetup[mapIndex];
            Map map = m_maps[mapIndex];
            // Only the map whose quest setup name matches the active quest is shown and refreshed;
            // every other map is hidden.
            if (questSetup.NameStringID == ClientRealmState.ActiveBattleQuest.Name)
            {
                // The flag is read before it is set on the target pip, so the target stays
                // clickable with its roads shown. With objectives [done, done, target, pending],
                // pips 0 to 2 are clickable and pip 3 loses its collider and its Arrow2 roads.
                bool haveReachedTarget = false;
                for (int pipIndex = 0; pipIndex < MaxPipShown; pipIndex++)
                {
                    BattlePipItem pipItem = map.Pips[pipIndex];
                    // Pips past the quest's objective count are hidden together with their roads.
                    if (pipIndex < ClientRealmState.ActiveBattleQuest.Objectives.Length)
                    {
                        ActiveQuestObjective objective = ClientRealmState.ActiveBattleQuest.Objectives[pipIndex];
                        BattleSystemSetup.MissionSetup mission = m_clientRealm.BattleSystemSettings.GetMission(ClientRealmState.ActiveBattleQuest.Objectives[pipIndex].Name);
                        NGUITools.SetActive(pipItem.Transform.gameObject, true);
                        NGUITools.SetActive(pipItem.Highlight.gameObject, mission == m_selectedMission);

                        pipItem.Transform.GetComponent<Collider>().enabled = !haveReachedTarget;
                        foreach (Transform road in pipItem.Roads)
                        {
                            NGUITools.SetActive(road.gameObject, !haveReachedTarget);
                        }

                        pipItem.Icon.spriteName = objective.Complete ? "RE_battle_quest_complete" : "RE_panel_battle_quest_icon_2";

                        int armyRank = ClientRealmState.ArmyRank;
                        // Difficulty comes from comparing the player's army rank with the
                        // mission's army rank.
                        DifficultyType diff = m_clientRealm.BattleSystemSettings.GetMissionDifficulty(armyRank, mission.ArmyRank);
                        // The target pip gets its difficulty colour with a white icon, completed
                        // pips get the realm's completed colour, and later pips get the difficulty
                        // colour at half brightness with a grey icon.
                        if (objective == ClientRealmState.ActiveBattleQuest.FirstIncomplete)
                        {
                            haveReachedTarget = true;
                            pipItem.SetColours(UIArmyLayout.GetColorForDifficulty(diff), Color.white);
                        }
                        else if (objective.Complete)
                        {
                            pipItem.SetColours(ClientRealm.RealmUISettings.QuestsCompletedBattleColor, Color.white);
                        }
                        else
                        {
                            pipItem.SetColours(UIArmyLayout.GetColorForDifficulty(diff).ScaleRGB(0.5f), Color.gray);
                        }

                        // If two objectives share the selected mission, the later pip's index is
                        // kept.
                        if (mission == m_selectedMission)
                        {
                            m_selectedIndex = pipIndex;
                        }
                    }
                    else
                    {
                        NGUITools.SetActive(pipItem.Transform.gameObject, false);
                        foreach (Transform road in pipItem.Roads)
                        {
                            NGUITools.SetActive(road.gameObject, false);
                        }
                    }
                }

                NGUITools.SetActive(map.MapTransform.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(map.MapTransform.gameObject, false);
            }
        }

        UpdateBattleInfoText();

        // UpdateInfo passes true as the last argument, while the per-frame refresh passes false.
        UIArmyLayout.UpdateEnemyArmyStands(ClientRealmState, this.Transform, m_unitStands, m_selectedMission, m_unitSelectionLabel, m_selectedEnemyUnitIndex, true);

        // This activates the battle button too; the frame step run next hides it again unless the
        // selected objective is the current one.
        ShowBattleInfo(true);
        // Running one frame step with zero delta applies the battle button state at once instead
        // of waiting for the next frame.
        PanelFrameStepUpdate(0.0f);
    }

    /// <summary>
    /// The battle button is shown only when the selected objective is the first incomplete one. It
    /// is enabled only if the army can also go to battle; clicks on it while disabled go to
    /// BattleButtonClickedWhenDisabled.
    /// </summary>
    public override void PanelFrameStepUpdate(float deltaTime)
    {
        base.PanelFrameStepUpdate(deltaTime);

        UIButton button = m_battleButton.GetComponent<UIButton>();
        ActiveQuestObjective objective = ClientRealmState.ActiveBattleQuest.Objectives[m_selectedIndex];
        button.isEnabled = ClientRealmState.ArmyCanGoToBattle && objective == ClientRealmState.ActiveBattleQuest.FirstIncomplete;
        NGUITools.SetActive(button.gameObject, objective == ClientRealmState.ActiveBattleQuest.FirstIncomplete);

        UpdateBattleInfoText();

        UIArmyLayout.UpdateEnemyArmyStands(ClientRealmState, this.Transform, m_unitStands, m_selectedMission, m_unitSelectionLabel, m_selectedEnemyUnitIndex, false);
    }

    /// <summary>
    /// The mission's NameStringID must be a LocalizedStringID enum name, and so must the same name
    /// prefixed with "F" for the description; Enum.Parse throws otherwise.
    /// </summary>
    private void UpdateBattleInfoText()
    {
        if (ClientRealmState.ActiveBattleQuest != null)
        {
            string mission = m_selectedMission.NameStringID;
            int armyRank = ClientRealmState.ArmyRank;

            LocalizedStringID missionTitleStringID = (LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), mission);
            LocalizedStringID missionDescriptionID = (LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), "F" + mission);

            ActiveQuestObjective objective = ClientRealmState.ActiveBattleQuest.Objectives[m_selectedIndex];

            // With TargetCount 3 and Counter 1 the title gets " 1/3"; single-target objectives get
            // no suffix.
            string counterCount = objective.TargetCount > 1 ? " " + objective.Counter + "/" + objective.TargetCount : string.Empty;
            string title = LanguageManager.GetLocalizedString(missionTitleStringID) + counterCount;
            string description = LanguageManager.GetLocalizedString(missionDescriptionID);

            UpdateBattleStats(title, description, armyRank, m_selectedMission);
        }
    }

    /// <summary>
    /// Difficulty, its colour, the battle reward and the XP text all derive from the same rank
    /// comparison used to colour the pips.
    /// </summary>
    private void UpdateBattleStats(string title, string description, int armyRank, BattleSystemSetup.MissionSetup missionSetup)
    {
        DifficultyType missionDifficulty = m_clientRealm.BattleSystemSettings.GetMissionDifficulty(armyRank, missionSetup.ArmyRank);
        m_battleTitle.text = title;
        m_battleDescription.text = description;

        m_difficultyValue.text = UIArmyLayout.GetLabelForDifficulty(LanguageManager, missionDifficulty);
        m_difficultyValue.color = UIArmyLayout.GetColorForDifficulty(missionDifficulty);

        KingdomsRealm.BattleReward battleReward = ClientRealmState.GetBattleReward(missionDifficulty, false, missionSetup.Name, false, m_clientRealm.BattleSystemSettings);
        m_rewardValue.text = GamePanel.GetBattleRewardString(battleReward);

        int xpMultiplier = ClientRealmState.GetBattleXPMultiplier(BattleType.Mission, missionDifficulty, false);
        m_rewardExpValue.text = UIArmyLayout.GetExpRewardForDifficulty(LanguageManager, missionDifficulty, xpMultiplier);
    }

    private void PipClicked(GameObject button)
    {
        // Index is the pip's own BattleIndex value, which must be a valid position in the active
        // quest's Objectives.
        BattleIndex index = button.transform.GetComponent<BattleIndex>();
        m_selectedIndex = index.Index;
        m_selectedMission = m_clientRealm.BattleSystemSettings.GetMission(ClientRealmState.ActiveBattleQuest.Objectives[index.Index].Name);
        // A full UpdateInfo is needed so the highlight, map state and info text follow the new
        // selection.
        UpdateInfo();
    }

    /// <summary>
    /// Any name other than card0 to card8 clears the selection to -1; the stored index is passed to
    /// UpdateEnemyArmyStands on the next refresh.
    /// </summary>
    private void UnitClicked(GameObject button)
    {
        switch (button.name)
        {
            case "card0": m_selectedEnemyUnitIndex = 0; break;
            case "card1": m_selectedEnemyUnitIndex = 1; break;
            case "card2": m_selectedEnemyUnitIndex = 2; break;
            case "card3": m_selectedEnemyUnitIndex = 3; break;
            case "card4": m_selectedEnemyUnitIndex = 4; break;
            case "card5": m_selectedEnemyUnitIndex = 5; break;
            case "card6": m_selectedEnemyUnitIndex = 6; break;
            case "card7": m_selectedEnemyUnitIndex = 7; break;
            case "card8": m_selectedEnemyUnitIndex = 8; break;
            default: m_selectedEnemyUnitIndex = -1; break;
        }
    }

    /// <summary>
    /// Showing leaves the unit selection label to UpdateEnemyArmyStands; only hiding forces it off.
    /// </summary>
    private void ShowBattleInfo(bool show)
    {
        NGUITools.SetActive(m_battleDescription.gameObject, show);
        NGUITools.SetActive(m_separator.gameObject, show);
        NGUITools.SetActive(m_battleButton.gameObject, show);
        NGUITools.SetActive(m_difficultyTitle.gameObject, show);
        NGUITools.SetActive(m_difficultyValue.gameObject, show);
        NGUITools.SetActive(m_rewardTitle.gameObject, show);
        NGUITools.SetActive(m_rewardValue.gameObject, show);
        NGUITools.SetActive(m_rewardExpValue.gameObject, show);
        // Toggles the title's parent object rather than the title label itself.
        NGUITools.SetActive(m_battleTitle.parent.gameObject, show);
        NGUITools.SetActive(m_difficultyTransform.gameObject, show);
        NGUITools.SetActive(m_rewardTransform.gameObject, show);

        if (!show)
        {
            NGUITools.SetActive(m_unitSelectionLabel.gameObject, false);
        }
    }

    private void BattleButtonClicked(GameObject button)
    {
        // The panel is hidden before the mission start is issued.
        GamePanelManager.HideCurrentPanel(false);
        ClientRealmState.IssueStartNextBattleQuestMission();
    }

    private void BattleButtonClickedWhenDisabled(GameObject button)
    {
        ClientRealmState.ShowCannotGoToBattleMessage();
    }

    private void OnExitClicked(GameObject button)
    {
        GamePanelManager.HideCurrentPanel(false);
        // Only panels opened from the battlegrounds reopen the battle type panel on exit;
        // otherwise exiting just closes.
        if (m_returnToBattlegrounds)
        {
            GamePanelManager.TryShowBattleTypePanel();
        }
    }

    /// <summary>
    /// Filled once in the constructor from card0 to card8.
    /// </summary>
    private readonly UIArmyLayout.UnitStand[] m_unitStands = new UIArmyLayout.UnitStand[9];
    private BattleSystemSetup.MissionSetup m_selectedMission;
    /// <summary>
    /// Stays 0 until a card is clicked; -1 means an unknown card name.
    /// </summary>
    private int m_selectedEnemyUnitIndex;

    private readonly List<Map> m_maps = new List<Map>();

    private readonly UILabel m_questTitle;
    private readonly UILabel m_battleTitle;
    private readonly UILabel m_battleDescription;
    private readonly UIButton m_battleButton;
    private readonly UILabel m_difficultyTitle;
    private readonly UILabel m_difficultyValue;
    private readonly UILabel m_rewardTitle;
    private readonly UILabel m_rewardValue;
    private readonly UILabel m_rewardExpValue;
    private readonly UILabel m_unitSelectionLabel;
    private readonly UISprite m_separator;
    private readonly Transform m_rewardTransform;
    private readonly Transform m_difficultyTransform;
    /// <summary>
    /// Indexes ActiveBattleQuest.Objectives and is read every frame, so it must stay within the
    /// objective count.
    /// </summary>
    private int m_selectedIndex=0;
    /// <summary>
    /// Set by Setup and read by the exit sprite choice and OnExitClicked.
    /// </summary>
    private bool m_returnToBattlegrounds;
    private readonly UIButton m_exitButton;
}
