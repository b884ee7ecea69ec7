/*
 * Base for computer-controlled armies. A factory picks a subclass by the army's AI tier, and the
 * simulation calls TimestepUpdate once per step. That method runs a fixed sequence of overridable
 * hooks, which are empty here. The constructor seeds per-action countdowns from the shared AI
 * settings for subclasses to use. A helper estimates how long a unit should wait before charging
 * so that contact falls midway through its Optimal charge phase.
 */
namespace KingdomsBattle
{
    public abstract class AIPlayer
    {
        protected readonly BattleSimulation m_simulation;
        protected readonly int m_tier;
        protected readonly ArmyModel m_army;

        /// <summary>
        /// Countdowns in simulation seconds, started from BattleSimulationAISetup values in the
        /// constructor; the base class never reads them again.
        /// </summary>
        protected Fixed32 m_delayToNextPowerUseAttempt;
        protected Fixed32 m_delayToNextRangeAssignAttempt;
        protected Fixed32 m_delayToNextChargeAttempt;
        protected Fixed32 m_delayToNextArtilleryUseAttempt;
        protected Fixed32 m_delayToNextSwap;
        protected Fixed32 m_delayToNextTaunt;

        protected AIPlayer(ArmyModel army, BattleSimulation simulation, ConsumableType consumable)
        {
            var AISettings = simulation.AISettings;
            m_tier = army.AITier;
            m_army = army;
            m_simulation = simulation;
            m_delayToNextChargeAttempt = AISettings.ChargeTime;
            m_delayToNextPowerUseAttempt = AISettings.UsePowerTime;
            m_delayToNextRangeAssignAttempt = AISettings.AssignRangeTargetTime;
            m_delayToNextArtilleryUseAttempt = AISettings.UseArtilleryTime;
            m_delayToNextSwap = AISettings.SwapLaneTime;
            m_delayToNextTaunt = AISettings.FirstTauntTime;
            m_army.Consumable = consumable;
        }

        public SideType Side
        {
            get { return m_army.Side; }
        }

        public int Tier
        {
            get { return m_tier; }
        }

        /// <summary>
        /// Tiers 0, 1 and 2 map to their own classes, and any other value, including negatives,
        /// falls to Tier3AIPlayer. m_tier keeps the raw value, so a negative tier still does
        /// nothing in TimestepUpdate.
        /// </summary>
        public static AIPlayer CreateAIPlayer(ArmyModel army, BattleSimulation simulation)
        {
            switch (army.AITier)
            {
                case 0:
                    return new Tier0AIPlayer(army, simulation);

                case 1:
                    return new Tier1AIPlayer(army, simulation);

                case 2:
                    return new Tier2AIPlayer(army, simulation);

                default:
                    return new Tier3AIPlayer(army, simulation);
            }
        }

        public void TimestepUpdate(Fixed32 deltaTime)
        {
            // Finished armies and tiers of 0 or lower skip every hook; otherwise the hooks run in
            // this fixed order each step.
            if (m_army.IsFinished || m_tier <= 0)
                return;

            UpdateAssignRangeTargets(deltaTime);
            UpdateCharge(deltaTime);

            if (m_army.Powers.Length > 0)
                UpdateUsePowers(deltaTime);

            UpdateUseArtillery(deltaTime);

            // Lane swaps are blocked only in the last two seconds of the phase-1 march.
            if (!m_army.IsPhase1Marching || m_army.CurrentState.StateTimeLeft > Fixed32.Two)
                UpdateSwapPositions(deltaTime);

            UpdateTauntEnemies(deltaTime);
            UpdateUseUnitSkills(deltaTime);
            UpdateSwapAndTauntLists(deltaTime);
        }

        protected virtual void UpdateAssignRangeTargets(Fixed32 deltaTime) { }

        protected virtual void UpdateCharge(Fixed32 deltaTime) { }

        protected virtual void UpdateUsePowers(Fixed32 deltaTime) { }

        protected virtual void UpdateUseArtillery(Fixed32 deltaTime) { }

        protected virtual void UpdateSwapPositions(Fixed32 deltaTime) { }

        protected virtual void UpdateTauntEnemies(Fixed32 deltaTime) { }

        protected virtual void UpdateUseUnitSkills(Fixed32 deltaTime) { }

        protected virtual void UpdateSwapAndTauntLists(Fixed32 deltaTime) { }

        /// <summary>
        /// Returns the wait before charging. The current gap is closed at both units' Start-phase
        /// speeds until what remains equals the distance both cover during the charge itself. With
        /// no enemy the result is 100, a long wait.
        /// </summary>
        protected Fixed32 GetOptimalChargeTimeForUnit(UnitModel unit)
        {      
            UnitModel enemy = unit.CurrentState.Enemy;
            if (enemy == null)
                return Fixed32.OneHundred;

            // Gap between the two front edges, signed along the enemy's facing.
            Fixed32 dist = (unit.CurrentState.FrontPosition.x - enemy.CurrentState.FrontPosition.x) * enemy.ForwardDirection.x;

            Fixed32 dt1 = m_simulation.ChargeSettings.GetDuration(unit, UnitModel.ChargePhase.Faster);
            // Distance covered in the Faster phase under constant acceleration: v0*t + a*t*t/2.
            Fixed32 dist1 = unit.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Faster) * dt1 + Fixed32.Half * unit.ChargeAccelerationInPhase(UnitModel.ChargePhase.Faster) * dt1 * dt1;

            // Only half the Optimal phase is counted, at constant speed, so contact is aimed at
            // its midpoint.
            Fixed32 dt2 = m_simulation.ChargeSettings.GetDuration(unit, UnitModel.ChargePhase.Optimal)*Fixed32.Five/Fixed32.Ten; 
            Fixed32 dist2 = unit.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Optimal) * dt2;

            Fixed32 dist3 = Fixed32.Zero;
            // An enemy already in its Faster phase is modelled as running that phase, then
            // Optimal, then a decelerating Slower phase, then Start speed. Each stage is cut short
            // when dt1 + dt2 runs out, and the enemy's Faster phase is treated as if it were just
            // beginning.
            if (enemy.CurrentState.ChargePhase == UnitModel.ChargePhase.Faster)
            {
                Fixed32 enemyTime = dt1 + dt2;

                Fixed32 maxTime = m_simulation.ChargeSettings.GetDuration(enemy, UnitModel.ChargePhase.Faster);
                Fixed32 timeInThisState = Fixed32.Min(maxTime, enemyTime);

                dist3 += enemy.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Faster) * timeInThisState;
                dist3 += Fixed32.Half * enemy.ChargeAccelerationInPhase(UnitModel.ChargePhase.Faster) * timeInThisState * timeInThisState;

                enemyTime -= timeInThisState;

                if(enemyTime > Fixed32.Zero)
                {
                    maxTime = m_simulation.ChargeSettings.GetDuration(enemy, UnitModel.ChargePhase.Optimal);
                    timeInThisState = Fixed32.Min(maxTime, enemyTime);

                    dist3 += enemy.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Optimal) * timeInThisState;
                    enemyTime -= timeInThisState;

                    if (enemyTime > Fixed32.Zero)
                    {
                        maxTime = m_simulation.ChargeSettings.GetDuration(enemy, UnitModel.ChargePhase.Slower);
                        timeInThisState = Fixed32.Min(maxTime, enemyTime);

                        dist3 += enemy.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Slower) * timeInThisState;
                        dist3 -= Fixed32.Half * enemy.ChargeAccelerationInPhase(UnitModel.ChargePhase.Slower) * timeInThisState * timeInThisState;

                        enemyTime -= timeInThisState;

                        if (enemyTime > Fixed32.Zero)
                        {
                            dist3 += enemy.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Start) * enemyTime;
                        }
                    }
                }
            }
            else
            {
                // Otherwise the enemy is assumed to move at its Start-phase speed for the whole
                // charge.
                dist3 = enemy.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Start) * (dt1 + dt2);
            }

            // Example: dist 40, dist1 6, dist2 4, dist3 6 and Start speeds 1 and 1 give (40-16)/2
            // = 12; a negative time means the gap is already shorter than the charge needs.
            Fixed32 time = (dist - dist1 - dist2 - dist3) / (unit.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Start) + enemy.ChargeInitialVelocityInPhase(UnitModel.ChargePhase.Start));

            // Strike time depends only on whether the unit is cavalry.
            return time - m_simulation.ChargeSettings.GetStrikeTime(unit.IsCavalry);
        }
    }
}
