/*
 * Shows the upgrade details for one grid cell's structure: a rotating 3D model of the building,
 * the upgrade time, localized benefit lines and the requirement checklist, plus an upgrade button.
 * The constructor fetches the child widgets and wires the click handlers. Setup stores the cell,
 * builds the model scene unless told not to, and fills the time label and both bullet lists. Each
 * frame, PanelFrameStepUpdate swings the scene and re-evaluates the button, and realm updates
 * either refresh the text or close the panel. Setup must run with scene creation before any frame
 * update or close, because m_scene and m_cell are only assigned there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using KingdomsClient;
using KingdomsRealm;

/// <summary>
/// A panel for upgrading buildings.
/// </summary>
public class UpgradeBuildingPanel : GamePanel
{
    // Variables
    //////////////////

    // Member variables
    private ClientGridCell m_cell;

    // Scene
    private Transform m_scene;
    /// <summary>
    /// Model instance created by the scene creator; null when none was produced or after
    /// DestroyScene has released it.
    /// </summary>
    private GameObject m_buildingModel;
    /// <summary>
    /// Euler angles of the scene container captured after ProcessBuildingScene; the frame update
    /// oscillates around this, and ClosePanel restores it.
    /// </summary>
    private Vector3 m_sceneStartRotation;
    /// <summary>
    /// Celebration glow found under BuildingDisplay; it is hidden with the other children when a
    /// scene is built and then switched back on.
    /// </summary>
    private readonly Transform m_glow;

    // Other
    private readonly UIButton m_upgradeButton;

    // Building scene creator
    private readonly UIBuildingLayout m_sceneCreator;
        
    // Construction / destruction
    ////////////////////////////////

    // Constructor
    public UpgradeBuildingPanel(PanelManager panelManager) :
        base(panelManager, GamePanelType.UpgradeBuildingPanel, null)
    {
        // Create local variables
        m_sceneCreator = new UIBuildingLayout(this);

        // Get relevant game objects
        Transform buildingDisplay = Transform.FindIncludingInactive("BuildingDisplay");

        // Found once here because ShowBuildingScene deactivates every BuildingDisplay child and
        // must re-enable this one by reference.
        m_glow = buildingDisplay.FindIncludingInactive("RE_celebration_glow");

        // Setup title
        SetTitle(LocalizedStringID.Upgrade_Title);

        // Setup label
        UILabel requirementTitleLabel = Transform.FindIncludingInactive("RequirementsTitle").GetComponent<UILabel>();

        // The requirements header is static text, so it is set once at construction rather than in
        // Setup.
        requirementTitleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Upgrade_Header_Requirements);

        // Setup button events
        Transform exitObj = Transform.FindIncludingInactive("Exit");
        // Exit only closes the panel, which also tears down the model.
        exitObj.GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

        // Kept as a field so the per-frame update can toggle isEnabled.
        m_upgradeButton = Transform.FindIncludingInactive("UpgradeButton").GetComponent<UIButton>();
        Transform upgradeButtonLabel = m_upgradeButton.transform.FindIncludingInactive("Label");
        UILabel upgradeButtonLabelLabel = upgradeButtonLabel.GetComponent<UILabel>();
        upgradeButtonLabelLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Upgrade_Title);

        UIButtonClick upgradeButtonClick = m_upgradeButton.GetComponent<UIButtonClick>();
        upgradeButtonClick.OnClicked = OnUpgradeClicked;
        // A separate handler for clicks on the disabled button lets the panel explain why the
        // upgrade is blocked instead of ignoring the click.
        upgradeButtonClick.OnClickedDisabled = OnUpgradeClickedDisabled;
    }
    
    // Methods
    //////////////////////////////////////////

    // Overridden from GamePanel
    public override void PostRealmDeserialization(int ackID)
    {
        // Check if the building is still there.
        if (!m_cell.HasStructure)
        {
            // The structure was removed by the latest realm state, so there is nothing left to
            // upgrade and the panel closes, destroying the model.
            ClosePanel();
        }
        else
        {
            // Redisplay, don't recreate the 3D scene
            Setup(m_cell, true);
        }
    }

    /// <summary>
    /// Yaw offset in degrees is sin(time × vel) × Rad2Deg × vel, applied on top of the start
    /// rotation. For example, with vel 0.5 the building swings about ±28.6 degrees with a period of
    /// 2π/0.5 ≈ 12.6 seconds. The button is re-evaluated every frame, so it follows resource or
    /// state changes while the panel stays open.
    /// </summary>
    public override void PanelFrameStepUpdate(float deltaTime)
    {
        // Rotate the scene
        m_scene.transform.localRotation = Quaternion.Euler(m_sceneStartRotation) *
                                          Quaternion.Euler(new Vector3(0, Mathf.Sin(Time.time *
                                                                                    ClientRealm.CelebrationSettings.RotationVel) *
                                                                       Mathf.Rad2Deg *
                                                                       ClientRealm.CelebrationSettings.RotationVel, 0));

        // Update button
        m_upgradeButton.isEnabled = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, m_cell, StructureCapability.Upgrade, false).CanPerform;
    }

    /// <summary>
    /// internalInvoked true skips rebuilding the 3D scene and only refreshes the text, as
    /// PostRealmDeserialization does. Outside callers should leave it false so the model and
    /// m_scene exist.
    /// </summary>
    public void Setup(ClientGridCell cell, bool internalInvoked = false)
    {
        // Stored before anything else because the scene, timer and both bullet lists all read the
        // cell.
        m_cell = cell;

        if (!internalInvoked)
        {
            // Rebuilding destroys the previous model first, so calling Setup again for another
            // cell does not leak models.
            ShowBuildingScene();
        }

        // Setup timer
        UILabel timeLabel = Transform.FindIncludingInactive("Time").GetComponent<UILabel>();
        // Shows the upgrade duration for the cell's current tier, followed by a <TIME> marker
        // token.
        timeLabel.text = UIManager.FormatTimePartial(m_cell.Structure.UpgradeSeconds(m_cell.Tier), TimeHelpers.TimeFormat.Dynamic) +
            " <TIME>";

        // Effects are laid out before requirements; the two lists use separate parents and do not
        // depend on each other.
        ShowEffectBulletPoints();
        ShowRequirementBulletPoints();
    }

    /// <summary>
    /// Sets up the requirement bullet points.
    /// </summary>
    private void ShowRequirementBulletPoints()
    {
        // Widest printed label among the visible ones, used below to centre the list.
        int maximumTextWidth = 0;
        Transform bulletPointParent = Transform.FindIncludingInactive("RequirementBulletPoints");

        // Setup bullet points
        List<EvaluatorConditionResult> conditionResults = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, m_cell, StructureCapability.Upgrade, true).ConditionResults;

        // Filter condition results
        FilterConditionResults(conditionResults);

        // Show results
        for (int i = 0; i < bulletPointParent.childCount; i++)
        {
            // Each child of the parent is a reusable label slot, so no more requirements can be
            // shown than there are children.
            UILabel label = bulletPointParent.GetChild(i).gameObject.GetComponent<UILabel>();

            // Check if we need the label
            string resultText = (i < conditionResults.Count) ? conditionResults[i].FormattedError : null;

            // Slots beyond the filtered result count, and results with a null or empty
            // FormattedError, are hidden.
            bool toBeDisplayed = !String.IsNullOrEmpty(resultText);

            label.gameObject.SetActive(toBeDisplayed);

            if (toBeDisplayed)
            {
                // Passed conditions are drawn white with a tick marker; failed ones are gray with
                // a bullet marker.
                label.color = conditionResults[i].Passed ? Color.white : Color.gray;
                label.text = (conditionResults[i].Passed ? "<Tick>  " : "<BULLET>  ") + resultText;

                // Determine the label width
                int textWidth = (int)label.CalculatePrintedSize().x;

                // Record the maximum display width
                if (textWidth > maximumTextWidth)
                    maximumTextWidth = textWidth;
            }
        }

        // Lays the grid out again now that labels have been shown, hidden or given new text.
        bulletPointParent.GetComponent<UIGridExtended>().Reposition();

        // Determine at which points the area is clipped on).
        int bulletPointContainerWidth = bulletPointParent.GetComponent<UIWidget>().width;
        // The offset is capped by the container width. For example, a widest label of 300 in a
        // 250-wide container uses 250, giving an x offset of -125. Integer division truncates, so
        // 251 also gives -125.
        int maximumAppliedTextWidth = Mathf.Min(maximumTextWidth, bulletPointContainerWidth);

        // Move the transform as much as necessary to make the bullet points display symmetrically
        // around the area.
        int xOffset = -maximumAppliedTextWidth / 2;

        // Only x changes; y and z keep their layout positions.
        Vector3 requirementTransformLocalPos = bulletPointParent.localPosition;
        requirementTransformLocalPos.x = xOffset;
        bulletPointParent.localPosition = requirementTransformLocalPos;
    }

    /// <summary>
    /// Edits the caller's list in place, keeping only results whose ErrorID is in the upgrade
    /// panel's displayed-requirements set.
    /// </summary>
    private void FilterConditionResults(List<EvaluatorConditionResult> conditionResults)
    {

        // Iterates over a copy because removing from the list that a foreach enumerates would
        // throw.
        List<EvaluatorConditionResult> conditionResultsCopy = new List<EvaluatorConditionResult>(conditionResults);

        // Filter non 'required for upgrade' condition results
        foreach (EvaluatorConditionResult conditionResult in conditionResultsCopy)
        {
            // Allowed requirement IDs are kept; every other result is removed below.
            if (PlayerActionEvaluator.UpgradePanelDisplayedRequirements.Contains(conditionResult.ErrorID))
            {
                continue;
            }

            // List.Remove drops the first equal element, and the copy visits each entry once, so
            // duplicate entries are removed one per pass.
            conditionResults.Remove(conditionResult);
        }
    }

    /// <summary>
    /// Fills one label per child slot from localized benefit strings, then centres the list the
    /// same way as the requirements.
    /// </summary>
    private void ShowEffectBulletPoints()
    {
        int maximumTextWidth = 0;
        Transform bulletPointParent = Transform.FindIncludingInactive("EffectBulletPoints");

        // Setup bullet points
        for (int i = 0; i < bulletPointParent.childCount; i++)
        {
            UILabel label = bulletPointParent.GetChild(i).gameObject.GetComponent<UILabel>();
            // Slot index i maps to a benefit key. For example, a Farm cell in slot 0 looks up
            // "Upgrade_Farm_Benefit1".
            string upgradeString = "Upgrade_" + m_cell.CellType + "_Benefit" + (i + 1);
            // An empty localized string for a key marks a slot with no benefit, and that label is
            // hidden.
            string effectText = LanguageManager.GetLocalizedString(upgradeString);

            // Check if we need the label
            bool toBeDisplayed = !String.IsNullOrEmpty(effectText);

            if (toBeDisplayed)
            {
                // Enum.Parse needs the same key to name a LocalizedStringID member, or it throws.
                effectText = FormatEffectsString(effectText, (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID),
                                                                                            upgradeString));

                // Checked again because FormatEffectsString returns an empty string for IDs it
                // does not handle and for suppressed cases.
                toBeDisplayed = !String.IsNullOrEmpty(effectText);

                if (toBeDisplayed)
                {
                    label.text = "<BULLET>  " + effectText;

                    // Determine the label width
                    int textWidth = (int)label.CalculatePrintedSize().x;

                    // Record the maximum display width
                    if (textWidth > maximumTextWidth)
                        maximumTextWidth = textWidth;
                }
            }

            // Deactivated labels keep their old text; only active ones take part in width
            // measurement and layout.
            label.gameObject.SetActive(toBeDisplayed);
        }

        bulletPointParent.GetComponent<UIGridExtended>().Reposition();

        // Determine at which points the area is clipped on).
        int bulletPointContainerWidth = bulletPointParent.GetComponent<UIWidget>().width;
        int maximumAppliedTextWidth = Mathf.Min(maximumTextWidth, bulletPointContainerWidth);

        // Move the transform as much as necessary to make the bullet points display symmetrically
        // around the area.
        int xOffset = -maximumAppliedTextWidth / 2;

        Vector3 effectTransformLocalPos = bulletPointParent.localPosition;
        effectTransformLocalPos.x = xOffset;
        bulletPointParent.localPosition = effectTransformLocalPos;
    }

    /// <summary>
    /// Fills the localized template's placeholders with values derived from the cell's current tier
    /// and next tier, mostly as the gain between the two. Returns an empty string when no case
    /// matches, which hides the bullet.
    /// </summary>
    private string FormatEffectsString(string effectsString, LocalizedStringID effectID)
    {
        // Only used by Upgrade_Base_Benefit1.
        int lastActiveTierWithoutCurrentStructure = 0;

        switch (effectID)
        {
            // Checks whether any other castle already reaches the tier this one would upgrade to.
            case LocalizedStringID.Upgrade_Base_Benefit1:
                
                // Find maximum castle tier outside current structure
                foreach (GridCell castleCell in ClientRealmState.CastleCells)
                {
                    // Skips the panel's own cell so that only other castles count.
                    if (m_cell == castleCell)
                        continue;

                    if (castleCell.Tier > lastActiveTierWithoutCurrentStructure)
                    {
                        lastActiveTierWithoutCurrentStructure = castleCell.Tier;
                    }
                }

                // Determine tier y through max castle tier outside current structure
                if (lastActiveTierWithoutCurrentStructure < (m_cell.Tier + 1))
                {
                    // The next tier is higher than every other castle, so the line shows (Tier +
                    // 1) + 1. For example, Tier 2 with other castles at most tier 1 shows 4. If
                    // another castle is already at tier 3, the break below returns an empty string
                    // and the line is hidden.
                    return String.Format(effectsString, ((m_cell.Tier + 1) + 1));
                }

                // Falls out of the switch to the empty-string return.
                break;

            case LocalizedStringID.Upgrade_Base_Benefit2:
                // Same value as the first base benefit, but shown without checking other castles.
                return String.Format(effectsString, ((m_cell.Tier + 1) + 1));

            case LocalizedStringID.Upgrade_Base_Benefit3:
                // Gain in the building cap: the cap at the next tier minus the cell's current cap.
                return String.Format(effectsString, (m_cell.GetMaxTownBuildings(m_cell.Tier + 1) - m_cell.MaxTownBuildings));

            case LocalizedStringID.Upgrade_Base_Benefit4:
                return String.Format(effectsString, (m_cell.GetMaxTownWalls(m_cell.Tier + 1) - m_cell.MaxTownWalls));

            case LocalizedStringID.Upgrade_Base_Benefit5:
                // Worker cap gain, read from realm state rather than from the cell.
                return String.Format(effectsString, ClientRealmState.MaxCityWorkers(m_cell.Tier  + 1) - ClientRealmState.MaxCityWorkers(m_cell.Tier));

            case LocalizedStringID.Upgrade_Blacksmith_Benefit1:
                // Collection value gain between the current and next tier, multiplied by ten
                // before formatting.
                return String.Format(effectsString, (m_cell.TierCollectionValue(m_cell.Tier + 1, false) - m_cell.TierCollectionValue(m_cell.Tier, false)) * 10);

            case LocalizedStringID.Upgrade_Tavern_Benefit1:
                return String.Format(effectsString, (m_cell.TierCollectionValue(m_cell.Tier  + 1, false) - m_cell.TierCollectionValue(m_cell.Tier, false)) * 10);

            case LocalizedStringID.Upgrade_Tavern_Benefit2:
                return String.Format(effectsString, ((m_cell.Tier + 1) + 1));

            case LocalizedStringID.Upgrade_Harbour_Benefit1:
                // The harbour gain comes from the Fish resource setup's extraction value, not from
                // the harbour cell itself, and is scaled by ten.
                return String.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.Fish).TierExtractionValue(m_cell.Tier + 1) -
                                      ClientRealmState.GetStructureSetup(GridCellType.Fish).TierExtractionValue(m_cell.Tier)) * 10);

            case LocalizedStringID.Upgrade_Harbour_Benefit2:
                // This is the absolute limit at the next tier, not a difference, as in the other
                // active-actions cases below.
                return String.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_Farm_Benefit1:
                return String.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_Farm_Benefit2:
                return String.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.Crop).TierCollectionValue(m_cell.Tier + 1, false) -
                                      ClientRealmState.GetStructureSetup(GridCellType.Crop).TierCollectionValue(m_cell.Tier, false)) * 10);

            case LocalizedStringID.Upgrade_Farm_Benefit3:
                // Tracking distance gain, unscaled.
                return String.Format(effectsString, (m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier)));

            case LocalizedStringID.Upgrade_WoodCutter_Benefit1:
                return String.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_WoodCutter_Benefit2:
                return String.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.DecidForest).TierCollectionValue(m_cell.Tier + 1, false) -
                                      ClientRealmState.GetStructureSetup(GridCellType.DecidForest).TierCollectionValue(m_cell.Tier, false)) * 10);

            case LocalizedStringID.Upgrade_WoodCutter_Benefit3:
                return String.Format(effectsString, (m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier)));

            case LocalizedStringID.Upgrade_Quarry_Benefit1:
                return String.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_Quarry_Benefit2:
                return String.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.StoneDeposit).TierExtractionValue(m_cell.Tier + 1) -
                                      ClientRealmState.GetStructureSetup(GridCellType.StoneDeposit).TierExtractionValue(m_cell.Tier)) * 10);
                
            case LocalizedStringID.Upgrade_Quarry_Benefit3:
                // The gold extraction gain is shown unscaled, while the stone gain above is
                // multiplied by ten.
                return String.Format(effectsString, (ClientRealmState.GetStructureSetup(GridCellType.GoldDeposit).TierExtractionValue(m_cell.Tier + 1) -
                                      ClientRealmState.GetStructureSetup(GridCellType.GoldDeposit).TierExtractionValue(m_cell.Tier)));
                
            case LocalizedStringID.Upgrade_SheepFarm_Benefit1:
                return String.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_SheepFarm_Benefit2:
                // Sheep shear gain, unscaled; the butcher gain below is scaled by ten.
                return String.Format(effectsString, (ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Shear, m_cell.Tier + 1) -
                                      ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Shear, m_cell.Tier)));

            case LocalizedStringID.Upgrade_SheepFarm_Benefit3:
                return String.Format(effectsString, (ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Butcher, m_cell.Tier + 1) -
                                      ClientRealmState.GetMobileSetup(MobileType.Sheep).TierCollectionValue(GrazerActionType.Butcher, m_cell.Tier)) *
                                      10);

            case LocalizedStringID.Upgrade_SheepFarm_Benefit4:
                return String.Format(effectsString, (m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier)));

            case LocalizedStringID.Upgrade_CattleFarm_Benefit1:
                return String.Format(effectsString, m_cell.GetActiveActionsLimit(m_cell.Tier + 1));

            case LocalizedStringID.Upgrade_CattleFarm_Benefit2:
                // Cattle trade gain is scaled by ten; the skin gain below is not.
                return String.Format(effectsString, (ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Trade, m_cell.Tier + 1) -
                                      ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Trade, m_cell.Tier)) *
                                      10);

            case LocalizedStringID.Upgrade_CattleFarm_Benefit3:
                return String.Format(effectsString, (ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Skin, m_cell.Tier + 1) -
                                      ClientRealmState.GetMobileSetup(MobileType.Cattle).TierCollectionValue(GrazerActionType.Skin, m_cell.Tier)));

            case LocalizedStringID.Upgrade_CattleFarm_Benefit4:
                return String.Format(effectsString, (m_cell.GetTierTrackingDistance(m_cell.Tier + 1) - m_cell.GetTierTrackingDistance(m_cell.Tier)));

            case LocalizedStringID.Upgrade_Barracks_Benefit1:
            case LocalizedStringID.Upgrade_ArcheryRange_Benefit1:
            case LocalizedStringID.Upgrade_Stables_Benefit1:
            case LocalizedStringID.Upgrade_KnightsQuarters_Benefit1:
            case LocalizedStringID.Upgrade_VikingBarracks_Benefit1:
                // All five military buildings share one template with two placeholders: the
                // resident unit's localized name and the next displayed tier. This assumes the
                // cell has a ResidentUnit.
                string unitString = LanguageManager.GetLocalizedString(UnitTypeInfo.GetNameLocalizedStringID(m_cell.ResidentUnit.Type));
                return String.Format(effectsString, unitString, (m_cell.Tier + 1) + 1);

            case LocalizedStringID.Upgrade_Church_Benefit1:
                int powerTier;
                // ActivePower returns the power type and writes its tier through the out
                // parameter, and that tier is shown plus one.
                string powerString = LanguageManager.GetLocalizedString(PowerTypeInfo.GetNameLocalizedStringID(m_cell.ActivePower(out powerTier)));
                return String.Format(effectsString, powerString, powerTier + 1);
        }

        // Reached for unhandled IDs and by the base castle case that breaks out; the empty result
        // hides the bullet.
        return String.Empty;
    }

    /// <summary>
    /// Rebuilds the building preview: it clears the old model, sets the name and rank, hides every
    /// display child, creates and positions the new scene and model, then re-enables the glow and
    /// scene.
    /// </summary>
    private void ShowBuildingScene()
    {
        // Setup name and level
        DestroyScene();

        UILabel buildingName = Transform.FindIncludingInactive("BuildingName").GetComponent<UILabel>();
        // The rank string uses Tier + 1, the same value passed to the scene creator below.
        buildingName.text = (LanguageManager.GetLocalizedString(ClientGridCell.GetLocalizedNameID(m_cell.CellType, false, m_cell.ExtractableResource)) + " " +
                              UIManager.GetRankString(m_cell.Tier + 1, "<RANK0>"));

        // Setup 3D scene
        Transform buildingDisplay = Transform.FindIncludingInactive("BuildingDisplay");

        // Hides every scene container and the glow so that only the one created below is shown.
        foreach (Transform child in buildingDisplay.transform)
        {
            child.gameObject.SetActive(false);
        }

        // Returns the name of the container to show and hands back the model through the out
        // field; the model may be null.
        string containerId = m_sceneCreator.CreateBuildingScene(m_cell.CellType, m_cell.Tier + 1, false, out m_buildingModel);
        m_scene = Transform.FindIncludingInactive(containerId);
        
        // Reset scene settings and get starting rotation
        m_sceneCreator.ProcessBuildingScene(m_scene);
        // Captured after ProcessBuildingScene so the start rotation reflects the reset scene.
        m_sceneStartRotation = m_scene.transform.localRotation.eulerAngles;

        // Attach building model to scene
        if (m_buildingModel != null)
        {
            // Parented to the scene so that it swings with the container's rotation.
            m_buildingModel.transform.parent = m_scene;
            m_buildingModel.transform.localEulerAngles = Vector3.zero;
        }

        UpgradePanelSettings upgradePanelConfig = ClientRealm.RealmUISettings.UpgradePanelSettings;

        // Castle and non-castle buildings read separate offsets and scales from the UI settings.
        float sceneY = m_cell.IsCastle ? upgradePanelConfig.CastleSceneY : upgradePanelConfig.NonCastleSceneY;
        float modelY = m_cell.IsCastle ? upgradePanelConfig.CastleY : upgradePanelConfig.NonCastleY;
        float scale = m_cell.IsCastle ? upgradePanelConfig.CastleScale : upgradePanelConfig.NonCastleScale;

        Vector3 displayPos = m_scene.transform.localPosition;
        displayPos.y = sceneY;
        m_scene.transform.localPosition = displayPos;

        if (m_buildingModel != null)
        {
            m_buildingModel.transform.localPosition = new Vector3(0, modelY, 0);
            m_buildingModel.transform.localScale = new Vector3(scale, scale, scale);

            // Moves the model and all its children to the UI base layer.
            GameObjectHelpers.SetLayerRecursively(m_buildingModel, UIManager.UIBaseLayer);
        }

        // Reactivated here because the loop above hid them.
        m_glow.gameObject.SetActive(true);
        m_scene.gameObject.SetActive(true);
    }

    #region Events

    private void OnUpgradeClicked(GameObject button)
    {
        // Ends any running contextual advice before issuing the order.
        if (ClientRealmState.ContextualAdvisor != null)
        {
            ClientRealmState.ContextualAdvisor.TerminateAdvice();
        }

        // The order is issued before closing, which destroys the model but leaves m_cell
        // unchanged.
        ClientRealmState.IssueUpgradeStructureOrder(m_cell);

        ClosePanel();
    }

    void OnUpgradeClickedDisabled(GameObject button)
    {
        // Evaluated again on click so the blocker shows the current reasons the upgrade cannot be
        // done.
        PlayerActionEvaluatorResult result = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, m_cell, StructureCapability.Upgrade, false);
        ShowPlayerActionEvaluatorBlocker(button, result, false, false);
    }

    private void OnExitClicked(GameObject button)
    {
        ClosePanel();
    }

    private void ClosePanel()
    {
        // Restores the container's start rotation so the next opening starts from the same pose,
        // then releases the model.
        m_scene.transform.localRotation = new Quaternion { eulerAngles = m_sceneStartRotation };
        DestroyScene();

        // Hides the panel through the panel manager after the scene cleanup.
        GamePanelManager.HideCurrentPanel(false);
    }

    private void DestroyScene()
    {
        if (m_buildingModel != null)
        {
            // Nulling after Destroy makes repeated calls from ShowBuildingScene and ClosePanel do
            // nothing.
            GameObject.Destroy(m_buildingModel);
            m_buildingModel = null;
        }
    }
    #endregion
}
