/*
 * Drives one army in the battle simulation by overriding AIPlayer's update hooks for taunting,
 * ranged target assignment, charge boost timing, power use, artillery fire and lane swaps. Most
 * hooks subtract the frame time from a delay and act only once it reaches zero, then reload the
 * delay from AISettings. Charge timing instead runs every frame and keeps per-unit state in
 * dictionaries keyed by UniqueID. Target helpers build candidate lists from own or enemy
 * EnabledAliveUnits and pick one with Minimum and a comparison, or with a scoring loop. When the
 * army-wide Taunt, Fire or Move action is still recharging, the code tries Overwhelm. The
 * m_overwhelmUsed flag this sets shortens the next taunt, range and swap delays to Fixed32.One
 * until a swap pass clears it.
 */
using System;
using System.Collections.Generic;

namespace KingdomsBattle
{
    /// <summary>
    /// The delay fields, m_army and m_simulation used below are not declared in this class, so they
    /// come from AIPlayer.
    /// </summary>
    internal class Tier2AIPlayer : AIPlayer
    {
        /// <summary>
        /// Set only by TryUseOverwhelmPower. While it is set, the taunt, range and swap passes
        /// reschedule after Fixed32.One instead of their configured times. Only the end of a swap
        /// pass clears it.
        /// </summary>
        private bool m_overwhelmUsed;
        /// <summary>
        /// Holds the rolled charge quality for each unit UniqueID. The entry is kept until that
        /// unit's boost starts, so one roll governs a whole charge.
        /// </summary>
        private Dictionary<int, ChargeQualityType> m_chargeQuality = new  Dictionary<int, ChargeQualityType>();
        /// <summary>
        /// Remaining time before each unit's charge boost, counted down by UpdateCharge.
        /// </summary>
        private Dictionary<int, Fixed32> m_chargeTimes = new  Dictionary<int, Fixed32>();
        /// <summary>
        /// Marks units whose stored charge time has already been recomputed once after it was first
        /// stored. While the entry is true, the stored time is only counted down.
        /// </summary>
        private Dictionary<int, bool> m_recalculated = new  Dictionary<int, bool>();
        /// <summary>
        /// Swap cooldowns keyed "UniqueID_lane". DidSwapTo writes them and UpdateSwapPositions
        /// counts them down every frame.
        /// </summary>
        private readonly Dictionary<string, Tier2AISwaptimer> m_lastSwapList = new Dictionary<string, Tier2AISwaptimer>();

        /// <summary>
        /// Passes ConsumableType.None to AIPlayer along with the army and simulation. All other
        /// state starts from the field initialisers.
        /// </summary>
        public Tier2AIPlayer(ArmyModel army, BattleSimulation simulation) : base(army, simulation, ConsumableType.None)
        {
        }

        /// <summary>
        /// Runs one taunt pass once m_delayToNextTaunt has run out. A pass can end early, and then
        /// the delay is not reloaded, so another pass is tried on the next frame.
        /// </summary>
        protected override void UpdateTauntEnemies(Fixed32 deltaTime)
        {
            m_delayToNextTaunt -= deltaTime;

            if (m_delayToNextTaunt <= 0)
            {
                foreach (UnitModel unit in m_army.EnabledAliveUnits)
                {
                    // The Taunt action belongs to the whole army, so while it recharges no unit
                    // can taunt. Overwhelm is tried instead, and the return skips the delay reload
                    // at the end.
                    if (m_army.UnitActions[(int)UnitActionType.Taunt].RechargeProgress < 1)
                    {
                        TryUseOverwhelmPower();
                        return;
                    }
                    // Only idle units taunt. Units already charging, marching, fighting in melee,
                    // taunted or taunting are skipped.
                    if (unit.IsCharging || unit.IsMarching || unit.IsMeleeFighting || unit.IsTaunted)
                        continue;
                    if (unit.IsMeleeTaunting)
                        continue;
                    // A unit with a live enemy in the front slot (X 0) of its own lane is left
                    // alone.
                    UnitModel attackingUnit = m_army.EnemyArmy.GetUnit(0, unit.CurrentState.Y);
                    if (attackingUnit != null && attackingUnit.IsAlive)
                        continue;
                    UnitModel tauntTarget = GetBestTauntTarget(unit);
                    if (tauntTarget != null)
                    {
                        // Ends the whole pass without taunting if the target is already engaged
                        // with a unit of this unit's type that has more than half this unit's
                        // alive soldiers. With 20 alive the integer cut-off is 20 / 2 = 10, so an
                        // opponent with 11 stops the pass.
                        if (tauntTarget.CurrentState.Enemy != null && tauntTarget.CurrentState.Enemy.Type == unit.Type && tauntTarget.CurrentState.Enemy.AliveSoldiers.Count > unit.AliveSoldiers.Count / 2)
                            return;
                        unit.TauntEnemy(tauntTarget);
                        m_army.StartUnitAction(UnitActionType.Taunt);
                    }
                }
                // Reached only when the loop finishes without an early return.
                m_delayToNextTaunt = m_overwhelmUsed ? Fixed32.One : m_simulation.AISettings.TauntTime;
            }
        }

        /// <summary>
        /// Works like the taunt pass. If the shared Fire action is still recharging, Overwhelm is
        /// tried and the early return skips the delay reload.
        /// </summary>
        protected override void UpdateAssignRangeTargets(Fixed32 deltaTime)
        {
            m_delayToNextRangeAssignAttempt -= deltaTime;
            if (m_delayToNextRangeAssignAttempt <= 0)
            {
                foreach (UnitModel unit in m_army.EnabledAliveUnits)
                {
                    if (m_army.UnitActions[(int)UnitActionType.Fire].RechargeProgress < 1)
                    {
                        TryUseOverwhelmPower();
                        return;
                    }

                    if (!unit.HasRangeAttack)
                        continue;

                    // Drops a ranged target that is busy in melee, so a new one can be picked
                    // below. The target is kept if its own opponent has ShieldWall active.
                    if (unit.CurrentState.RangeEnemy != null && unit.CurrentState.RangeEnemy.IsMeleeFighting)
                    {
                        PowerType targetActivePower = PowerType.None;
                        if (unit.CurrentState.RangeEnemy.CurrentState.Enemy != null)
                            targetActivePower = unit.CurrentState.RangeEnemy.CurrentState.Enemy.ActivePowerType;

                        if (targetActivePower != PowerType.ShieldWall)
                            unit.CurrentState.RangeEnemy = null;
                    }
                    // Independently of the check above, a roll at half of Fixed32.OneTenth clears
                    // the target anyway, so assignments get reconsidered now and then.
                    if (m_simulation.Random.Roll(Fixed32.OneTenth / 2))
                        unit.CurrentState.RangeEnemy = null;
                    // A new target is chosen only when none is set. Because this unit's RangeEnemy
                    // is null at this point, GetBestRangedTargetForUnit does not count it among
                    // the targets already taken.
                    if (unit.CurrentState.RangeEnemy == null && unit.CanRangeAttackNow)
                    {
                        UnitModel target = GetBestRangedTargetForUnit(unit);
                        if (target != null)
                        {
                            unit.SetRangeAttackEnemy(target);
                            m_army.StartUnitAction(UnitActionType.Fire);
                        }
                    }
                }
                m_delayToNextRangeAssignAttempt = m_overwhelmUsed ? Fixed32.One : m_simulation.AISettings.AssignRangeTargetTime;
            }
        }

        /// <summary>
        /// Times each unit's charge boost. Runs every frame with no delay; per-unit state lives in
        /// m_chargeQuality, m_chargeTimes and m_recalculated.
        /// </summary>
        protected override void UpdateCharge(Fixed32 deltaTime)
        {
            BattleSimulationAISetup setup = m_simulation.AISettings;
            foreach (UnitModel unit in m_army.EnabledAliveUnits)
            {
                if (unit.CanChargeBoost)
                {
                    // Quality is rolled once per charge. Perfect is tried first and Average only
                    // if Perfect fails; otherwise the result stays Missed. The settings are
                    // divided by 100, so a setting of 40 becomes 0.4.
                    if (!m_chargeQuality.ContainsKey(unit.UniqueID))
                    {
                        ChargeQualityType qtype = ChargeQualityType.Missed;
                        if (m_simulation.Random.Roll(setup.Tier2PerfectChargeChance / Fixed32.OneHundred))
                            qtype = ChargeQualityType.Perfect;
                        else if (m_simulation.Random.Roll(setup.Tier2AverageChargeChance / Fixed32.OneHundred))
                            qtype = ChargeQualityType.Average;
                        m_chargeQuality.Add(unit.UniqueID, qtype);
                    }
                    bool recalc = false;
                    UnitModel enemyUnit = unit.CurrentState.Enemy;
                    // Units with no current enemy are skipped. Their rolled quality stays stored
                    // for later frames.
                    if (enemyUnit == null)
                        continue;
                    else
                    {
                        // The time is recomputed while the enemy is not in its Start charge
                        // phase.
                        if (enemyUnit.CurrentState.ChargePhase != UnitModel.ChargePhase.Start)
                            recalc = true;
                    }
                    // A missing stored time forces a compute, and a true m_recalculated entry
                    // blocks any compute. So the time is computed when it is first stored and at
                    // most once more, on the first later frame where the enemy is outside the
                    // Start phase.
                    if (!m_chargeTimes.ContainsKey(unit.UniqueID))
                        recalc = true;
                    if (m_recalculated.ContainsKey(unit.UniqueID) && m_recalculated[unit.UniqueID])
                        recalc = false;
                    Fixed32 chargeTime;
                    // Without a recompute, the stored time is only reduced by this frame's
                    // deltaTime.
                    if (!recalc)
                    {
                        chargeTime = m_chargeTimes[unit.UniqueID];
                        chargeTime -= deltaTime;
                    }
                    else
                    {
                        // GetOptimalChargeTimeForUnit gives the base time, and the rolled quality
                        // then offsets it.
                        chargeTime = GetOptimalChargeTimeForUnit(unit);
                        Fixed32 delay;
                        switch (m_chargeQuality[unit.UniqueID])
                        {
                            case ChargeQualityType.Perfect:
                                delay = 0;
                                break;
                            case ChargeQualityType.Average:
                                // The setting is in milliseconds and is divided by 1000. For
                                // example, 250 becomes 0.25, and the delay is drawn between -0.25
                                // and 0.25.
                                Fixed32 offset = setup.Tier2AverageChargePerturbationMsec / Fixed32.OneThousand;
                                delay = m_simulation.Random.Next(-offset, offset);
                                break;
                            // Missed, the default, adds Fixed32.OneHundred to the computed time.
                            default:
                                delay = Fixed32.OneHundred;
                                break;
                        }
                        chargeTime += delay;
                    }
                    // Once the time drops below zero, all three entries are removed before the
                    // boost starts. The unit's next charge therefore rolls a fresh quality and
                    // computes a fresh time.
                    if (chargeTime < 0)
                    {
                        if (m_chargeQuality.ContainsKey(unit.UniqueID)) m_chargeQuality.Remove(unit.UniqueID);
                        if (m_chargeTimes.ContainsKey(unit.UniqueID)) m_chargeTimes.Remove(unit.UniqueID);
                        if (m_recalculated.ContainsKey(unit.UniqueID)) m_recalculated.Remove(unit.UniqueID);
                        unit.StartChargeBoost();
                        continue;
                    }
                    // m_recalculated is marked only when a recompute overwrites a stored time, and
                    // that mark stops later recomputes. The first store goes through Add without
                    // marking. The Add on the next line cannot meet an existing key, because
                    // recalc is false whenever the entry exists, and entries are only ever true.
                    if (m_chargeTimes.ContainsKey(unit.UniqueID))
                    {
                        m_chargeTimes[unit.UniqueID] = chargeTime;
                        if (recalc) m_recalculated.Add(unit.UniqueID, true);
                    }
                    else
                        m_chargeTimes.Add(unit.UniqueID, chargeTime);
                }
            }
        }

        /// <summary>
        /// Runs one power pass every UsePowerTime. Each power that isn't recharging gets its own
        /// roll at Tier2UsePowerChance, used as is rather than divided by 100, and then a target
        /// chosen for its type.
        /// </summary>
        protected override void UpdateUsePowers(Fixed32 deltaTime)
        {
            m_delayToNextPowerUseAttempt -= deltaTime;
            if (m_delayToNextPowerUseAttempt <= 0)
            {
                BattleSimulationAISetup setup = m_simulation.AISettings;
                foreach (Power power in m_army.Powers)
                {
                    if (m_army.IsPowerRecharging(power.Type))
                        continue;
                    if (!m_simulation.Random.Roll(setup.Tier2UsePowerChance))
                        continue;
                    UnitModel powerTarget = null;
                    // Types without a case, Overwhelm among them, keep a null target and are
                    // skipped here. Overwhelm is used through TryUseOverwhelmPower instead.
                    switch (power.Type)
                    {
                        case PowerType.WarCry:
                            powerTarget = GetBestWarCryTarget();
                            break;
                        case PowerType.ShieldWall:
                            powerTarget = GetBestShieldWallTarget();
                            break;
                        case PowerType.Swarm:
                            powerTarget = GetBestSwarmTarget();
                            break;
                        case PowerType.Scout:
                            powerTarget = GetBestScoutTarget();
                            break;
                        case PowerType.SlayThemAll:
                            powerTarget = GetSlayThemAllStanceTarget();
                            break;
                        case PowerType.TakeAim:
                            powerTarget = GetBestTakeAimTarget();
                            break;
                        case PowerType.Reinforce:
                            powerTarget = GetBestReinforceTarget();
                            break;
                        case PowerType.LastStand:
                            powerTarget = GetBestLastStandTarget();
                            break;
                    }
                    if (powerTarget == null)
                        continue;
                    if (m_army.CanApplyPower(power.Type, powerTarget))
                    {
                        m_army.TryApplyPower(power.Type, powerTarget);
                    }
                }
                // Reloaded even when no power was used, unlike the early returns in the taunt and
                // range passes.
                m_delayToNextPowerUseAttempt = setup.UsePowerTime;
            }
        }

        /// <summary>
        /// At most one artillery piece fires per pass, because the loop breaks after the first
        /// shot.
        /// </summary>
        protected override void UpdateUseArtillery(Fixed32 deltaTime)
        {
            m_delayToNextArtilleryUseAttempt -= deltaTime;
            if (m_delayToNextArtilleryUseAttempt <= 0)
            {
                BattleSimulationAISetup setup = m_simulation.AISettings;
                foreach (ArtilleryModel artillery in m_army.Artilleries)
                {
                    if (!artillery.CanFireNow)
                        continue;
                    if (!m_simulation.Random.Roll(setup.Tier2UseArtilleryChance))
                        continue;
                    // The UnitType overload picks which enemy unit to hit, and the ArtilleryModel
                    // overload then picks the aim point inside that unit.
                    UnitModel artilleryTarget = GetBestArtilleryTarget(artillery.Type);
                    if (artilleryTarget != null)
                    {
                        Vector2D firePosition = GetBestArtilleryTarget(artillery, artilleryTarget);
                        artillery.TryFire(firePosition);
                        break;
                    }
                }
                m_delayToNextArtilleryUseAttempt = m_simulation.AISettings.UseArtilleryTime;
            }
        }

        /// <summary>
        /// Cooldown timers tick every frame, but swaps are only attempted once m_delayToNextSwap
        /// runs out.
        /// </summary>
        protected override void UpdateSwapPositions(Fixed32 deltaTime)
        {
            m_delayToNextSwap -= deltaTime;

            // Entries are read, not replaced; only the Timer on each stored value drops.
            foreach (var pair in m_lastSwapList)
            {
                m_lastSwapList[pair.Key].Timer -= deltaTime;
            }

            if (m_delayToNextSwap <= 0)
            {
                // Skips units that can't change slot or are in melee. The four checks run in a
                // fixed order (ranged, cavalry, spear, melee), and the first successful swap ends
                // the pass, so each pass makes at most one swap.
                foreach (UnitModel unit in m_army.EnabledAliveUnits)
                {
                    if (!unit.CanChangeSlot || unit.IsInMelee)
                        continue;
                    // Each check reacts to this enemy in the front slot of the same lane, which
                    // may be null.
                    UnitModel enemyUnit = m_army.EnemyArmy.GetUnit(0, unit.CurrentState.Y);
                    if (WasRangeUnitSwapNecessary(unit, enemyUnit))
                        break;
                    if (WasCavalryUnitSwapNecessary(unit, enemyUnit))
                        break;
                    if (WasSpearUnitSwapNecessary(unit, enemyUnit))
                        break;
                    if (WasMeleeUnitSwapNecessary(unit, enemyUnit))
                        break;
                }
                // The swap delay is reloaded using the flag's current value, and m_overwhelmUsed
                // is cleared only here.
                m_delayToNextSwap = m_overwhelmUsed ? Fixed32.One : m_simulation.AISettings.SwapLaneTime;
                m_overwhelmUsed = false;
            }
        }

        /// <summary>
        /// If there is a non-spear melee unit facing a cavalry, move it left or right
        /// </summary>
        private bool WasMeleeUnitSwapNecessary(UnitModel unit, UnitModel enemyUnit)
        {
            //unit is on charging lane
            if (unit.CurrentState.X == 0 && !unit.IsCavalry)
                //and is not a spear
                if (unit.ContactWeapon != ContactWeaponType.Spear)
                    //and there is a unit infront
                    if (enemyUnit != null && enemyUnit.IsCavalry)
                        return DidSwapToLeftOrRight(unit);

            return false;
        }

        /// <summary>
        /// If there is a spear unit facing a non-spear, non-cavalry unit, move it left or right
        /// </summary>
        private bool WasSpearUnitSwapNecessary(UnitModel unit, UnitModel enemyUnit)
        {
            // unit is on charging lane
            if (!unit.IsCavalry && unit.CurrentState.X == 0)
                //and is a spear
                if (unit.ContactWeapon == ContactWeaponType.Spear)
                    //and there is a unit infront
                    if (enemyUnit != null && enemyUnit.ContactWeapon != ContactWeaponType.Spear)
                        if (!enemyUnit.IsCavalry)
                            return DidSwapToLeftOrRight(unit);

            return false;
        }

        /// <summary>
        /// If there is a unit with RangedWeapon (except crossbow) on lane 0, swap it with a unit of another type in lane 1;
        /// otherwise, if it faces a unit without range attack, move it left or right
        /// </summary>
        private bool WasRangeUnitSwapNecessary(UnitModel unit, UnitModel enemyUnit)
        {
            // The first branch moves a non-crossbow ranged unit from the front slot (X 0) back to
            // X 1 of the same lane. It does so only if a unit of a different type already sits at
            // (1, Y); with no unit there, nothing moves in this branch.
            BattleSimulationAISetup setup = m_simulation.AISettings;
            if (unit.RangeWeapon != RangeWeaponType.None && unit.RangeWeapon != RangeWeaponType.Crossbow && unit.CurrentState.X == 0 &&
                unit.CanChangeSlotTo(1, unit.CurrentState.Y, false))
            {
                UnitModel target = m_army.GetUnit(1, unit.CurrentState.Y);
                if (m_simulation.Random.Roll(setup.Tier2SwapChance))
                    if (target != null && target.Type != unit.Type)
                    {
                        unit.ChangeSlot(1, unit.CurrentState.Y, null);
                        m_army.StartUnitAction(UnitActionType.Move);
                        return true;
                    }
            }

            // Crossbow units skip the first branch but can still reach this one. Any ranged unit
            // in the front slot facing an enemy whose RangeAttackValue is below 1 is moved
            // sideways.
            if (unit.RangeWeapon != RangeWeaponType.None && enemyUnit != null && enemyUnit.RangeAttackValue < 1 && unit.CurrentState.X == 0)
                return DidSwapToLeftOrRight(unit);

            return false;
        }

        /// <summary>
        /// If there is a cavalry unit on lane 0 facing a spear unit, move it left or right
        /// </summary>
        private bool WasCavalryUnitSwapNecessary(UnitModel unit, UnitModel enemyUnit)
        {
            if (unit.IsCavalry && unit.CurrentState.X == 0)
                if (enemyUnit != null && enemyUnit.ContactWeapon == ContactWeaponType.Spear)
                    return DidSwapToLeftOrRight(unit);

            return false;
        }

        /// <summary>
        /// Attempt to execute swap with unit on left or right of <see cref="unit"/>
        /// </summary>
        /// <returns>True if swap was successful</returns>
        private bool DidSwapToLeftOrRight(UnitModel unit)
        {
            // Lanes are Y values, and DidSwapTo rejects anything outside 0 to 2. So a unit in lane
            // 0 can only move right, and a unit in lane 2 only left.
            int leftY = unit.CurrentState.Y - 1;
            int rightY = unit.CurrentState.Y + 1;

            //each unit always tries to swap to the left first, then to the right
            if (DidSwapTo(unit, leftY))
                return true;
            if (DidSwapTo(unit, rightY))
                return true;

            return false;
        }

        /// <summary>
        /// Applies Overwhelm only when its RechargeProgress equals Fixed32.One, and records the use
        /// in m_overwhelmUsed. Every caller ignores the returned bool.
        /// </summary>
        private bool TryUseOverwhelmPower()
        {
            Power overwhelm = m_army.GetPower(PowerType.Overwhelm);
            if (overwhelm != null && overwhelm.RechargeProgress == Fixed32.One)
            {
                m_army.TryApplyPower(PowerType.Overwhelm, null);
                m_overwhelmUsed = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves a unit into front-row lane y only if every condition holds. y must be 0, 1 or 2
        /// and allowed by CanChangeSlotTo, and an alive unit must occupy (0, y). The unit's
        /// cooldown for lane y must have run out, and Move must not be recharging. Finally, the
        /// Tier2SwapChance roll must succeed and the occupant must be of a different type.
        /// </summary>
        private bool DidSwapTo(UnitModel unit, int y)
        {
            BattleSimulationAISetup setup = m_simulation.AISettings;

            // Units do not exist, so how did this get here?
            if (unit == null)
            {
                return false;
            }

            // Check if the requested slot is possible to swap to.
            if (y >= 0 && y < 3 && unit.CanChangeSlotTo(0, y, false))
            {
                UnitModel secondUnit = m_army.GetAliveUnit(0, y);
                if (secondUnit == null)
                {
                    return false;
                }

                // Example: unit 7 in lane 1 asked to go to lane 0 uses currentKey "7_0" and
                // matchingKey "7_1". After the move both keys get the cooldown, so that unit can
                // neither enter lane 0 again nor return to lane 1 until the timers run out.
                string currentKey = unit.UniqueID + "_" + y;
                string matchingKey = unit.UniqueID + "_" + unit.CurrentState.Y;

                // Only the destination key is checked. A cooldown stored earlier under a
                // matchingKey is what blocks a move back into the lane the unit just left.
                if (m_lastSwapList.ContainsKey(currentKey) && m_lastSwapList[currentKey].Timer > 0)
                {
                    return false;
                }

                // Don't swap while the move action is recharging; try Overwhelm instead
                if (m_army.UnitActions[(int)UnitActionType.Move].RechargeProgress < 1)
                {
                    TryUseOverwhelmPower();
                    return false;
                }

                // Make use of random since I don't see any reason to add more complexity here
                if (m_simulation.Random.Roll(setup.Tier2SwapChance))
                {
                    // Perform the slot change
                    if (secondUnit != null && secondUnit.Type != unit.Type || secondUnit == null)
                    {
                        // Move to the available slot
                        unit.ChangeSlot(0, y, null);
                        m_army.StartUnitAction(UnitActionType.Move);
                    
                        // Don't insta-swap units after they already grow free from being just swapped
                        m_lastSwapList[currentKey] = new Tier2AISwaptimer(setup.Tier2SwapCooldownTimer);
                        m_lastSwapList[matchingKey] = new Tier2AISwaptimer(setup.Tier2SwapCooldownTimer);

                        // Swap was performed.
                        return true;
                    }
                }
            }

            // At all checks, swap has failed.
            return false;
        }

        /// <summary>
        /// Returns the enemy of the provided unit, or null if the provided unit is not in melee or has no enemy.
        /// </summary>
        private UnitModel EnemyOfUnitInMeleeAndHasEnemy(UnitModel unit)
        {
            // Gives the enemy only while IsInMelee is true; even then the enemy can be null.
            return unit.IsInMelee ? unit.CurrentState.Enemy : null;
        }

        /// <summary>
        /// True if the provided unit is losing in melee.
        /// </summary>
        private bool IsUnitDominated(UnitModel unit)
        {
            // Cavalry soldiers count double. For example, 10 cavalry against 15 infantry compares
            // 20 with 15, so the cavalry is not dominated even with a lower AttackValue. Both the
            // count test and the attack test must hold.
            UnitModel enemy = EnemyOfUnitInMeleeAndHasEnemy(unit);
            if (enemy == null)
                return false;
            int unitCount = unit.AliveSoldiers.Count;
            if (unit.IsCavalry)
                unitCount *= 2;
            int enemyCount = enemy.AliveSoldiers.Count;
            if (enemy.IsCavalry)
                enemyCount *= 2;
            return unitCount < enemyCount && unit.AttackValue < enemy.AttackValue;
        }

        /// <summary>
        /// True if the provided unit is winning in melee.
        /// </summary>
        private bool IsUnitDominating(UnitModel unit)
        {
            // Both tests are strict, so a unit can be neither dominated nor dominating, for
            // example when the counts tie.
            UnitModel enemy = EnemyOfUnitInMeleeAndHasEnemy(unit);
            if (enemy == null)
                return false;
            int unitCount = unit.AliveSoldiers.Count;
            if (unit.IsCavalry)
                unitCount *= 2;
            int enemyCount = enemy.AliveSoldiers.Count;
            if (enemy.IsCavalry)
                enemyCount *= 2;
            return unitCount > enemyCount && unit.AttackValue > enemy.AttackValue;
        }

        /// <summary>
        /// Returns highest value units, assuming there is at least one ranged unit.
        /// </summary>
        private static int TakeAimComparison(UnitModel unitA, UnitModel unitB)
        {
            // Scores each unit as alive soldiers × RangeAttackValue and returns B minus A, so the
            // higher score sorts first. A at 10 × 3 = 30 and B at 12 × 2 = 24 give -6, which
            // places A ahead.
            return unitB.AliveSoldiers.Count * unitB.RangeAttackValue - unitA.AliveSoldiers.Count * unitA.RangeAttackValue;
        }

        /// <summary>
        /// Returns units with the highest attack value.
        /// </summary>
        private static int ReinforceComparison(UnitModel unitA, UnitModel unitB)
        {
            // B minus A, so the unit with the higher AttackValue sorts first.
            return unitB.AttackValue - unitA.AttackValue;
        }

        /// <summary>
        /// Returns units with least armour.
        /// </summary>       
        private static int ArmourTypeComparisonFavorsLessArmour(UnitModel unitA, UnitModel unitB)
        {
            // The score is 29 minus twice the Armour value, minus 14 with any shield, times alive
            // soldiers; B minus A puts the higher score first. Armour 2 with no shield and 10
            // alive gives 25 × 10 = 250. Armour 5 with a shield and 10 alive gives (29 - 10 - 14)
            // × 10 = 50, so the first unit sorts ahead.
            int modifierA = 29 - (int)unitA.Armour * 2;
            if (unitA.Shield != ShieldType.None)
                modifierA -= 14;
            modifierA *= unitA.AliveSoldiers.Count;

            int modifierB = 29 - (int)unitB.Armour * 2;
            if (unitB.Shield != ShieldType.None)
                modifierB -= 14;
            modifierB *= unitB.AliveSoldiers.Count;

            return modifierB - modifierA;
        }

        /// <summary>
        /// Returns units with most armour, cavalry is counted double.
        /// </summary>       
        private static int ArmourTypeComparisonFavorsMoreArmour(UnitModel unitA, UnitModel unitB)
        {
            // Armour enters as 7 minus its value, so higher Armour raises the score: armour 5
            // gives 29 - 4 = 25 and armour 1 gives 29 - 12 = 17. A shield still subtracts 14, and
            // cavalry doubles the product with alive soldiers.
            int modifierA = 29 - (7 - (int)unitA.Armour) * 2;
            if (unitA.Shield != ShieldType.None)
                modifierA -= 14;
            modifierA *= unitA.AliveSoldiers.Count;
            if (unitA.IsCavalry)
                modifierA *= 2;

            int modifierB = 29 - (7 - (int)unitB.Armour) * 2;
            if (unitB.Shield != ShieldType.None)
                modifierB -= 14;
            modifierB *= unitB.AliveSoldiers.Count;
            if (unitB.IsCavalry)
                modifierB *= 2;

            return modifierB - modifierA;
        }

        /// <summary>
        /// Returns units with most armour, cavalry is counted double.
        /// </summary>
        private static int ArmourTypeComparisonFavorsMoreArmourIgnoresShield(UnitModel unitA, UnitModel unitB)
        {
            // Same pattern with a base of 15 and no shield term. Armour 6 with 10 alive gives (15
            // - 2) × 10 = 130, doubled to 260 for cavalry.
            int modifierA = 15 - (7 - (int)unitA.Armour) * 2;
            modifierA *= unitA.AliveSoldiers.Count;
            if (unitA.IsCavalry)
                modifierA *= 2;

            int modifierB = 15 - (7 - (int)unitB.Armour) * 2;
            modifierB *= unitB.AliveSoldiers.Count;
            if (unitB.IsCavalry)
                modifierB *= 2;

            return modifierB - modifierA;
        }

        /// <summary>
        /// Returns the unit with highest armour-count.
        /// </summary>
        private static int ArmourTypeComparisonForArtillery(UnitModel unitA, UnitModel unitB)
        {
            // Armour × alive soldiers, B minus A, so the largest product sorts first.
            return (int)unitB.Armour * unitB.AliveSoldiers.Count - (int)unitA.Armour * unitA.AliveSoldiers.Count;
        }

        /// <summary>
        /// Returns unit with the lowest armour-deaths value.
        /// </summary>
        private static int ArmourTypeComparisonForArtilleryFavoringLowArmour(UnitModel unitA, UnitModel unitB)
        {
            // The order is reversed here (A minus B), so the smallest value sorts first. The value
            // is Armour × (1 + dead soldiers): armour 3 with 20 soldiers and 15 alive gives 3 × 6
            // = 18.
            return (int)unitA.Armour * (1 + unitA.SoldierCount - unitA.AliveSoldiers.Count) - (int)unitB.Armour * (1 + unitB.SoldierCount - unitB.AliveSoldiers.Count);
        }

        /// <summary>
        /// Adjusted health is alive soldiers, 30 lower when dominated and 30 higher when
        /// dominating. A minus B puts the lowest first, which favours the unit losing worst.
        /// </summary>
        private int LastStandComparison(UnitModel unitA, UnitModel unitB)
        {
            int unitHealthA = unitA.AliveSoldiers.Count;
            int unitHealthB = unitB.AliveSoldiers.Count;

            if (IsUnitDominated(unitA))
                unitHealthA -= 30;
            if (IsUnitDominating(unitA))
                unitHealthA += 30;
            if (IsUnitDominated(unitB))
                unitHealthB -= 30;
            if (IsUnitDominating(unitB))
                unitHealthB += 30;

            return unitHealthA - unitHealthB;
        }

        /// <summary>
        /// Starts like LastStandComparison, then subtracts 30 more for being in melee. It also
        /// subtracts 30 for each enemy unit outside melee whose current enemy is this unit and that
        /// can range-target it. The lowest value sorts first.
        /// </summary>
        private int ShieldWallComparison(UnitModel unitA, UnitModel unitB)
        {
            int unitHealthA = unitA.AliveSoldiers.Count;
            int unitHealthB = unitB.AliveSoldiers.Count;

            if (IsUnitDominated(unitA))
                unitHealthA -= 30;
            if (IsUnitDominating(unitA))
                unitHealthA += 30;
            if (IsUnitDominated(unitB))
                unitHealthB -= 30;
            if (IsUnitDominating(unitB))
                unitHealthB += 30;
            if (unitA.IsInMelee)
                unitHealthA -= 30;
            if (unitB.IsInMelee)
                unitHealthB -= 30;
            foreach (UnitModel enemyUnit in unitA.Army.EnemyArmy.EnabledAliveUnits)
            {
                if (enemyUnit.IsInMelee)
                    continue;
                if (enemyUnit.CurrentState.Enemy == unitA && enemyUnit.CanRangeTarget(unitA))
                    unitHealthA -= 30;
                if (enemyUnit.CurrentState.Enemy == unitB && enemyUnit.CanRangeTarget(unitB))
                    unitHealthB -= 30;
            }

            return unitHealthA - unitHealthB;
        }

        /// <summary>
        /// The branch depends only on unitA. GetBestSwarmTarget passes lists whose units all share
        /// the same HasRangeAttack value, so both units are scored the same way. A ranged unit
        /// scores alive × RangeAttackValue, doubled while it has a range target; any other unit
        /// scores alive × AttackValue. A minus B sorts the lowest value first.
        /// </summary>
        private int SwarmTargetComparison(UnitModel unitA, UnitModel unitB)
        {
            int valueA;
            int valueB;
            if (unitA.HasRangeAttack)
            {
                valueA = unitA.AliveSoldiers.Count * unitA.RangeAttackValue;
                valueB = unitB.AliveSoldiers.Count * unitB.RangeAttackValue;
                if (unitA.CurrentState.RangeEnemy != null)
                    valueA *= 2;
                if (unitB.CurrentState.RangeEnemy != null)
                    valueB *= 2;
            }
            else
            {
                valueA = unitA.AliveSoldiers.Count * unitA.AttackValue;
                valueB = unitB.AliveSoldiers.Count * unitB.AttackValue;
            }
            return valueA - valueB;
        }

        /// <summary>
        /// The signs are flipped from LastStandComparison: dominated adds 30 and dominating
        /// subtracts 30. B minus A puts the highest first, so a unit losing its melee is preferred.
        /// </summary>
        private int WarCryComparison(UnitModel unitA, UnitModel unitB)
        {
            int unitHealthA = unitA.AliveSoldiers.Count;
            int unitHealthB = unitB.AliveSoldiers.Count;

            if (IsUnitDominated(unitA))
                unitHealthA += 30;
            if (IsUnitDominating(unitA))
                unitHealthA -= 30;
            if (IsUnitDominated(unitB))
                unitHealthB += 30;
            if (IsUnitDominating(unitB))
                unitHealthB -= 30;

            return unitHealthB - unitHealthA;
        }

        /// <summary>
        /// Dominated adds 30 and dominating subtracts 30, as in WarCryComparison. Here A minus B
        /// puts the lowest first, so a unit winning its melee is preferred.
        /// </summary>
        private int OffensiveStanceComparison(UnitModel unitA, UnitModel unitB)
        {
            int unitHealthA = unitA.AliveSoldiers.Count;
            int unitHealthB = unitB.AliveSoldiers.Count;
            if (IsUnitDominated(unitA))
                unitHealthA += 30;
            if (IsUnitDominating(unitA))
                unitHealthA -= 30;
            if (IsUnitDominated(unitB))
                unitHealthB += 30;
            if (IsUnitDominating(unitB))
                unitHealthB -= 30;

            return unitHealthA - unitHealthB;
        }

        /// <summary>
        /// Returns the unit in which a swarm power will yield most results (favors ranged units)
        /// </summary>
        private UnitModel GetBestSwarmTarget()
        {
            // Drops enemy units that are already swarmed or that CanApplyPower rejects. If any
            // ranged candidate remains, the choice is made among ranged units only.
            ArmyModel enemyArmy = m_army.EnemyArmy;
            List<UnitModel> rangedUnits = new List<UnitModel>();
            List<UnitModel> allUnits = new List<UnitModel>();
            foreach (UnitModel unit in enemyArmy.EnabledAliveUnits)
            {
                if (unit.IsSwarmed)
                    continue;
                if (!m_army.CanApplyPower(PowerType.Swarm, unit))
                    continue;
                if (unit.HasRangeAttack)
                    rangedUnits.Add(unit);
                else
                    allUnits.Add(unit);
            }
            if (allUnits.Count == 0 && rangedUnits.Count == 0)
                return null;
            if (rangedUnits.Count > 0)
                return rangedUnits.Minimum(SwarmTargetComparison);
            return allUnits.Minimum(SwarmTargetComparison);
        }

        /// <summary>
        /// Returns the unit that will do most damage on enemy armour
        /// </summary>
        private UnitModel GetBestRangedTargetForUnit(UnitModel unit)
        {
            if (unit == null || !unit.HasRangeAttack)
                return null;
            ArmyModel enemyArmy = m_army.EnemyArmy;
            List<UnitModel> prospectTargets = new List<UnitModel>();
            List<UnitModel> enemyRangedTargets = new List<UnitModel>();
            // Collects the enemies that own units already target, duplicates included.
            foreach (UnitModel playerUnit in m_army.EnabledAliveUnits)
            {
                if (playerUnit.CurrentState.RangeEnemy != null)
                    enemyRangedTargets.Add(playerUnit.CurrentState.RangeEnemy);
            }
            foreach (UnitModel enemyUnit in enemyArmy.EnabledAliveUnits)
            {
                // A candidate must be targetable and in range. It must also not be in melee,
                // unless its opponent has ShieldWall active.
                if (!unit.CanRangeTarget(enemyUnit))
                    continue;
                if (!unit.IsInMyRange(enemyUnit))
                    continue;
                PowerType enemyActivePower = PowerType.None;
                if (enemyUnit.CurrentState.Enemy != null)
                    enemyActivePower = enemyUnit.CurrentState.Enemy.ActivePowerType;
                if (enemyUnit.IsMeleeFighting && enemyActivePower != PowerType.ShieldWall)
                    continue;
                prospectTargets.Add(enemyUnit);
            }
            // Taken targets are removed only when there are more candidates than taken entries, so
            // at least one candidate always remains. With 4 candidates and 2 taken, both taken
            // ones are removed if present and 2 remain; with 2 and 2, all stay. List.Remove drops
            // one match per call and ignores units not in the list.
            if (prospectTargets.Count > enemyRangedTargets.Count)
                foreach (UnitModel unused in enemyRangedTargets)
                    prospectTargets.Remove(unused);

            // Crossbows favour heavy armour regardless of shields, and javelins favour heavy
            // armour with shields counting against. Every other weapon favours light armour.
            Comparison<UnitModel> armourTypeComparison = ArmourTypeComparisonFavorsLessArmour;
            switch (unit.RangeWeapon)
            {
                case RangeWeaponType.Crossbow:
                    armourTypeComparison = ArmourTypeComparisonFavorsMoreArmourIgnoresShield;
                    break;
                case RangeWeaponType.Javelin:
                    armourTypeComparison = ArmourTypeComparisonFavorsMoreArmour;
                    break;
            }
            return prospectTargets.Minimum(armourTypeComparison);
        }

        /// <summary>
        /// Returns the unit that will do most damage on enemy armour
        /// </summary>
        private UnitModel GetBestArtilleryTarget(UnitType artilleryType)
        {
            // Every enemy outside melee is a candidate, and for a ballista every enemy is.
            // Otherwise a unit in melee is taken only when its opponent has fewer alive soldiers
            // than it and fewer than 5, for example 12 against 4.
            bool mangonel = artilleryType == UnitType.Mangonel;
            ArmyModel enemyArmy = m_army.EnemyArmy;
            List<UnitModel> prospectTargets = new List<UnitModel>();
            foreach (UnitModel unit in enemyArmy.EnabledAliveUnits)
            {
                if (!unit.IsMeleeFighting || artilleryType == UnitType.Ballista)
                {
                    prospectTargets.Add(unit);
                    continue;
                }
                UnitModel enemySubUnit = unit.CurrentState.Enemy;
                if (enemySubUnit != null && enemySubUnit.AliveSoldiers.Count < unit.AliveSoldiers.Count && enemySubUnit.AliveSoldiers.Count < 5)
                    prospectTargets.Add(unit);
            }

            // A mangonel picks the lowest Armour × (1 + dead soldiers); other artillery picks the
            // highest Armour × alive soldiers.
            Comparison<UnitModel> compar = ArmourTypeComparisonForArtillery;
            if (mangonel)
                compar = ArmourTypeComparisonForArtilleryFavoringLowArmour;

            return prospectTargets.Minimum(compar);
        }

        private UnitModel GetBestTakeAimTarget()
        {
            // Candidates are own ranged units with no active power, ranked with the highest alive
            // × RangeAttackValue first.
            List<UnitModel> prospectTargets = new List<UnitModel>();
            foreach (UnitModel unit in m_army.EnabledAliveUnits)
            {
                if (unit.RangeWeapon != RangeWeaponType.None && unit.CurrentState.ActivePowerType == PowerType.None)
                    prospectTargets.Add(unit);
            }
            return prospectTargets.Minimum(TakeAimComparison);
        }

        private UnitModel GetBestReinforceTarget()
        {
            // Candidates are own units in melee with no active power and fewer alive soldiers than
            // SoldierCount, ranked with the highest AttackValue first.
            List<UnitModel> prospectTargets = new List<UnitModel>();
            foreach (UnitModel unit in m_army.EnabledAliveUnits)
            {
                if (unit.IsInMelee && unit.CurrentState.ActivePowerType == PowerType.None && unit.AliveSoldiers.Count < unit.SoldierCount)
                    prospectTargets.Add(unit);
            }
            return prospectTargets.Minimum(ReinforceComparison);
        }

        private UnitModel GetBestLastStandTarget()
        {
            List<UnitModel> prospectTargets = new List<UnitModel>();
            foreach (UnitModel unit in m_army.EnabledAliveUnits)
            {
                if (unit.IsInMelee && unit.CurrentState.ActivePowerType == PowerType.None)
                    prospectTargets.Add(unit);
            }
            return prospectTargets.Minimum(LastStandComparison);
        }

        private UnitModel GetBestShieldWallTarget()
        {
            // Candidates are shielded own units with no active power that are neither marching nor
            // waiting for melee.
            List<UnitModel> allUnits = new List<UnitModel>();
            foreach (UnitModel unit in m_army.EnabledAliveUnits)
            {
                if (unit.Shield != ShieldType.None && unit.CurrentState.ActivePowerType == PowerType.None && !unit.IsMarching && !unit.IsMeleeWaiting)
                    allUnits.Add(unit);
            }
            return allUnits.Minimum(ShieldWallComparison);
        }

        private UnitModel GetBestWarCryTarget()
        {
            // War Cry and Slay Them All use the same candidates, own units in melee with no active
            // power, and differ only in their comparison.
            List<UnitModel> allUnits = new List<UnitModel>();
            foreach (UnitModel unit in m_army.EnabledAliveUnits)
            {
                if (unit.IsInMelee && unit.CurrentState.ActivePowerType == PowerType.None)
                    allUnits.Add(unit);
            }
            return allUnits.Minimum(WarCryComparison);
        }

        private UnitModel GetSlayThemAllStanceTarget()
        {
            List<UnitModel> allUnits = new List<UnitModel>();
            foreach (UnitModel unit in m_army.EnabledAliveUnits)
            {
                if (unit.IsInMelee && unit.CurrentState.ActivePowerType == PowerType.None)
                    allUnits.Add(unit);
            }
            return allUnits.Minimum(OffensiveStanceComparison);
        }

        /// <summary>
        /// Calculates the match-up score of the unit against the enemy unit
        /// </summary>
        private int ScoreUnitMatch(UnitModel unit, UnitModel enemy)
        {
            // Base score of 1 plus bonuses, judged from unit's side against enemy. A spear unit
            // facing non-ranged cavalry scores 1 + 8 = 9. Non-spear cavalry facing that spear unit
            // scores 1 + 6 = 7: its cavalry bonus needs a non-spear enemy, so only the anti-spear
            // bonus applies.
            int score = 1;
            if (enemy.HasRangeAttack)
                score += 10;
            if (unit.ContactWeapon == ContactWeaponType.Spear && enemy.IsCavalry)
                score += 8;
            if (unit.IsCavalry && enemy.ContactWeapon != ContactWeaponType.Spear)
                score += 6;
            if (unit.ContactWeapon != ContactWeaponType.Spear && enemy.ContactWeapon == ContactWeaponType.Spear)
                score += 6;
            if (!unit.HasRangeAttack && enemy.HasRangeAttack)
                score += 4;
            return score;
        }

        /// <summary>
        /// Calculate the best enemy unit to target with a taunt
        /// </summary>
        private UnitModel GetBestTauntTarget(UnitModel unit)
        {
            ArmyModel army = m_army.EnemyArmy;
            int maxScore = 0;
            UnitModel maxUnit = null;
            foreach (UnitModel enemyUnit in army.EnabledAliveUnits)
            {
                // Only enemies in adjacent lanes, where Y differs by exactly 1, that are not
                // taunted or taunting and pass CanTaunt are scored.
                if (Math.Abs(unit.CurrentState.Y - enemyUnit.CurrentState.Y) != 1)
                    continue;
                if (enemyUnit.IsTaunted || enemyUnit.IsMeleeTaunting)
                    continue;
                if (!unit.CanTaunt(enemyUnit))
                    continue;
                int score;
                // For an enemy already fighting, the advantage its current opponent holds is
                // compared with the advantage this unit would get. If the existing advantage is
                // larger, the score is 0 and that enemy cannot be chosen.
                if (enemyUnit.IsMeleeFighting && enemyUnit.CurrentState.Enemy != null)
                {
                    UnitModel enemyUnit2 = enemyUnit.CurrentState.Enemy;
                    int scoreAA = ScoreUnitMatch(enemyUnit2, enemyUnit) - ScoreUnitMatch(enemyUnit, enemyUnit2);
                    int scoreBB = ScoreUnitMatch(unit, enemyUnit) - ScoreUnitMatch(enemyUnit, unit);
                    if (scoreAA > scoreBB)
                        score = 0;
                    else
                        score = ScoreUnitMatch(unit, enemyUnit) * unit.AliveSoldiers.Count - ScoreUnitMatch(enemyUnit, unit) * enemyUnit.AliveSoldiers.Count;
                }
                else
                    score = ScoreUnitMatch(unit, enemyUnit) * unit.AliveSoldiers.Count - ScoreUnitMatch(enemyUnit, unit) * enemyUnit.AliveSoldiers.Count;
                // maxScore starts at 0, so only positive scores count and the result is null when
                // none is positive. Ties keep the enemy found first.
                if (score > maxScore)
                {
                    maxScore = score;
                    maxUnit = enemyUnit;
                }
            }
            return maxUnit;
        }

        /// <summary>
        /// Calculates the optimal place that the artillery should strike to cover the most targets
        /// </summary>
        /// <remarks>
        /// Attempts to find the optimal position of the AOE artillery during an attack via a Dawn-Dusk like approximation using 6 sectors.
        /// </remarks>
        private Vector2D GetBestArtilleryTarget(ArtilleryModel artillery, UnitModel targetUnit)
        {
            // A ballista aims at a single soldier, and any other artillery at the centre of a
            // cluster.
            return artillery.Type == UnitType.Ballista ? GetBestBallistaTarget(targetUnit) : GetBestAOEArtilleryTarget(targetUnit);
        }

        private Vector2D GetBestBallistaTarget(UnitModel targetUnit)
        {
            // Indexes AliveSoldiers with a random value below its count.
            return targetUnit.AliveSoldiers[m_simulation.Random.Next(targetUnit.AliveSoldiers.Count)].Position;
        }

        private Vector2D GetBestAOEArtilleryTarget(UnitModel targetUnit)
        {
            UnitModel.ModelState currentState = targetUnit.CurrentState;
            // Six random points inside the alive bounding box act as sector keys. A repeated point
            // overwrites the same entry, so fewer than six sectors may exist.
            Dictionary<Vector2D, Vector2D> touchCentre = new Dictionary<Vector2D, Vector2D>(6);
            Dictionary<Vector2D, int> touchCount = new Dictionary<Vector2D, int>(6);
            for (int i = 0; i < 6; i++)
            {
                Vector2D sector = new Vector2D(m_simulation.Random.Next(currentState.AliveBoundingBoxMin.x, currentState.AliveBoundingBoxMax.x), m_simulation.Random.Next(currentState.AliveBoundingBoxMin.y, currentState.AliveBoundingBoxMax.y));
                touchCentre[sector] = Vector2D.Zero;
                touchCount[sector] = 0;
            }

            // Each soldier joins its nearest sector, adding its position to that sector's sum and
            // raising its count. A soldier with no sector closer than 9999 leaves closestSector at
            // AliveCentrePosition and is skipped, unless that point happens to be a key.
            foreach (SoldierModel soldier in targetUnit.AliveSoldiers)
            {
                Vector2D closestSector = targetUnit.AliveCentrePosition;
                Fixed32 closestDistance = 9999;
                foreach (KeyValuePair<Vector2D, Vector2D> pair in touchCentre)
                {
                    Fixed32 distance = (soldier.Position - pair.Key).Magnitude;
                    if (distance >= closestDistance)
                        continue;
                    closestSector = pair.Key;
                    closestDistance = distance;
                }
                if (!touchCentre.ContainsKey(closestSector))
                    continue;
                touchCentre[closestSector] += soldier.Position;
                touchCount[closestSector]++;
            }

            // Picks the sector holding the most soldiers and aims at the mean of their positions;
            // three soldiers summing to (30, 60) give (10, 20). If no sector got any soldiers,
            // AliveCentrePosition is used. Ties keep the first sector met in enumeration.
            Vector2D targetVector = targetUnit.AliveCentrePosition;
            int maximumTouchCount = 0;
            foreach (KeyValuePair<Vector2D, int> countPair in touchCount)
                if (countPair.Value > maximumTouchCount)
                {
                    maximumTouchCount = countPair.Value;
                    targetVector = touchCentre[countPair.Key] / countPair.Value;
                }
            return targetVector;
        }

        /// <remarks>
        /// Finds the enemy unit that most of the own ranged units and artilleries would target
        /// </remarks>
        private UnitModel GetBestScoutTarget()
        {
            // artilleryApparentTargets[UnitModel] = The number of ranged units and artilleries that would target the unit
            Dictionary<UnitModel, int> artilleryApparentTargets = new  Dictionary<UnitModel, int>();
            // Each own ranged unit votes for the target GetBestRangedTargetForUnit would give it.
            // This loop walks AliveUnits, not EnabledAliveUnits.
            foreach (UnitModel playerUnit in m_army.AliveUnits)
            {
                if (!playerUnit.HasRangeAttack)
                    continue;
                UnitModel unitPossibleTarget = GetBestRangedTargetForUnit(playerUnit);
                if (unitPossibleTarget == null)
                    continue;
            
                if (artilleryApparentTargets.ContainsKey(unitPossibleTarget))
                    artilleryApparentTargets[unitPossibleTarget]++;
                else
                    artilleryApparentTargets.Add(unitPossibleTarget, 1);
            }
            // Each artillery piece adds a vote for its unit-level pick, whether or not it can fire
            // now.
            foreach (ArtilleryModel artillery in m_army.Artilleries)
            {
                UnitModel unitPossibleTarget = GetBestArtilleryTarget(artillery.Type);
                if (unitPossibleTarget == null)
                    continue;
                if (artilleryApparentTargets.ContainsKey(unitPossibleTarget))
                    artilleryApparentTargets[unitPossibleTarget]++;
                else
                    artilleryApparentTargets.Add(unitPossibleTarget, 1);
            }
            if (artilleryApparentTargets.Count == 0)
                return null;

            // With a start of -1 and a strict comparison, the first pair holding the highest count
            // wins.
            int maxCount = -1;
            UnitModel maxUnit = null;
            foreach (KeyValuePair<UnitModel, int> pair in artilleryApparentTargets)
            {
                if (maxCount >= pair.Value)
                    continue;
                maxCount = pair.Value;
                maxUnit = pair.Key;
            }
            return maxUnit;
        }
    }
}
