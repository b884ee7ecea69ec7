/*
 * Shows an enemy invader or raider camp on a cell. From there the player can pay a silver tribute,
 * start a battle or look over the enemy army. Setup must run before the panel is used. It picks
 * the camp's mission by structure type and fills in the title, description, tribute and rewards.
 * It then builds the 3x3 grid of unit cards from the mission's unit table and selects the first
 * filled card. Each frame update refreshes the countdown and both buttons' enabled states. It
 * hides the panel once neither a looting nor a raiding timer exists for the cell. Card clicks,
 * Setup and SetSelectedUnit share m_selectedUnit and m_unitSlots to move the highlight and update
 * the unit name label.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class EnemyInvaderPanel : GamePanel
	{
		public EnemyInvaderPanel(PanelManager panelManager) : base(panelManager, GamePanelType.EnemyInvaderPanel)
		{
			m_portraitSprite = GetSprite("Portrait");

			m_payButton = InitialiseButton("Tribute", OnPayButtonClicked, OnPayDisabledButtonClicked);
			m_battleButton = InitialiseButton("Battle", OnBattleButtonClicked, OnBattleClickedWhenDisabled, LocalizedStringID.UI_Action_Battle);

			m_unitSelectionLabel = GetLabel("UnitTitle");
			m_timeLabel = GetLabel("TimeValue");

			InitialiseButton("EnemyTowerExit", OnExitClicked);

			InitialiseLabel("RightTitle", LocalizedStringID.Missions_OpposingArmy);
		}

		public override void Hide(bool fade = false)
		{
			base.Hide(fade);
			// Hiding the panel also clears the realm selection, whichever path closed it.
			ClientRealmState.ClearSelection();
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// The looting timer is preferred; the raiding timer is used only when there is no
			// looting timer.
			EventTimer timer = ClientRealmState.GetCellActionTimer(m_cell, CellActionType.Looting) ?? ClientRealmState.GetCellActionTimer(m_cell, CellActionType.Raiding);
			// With no timer left the camp is no longer active on this cell, so the panel closes
			// itself.
			if (timer == null)
			{
				GamePanelManager.HideCurrentPanel();
				return;
			}

			m_timeLabel.text = UIManager.FormatTimePartial(timer.Seconds);
			// Pay is enabled only while the player holds at least the tribute amount in silver.
			// Clicking it while disabled goes to OnPayDisabledButtonClicked.
			m_payButton.isEnabled = ClientRealmState.HasResourceQuantity(ResourceType.Silver, m_tributeAmount);
			// Battle needs both conditions: the button must not be blocked by the UI manager, and
			// the army must be able to go to battle.
			m_battleButton.isEnabled = !m_uiManager.IsButtonDisabled(m_battleButton.gameObject) && ClientRealmState.ArmyCanGoToBattle;
		}

		public void Setup(GridCell cell)
		{
            // Every reinforcement icon under this panel shows the same reinforcements message.
            UIArmyLayout.SetReinforcementIconCallbacks(Transform, () => { ClientRealmState.ShowMessage(LocalizedStringID.EnemyArmy_Message_Reinforcements); });

			m_cell = cell;

            // Any cell that is not an invader camp is treated as a raider camp. A structure of
            // neither type would throw on the cast.
            BattleSystemSetup.MissionSetup mission = m_clientRealm.BattleSystemSettings.GetMission(m_cell.IsInvaderCamp ? ((ClientInvaderCampStructure)m_cell.Structure).Mission : ((ClientRaiderCampStructure)m_cell.Structure).Mission);

			m_unitSelectionLabel.text = string.Empty;

			m_tributeAmount = m_cell.IsInvaderCamp ? ((ClientInvaderCampStructure)m_cell.Structure).TributeCost : ((ClientRaiderCampStructure)m_cell.Structure).TributeCost;
			m_payButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Tribute);
			// The "00" format pads to at least two digits, so 5 shows as "05" and 120 as "120".
			// The enum name is then added inside angle brackets as a markup tag.
			m_payButton.GetLabel("Amount").text = m_tributeAmount.ToString("00") + " <" + ResourceType.Silver + ">";

            InitialiseLabel("LeftTitle", LanguageManager.GetLocalizedString(mission.NameStringID));
			if (m_cell.IsInvaderCamp)
			{
				InitialiseLabel("Title", LocalizedStringID.Invaders_Title);
				GetLabel("Text").text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Invaders_Description), ((ClientInvaderCampStructure)m_cell.Structure).Percentage);
			}
			else
			{
				InitialiseLabel("Title", LocalizedStringID.Raiders_Title);
				GetLabel("Text").text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Raiders_Description), ((ClientRaiderCampStructure)m_cell.Structure).Percentage);
			}

			InitialiseLabel("TimeLabel", LocalizedStringID.Battle_Consumable_TimeLeft);
			
			m_portraitSprite.spriteName = GetPortraitSpriteName();

            // Setup the mission slots
            UnitType[,] missionUnits = mission.UnitTypes;
            // Stays -1 when the mission has no units. SetSelectedUnit(-1) then leaves nothing
            // highlighted and clears the name label.
            int firstFilledSlot = -1;
			int slot = 0;
            // The loops visit the cards in order; slot counts 0 to 8 across them. Each pass of the
            // row loop also shows its reinforcement marker only if that mission row has
            // reinforcements.
            for (int row = 0; row < 3; ++row)
            {
                Transform reinforcements = TransformHelpers.FindIncludingInactive(Transform, "Reinforcements" + row);
                if (reinforcements != null)
                {
                    NGUITools.SetActive(reinforcements.gameObject, UIArmyLayout.RowHasReinforcements(mission, row));
                }

                for (int col = 0; col < 3; ++col)
                {
					int rowCorrected;
                    int colCorrected;
                    // The coordinate comes from the slot number, not from the loop's row and col,
                    // so the layout helper decides which mission cell each card shows.
                    UIArmyLayout.GetCoordinateFromIndex(slot, out rowCorrected, out colCorrected);

                    // Mission row indices are reversed relative to the UI, so swap the indices around here
                    rowCorrected = 2 - rowCorrected;

                    // Each card and its child sprites are found by name, using the slot number as
                    // a suffix.
                    Transform cardObject = TransformHelpers.FindIncludingInactive(Transform, "card" + slot);
                    var unitSlot = new UIArmyLayout.UnitSlot
                    {
                        Background = GetSprite("background" + slot, cardObject),
                        UnitIcon = GetSprite("icon" + slot, cardObject),
                        Highlight = GetSprite("highlight" + slot, cardObject),
                        Button = cardObject.GetComponent<UIButton>(),
                        Collider = cardObject.GetComponent<Collider>()
                    };
                    // SetSelectedUnit indexes this list by slot number, so entries have to be
                    // added in slot order.
                    m_unitSlots.Add(unitSlot);

                    NGUITools.SetActive(unitSlot.Highlight.gameObject, false);
                    // Empty cells get no collider, so they cannot be clicked or selected.
                    unitSlot.Collider.enabled = (missionUnits[rowCorrected, colCorrected] != UnitType.None);

                    UIButtonClick buttonClick = unitSlot.Button.GetComponent<UIButtonClick>();
                    buttonClick.OnClicked = OnUnitClicked;

                    bool showUnit = missionUnits[rowCorrected, colCorrected] != UnitType.None;
                    if (showUnit && firstFilledSlot < 0)
                    {
                        firstFilledSlot = slot;
                    }
                    NGUITools.SetActive(unitSlot.UnitIcon.gameObject, showUnit);
                    if (showUnit)
                    {
                        unitSlot.UnitIcon.spriteName = (missionUnits[rowCorrected, colCorrected] == UnitType.None) ? string.Empty : UnitTypeInfo.GetPortraitSpriteName(missionUnits[rowCorrected, colCorrected], false);
                    }

					++slot;
                }
            }
            // This resets the highlight and the name label to the first filled card, scanning in
            // slot order.
            SetSelectedUnit(firstFilledSlot);

            SetupRewards(mission);

            // One update runs straight away, so the timer and button states are correct before the
            // first frame. It also closes the panel if no timer exists.
            PanelFrameStepUpdate(0.0f);
		}

        private void OnUnitClicked(GameObject button)
        {
            int unitClicked;
            // The last character of the clicked object's name is taken as the slot, so "card7"
            // gives 7. This works only for single-digit slots; a non-digit parses to 0.
            int.TryParse(button.name.Substring(button.name.Length - 1, 1), out unitClicked);
            SetSelectedUnit(unitClicked);
        }

        /// <summary>
        /// An index of -1 is allowed and means no selection. The previous highlight is switched off
        /// before the new index is stored.
        /// </summary>
        private void SetSelectedUnit(int unitIndex)
        {
            // Unhighlight the previous sprite
            if (m_selectedUnit >= 0)
            {
                NGUITools.SetActive(m_unitSlots[m_selectedUnit].Highlight.gameObject, false);
            }

            m_selectedUnit = unitIndex;

            // Highlight the new sprite
            if (m_selectedUnit >= 0)
            {
                NGUITools.SetActive(m_unitSlots[m_selectedUnit].Highlight.gameObject, true);
            }

            SetSelectedUnitName();
        }

        private void SetSelectedUnitName()
        {
            if (m_selectedUnit >= 0)
            {
                int row;
                int col;
                // Example with the reversal: a slot whose UI row is 0 reads mission row 2.
                UIArmyLayout.GetCoordinateFromIndex(m_selectedUnit, out row, out col);

                // Mission row indices are reversed relative to the UI, so swap the indices around here
                row = 2 - row;

                // The mission is looked up again from the cell instead of being kept from Setup.
                BattleSystemSetup.MissionSetup mission = m_clientRealm.BattleSystemSettings.GetMission(m_cell.IsInvaderCamp ? ((ClientInvaderCampStructure)m_cell.Structure).Mission : ((ClientRaiderCampStructure)m_cell.Structure).Mission);
                UnitType unitType = mission.UnitTypes[row, col];
                int unitTier = mission.UnitTiers[row, col];
                
                // An empty cell leaves the label unchanged, but empty cards have no collider and
                // cannot be selected anyway.
                if (unitType != UnitType.None)
                {
                    m_unitSelectionLabel.text = ClientRealmState.GetUnitNameString(unitType) + " " + UIArmyLayout.GetRankString(unitType, unitTier, "<RANK0>");
                }
            }
            else
            {
                m_unitSelectionLabel.text = string.Empty;
            }
        }
        void SetupRewards(BattleSystemSetup.MissionSetup mission)
        {
            int armyRank = ClientRealmState.ArmyRank;
            // Difficulty comes from comparing the player's army rank with the mission's army rank,
            // and it drives the reward, colour and XP shown below.
            DifficultyType difficulty = m_clientRealm.BattleSystemSettings.GetMissionDifficulty(armyRank, mission.ArmyRank);

            // Set up rewards section
            InitialiseLabel("RewardLabel", LocalizedStringID.Missions_Reward);
            InitialiseLabel("DifficultyLabel", LocalizedStringID.Missions_Difficulty);

            UILabel difficultyLabel = GetLabel("DifficultyValue");
            difficultyLabel.text = UIArmyLayout.GetLabelForDifficulty(LanguageManager, difficulty);
            difficultyLabel.color = UIArmyLayout.GetColorForDifficulty(difficulty);
            
            BattleReward reward = ClientRealmState.GetBattleReward(difficulty, false, mission.Name, false, m_clientRealm.BattleSystemSettings);
            GetLabel("RewardValue").text = GetBattleRewardString(reward);

            // The XP multiplier is always looked up as an invader battle, whichever camp type this
            // is.
            int xpMultiplier = ClientRealmState.GetBattleXPMultiplier(BattleType.Invaders, difficulty, false);
            GetLabel("RewardExpValue").text = UIArmyLayout.GetExpRewardForDifficulty(LanguageManager, difficulty, xpMultiplier);
        }

		private void OnExitClicked(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
		}
		
		string GetPortraitSpriteName()
		{
			return m_cell.IsInvaderCamp ? "RE_enemy_invaders" : "RE_enemy_raiders"; 
		}

		private void OnPayButtonClicked(GameObject button)
		{
			// The cell is cast to ClientGridCell, so this needs a client-side cell.
			ClientRealmState.IssueTryTributeInvader((ClientGridCell)m_cell);
			GamePanelManager.HideCurrentPanel();
		}

		private void OnBattleButtonClicked(GameObject button)
		{
			ClientRealmState.IssueBattleOrder();
			GamePanelManager.HideCurrentPanel();
		}

		private void OnPayDisabledButtonClicked(GameObject button)
		{
			// The tribute is read again from the structure, not from m_tributeAmount. It stays -1
			// if the structure is neither camp type.
			int tributeAmount = -1;
			ClientInvaderCampStructure invaderCamp = m_cell.Structure as ClientInvaderCampStructure;
			ClientRaiderCampStructure raiderCamp = m_cell.Structure as ClientRaiderCampStructure;
			if (invaderCamp != null)
			{
				tributeAmount = invaderCamp.TributeCost;
			}
			else if (raiderCamp != null)
			{
				tributeAmount = raiderCamp.TributeCost;
			}
			ShowInsufficientResourcesMessage(button, new ConstructionCost(ResourceType.Silver, tributeAmount));
		}

		private void OnBattleClickedWhenDisabled(GameObject button)
		{
			ClientRealmState.ShowCannotGoToBattleMessage();
		}

		#region Private fields
		UILabel m_unitSelectionLabel;
		/// <summary>
		/// Set in Setup from the camp's tribute cost, then compared with silver holdings each
		/// frame.
		/// </summary>
		int m_tributeAmount;

		GridCell m_cell;
		UILabel m_timeLabel;
		UISprite m_portraitSprite;

		UIButton m_payButton;
		UIButton m_battleButton;

        /// <summary>
        /// The slot index of the highlighted card, or -1 for none.
        /// </summary>
        int m_selectedUnit = -1;
        /// <summary>
        /// One entry per card, in slot order, filled by Setup.
        /// </summary>
        readonly List<UIArmyLayout.UnitSlot> m_unitSlots = new List<UIArmyLayout.UnitSlot>();

		const ResourceType TributeResource = ResourceType.Silver;
		#endregion
	}
}
