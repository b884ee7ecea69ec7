/*
 * Runs the interactive battle phase of a client battle, from the first tap to the outcome screen.
 * The constructor builds projector icons for selection, range and swap highlights and registers
 * four UI panels. Each Update then refreshes recharge bars, the selected-troop markers, the
 * panels, the targeting pulse and the valid-target highlights before advancing the simulation.
 * Taps go through OnFingerDown, which handles charge boosts, and OnFingerUp, which either
 * completes the pending interaction mode or changes the selection. PvP orders arrive from the
 * server and run on their timestep, while PvE decides the winner locally; both outcomes end in
 * FinishBattlePhase and its 5-second outcome delay.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using KingdomsBattle;

namespace KingdomsClient
{
/// <summary>
/// Holds the selection and the current interaction mode, which are shared by the input handlers,
/// the button callbacks and the per-frame Update.
/// </summary>
public class ClientBattleBattlePhase : ClientBattlePhase
{
	#region Public types
	public delegate void ButtonEventCallback(int buttonID);
	public delegate void TroopEventCallback(TroopView troop);
	#endregion

	#region Private types
	/// <summary>
	/// Each advisor type has its own sequence of advisor pages and its own PlayerPrefs key marking
	/// it as already shown.
	/// </summary>
	private enum BattleContextualAdvisorType { ClippedOrder, Surrender }
	#endregion

	/// <summary>
	/// OnFingerUp compares ClickableTroopID against the literal -1, which is this value, and
	/// ignores every tap while it is set.
	/// </summary>
	public const int ClickableTroopIDNone = -1;
	/// <summary>
	/// With this value any troop is clickable. Any other value limits taps and charge boosts to the
	/// troop with that ID.
	/// </summary>
	public const int ClickableTroopIDAll = 9999;

	private readonly GameObject m_selectedTroopIcon;
	private readonly Projector m_selectedTroopIconProjector;
	private readonly GameObject m_selectedTroopRangeEnemyIcon;
	/// <summary>
	/// One icon for each neighbouring slot (up, down, left, right) in SelectingSwapSlot mode.
	/// HighlightSelectedUnitSwapPosition fills them in order using
	/// m_highlightSwapPositionIconsActiveCount.
	/// </summary>
	private readonly GameObject[] m_highlightSwapPositionIcons = new GameObject[ 4 ];
	private readonly GameObject m_targetedPositionInvalidIcon;
	private readonly GameObject m_rangeMarkerIcon;
	private readonly Projector m_rangeMarkerIconProjector;
	private readonly GameObject m_rangeMarkerCrossbowIcon;
	private readonly Projector m_rangeMarkerCrossbowIconProjector;

	private readonly UnitActionsBattlePanel m_unitActionsPanel;
	private readonly UnitInfoBattlePanel m_unitInfoPanel;
	private readonly PowerInfoBattlePanel m_powerInfoPanel;
	private readonly OutcomeBattlePanel m_outcomePanel;
	/// <summary>
	/// PvP orders stamped for the current or a later timestep, in arrival order.
	/// OnPvPSimulationTimestep only ever inspects the head of the queue.
	/// </summary>
	private readonly Queue<BattleOrder> m_storedFutureOrders = new Queue<BattleOrder>();
	private readonly BattleSimulation m_simulation;
		
	/// <summary>
	/// The one-shot targeting feedback icon. It is instantiated per use with its own material copy,
	/// and both are released together in DestroyAnimEffectIcon.
	/// </summary>
	private GameObject m_animEffectIcon;
	/// <summary>
	/// Index of the next free swap icon. ClearAllHighlights resets it to 0 every frame before the
	/// highlights are rebuilt.
	/// </summary>
	private int m_highlightSwapPositionIconsActiveCount;
	/// <summary>
	/// Real seconds left of the targeting pulse. SetAnimEffectIcon sets it to 1 and Update counts
	/// it down.
	/// </summary>
	private float m_targetingIconShowTimeLeft;
	/// <summary>
	/// Pulse clock that runs at 5 units per second. Its 0 to 1 range covers one grow-and-shrink
	/// cycle.
	/// </summary>
	private float m_animSelectIconTime;
	/// <summary>
	/// Base orthographic size of the pulse icon, read from the prefab's projector. The pulse adds
	/// up to 0.55 on top of it.
	/// </summary>
	private float m_animSelectIconScale;
	/// <summary>
	/// Troop the pulse icon follows each frame. It is null when the pulse marks a fixed position.
	/// </summary>
	private TroopView m_targetedTroop;
	/// <summary>
	/// Timestep of the last PvP state save, so the same timestep index is never saved twice.
	/// </summary>
	private int m_lastStoredStateTimestamp;
	/// <summary>
	/// Seconds left of the end-of-battle delay. It is positive only after FinishBattlePhase has
	/// run.
	/// </summary>
	private float m_startVictoryDelay;
	/// <summary>
	/// Set when a past order was replayed. Update passes it to BattlefieldView.FramestepUpdate once
	/// and then clears it.
	/// </summary>
	private bool m_timeLineJumpOccurred;

	private BattleAdvisor m_contextualAdvisor;
	private UnitIndicator m_unitIndicator;

	/// <summary>
	/// Advisor pages currently being shown, with the index of the page on screen.
	/// </summary>
	private LocalizedStringID[] m_contextualAdvisorStringIDs;
	private int m_contextualAdvisorStringIndex;
		
	/// <summary>
	/// One-shot flag. It is true only in battles that are neither tutorial nor PvP and whose
	/// PlayerPrefs key is absent; it is cleared and the key saved once the advisor appears.
	/// </summary>
	private bool m_checkClippedOrderContextualAdvisor;
	
	private bool m_checkSurrenderContextualAdvisor;

	/// <summary>
	/// The last clicked power, army and artillery troop. They feed the info panels when no troop is
	/// selected, and OnFingerDown clears them.
	/// </summary>
	private Power m_lastClickedPower;
	private ArmyView m_lastClickedPowerArmy;
	private TroopView m_lastClickedButtonsPanelTroop;
	private ClientBattlePhaseInteractionType m_currentInteraction;
	/// <summary>
	/// Set when a finger-down applied a charge boost, so the matching finger-up is swallowed
	/// instead of changing the selection.
	/// </summary>
	private bool m_ignoreFingerUp;

	/// <summary>
	/// Next game-time threshold for the fatigue message. It starts at TimeToTired and grows by
	/// TimeToTired each time it is crossed; for example, with 60 the "tired" message shows after 60
	/// and "exhausted" after 120, 180, and so on.
	/// </summary>
	private int m_timeTired;

	private const string ShownAdvisorForClippedOrderString = "ShownAdvisorForClippedOrder";
	private const string ShownAdvisorForSurrenderString = "ShownAdvisorForSurrender";

	private static readonly LocalizedStringID[] ms_clippedOrderContextualAdvisorStringIDs =
	new LocalizedStringID[] { LocalizedStringID.ContextualAdvisor_Clipped1,
		LocalizedStringID.ContextualAdvisor_Clipped2,
		LocalizedStringID.ContextualAdvisor_Clipped3 };
	
	private static readonly LocalizedStringID[] ms_surrenderContextualAdvisorStringIDs =
	new LocalizedStringID[] { LocalizedStringID.ContextualAdvisor_Surrender1,
		LocalizedStringID.ContextualAdvisor_Surrender2 };

	/// <summary>
	/// Timestep at which a locally decided (PvE) battle ended, or -1 while the battle runs. The
	/// winner check in Update only runs while it is negative.
	/// </summary>
	public int PvEVictoryTimestep { get; private set; }
	
	/// <summary>
	/// 0 or 1 once decided, -1 before. A PvE win by the player maps to 0.
	/// </summary>
	public int WinningClientID { get; private set; }

	/// <summary>
	/// Client that surrendered, or -1. Any value of 0 or more makes Update skip everything except
	/// ending the phase.
	/// </summary>
	public int SurrenderClientID { get; private set; }
	
	/// <summary>
	/// True when the outcome was decided locally (PvE win or PvE surrender), false when it came
	/// from a server StartVictory message.
	/// </summary>
	public bool SendPvEOutcomeMessage { get; private set; }

	/// <summary>
	/// Experience parsed from the server StartVictory message. It stays null for locally decided
	/// outcomes.
	/// </summary>
	public ArmyExperience Experience { get; private set; }

	public int ClickableTroopID { get; set; }

	public event ButtonEventCallback ButtonClickedEvent;
	public event TroopEventCallback TroopClickedEvent;

	public ButtonsBattlePanel ButtonsPanel { get; private set; }

	public TroopView SelectedTroop { get; private set; }

	#region Public
	/// <summary>
	/// Every outcome marker starts at -1 (undecided) and every troop starts out clickable. The
	/// simulation is unpaused before the icons and panels are built.
	/// </summary>
	public ClientBattleBattlePhase(ClientBattle clientBattle, BattlePanelManager panelManager, OutcomeBattlePanel outcomePanel, float duration)
		: base(clientBattle, panelManager, duration)
	{
		PvEVictoryTimestep = -1;
		WinningClientID = -1;
		SurrenderClientID = -1;
		Experience = null;
		ClickableTroopID = ClickableTroopIDAll;
		
		m_simulation = clientBattle.Simulation;
		m_lastStoredStateTimestamp = -1;
		
		m_outcomePanel = outcomePanel;

		m_simulation.Paused = false;

		ClientBattleSetup bs = ClientBattle.BattleSettings;
		m_selectedTroopIcon = CreateIcon(bs.SelectedUnitIconPrefab);
		m_selectedTroopIconProjector = m_selectedTroopIcon.GetComponent<Projector>();
		// Each projector icon gets its own material copy, so the _Color and _RangeTime changes
		// made in Update touch only that icon.
		m_selectedTroopIconProjector.material = UnityEngine.Object.Instantiate(m_selectedTroopIconProjector.material);
		m_selectedTroopRangeEnemyIcon = CreateIcon(bs.SelectedUnitRangeEnemyIconPrefab);
		m_targetedPositionInvalidIcon = CreateIcon(bs.TargetedPositionInvalidPrefab);
		m_rangeMarkerIcon = CreateIcon(bs.RangeMarkerIconPrefab);
		m_rangeMarkerIconProjector = m_rangeMarkerIcon.GetComponent<Projector>();
		m_rangeMarkerIconProjector.material = UnityEngine.Object.Instantiate(m_rangeMarkerIconProjector.material);
		m_rangeMarkerCrossbowIcon = CreateIcon(bs.RangeMarkerCrossbowIconPrefab);
		m_rangeMarkerCrossbowIconProjector = m_rangeMarkerCrossbowIcon.GetComponent<Projector>();
		m_rangeMarkerCrossbowIconProjector.material = UnityEngine.Object.Instantiate(m_rangeMarkerCrossbowIconProjector.material);
		for (int i = 0; i < m_highlightSwapPositionIcons.Length; i++)
			m_highlightSwapPositionIcons[ i ] = CreateIcon(bs.HighlightedUnitIconPrefab);

		// Each panel is found by name under the UI root, including inactive objects, and
		// registered with the panel manager so Update can fetch it with GetPanel<T>.
		GameObject unitActionsPanelGO = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "UnitActionsPanel").gameObject;
		m_unitActionsPanel = new UnitActionsBattlePanel(unitActionsPanelGO, this);
		m_panelManager.AddPanel(m_unitActionsPanel);

		GameObject buttonsPanelGO = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ButtonsPanel").gameObject;
		ButtonsPanel = new ButtonsBattlePanel(buttonsPanelGO, m_clientBattle.ClientArmyView);
		ButtonsPanel.OnButtonClicked += OnButtonsPanelButtonClicked;
		m_panelManager.AddPanel(ButtonsPanel);

		GameObject unitInfoPanelGO = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "UnitInfoPanel").gameObject;
		m_unitInfoPanel = new UnitInfoBattlePanel(unitInfoPanelGO);
		m_unitInfoPanel.OnPowerIconClicked += OnUnitInfoPanelPowerIconClicked;
		m_panelManager.AddPanel(m_unitInfoPanel);

		GameObject powerInfoPanelGO = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "PowerInfoPanel").gameObject;
		m_powerInfoPanel = new PowerInfoBattlePanel(powerInfoPanelGO);
		m_panelManager.AddPanel(m_powerInfoPanel);

		m_clientBattle.CameraManager.State = BattleCameraManager.StateType.Main;
		// After hiding every panel, only the buttons panel is shown. The surrender button stays
		// hidden in the tutorial.
		m_panelManager.HideAllPanels();
		ButtonsPanel.Show(true);
		m_clientBattle.ShowSurrenderButton(!m_clientBattle.IsTutorial);
		m_timeTired = m_clientBattle.BattlefieldView.Model.Simulation.GlobalSettings.TimeToTired;
		
		// Contextual advisors are only considered in battles that are neither tutorial nor PvP.
		bool menuBattle = !m_clientBattle.IsTutorial && !m_clientBattle.IsPvP;
		m_checkClippedOrderContextualAdvisor = menuBattle && !PlayerPrefs.HasKey(ShownAdvisorForClippedOrderString);
		m_checkSurrenderContextualAdvisor = menuBattle && !PlayerPrefs.HasKey(ShownAdvisorForSurrenderString);
	}

	/// <summary>
	/// Destroys the icons listed here and the pulse icon together with its material copy.
	/// </summary>
	public override void Destroy()
	{
		GameObject.Destroy(m_selectedTroopIcon);
		GameObject.Destroy(m_selectedTroopRangeEnemyIcon);
		GameObject.Destroy(m_targetedPositionInvalidIcon);
		DestroyAnimEffectIcon();

		foreach (var icon in m_highlightSwapPositionIcons)
		GameObject.Destroy(icon.gameObject);
	}

	/// <summary>
	/// Fatigue messages and the Escape surrender toggle are skipped in the tutorial. The toggle
	/// also needs a non-iOS client and a visible surrender button.
	/// </summary>
	public override void Update(float deltaRealtime, float deltaGameTime)
	{
		if (!m_clientBattle.IsTutorial)
		{
			TiredMessage();
			if (!Client.IsIos && Input.GetKeyDown(KeyCode.Escape) && m_clientBattle.IsSurrenderButtonVisible)
			{
				m_clientBattle.ToggleSurrenderPanel();
			}
		}

		// Once anyone has surrendered, the remaining phase time is zeroed and only the base update
		// runs. Icons, panels, interaction and the simulation step are skipped.
		if (SurrenderClientID >= 0)
		{
			m_timeLeft = 0f;
			base.Update(deltaRealtime, deltaGameTime);
			m_clientBattle.BattlefieldView.SoldierEffectManager.DisableIconsGroup();
			return;
		}

		// Set rechargeable buttons progress
		foreach (Power power in m_clientBattle.ClientArmyModel.Powers)
		ButtonsPanel.SetPowerRechargeProgress(power.Type, (float)power.RechargeProgress);
		// Recharge bars are refreshed every frame for all powers and all artillery pieces.
		foreach (ArtilleryView artillery in m_clientBattle.ClientArmyView.Artilleries)
		ButtonsPanel.SetArtilleryRechargeProgress(artillery, (float)artillery.Model.ReloadProgress);

		// Selected troop icon
		if (SelectedTroop != null)
		{
			// The cast gives null for artillery, which has no range markers.
			UnitView unit = SelectedTroop as UnitView;
			// _RangeTime is reset each frame and only overwritten with the volley delay for ranged
			// units.
			m_selectedTroopIconProjector.material.SetFloat("_RangeTime", 0f);
			m_selectedTroopIconProjector.material.SetColor("_Color", m_clientBattle.IsFriendlyTroop(SelectedTroop) ?
				ClientBattle.BattleSettings.IconDefaultColorMy : ClientBattle.BattleSettings.IconDefaultColorEnemy);

			// Selected troop range icon
			if (unit != null && unit.Model.HasRangeAttack)
			{
				float time = (float)unit.Model.DelayToNextVolley;
				m_selectedTroopIconProjector.material.SetFloat("_RangeTime", time);

				// Friendly troops face +x and enemies -x in local battlefield space, before the
				// direction is passed through GlobalPosition.
				Vector3 dir = m_clientBattle.IsFriendlyTroop(SelectedTroop) ? new Vector3(1.0f, 0, 0) : new Vector3(-1.0f, 0, 0);
				dir = ClientBattle.Instance.BattlefieldView.GlobalPosition(dir);
				float range = (float)unit.Model.RangeRadius;

				// The crossbow marker tracks the enemies in the same row Y that can be fired at.
				// rangeFound resets to the full range for each such target and drops to that
				// target's distance when it is within range, so the last matching target wins. For
				// example, with range 30, targets at 40 then 20 give 20, while targets at 20 then
				// 40 give 30.
				if (unit.Model.IsRangeAttackCrossbow)
				{
					float rangeFound = range;

					foreach (UnitModel target in m_clientBattle.ClientArmyModel.EnemyArmy.EnabledAliveUnits)
					{
						if (unit.Model.CurrentState.Y == target.CurrentState.Y && unit.Model.CanRangeFireAt(target))
						{
							rangeFound = range;

							float distance = (float)(target.AliveCentrePosition - unit.Model.AliveCentrePosition).Magnitude;
							if (distance <= range)
								rangeFound = distance;
						}
					}

					if (rangeFound > 0.0f)
					{
						m_rangeMarkerIcon.SetActive(false);
						m_rangeMarkerCrossbowIcon.SetActive(true);
						m_rangeMarkerCrossbowIcon.transform.localPosition = SelectedTroop.CentrePosition
							+ ClientBattle.ProjectorOffset + dir * rangeFound;
						// Friendly crossbow markers face 90 degrees and enemy ones 270. Both are
						// turned a further 180 degrees when the local client is not client 0.
						int angle = m_clientBattle.IsFriendlyTroop(SelectedTroop) ? 90 : 270;
						if (ClientBattle.Instance.LocalClientID != 0)
						{
							angle += 180;
						}
						m_rangeMarkerCrossbowIcon.transform.localEulerAngles = new Vector3(90, angle, 0);
						m_rangeMarkerCrossbowIconProjector.material.SetColor("_Color", m_clientBattle.IsFriendlyTroop(SelectedTroop) ?
							ClientBattle.BattleSettings.IconDefaultColorMy : ClientBattle.BattleSettings.IconDefaultColorEnemy);
					}
					else
					{
						m_rangeMarkerIcon.SetActive(false);
						m_rangeMarkerCrossbowIcon.SetActive(false);
					}
				}
				else
				{
					m_rangeMarkerCrossbowIcon.SetActive(false);
					m_rangeMarkerIcon.SetActive(true);
					// The standard marker sits 13 units short of the full range along the facing,
					// for example 27 units out for a range of 40. Its angles are 45 and 225, with
					// the same 180-degree turn for client 1.
					m_rangeMarkerIcon.transform.localPosition = SelectedTroop.CentrePosition + ClientBattle.ProjectorOffset
						+ dir * (range - 13);
					int angle = m_clientBattle.IsFriendlyTroop(SelectedTroop) ? 45 : 225;
					if (ClientBattle.Instance.LocalClientID != 0)
					{
						angle += 180;
					}
					m_rangeMarkerIcon.transform.localEulerAngles = new Vector3(90, angle, 0);
					m_rangeMarkerIconProjector.material.SetColor("_Color", m_clientBattle.IsFriendlyTroop(SelectedTroop) ?
						ClientBattle.BattleSettings.IconDefaultColorMy : ClientBattle.BattleSettings.IconDefaultColorEnemy);
				}

				// An active WildShot skill hides the standard range marker.
				if (unit.Model.ActiveSkillType == SkillType.WildShot && unit.Model.HasActiveActiveSkill)
					m_rangeMarkerIcon.SetActive(false);
			}
			else
			{
				m_rangeMarkerIcon.SetActive(false);
				m_rangeMarkerCrossbowIcon.SetActive(false);
			}

			m_selectedTroopIcon.transform.localPosition = SelectedTroop.CentrePosition + ClientBattle.ProjectorOffset;

			// The selection drops when the troop dies, or when a friendly unit is charging and can
			// take a charge boost.
			if (!SelectedTroop.IsAlive || (SelectedTroop is UnitView && m_clientBattle.IsFriendlyTroop(SelectedTroop) &&
				(SelectedTroop as UnitView).Model.IsCharging && (SelectedTroop as UnitView).Model.CanChargeBoost))
				SelectTroop(null);
		}
		else
		{
			m_rangeMarkerIcon.SetActive(false);
			m_rangeMarkerCrossbowIcon.SetActive(false);
		}

		// The range-enemy icon sits on the selected unit's current ranged target. Its projector is
		// only taken over for the pulse below while a targeted troop exists.
		Projector rangeEnemyIconProjector = null;
		UnitModel unitContextualPanelTarget = null;
		if (SelectedTroop != null)
		{
			UnitView view = SelectedTroop as UnitView;
			if (view != null) unitContextualPanelTarget = view.Model.CurrentState.RangeEnemy;
		}
		m_selectedTroopRangeEnemyIcon.SetActive(unitContextualPanelTarget != null);
		if (unitContextualPanelTarget != null)
		{
			if (m_targetedTroop != null)
				rangeEnemyIconProjector = m_selectedTroopRangeEnemyIcon.GetComponent<Projector>();

			UnitView selectedView = m_clientBattle.BattlefieldView.GetUnit(unitContextualPanelTarget.UniqueID);
			m_selectedTroopRangeEnemyIcon.transform.localPosition = selectedView.CentrePosition + ClientBattle.ProjectorOffset;
		}

		// Panels
		m_panelManager.GetPanel<UnitActionsBattlePanel>().FramestepUpdate
			(SelectedTroop != null && m_clientBattle.IsFriendlyTroop(SelectedTroop) ? SelectedTroop : null);
		// Just one of the panels shows at a time: Troop or Power
		TroopView infoTroop = SelectedTroop != null ? SelectedTroop : m_lastClickedButtonsPanelTroop;
		// Only one info panel shows at a time. A clicked power wins, and the unit info panel gets
		// null.
		m_panelManager.GetPanel<UnitInfoBattlePanel>().FrameStepUpdate(m_lastClickedPower == null ? infoTroop : null);
		m_panelManager.GetPanel<PowerInfoBattlePanel>().FrameStepUpdate(m_lastClickedPower, m_lastClickedPowerArmy);

		// Selection/targeting animation
		if (m_targetingIconShowTimeLeft > 0.0f && m_animEffectIcon != null)
		{
			// While the range-enemy projector is in use, the pulse scales it and the separate
			// pulse icon is hidden. The size grows from the base to the base plus 0.55 over clock
			// 0 to 0.5, then shrinks back over 0.5 to 1; for example, at clock 0.25 or 0.75 the
			// size is the base plus 0.275.
			m_animSelectIconTime += Time.deltaTime * 5f;
			if (rangeEnemyIconProjector == null)
				rangeEnemyIconProjector = m_animEffectIcon.GetComponent<Projector>();
			else
				m_animEffectIcon.SetActive(false);
			if (m_animSelectIconTime < 0.5f)
				rangeEnemyIconProjector.orthographicSize = m_animSelectIconScale + m_animSelectIconTime * 2f * 0.55f;
			else
				rangeEnemyIconProjector.orthographicSize = m_animSelectIconScale +
					(1f - Mathf.Min(1f, (m_animSelectIconTime - 0.5f) * 2f)) * 0.55f;

			if (m_targetedTroop != null)
			{
				Vector3 targetPosition = m_targetedTroop.CentrePosition + ClientBattle.ProjectorOffset;
				m_animEffectIcon.transform.localPosition = targetPosition;
			}

			m_targetingIconShowTimeLeft -= deltaRealtime;
		}
		else
		{
			// When the pulse time runs out, the pulse icon, the invalid-position icon and the
			// followed troop are all cleared.
			DestroyAnimEffectIcon();
			m_targetedPositionInvalidIcon.SetActive(false);
			m_targetedTroop = null;
		}

		// Runs after the selection checks above, so the highlights reflect this frame's selection.
		UpdateCurrentInteraction();

		// BattleStage
		m_clientBattle.BattlefieldView.FramestepUpdate(m_timeLineJumpOccurred, m_clientBattle.CameraManager.Zoom);
		m_timeLineJumpOccurred = false;

		// Simulation
		if (m_clientBattle.IsPvP)
		{
			// PvP steps run OnPvPSimulationTimestep to apply queued orders. PvE passes a callback
			// that does nothing.
			m_clientBattle.Simulation.Update(OnPvPSimulationTimestep, true);
		}
		else
		{
			m_clientBattle.Simulation.Update(OnPvESimulationTimestep, false);

			bool playerWon;

			// The winner is checked only once and not while paused, for example while an advisor
			// is up. A player win maps to client 0, a loss to client 1.
			if (PvEVictoryTimestep < 0 && !m_simulation.Paused && m_simulation.Battlefield.DoWeHaveAWinner(out playerWon))
			{
				WinningClientID = playerWon ? 0 : 1;
				PvEVictoryTimestep = m_simulation.TimestepIndex;
				SurrenderClientID = -1;
				SendPvEOutcomeMessage = true;
				FinishBattlePhase();
			}
		}

		// Victory outcome wait a while until it is visible
		if (m_startVictoryDelay > 0.0f)
		{
			float oldDelay = m_startVictoryDelay;
			m_startVictoryDelay -= deltaRealtime;

			if (oldDelay > 2.0f && m_startVictoryDelay <= 2.0f)
			{
				m_outcomePanel.ShowOutcome(WinningClientID == m_clientBattle.LocalClientID);
				// Remove the icons if anything is left
				m_clientBattle.BattlefieldView.SoldierEffectManager.DisableIconsGroup();
			}

			if (m_startVictoryDelay <= 0.0f)
			{
				m_timeLeft = 0.0f;
			}
		}
		//Contextual Advisor
		if(m_checkSurrenderContextualAdvisor && m_clientBattle.ClientArmyModel.AliveUnits.Count == 1 &&
			m_clientBattle.EnemyArmyModel.AliveUnits.Count > 1)
		{
			ShowContextualAdvisor(BattleContextualAdvisorType.Surrender);
			PlayerPrefs.SetString(ShownAdvisorForSurrenderString, "Yes");
			PlayerPrefs.Save();
			m_checkSurrenderContextualAdvisor = false;
		}
		
		if (m_contextualAdvisor != null)
		{
			m_contextualAdvisor.Update(deltaRealtime);
			if (m_unitIndicator != null)
			{
				m_unitIndicator.Update();
			}
		}

		base.Update(deltaRealtime, deltaGameTime);
	}
	#endregion

	#region Public callback overrides
	/// <summary>
	/// StopRangeAttack clears the ranged target by issuing an order with a null target.
	/// StartActiveSkill only issues for units. The Selecting modes are only stored here;
	/// UpdateCurrentInteraction and OnFingerUp act on them.
	/// </summary>
	public void StartInteraction(ClientBattlePhaseInteractionType interaction)
	{
		switch (interaction)
		{
			case ClientBattlePhaseInteractionType.StopRangeAttack:
				IssueRangeAttackOrder(SelectedTroop as UnitView, null);
				m_unitActionsPanel.Deselect();
				break;
			case ClientBattlePhaseInteractionType.None:
				m_unitActionsPanel.Deselect();
				break;
			case ClientBattlePhaseInteractionType.StartActiveSkill:
				UnitView selectedUnit = SelectedTroop as UnitView;
				if (selectedUnit != null)
					IssueStartActiveSkillOrder(SelectedTroop.ID);
				m_unitActionsPanel.Deselect();
				break;
		}

		m_currentInteraction = interaction;
	}

	public void ShowMessage(LocalizedStringID messageID, float extraTime = 0)
	{
		m_clientBattle.ShowMessage(messageID, extraTime);
	}

	public void ClearSelection()
	{
		SelectTroop(null);
	}

	/// <summary>
	/// Forwards the button's UIButtonClick ID to any ButtonClickedEvent subscribers.
	/// </summary>
	public void OnButtonClicked(UIButton button)
	{
		if (ButtonClickedEvent != null)
		{
			ButtonClickedEvent.Invoke(button.GetComponent<UIButtonClick>().ID);
		}
	}

	/// <summary>
	/// A tap on a friendly unit that is charging and can be boosted issues the boost and plays its
	/// sound. It also sets m_ignoreFingerUp so that the release does not change the selection.
	/// </summary>
	private void OnFingerDownCharge(Vector2 v)
	{
		UnitView p1Unit, p2Unit;
		Ray ray = NGUIHelpers.ScreenPointToRay(v);
		m_clientBattle.BattlefieldView.GetHitUnits(ray, out p1Unit, out p2Unit);

		UnitView friendlyUnit = m_clientBattle.LocalClientID == 0 ? p1Unit : p2Unit;

		// if friendly unit
		if (friendlyUnit != null && ClickableTroopID != ClickableTroopIDAll)
		{
			// if specific unit, but not correct unit
			if (ClickableTroopID != friendlyUnit.ID)
				friendlyUnit = null;
		}
		
		// if inside a charging unit
		if (friendlyUnit != null && friendlyUnit.Model.IsCharging && friendlyUnit.Model.CanChargeBoost)
		{
			m_ignoreFingerUp = true;
			m_clientBattle.IssueChargeBoostOrder(friendlyUnit.ID);
			m_clientBattle.BattleSound.OnApplyCharge(friendlyUnit);
			if (TroopClickedEvent != null)
				TroopClickedEvent(friendlyUnit);
		}
	}

	/// <summary>
	/// Taps are swallowed while an advisor is visible, while taps are disabled, after a PvE end
	/// timestep above 0, or right after a charge boost. The boost flag is cleared here.
	/// </summary>
	public override void OnFingerUp(Vector2 v)
	{
		if (m_contextualAdvisor != null && m_contextualAdvisor.IsVisible)
		return;
		
		if (ClickableTroopID == -1 || PvEVictoryTimestep > 0 || m_ignoreFingerUp)
		{
			m_ignoreFingerUp = false;
			return;
		}

		UnitView p1Unit, p2Unit;
		Ray ray = NGUIHelpers.ScreenPointToRay(v);
		Vector3 hitPosition = m_clientBattle.BattlefieldView.GetHitUnits(ray, out p1Unit, out p2Unit);
		UnitView friendlyUnit = m_clientBattle.LocalClientID == 0 ? p1Unit : p2Unit;
		UnitView enemyUnit = m_clientBattle.LocalClientID == 0 ? p2Unit : p1Unit;

		ArtilleryView p1Artillery, p2Artillery;
		m_clientBattle.BattlefieldView.GetHitArtilleries(ray, out p1Artillery, out p2Artillery);
		ArtilleryView friendlyArtillery = m_clientBattle.LocalClientID == 0 ? p1Artillery : p2Artillery;
		ArtilleryView enemyArtillery = m_clientBattle.LocalClientID == 0 ? p2Artillery : p1Artillery;

		// Artillery takes precedence over a unit when the same ray hits both.
		TroopView tapedFriendlyTroop = friendlyArtillery != null ? friendlyArtillery : friendlyUnit;
		TroopView tapedEnemyTroop = enemyArtillery != null ? enemyArtillery : enemyUnit;

		// Under a clickable-troop restriction, non-matching troops are dropped. If neither side
		// matches, the tap is ignored completely and the interaction mode is kept.
		if (ClickableTroopID != ClickableTroopIDAll)
		{
			if (tapedFriendlyTroop != null && ClickableTroopID != tapedFriendlyTroop.ID)
				tapedFriendlyTroop = null;
			if (tapedEnemyTroop != null && ClickableTroopID != tapedEnemyTroop.ID)
				tapedEnemyTroop = null;
			if (tapedFriendlyTroop == null && tapedEnemyTroop == null)
				return;
		}

		switch (m_currentInteraction)
		{
			case ClientBattlePhaseInteractionType.SelectingPowerTarget:
				FinishSelectingPowerTargetInteraction(ButtonsPanel.SelectedButton.PowerType, tapedFriendlyTroop, tapedEnemyTroop, hitPosition);
				break;
			case ClientBattlePhaseInteractionType.SelectingArtilleryTarget:
				FinishSelectingArtilleryTargetInteraction(hitPosition);
				break;
			case ClientBattlePhaseInteractionType.SelectingRangeEnemy:
				if (tapedEnemyTroop is UnitView && tapedEnemyTroop.Highlight)
				{
					IssueRangeAttackOrder(SelectedTroop as UnitView, tapedEnemyTroop as UnitView);
					ShowTargetedTroopValidIcon(tapedEnemyTroop);
				}
				break;
			case ClientBattlePhaseInteractionType.SelectingTauntEnemy:
				if (tapedEnemyTroop is UnitView && tapedEnemyTroop.Highlight)
				{
					IssueTauntOrder(SelectedTroop as UnitView, tapedEnemyTroop as UnitView);
					ShowTargetedTroopValidIcon(tapedEnemyTroop);
				}
				break;
			case ClientBattlePhaseInteractionType.SelectingSwapSlot:
				FinishSelectingSwapSlotInteraction(tapedFriendlyTroop, hitPosition);
				break;
			// With no pending mode, tapping the selected troop where a troop of the other side is
			// also hit switches to that troop. Otherwise the friendly troop is preferred.
			default:
				if (SelectedTroop != null)
				{
					if (tapedFriendlyTroop == SelectedTroop && tapedEnemyTroop != null)
						SelectTroop(tapedEnemyTroop);
					else if (tapedEnemyTroop == SelectedTroop && tapedFriendlyTroop != null)
						SelectTroop(tapedFriendlyTroop);
					else
						SelectTroop(tapedFriendlyTroop != null ? tapedFriendlyTroop : tapedEnemyTroop);
				}
				else
					SelectTroop(tapedFriendlyTroop != null ? tapedFriendlyTroop : tapedEnemyTroop);
				break;
		}

		// Every handled tap returns to mode None and deselects the button, so each targeting mode
		// lasts a single tap.
		StartInteraction(ClientBattlePhaseInteractionType.None);
		ButtonsPanel.Deselect();

		TroopView tapedTroop = tapedFriendlyTroop != null ? tapedFriendlyTroop : tapedEnemyTroop;
		if (tapedTroop != null && TroopClickedEvent != null)
			TroopClickedEvent(tapedTroop);
	}

	/// <summary>
	/// Clearing the last-clicked button lets the info panel fall back to the selected troop. The
	/// charge check uses the current mouse or touch position.
	/// </summary>
	public override void OnFingerDown()
	{
		if (m_contextualAdvisor != null && m_contextualAdvisor.IsVisible)
		return;
		
		ClearLastButtonPanelButtonClicked();
		OnFingerDownCharge(Input.mousePosition);
	}

	public override void OnZoomButtonClicked()
	{
		ButtonsPanel.Deselect();
	}

	/// <summary>
	/// Each message body is read line by line. Types not handled here return false.
	/// </summary>
	public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
	{
		switch (messageType)
		{
			case BattleServerMessageType.BattleOrder:
				ProcessBattleOrderServerMessage(reader);
				break;
			case BattleServerMessageType.StartVictory:
				// StartVictory lines are, in order, the winner, the surrendering client, and the
				// serialized experience.
				WinningClientID = int.Parse("" + reader.ReadLine());
				SurrenderClientID = int.Parse("" + reader.ReadLine());
				SendPvEOutcomeMessage = false;
				Experience = ArmyExperience.Deserialize(reader.ReadLine());
				FinishBattlePhase();
				break;
			case BattleServerMessageType.TimeSync:
				int serverTimeStamp = int.Parse("" + reader.ReadLine());
				SyncSimulationToServer(serverTimeStamp);
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// In PvP only a request is sent, and the outcome comes back through StartVictory. In PvE the
	/// other client wins at once; for example, local 0 gives winner 1.
	/// </summary>
	public override void OnSurrenderPanelAction(bool surrendered)
	{
		if (!surrendered)
			return;

		if (m_clientBattle.IsPvP)
		{
			m_clientBattle.SendClientMessageASAP(BattleClientMessageType.Surrender.ToString());
		}
		else
		{
			SurrenderClientID = m_clientBattle.LocalClientID;
			WinningClientID = 1 - m_clientBattle.LocalClientID;
			PvEVictoryTimestep = m_simulation.TimestepIndex;
			SendPvEOutcomeMessage = true;
			FinishBattlePhase();
		}
	}

	/// <summary>
	/// The camera finish runs only when the battle was not surrendered.
	/// </summary>
	protected override void OnPhaseDurationEnded()
	{
		if (SurrenderClientID < 0)
			m_clientBattle.CameraManager.Finish();
		
		base.OnPhaseDurationEnded();
	}
	#endregion

	#region Contextual Advisor
	/// <summary>
	/// Hides the buttons and unit actions panels, pauses the battle and shows page 0. The advisor
	/// and the unit indicator are created on first use and reused afterwards.
	/// </summary>
	private void ShowContextualAdvisor(BattleContextualAdvisorType advisorType, UnitView targetUnit = null)
	{
		ButtonsPanel.Show(false);
		m_unitActionsPanel.Show(false);
		m_clientBattle.Pause(true);
		
		if (m_contextualAdvisor == null)
		{
			m_contextualAdvisor = new BattleAdvisor(OnContextualAdvisorButtonClicked, false);
		}
		switch (advisorType)
		{
			case BattleContextualAdvisorType.ClippedOrder:
			{
				m_clientBattle.ShowSurrenderButton(false);
				m_contextualAdvisorStringIDs = ms_clippedOrderContextualAdvisorStringIDs;
				if (m_unitIndicator == null)
				{
					m_unitIndicator = new UnitIndicator();
				}
				m_unitIndicator.FocusUnit = targetUnit;
				m_unitIndicator.Show(false, true);
				break;
			}
			case BattleContextualAdvisorType.Surrender:
			{
				m_contextualAdvisorStringIDs = ms_surrenderContextualAdvisorStringIDs;
				m_clientBattle.FlashSurrenderButton(true);
				break;
			}
		}

		m_contextualAdvisorStringIndex = 0;
		m_contextualAdvisor.Show(BattleAdvisor.ShowType.Big, m_contextualAdvisorStringIDs[0]);
	}
	
	/// <summary>
	/// FinishBattlePhase passes false, so the panels, the surrender button and the unit indicator
	/// stay hidden at the end of the battle.
	/// </summary>
	private void HideContextualAdvisor(bool tryToShowOtherPanels = true)
	{
		m_clientBattle.FlashSurrenderButton(false);
		if (m_unitIndicator != null && tryToShowOtherPanels)
		{
			m_unitIndicator.Show(false, false);
		}
		
		if (m_contextualAdvisor != null)
		{
			m_contextualAdvisor.Hide();
		}
		m_clientBattle.Pause(false);

		if (tryToShowOtherPanels)
		{
			ButtonsPanel.Show(true);
			m_unitActionsPanel.Show(true);
			m_clientBattle.ShowSurrenderButton(!m_clientBattle.IsTutorial);
		}
	}

	/// <summary>
	/// Each advisor button click shows the next page. A click past the last page hides the advisor
	/// and unpauses the battle.
	/// </summary>
	private void OnContextualAdvisorButtonClicked(BattleAdvisor.ShowType showtype)
	{
		m_contextualAdvisorStringIndex++;
		if (m_contextualAdvisorStringIndex < m_contextualAdvisorStringIDs.Length)
		{
			m_contextualAdvisor.Show(BattleAdvisor.ShowType.Big, m_contextualAdvisorStringIDs[m_contextualAdvisorStringIndex]);
		}
		else
		{
			HideContextualAdvisor();
		}
	}
	#endregion

	#region Ask & run commands
	private void FinishSelectingArtilleryTargetInteraction(Vector3 hitPosition)
	{
		ArtilleryView artilleryView = ButtonsPanel.SelectedButton.Artillery;
		Vector2D hitPosition2D = new Vector2D((Fixed32)hitPosition.x, (Fixed32)hitPosition.z);
		if (!m_simulation.Battlefield.IsInside(hitPosition2D))
		{
			m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_ArtilleryTargetOutOfRange);
		}
		else
		{
			Fixed32 forwardX = m_clientBattle.ClientArmyModel.ForwardX;
			if (forwardX * hitPosition2D.x > forwardX * m_clientBattle.ClientArmyModel.CurrentState.FrontLinePositionX)
			{
				m_clientBattle.IssueFireArtilleryOrder(artilleryView.ID, hitPosition2D);
				m_clientBattle.BattleSound.OnApplyFireArtillery(artilleryView.Type);
			}
			else
			{
				ShowTargetedPositionInvalidIcon(hitPosition);
			}
		}
	}

	private void FinishSelectingSwapSlotInteraction(TroopView friendlyTroop, Vector3 hitPosition)
	{
		// This runs only while a troop is selected in SelectingSwapSlot. The cast assumes the
		// selected troop is a unit.
		UnitView unit = SelectedTroop as UnitView;
		Vector3 targetPosition = Vector3.zero;
		// The target defaults to the unit's own slot. When no neighbour is hit, CanChangeSlotTo
		// decides on that slot.
		int targetX = unit.Model.CurrentState.X, targetY = unit.Model.CurrentState.Y;

		// Clicking directly on a friendly unit
		if (friendlyTroop is UnitView)
		{
			var friendlyUnit = friendlyTroop as UnitView;
			targetX = friendlyUnit.Model.CurrentState.X;
			targetY = friendlyUnit.Model.CurrentState.Y;
			targetPosition = friendlyTroop.GetSlotPosition(0, 0, m_simulation.GlobalSettings);
		}
		// Or clicking on empty spot next to the unit's position
		else
		{
			// Neighbours are tested in the order below, down, left, right. The first slot within
			// half a unit spacing of the hit point wins.
			float minDistanceForSwap = 0.5f * m_simulation.GlobalSettings.UnitDistanceX;
			Vector3 hitPosition3 = new Vector3(hitPosition.x, 0, hitPosition.z);
			if ((SelectedTroop.GetSlotPosition(0, -1, m_simulation.GlobalSettings) - hitPosition3).magnitude < minDistanceForSwap)
			{
				targetPosition = SelectedTroop.GetSlotPosition(0, -1, m_simulation.GlobalSettings);
				--targetY;
			}
			else if ((SelectedTroop.GetSlotPosition(0, +1, m_simulation.GlobalSettings) - hitPosition3).magnitude <
				minDistanceForSwap)
			{
				targetPosition = SelectedTroop.GetSlotPosition(0, +1, m_simulation.GlobalSettings);
				++targetY;
			}
			else if ((SelectedTroop.GetSlotPosition(-1, 0, m_simulation.GlobalSettings) - hitPosition3).magnitude <
				minDistanceForSwap)
			{
				targetPosition = SelectedTroop.GetSlotPosition(-1, 0, m_simulation.GlobalSettings);
				--targetX;
			}
			else if ((SelectedTroop.GetSlotPosition(+1, 0, m_simulation.GlobalSettings) - hitPosition3).magnitude <
				minDistanceForSwap)
			{
				targetPosition = SelectedTroop.GetSlotPosition(+1, 0, m_simulation.GlobalSettings);
				++targetX;
			}
		}

		if (unit.Model.CanChangeSlotTo(targetX, targetY))
		{
			ShowSwappingTroopValidIcon(targetPosition);
			m_clientBattle.IssueChangeSlotOrder(SelectedTroop.ID, targetX, targetY);
			m_clientBattle.BattleSound.OnApplySlotChange(unit);
		}
	}

	/// <summary>
	/// Targets need Highlight, which UpdateCurrentInteraction sets for the valid ones. A friendly
	/// target is preferred over an enemy hit by the same tap.
	/// </summary>
	private void FinishSelectingPowerTargetInteraction(PowerType selectedPowerType, TroopView friendlyTroop, TroopView enemyTroop, Vector3 hitPosition)
	{
		UnitView targetUnit = null;
		// Check if the friendly unit is a valid target
		if (friendlyTroop != null && friendlyTroop.Highlight)
		{
			UnitView friendlyUnit = friendlyTroop as UnitView;
			if (friendlyUnit.Army.Model.CanApplyPower(selectedPowerType, friendlyUnit.Model))
				targetUnit = friendlyUnit;
		}
		// Check if the enemy unit is a valid target
		if (targetUnit == null && enemyTroop != null && enemyTroop.Highlight)
		{
			UnitView enemyUnit = enemyTroop as UnitView;
			if (m_clientBattle.ClientArmyModel.CanApplyPower(selectedPowerType, enemyUnit.Model))
				targetUnit = enemyUnit;
		}
		// If a valid unit was tapped, apply the power
		if (targetUnit != null)
		{
			// The clipped-order advisor appears once when a power lands on a friendly unit that
			// already has an active skill or power. The order is still issued after it.
			if (m_checkClippedOrderContextualAdvisor && m_clientBattle.IsFriendlyTroop(targetUnit) &&
				(targetUnit.Model.HasActiveActiveSkill || targetUnit.Model.ActivePowerType != PowerType.None))
			{

				ShowContextualAdvisor(BattleContextualAdvisorType.ClippedOrder, targetUnit);
				PlayerPrefs.SetString(ShownAdvisorForClippedOrderString, "Yes");
				PlayerPrefs.Save();
				m_checkClippedOrderContextualAdvisor = false;
			}

			m_clientBattle.IssueApplyPowerOrder(selectedPowerType, targetUnit.ID);
			ShowTargetedTroopValidIcon(targetUnit);
			m_clientBattle.BattleSound.OnApplyPower(selectedPowerType);
		}
	}

	/// <summary>
	/// Clears the selection, icons, highlights and panels, drops the queued orders and removes the
	/// AI players. When someone surrendered, it then plays the matching army behaviour.
	/// </summary>
	private void FinishBattlePhase()
	{
		// Delay before ending battle, because of complex victory particle system
		m_startVictoryDelay = 5;

		// Watch out, this is before outcome appears itself, it is a bit anticipating
		m_clientBattle.BattleSound.BattleEnded(WinningClientID == m_clientBattle.LocalClientID);

		if (m_clientBattle.IsSurrenderPanelVisible)
			m_clientBattle.ToggleSurrenderPanel();

		m_clientBattle.ShowSurrenderButton(false);

		SelectTroop(null);
		m_targetedPositionInvalidIcon.SetActive(false);
		DestroyAnimEffectIcon();
		ClearAllHighlights();
		HideContextualAdvisor(false);
		m_panelManager.HideAllPanels();

		m_storedFutureOrders.Clear();
		m_simulation.DestroyAllAIPlayers();

		// Surrender should show army behaving accordingly to the outcome (running, idle)
		if (SurrenderClientID >= 0)
		{
			if (SurrenderClientID == m_clientBattle.LocalClientID)
			{
				m_clientBattle.ClientArmyModel.Surrendered();
				m_clientBattle.EnemyArmyModel.EnemySurrendered();
			}
			else
			{
				m_clientBattle.ClientArmyModel.EnemySurrendered();
				m_clientBattle.EnemyArmyModel.Surrendered();
			}
		}
	}

	private void IssueRangeAttackOrder(UnitView sourceUnit, UnitView targetUnit)
	{
		m_clientBattle.IssueRangeAttackOrder(sourceUnit, targetUnit);
		m_clientBattle.BattleSound.OnApplyRangedAttackOrder(sourceUnit);
	}

	private void IssueStartActiveSkillOrder(int unitID)
	{
		m_clientBattle.IssueStartActiveSkillOrder(unitID);
	}

	private void IssueTauntOrder(UnitView sourceUnit, UnitView targetUnit)
	{
		m_clientBattle.IssueTauntOrder(sourceUnit, targetUnit);
		m_clientBattle.BattleSound.OnApplyTauntOrder(sourceUnit);
	}
	#endregion

	#region Simulation
	/// <summary>
	/// Queued orders run only while the head's timestamp equals the current timestep. State is
	/// saved every PvpSaveStateTimesteps steps; for example, with 10 it saves at 0, 10, 20 and so
	/// on.
	/// </summary>
	private void OnPvPSimulationTimestep()
	{
		// Execute orders, but only those dated for the current timestep
		while (m_storedFutureOrders.Count > 0)
		{
			BattleOrder order = m_storedFutureOrders.Peek();
			if (order.TimeStamp != m_simulation.TimestepIndex)
				break;
			m_simulation.ExecuteOrder(order.Description, order.LeftSide, true);
			m_storedFutureOrders.Dequeue();
		}

		// Tick states
		if (m_simulation.TimestepIndex != m_lastStoredStateTimestamp &&
			m_simulation.TimestepIndex % ClientBattle.BattleSettings.PvpSaveStateTimesteps == 0)
		{
			m_simulation.SaveState();
			m_lastStoredStateTimestamp = m_simulation.TimestepIndex;
		}
	}
	
	private void OnPvESimulationTimestep()
	{
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// The clicked power, army and artillery are recorded even while recharging, so the info panel
	/// updates. Only enabled, selected buttons go further: Overwhelm applies at once, other powers
	/// start power targeting, and artillery starts artillery targeting.
	/// </summary>
	private void OnButtonsPanelButtonClicked(ButtonsBattlePanelButton button)
	{
		PowerType selectedPowerType = button.PowerType;
		ArtilleryView selectedArtilleryView = button.Artillery;

		bool isRecharging = button.RechargeProgress < 1f;

		m_lastClickedPower = m_clientBattle.ClientArmyModel.GetPower(selectedPowerType);
		m_lastClickedPowerArmy = m_clientBattle.ClientArmyView;
		m_lastClickedButtonsPanelTroop = selectedArtilleryView;

		// A power that needs a target, or an artillery button (no power), drops the current troop
		// selection.
		if (m_lastClickedPower == null || PowerNeedsTarget(m_lastClickedPower.Type))
			SelectTroop(null);
		m_clientBattle.DeselectZoomButton();
		StartInteraction(ClientBattlePhaseInteractionType.None);

		if (isRecharging)
			return;

		if (button.IsEnabled)
		{
			if (button.Selected)
			{
				if (m_lastClickedPower != null && !PowerNeedsTarget(m_lastClickedPower.Type))
				{
					m_clientBattle.IssueApplyPowerOrder(selectedPowerType);
					ButtonsPanel.Deselect();
					m_clientBattle.BattleSound.OnApplyPower(m_lastClickedPower.Type);
				}
				else
					StartInteraction(m_lastClickedPower != null ?
						ClientBattlePhaseInteractionType.SelectingPowerTarget
						: ClientBattlePhaseInteractionType.SelectingArtilleryTarget);

				if (selectedPowerType != PowerType.None)
					m_clientBattle.BattleSound.OnSelectPower();
				else
					m_clientBattle.BattleSound.OnSelectArtillery(selectedArtilleryView.Model.Type);
			}
		}
		else
		{
			LocalizedStringID localizedMessageID = LocalizedStringID.None;
			// Artillery buttons pass LocalizedStringID.None. Only power buttons get the
			// can't-apply message.
			if (button.PowerType != PowerType.None)
				localizedMessageID = LocalizedStringID.Battle_Message_CantApplyOrder;
			ShowMessage(localizedMessageID);
		}
	}

	/// <summary>
	/// Overwhelm is the only power applied without choosing a target.
	/// </summary>
	private static bool PowerNeedsTarget(PowerType powerType)
	{
		return powerType != PowerType.Overwhelm;
	}

	/// <summary>
	/// Hides all swap icons and resets their count, then clears Highlight on every unit of both
	/// armies.
	/// </summary>
	private void ClearAllHighlights()
	{
		foreach (GameObject swapIcon in m_highlightSwapPositionIcons)
			swapIcon.SetActive(false);
		m_highlightSwapPositionIconsActiveCount = 0;
		foreach (UnitModel unit in m_clientBattle.ClientArmyModel.Units)
			m_clientBattle.ClientArmyView.GetUnit(unit.UniqueID).Highlight = false;
		foreach (UnitModel unit in m_clientBattle.ClientArmyModel.EnemyArmy.Units)
			m_clientBattle.EnemyArmyView.GetUnit(unit.UniqueID).Highlight = false;
	}

	/// <summary>
	/// The highlights are rebuilt from scratch every frame. If the mode finds no valid target, it
	/// falls back to None and the button is deselected; Scout and artillery targeting always count
	/// as having targets.
	/// </summary>
	private void UpdateCurrentInteraction()
	{
		ClearAllHighlights();

		UnitView unit = SelectedTroop as UnitView;
		bool hasHighlights = false;

		// Mark highlighted valid targets for interaction
		switch (m_currentInteraction)
		{
			case ClientBattlePhaseInteractionType.SelectingPowerTarget:
				foreach (UnitModel target in m_clientBattle.ClientArmyModel.EnabledAliveUnits)
				{
					if (m_clientBattle.ClientArmyModel.CanApplyPower(ButtonsPanel.SelectedButton.PowerType, target))
					{
						m_clientBattle.ClientArmyView.GetUnit(target.UniqueID).Highlight = true;
						hasHighlights = true;
					}
				}

				foreach (UnitModel target in m_clientBattle.ClientArmyModel.EnemyArmy.EnabledAliveUnits)
				{
					if (m_clientBattle.ClientArmyModel.CanApplyPower(ButtonsPanel.SelectedButton.PowerType, target))
					{
						m_clientBattle.EnemyArmyView.GetUnit(target.UniqueID).Highlight = true;
						hasHighlights = true;
					}
				}
				if (ButtonsPanel.SelectedButton.PowerType == PowerType.Scout)
					hasHighlights = true; // free map, there are always interesting targets
				break;

			case ClientBattlePhaseInteractionType.SelectingRangeEnemy:
				foreach (UnitModel target in m_clientBattle.ClientArmyModel.EnemyArmy.EnabledAliveUnits)
				{
					if (target != unit.Model.CurrentState.RangeEnemy && unit.Model.CanRangeTarget(target))
					{
						m_clientBattle.EnemyArmyView.GetUnit(target.UniqueID).Highlight = true;
						hasHighlights = true;
					}
				}
				break;
			case ClientBattlePhaseInteractionType.SelectingTauntEnemy:
				foreach (UnitModel target in m_clientBattle.ClientArmyModel.EnemyArmy.EnabledAliveUnits)
				{
					if (unit.Model.CanTaunt(target))
					{
						m_clientBattle.EnemyArmyView.GetUnit(target.UniqueID).Highlight = true;
						hasHighlights = true;
					}
				}
				break;

			case ClientBattlePhaseInteractionType.SelectingArtilleryTarget:
				hasHighlights = true;
				break;

			case ClientBattlePhaseInteractionType.SelectingSwapSlot:
				// The four neighbour checks match the at most four icons in
				// m_highlightSwapPositionIcons.
				int curX = unit.Model.CurrentState.X, curY = unit.Model.CurrentState.Y;
				// always the result of drag+drop (not a single tap), so swapping with an ally has already been handled.
				// only empty spots are left to check.
				if (unit.Model.CanChangeSlotTo(curX, curY + 1))
				{
					HighlightSelectedUnitSwapPosition(0, +1);
					hasHighlights = true;
				}
				if (unit.Model.CanChangeSlotTo(curX, curY - 1))
				{
					HighlightSelectedUnitSwapPosition(0, -1);
					hasHighlights = true;
				}
				if (unit.Model.CanChangeSlotTo(curX - 1, curY))
				{
					HighlightSelectedUnitSwapPosition(-1, 0);
					hasHighlights = true;
				}
				if (unit.Model.CanChangeSlotTo(curX + 1, curY))
				{
					HighlightSelectedUnitSwapPosition(+1, 0);
					hasHighlights = true;
				}
				break;
		}

		// if no highlights, go back to NONE interaction
		if (!hasHighlights)
		{
			StartInteraction(ClientBattlePhaseInteractionType.None);
			ButtonsPanel.Deselect();
		}
	}

	/// <summary>
	/// Takes the next free icon and advances the count. Each frame has at most four calls because
	/// ClearAllHighlights runs first.
	/// </summary>
	private void HighlightSelectedUnitSwapPosition(int slotDx, int slotDy)
	{
		GameObject swapPositionIcon = m_highlightSwapPositionIcons[m_highlightSwapPositionIconsActiveCount++];
		swapPositionIcon.transform.localPosition = SelectedTroop.GetSlotPosition(slotDx, slotDy, m_simulation.GlobalSettings)
			+ ClientBattle.ProjectorOffset;
		swapPositionIcon.SetActive(true);
	}

	/// <summary>
	/// The selection sound plays only on an actual change. Selecting always resets the interaction
	/// mode to None.
	/// </summary>
	private void SelectTroop(TroopView troop)
	{
		if (SelectedTroop != troop) m_clientBattle.BattleSound.OnSelectUnit(troop);
		SelectedTroop = troop;
		m_selectedTroopIcon.SetActive(troop != null);
		m_currentInteraction = ClientBattlePhaseInteractionType.None;
	}

	/// <summary>
	/// Clears the selection and the button info, then shows the power info for the unit's active
	/// power.
	/// </summary>
	private void OnUnitInfoPanelPowerIconClicked(UnitView unit)
	{
		SelectTroop(null);
		ClearLastButtonPanelButtonClicked();
		m_panelManager.GetPanel<UnitInfoBattlePanel>().Hide();
		m_lastClickedPower = unit.Army.Model.GetPower(unit.Model.CurrentState.ActivePowerType);
		m_lastClickedPowerArmy = unit.Army;
	}
	#endregion

	#region Icon sprites management
	/// <summary>
	/// Icons start inactive under UI3DGroup and are switched on as needed.
	/// </summary>
	private static GameObject CreateIcon(GameObject iconPrefab)
	{
		GameObject icon = UnityEngine.Object.Instantiate(iconPrefab);
		icon.transform.parent = ClientBattle.UI3DGroup.transform;
		icon.SetActive(false);
		return icon;
	}

	private void ShowTargetedPositionInvalidIcon(Vector3 targetPosition)
	{
		SetAnimEffectIcon(ClientBattle.BattleSettings.TargetedPositionInvalidPrefab, targetPosition, null);
	}

	private void ShowTargetedTroopValidIcon(TroopView unit)
	{
		// The position is zero because Update moves the pulse onto the followed troop each frame.
		SetAnimEffectIcon(ClientBattle.BattleSettings.TargetedUnitValidIconPrefab, Vector3.zero, unit);
	}

	private void ShowSwappingTroopValidIcon(Vector3 positionSlot)
	{
		// highlighted unit icon shows with single-time only effect
		SetAnimEffectIcon(ClientBattle.BattleSettings.HighlightedUnitIconPrefab, positionSlot, null);
	}

	/// <summary>
	/// Only one pulse icon exists at a time; the previous one is destroyed first. The pulse
	/// restarts with 1 real second and a fresh material copy.
	/// </summary>
	private void SetAnimEffectIcon(GameObject prefab, Vector3 position, TroopView targetTroop)
	{
		DestroyAnimEffectIcon();
		m_animEffectIcon = UnityEngine.Object.Instantiate(prefab);
		m_animEffectIcon.transform.parent = ClientBattle.UI3DGroup.transform;
		m_animEffectIcon.SetActive(true);
		m_animEffectIcon.transform.localPosition = position + ClientBattle.ProjectorOffset;
		m_animEffectIcon.GetComponent<Projector>().material =
			UnityEngine.Object.Instantiate(m_animEffectIcon.GetComponent<Projector>().material);
		m_animSelectIconScale = m_animEffectIcon.GetComponent<Projector>().orthographicSize;
		m_targetingIconShowTimeLeft = 1;
		m_animSelectIconTime = 0f;
		m_targetedTroop = targetTroop;
	}
	#endregion

	private void ClearLastButtonPanelButtonClicked()
	{
		m_lastClickedPower = null;
		m_lastClickedPowerArmy = null;
		m_lastClickedButtonsPanelTroop = null;
	}

	/// <summary>
	/// A BattleOrder message is four lines: client ID, timestamp, left-side flag, and order
	/// description. An order older than the current timestep is replayed at once and flags a
	/// timeline jump; others are queued.
	/// </summary>
	private void ProcessBattleOrderServerMessage(TextReader reader)
	{
		int clientId = int.Parse("" + reader.ReadLine());
		int timestamp = int.Parse("" + reader.ReadLine());
		BattleOrder order = new BattleOrder() {
			LeftSide = bool.Parse("" + reader.ReadLine()),
			TimeStamp = timestamp,
			Description = reader.ReadLine()
		};

		if (timestamp < m_simulation.TimestepIndex)
		{
			m_simulation.ProcessPastOrder(order);
			m_timeLineJumpOccurred = true;
		}
		else
		{
			m_storedFutureOrders.Enqueue(order);
		}
	}

	/// <summary>
	/// Only moves forward. The simulation runs up to the server timestep with the PvP callback, so
	/// queued orders still fire on their timesteps.
	/// </summary>
	private void SyncSimulationToServer(int timestepIndexFromServer)
	{
		if (timestepIndexFromServer > m_simulation.TimestepIndex)
		{
			m_simulation.Update(timestepIndexFromServer, OnPvPSimulationTimestep);
		}
	}

	private void DestroyAnimEffectIcon()
	{
		if (m_animEffectIcon != null)
		{
			// The material copy made in SetAnimEffectIcon is destroyed together with the icon.
			UnityEngine.Object.Destroy(m_animEffectIcon.GetComponent<Projector>().material);
			UnityEngine.Object.Destroy(m_animEffectIcon);
			m_animEffectIcon = null;
		}
	}

	private void TiredMessage()
	{
		BattlefieldModel battlefield = m_clientBattle.BattlefieldView.Model;
		// Elapsed game time is the timestep count multiplied by the timestep length. The first
		// crossing shows "tired"; every later crossing shows "exhausted".
		Fixed32 currentTime = (Fixed32)battlefield.Simulation.TimestepIndex * battlefield.Simulation.GlobalSettings.TimestepAsFixed32;
		if (currentTime > (Fixed32)m_timeTired)
		{
			if (m_timeTired == battlefield.Simulation.GlobalSettings.TimeToTired)
			{
				ShowMessage(LocalizedStringID.Battle_Tired, 3.5f);
			}
			else
			{
				ShowMessage(LocalizedStringID.Battle_Exhausted, 3.5f);
			}
			m_timeTired += m_clientBattle.BattlefieldView.Model.Simulation.GlobalSettings.TimeToTired;
		}
	}
}
}
