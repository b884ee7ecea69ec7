/*
 * A game panel for picking one of the masters eligible for a grid cell and ordering it assigned
 * there. The constructor localises the static labels, wires the buttons, turns the scene's "Item"
 * row into a detached template and pre-builds a pool of hidden rows. Setup supplies the cell that
 * the per-frame update and every list rebuild read. Each rebuild fills rows from the filtered
 * master list, hides the rest, and selects the first eligible master when nothing is selected. A
 * row's GameObject name holds its master type, which the click and highlight code parse back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KingdomsClient;
using KingdomsRealm;
using static TimeHelpers;
using UnityEngine;

public class MastersAssignmentPanel : GamePanel
{
    /// <summary>
    /// Size of the row pool; UpdateListItems indexes pooled rows directly, so it relies on no more
    /// than this many eligible masters.
    /// </summary>
    private const int MaxListLength = 5;
    /// <summary>
    /// Becomes true only at the end of CreateListItems; the frame update and realm refresh do
    /// nothing until the pooled rows exist.
    /// </summary>
    private bool m_initialised;
    private GridCell m_cell;

    private readonly UIButton m_assignButton;
    private readonly Transform m_leftSection;
    private readonly GameObject m_listItemTemplate;
    
    /// <summary>
    /// None means no selection, which the next UpdateListItems replaces with the first eligible
    /// master.
    /// </summary>
    private MasterType m_selectedMaster = MasterType.None;

    public MastersAssignmentPanel(GamePanelManager panelManager) : base(panelManager, GamePanelType.MastersAssignmentPanel, null)
    {
        Transform.FindIncludingInactive("Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Title);
        Transform.FindIncludingInactive("Header1").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Title);
        Transform.FindIncludingInactive("Header2").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Effect);
        Transform.FindIncludingInactive("Header3").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Header_Status);

        Transform.FindIncludingInactive("Confirm").GetComponent<UIButtonClick>().OnClicked = OnConfirmClicked;
        
        m_leftSection = Transform.FindIncludingInactive("LeftSection");
        m_assignButton = Transform.FindIncludingInactive("Assign").GetComponent<UIButton>();
        m_assignButton.GetComponent<UIButtonClick>().OnClicked = OnAssignClicked;
        m_assignButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnAssignClickedDisabled;
        m_assignButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Action_Assign);

        // The scene row is deactivated before cloning so the stored template, and every row made
        // from it, starts inactive; the original is then destroyed so it never shows up as an
        // extra grid child.
        var listItemTemplate = Transform.FindIncludingInactive("Item").gameObject;
        listItemTemplate.SetActive(false);

        m_listItemTemplate = UnityEngine.Object.Instantiate(listItemTemplate);

        UnityEngine.Object.DestroyImmediate(listItemTemplate);

        CreateListItems();
    }

    public override void Show(bool fade = false)
    {
        base.Show(fade);
        
        UpdateListItems();
    }
    
    public void Setup(GridCell cell)
    {
        m_cell = cell;
        // Clearing the selection lets the following rebuild pick the first master eligible for
        // this cell.
        m_selectedMaster = MasterType.None;

        UpdateListItems();
    }

    public override void PostRealmDeserialization(Int32 ackId)
    {
        // Realm updates can change assignments and cooldowns, so the rows are rebuilt once they
        // exist.
        if (m_initialised)
        {
            UpdateListItems();
        }
    }

    public override void PanelFrameStepUpdate(Single deltaTime)
    {
        if (m_initialised == false)
            return;

        var currentlyAssigned = ClientRealmState.MastersAssignedCell(m_selectedMaster);

        // Assign stays enabled only when the selected master is on no cell, the cell has no
        // master, the cell accepts this type and the master is off cooldown; clicks while disabled
        // go to OnAssignClickedDisabled.
        m_assignButton.isEnabled = currentlyAssigned == null && m_cell.HasAssignedMaster == false && m_cell.CanAssignMasterType(m_selectedMaster) && ClientRealmState.IsMasterOnCooldown(m_selectedMaster) == false;

        var leftGrid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
        var leftPanel = leftGrid.transform.parent.GetComponent<UIPanel>();
        // Switching clipping to None and back to AlphaClip each frame resets the scroll panel's
        // clipping, leaving it on AlphaClip.
        leftPanel.clipping = UIDrawCall.Clipping.None;
        leftPanel.clipping = UIDrawCall.Clipping.AlphaClip;
    }
    
    private void CreateListItems()
    {
        var leftGrid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
        var leftPanel = leftGrid.transform.parent.GetComponent<UIPanel>();

        for (int i = 0; i < MaxListLength; i++)
        {
            // Each row is a clone of the template under the grid and stays hidden until
            // UpdateListItems gives it a master.
            var listButton = NGUITools.AddChild(leftGrid.gameObject, m_listItemTemplate);
            listButton.GetComponent<UIButtonClick>().OnClicked = OnListItemClicked;

            NGUITools.SetActive(listButton, false);
        }

        leftGrid.Reposition();
        leftPanel.Update();

        m_initialised = true;
    }
    
    private void SelectMaster(MasterType masterType)
    {
        m_selectedMaster = masterType;

        UpdateListItems();
    }

    private bool IsSelectedItem(Transform listItem)
    {
        // Row names are always set from MasterType values in UpdateListItem, so Enum.Parse gets a
        // valid name, including "None" for hidden rows.
        return m_selectedMaster == (MasterType)Enum.Parse(typeof(MasterType), listItem.name);
    }

    private void UpdateListItems()
    {
        var leftGrid = m_leftSection.FindIncludingInactive("Grid").GetComponent<UIGridExtended>();
        var leftPanel = leftGrid.transform.parent.GetComponent<UIPanel>();

        var availableMasters = GetAvailableMasters();
        var itemIndex = 0;

        // Rows are filled in the order GetAvailableMasters returns; any remaining rows are blanked
        // below.
        foreach (var master in availableMasters)
        {
            UpdateListItem(leftGrid.transform.GetChild(itemIndex++), master);
        }

        for (var i = itemIndex; i < MaxListLength; i++)
        {
            UpdateListItem(leftGrid.transform.GetChild(i), MasterType.None);
        }

        leftGrid.Reposition();
        leftPanel.Update();

        // With eligible masters [A, B] and no selection, SelectMaster(A) rebuilds again; that
        // second pass skips this branch because the selection is no longer None, so the recursion
        // stops after one level.
        if (m_selectedMaster == MasterType.None && availableMasters.Count > 0)
        {
            SelectMaster(availableMasters.First());
        }
    }
    
    private void UpdateListItem(Transform listItem, MasterType masterType)
    {
        NGUITools.SetActive(listItem.gameObject, masterType != MasterType.None);
        // Hidden rows are named too, so a name left over from a previous master never lingers.
        listItem.name = masterType.ToString();

        if (NGUITools.GetActive(listItem.gameObject))
        {
            var nameLabel = listItem.FindIncludingInactive("Name").GetComponent<UILabel>();
            nameLabel.text = MasterHelpers.GetMasterTitleString(masterType, LanguageManager);
            
            bool isAssigned = ClientRealmState.IsMasterAssigned(masterType);
            bool isOnCooldown = ClientRealmState.IsMasterOnCooldown(masterType);

            var assignedIcon = listItem.FindIncludingInactive("AssignedIcon").gameObject;
            NGUITools.SetActive(assignedIcon, isAssigned);

            var statusLabel = listItem.FindIncludingInactive("Status").GetComponent<UILabel>();
            // Cooldown wins over assigned: a master both assigned and on cooldown shows "not
            // available", plus the remaining time added below.
            LocalizedStringID statusStringID = isOnCooldown ? LocalizedStringID.Masters_Status_NotAvailable : isAssigned ? LocalizedStringID.Masters_Status_Assigned : LocalizedStringID.Masters_Status_Healthy;
            var statusText = LanguageManager.GetLocalizedString(statusStringID);
            if (isOnCooldown)
            {
                // The remaining cooldown goes on its own line under the status text.
                statusText += "\n" + UIManager.FormatTimePartial(ClientRealmState.MasterCooldownSeconds(masterType), TimeFormat.Dynamic);
            }
            statusLabel.text = statusText;

            var masterDetails = ClientRealmState.ClientRealm.BattleSystemSettings.GetMasterDetailsByType(masterType);
            var effectsLabel = listItem.FindIncludingInactive("Effects").GetComponent<UILabel>();
            effectsLabel.text = MasterHelpers.GetEffectsDescription(masterDetails, LanguageManager);

            var image = listItem.FindIncludingInactive("Image").GetComponent<UISprite>();
            image.spriteName = MasterHelpers.GetImageSpriteName(masterType);

            SetListItemColours(listItem, statusLabel, isAssigned, isOnCooldown);
        }
    }

    private void SetListItemColours(Transform listItem, UILabel statusLabel, bool isAssigned, bool isOnCooldown)
    {
        bool isSelectedItem = IsSelectedItem(listItem);

        // The selection highlight takes precedence; otherwise assigned or cooling-down rows get
        // the used colour and the rest the unused colour.
        var color = isSelectedItem ? ClientRealm.RealmUISettings.ArmySetupPanelListHighlightColor : isAssigned || isOnCooldown ? ClientRealm.RealmUISettings.ArmySetupPanelListUsedColor : ClientRealm.RealmUISettings.ArmySetupPanelListUnusedColor;
        listItem.FindIncludingInactive("Color").GetComponent<UISprite>().color = color;

        var fontColor = Color.white;
        // Only unselected rows that are neither assigned nor cooling down get the configured font
        // colour; all other rows use white text.
        if (isSelectedItem == false && isAssigned == false && isOnCooldown == false)
        {
            fontColor = ClientRealm.RealmUISettings.ArmySetupPanelListUsedFontColor;
        }

        var nameLabel = listItem.FindIncludingInactive("Name").GetComponent<UILabel>();
        nameLabel.color = fontColor;
        
        var effectsLabel = listItem.FindIncludingInactive("Effects").GetComponent<UILabel>();
        effectsLabel.color = fontColor;
        
        statusLabel.color = fontColor;

        // Unselected, unused rows have their image dimmed to a quarter; alpha is reset to 1
        // because multiplying the colour also scales alpha.
        var imageColor = Color.white * (isSelectedItem || isAssigned || isOnCooldown ? 1 : 0.25f);
        imageColor.a = 1;

        var image = listItem.FindIncludingInactive("Image").GetComponent<UISprite>();
        image.color = imageColor;
    }

    private List<MasterType> GetAvailableMasters()
    {
        var availableMasters = new List<MasterType>();

        foreach (var key in ClientRealmState.AssignableMasters.Keys)
        {
            // A master is eligible when it is available (with the second argument true), has no
            // entry in AssignedMasters and its details allow the current cell's type.
            var isAvailable = ClientRealmState.IsMasterAvailable(key, true)
                && ClientRealmState.AssignedMasters.ContainsKey(key) == false
                && ClientRealmState.MasterTypeDetails(key).CanOccupyBuilding(m_cell.CellType);

            if (isAvailable)
            {
                availableMasters.Add(key);
            }
        }

        return availableMasters;
    }
    
    private void OnListItemClicked(GameObject button)
    {
        SelectMaster((MasterType)Enum.Parse(typeof(MasterType), button.name));
    }

    private void OnAssignClicked(GameObject button)
    {
        // After the order is issued, the list is queried again and the selection moves to the
        // first eligible master, or to None when there is none.
        ClientRealmState.IssueAssignMasterOrder(m_cell, m_selectedMaster);

        var availableMasters = GetAvailableMasters();
        SelectMaster(availableMasters.Count > 0 ? availableMasters.First() : MasterType.None);
    }

    private void OnAssignClickedDisabled(GameObject button)
    {
        // Checks run in order: an unassigned Overseer on a cell of tier 2 or more gets the
        // max-rank message, then a master on cooldown shows its remaining time, and any other case
        // reports it as already assigned.
        if (ClientRealmState.IsMasterAssigned(m_selectedMaster) == false && m_selectedMaster == MasterType.Overseer && m_cell.Tier >= 2)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.Master_Overseer_Message_MaxRank, false, 0.0f, true);
        }
        else if (ClientRealmState.IsMasterOnCooldown(m_selectedMaster))
        {
            var message = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Status_AvailableIn) + " " + UIManager.FormatTimePartial(ClientRealmState.MasterCooldownSeconds(m_selectedMaster), TimeFormat.Dynamic);
            ClientRealmState.ShowMessage(message, false, 0.0f, true);
        }
        else
        {
            ClientRealmState.ShowMessage(LocalizedStringID.Master_Message_AlreadyAssigned, false, 0.0f, true);
        }
    }

    private void OnConfirmClicked(GameObject button)
    {
        // The selection is cleared so the panel holds no choice once hidden; Setup clears it again
        // when the panel is reused.
        m_selectedMaster = MasterType.None;
        GamePanelManager.HideCurrentPanel(false);
    }
}
