/*
 * Drives one army as a computer opponent: each update, the overridden methods decide whether to
 * swap formation slots, assign ranged targets, fire artillery, use powers and unit skills, taunt
 * enemies and time cavalry charge boosts. Most decisions follow one pattern: score every candidate
 * unit or matchup with a small formula, add it to a Tier3AiPossibleTargetList, and act on whatever
 * GetTarget returns. Swapping, range targeting and taunting each wait until their unit action is
 * fully recharged and a random cooldown has run out. Recent swaps and taunts are remembered for a
 * fixed time so they are not repeated. Charge timing keeps per-unit state in three dictionaries
 * keyed by UniqueID, which are cleared together when a boost starts.
 */
using System;
using System.Collections.Generic;

namespace KingdomsBattle
{
    /// <summary>
    /// Tier 3 player built on AIPlayer; it uses m_army, m_simulation and
    /// m_delayToNextArtilleryUseAttempt, none of which are declared in this class.
    /// </summary>
    internal class Tier3AIPlayer : AIPlayer
    {
        /// <summary>
        /// Battle second, as returned by GetBattleDurationInSeconds, when Overwhelm was last
        /// applied; it starts at 0, so the first idle span is measured from the start of the
        /// battle.
        /// </summary>
        private int m_overWhelmLastUsed;

        /// <summary>
        /// Countdown before the next swap attempt; starting at zero means the first attempt happens
        /// as soon as unit action 0 is fully recharged, and every attempt refills it from
        /// GetRandomCooldown.
        /// </summary>
        private Fixed32 m_swapTimer;
        /// <summary>
        /// Same countdown for range target assignment, gated by unit action 1.
        /// </summary>
        private Fixed32 m_fireTimer;
        /// <summary>
        /// Same countdown for taunts, gated by unit action 3.
        /// </summary>
        private Fixed32 m_tauntTimer;

        /// <summary>
        /// Lifetime given to each new entry of m_swappedList and m_tauntedList;
        /// UpdateSwapAndTauntLists subtracts deltaTime until it reaches zero, and until then the
        /// same swap or taunt is refused.
        /// </summary>
        private readonly Fixed32 m_tauntSwapPositionBasedTimer = (Fixed32)45;
        /// <summary>
        /// Recently executed swaps with their remaining block time; UpdateSwapPositions rejects any
        /// result already present, so the key type's equality decides what counts as the same swap.
        /// </summary>
        private readonly Dictionary<Tier3AiSwapResult,Fixed32> m_swappedList = new Dictionary<Tier3AiSwapResult, Fixed32>();
        /// <summary>
        /// Recently executed taunts with their remaining block time, checked and filled by
        /// UpdateTauntEnemies.
        /// </summary>
        private readonly Dictionary<Tier3AiUnitMatchup, Fixed32> m_tauntedList = new Dictionary<Tier3AiUnitMatchup, Fixed32>();
        /// <summary>
        /// Charge quality rolled once per cavalry unit and kept until its charge boost starts.
        /// </summary>
        private readonly Dictionary<int, ChargeQualityType> m_chargeQuality = new Dictionary<int, ChargeQualityType>();
        /// <summary>
        /// Remaining delay before each unit's charge boost, counted down by deltaTime in
        /// UpdateCharge.
        /// </summary>
        private readonly Dictionary<int, Fixed32> m_chargeTimes = new Dictionary<int, Fixed32>();
        /// <summary>
        /// Marks units whose charge time has already been recomputed once after the first
        /// calculation; an entry only exists while m_chargeTimes also holds that unit, which
        /// UpdateCharge relies on when it reads the stored time.
        /// </summary>
        private readonly Dictionary<int, bool> m_recalculated = new Dictionary<int, bool>();

        /// <summary>
        /// Passes ConsumableType.None to the base, so this player is created without a consumable.
        /// </summary>
        public Tier3AIPlayer(ArmyModel army, BattleSimulation simulation)
            : base(army, simulation, ConsumableType.None)
        {
        }

        /// <summary>
        /// Ages every remembered swap and taunt by deltaTime and forgets those whose time has run
        /// out. Example: an entry added with 45 and aged by 0.1 per call is removed on the call
        /// that brings it to zero or below, after about 450 calls.
        /// </summary>
        protected override void UpdateSwapAndTauntLists(Fixed32 deltaTime)
        {
            // The keys are copied into these lists first, so the loops below run over the copies
            // while the dictionaries themselves are updated and shrunk.
            var alreadySwappedForRemove = new List<Tier3AiSwapResult>();
            var alreadyTauntedForRemove = new List<Tier3AiUnitMatchup>();

            foreach (var alreadySwapped in m_swappedList)
            {
                alreadySwappedForRemove.Add(alreadySwapped.Key);
            }
            foreach (var alreadyTaunted in m_tauntedList)
            {
                alreadyTauntedForRemove.Add(alreadyTaunted.Key);
            }
            foreach (var swapped in alreadySwappedForRemove)
            {
                m_swappedList[swapped] -= deltaTime;
                // Zero counts as expired, so no entry stays with a non-positive time.
                if (m_swappedList[swapped] <= Fixed32.Zero)
                {
                    m_swappedList.Remove(swapped);
                }
            }
            foreach (var taunted in alreadyTauntedForRemove)
            {
                m_tauntedList[taunted] -= deltaTime;
                if (m_tauntedList[taunted] <= Fixed32.Zero)
                {
                    m_tauntedList.Remove(taunted);
                }
            }
        }

        /// <summary>
        /// Tries at most one formation swap per attempt. It waits for unit action 0 and the swap
        /// cooldown, asks a Tier3AiBattlefieldView for scored swap candidates, and moves one unit
        /// into the other slot.
        /// </summary>
        protected override void UpdateSwapPositions(Fixed32 deltaTime)
        {
            // Exact equality with One means the action must be fully recharged; any partial
            // progress skips the whole method, including the cooldown countdown.
            if (m_army.UnitActions[0].RechargeProgress != Fixed32.One)
            {
                return;
            }
            // The timer is only decremented while positive; once this call brings it to zero or
            // below, the attempt proceeds in the same call. Example: 0.5 left and deltaTime 0.6
            // leave -0.1, so the code below runs.
            if (m_swapTimer > Fixed32.Zero)
            {
                m_swapTimer -= deltaTime;
                if (m_swapTimer > Fixed32.Zero)
                {
                    return;
                }
            }
            // The cooldown is refilled before it is known whether a swap happens, so a fruitless
            // attempt still waits a full cooldown.
            m_swapTimer = GetRandomCooldown();
            var battlefieldView = new Tier3AiBattlefieldView(m_army, m_army.EnemyArmy, m_simulation);
            var targets = new Tier3AiPossibleTargetList<Tier3AiSwapResult>(m_simulation);
            battlefieldView.AddPossibleSwapTargets(targets);
            var swapResult = targets.GetTarget();

            // Check to see if we can actually do a swap at this position.
            if (swapResult == null || (swapResult != null && m_swappedList.ContainsKey(swapResult)))
            {
                return;
            }
            // Either slot may be empty; the swap is abandoned only when both are.
            var mainUnit = m_army.GetUnit(swapResult.X, swapResult.Y);
            var swapUnit = m_army.GetUnit(swapResult.SwapX, swapResult.SwapY);
            if (mainUnit == null && swapUnit == null)
            {
                return;
            }
            m_swappedList.Add(swapResult, m_tauntSwapPositionBasedTimer); // add to list before making swap
            // When the first slot is empty, the unit in the second slot moves into it; in every
            // other case the first slot's unit is the one moved to the second slot with
            // ChangeSlot.
            if (mainUnit == null && swapUnit != null)
                swapUnit.ChangeSlot(swapResult.X, swapResult.Y, null);
            else
                mainUnit.ChangeSlot(swapResult.SwapX, swapResult.SwapY, null);

            // The Move action is started once for each executed swap.
            m_army.StartUnitAction(UnitActionType.Move);
        }

        /// <summary>
        /// Applies powers once at least 15 whole seconds of battle have passed. It first decides on
        /// Overwhelm with a time-based score, then, for every power that is not recharging, scores
        /// candidates with the matching AddPossible helper and applies the power to the chosen
        /// unit.
        /// </summary>
        protected override void UpdateUsePowers(Fixed32 deltaTime)
        {
            // no powers are used during the first seconds of the battle
            if (GetBattleDurationInSeconds() < 15)
            {
                return;
            }
            // check if I can use an overwhelm now
            var aiSettings = m_simulation.AISettings;
            // GetPower can come back null when the army lacks Overwhelm, in which case this whole
            // block is skipped.
            var overwhelm = m_army.GetPower(PowerType.Overwhelm);
            if (overwhelm != null && overwhelm.Type == PowerType.Overwhelm && !m_army.IsPowerRecharging(overwhelm.Type))
            {
                // The threshold is compared in the same whole-second units as overwhelmTime below.
                var overwhelmThreshold = aiSettings.Tier3OverwhelmThreshold;
                // Starts as whole seconds since the last Overwhelm and grows by 30 for each of the
                // first four unit actions not fully recharged and for each other power still
                // recharging, so a busy army reaches the threshold sooner. Example: 60 idle
                // seconds, two actions and one power recharging give 60 + 60 + 30 = 150, which
                // fires against a threshold of 120.
                var overwhelmTime = GetBattleDurationInSeconds() - m_overWhelmLastUsed;
                for (var i = 0; i < 4; i++)
                {
                    if (m_army.UnitActions[i].RechargeProgress < Fixed32.One) // if skill action not ready, add another 30 second penalty
                    {
                        overwhelmTime += 30;
                    }
                }
                foreach (var power in m_army.Powers)
                {
                    // None and Overwhelm itself add no penalty.
                    if (power.Type == PowerType.None || power.Type == PowerType.Overwhelm)
                    {
                        continue;
                    }
                    if (m_army.IsPowerRecharging(power.Type))
                    {
                        overwhelmTime += 30;
                    }
                }
                // Strictly greater: a score equal to the threshold waits. After applying, the
                // recorded second resets the idle span to zero.
                if (overwhelmTime > overwhelmThreshold)
                {
                    m_army.TryApplyPower(overwhelm.Type, null);
                    m_overWhelmLastUsed = GetBattleDurationInSeconds();
                }
            }
            // continue with other unit powers (other than overwhelm)
            foreach (var power in m_army.Powers)
            {
                // A recharging power is skipped before any scoring work is done for it.
                if (m_army.IsPowerRecharging(power.Type))
                {
                    continue;
                }
                // A fresh list per power, so candidates of different powers never compete with
                // each other; a power type without a case below leaves the list empty.
                var targets = new Tier3AiPossibleTargetList<Tier3AiUnitMatchup>(m_simulation);
                switch (power.Type)
                {
                    case PowerType.WarCry:
                        AddPossibleWarCryTarget(targets);
                        break;
                    case PowerType.ShieldWall:
                        AddPossibleShieldWallTargets(targets);
                        break;
                    case PowerType.Swarm:
                        AddPossibleSwarmTargets(targets);
                        break;
                    case PowerType.Scout:
                        AddPossibleScoutTargets(targets);
                        break;
                    case PowerType.SlayThemAll:
                        AddPossibleSlayThemAllTargets(targets);
                        break;
                    case PowerType.TakeAim:
                        AddPossibleTakeAimTargets(targets);
                        break;
                    case PowerType.Reinforce:
                        AddPossibleReinforceTargets(targets);
                        break;
                    case PowerType.LastStand:
                        AddPossibleLastStandTargets(targets);
                        break;
                }
                // GetTarget may yield null, for instance when no candidate passed the helper's
                // filters; then nothing is applied for this power.
                var chosenTarget = targets.GetTarget();
                if (chosenTarget != null)
                {
                    // Swarm and Scout are aimed at an enemy unit, so their helpers fill EnemyUnit;
                    // every other power here targets one of our own units through OwnUnit,
                    // matching which side each helper fills in.
                    var twoSided = power.Type == PowerType.Swarm || power.Type == PowerType.Scout;
                    var target = (twoSided ? chosenTarget.EnemyUnit : chosenTarget.OwnUnit);
                    // CanApplyPower is checked here without a unit, on top of the per-unit check
                    // most helpers do; the Scout helper does none, so for Scout this is the only
                    // check before TryApplyPower.
                    if (target != null && m_army.CanApplyPower(power.Type))
                    {
                        m_army.TryApplyPower(power.Type, target);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns a ranged target to at most one of our ranged units per attempt, gated by unit
        /// action 1 and the fire cooldown in the same way as swapping.
        /// </summary>
        protected override void UpdateAssignRangeTargets(Fixed32 deltaTime)
        {
            if (m_army.UnitActions[1].RechargeProgress != Fixed32.One)
            {
                return;
            }
            if (m_fireTimer > Fixed32.Zero)
            {
                m_fireTimer -= deltaTime;
                if (m_fireTimer > Fixed32.Zero)
                {
                    return;
                }
            }
            // Refilled before any target is found, so an attempt that assigns nothing still waits
            // a full cooldown.
            m_fireTimer = GetRandomCooldown();
            var unitsWithEnemies = new List<UnitModel>();
            var unitsWithoutEnemies = new List<UnitModel>();
            // Splits ranged units by whether they already have a RangeEnemy; units without a
            // ranged attack are ignored.
            foreach (var unit in m_army.AliveUnits)
            {
                if (!unit.HasRangeAttack)
                {
                    continue;
                }
                if (unit.CurrentState.RangeEnemy != null)
                {
                    unitsWithEnemies.Add(unit);
                }
                else
                {
                    unitsWithoutEnemies.Add(unit);
                }
            }
            // prefer units that have no ranged enemy yet
            var sortedList = (unitsWithoutEnemies.Count == 0 ? unitsWithEnemies : unitsWithoutEnemies);
            // Units are tried in AliveUnits order; the first whose chosen target passes
            // CanRangeTarget gets it and the loop stops, so a rejected target lets the next unit
            // try. While any untargeted unit exists, only those units are tried, even if none of
            // them finds a target.
            foreach (var unit in sortedList)
            {
                var targets = new Tier3AiPossibleTargetList<Tier3AiUnitMatchup>(m_simulation);
                AddPossibleRangeTargetsForUnit(unit, targets);
                var chosenTarget = targets.GetTarget();
                if (chosenTarget != null && chosenTarget.EnemyUnit != null && unit.CanRangeTarget(chosenTarget.EnemyUnit))
                {
                    // Overwrites RangeEnemy directly, then starts the Fire action once for the
                    // whole attempt.
                    unit.CurrentState.RangeEnemy = chosenTarget.EnemyUnit;
                    m_army.StartUnitAction(UnitActionType.Fire);
                    break;
                }
            }
        }

        /// <summary>
        /// Fires at most one artillery piece per attempt; the delay is reduced on every call and
        /// only a shot resets it, so while nothing fires, the method retries on every call.
        /// </summary>
        protected override void UpdateUseArtillery(Fixed32 deltaTime)
        {
            m_delayToNextArtilleryUseAttempt -= deltaTime;
            if (m_delayToNextArtilleryUseAttempt > Fixed32.Zero)
            {
                return;
            }
            // Pieces that cannot fire now are skipped; each ready piece scores enemy units with
            // the helper for its type, and any other type leaves the list empty.
            foreach (var artillery in m_army.Artilleries)
            {
                if (!artillery.CanFireNow)
                {
                    continue;
                }
                var targets = new Tier3AiPossibleTargetList<Tier3AiUnitMatchup>(m_simulation);
                switch (artillery.Type)
                {
                    case UnitType.Ballista:
                        AddPossibleBallistaTargets(targets);
                        break;
                    case UnitType.Mangonel:
                        AddPossibleMangonelTargets(targets);
                        break;
                    case UnitType.Trebuchet:
                        AddPossibleTrebuchetTargets(targets);
                        break;
                }
                var chosenTarget = targets.GetTarget();
                if (chosenTarget != null && chosenTarget.EnemyUnit != null)
                {
                    // The chosen unit is turned into an aim point by clustering its soldiers in
                    // GetBestAOEArtilleryTarget; TryFire's result is not checked, and the loop
                    // ends either way.
                    var bestTargetPos = GetBestArtilleryTarget(artillery, chosenTarget.EnemyUnit);
                    artillery.TryFire(bestTargetPos);
                    // Re-enable using artillery again in a few seconds.
                    m_delayToNextArtilleryUseAttempt = m_simulation.AISettings.UseArtilleryTime;
                    break;
                }
            }
        }

        /// <summary>
        /// Checks every alive unit whose active skill has not been used yet and starts it when
        /// CanActivateActiveSkill agrees; no cooldown gates this method, so it runs on every call.
        /// </summary>
        protected override void UpdateUseUnitSkills(Fixed32 deltaTime)
        {
            foreach (var unit in m_army.AliveUnits)
            {
                if (unit.CurrentState.ActiveSkillUsed)
                {
                    continue;
                }
                if (CanActivateActiveSkill(unit))
                {
                    unit.TryStartActiveSkill();
                }
            }
        }

        /// <summary>
        /// Taunts at most once per attempt, gated by unit action 3 and the taunt cooldown;
        /// candidates from all eligible units are pooled into one list, so matchups of different
        /// units compete in a single GetTarget call.
        /// </summary>
        protected override void UpdateTauntEnemies(Fixed32 deltaTime)
        {
            if (m_army.UnitActions[3].RechargeProgress != Fixed32.One)
            {
                return;
            }
            if (m_tauntTimer > Fixed32.Zero)
            {
                m_tauntTimer -= deltaTime;
                if (m_tauntTimer > Fixed32.Zero)
                {
                    return;
                }
            }
            m_tauntTimer = GetRandomCooldown();
            var targets = new Tier3AiPossibleTargetList<Tier3AiUnitMatchup>(m_simulation);
            // Only front row units are able to taunt.
            foreach (var unit in m_army.AliveUnits)
            {
                // Any X above 0 is skipped, and so is a unit that reports it cannot taunt anyone.
                if (unit.CurrentState.X > 0 || !unit.CanTauntAnyone)
                {
                    continue;
                }
                AddPossibleTauntTargetsForUnit(unit, targets);
            }
            var chosenTarget = targets.GetTarget();
            if (chosenTarget != null)
            {
                // A remembered taunt ends the attempt; the cooldown is already refilled, so no
                // other matchup is tried until it runs out again.
                if(m_tauntedList.ContainsKey(chosenTarget))
                    return;

                // Both sides must be set, because TauntEnemy is called on OwnUnit with EnemyUnit.
                if (chosenTarget.EnemyUnit == null || chosenTarget.OwnUnit == null)
                    return;

                chosenTarget.OwnUnit.TauntEnemy(chosenTarget.EnemyUnit);
                m_army.StartUnitAction(UnitActionType.Taunt);
                m_tauntedList.Add(chosenTarget, m_tauntSwapPositionBasedTimer);// add to list to prevent taunts repeated
            }
        }

        /// <summary>
        /// Times each cavalry unit's charge boost: it rolls a charge quality once, computes a delay
        /// from GetOptimalChargeTimeForUnit plus a quality-dependent error, counts that delay down
        /// by deltaTime, and starts the boost when it falls below zero, clearing the unit's stored
        /// state.
        /// </summary>
        protected override void UpdateCharge(Fixed32 deltaTime)
        {
            var aiSettings = m_simulation.AISettings;
            // Work out if I can charge now
            foreach (var unit in m_army.EnabledAliveUnits)
            {
                // Only related for Cavalry
                if (!unit.CanChargeBoost)
                {
                    continue;
                }
                // Set the measurement as to how good this charge is
                if (!m_chargeQuality.ContainsKey(unit.UniqueID))
                {
                    // n chance that this will be a perfect charge
                    var quality = ChargeQualityType.Missed;
                    {
                        // The settings are percentages; dividing by 100 turns, for example, 20
                        // into the fraction 0.2 passed to Roll.
                        var perfectChance = (Fixed32)(aiSettings.Tier3PerfectChargeChance) / Fixed32.OneHundred;
                        if (m_simulation.Random.Roll(perfectChance))
                        {
                            quality = ChargeQualityType.Perfect;
                        }
                        else
                        {
                            // Average is only rolled after the perfect roll fails, so its chance
                            // applies to the remaining cases, not to all of them.
                            var averageChance = (Fixed32)(aiSettings.Tier3AverageChargeChance) / Fixed32.OneHundred;
                            if (m_simulation.Random.Roll(averageChance))
                            {
                                quality = ChargeQualityType.Average;
                            }
                        }
                    }
                    // The quality is stored even if the unit has no enemy yet, and it stays until
                    // the unit's boost starts.
                    m_chargeQuality.Add(unit.UniqueID, quality);
                }
                // Work out an optimal charge time
                // We need to recalculate this if the optimal time is too high. This can happen
                // if the opponent suddenly engages in melee that may take too long before we get to it.
                var shouldRecalculate = false;
                // Without an enemy the unit is skipped entirely, so a stored countdown pauses
                // instead of running down.
                var enemy = unit.CurrentState.Enemy;
                if (enemy == null)
                {
                    continue;
                }
                // Any enemy charge phase other than Start asks for a new time, and so does a
                // missing stored time.
                if (enemy.CurrentState.ChargePhase != UnitModel.ChargePhase.Start)
                {
                    shouldRecalculate = true;
                }
                if (!m_chargeTimes.ContainsKey(unit.UniqueID))
                {
                    shouldRecalculate = true;
                }
                // A unit that was already recalculated never recalculates again until its boost
                // starts, whatever the enemy's phase. Because m_recalculated only holds units that
                // also have a stored time, the read of m_chargeTimes below cannot miss.
                if (m_recalculated.ContainsKey(unit.UniqueID) && m_recalculated[unit.UniqueID])
                {
                    shouldRecalculate = false;
                }
                Fixed32 time;
                if (!shouldRecalculate)
                {
                    time = m_chargeTimes[unit.UniqueID];
                    time -= deltaTime;
                }
                else
                {
                    time = GetOptimalChargeTimeForUnit(unit);
                    Fixed32 relativeErrorMsec;
                    // Perfect adds nothing. Average adds a random offset within plus or minus
                    // Tier3AverageChargePerturbationMsec divided by 1000, so 250 gives ±0.25.
                    // Missed, and any other quality, adds a flat 100.
                    switch (m_chargeQuality[unit.UniqueID])
                    {
                        case ChargeQualityType.Perfect:
                            relativeErrorMsec = Fixed32.Zero;
                            break;
                        case ChargeQualityType.Average:
                            {
                                var maxError = (Fixed32)(aiSettings.Tier3AverageChargePerturbationMsec) / Fixed32.OneThousand;
                                // Each recalculation draws a new offset.
                                relativeErrorMsec = m_simulation.Random.Next(-maxError, maxError);
                                break;
                            }
                        default:
                            relativeErrorMsec = Fixed32.OneHundred;
                            break;
                    }
                    time += relativeErrorMsec;
                }
                // Strictly below zero: a time of exactly zero is stored, and the boost starts on a
                // later call.
                if (time < Fixed32.Zero)
                {
                    // Clean up unused values
                    if (m_chargeQuality.ContainsKey(unit.UniqueID))
                    {
                        m_chargeQuality.Remove(unit.UniqueID);
                    }
                    if (m_chargeTimes.ContainsKey(unit.UniqueID))
                    {
                        m_chargeTimes.Remove(unit.UniqueID);
                    }
                    if (m_recalculated.ContainsKey(unit.UniqueID))
                    {
                        m_recalculated.Remove(unit.UniqueID);
                    }
                    // Start a charge
                    unit.StartChargeBoost();
                    continue;
                }

                // After a charge starts nothing is stored, so the next tick rolls a new quality
                // and recalculates the timing. The quality lookup only runs when a
                // recalculation is forced.
                if (m_chargeTimes.ContainsKey(unit.UniqueID))
                {
                    // Overwrites the countdown; if this value came from a recalculation, the unit
                    // is marked so its time from now on only counts down. Add cannot collide,
                    // because shouldRecalculate is only true for an unmarked unit.
                    m_chargeTimes[unit.UniqueID] = time;
                    if (shouldRecalculate)
                    {
                        m_recalculated.Add(unit.UniqueID, true);
                    }
                }
                else
                {
                    // The first calculation is stored without a mark, which leaves room for
                    // exactly one later recalculation. Example: the first call stores 3.0; on the
                    // next, the enemy has left Start, so a new time is computed, stored and
                    // marked, then counted down to below zero.
                    m_chargeTimes.Add(unit.UniqueID, time);
                }
            }
        }

        /// <summary>
        /// Draws a cooldown between 2 and 4 from the simulation's Random; swapping, range targeting
        /// and taunting all use it.
        /// </summary>
        private Fixed32 GetRandomCooldown()
        {
            var defaultCooldown = Fixed32.Two;
            return m_simulation.Random.Next(defaultCooldown, defaultCooldown * Fixed32.Two);
        }

        #region Taunting Critiria Matchups

        /// <summary>
        /// Taunting is one of the most subjectively strongest action a player can use to protect his formation.
        /// Herein we evaluate the matchup of ownUnit+enemyUnit, used both before and after taunting.
        /// </summary>
        private Fixed32 EvaluateCurrentMatchupForTaunt(UnitModel ownUnit, UnitModel enemyUnit)
        {
            // With no own unit, which happens when the enemy currently has no opponent, the score
            // is the enemy type's mod against itself minus 1, taken without alive-fraction
            // scaling.
            if (ownUnit == null)
            {
                return (Fixed32)(m_simulation.BattleSystemSettings.MeleeDefenceMods[(int)enemyUnit.MeleeType, (int)enemyUnit.MeleeType] - 1);
            }
            // Otherwise, the mod of our melee type against theirs is scaled by both alive
            // fractions, halved when our unit is ranged and doubled when theirs is. Example: mod
            // 120 with 80% and 50% alive gives 48, or 96 if the enemy is ranged.
            Fixed32 value = (Fixed32)m_simulation.BattleSystemSettings.MeleeDefenceMods[(int)ownUnit.MeleeType, (int)enemyUnit.MeleeType];
            value *= ownUnit.AliveFraction;
            value *= enemyUnit.AliveFraction;
            if (ownUnit.HasRangeAttack)
            {
                value *= Fixed32.Half;
            }
            if (enemyUnit.HasRangeAttack)
            {
                value *= Fixed32.Two;
            }

            return value;
        }

        /// <summary>
        /// Evaluating taunt results on current matchup and filling matchups for final decision construction
        /// </summary>
        private void AddPossibleTauntTargetsForUnit(UnitModel ownUnit, Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            // Scores every enemy this unit can taunt by comparing the enemy's present matchup with
            // the one the taunt would create.
            foreach (var enemyUnit in m_army.EnemyArmy.EnabledAliveUnits)
            {
                if (!ownUnit.CanTaunt(enemyUnit))
                {
                    continue;
                }
                // The old matchup uses whatever unit the enemy is currently fighting, which may be
                // null.
                Fixed32 oldMatchupValue = EvaluateCurrentMatchupForTaunt(enemyUnit.CurrentState.Enemy, enemyUnit);
                Fixed32 currMatchupValue = EvaluateCurrentMatchupForTaunt(ownUnit, enemyUnit);
                // Only strictly better matchups are offered, ranked by the new matchup's score.
                // Example: old 50 against new 120 is added with 120; a tie at 50 adds nothing.
                if (currMatchupValue > oldMatchupValue)
                {
                    matchups.Add(currMatchupValue, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = ownUnit });
                }
            }
        }

        /// <summary>
        /// Ranks enemies for one of our ranged units, so one call fills the list for a single
        /// shooter.
        /// </summary>
        private void AddPossibleRangeTargetsForUnit(UnitModel ownRangedUnit, Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            var settings = m_simulation.BattleSystemSettings;
            foreach (var enemyUnit in m_army.EnemyArmy.EnabledAliveUnits)
            {
                if (!ownRangedUnit.CanRangeFireAt(enemyUnit))
                {
                    continue;
                }
                // Target value is higher when units die faster
                var value = (Fixed32)(100 - settings.RangeWeaponAtttackArmourMods[(int)ownRangedUnit.RangeWeapon, (int)enemyUnit.Armour]);
                // The shield mod is scaled down by the unit's Precision skill value as a
                // percentage, and Precision 100 removes it. Example: armour mod 40, shield mod 20,
                // no Precision: 100 - 40 - 20 = 40; with 20 enemy and 10 own soldiers and attack
                // 5, that becomes 40 × 2 × 1 × 5 = 400.
                value -= (Fixed32)settings.RangeWeaponAtttackShieldMods[(int)ownRangedUnit.RangeWeapon, (int)enemyUnit.Shield] * ((Fixed32)1 - ownRangedUnit.GetSkillValue(SkillType.Precision) / Fixed32.OneHundred);
                // Both soldier counts enter as tenths.
                value *= (Fixed32)enemyUnit.AliveSoldiers.Count;
                value *= Fixed32.OneTenth;
                value *= (Fixed32)ownRangedUnit.AliveSoldiers.Count;
                value *= Fixed32.OneTenth;
                value *= (Fixed32)ownRangedUnit.RangeAttackValue;
                // If the enemy unit is out of range and cannot be attacked, severly decrease the priority
                if (!ownRangedUnit.IsInMyRange(enemyUnit))
                {
                    // The out-of-range factor is 0.3 and the melee factor below is 0.5; both can
                    // apply, giving 0.15, so the 400 above becomes 120 out of range and 60 if the
                    // enemy is also in melee.
                    value = value * Fixed32.OneTenth * (Fixed32)3;
                }
                // If the enemy unit is in melee, decrease the priority.
                // Except if Take Aim is active on our unit.
                if (enemyUnit.IsInMelee && ownRangedUnit.ActivePowerType != PowerType.TakeAim)
                {
                    value = value * Fixed32.OneTenth * (Fixed32)5;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = ownRangedUnit });
            }
        }

        /// <summary>
        /// Ballista scores favour heavily armoured, populous, higher-tier enemies; OwnUnit stays
        /// null because the artillery piece fires, not a unit.
        /// </summary>
        private void AddPossibleBallistaTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            foreach (var enemyUnit in m_army.EnemyArmy.EnabledAliveUnits)
            {
                // The armour enum value is used as a number. Example: armour value 3, 20 soldiers,
                // TierIndex 1 give 30 × 2 × 2 = 120, halved to 60 for cavalry.
                var value = (Fixed32)(10 * (int)enemyUnit.Armour);
                value *= (Fixed32)enemyUnit.AliveSoldiers.Count * Fixed32.OneTenth;
                // The whole right-hand side is evaluated first, so this multiplies by TierIndex +
                // 1.
                value *= (Fixed32)enemyUnit.TierIndex + Fixed32.One;
                if (enemyUnit.IsCavalry)
                {
                    value *= Fixed32.Half;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = null });
            }
        }

        /// <summary>
        /// Trebuchet scores use the full soldier count, not tenths, and are doubled for cavalry;
        /// then each true condition multiplies: 0.3 in melee, 0.3 when moving, and 1.3 for the unit
        /// our active Scout power is on.
        /// </summary>
        private void AddPossibleTrebuchetTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            foreach (var enemyUnit in m_army.EnemyArmy.EnabledAliveUnits)
            {
                var value = (Fixed32)(10 * (int)enemyUnit.Armour);
                value *= (Fixed32)enemyUnit.AliveSoldiers.Count;
                value *= (Fixed32)(enemyUnit.TierIndex + 1);
                if (enemyUnit.IsCavalry)
                {
                    value *= Fixed32.Two;
                }
                if (enemyUnit.IsInMelee)
                {
                    value = value * Fixed32.OneTenth * (Fixed32)3;
                }
                // A nonzero current or target move speed both count as moving, so a unit just
                // ordered to move is already penalised.
                if (enemyUnit.CurrentState.MoveSpeed != Fixed32.Zero || enemyUnit.CurrentState.TargetMoveSpeed != Fixed32.Zero)
                {
                    value = value * Fixed32.OneTenth * (Fixed32)3;
                }
                // The unit our Scout power targets gets the same 1.3 boost here and in the
                // Mangonel scoring.
                if (m_army.ScoutPowerActive && m_army.CurrentState.ScoutPowerTargetUnit == enemyUnit)
                {
                    value = value * Fixed32.OneTenth * (Fixed32)13;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = null });
            }
        }

        /// <summary>
        /// Scores enemies by how little the Mangonel armour mod protects them and by their soldier
        /// count, then applies the factors below in turn.
        /// </summary>
        private void AddPossibleMangonelTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            var settings = m_simulation.BattleSystemSettings;
            foreach (var enemyUnit in m_army.EnemyArmy.EnabledAliveUnits)
            {
                // Target value is higher when units die faster
                // Range weapon Mangonel (5) is the Attack Armor Mod used for mangonels.
                var value = (Fixed32)(100 - settings.RangeWeaponAtttackArmourMods[5, (int)enemyUnit.Armour]);
                // Example: mod 30 against the enemy's armour and 15 soldiers give (100 - 30) × 15
                // = 1050.
                value *= (Fixed32)enemyUnit.AliveSoldiers.Count;
                // If the enemy unit is engaged in melee, scale by the Mangonel mod against the armour of its opponent.
                if (enemyUnit.IsInMelee && enemyUnit.CurrentState.Enemy != null)
                {
                    // Multiplies by the mod against the armour of the enemy's opponent, taken as a
                    // fraction; with 50, the 1050 above becomes 525.
                    value *= (Fixed32)settings.RangeWeaponAtttackArmourMods[5, (int)enemyUnit.CurrentState.Enemy.Armour] / Fixed32.OneHundred;
                }
                // If the enemy unit is engaged in ranged combat, increase the priority of that.
                if (enemyUnit.HasRangeAttack && enemyUnit.CurrentState.RangeEnemy != null && enemyUnit.CurrentState.CanFireAtEnemy)
                {
                    // The factor is 1.2, and it applies only while the enemy can actually fire at
                    // its ranged target.
                    value *= Fixed32.OneTenth * (Fixed32)12;
                }
                // Decrease the priority if the enemy unit is moving
                if (enemyUnit.CurrentState.MoveSpeed != Fixed32.Zero || enemyUnit.CurrentState.TargetMoveSpeed != Fixed32.Zero)
                {
                    // The factor is 0.3, applied as in the Trebuchet scoring.
                    value = value * Fixed32.OneTenth * (Fixed32)3;
                }
                if (m_army.ScoutPowerActive && m_army.CurrentState.ScoutPowerTargetUnit == enemyUnit)
                {
                    value = value * Fixed32.OneTenth * (Fixed32)13;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = null });
            }
        }

        /// <summary>
        /// Using this power on a unit that has just fled and is not yet rallied is not wise since the unit
        /// would rally regardless. Basically a wasted power.
        /// </summary>
        private void AddPossibleSlayThemAllTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            // Besides the just-frightened skip, units are also skipped unless SlayThemAll can be
            // applied to them, no power or active skill is running, and they fight in melee with a
            // known enemy.
            var settings = m_simulation.BattleSystemSettings;
            foreach (var unit in m_army.AliveUnits)
            {
                if(IsUnitJustFrightened(unit))
                {
                    continue;
                }
                if (!m_army.CanApplyPower(PowerType.SlayThemAll, unit))
                {
                    continue;
                }
                if (unit.ActivePowerType != PowerType.None ||
                    !unit.IsInMelee ||
                    unit.HasActiveActiveSkill ||
                    unit.CurrentState.Enemy == null)
                {
                    continue;
                }
                var enemyUnit = unit.CurrentState.Enemy;
                // Lower the defense of the enemy unit giving a higher evaluation priority
                var value = (Fixed32)settings.MeleeDefenceMods[(int)unit.MeleeType, (int)enemyUnit.MeleeType];
                if (unit.HasRangeAttack)
                {
                    value = value * Fixed32.Two;
                }
                // The mod, doubled for ranged units, is subtracted from 600, so a weaker defence
                // mod scores higher. Example: mod 150 gives 450; at 80% and 50% alive that is 180;
                // TierIndex 2 against 0 gives 180 × 3 / 1 = 540, and 1080 if frightened.
                value = (Fixed32)600 - value;
                value *= unit.AliveFraction;
                value *= enemyUnit.AliveFraction;
                value *= (Fixed32)(unit.TierIndex + 1);
                value /= (Fixed32)(enemyUnit.TierIndex + 1);
                // high priority on units that are frightened
                if (unit.Frightened)
                {
                    value *= Fixed32.Two;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = unit });
            }
        }

        // Last Stand is only used on units reduced to 6 soldiers or fewer

        private void AddPossibleLastStandTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            // Candidates must fight in melee with a known enemy and run no power or active skill.
            var settings = m_simulation.BattleSystemSettings;
            foreach (var unit in m_army.AliveUnits)
            {
                if(IsUnitJustFrightened(unit))
                {
                    continue;
                }
                if (!m_army.CanApplyPower(PowerType.LastStand, unit))
                {
                    continue;
                }
                if (unit.ActivePowerType != PowerType.None ||
                    unit.HasActiveActiveSkill ||
                    // Last stand only activates when the unit is losing, so must be in melee.
                    !unit.IsInMelee ||
                    unit.AliveSoldiers.Count > 6 ||
                    // Can only use last stand on a threatening enemy
                    unit.CurrentState.Enemy == null)
                {
                    continue;
                }
                // The table is read as enemy type against ours, the reverse of the Slay Them All
                // scoring.
                var enemyUnit = unit.CurrentState.Enemy;
                // Put a higher priority on the power if the enemy is more likely to win
                var value = (Fixed32)settings.MeleeDefenceMods[(int)enemyUnit.MeleeType, (int)unit.MeleeType];
                if (unit.HasRangeAttack)
                {
                    // Ranged units do not focus on melee fighting as much.
                    value *= Fixed32.Half;
                }
                // Units with low amounts of troops are worse at melee combat
                value -= (Fixed32)(Math.Max(unit.AliveSoldiers.Count - 4, 0) * 20);
                value *= enemyUnit.AliveFraction;
                // Take into account if we have higher tier units, and they are likelier to take out the other unit
                value *= (Fixed32)(unit.TierIndex + 1);
                value /= (Fixed32)(enemyUnit.TierIndex + 1);
                // high priority on units that are frightened, since they have just been unrouted and will
                // be very hard to defend.
                if (unit.Frightened)
                {
                    value *= Fixed32.Two;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = unit });

            }
        }

        /// <summary>
        /// Scored like Last Stand, but with no soldier limit or penalty, scaled by both alive
        /// fractions and by our tier only; a unit whose enemy is charging or regrouping is skipped.
        /// </summary>
        private void AddPossibleWarCryTarget(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            var settings = m_simulation.BattleSystemSettings;
            foreach (var unit in m_army.AliveUnits)
            {
                if(IsUnitJustFrightened(unit))
                {
                    continue;
                }
                if (!m_army.CanApplyPower(PowerType.WarCry, unit))
                {
                    continue;
                }
                if (unit.ActivePowerType != PowerType.None || unit.HasActiveActiveSkill)
                {
                    continue;
                }
                if (!unit.IsInMelee || unit.CurrentState.Enemy == null)
                {
                    continue;
                }
                if (unit.CurrentState.Enemy.IsCharging || unit.CurrentState.Enemy.IsRegrouping)
                {
                    continue;
                }
                var enemyUnit = unit.CurrentState.Enemy;
                // Put a higher priority on the power if the enemy is more likely to win
                var value = (Fixed32)settings.MeleeDefenceMods[(int)enemyUnit.MeleeType, (int)unit.MeleeType];
                if (unit.HasRangeAttack)
                {
                    // Ranged units have lower melee defense, thus lowering their priority on using 
                    // the war cry power
                    value *= Fixed32.Half;
                }
                value *= unit.AliveFraction;
                value *= enemyUnit.AliveFraction;
                // There is no division by the enemy tier here, unlike the Slay Them All and Last
                // Stand scoring.
                value *= (Fixed32)(unit.TierIndex + 1);
                // high priority on units that are frightened, since they have just been unrouted and will
                // be very hard to defend.
                if (unit.Frightened)
                {
                    value *= Fixed32.Two;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = unit });
            }
        }

        /// <summary>
        /// Offers own units down to half strength or below, scored by how many soldiers they keep.
        /// </summary>
        private void AddPossibleReinforceTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            foreach (var unit in m_army.AliveUnits)
            {
                // Can't use the power if you have another power active
                if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
                {
                    continue;
                }
                if (IsUnitJustFrightened(unit))
                {
                    continue;
                }
                if (!m_army.CanApplyPower(PowerType.Reinforce, unit))
                {
                    continue;
                }
                // SoldierCount / 2 is integer division: with 15 soldiers, 8 or more alive are
                // skipped and 7 passes; with 20, 10 passes.
                if (unit.AliveSoldiers.Count > unit.SoldierCount / 2)
                {
                    // Never merge a unit that is at least half of the troops of its original
                    continue;
                }
                // 1 - (1 - AliveFraction) equals the alive fraction. Cavalry, melee and frightened
                // each double the score, and the three knight types get × 1.3. Example: 7 of 15
                // alive, TierIndex 1, cavalry in melee: about 0.47 × 2 × 2 × 2 = 3.7.
                Fixed32 value = Fixed32.One - (Fixed32.One - unit.AliveFraction);
                value *= (Fixed32)(unit.TierIndex + 1);
                if (unit.IsCavalry)
                {
                    value *= Fixed32.Two;
                }
                if (unit.IsInMelee)
                {
                    value *= Fixed32.Two;
                }
                if (unit.Frightened)
                {
                    value *= Fixed32.Two;
                }
                if (unit.Type == UnitType.LongswordKnights ||
                    unit.Type == UnitType.GreataxeKnights ||
                    unit.Type == UnitType.GreatswordKnights)
                {
                    value *= Fixed32.OneTenth * (Fixed32)13;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = null, OwnUnit = unit });
            }
        }

        /// <summary>
        /// Scores enemy ranged units that are not in melee; the matchup carries EnemyUnit, which
        /// UpdateUsePowers uses as the Swarm target.
        /// </summary>
        private void AddPossibleSwarmTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            foreach (var unit in m_army.EnemyArmy.AliveUnits)
            {
                if (!m_army.CanApplyPower(PowerType.Swarm, unit))
                {
                    continue;
                }
                if (unit.IsInMelee || !unit.HasRangeAttack)
                {
                    continue;
                }
                // Example: 20 soldiers with attack 4 give 8; 24 if the unit can fire at its
                // target; 19.2 if one of our ranged units is also firing at it.
                Fixed32 value = (Fixed32)unit.AliveSoldiers.Count * Fixed32.OneTenth;
                value *= (Fixed32)unit.RangeAttackValue;
                // Higher priority if this unit is currently able to fire at its target
                if (unit.CurrentState.RangeEnemy != null && unit.CurrentState.CanFireAtEnemy)
                {
                    value *= (Fixed32)3;
                }
                // Lower the prio if one of our units is currently firing at it.
                bool hasArchersTargetingIt = false;
                // Stops at the first of our units found firing at it, so more shooters do not
                // lower the score further.
                foreach (var myUnit in m_army.AliveUnits)
                {
                    if (!myUnit.HasRangeAttack || myUnit.CurrentState.RangeEnemy == null ||
                        !myUnit.CurrentState.CanFireAtEnemy)
                    {
                        continue;
                    }
                    if (myUnit.CurrentState.RangeEnemy.UniqueID != unit.UniqueID)
                    {
                        continue;
                    }
                    hasArchersTargetingIt = true;
                    break;
                }
                if (hasArchersTargetingIt)
                {
                    value *= Fixed32.OneTenth * (Fixed32)8;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = unit, OwnUnit = null });
            }
        }

        /// <summary>
        /// Offers own shielded units that enemies are attacking in melee or with ranged fire,
        /// weighting the score by our soldiers and by the attacking soldiers of each kind.
        /// </summary>
        private void AddPossibleShieldWallTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            foreach (var candidate in m_army.AliveUnits)
            {
                if(IsUnitJustFrightened(candidate))
                {
                    continue;
                }
                if (!m_army.CanApplyPower(PowerType.ShieldWall, candidate))
                {
                    continue;
                }
                // Can't use the power if you have another power active
                if (candidate.HasActiveActiveSkill || candidate.ActivePowerType != PowerType.None)
                {
                    continue;
                }
                // The flag is set by enemies fighting this unit in melee as well as by shooters
                // firing at it; meleeTargeting and rangeTargeting sum the alive soldiers of each
                // kind.
                bool hasArchersTargetingIt = false;
                int meleeTargeting = 0;
                int rangeTargeting = 0;
                foreach (var enemy in m_army.EnemyArmy.AliveUnits)
                {
                    if (enemy.IsInMelee && enemy.CurrentState.Enemy != null && enemy.CurrentState.Enemy.UniqueID == candidate.UniqueID)
                    {
                        hasArchersTargetingIt = true;
                        meleeTargeting += enemy.AliveSoldiers.Count;
                    }
                    if (!enemy.HasRangeAttack || enemy.CurrentState.RangeEnemy == null ||
                        !enemy.CurrentState.CanFireAtEnemy)
                    {
                        continue;
                    }
                    if (enemy.CurrentState.RangeEnemy.UniqueID != candidate.UniqueID)
                    {
                        continue;
                    }
                    hasArchersTargetingIt = true;
                    rangeTargeting += enemy.AliveSoldiers.Count;
                }
                // Units without a shield, or with no attacker of either kind, are not offered.
                if (candidate.Shield == ShieldType.None)
                {
                    continue;
                }
                if (!hasArchersTargetingIt)
                {
                    continue;
                }
                Fixed32 value = Fixed32.OneTenth * (Fixed32)candidate.AliveSoldiers.Count;
                // Max with 1 keeps a zero count from zeroing the product. Example: 10 soldiers, 20
                // melee attackers and no shooters give 1 × 2 × 0.1 = 0.2; adding 20 shooters gives
                // 4.
                value *= Fixed32.OneTenth * Fixed32.Max(Fixed32.One, (Fixed32)meleeTargeting);
                value *= Fixed32.OneTenth * Fixed32.Max(Fixed32.One, (Fixed32)rangeTargeting);
                // high priority on units that are frightened, since they have just been unrouted and will
                // be very hard to defend.
                if (candidate.Frightened)
                {
                    value *= Fixed32.Two;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = null, OwnUnit = candidate });
            }
        }

        /// <summary>
        /// Offers our ranged units that are currently firing, scored by soldiers times attack
        /// value.
        /// </summary>
        private void AddPossibleTakeAimTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            foreach (var candidate in m_army.AliveUnits)
            {
                if (!m_army.CanApplyPower(PowerType.TakeAim, candidate))
                {
                    continue;
                }
                // Can't use the power if you have another power active
                if (candidate.HasActiveActiveSkill || candidate.ActivePowerType != PowerType.None)
                {
                    continue;
                }
                if (!candidate.HasRangeAttack || candidate.CurrentState.RangeEnemy == null ||
                    !candidate.CurrentState.CanFireAtEnemy)
                {
                    continue;
                }
                // Example: 12 soldiers with attack 5 give 60, or 30 if any enemy shooter targets
                // the unit.
                Fixed32 value = (Fixed32)candidate.AliveSoldiers.Count;
                value *= (Fixed32)candidate.RangeAttackValue;
                bool isBeingTargetedByRange = false;
                foreach (var enemy in m_army.EnemyArmy.AliveUnits)
                {
                    if (!enemy.HasRangeAttack || enemy.CurrentState.RangeEnemy == null ||
                        !enemy.CurrentState.CanFireAtEnemy)
                    {
                        continue;
                    }
                    if (enemy.CurrentState.RangeEnemy.UniqueID != candidate.UniqueID)
                    {
                        continue;
                    }
                    isBeingTargetedByRange = true;
                    break;
                }
                if (isBeingTargetedByRange)
                {
                    value *= Fixed32.Half;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = null, OwnUnit = candidate });
            }
        }

        /// <summary>
        /// Scores each enemy by how many of our ranged soldiers are firing at it; enemies nobody
        /// fires at are still added with a score of 0, and this helper checks no power availability
        /// itself.
        /// </summary>
        private void AddPossibleScoutTargets(Tier3AiPossibleTargetList<Tier3AiUnitMatchup> matchups)
        {
            foreach (var enemyUnit in m_army.EnemyArmy.AliveUnits)
            {
                int chasingUnits = 0;
                foreach (var unit in m_army.AliveUnits)
                {
                    if (!unit.HasRangeAttack || unit.CurrentState.RangeEnemy == null || !unit.CurrentState.CanFireAtEnemy)
                    {
                        continue;
                    }
                    if (unit.CurrentState.RangeEnemy.UniqueID != enemyUnit.UniqueID)
                    {
                        continue;
                    }
                    chasingUnits += unit.AliveSoldiers.Count;
                }
                Fixed32 value = (Fixed32)enemyUnit.AliveSoldiers.Count;
                // Example: an enemy of 20 under fire from 15 of our soldiers scores 20 × 1.5 = 30,
                // or 15 if it is in melee.
                value *= (Fixed32)chasingUnits * Fixed32.OneTenth;
                if (enemyUnit.IsInMelee)
                {
                    value *= Fixed32.Half;
                }
                matchups.Add(value, new Tier3AiUnitMatchup { EnemyUnit = enemyUnit, OwnUnit = null });
            }
        }

        #endregion

        /// <summary>
        /// Whole seconds elapsed, truncated by integer division; with 100 timesteps per second,
        /// index 1499 gives 14. Every time threshold in this class compares against this value.
        /// </summary>
        private int GetBattleDurationInSeconds()
        {
            return m_simulation.TimestepIndex / m_simulation.GlobalSettings.TimestepsPerSecond;
        }

        #region Skills

        /// <summary>
        /// Decides whether a unit should start its active skill now. Units with an active power
        /// never do; the per-skill rules mostly need the unit to be under pressure or the battle to
        /// be past a fixed second.
        /// </summary>
        private bool CanActivateActiveSkill(UnitModel unit)
        {
            if (unit.ActivePowerType != PowerType.None)
            {
                return false;
            }
            // Melee only counts with a known enemy; archersTargeting counts enemy ranged units,
            // not soldiers, that are firing at this unit.
            bool isInMelee = unit.IsInMelee && unit.CurrentState.Enemy != null;
            int archersTargeting = 0;
            foreach (var enemy in m_army.EnemyArmy.AliveUnits)
            {
                if (enemy.HasRangeAttack && enemy.CurrentState.RangeEnemy != null && enemy.CurrentState.CanFireAtEnemy &&
                    enemy.CurrentState.RangeEnemy.UniqueID == unit.UniqueID)
                {
                    archersTargeting++;
                }
            }
            bool beingTargetedByRange = archersTargeting > 0;
            switch (unit.ActiveSkillType)
            {
                case SkillType.Rally:
                    // Rally needs more than 11 dead soldiers plus melee, incoming fire or more
                    // than 110 seconds; RiderBrotherhood below has no time fallback.
                    return unit.DeadSoldierCount > 11 &&
                    (isInMelee || beingTargetedByRange || GetBattleDurationInSeconds() > 110);
                case SkillType.RiderBrotherhood:
                    return unit.AliveSoldiers.Count < 6 && (isInMelee || beingTargetedByRange);
                case SkillType.FeatherBrotherhood:
                    return unit.AliveSoldiers.Count < 10 && (isInMelee || beingTargetedByRange || GetBattleDurationInSeconds() > 100);
                case SkillType.Precision:
                    return CanApplyPrecision(unit);
                case SkillType.Flurry:
                    return CanApplyFlurry(unit);
                case SkillType.WildShot:
                    // WildShot is used when the unit has a ranged target it cannot fire at right
                    // now, and only after 35 seconds.
                    return unit.CurrentState.RangeEnemy != null && !unit.CurrentState.CanFireAtEnemy && GetBattleDurationInSeconds() > 35;
                case SkillType.Enrage:
                    return CanApplyEnrage(unit);
                case SkillType.CriticalStrike:
                    return CanApplyCriticalStrike(unit);
                case SkillType.BattleCry:
                    return CanApplyBattleCry(unit);
                case SkillType.Invictus:
                    return CanApplyInvictus(unit);
                case SkillType.SpearWall:
                    return CanApplySpearWall(unit);
                case SkillType.Saviors:
                    return CanApplySaviors(unit);
                default:
                    // Skill types without a case are never activated by this player.
                    return false;
            }
        }

        /// <summary>
        /// While the unit is firing, Precision is chosen against shielded or melee-engaged targets,
        /// or after 120 seconds; the range scoring above also uses Precision to shrink the shield
        /// penalty.
        /// </summary>
        private bool CanApplyPrecision(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            if (!unit.HasRangeAttack || unit.CurrentState.RangeEnemy == null || !unit.CurrentState.CanFireAtEnemy)
            {
                return false;
            }
            return (unit.CurrentState.RangeEnemy.Shield != ShieldType.None ||
                    unit.CurrentState.RangeEnemy.IsInMelee ||
                    GetBattleDurationInSeconds() > 120);
        }


        /// <summary>
        /// Flurry is the counterpart: it is chosen against unshielded targets, targets with more
        /// than six dead soldiers, or after 90 seconds.
        /// </summary>
        private bool CanApplyFlurry(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            if (!unit.HasRangeAttack || unit.CurrentState.RangeEnemy == null || !unit.CurrentState.CanFireAtEnemy)
            {
                return false;
            }

            return (unit.CurrentState.RangeEnemy.Shield == ShieldType.None ||
                    unit.CurrentState.RangeEnemy.DeadSoldierCount > 6 ||
                    GetBattleDurationInSeconds() > 90);
        }

        /// <summary>
        /// Enrage needs melee with a known enemy above 70% alive, or more than 130 seconds while
        /// still in melee.
        /// </summary>
        private bool CanApplyEnrage(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            if (!unit.IsInMelee || unit.CurrentState.Enemy == null)
            {
                return false;
            }
            return (unit.CurrentState.Enemy.AliveFraction > Fixed32.SevenTenth || GetBattleDurationInSeconds() > 130);
        }

        /// <summary>
        /// The time fallback sits after the melee check, so past 140 seconds any unit in melee with
        /// an enemy qualifies; before that, the enemy must be above 70% alive and wear armour above
        /// HardLeather.
        /// </summary>
        private bool CanApplyCriticalStrike(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            if (!unit.IsInMelee || unit.CurrentState.Enemy == null)
            {
                return false;
            }
            return (unit.CurrentState.Enemy.AliveFraction > Fixed32.SevenTenth &&
                    unit.CurrentState.Enemy.Armour > ArmourType.HardLeather) ||
                   GetBattleDurationInSeconds() > 140;
        }

        /// <summary>
        /// Uses IsMeleeFighting rather than IsInMelee, skips enemies that are charging or
        /// regrouping, and needs the enemy above 80% alive or more than 150 seconds.
        /// </summary>
        private bool CanApplyBattleCry(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            if (!unit.IsMeleeFighting || unit.CurrentState.Enemy == null ||
                unit.CurrentState.Enemy.IsCharging || unit.CurrentState.Enemy.IsRegrouping)
            {
                return false;
            }
            return (unit.CurrentState.Enemy.AliveFraction > Fixed32.EightTenth || GetBattleDurationInSeconds() > 150);
        }

        /// <summary>
        /// Invictus triggers in melee against an enemy above 80% alive, when two or more enemy
        /// ranged units fire at the unit, or in melee after 160 seconds; that last case does not
        /// require a known enemy.
        /// </summary>
        private bool CanApplyInvictus(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            int archersTargeting = 0;
            foreach (var enemy in m_army.EnemyArmy.AliveUnits)
            {
                if (enemy.HasRangeAttack && enemy.CurrentState.RangeEnemy != null && enemy.CurrentState.CanFireAtEnemy &&
                    enemy.CurrentState.RangeEnemy.UniqueID == unit.UniqueID)
                {
                    archersTargeting++;
                }
            }
            if (unit.IsInMelee && unit.CurrentState.Enemy != null && unit.CurrentState.Enemy.AliveFraction > Fixed32.EightTenth)
            {
                return true;
            }
            return archersTargeting > 1 || (unit.IsInMelee && GetBattleDurationInSeconds() > 160);
        }

        private bool CanApplySpearWall(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            // Looks up the enemy unit at X 0 in our unit's Y; if it is cavalry while our unit is
            // charging, Spear Wall is used at once. Otherwise it needs melee against an enemy
            // above 70% alive, or more than 170 seconds.
            var firstUnit = m_army.EnemyArmy.GetUnit(0, unit.CurrentState.Y);
            if (firstUnit != null && unit.IsCharging && firstUnit.IsCavalry)
            {
                return true;
            }
            if (unit.IsInMelee && unit.CurrentState.Enemy != null)
            {
                if (unit.CurrentState.Enemy.AliveFraction > Fixed32.SevenTenth || GetBattleDurationInSeconds() > 170)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saviors needs melee with a known enemy, and then our cavalry facing spears, our spear
        /// unit facing an enemy that is neither cavalry nor ranged, or our unit being ranged.
        /// </summary>
        private bool CanApplySaviors(UnitModel unit)
        {
            if (unit.HasActiveActiveSkill || unit.CurrentState.ActivePowerType != PowerType.None)
            {
                return false;
            }
            if (!unit.IsInMelee || unit.CurrentState.Enemy == null)
            {
                return false;
            }
            var enemyUnit = unit.CurrentState.Enemy;
            if (unit.IsCavalry && enemyUnit.ContactWeapon == ContactWeaponType.Spear)
            {
                return true;
            }
            if (unit.ContactWeapon == ContactWeaponType.Spear && !enemyUnit.IsCavalry && !enemyUnit.HasRangeAttack)
            {
                return true;
            }
            if (unit.HasRangeAttack)
            {
                return true;
            }
            return false;
        }

        #endregion
        #region AOE Target choose

        /// <summary>
        /// Maps each artillery type to a cluster count for the aim search: 9 for Ballista and
        /// Trebuchet, 6 for Mangonel; any other type throws ArgumentOutOfRangeException.
        /// </summary>
        private Vector2D GetBestArtilleryTarget(ArtilleryModel artillery, UnitModel targetUnit)
        {
            switch (artillery.Type)
            {
                case UnitType.Ballista:
                    return GetBestAOEArtilleryTarget(targetUnit, 9);
                case UnitType.Mangonel:
                    return GetBestAOEArtilleryTarget(targetUnit, 6);
                case UnitType.Trebuchet:
                    return GetBestAOEArtilleryTarget(targetUnit, 9);
                default:
                    throw new ArgumentOutOfRangeException(string.Format("New artillery type: {0}", artillery.Type));
            }
        }

        /// <summary>
        /// Picks an aim point with one assignment step of a k-means style clustering: random seeds
        /// inside the alive bounding box, each soldier assigned to its nearest seed, and the mean
        /// position of the largest group returned. Seeds are never moved or refined.
        /// </summary>
        private Vector2D GetBestAOEArtilleryTarget(UnitModel targetUnit, int clusterCount)
        {
            var state = targetUnit.CurrentState;
            var means = new Dictionary<Vector2D,Vector2D>(clusterCount);
            var counts = new Dictionary<Vector2D, int>(clusterCount);
            for (int i = 0; i < clusterCount; i++)
            {
                // Identical random points share one dictionary key, so fewer than clusterCount
                // seeds may remain.
                var rndPos = new Vector2D(m_simulation.Random.Next(state.AliveBoundingBoxMin.x, state.AliveBoundingBoxMax.x),
                                          m_simulation.Random.Next(state.AliveBoundingBoxMin.y, state.AliveBoundingBoxMax.y));
                means[rndPos] = Vector2D.Zero;
                counts[rndPos] = 0;
            }
            foreach (var soldier in targetUnit.AliveSoldiers)
            {
                // Find the nearest mean to this point
                var meanPoint = targetUnit.AliveCentrePosition;
                // Seeds 9999 or farther away never win; a soldier with no closer seed keeps the
                // centre position, which is not a key, and is left out by the ContainsKey check.
                var smallestDistance = (Fixed32)9999;
                foreach (var pair in means)
                {
                    var currentDistance = (soldier.Position - pair.Key).Magnitude;
                    if (currentDistance < smallestDistance)
                    {
                        meanPoint = pair.Key;
                        smallestDistance = currentDistance;
                    }
                }
                if (means.ContainsKey(meanPoint))
                {
                    // means holds position sums at this point; only the winning seed's sum is
                    // divided by its count below.
                    means[meanPoint] += soldier.Position;
                    counts[meanPoint] += 1;
                }
            }
            // Calculate the mean of each point
            var chosenPoint = targetUnit.AliveCentrePosition;
            int largestN = 0;
            // The strict comparison keeps the first seed met on a tie, and seeds with no soldiers
            // never win. Example: 20 soldiers split 12, 5 and 3 return the average of the 12
            // positions. If nothing was assigned, the alive centre is returned.
            foreach (var pair in counts)
            {
                var count = pair.Value;
                if (count <= largestN)
                {
                    continue;
                }
                largestN = count;
                chosenPoint = means[pair.Key] / (Fixed32)count;
            }
            return chosenPoint;
        }

        #endregion

        /// <summary>
        /// Treats a frightened unit as just frightened when its MeleeDelayToNextFleeCheck exceeds a
        /// random threshold between 0.5 and 1.5; an unfrightened unit returns false without drawing
        /// a random number.
        /// </summary>
        private bool IsUnitJustFrightened(UnitModel unit)
        {
            if(unit.Frightened)
            {
                // Example: a draw of 0.3 gives rand 0.8 and a threshold of 1.2, so a delay of 1.4
                // returns true and the power helpers skip the unit, while 1.0 returns false.
                var rand = m_simulation.Random.Next(Fixed32.Zero, Fixed32.One) + Fixed32.Half; // randomize the AI by up to a second
                if(unit.CurrentState.MeleeDelayToNextFleeCheck > Fixed32.Two - rand)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
