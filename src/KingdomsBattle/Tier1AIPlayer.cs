/*
 * Drives a simple AI army by chance. Each of four update hooks counts its own delay down by
 * deltaTime and, once that delay reaches zero, makes one pass of random decisions, using the
 * simulation's Random with chances from AISettings, then resets the delay. Range and artillery
 * targets are picked uniformly among enemy units not in melee, and targeted powers go to a random
 * friendly unit.
 */
namespace KingdomsBattle
{
	class Tier1AIPlayer : AIPlayer
	{
		public Tier1AIPlayer(ArmyModel army, BattleSimulation simulation) : base(army, simulation, ConsumableType.None)
		{
		}

		protected override void UpdateAssignRangeTargets(Fixed32 deltaTime)
		{
			m_delayToNextRangeAssignAttempt -= deltaTime;
			if (m_delayToNextRangeAssignAttempt <= Fixed32.Zero)
			{
				foreach (UnitModel unit in m_army.EnabledAliveUnits)
				{
					// If the artillery button is already queued up then don't try to set targets.
					if (m_army.UnitActions[1].RechargeProgress < Fixed32.One)
					{
						return;
					}

					if (!unit.HasRangeAttack)
					{
						continue;
					}

					// If assigned to fight a unit which has now stopped tracking us then forget the target.
					if (unit.CurrentState.RangeEnemy != null && unit.CurrentState.RangeEnemy.IsMeleeFighting)
					{
						unit.CurrentState.RangeEnemy = null;
					}

					// Randomly assign a target if we have range (or can get it).
					if (unit.CurrentState.RangeEnemy == null && unit.CanRangeAttackNow)
					{
						// Candidates are only enemies this unit can range-target that are not
						// melee fighting. Each assignment also starts the Fire action.
						UnitModel target = GetRandomRangeTarget(unit, false);
						if (target != null)
						{
							unit.SetRangeAttackEnemy(target);
							m_army.StartUnitAction(UnitActionType.Fire);
						}
					}
				}
				m_delayToNextRangeAssignAttempt = m_simulation.AISettings.AssignRangeTargetTime;
			}
		}

		protected override void UpdateCharge(Fixed32 deltaTime)
		{
			m_delayToNextChargeAttempt -= deltaTime;
			if (m_delayToNextChargeAttempt <= Fixed32.Zero)
			{
				BattleSimulationAISetup aiSettings = m_simulation.AISettings;
				foreach (UnitModel unit in m_army.EnabledAliveUnits)
				{
					// Each unit rolls independently, so several may charge in one pass.
					if (unit.CanChargeBoost && m_simulation.Random.Roll(aiSettings.Tier1ChargeChance))
					{
						unit.StartChargeBoost();
					}
				}

				m_delayToNextChargeAttempt = aiSettings.ChargeTime;
			}
		}

		protected override void UpdateUsePowers(Fixed32 deltaTime)
		{
			m_delayToNextPowerUseAttempt -= deltaTime;
			if (m_delayToNextPowerUseAttempt <= Fixed32.Zero)
			{
				BattleSimulationAISetup aiSettings = m_simulation.AISettings;
				foreach (Power power in m_army.Powers)
				{
					// Overwhelm is applied with no target unit. Other powers must not be
					// recharging and need a random friendly unit. The chance roll comes after the
					// other checks, so it is drawn only when they pass.
					if (power.Type == PowerType.Overwhelm)
					{
						if (m_army.CanApplyPower(power.Type) && m_simulation.Random.Roll(aiSettings.Tier1UsePowerChance))
						{
							m_army.TryApplyPower(power.Type, null);
						}
					}
					else if (!m_army.IsPowerRecharging(power.Type))
					{
						UnitModel unit = RandomFriendlyUnit;
						if (unit != null && m_simulation.Random.Roll(aiSettings.Tier1UsePowerChance))
						{
							m_army.TryApplyPower(power.Type, unit);
						}
					}
				}
				m_delayToNextPowerUseAttempt = aiSettings.UsePowerTime;
			}
		}

		protected override void UpdateUseArtillery(Fixed32 deltaTime)
		{
			m_delayToNextArtilleryUseAttempt -= deltaTime;
			if (m_delayToNextArtilleryUseAttempt <= Fixed32.Zero)
			{
				BattleSimulationAISetup aiSettings = m_simulation.AISettings;
				foreach (ArtilleryModel artillery in m_army.Artilleries)
				{
					if (artillery.CanFireNow && m_simulation.Random.Roll(aiSettings.Tier1UseArtilleryChance))
					{
						// A null attacker skips the per-unit range check, so any enemy not melee
						// fighting can be picked; the artillery fires at that unit's alive-centre
						// position.
						UnitModel target = GetRandomRangeTarget(null, false);
						if (target != null)
						{
							artillery.TryFire(target.AliveCentrePosition);
						}
					}
				}
				m_delayToNextArtilleryUseAttempt = m_simulation.AISettings.UseArtilleryTime;
			}
		}

		private UnitModel GetRandomRangeTarget(UnitModel attacker, bool includeFightingTargets)
		{
			ArmyModel enemyArmy = m_army.EnemyArmy;

			// See if we have any valid targets to fire at.
			var targetableUnits = new System.Collections.Generic.List<UnitModel>();
			foreach (UnitModel unit in enemyArmy.EnabledAliveUnits)
			{
				if (attacker != null && !attacker.CanRangeTarget(unit))
				{
					continue;
				}
				if (includeFightingTargets ||
					!unit.IsMeleeFighting)
				{
					targetableUnits.Add(unit);
				}
			}

			// Returns null when nothing qualifies; otherwise every candidate is equally likely.
			if (targetableUnits.Count == 0)
			{
				return null;
			}
			int idx = m_simulation.Random.Next(targetableUnits.Count);
			UnitModel target = targetableUnits[idx];
			return target;
		}

		private UnitModel RandomFriendlyUnit
		{
			get
			{
				// Returns null when the army has no enabled alive units; otherwise it makes a
				// uniform pick.
				if (m_army.EnabledAliveUnits.Count == 0)
				{
					return null;
				}
				int randomIdx = m_simulation.Random.Next(m_army.EnabledAliveUnits.Count);
				return m_army.EnabledAliveUnits[randomIdx];
			}
		}
	}
}
