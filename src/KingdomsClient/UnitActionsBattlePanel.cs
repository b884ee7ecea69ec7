/*
 * Drives the per-unit action buttons (change slot, start and stop ranged fire, taunt, active
 * skill) during the battle phase. FramestepUpdate receives the shown troop each frame, or null to
 * hide the panel. For a UnitView it sets each button's visibility, enabled state and recharge
 * progress, and records the message to show if a disabled button is pressed; any other troop hides
 * every button. Enabled clicks start a battle-phase interaction unless the button is recharging,
 * and SelectButton keeps at most one button flashing as the selection.
 */
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	internal class UnitActionsBattlePanel : BattlePanel
	{
		private readonly ClientBattleBattlePhase m_battlePhase;

		private readonly UIGridExtended m_buttonGrid;
		private readonly UIButton m_changeSlotButton;
		private readonly UIButton m_startRangeButton;
		private readonly UIButton m_stopRangeButton;
		private readonly UIButton m_tauntButton;
		private readonly UIButton m_activeSkillButton;
		private readonly UISprite m_activeSkillIcon;

		/// <summary>
		/// Messages shown when the matching disabled button is clicked, set from unit state by
		/// FramestepUpdate.
		/// </summary>
		private LocalizedStringID m_changeSlotDisabledError;
		private LocalizedStringID m_tauntDisabledError;
		private LocalizedStringID m_activeSkillDisabledError;
		private LocalizedStringID m_startRangeDisabledError;
		private LocalizedStringID m_stopRangeDisabledError;

		/// <summary>
		/// Button currently flashing as the selected action, or null.
		/// </summary>
		private UIButton m_selectedButton;

		/// <summary>
		/// Whether the active-skill button is shown. It is set when a new troop is seen and cleared
		/// once the used-skill fade reaches zero alpha.
		/// </summary>
		private bool m_showActiveSkillButton;
	    /// <summary>
	    /// Troop from the previous update, compared so the active-skill button is reset only when
	    /// the shown troop changes.
	    /// </summary>
	    private TroopView m_troopLast;

		public UnitActionsBattlePanel( GameObject panelObject, ClientBattleBattlePhase battlePhase )
			: base( panelObject )
		{
			m_battlePhase = battlePhase;

			m_buttonGrid = TransformHelpers.FindIncludingInactive( panelObject.transform, "ButtonGrid" ).GetComponent<UIGridExtended>();

			m_changeSlotButton = InitialiseButton( "ChangeSlot", OnChangeSlotButtonClicked, OnChangeSlotButtonDisabledClicked, null, 1 );
			m_startRangeButton = InitialiseButton( "StartRange", OnStartRangeButtonClicked, OnStartRangeButtonDisabledClicked, null, 2 );
			m_stopRangeButton = InitialiseButton( "StopRange", OnStopRangeButtonClicked, OnStopRangeButtonDisabledClicked, null, 0 );
			m_tauntButton = InitialiseButton( "Taunt", OnTauntButtonClicked, OnTauntButtonDisabledClicked, null, 3 );
			m_activeSkillButton = InitialiseButton( "ActiveSkill", OnActiveSkillClicked, OnActiveSkillDisabledClicked, null, 5 );
		    m_activeSkillIcon = GetSprite( "Icon", m_activeSkillButton.transform );
		}

		public void FramestepUpdate( TroopView troop )
		{
			if( troop != null )
			{
				// justShown lets UpdateButton store recharge progress silently on the first frame
				// after the panel appears, so no start or finish effects play.
				bool justShown = false;
				if( !IsVisible )
				{
					Show();
					justShown = true;
				}

				if( troop is UnitView )
				{
					var unit = ( troop as UnitView ).Model;
					var army = unit.Army;

					// On a troop change, restore the active-skill button's scale, overbright,
					// alpha and collider, undoing any fade left from a previous troop.
					if( m_troopLast != troop )
					{
                        m_troopLast = troop;
			            m_showActiveSkillButton = unit.HasUnusedActiveSkill;
						m_activeSkillButton.transform.localScale = Vector3.one;
						m_activeSkillIcon.overbright = 0.0f;
						m_activeSkillIcon.color = new Color( m_activeSkillIcon.color.r, m_activeSkillIcon.color.g, m_activeSkillIcon.color.b, 1.0f );
						m_activeSkillButton.transform.GetComponent<BoxCollider>().enabled = true;
					}

					if( unit.ActiveSkillType != SkillType.None )
					{
						m_activeSkillIcon.spriteName = SkillTypeInfo.BattleSpriteName( unit.ActiveSkillType );
					}

					var unitX = unit.CurrentState.X;
					var unitY = unit.CurrentState.Y;
			        // A slot change is possible if any of the four orthogonal neighbours (X±1 or
			        // Y±1) accepts the unit.
			        var canSwapSlot = unit.CanChangeSlotTo( unitX, unitY + 1 ) ||
                                      unit.CanChangeSlotTo( unitX, unitY - 1 ) ||
                                      unit.CanChangeSlotTo( unitX + 1, unitY ) ||
                                      unit.CanChangeSlotTo( unitX - 1, unitY );
			        m_changeSlotDisabledError = LocalizedStringID.None;
					// Message precedence: swarmed first, then the "over" text when already mid
					// slot change, otherwise the "full" text.
					if( !canSwapSlot )
					{
						if( unit.IsSwarmed )
						{
							m_changeSlotDisabledError = LocalizedStringID.Battle_Message_Swarmed;
						}
						else
						{
							m_changeSlotDisabledError = unit.CurrentState.InSlotChange ? LocalizedStringID.Battle_Message_CannotChangeOver : LocalizedStringID.Battle_Message_CannotChangeFull;
						}
					}

					// Always active for units. It is enabled when a swap is possible, and
					// UpdateButton also enables it while recharging.
					UpdateButton( m_changeSlotButton, true, canSwapSlot, (float)army.GetUnitActionRechargeProgress( UnitActionType.Move ), justShown );

			        var canTauntAnyone = unit.CanTauntAnyone;
			        m_tauntDisabledError = LocalizedStringID.None;
					// Checks run in order and only the first failing reason is kept: swarmed, not
					// in melee, fighting or facing an enemy, mid slot change, then no enemy to
					// taunt.
					if( !canTauntAnyone )
					{
						if( unit.IsSwarmed )
						{
							m_tauntDisabledError = LocalizedStringID.Battle_Message_Swarmed;
						}
						else if( !unit.IsInMelee )
						{
							m_tauntDisabledError = LocalizedStringID.Battle_Message_Taunt_FrontLine;
						}
						else if( !unit.IsMeleeWaiting || unit.HasEnemyUnitInFront )
						{
							m_tauntDisabledError = LocalizedStringID.Battle_Message_Taunt_InCombat;
						}
						else if( unit.CurrentState.InSlotChange )
						{
							m_tauntDisabledError = LocalizedStringID.Battle_Message_CantTauntDuringSwap;
						}
						else
						{
							m_tauntDisabledError = LocalizedStringID.Battle_Message_Taunt_NoEnemy;
						}
					}

					// Taunt is shown only for units without a ranged attack.
					UpdateButton( m_tauntButton, !unit.HasRangeAttack, canTauntAnyone, (float)army.GetUnitActionRechargeProgress( UnitActionType.Taunt ), justShown );

			        var canRangeTargetAnyone = unit.CanRangeTargetAnyone;
					if( !canRangeTargetAnyone )
					{
						if( unit.IsSwarmed )
						{
							m_startRangeDisabledError = LocalizedStringID.Battle_Message_Swarmed;
						}
						else if( unit.InRangeMode )
						{
							// In range mode the message depends on unit type; any type other than
							// crossbowmen or javelin throwers gets the archers text.
							if( unit.Type == UnitType.Crossbowmen )
							{
								m_startRangeDisabledError = LocalizedStringID.Battle_Message_CannotRangeTargetDifferentLine;
							}
							else if( unit.Type == UnitType.JavelinThrowers )
							{
								m_startRangeDisabledError = LocalizedStringID.Battle_Message_CannotRangeTargetJavelins;
							}
							else
							{
								m_startRangeDisabledError = LocalizedStringID.Battle_Message_CannotRangeTargetArchers;
							}
						}
						else
						{
							// A unit that is neither swarmed nor in range mode gets the
							// cannot-fire-during-combat message.
							m_startRangeDisabledError = LocalizedStringID.Battle_Message_CannotFireDuringCombat;
						}
					}
					UpdateButton( m_startRangeButton, unit.HasRangeAttack, canRangeTargetAnyone, (float)army.GetUnitActionRechargeProgress( UnitActionType.Fire ), justShown );

					bool activeSkillUsed = unit.CurrentState.ActiveSkillUsed;
					bool canUseActiveSkillNow = unit.CanUseActiveSkillNow;
					// A used skill still counts as enabled, as does one usable now. Recharge is
					// fixed at 1, so recharge never affects this button.
					bool canUseActiveSkillButton = activeSkillUsed || canUseActiveSkillNow;
					UpdateButton( m_activeSkillButton, m_showActiveSkillButton, canUseActiveSkillButton, 1.0f, justShown );
					// While the skill is marked used, each frame disables the collider, grows the
					// scale by 0.2 per second, raises overbright by 3 per second up to 1 and
					// lowers alpha by 2 per second. From alpha 1 the icon is transparent after
					// about 0.5 s, and the button is hidden from the next update.
					if( activeSkillUsed )
					{
						m_activeSkillButton.transform.GetComponent<BoxCollider>().enabled = false;
						m_activeSkillButton.transform.localScale += Vector3.one * Time.deltaTime * 0.2f;
						m_activeSkillIcon.overbright = Mathf.Min( 1.0f, m_activeSkillIcon.overbright + Time.deltaTime * 3.0f );

						var activeSkillIconColor = m_activeSkillIcon.color;
						activeSkillIconColor.a = Mathf.Max( m_activeSkillIcon.color.a - 2.0f * Time.deltaTime, 0.0f );
						m_activeSkillIcon.color = activeSkillIconColor;

						if (activeSkillIconColor.a <= 0)
						{
					        m_showActiveSkillButton = false;
						}
					}

					m_activeSkillDisabledError = canUseActiveSkillButton ? LocalizedStringID.None : LocalizedStringID.Battle_ActiveSkillCannotUse;

					// A stop target needs a current range enemy and a unit that is not swarmed.
					var hasRangeTarget = unit.CurrentState.RangeEnemy != null && !unit.IsSwarmed;
					if( !hasRangeTarget )
					{
						m_stopRangeDisabledError = unit.IsSwarmed ? LocalizedStringID.Battle_Message_Swarmed : LocalizedStringID.Battle_Message_CannotStopFiring;
					}
					UpdateButton( m_stopRangeButton, unit.HasRangeAttack, hasRangeTarget, (float)army.GetUnitActionRechargeProgress( UnitActionType.StopFire ), justShown );
				}
				else
				{
					// Troops that are not a UnitView get no action buttons.
					NGUITools.SetActive( m_changeSlotButton.gameObject, false );
					NGUITools.SetActive( m_startRangeButton.gameObject, false );
					NGUITools.SetActive( m_stopRangeButton.gameObject, false );
					NGUITools.SetActive( m_tauntButton.gameObject, false );
					NGUITools.SetActive( m_activeSkillButton.gameObject, false );
				}

				m_buttonGrid.Reposition();
			}
			else if( IsVisible )
			{
				// A null troop hides the panel. If it is already hidden, nothing happens.
				Hide();
			}
		}

		public void Deselect()
		{
			SelectButton( null );
		}

		private static void UpdateButton( UIButton button, bool active, bool enabled, float rechargeProgress, bool justShown )
		{
			NGUITools.SetActive( button.gameObject, active );
			// A recharging button stays clickable even when its action is unavailable, e.g.
			// enabled false with progress 0.4 leaves isEnabled true. The click handlers then
			// ignore the click through IsButtonRecharging.
			button.isEnabled = enabled || rechargeProgress < 1.0f;
			var actionBattleButton = button.GetComponent<UnitActionBattleButton>();

			// On the first shown frame progress is stored directly before the setter runs, so the
			// setter sees no start or finish transition.
			if( justShown )
			{
				actionBattleButton.SetRechargeProgressWithoutEffects( rechargeProgress );
			}
			actionBattleButton.RechargeProgress = rechargeProgress;

		    // When a Background child exists, the Icon child copies its colour, so both children
		    // are required together.
		    if( button.transform.FindChild( "Background" ) != null )
		    {
		        button.transform.FindChild( "Icon" ).GetComponent<UISprite>().color =
		            button.transform.FindChild( "Background" ).GetComponent<UISprite>().color;
		    }
		}

		private static bool IsButtonRecharging( GameObject buttonObject )
		{
			var actionBattleButton = buttonObject.GetComponent<UnitActionBattleButton>();
			return actionBattleButton.IsRecharging;
		}

		private void OnChangeSlotButtonDisabledClicked( GameObject button )
		{
			m_battlePhase.ShowMessage( m_changeSlotDisabledError );
			SelectButton( null );
		}

		private void OnChangeSlotButtonClicked( GameObject button )
		{
			// Clicks during recharge are ignored: no interaction starts and the selection is
			// unchanged.
			if( !IsButtonRecharging( button ) )
			{
				m_battlePhase.StartInteraction( ClientBattlePhaseInteractionType.SelectingSwapSlot );
				SelectButton( m_changeSlotButton );
			}
		}

		private void OnStartRangeButtonDisabledClicked( GameObject button )
		{
			m_battlePhase.ShowMessage(m_startRangeDisabledError);
			SelectButton(null);
		}

		private void OnStartRangeButtonClicked(GameObject button)
		{
			if( !IsButtonRecharging( button ) )
			{
				m_battlePhase.StartInteraction( ClientBattlePhaseInteractionType.SelectingRangeEnemy );
				SelectButton( m_startRangeButton );
			}
		}

		private void OnStopRangeButtonDisabledClicked(GameObject button)
		{
			m_battlePhase.ShowMessage(m_stopRangeDisabledError);
			SelectButton(null);
		}

		private void OnStopRangeButtonClicked( GameObject button )
		{
			if( !IsButtonRecharging( button ) )
			{
				m_battlePhase.StartInteraction( ClientBattlePhaseInteractionType.StopRangeAttack );
				// Unlike the selecting interactions, stopping fire leaves no button selected.
				SelectButton(null);
			}
		}

		private void OnTauntButtonDisabledClicked( GameObject button )
		{
			m_battlePhase.ShowMessage( m_tauntDisabledError );
			SelectButton( null );
		}

		private void OnTauntButtonClicked( GameObject button )
		{
			if( !IsButtonRecharging( button ) )
			{
				m_battlePhase.StartInteraction( ClientBattlePhaseInteractionType.SelectingTauntEnemy );
				SelectButton( m_tauntButton );
			}
		}

		private void OnActiveSkillClicked( GameObject button )
		{
			// The active skill starts without a recharge check and clears any selection.
			m_battlePhase.StartInteraction( ClientBattlePhaseInteractionType.StartActiveSkill );
			SelectButton( null );
		}

		private void OnActiveSkillDisabledClicked( GameObject button )
		{
			m_battlePhase.ShowMessage( m_activeSkillDisabledError );
			SelectButton( null );
		}

		/// <summary>
		/// Stops the previous button's flash only if it differs from the new one, then flashes the
		/// new one. Passing null just clears the selection.
		/// </summary>
		private void SelectButton( UIButton button )
		{
			if( m_selectedButton != null && m_selectedButton != button )
			{
				m_selectedButton.gameObject.GetComponent<BattleButton>().StopFlash();
			}

			m_selectedButton = button;

			if( m_selectedButton != null )
			{
				m_selectedButton.gameObject.GetComponent<BattleButton>().StartFlash(false);
			}
		}
	}
}
