/*
 * Runs a scripted battle tutorial as a linear state machine over the Step enum. Each StartNextStep
 * call moves to the next enum value, hides the advisor and performs that step's actions. A step
 * ends in one of three ways: the advisor's confirm button, a click on the expected troop or button
 * reported by the battle phase's events, or a simulation timestep target set by Sleep and checked
 * in Update. The first step holds the armies and turns off AI, zoom and keyboard, and End gives
 * them back. CurrentPhase must be given a ClientBattleBattlePhase before the first Update, because
 * the first step uses it.
 */
namespace KingdomsClient
{
    using System;
    using UnityEngine;
    using KingdomsBattle;

    public class BattleTutorial
    {
        /// <summary>
        /// Member order is the script: StartNextStep increments the value, so inserting, removing
        /// or reordering members changes which actions run next. Start must stay first, as the zero
        /// default, and End must stay last.
        /// </summary>
        private enum Step
        {
            Start,
            Advisor1,
            Advisor3,
            IndicatePlunderers,
            Advisor5,
            SelectSwordsmen,
            ClickSwapButton,
            TargetLevies,
            WaitForSwap,
            Advisor9,
            Advisor19,
            StartMarch,
            Advisor20,
            ChargeLevies1,
            WaitForLevies2,
            ChargeLevies2,
            WatchChargeEffect,
            Advisor24,
            IndicateHunters,
            IndicateMarauders,
            SelectHunters,
            ClickStartRangeButton,
            RangeTargetMarauders,
            Advisor15,
            ClickTakeAimButton,
            TargetHunters,
            WaitForHuntersEffect,
            Advisor18,
            IndicateSwordsmen, // Taunt
            IndicatePoachers, // Taunt
            SelectSwordsmen2, // Taunt
            ClickTauntButton,
            SelectPoachers, // Taunt
            WaitForTaunt,
            AdvisorTaunt6,
            Advisor25,
            End
        }

        /// <summary>
        /// Seconds of real time before a big advisor appears; small advisors appear at once.
        /// </summary>
        private const float DefaultAdvisorShowDelay = 0.5f;

        private readonly ClientBattle m_clientBattle;
        private readonly BattleAdvisor m_advisor;
        private readonly BattlefieldView m_battlefield;
        private readonly BattleCameraManager m_cameraManager;
        private readonly UnitIndicator m_unitIndicator;
        private readonly Vector3 m_viewDirection;

        /// <summary>
        /// Unique IDs of the units the tutorial points at, each read once in the constructor.
        /// </summary>
        private readonly int m_plunderersUnitID;
        private readonly int m_swordsmenUnitID;
        private readonly int m_levies1UnitID;
        private readonly int m_levies2UnitID;
        private readonly int m_hunters1UnitID;
        private readonly int m_maraudersUnitID;
        private readonly int m_poachersUnitID;

        private Step m_currentStep;
        /// <summary>
        /// Button ID whose click advances the tutorial, or -1 while no button click is awaited.
        /// </summary>
        private int m_waitForClickedButtonID;
        private ClientBattleBattlePhase m_battlePhase;

        /// <summary>
        /// Simulation timestep index that Update waits for before advancing; -1 means no Sleep is
        /// pending, which is why Update only acts on a positive value.
        /// </summary>
        private float m_waitSimulationStep;

        public BattleTutorial(ClientBattle clientBattle, BattlefieldView battlefield, BattleCameraManager cameraManager)
        {
            m_clientBattle = clientBattle;
            m_advisor = new BattleAdvisor(OnAdvisorButtonClicked, true);
            m_unitIndicator = new UnitIndicator();
            m_battlefield = battlefield;
            m_cameraManager = cameraManager;
            m_waitForClickedButtonID = -1;
            m_waitSimulationStep = -1.0f;

            // Horizontal camera facing: the forward vector with its height removed, rescaled to
            // unit length.
            m_viewDirection = m_cameraManager.Camera.transform.forward;
            m_viewDirection.y = 0.0f;
            m_viewDirection = m_viewDirection.normalized;

            // Units are taken from fixed GetUnit slots of the left and right army models, so the
            // battle has to be set up with the expected units in those slots.
            m_levies1UnitID = m_battlefield.LeftArmy.Model.GetUnit(0, 2).UniqueID;
            m_levies2UnitID = m_battlefield.LeftArmy.Model.GetUnit(0, 0).UniqueID;
            m_swordsmenUnitID = m_battlefield.LeftArmy.Model.GetUnit(0, 1).UniqueID;
            m_hunters1UnitID = m_battlefield.LeftArmy.Model.GetUnit(1, 2).UniqueID;
            m_plunderersUnitID = m_battlefield.RightArmy.Model.GetUnit(0, 1).UniqueID;
            m_maraudersUnitID = m_battlefield.RightArmy.Model.GetUnit(1, 1).UniqueID;
            m_poachersUnitID = m_battlefield.RightArmy.Model.GetUnit(2, 1).UniqueID;
        }

        public UnitView IndicatedUnit { get; private set; }

        /// <summary>
        /// Subscribes to troop and button clicks of a battle phase; any other phase type leaves
        /// m_battlePhase null, and the steps that touch the phase need it set.
        /// </summary>
        public ClientBattlePhase CurrentPhase
        {
            set
            {
                m_battlePhase = null;
                
                if (value is ClientBattleBattlePhase)
                {
                    m_battlePhase = value as ClientBattleBattlePhase;
                    m_battlePhase.TroopClickedEvent += OnTroopClicked;
                    m_battlePhase.ButtonClickedEvent += OnButtonClicked;
                }
            }
        }

        public void Update(float deltaRealtime)
        {
            // Once End is reached the tutorial does nothing further.
            if (m_currentStep == Step.End)
            {
                return;
            }

            // The first Update moves from Start to Advisor1.
            if (m_currentStep == Step.Start)
            {
                StartNextStep();
            }

            m_advisor.Update(deltaRealtime);

            // While a Sleep target is pending, the early return also skips the unit indicator
            // update until the simulation reaches the target.
            if (m_waitSimulationStep > 0.0f)
            {
                if (m_waitSimulationStep > m_battlefield.Model.Simulation.TimestepIndex)
                {
                    // Don't start the next step until the simulation has got here
                    return;
                }
                m_waitSimulationStep = -1.0f;

                StartNextStep();
            }

            m_unitIndicator.Update();
        }

        /// <summary>
        /// Any click of the advisor's confirm button advances, whichever panel showed it.
        /// </summary>
        private void OnAdvisorButtonClicked(BattleAdvisor.ShowType showtype)
        {
            StartNextStep();
        }

        private void StartNextStep()
        {
            // Stops the previous step's advice audio before the next one begins.
            SoundEngine.StopAdvice();

            m_currentStep++;
            // Hides the advisor before the step shows its own; Sleep steps show none, so nothing
            // is on screen while they run.
            m_advisor.Hide();

            switch (m_currentStep)
            {
                case Step.Advisor1:
                    // Locks the battle down for the tutorial: armies wait indefinitely, AI is off,
                    // no troop is clickable, ShowPower(None) hides every power button,
                    // highlighting starts with no button highlighted, and zoom and keyboard are
                    // disabled.
                    m_clientBattle.IssueSetArmiesWaitTimeOrder(Fixed32.MaxValue);
                    m_clientBattle.IssueEnableAIPlayersOrder(false);
                    m_battlePhase.ClickableTroopID = -1;
                    m_battlePhase.ButtonsPanel.ShowPower(PowerType.None);
                    m_clientBattle.TutorialStartHighlighting();
                    m_clientBattle.TutorialHighlightButton(-1);
                    m_clientBattle.PlayerZoomEnabled = false;
                    m_clientBattle.KeyboardEnabled = false;
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor1);
                    break;
                case Step.Advisor3:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor3);
                    break;
                case Step.IndicatePlunderers:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor4);
                    IndicateUnit(m_plunderersUnitID);
                    break;
                case Step.Advisor5:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor5);
                    IndicateUnit(m_swordsmenUnitID);
                    break;
                // Interactive steps pair a small advisor with a wait; only a click on this unit or
                // button, checked in OnTroopClicked or OnButtonClicked, calls StartNextStep.
                case Step.SelectSwordsmen:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor6);
                    WaitForClickedUnit(m_swordsmenUnitID);
                    break;
                case Step.ClickSwapButton:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor7);
                    WaitForClickedButton(1);
                    break;
                case Step.TargetLevies:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor8);
                    WaitForClickedUnit(m_levies2UnitID);
                    break;
                case Step.WaitForSwap:
                    // Sleep steps show no advisor; Update advances once the simulation reaches the
                    // target timestep.
                    Sleep(5.0f);
                    break;
                case Step.Advisor9:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor9);
                    m_battlePhase.ClearSelection();
                    IndicateUnit(-1);
                    break;
                case Step.Advisor19:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor19);
                    break;
                case Step.StartMarch:
                    // A zero wait time releases the armies, and the march then runs for 17.5
                    // seconds of simulation time.
                    m_clientBattle.IssueSetArmiesWaitTimeOrder(Fixed32.Zero);
                    Sleep(17.5f);
                    break;
                case Step.Advisor20:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor20);
                    // Explanation and click steps keep the battle paused; the Sleep steps unpause
                    // first, because their target is counted in simulation timesteps.
                    m_clientBattle.Pause(true);
                    break;
                case Step.ChargeLevies1:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor21);
                    WaitForClickedUnit(m_levies1UnitID);
                    break;
                case Step.WaitForLevies2:
                    m_clientBattle.Pause(false);
                    Sleep(0.25f);
                    break;
                case Step.ChargeLevies2:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor22);
                    IndicateUnit(m_levies2UnitID);
                    WaitForClickedUnit(m_levies2UnitID);
                    m_clientBattle.Pause(true);
                    break;
                case Step.WatchChargeEffect:
                    m_clientBattle.Pause(false);
                    Sleep(5.0f);
                    break;
                case Step.Advisor24:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor24);
                    m_clientBattle.Pause(true);
                    break;
                case Step.IndicateHunters:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor10);
                    IndicateUnit(m_hunters1UnitID);
                    break;
                case Step.IndicateMarauders:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor11);
                    IndicateUnit(m_maraudersUnitID);
                    break;
                case Step.SelectHunters:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor12);
                    WaitForClickedUnit(m_hunters1UnitID);
                    break;
                case Step.ClickStartRangeButton:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor13);
                    WaitForClickedButton(2);
                    break;
                case Step.RangeTargetMarauders:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor14);
                    IndicateUnit(m_maraudersUnitID);
                    WaitForClickedUnit(m_maraudersUnitID);
                    break;
                case Step.Advisor15:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor15);
                    m_battlePhase.ClearSelection();
                    // Only the TakeAim power button is made visible, so it is the one the next
                    // step asks for.
                    m_battlePhase.ButtonsPanel.ShowPower(PowerType.TakeAim);
                    break;
                case Step.ClickTakeAimButton:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor16);
                    WaitForClickedButton(4);
                    break;
                case Step.TargetHunters:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor17);
                    WaitForClickedUnit(m_hunters1UnitID);
                    break;
                case Step.WaitForHuntersEffect:
                    m_clientBattle.Pause(false);
                    Sleep(8.0f);
                    break;
                case Step.Advisor18:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor18);
                    m_clientBattle.Pause(true);
                    break;
                case Step.IndicateSwordsmen:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor_Taunt_1);
                    IndicateUnit(m_swordsmenUnitID);
                    break;
                case Step.IndicatePoachers:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor_Taunt_2);
                    IndicateUnit(m_poachersUnitID);
                    break;
                case Step.SelectSwordsmen2:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor_Taunt_3);
                    WaitForClickedUnit(m_swordsmenUnitID);
                    break;
                case Step.ClickTauntButton:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor_Taunt_4);
                    WaitForClickedButton(3);
                    break;
                case Step.SelectPoachers:
                    ShowSmallAdvisor(LocalizedStringID.Battle_Advisor_Taunt_5);
                    WaitForClickedUnit(m_poachersUnitID);
                    break;
                case Step.WaitForTaunt:
                    m_clientBattle.Pause(false);
                    Sleep(8.0f);
                    break;
                case Step.AdvisorTaunt6:
                    m_clientBattle.Pause(true);
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor_Taunt_6);
                    break;
                case Step.Advisor25:
                    ShowBigAdvisor(LocalizedStringID.Battle_Advisor25);
                    // PowerType.Count makes every power button visible again before the player
                    // gets control.
                    m_battlePhase.ButtonsPanel.ShowPower(PowerType.Count);
                    break;
                // Gives control back: AI on, highlighting finished, zoom and keyboard re-enabled,
                // battle unpaused.
                case Step.End:
                    m_clientBattle.Pause(false);
                    m_battlePhase.ClickableTroopID = 9999;
                    m_clientBattle.IssueEnableAIPlayersOrder(true);
                    m_clientBattle.TutorialFinishHighlighting();
                    m_clientBattle.PlayerZoomEnabled = true;
                    m_clientBattle.KeyboardEnabled = true;
                    m_clientBattle.Pause(false);
                    break;
            }
        }

        /// <summary>
        /// Sets a target timestep rather than a wall-clock time; e.g. at index 100 with 20
        /// timesteps per second, Sleep(5) targets 200, and Update advances on the first frame the
        /// index reaches 200.
        /// </summary>
        private void Sleep(float seconds)
        {
            var timestepsPerSecond = m_clientBattle.Simulation.GlobalSettings.TimestepsPerSecond;
            m_waitSimulationStep = m_clientBattle.Simulation.TimestepIndex + (int)(seconds * timestepsPerSecond);
        }

        private void ShowBigAdvisor(LocalizedStringID stringID)
        {
            m_advisor.Show(BattleAdvisor.ShowType.Big, stringID, DefaultAdvisorShowDelay);
        }

        private void ShowSmallAdvisor(LocalizedStringID stringID)
        {
            m_advisor.Show(BattleAdvisor.ShowType.Small, stringID, 0.0f);
        }

        /// <summary>
        /// Only this unit's click is accepted, and it is marked with the select-style indicator;
        /// any pending button wait is cancelled.
        /// </summary>
        private void WaitForClickedUnit(int unitID)
        {
            m_battlePhase.ClickableTroopID = unitID;
            IndicateUnit(unitID, true);
            m_waitForClickedButtonID = -1;
        }

        /// <summary>
        /// Highlights the expected button and blocks troop clicks, so only that button's click
        /// advances.
        /// </summary>
        private void WaitForClickedButton(int buttonID)
        {
            m_clientBattle.TutorialHighlightButton(buttonID);
            m_battlePhase.ClickableTroopID = -1;
            m_waitForClickedButtonID = buttonID;
        }

        private void OnTroopClicked(TroopView troop)
        {
            // Advances only for a unit view whose ID matches the clickable one; clearing it to -1
            // first stops a repeat click on the same troop from skipping a step.
            if (m_battlePhase != null && troop is UnitView && troop.ID == m_battlePhase.ClickableTroopID)
            {
                IndicateUnit(-1);
                m_battlePhase.ClickableTroopID = -1;
                StartNextStep();
            }
        }

        private void OnButtonClicked(int buttonID)
        {
            // Any click other than the awaited button is ignored; the highlight and the wait are
            // cleared before advancing.
            if (buttonID == m_waitForClickedButtonID)
            {
                m_clientBattle.TutorialHighlightButton(-1);
                m_waitForClickedButtonID = -1;
                StartNextStep();
            }
        }

        /// <summary>
        /// Passing -1 is used to clear the indicator. Show gets false for both flags whenever
        /// GetUnit yields null, and the select style is used only when a unit was found and
        /// toSelect is set.
        /// </summary>
        private void IndicateUnit(int unitID, bool toSelect = false)
        {
            IndicatedUnit = m_battlefield.GetUnit(unitID);
            m_unitIndicator.FocusUnit = IndicatedUnit;
            m_unitIndicator.Show(IndicatedUnit != null && toSelect, IndicatedUnit != null);
        }
    }
}
