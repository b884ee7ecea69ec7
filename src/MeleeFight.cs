using System.Linq;
using System.Collections.Generic;

/// <summary>
/// One close-quarters fight between soldiers of two sides. Fighters holds everyone in order, and
/// LeftFighters and RightFighters split the same soldiers by side, so all three lists must be
/// changed together through AddFighter and RemoveFighter.
/// </summary>
public class MeleeFight
{
	/// <summary>
	/// A value copy of the fight that can be stored and restored. The lists inside it are
	/// references, so a copy has to clone them or it would share them with the live state.
	/// </summary>
	public struct ModelState
	{
		public int ID;
		public List<KingdomsBattle.SoldierModel> Fighters;
		public List<KingdomsBattle.SoldierModel> LeftFighters;
		public List<KingdomsBattle.SoldierModel> RightFighters;
		/// <summary>
		/// Counts down by the timestep while no steal is pending. At zero or below a kill roll is
		/// made and it resets to SoldierMeleeKillChanceRollTime.
		/// </summary>
		public Fixed32 DelayToNextRoll;
		/// <summary>
		/// Set to the side that won the kill roll. No new roll is made until EndRound clears it
		/// after a kill round.
		/// </summary>
		public SideType PendingKillSide;
		public bool SlayThemAllKill;
		public bool EnrageKill;
		public bool CriticalStrikeKill;
		public bool Finished;

		public bool PendingAttackIsKill;
		public bool PendingAttackIsSlayThemAllKill;
		public bool PendingAttackIsEnrageKill;
		public bool PendingAttackIsCriticalStrikeKill;
		public KingdomsBattle.SoldierModel PendingAttackSoldier;
		public KingdomsBattle.SoldierModel PendingTargetSoldier;

		public Vector2D BoundsCentre;
		public Fixed32 BoundsRadius;
	}

	public ModelState CurrentState;

	private readonly KingdomsBattle.BattleSimulation m_simulation;

	public MeleeFight(int id, KingdomsBattle.SoldierModel fighter1, KingdomsBattle.SoldierModel fighter2, KingdomsBattle.BattleSimulation simulation)
	{
		CurrentState = new ModelState
		{
			ID = id,
			Fighters = new List<KingdomsBattle.SoldierModel>(),
			LeftFighters = new List<KingdomsBattle.SoldierModel>(),
			RightFighters = new List<KingdomsBattle.SoldierModel>(),
		};

		m_simulation = simulation;

		AddFighter(fighter1);
		AddFighter(fighter2);
	}

	public int ID { get { return CurrentState.ID; } }

	public struct TimelineInfo
	{
		public ModelState State;
	}

	public TimelineInfo GetTimelineInfo()
	{
		ModelState state = CurrentState;
		// Clone the lists as we do not want to modify the memoized state.
		state.Fighters = new List<KingdomsBattle.SoldierModel>(CurrentState.Fighters);
		state.LeftFighters = new List<KingdomsBattle.SoldierModel>(CurrentState.LeftFighters);
		state.RightFighters = new List<KingdomsBattle.SoldierModel>(CurrentState.RightFighters);

		return new TimelineInfo
		{
			State = state,
		};
	}

	public void SetTimelineInfo(TimelineInfo info)
	{
		CurrentState = info.State;

		// Clone the lists as we do not want to modify the memoized state.
		CurrentState.Fighters = new List<KingdomsBattle.SoldierModel>(info.State.Fighters);
		CurrentState.LeftFighters = new List<KingdomsBattle.SoldierModel>(info.State.LeftFighters);
		CurrentState.RightFighters = new List<KingdomsBattle.SoldierModel>(info.State.RightFighters);
	}

	public override string ToString()
	{
		string str =
			"fight " + CurrentState.ID +
			" : " + CreateString(CurrentState.Fighters) +
			" " + CurrentState.PendingAttackIsKill +
			" " + CurrentState.PendingAttackIsSlayThemAllKill +
			" " + CurrentState.PendingAttackSoldier +
			", " + CurrentState.PendingTargetSoldier;
		return str;
	}

	/// <summary>
	/// Advances the fight by one timestep. It returns false once the fight has finished and emptied
	/// itself, and true while it is still running.
	/// </summary>
	public bool TimestepUpdate(Fixed32 deltaTime)
	{
		// Remove dead soldiers.
		{
			int i = 0;
			while (i < CurrentState.Fighters.Count)
			{
				KingdomsBattle.SoldierModel fighter = CurrentState.Fighters[i];
				if (!fighter.IsAlive)
				{
					// Using remove and add instead of setteringt the list element to ensure the lists update themselves.
					RemoveFighter(fighter);
					fighter.LeaveMeleeFight(this);
				}
				else
				{
					++i;
				}
			}
		}

		// We killed one of the attacking soldiers in the steal.
		if (CurrentState.PendingAttackSoldier != null && CurrentState.PendingAttackSoldier.IsDead)
		{
			CurrentState.PendingAttackSoldier = null;
			EndRound();
		}

		// We killed one of the target soldiers in the steal.
		if (CurrentState.PendingTargetSoldier != null && CurrentState.PendingTargetSoldier.IsDead)
		{
			CurrentState.PendingTargetSoldier = null;
		}

		// If there is no one from one side then the fight is over.
		if ((CurrentState.LeftFighters.Count < 1 || CurrentState.RightFighters.Count < 1) && FightIsIdle)
		{
			CurrentState.Finished = true;
			RemoveAllFighters();
			return false;
		}

		// Don't bother running the melee seudo AI while waiting for a steal/battle cry.
		if (!IsWaitingForSteal)
		{
			if (CurrentState.DelayToNextRoll <= Fixed32.Zero)
			{
				// A kill that is still pending is not rolled again. The timer still resets, so the
				// kill waits for a round that can use it.
				if (CurrentState.PendingKillSide == SideType.None)
				{
					RollKillChances();
				}
				CurrentState.DelayToNextRoll = m_simulation.GlobalSettings.SoldierMeleeKillChanceRollTime;
			}
			else
			{
				CurrentState.DelayToNextRoll -= deltaTime;
			}

			if (FightIsIdle)
			{
				bool soldierDoingSlotMovement = false;
				foreach (KingdomsBattle.SoldierModel soldier in CurrentState.Fighters)
				{
					// Any taunt, slot change or finished army breaks up the whole fight, not just
					// that soldier.
					if (soldier.Unit.CurrentState.TauntingEnemy != null || soldier.CurrentState.InSlotChange || soldier.Unit.Army.IsFinished)
					{
						soldierDoingSlotMovement = true;
						break;
					}
				}

				if (soldierDoingSlotMovement)
				{
					CurrentState.Finished = true;
					RemoveAllFighters();
					return false;
				}

				bool canStartRound = true;

				// Run previous round effects and check for new rounds.
				int i = 0;
				// Same remove-in-place loop as above. A flee or a pending new fight holds the
				// round back until the next timestep.
				while (i < CurrentState.Fighters.Count)
				{
					KingdomsBattle.SoldierModel soldier = CurrentState.Fighters[i];
					if (soldier.MustMeleeFightFlee)
					{
						RemoveFighter(soldier);
						soldier.LeaveMeleeFight(this);
						canStartRound = false;
					}
					else
					{
						// There is soldier with a new fight in this one, so wait for it decide what to do.
						if (soldier.CurrentState.MeleeNewFight != null)
						{
							canStartRound = false;
						}

						++i;
					}
				}

				if (canStartRound)
				{
					StartRound();
				}
			}
		}
	
		return true;
	}

	private void RemoveAllFighters()
	{
		while (CurrentState.Fighters.Count > 0)
		{
			KingdomsBattle.SoldierModel soldier = CurrentState.Fighters[0];
			soldier.LeaveMeleeFight(this);
			RemoveFighter(soldier);
		}
	}

	/// <summary>
	/// Releases both soldiers of the current round. PendingKillSide is cleared only after a kill
	/// round, so a side that won a kill roll keeps it through non-kill rounds.
	/// </summary>
	public void EndRound()
	{
		if (CurrentState.PendingAttackSoldier != null)
		{
			CurrentState.PendingAttackSoldier.MeleeFightRoundEnded();
			CurrentState.PendingAttackSoldier = null;
		}

		if (CurrentState.PendingTargetSoldier != null)
		{
			CurrentState.PendingTargetSoldier.MeleeFightRoundEnded();
			CurrentState.PendingTargetSoldier = null;
		}

		// This relies on PendingAttackIsKill still being set, because StartRound sets it on every
		// round.
		if (CurrentState.PendingAttackIsKill)
		{
			CurrentState.PendingKillSide = SideType.None;
		}
	}

	public void OnSoldierStealSuccess()
	{
		// The bounds only use the fighters and the fighters here change side after a successful steal so update the bounds.
		UpdateBounds();
	}

	/// <summary>
	/// Only the first fighter found on each side is checked, not every fighter in the fight.
	/// </summary>
	public bool InvolvesUnit(KingdomsBattle.UnitModel unit)
	{
		KingdomsBattle.SoldierModel soldierL = GetFighter(SideType.Left);
		if (soldierL != null && soldierL.Unit == unit)
		{
			return true;
		}
		KingdomsBattle.SoldierModel soldierR = GetFighter(SideType.Right);
		if (soldierR != null && soldierR.Unit == unit)
		{
			return true;
		}
		return false;
	}

	public int GetFighterCount(SideType side)
	{
		return (side == SideType.Left) ? CurrentState.LeftFighters.Count : CurrentState.RightFighters.Count;
	}

	public bool SoldierCanJoinFight(KingdomsBattle.SoldierModel soldier)
	{
		KingdomsBattle.SoldierModel enemy = GetFighter(soldier.Unit.EnemySide);
		// A soldier may only join against a lone enemy and only while no steal is pending. This
		// keeps a fight at one soldier on at least one side.
		if (enemy != null && !HasFriends(enemy) && !IsWaitingForSteal)
		{
			return enemy.HasFreeMeleeFightSlot || enemy.HasEnemyInMeleeSlot(soldier);
		}
		return false;
	}

	public bool SoldierCanLeaveFight(KingdomsBattle.SoldierModel soldier)
	{
		if (GetFighterCount(soldier.Unit.Side) > 1 && soldier.MeleeNewFight == null)
		{
			return true;
		}
		return false;
	}

	public void AddFighter(KingdomsBattle.SoldierModel newfighter)
	{
		CurrentState.Fighters.Add(newfighter);
		// Bounds are rebuilt from Fighters only, so calling this before the side lists are updated
		// does not matter.
		UpdateBounds();

		List<KingdomsBattle.SoldierModel> fightersOnNewFightersSide =
			(newfighter.Unit.Side == SideType.Left) ?
			CurrentState.LeftFighters :
			CurrentState.RightFighters;
		fightersOnNewFightersSide.Add(newfighter);
	}

	public void RemoveFighter(KingdomsBattle.SoldierModel fighterToRemove)
	{
		CurrentState.Fighters.Remove(fighterToRemove);
		UpdateBounds();
		CurrentState.LeftFighters.Remove(fighterToRemove);
		CurrentState.RightFighters.Remove(fighterToRemove);
	}

	public List<KingdomsBattle.SoldierModel> GetFighters(SideType side)
	{
		return (side == SideType.Left) ? CurrentState.LeftFighters : CurrentState.RightFighters;
	}

	/// <summary>
	/// Pushes overlapping fights apart by a fixed 0.02 step, split in inverse proportion to fighter
	/// count. For example, with 3 fighters here and 1 in the other, this fight moves 0.005 and the
	/// other moves 0.015.
	/// </summary>
	public void ResolveCollisions(IEnumerable<MeleeFight> otherFights)
	{
		foreach (MeleeFight other in otherFights)
		{
			// Track collisions only once per fight pair, not once on each side.
			if (ID >= other.ID)
			{
				continue;
			}
			// Exit early if we don't have valid collision bounds.
			if (CurrentState.BoundsRadius == Fixed32.Zero || other.CurrentState.BoundsRadius == Fixed32.Zero)
			{
				continue;
			}

			// Exit if there is no collision between the fights.
			Fixed32 distSqr = (other.CurrentState.BoundsCentre - CurrentState.BoundsCentre).MagnitudeSquared;
			Fixed32 maxDist = CurrentState.BoundsRadius + other.CurrentState.BoundsRadius;
			// Squared distance is compared with the squared sum of the radii, which avoids a
			// square root.
			if (distSqr >= maxDist * maxDist)
			{
				continue;
			}

			Vector2D separation = Fixed32.Two * Fixed32.OneHundreth * (CurrentState.BoundsCentre - other.CurrentState.BoundsCentre).Normalized;
			Fixed32 numFighters = (Fixed32)CurrentState.Fighters.Count;
			Fixed32 otherNumFighters = (Fixed32)other.CurrentState.Fighters.Count;
			Fixed32 multiplier = numFighters / (numFighters + otherNumFighters);
			Vector2D offset = (Fixed32.One - multiplier) * separation;
			Vector2D otherOffset = -multiplier * separation;
			Move(offset);
			other.Move(otherOffset);
		}
	}

	public KingdomsBattle.SoldierModel GetEnemyFighter(KingdomsBattle.SoldierModel forFighter)
	{
		if (CurrentState.LeftFighters.Contains(forFighter))
		{
			if (CurrentState.RightFighters.Count > 0)
			{
				return CurrentState.RightFighters[0];
			}
		}
		else
		{
			if (CurrentState.LeftFighters.Count > 0)
			{
				return CurrentState.LeftFighters[0];
			}
		}

		return null;
	}

	public bool HasFriends(KingdomsBattle.SoldierModel fighter)
	{
		if ((CurrentState.LeftFighters.Contains(fighter) && CurrentState.LeftFighters.Count > 1) ||
			(CurrentState.RightFighters.Contains(fighter) && CurrentState.RightFighters.Count > 1))
		{
			return true;
		}

		return false;
	}

	public bool ContainsFighter(KingdomsBattle.SoldierModel fighter)
	{
		return (CurrentState.LeftFighters.Contains(fighter) || CurrentState.RightFighters.Contains(fighter));
	}

	/// <summary>
	/// True when any fighter belongs to a different fight, which happens while a steal is being
	/// resolved elsewhere.
	/// </summary>
	bool IsWaitingForSteal
	{
		get
		{
			foreach (KingdomsBattle.SoldierModel soldier in CurrentState.Fighters)
			{
				// We are waiting for another fight to resolve.
				if (soldier.MeleeFight != null && soldier.MeleeFight != this)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// A fighter that is in another fight is moved through that fight's Move instead. This moves
	/// the other fight's bounds too, and avoids moving the fighter twice here.
	/// </summary>
	void Move(Vector2D offset)
	{
		CurrentState.BoundsCentre += offset;
		foreach (KingdomsBattle.SoldierModel fighter in CurrentState.Fighters)
		{
			// Move all the fighters without a new fight, and those in new fights
			// will be moved when we call that fight's move method.
			MeleeFight newFight = fighter.CurrentState.MeleeNewFight;
			if (newFight != null && newFight != this)
			{
				newFight.Move(offset);
			}
			else
			{
				fighter.CurrentState.Position += offset;
			}
		}
	}

	bool FightIsIdle
	{
		get
		{
			return (CurrentState.PendingAttackSoldier == null);
		}
	}

	static string CreateString(IEnumerable<KingdomsBattle.SoldierModel> fighters)
	{
		string result = string.Empty;
		foreach (KingdomsBattle.SoldierModel fighter in fighters)
		{
			result += fighter.ID + " ";
		}
		return result;
	}

	bool IsFacingAnEnemy(KingdomsBattle.SoldierModel fighter)
	{
		List<KingdomsBattle.SoldierModel> enemies = GetFighters(fighter.Unit.EnemySide);
		foreach (KingdomsBattle.SoldierModel enemy in enemies)
		{
			if (fighter.IsFacing(enemy))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The fighters are shuffled with the simulation's seeded random, so the order of rolls is fair
	/// and still deterministic. The first success wins and stops the loop.
	/// </summary>
	void RollKillChances()
	{
		CurrentState.Fighters.Shuffle(m_simulation.Random);
		foreach (KingdomsBattle.SoldierModel fighter in CurrentState.Fighters)
		{
			KingdomsBattle.SoldierModel enemy = GetFighter(fighter.Unit.EnemySide);
			bool success = false;

			bool slayThemAllKill = false;
			bool enrageKill = false;
			bool criticalStrikeKill = false;

			if (enemy != null)
			{
				Fixed32 killChance = fighter.Unit.MeleeKillChance(enemy.Unit);
				Fixed32 minimumKillChance = KingdomsBattle.KillChances.GetMeleeKillChance(
					m_simulation.BattleSystemSettings,
					fighter.Unit,
					enemy.Unit,
					false,
					false, 
					false);
				// With a skill or power active, one shared roll is checked against two thresholds.
				// A roll between the base chance and the boosted chance counts as a kill that came
				// from the skill. For example, with a base of 0.2, a boosted chance of 0.3 and a
				// roll of 0.25, the roll is a skill kill.
				Fixed32 roll = m_simulation.Random.NextFixed();
				
				// Critical Strike. Roll for a kill as normal, but record whether it came from Critical Strike (this is not guaranteed).
				if (fighter.Unit.ActiveSkillType == SkillType.CriticalStrike && fighter.Unit.HasActiveActiveSkill)
				{
					success = roll < killChance;

					criticalStrikeKill = success && roll >= minimumKillChance;
				}
				// Enrage. Roll for a kill as normal, but record whether it came from Enrage (this is not guaranteed).
				else if (fighter.Unit.ActiveSkillType == SkillType.Enrage && fighter.Unit.HasActiveActiveSkill)
				{
					success = roll < killChance;

					enrageKill = success && roll >= minimumKillChance;
				}
				// Slay them all. Roll for a kill as normal, but record whether the kill came from Slay Them All.
				else if (fighter.Unit.ActivePowerType == PowerType.SlayThemAll)
				{
					success = roll < killChance;

					slayThemAllKill = success && roll >= minimumKillChance;
				}
				else
				{
					success = m_simulation.Random.Roll(killChance);
				}
			}

			if (success)
			{
				CurrentState.PendingKillSide = fighter.Unit.Side;
				CurrentState.SlayThemAllKill = slayThemAllKill;
				CurrentState.EnrageKill = enrageKill;
				CurrentState.CriticalStrikeKill = criticalStrikeKill;
				break;
			}
		}
	}

	void StartRound()
	{
		bool stealPending = false;
		foreach (KingdomsBattle.SoldierModel fighter in CurrentState.Fighters)
		{
			// A fighter that is not facing any enemy, and is not cavalry, takes the round as a
			// non-kill steal. Any others in the same state just turn to face their enemy.
			if (!IsFacingAnEnemy(fighter) && !fighter.Unit.IsCavalry)
			{
				if (stealPending)
				{
					fighter.TurnToFacePosition(GetEnemyFighter(fighter).Position, false);
				}
				else
				{
					CurrentState.PendingAttackSoldier = fighter;
					CurrentState.PendingTargetSoldier = GetFighters(fighter.Unit.EnemySide)[0];
					CurrentState.PendingAttackIsKill = false;
					stealPending = true;
				}
			}
		}

		// Steal is pending so do nothing else.
		if (stealPending)
		{
			return;
		}

		if (CurrentState.PendingKillSide != SideType.None)
		{
			var killers = GetFighters(CurrentState.PendingKillSide);
			var enemies = GetFighters(CurrentState.PendingKillSide == SideType.Left ? SideType.Right : SideType.Left);
			// For each potential killer, check all their potential targets for a viable target.
			foreach (KingdomsBattle.SoldierModel killer in killers)
			{
				foreach (KingdomsBattle.SoldierModel enemy in enemies)
				{
					// Only horsemen and facing opponents can hit each other.
					bool facingEachOther = (killer.Unit.IsCavalry || killer.IsFacing(enemy)) && (enemy.Unit.IsCavalry || enemy.IsFacing(killer));
					if (!facingEachOther)
					{
						continue;
					}

					CurrentState.PendingAttackSoldier = killer;
					CurrentState.PendingTargetSoldier = enemy;
					CurrentState.PendingAttackIsKill = true;
					CurrentState.PendingAttackIsSlayThemAllKill = CurrentState.SlayThemAllKill;
					CurrentState.PendingAttackIsEnrageKill = CurrentState.EnrageKill;
					CurrentState.PendingAttackIsCriticalStrikeKill = CurrentState.CriticalStrikeKill;

					// We've found a valid target, so quit.
					return;
				}
			}
		}
		else
		{
			// Both sides need at least one fighter here, since Next(0) gives 0 and indexing an
			// empty list throws. The idle check in TimestepUpdate ends one-sided fights before
			// this point.
			int attackerIndex = m_simulation.Random.Next(CurrentState.LeftFighters.Count);
			KingdomsBattle.SoldierModel attacker = CurrentState.LeftFighters[attackerIndex];
			int targetIndex = m_simulation.Random.Next(CurrentState.RightFighters.Count);
			KingdomsBattle.SoldierModel target = CurrentState.RightFighters[targetIndex];

			// Each side's chance to strike first is weighted by its kill chance. Adding 0.001 to
			// each keeps the divisor above zero when both kill chances are zero.
			Fixed32 offenseOfAttacker = Fixed32.OneThousanth + attacker.Unit.MeleeKillChance(target.Unit);
			Fixed32 offenseOfTarget = Fixed32.OneThousanth + target.Unit.MeleeKillChance(attacker.Unit);
			bool attackerSucceeds = m_simulation.Random.Roll(offenseOfAttacker / (offenseOfAttacker + offenseOfTarget));
			if (attackerSucceeds)
			{
				CurrentState.PendingAttackSoldier = attacker;
				CurrentState.PendingTargetSoldier = target;
			}
			else
			{
				// This roll is correct, the target gets to attack even though they said it is an uneven roll.
				CurrentState.PendingAttackSoldier = target;
				CurrentState.PendingTargetSoldier = attacker;
			}
			CurrentState.PendingAttackIsKill = false;
		}
	}

	KingdomsBattle.SoldierModel GetFighter(SideType side)
	{
		foreach (KingdomsBattle.SoldierModel fighter in CurrentState.Fighters)
		{
			if (fighter.Unit.Side == side)
			{
				return fighter;
			}
		}

		return null;
	}

	void UpdateBounds()
	{
		int fighterCount = CurrentState.Fighters.Count;
		// Bounds are zeroed when there are fewer than two fighters or a steal is pending.
		// ResolveCollisions skips any fight with a zero radius.
		if (fighterCount < 2 || IsWaitingForSteal)
		{
			CurrentState.BoundsCentre = Vector2D.Zero;
			CurrentState.BoundsRadius = (Fixed32)0;
			return;
		}

		// Average fighter position.
		Vector2D boundsCentre = CurrentState.Fighters[0].Position;
		for (int i = 1; i < fighterCount; ++i)
		{
			KingdomsBattle.SoldierModel fighter = CurrentState.Fighters[i];
			boundsCentre += fighter.Position;
		}
		boundsCentre /= (Fixed32)fighterCount;

		// Maximum distance of a fighter from the average position squared.
		Fixed32 boundsRadiusSqr = (Fixed32)0;
		foreach (KingdomsBattle.SoldierModel fighter in CurrentState.Fighters)
		{
			Fixed32 distanceSqr = (fighter.Position - boundsCentre).MagnitudeSquared;
			if (distanceSqr > boundsRadiusSqr)
			{
				boundsRadiusSqr = distanceSqr;
			}
		}

		CurrentState.BoundsCentre = boundsCentre;
		// A margin of 0.3 is added so that a fight of soldiers standing close together still has a
		// real radius.
		CurrentState.BoundsRadius = Fixed32.ThreeTenth + Fixed32.Sqrt(boundsRadiusSqr);
	}
}
