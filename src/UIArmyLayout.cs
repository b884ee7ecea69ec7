/*
 * Static helpers that draw an army on a 3 by 3 grid of unit stands and provide labels, colors and
 * strings for mission difficulty and unit rank. UpdateArmyStands turns the player's assigned units
 * into a MissionSetup, so the player's army and an enemy's both go through UpdateEnemyArmyStands.
 * That method sets each stand with UpdateEnemyUnit, can pick a selected unit and shows the per-row
 * reinforcement icons. The reinforcement icons under a panel share one static callback, set by
 * SetReinforcementIconCallbacks. UnitSlot and UnitStand are plain holders for the widgets of one
 * grid cell.
 */
using KingdomsClient;
using KingdomsRealm;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UIArmyLayout
{
    /// <summary>
    /// Widgets of one grid cell; UpdateEnemyUnit expects all three to be set.
    /// </summary>
    public class UnitStand
    {
        public UISprite UnitIcon { get; set; }
        public UISprite Highlight { get; set; }
        public UIButton Button { get; set; }
    }

    /// <summary>
    /// Widgets of one army slot card. Properties with private setters are only filled by the
    /// constructors, so the parameterless constructor leaves them null.
    /// </summary>
    public class UnitSlot
    {
        public UnitSlot() { }

        /// <summary>
        /// Looks up children whose names end in the slot index, such as "icon4", expecting each to
        /// exist; the drag-drop parts, button and collider come from the parent itself.
        /// </summary>
        public UnitSlot(Transform parent, int index, float removeButtonScale)
        {
            this.Background = TransformHelpers.FindIncludingInactive(parent, "background" + index).GetComponent<UISprite>();
            this.Frame = TransformHelpers.FindIncludingInactive(parent, "frame" + index).GetComponent<UISprite>();
            this.UnitIcon = TransformHelpers.FindIncludingInactive(parent, "icon" + index).GetComponent<UISprite>();
            this.Highlight = TransformHelpers.FindIncludingInactive(parent, "highlight" + index).GetComponent<UISprite>();
            this.WarningIcon = TransformHelpers.FindIncludingInactive(parent, "warning" + index).GetComponent<UISprite>();
            this.PadLockIcon = TransformHelpers.FindIncludingInactive(parent, "padLock" + index).GetComponent<UISprite>();
            this.RemoveButton = TransformHelpers.FindIncludingInactive(parent, "remove" + index).GetComponent<UIButton>();
            // Scales the remove button uniformly by the given factor.
            this.RemoveButton.transform.localScale = Vector3.one * removeButtonScale;
            this.RankLabel = TransformHelpers.FindIncludingInactive(parent, "rank" + index).GetComponent<UILabel>();
            this.DropSurface = parent.GetComponent<MilitaryUnitDragDropSurface>();
            this.DropItem = parent.GetComponent<MilitaryUnitDragDropItem>();
            this.Button = parent.GetComponent<UIButton>();
            this.Collider = parent.GetComponent<Collider>();
        }

        /// <summary>
        /// Variant for a dragged card, which only has background, warning, highlight, icon and rank
        /// widgets; the other properties stay null.
        /// </summary>
        public UnitSlot(Transform parent)
        {
            this.Background = TransformHelpers.FindIncludingInactive(parent, "DragItem").GetComponent<UISprite>();
            this.WarningIcon = TransformHelpers.FindIncludingInactive(parent, "DragWarning").GetComponent<UISprite>();
            this.Highlight = TransformHelpers.FindIncludingInactive(parent, "DragHighlight").GetComponent<UISprite>();
            this.UnitIcon = TransformHelpers.FindIncludingInactive(parent, "DragIcon").GetComponent<UISprite>();
            this.RankLabel = TransformHelpers.FindIncludingInactive(parent, "Rank").GetComponent<UILabel>();
        }

        public float FlashingTimer { get; set; }
        public UISprite ArtilleryIcon { get; set; }
        public float RemovalTimer { get; set; }

        public UISprite Background { get; set; }
        public UISprite UnitIcon { get; set; }
        public UISprite Highlight { get; set; }
        public UIButton Button { get; set; }
        public Collider Collider { get; set; }

        public UISprite Frame { get; private set; }
        public UISprite WarningIcon { get; private set; }
        public UISprite PadLockIcon { get; private set; }
        public UIButton RemoveButton { get; private set; }
        public UILabel RankLabel { get; private set; }
        public MilitaryUnitDragDropSurface DropSurface { get; private set; }
        public MilitaryUnitDragDropItem DropItem { get; private set; }

        public void SetRankText(UnitType unitType, int rank)
        {
            // With no RankLabel nothing is done.
            if (this.RankLabel != null)
            {
                this.RankLabel.text = GetRankString(unitType, rank);
            }
        }

        /// <summary>
        /// Hides the icon, highlight, warning and rank; the background, frame and padlock keep
        /// their state.
        /// </summary>
        public void CleanCard()
        {
            NGUITools.SetActive(this.UnitIcon.gameObject, false);
            NGUITools.SetActive(this.Highlight.gameObject, false);
            NGUITools.SetActive(this.WarningIcon.gameObject, false);
            if (this.RankLabel != null)
            {
                NGUITools.SetActive(this.RankLabel.gameObject, false);
            }
        }
    }

    public delegate void ReinforcementsIconCallback();
    /// <summary>
    /// One callback is shared by every reinforcement icon; each call to
    /// SetReinforcementIconCallbacks replaces it.
    /// </summary>
    private static ReinforcementsIconCallback ms_reinforcementsIconCallback;

    public static bool RowHasReinforcements(BattleSystemSetup.MissionSetup enemyConfig, int row)
    {
        // Index 3 of the first dimension holds the row's reinforcement unit, so that dimension
        // must be at least 4 long, as in the 9 by 3 arrays built by UpdateArmyStands.
        return enemyConfig.UnitTypes[3, row] != UnitType.None;
    }

    public static void SetReinforcementIconCallbacks(Transform panelTransform, ReinforcementsIconCallback callback)
    {
        ms_reinforcementsIconCallback = callback;
        // Only three rows are wired, and icons that are not found are skipped.
        for (int rowIndex = 0; rowIndex < 3; ++rowIndex)
        {
            Transform iconTransform = panelTransform.FindIncludingInactive("Reinforcements" + rowIndex);
            if (iconTransform != null)
            {
                // The icon must carry a UIButtonClick. Clicks read the static callback at click
                // time, so replacing it later takes effect without rewiring.
                iconTransform.GetComponent<UIButtonClick>().OnClicked = OnReinforcementsIconClicked;
            }
        }
    }

    static void OnReinforcementsIconClicked(GameObject button)
    {
        if (ms_reinforcementsIconCallback != null)
        {
            ms_reinforcementsIconCallback();
        }
    }

    public static void UpdateArmyStands(ClientRealmState clientRealmState, Transform panelTransform, UnitStand[] unitStands, MilitaryConfig militaryConfig)
    {
        // Units are written at [SlotX, SlotY], which UpdateEnemyArmyStands later reads as [row,
        // column].
        List<MilitaryConfig.ArmyUnitConfig> listOfArmyUnits = militaryConfig.GetAssignedUnits();
        UnitType[,] unitTypes = new UnitType[9, 3];
        int[,] unitTiers = new int[9, 3];
        foreach (MilitaryConfig.ArmyUnitConfig armyUnit in listOfArmyUnits)
        {
            MilitaryConfig.Unit unit = militaryConfig.GetUnit(armyUnit.ID);
            unitTypes[armyUnit.SlotX, armyUnit.SlotY] = unit.Type;
            unitTiers[armyUnit.SlotX, armyUnit.SlotY] = unit.TierIndex;
        }
        // Only UnitTypes and UnitTiers are read by UpdateEnemyArmyStands; the other fields get
        // empty or default values.
        BattleSystemSetup.MissionSetup myArmy = new BattleSystemSetup.MissionSetup { Name = string.Empty, ArmyRank = 0, NameStringID = string.Empty, AITier = 0, Battlefield = BattlefieldType.None, ResourceReward = ResourceType.Count, UnitTypes = unitTypes, UnitTiers = unitTiers, Powers = new PowerType[6], CrestConfig = ClientRealm.AvatarCrestConfig };
        // No label or selection index is passed, so no unit is highlighted and no name is shown.
        UIArmyLayout.UpdateEnemyArmyStands(clientRealmState, panelTransform, unitStands, myArmy);
    }

    /// <summary>
    /// A null missionSetup clears every stand and hides all reinforcement icons. unitStands needs
    /// at least nine entries, indexed row * 3 + column.
    /// </summary>
    public static void UpdateEnemyArmyStands(ClientRealmState clientRealmState, Transform panelTransform, UnitStand[] unitStands, BattleSystemSetup.MissionSetup missionSetup, UILabel unitSelectionLabel = null, int selectedEnemyUnitIndex = -1, bool autoSelect = false)
    {
        bool[] reinforcementsPerRow = new bool[3];
        UnitType selectedUnitType = UnitType.None;
        int selectedUnitTierIndex = -1;
        bool hasEnemyUnit = false;
        for (int row = 0; row < 3; ++row)
        {
            reinforcementsPerRow[row] = missionSetup != null ? RowHasReinforcements(missionSetup, row) : false;
            for (int column = 0; column < 3; ++column)
            {
                // Example: row 1, column 2 gives stand index 5.
                int index = (row * 3) + column;

                UnitType unitType = missionSetup != null ? missionSetup.UnitTypes[row, column] : UnitType.None;
                int unitTierIndex = missionSetup != null ? missionSetup.UnitTiers[row, column] : -1;

                if (unitType != UnitType.None)
                {
                    // Auto-selection takes the first occupied cell in row-major order and
                    // overrides any passed index. Example: units at indexes 4 and 7 select 4.
                    if (!hasEnemyUnit && autoSelect)
                    {
                        hasEnemyUnit = true;
                        selectedEnemyUnitIndex = index;
                    }
                    UpdateEnemyUnit(unitStands, index, unitType, selectedEnemyUnitIndex == index);

                    // Only an occupied cell can supply the selected type, so an index that points
                    // at an empty cell leaves the label hidden.
                    if (index == selectedEnemyUnitIndex)
                    {
                        selectedUnitType = unitType;
                        selectedUnitTierIndex = unitTierIndex;
                    }
                }
                else
                {
                    UpdateEnemyUnit(unitStands, index, UnitType.None, false);
                }
            }
        }
        if (unitSelectionLabel != null)
        {
            NGUITools.SetActive(unitSelectionLabel.gameObject, selectedUnitType != UnitType.None);
            if (selectedUnitType != UnitType.None)
            {
                // Uses "<RANK0>" as the star symbol instead of the default "<Star>"; artillery
                // gets no rank text.
                unitSelectionLabel.text = clientRealmState.GetUnitNameString(selectedUnitType) + " " + GetRankString(selectedUnitType, selectedUnitTierIndex, "<RANK0>");
            }
        }
        // Icons follow the row flags gathered in the loop above and are looked up as
        // "Reinforcements0" to "Reinforcements2".
        for (int i = 0; i < reinforcementsPerRow.Length; ++i)
        {
            Transform iconTransform = panelTransform.FindIncludingInactive("Reinforcements" + i);
            if (iconTransform != null)
            {
                NGUITools.SetActive(iconTransform.gameObject, reinforcementsPerRow[i]);
            }
        }
    }

    /// <summary>
    /// Maps a stand index to grid coordinates in reverse order, the same as x = 2 - i / 3 and y = 2
    /// - i % 3. Example: 0 gives (2, 2), 5 gives (1, 0) and 8 gives (0, 0). Any index outside 0 to
    /// 8 also yields (0, 0).
    /// </summary>
    public static void GetCoordinateFromIndex(int i, out int x, out int y)
    {
        x = y = 0;
        switch (i)
        {
            case 0:
                x = 2;
                y = 2;
                break;
            case 1:
                x = 2;
                y = 1;
                break;
            case 2:
                x = 2;
                y = 0;
                break;
            case 3:
                x = 1;
                y = 2;
                break;
            case 4:
                x = 1;
                y = 1;
                break;
            case 5:
                x = 1;
                y = 0;
                break;
            case 6:
                x = 0;
                y = 2;
                break;
            case 7:
                x = 0;
                y = 1;
                break;
            case 8:
                x = 0;
                y = 0;
                break;
        }
    }

    /// <summary>
    /// The five named difficulties index BattleDifficultyColor 0 to 4 in order, so that array needs
    /// at least five entries; any other value gives white.
    /// </summary>
    public static Color GetColorForDifficulty(DifficultyType difficulty)
    {
        switch (difficulty)
        {
            case DifficultyType.Easy:
                return ClientRealm.RealmUISettings.BattleDifficultyColor[0];
            case DifficultyType.Normal:
                return ClientRealm.RealmUISettings.BattleDifficultyColor[1];
            case DifficultyType.Challenging:
                return ClientRealm.RealmUISettings.BattleDifficultyColor[2];
            case DifficultyType.Brutal:
                return ClientRealm.RealmUISettings.BattleDifficultyColor[3];
            case DifficultyType.Insane:
                return ClientRealm.RealmUISettings.BattleDifficultyColor[4];
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Returns null for any difficulty other than the five named ones.
    /// </summary>
    public static string GetLabelForDifficulty(LanguageManager languageManager, DifficultyType difficulty)
    {
        switch (difficulty)
        {
            case DifficultyType.Easy:
                return languageManager.GetLocalizedString(LocalizedStringID.Missions_Difficulty_Easy);
            case DifficultyType.Normal:
                return languageManager.GetLocalizedString(LocalizedStringID.Missions_Difficulty_Normal);
            case DifficultyType.Challenging:
                return languageManager.GetLocalizedString(LocalizedStringID.Missions_Difficulty_Challenging);
            case DifficultyType.Brutal:
                return languageManager.GetLocalizedString(LocalizedStringID.Missions_Difficulty_Brutal);
            case DifficultyType.Insane:
                return languageManager.GetLocalizedString(LocalizedStringID.Missions_Difficulty_Insane);
        }

        return null;
    }

    /// <summary>
    /// Easy maps to the no-EXP text, Brutal and Insane share the high text, and any other value
    /// looks up LocalizedStringID.None. A multiplier of 2 or 3 appends a tag; other multipliers add
    /// nothing. Example: Challenging with 3 gives the medium text followed by " &lt;x3&gt;".
    /// </summary>
    public static string GetExpRewardForDifficulty(LanguageManager languageManager, DifficultyType difficulty, int xpMultiplier)
    {
        LocalizedStringID expRewardLabelString = LocalizedStringID.None;
        switch (difficulty)
        {
            case DifficultyType.Easy:
                expRewardLabelString = LocalizedStringID.Missions_EXP_None;
                break;
            case DifficultyType.Normal:
                expRewardLabelString = LocalizedStringID.Missions_EXP_Low;
                break;
            case DifficultyType.Challenging:
                expRewardLabelString = LocalizedStringID.Missions_EXP_Medium;
                break;
            case DifficultyType.Brutal:
            case DifficultyType.Insane:
                expRewardLabelString = LocalizedStringID.Missions_EXP_High;
                break;
        }
        string expRewardString = languageManager.GetLocalizedString(expRewardLabelString);

        if (xpMultiplier == 3)
        {
            expRewardString += " <x3>";
        }
        else if (xpMultiplier == 2)
        {
            expRewardString += " <x2>";
        }
        return expRewardString;
    }

    /// <summary>
    /// Artillery units never show a rank; for other units UIManager builds the rank text with the
    /// given symbol.
    /// </summary>
    public static string GetRankString (UnitType unitType, int rankIndex, string starSymbol = "<Star>")
    {
        if (UnitTypeInfo.IsArtillery(unitType))
        {
            return string.Empty;
        }

        return UIManager.GetRankString(rankIndex, starSymbol);
    }

    private static void UpdateEnemyUnit(UnitStand[] unitStands, int index, UnitType unitType, bool highlight)
    {
        // An empty cell hides the icon and highlight and disables the button so it cannot be
        // clicked.
        if (unitType == UnitType.None)
        {
            NGUITools.SetActive(unitStands[index].UnitIcon.gameObject, false);
            NGUITools.SetActive(unitStands[index].Highlight.gameObject, false);
            unitStands[index].Button.isEnabled = false;
        }
        else
        {
            NGUITools.SetActive(unitStands[index].UnitIcon.gameObject, true);
            NGUITools.SetActive(unitStands[index].Highlight.gameObject, highlight);
            unitStands[index].Button.isEnabled = true;
            // The portrait is set again on every call, so a stand reused for another unit shows
            // the new one.
            unitStands[index].UnitIcon.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType, false);
        }
    }
}
