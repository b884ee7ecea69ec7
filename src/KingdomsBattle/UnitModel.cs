/*
 * Runs one unit of soldiers in a fixed-point battle simulation. The constructor lays out a
 * jittered soldier grid plus dead reserve soldiers. Update then advances a per-timestep state
 * machine (wait, march, charge, melee fight, regroup, melee wait, ranged volleys, taunts), moves
 * the front, rebuilds bounding boxes, eases speed and ticks each soldier, power and skill timer.
 * Soldiers report deaths and flights back through OnSoldierDying, OnSoldierDead and OnSoldierFlee,
 * which keep AliveSoldiers and RangeAliveSoldiers in step and drive the Die and Dead states. All
 * mutable per-step data lives in the ModelState struct CurrentState, which GetTimelineInfo and
 * SetTimelineInfo snapshot and restore together with each soldier's state. Powers and active
 * skills share that struct: starting a power ends the running skill, and starting a skill ends the
 * running power.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace KingdomsBattle
{
	/// <summary>
	/// Pairs a unit's fixed tier stats (m_settings) and per-instance buffs (InstanceSettings) with
	/// its mutable CurrentState. Other units read and write this unit's CurrentState directly, for
	/// example to link enemies both ways or to hand over slots, so changes to field meanings affect
	/// both sides of an engagement.
	/// </summary>
	public class UnitModel
	{
		/// <summary>
		/// slotX 0 to 2 are battle columns; slotX 3 or more marks a reserve unit that starts
		/// disabled and skipped by Update. soldierID is shared across the simulation and advanced
		/// once per soldier, live or reserve, so IDs stay unique. Order matters: m_settings must be
		/// set before SetAnimationGroupTypes and CreateSoldierGrid read it, and both alive lists
		/// must exist before RecalculateAliveSoldiers and UpdateBoundingBoxes run.
		/// </summary>
		public UnitModel(MilitaryConfig.Unit setup, ArmyModel army, int slotX, int slotY, int unitID, ref int soldierID, BattleSimulation simulation, int reserveSoldierCount)
		{
			InstanceSettings = setup;
			UniqueID = unitID;
			MilitaryConfigID = setup.ID;

			Type = setup.Type;
			Army = army;
			// The settings table is indexed by unit type and tier, so every unit of the same type
			// and tier shares one UnitSetup; per-unit differences come only from InstanceSettings
			// buffs.
			m_settings = simulation.BattleSystemSettings.Units[(int)Type, setup.TierIndex];
			m_simulation = simulation;

			ActiveSkillType = setup.GetActiveSkillType(simulation.BattleSystemSettings);
			ActiveSkillRank = setup.GetActiveSkillRank(simulation.BattleSystemSettings);
			ReserveSoldierCount = reserveSoldierCount;
			// Example: slot (3,1) starts with Enabled false and IsReserve true, while slot (0,1)
			// starts enabled in the front column. RangeDelayToVolley starts at minus one, so no
			// volley countdown is running until TimestepUpdateRange starts one.
			CurrentState = new ModelState
			{
				ActiveSkillTimeLeft = Fixed32.Zero,
				ActiveSkillUsed = false,
				X = slotX,
				Y = slotY,
				State = StateType.Init,
				ChargePhase = ChargePhase.Start,
				FrontPosition = army.UnitStartPosition(slotX, slotY),
				RangeDelayToVolley = -Fixed32.One,
				Enabled = slotX < 3,
				IsReserve = slotX >= 3,
				ActivePowerType = PowerType.None,
				UsedPowerCount = 0
			};

			// Must run after m_settings is set because the animation groups are chosen from its
			// contact and range weapons; Actions is then fetched for this fully typed unit.
			SetAnimationGroupTypes();

			Actions = simulation.GetSoldierAnimations(this);


			// Create Living Soldiers
			Vector2D[,] grid = CreateSoldierGrid(m_simulation.Random);

			// SoldierCount is only the formation size; reserve soldiers extend the Soldiers array
			// but not SoldierCount. Example: a 4 by 5 grid with 6 reserves gives SoldierCount 20
			// and a Soldiers array of 26, and AliveFraction and the skill reinforcement caps use
			// 20.
			SoldierCount = grid.Length;
			Soldiers = new SoldierModel[SoldierCount + reserveSoldierCount];

			int soldierIndex = 0;
			int countX = grid.GetLength(0);
			int countY = grid.GetLength(1);
			// x is the outer loop, so a grid soldier's index in Soldiers is x * countY + y; live
			// soldiers fill the front of the array and reserves follow.
			for (int x = 0; x < countX; x++)
			{
				for (int y = 0; y < countY; y++)
				{
					Vector2D p = grid[x, y];

					SoldierModel soldier = new SoldierModel(soldierID++, this, p, m_simulation);
					Soldiers[soldierIndex++] = soldier;
				}
			}

			// Create Reserve Soldiers
			for (int reserveSoldierIndex = 0; reserveSoldierIndex < reserveSoldierCount; reserveSoldierIndex++)
			{
				// Reserve soldiers are created dead at the unit's origin so that
				// CreateReinforcements can later pick them up like any other dead soldier.
				SoldierModel soldier = new SoldierModel(soldierID++, this, Vector2D.Zero, m_simulation, startDead: true);
				Soldiers[soldierIndex++] = soldier;
			}


			AliveSoldiers = new List<SoldierModel>(Soldiers.Length);
			RangeAliveSoldiers = new List<SoldierModel>(Soldiers.Length);
			// Fills the alive lists from whatever the soldiers report; the reserve soldiers
			// created dead above are left out.
			RecalculateAliveSoldiers();

			UpdateBoundingBoxes();

			// Leaves Init immediately; ChangeState also stamps StateStartTimeStep and sets a
			// target speed of zero.
			ChangeState(StateType.Wait);
		}

		/// <summary>
		/// Normal order is Start, then Faster once StartChargeBoost is called, then Optimal, Slower
		/// and End as each phase timer runs out. Start can also jump straight to End when the enemy
		/// is already close, and any phase can jump to End on an overrun.
		/// </summary>
		public enum ChargePhase
		{
			Start,
			Faster,
			Optimal,
			Slower,
			End
		}

		/// <summary>
		/// Die is entered as soon as the last alive soldier is removed from AliveSoldiers; Dead
		/// follows only once every soldier in Soldiers is dead or fleeing. Init, Die and Dead have
		/// no per-step handler in Update.
		/// </summary>
		public enum StateType
		{
			Init,
			Wait,
			March,
			Charge,
			MeleeFight,
			Regroup,
			MeleeWait,
			MeleeRange,
			MeleeTaunt,
			Taunted,
			Die,
			Dead
		}

		/// <summary>
		/// A value type, so assigning it (as GetTimelineInfo does) copies every field; the unit and
		/// soldier references inside are shared, not copied.
		/// </summary>
		public struct ModelState
		{
			public Fixed32 ActiveSkillTimeLeft;
			public bool ActiveSkillUsed;
			public int X;
			public int Y;
			public StateType State;
			public int StateStartTimeStep;
			public ChargePhase ChargePhase;
			public UnitModel Enemy;
			public UnitModel TauntingEnemy;
			public UnitModel TauntedEnemy;
			public Vector2D FrontPosition;
			public Fixed32 MoveSpeed;
			public Fixed32 TargetMoveSpeed;
			public bool IsTaunted;
			public PowerType ActivePowerType;
			public int UsedPowerCount;
			public Vector2D AliveBoundingBoxMin;
			public Vector2D AliveBoundingBoxMax;
			public Vector2D BoundingBoxMin;
			public Vector2D BoundingBoxMax;
			public Fixed32 ActivePowerTimeLeft;
			public UnitModel SwapUnit;
			public Fixed32 ChargeStartDelay;
			public Fixed32 ChargePhaseTimeLeft;
			public Fixed32 ChargeAttackValue;
			public Fixed32 ChargeKillChance;
			public bool InSlotChange;
			public Fixed32 TimeToSlotChangeEnd;
			public bool Frightened;
			public bool IsReserve;
			public int ReinforceCount;
			public Fixed32 DelayToNextReinforceAttempt;
			public Fixed32 TimeLeftToNextReinforceAttempt;
			public bool Enabled;
			public Fixed32 MeleeDelayToNextFleeCheck;
			public bool MeleeOverlayPositions;
			public int DeadSoldierCount;
			public UnitModel RangeEnemy;
			public UnitModel FutureRangeEnemy;
			public bool TryFrightenMeleeEnemy;
			public bool CanFireAtEnemy;
			/// <summary>
			/// Countdown in seconds to the next volley; RangeDelayToVolleyMax holds the length of
			/// the current countdown so DelayToNextVolley can turn it into a fraction.
			/// </summary>
			public Fixed32 RangeDelayToVolley;
			public Fixed32 RangeDelayToVolleyMax;
			public int RangeCurrentVolleyID;
			/// <summary>
			/// These two arrays are only filled by GetTimelineInfo and read by SetTimelineInfo;
			/// during play the List properties are the live copies.
			/// </summary>
			public SoldierModel[] AliveSoldiers;
			public SoldierModel[] RangeAliveSoldiers;
		}

		public bool IsWaiting { get { return CurrentState.State == StateType.Wait; } }
		public bool IsMarching { get { return CurrentState.State == StateType.March; } }
		public bool IsCharging { get { return CurrentState.State == StateType.Charge; } }
		public bool IsMeleeWaiting { get { return CurrentState.State == StateType.MeleeWait; } }
		public bool IsMeleeRanging { get { return CurrentState.State == StateType.MeleeRange; } }
		public bool IsMeleeFighting { get { return CurrentState.State == StateType.MeleeFight; } }
		public bool IsMeleeTaunting { get { return CurrentState.State == StateType.MeleeTaunt; } }
		public bool IsRegrouping { get { return CurrentState.State == StateType.Regroup; } }
		public bool IsTaunted { get { return CurrentState.State == StateType.Taunted; } }
		public bool IsDead { get { return CurrentState.State == StateType.Dead; } }
		/// <summary>
		/// Units in these three states may fire volleys; MeleeRange is the only melee state that
		/// still counts as range mode.
		/// </summary>
		public bool InRangeMode { get { return IsWaiting || IsMarching || IsMeleeRanging; } }
		public bool IsInMelee { get { return IsMeleeFighting || IsRegrouping || IsMeleeWaiting || IsMeleeRanging; } }
		public bool HasRangeAttack { get { return RangeWeapon != RangeWeaponType.None; } }
		public bool HasBow { get { return RangeWeaponTypeInfo.IsBow(RangeWeapon); } }

		public bool IsRangeAttackCrossbow { get { return m_settings.RangeWeapon == RangeWeaponType.Crossbow; } }
		/// <summary>
		/// A unit under the Swarm power cannot fire even when it has a range weapon and is in range
		/// mode.
		/// </summary>
		public bool CanRangeAttackNow { get { return HasRangeAttack && InRangeMode && !IsSwarmed; } }
		/// <summary>
		/// Javelins count as a range weapon for HasRangeAttack but not as a separate one.
		/// </summary>
		public bool HasSeparateRangeWeapon { get { return m_settings.RangeWeapon != RangeWeaponType.None && m_settings.RangeWeapon != RangeWeaponType.Javelin; } }

		/// <summary>
		/// Midpoint of the alive bounding box; it is the origin when no soldier is alive, because
		/// UpdateBoundingBoxes then zeroes that box.
		/// </summary>
		public Vector2D AliveCentrePosition { get { return (CurrentState.AliveBoundingBoxMin + CurrentState.AliveBoundingBoxMax) / Fixed32.Two; } }

		public RangeWeaponType RangeWeapon { get { return m_settings.RangeWeapon; } }
		public ContactWeaponType ContactWeapon { get { return m_settings.ContactWeapon; } }
		public MeleeType MeleeType { get { return m_settings.MeleeType; } }
		public ShieldType Shield { get { return m_settings.Shield; } }
		public Fixed32 Discipline { get { return m_settings.Discipline; } }
		/// <summary>
		/// Based on the alive list, not on State, so a unit in Die is already not alive.
		/// </summary>
		public bool IsAlive { get { return AliveSoldiers.Count > 0; } }
		public bool IsReserve { get { return CurrentState.IsReserve; } }
		public SideType Side { get { return Army.Side; } }
		public SideType EnemySide { get { return Army.Side == SideType.Left ? SideType.Right : SideType.Left; } }
		public bool IsCavalry { get { return UnitTypeInfo.IsCavalry(Type); } }
		public bool IsArtillery { get { return UnitTypeInfo.IsArtillery(Type); } }
		public bool IsMercenaries { get { return UnitTypeInfo.IsMercenaries(Type); } }

		public bool IsSwarmed { get { return CurrentState.ActivePowerType == PowerType.Swarm; } }

		public ArmourType Armour { get { return m_settings.Armour; } }
		public const int CavalryVsInfantrySlotCount = 4;
		public const int CavalryVsCavalrySlotCount = 2;
		/// <summary>
		/// 0 when the army advances toward positive x, otherwise 180.
		/// </summary>
		public int ForwardAngle { get { return Army.ForwardX > Fixed32.Zero ? 0 : 180; } }
		public Vector2D ForwardDirection { get { return new Vector2D(Army.ForwardX, Fixed32.Zero); } }
		/// <summary>
		/// Tier base stat plus the instance's buff total; the same pattern holds for defence, range
		/// attack and charge.
		/// </summary>
		public int AttackValue { get { return m_settings.Attack + InstanceSettings.AttackBuffTotal; } }
		public int DefenceValue { get { return m_settings.Defence + InstanceSettings.DefenceBuffTotal; } }
		public int RangeAttackValue { get { return m_settings.RangeAttack + InstanceSettings.RangeAttackBuffTotal; } }
		public int ChargeValue { get { return m_settings.Charge + InstanceSettings.ChargeBuffTotal; } }
		public int DeadSoldierCount { get { return CurrentState.DeadSoldierCount; } }
		/// <summary>
		/// Example: 15 alive soldiers in a 20-soldier formation gives 0.75; reserve soldiers are
		/// not part of the divisor.
		/// </summary>
		public Fixed32 AliveFraction { get { return (Fixed32)(AliveSoldiers.Count) / (Fixed32)(SoldierCount); } }
		public int UniqueID { get; private set; }
		public int MilitaryConfigID { get; private set; }
		public UnitType Type { get; private set; }
		public ArmyModel Army { get; private set; }
		public MilitaryConfig.Unit InstanceSettings { get; private set; }
		public int TierIndex { get { return m_settings.TierIndex; } }
		public int MeleeMoveTurn180Direction { get { return IsCavalry ? -1 : 1; } }
		public int MeleeFightTurn180Direction { get { return m_settings.ContactWeapon == ContactWeaponType.Spear ? -1 : 1; } }

		public BattleAnimGroup Actions { get; private set; }
		public BattleAnimGroupType AttackGroupType { get; private set; }
		public BattleAnimGroupType DefendGroupType { get; private set; }
		public BattleAnimGroupType LocomoGroupType { get; private set; }
		public BattleAnimGroupType MeleeLocomoGroupType { get; private set; }
		public BattleAnimGroupType RangedGroupType { get; private set; }
		public BattleAnimGroupType FleeGroupType { get; private set; }

		public int SoldierCount { get; private set; }
		public SoldierModel[] Soldiers { get; private set; }
		public List<SoldierModel> AliveSoldiers { get; private set; }
		public List<SoldierModel> RangeAliveSoldiers { get; private set; }

		readonly BattleSystemSetup.UnitSetup m_settings;
		/// <summary>
		/// A public struct field so other units and the timeline code can change it in place;
		/// copying it into a local gives a detached copy whose changes are lost.
		/// </summary>
		public ModelState CurrentState;
		public SkillType ActiveSkillType { get; private set; }
		public int ActiveSkillRank { get; private set; }
		public int ReserveSoldierCount { get; private set; }

		readonly BattleSimulation m_simulation;

		/// <summary>
		/// The setter only acts on a real change. Becoming frightened schedules the first flee
		/// check two seconds later and ends any running power; clearing the flag has no other
		/// effect.
		/// </summary>
		public bool Frightened
		{
			get { return CurrentState.Frightened; }
			private set
			{
				if (CurrentState.Frightened != value)
				{
					CurrentState.Frightened = value;
					if (value)
					{
						CurrentState.MeleeDelayToNextFleeCheck = Fixed32.Two; // Hack
						EndPower();
					}
				}
			}
		}

		/// <summary>
		/// Example: a unit in MeleeWait with no enemy unit in its lane can change slot unless
		/// swarmed; a unit mid-change, fighting, charging or regrouping cannot.
		/// </summary>
		public bool CanChangeSlot
		{
			get
			{
				if (CurrentState.InSlotChange)
				{
					return false;
				}

				if (IsWaiting || IsMarching)
				{
					return !IsSwarmed;
				}
				if (IsMeleeWaiting || IsMeleeRanging)
				{
					return !IsSwarmed && !HasEnemyUnitInFront;
				}
				return false;
			}
		}

		/// <summary>
		/// All three conditions must hold: the timer is running, the skill was triggered, and the
		/// settings give it a positive value at this rank.
		/// </summary>
		public bool HasActiveActiveSkill { get { return CurrentState.ActiveSkillTimeLeft > Fixed32.Zero && CurrentState.ActiveSkillUsed && ActiveSkillValue > 0; } }
		public int ActiveSkillValue { get { return Army.Battlefield.Simulation.BattleSystemSettings.GetSkillValue(ActiveSkillType, ActiveSkillRank); } }

		/// <summary>
		/// Checks every enabled, alive enemy unit against CanTaunt and stops at the first match.
		/// </summary>
		public bool CanTauntAnyone
		{
			get
			{
				foreach (UnitModel enemy in Army.EnemyArmy.EnabledAliveUnits)
				{
					if (CanTaunt(enemy))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Takes the larger of the enemy army's WarCry power value and, when the enemy unit has the
		/// BattleCry skill, that skill's rank looked up as a WarCry power, then divides by 100.
		/// Example: 30 and 45 give 0.45. The skill part depends on the skill type and rank alone.
		/// With no melee enemy the chance is zero.
		/// </summary>
		public Fixed32 FleeChance
		{
			get
			{
				if (CurrentState.Enemy == null)
				{
					return Fixed32.Zero;
				}

				var enemyUnit = CurrentState.Enemy;

				int enemyWarCryRank = Army.EnemyArmy.GetPowerRank(PowerType.WarCry);
				int enemyWarCryValue = enemyWarCryRank;
				Fixed32 powerWarCryValue = (Fixed32)m_simulation.BattleSystemSettings.GetPowerValue(PowerType.WarCry, enemyWarCryValue, null, UnitType.None);
				Fixed32 skillBattleCryValue = enemyUnit.ActiveSkillType == SkillType.BattleCry ? (Fixed32)m_simulation.BattleSystemSettings.GetPowerValue(PowerType.WarCry, enemyUnit.ActiveSkillRank, null, UnitType.None) : Fixed32.Zero;
				return Fixed32.Max(powerWarCryValue, skillBattleCryValue) / (Fixed32)100;
			}
		}

		/// <summary>
		/// Defaults to the current melee enemy. Slay Them All counts whenever that power is active;
		/// Enrage and Critical Strike count only while the skill is running.
		/// </summary>
		public Fixed32 MeleeKillChance(UnitModel enemy = null)
		{
			return KillChances.GetMeleeKillChance(m_simulation.BattleSystemSettings, this,
			                                      enemy ?? CurrentState.Enemy,
			                                      ActivePowerType == PowerType.SlayThemAll,
			                                      ActiveSkillType == SkillType.Enrage && HasActiveActiveSkill,
			                                      ActiveSkillType == SkillType.CriticalStrike && HasActiveActiveSkill
			                                     );
		}

		/// <summary>
		/// Defaults to the current ranged target. The scout flag comes from the army; Take Aim and
		/// Precision follow the same power and skill rules as melee.
		/// </summary>
		public Fixed32 RangeKillChance(UnitModel enemy = null)
		{
			return KillChances.GetRangeKillChance(m_simulation.BattleSystemSettings, this,
												  enemy ?? CurrentState.RangeEnemy,
												  Army.ScoutPowerActive,
												  ActivePowerType == PowerType.TakeAim,
												  ActiveSkillType == SkillType.Precision && HasActiveActiveSkill
												 );
		}

		/// <summary>
		/// The taunter must be a pure melee unit in MeleeWait, not changing slot and with no enemy
		/// unit in its own lane. The target must be an enabled, alive unit of the other army,
		/// exactly one lane away, not changing slot and not swarmed.
		/// </summary>
		public bool CanTaunt(UnitModel targetUnit)
		{
			if (CurrentState.InSlotChange || HasRangeAttack || !IsMeleeWaiting || HasEnemyUnitInFront)
			{
				return false;
			}

			if (!targetUnit.CurrentState.Enabled || !targetUnit.IsAlive || targetUnit.Army == Army || !IsInAdjacentLane(targetUnit) || targetUnit.CurrentState.InSlotChange || targetUnit.IsSwarmed)
			{
				return false;
			}

			// A fighting target can only be taunted when its own army has no alive unit at X + 1
			// in its lane.
			if (targetUnit.IsMeleeFighting)
			{
				// Check not in front of yourself
				return targetUnit.Army.GetAliveUnit(targetUnit.CurrentState.X + 1, targetUnit.CurrentState.Y) == null;
			}
			else
			{
				// A target that is not fighting can only be taunted while it is in Wait.
				return targetUnit.IsWaiting;
			}
		}

		public PowerType ActivePowerType { get { return CurrentState.ActivePowerType; } }

		/// <summary>
		/// Looked up on the army for the current power with no unit type, so it is army-wide rather
		/// than per unit type.
		/// </summary>
		public int ActivePowerValue { get { return Army.GetPowerValue(CurrentState.ActivePowerType, UnitType.None); } }

		public bool HasEnemyUnitInFront { get { return GetAliveEnemyUnitInFront != null; } }
		/// <summary>
		/// The enemy army's enabled, alive front unit in this unit's lane Y, whatever its X.
		/// </summary>
		UnitModel GetAliveEnemyUnitInFront { get { return Army.EnemyArmy.GetEnabledAliveFrontUnit(CurrentState.Y); } }

		public bool HasUnusedActiveSkill { get { return ActiveSkillType != SkillType.None && !CurrentState.ActiveSkillUsed; } }
		/// <summary>
		/// Saviors is the only skill with an extra condition at activation time.
		/// </summary>
		public bool CanUseActiveSkillNow { get { return HasUnusedActiveSkill && (ActiveSkillType != SkillType.Saviors || CanUseSaviourSkillNow); } }

		/// <summary>
		/// Lanes must differ by exactly one; the same lane and lanes two apart do not count.
		/// </summary>
		bool IsInAdjacentLane(UnitModel targetUnit)
		{
			return Math.Abs(targetUnit.CurrentState.Y - CurrentState.Y) == 1;
		}

		/// <summary>
		/// Gap between the facing edges of the two full bounding boxes: positive while apart,
		/// negative once they overlap. Example: a Left unit with max x 10 against an enemy with min
		/// x 14 gives 4. 9999 stands for having no enemy.
		/// </summary>
		public Fixed32 DistanceToEnemy
		{
			get
			{
				if (CurrentState.Enemy == null)
				{
					return (Fixed32)9999;
				}
				return Side == SideType.Left ? CurrentState.Enemy.CurrentState.BoundingBoxMin.x - CurrentState.BoundingBoxMax.x : CurrentState.BoundingBoxMin.x - CurrentState.Enemy.CurrentState.BoundingBoxMax.x;
			}
		}

		/// <summary>
		/// Uses the unjittered grid and returns the grid point whose nearest alive soldier is
		/// farthest away, so a resurrected soldier fills the largest gap. The result is a local
		/// offset from FrontPosition, not a world position. With no alive soldiers every point ties
		/// at MaxValue and grid[0,0] is returned.
		/// </summary>
		public Vector2D GetBestSoldierResurrectSlotPosition()
		{
			Vector2D[,] grid = CreateSoldierGrid();
			Vector2D bestP = grid[0, 0];
			// Starting at zero with a strict comparison means a point that lies exactly on a
			// soldier never replaces grid[0,0].
			Fixed32 bestDistance = (Fixed32)0;
			foreach (Vector2D p in grid)
			{
				Vector2D globalP = CurrentState.FrontPosition + p;
				Fixed32 closestDistance = Fixed32.MaxValue;
				foreach (SoldierModel soldier in AliveSoldiers)
				{
					Fixed32 d = (soldier.CurrentState.Position - globalP).Magnitude;
					if (d < closestDistance)
					{
						closestDistance = d;
					}
				}

				if (closestDistance > bestDistance)
				{
					bestDistance = closestDistance;
					bestP = p;
				}
			}
			return bestP;
		}

		/// <summary>
		/// Moves the unit into MeleeWait at most once, so StateStartTimeStep is not reset for a
		/// unit already there, then starts each alive soldier's victory behaviour.
		/// </summary>
		public void StartVictoryState()
		{
			if (CurrentState.State != StateType.MeleeWait)
			{
				ChangeState(StateType.MeleeWait);
			}
			foreach (SoldierModel soldier in AliveSoldiers)
			{
				soldier.StartVictoryState();
			}
		}

		public override string ToString()
		{
			return UniqueID + " " + Type + " " + CurrentState.State;
		}

		/// <summary>
		/// Marks the skill used before anything else, so it can fire only once per battle, then
		/// clears fright and any power. Skills outside the switch act only through their timer:
		/// Precision via RangeKillChance, WildShot via RangeRadius, Enrage and Critical Strike via
		/// MeleeKillChance.
		/// </summary>
		public void TryStartActiveSkill()
		{
			if (!CanUseActiveSkillNow)
			{
				return;
			}

			CurrentState.ActiveSkillUsed = true;
			CurrentState.ActiveSkillTimeLeft = (Fixed32)Army.Battlefield.Simulation.BattleSystemSettings.GetActiveSkillDuration(ActiveSkillType, ActiveSkillRank);
			Frightened = false;
			EndPower();
			switch (ActiveSkillType)
			{
				case SkillType.Flurry: UseFlurrySkill(); break;
				case SkillType.Rally: UseRallySkill(); break;
				case SkillType.BattleCry: UseBattleCrySkill(); break;
				case SkillType.RiderBrotherhood: UseRiderBrotherhoodSkill(); break;
				case SkillType.FeatherBrotherhood: UseFeatherBrotherhoodSkill(); break;
				case SkillType.Saviors: UseSaviourSkill(); break;
				case SkillType.None:
				case SkillType.Precision:
				case SkillType.WildShot:
				case SkillType.Enrage:
				case SkillType.CriticalStrike:
				case SkillType.Invictus:
				case SkillType.SpearWall:
					break;
			}
		}

		#region Timeline

		/// <summary>
		/// One unit's saved state: a copy of ModelState plus one soldier entry per Soldiers index.
		/// </summary>
		public class TimelineInfo
		{
			public ModelState State;
			public SoldierModel.TimelineInfo[] SoldierInfos;
		}

		/// <summary>
		/// Copies the alive lists into fresh arrays inside CurrentState before the struct is
		/// copied, so the snapshot keeps the list contents and order even as the live lists change.
		/// </summary>
		public TimelineInfo GetTimelineInfo()
		{
			SoldierModel.TimelineInfo[] soldierInfos = new SoldierModel.TimelineInfo[Soldiers.Length];
			for (int i = 0; i < Soldiers.Length; i++)
			{
				soldierInfos[i] = Soldiers[i].GetTimelineInfo();
			}

			CurrentState.AliveSoldiers = new SoldierModel[AliveSoldiers.Count];
			AliveSoldiers.CopyTo(CurrentState.AliveSoldiers, 0);
			CurrentState.RangeAliveSoldiers = new SoldierModel[RangeAliveSoldiers.Count];
			RangeAliveSoldiers.CopyTo(CurrentState.RangeAliveSoldiers, 0);

			var info = new TimelineInfo
			{
				State = CurrentState,
				SoldierInfos = soldierInfos
			};
			return info;
		}

		/// <summary>
		/// Expects a snapshot of this same unit, since soldier entries are matched by index into
		/// Soldiers. Rebuilding the lists in the saved order keeps later index-based picks, such as
		/// GetRandomRangeAliveSoldier and StartMeleeRegroup, identical after a restore.
		/// </summary>
		public void SetTimelineInfo(TimelineInfo info)
		{
			CurrentState = info.State;
			for (int i = 0; i < Soldiers.Length; i++)
			{
				Soldiers[i].SetTimelineInfo(info.SoldierInfos[i]);
			}

			AliveSoldiers.Clear();
			RangeAliveSoldiers.Clear();

			foreach (SoldierModel soldier in CurrentState.AliveSoldiers)
			{
				AliveSoldiers.Add(soldier);
			}

			foreach (SoldierModel soldier in CurrentState.RangeAliveSoldiers)
			{
				RangeAliveSoldiers.Add(soldier);
			}
		}

		#endregion

		/// <summary>
		/// Only medal items give a value; any other item type returns 0 even when equipped.
		/// </summary>
		public int GetEquipmentValue(EquipmentItemType itemType)
		{
			if (!EquipmentItemTypeInfo.IsMedal(itemType))
			{
				return 0;
			}
			return InstanceSettings.HasEquipmentItem(itemType) ? m_simulation.BattleSystemSettings.GetEquipmentValue(itemType) : 0;
		}

		/// <summary>
		/// Returns the skill's value whenever the type matches this unit's skill, whether or not
		/// the skill is running.
		/// </summary>
		public Fixed32 GetSkillValue(SkillType skillType)
		{
			return (Fixed32)(skillType == ActiveSkillType ? ActiveSkillValue : 0);
		}

		/// <summary>
		/// Kills the whole unit at once: the state goes straight to Dead and the soldiers' states
		/// are set directly, not through the death callbacks, so the alive lists are cleared by
		/// hand.
		/// </summary>
		public void ReserveCancelled()
		{
			// Don't revive Dead units
			if (!IsDead)
			{
				ChangeState(StateType.Dead);
				AliveSoldiers.Clear();
				RangeAliveSoldiers.Clear();
				foreach (var soldierModel in Soldiers)
				{
					soldierModel.CurrentState.State = SoldierModel.StateType.Dead;
				}
			}
		}

		/// <summary>
		/// Turns a reserve into a normal unit at the given slot. The front position is the lane's
		/// column 0 start position whatever newSlotX is, and soldiers are then snapped onto their
		/// slot positions.
		/// </summary>
		public void ReserveCancelled(int newSlotX, int newSlotY)
		{
			CurrentState.IsReserve = false;
			CurrentState.Enabled = true;
			CurrentState.X = newSlotX;
			CurrentState.Y = newSlotY;
			CurrentState.FrontPosition = Army.UnitStartPosition(0, newSlotY);

			ResetSoldierPositionsToSlotPositions();
		}

		#region Updates

		/// <summary>
		/// Order each step: finish cleanup, fright checks, front movement, state handler, bounding
		/// boxes, speed easing, soldier updates, then power, reinforcement and skill timers.
		/// </summary>
		public void Update(Fixed32 deltaTime)
		{
			// Disabled reserves and Dead units do nothing, and their soldiers are not updated
			// either.
			if (!CurrentState.Enabled || IsDead)
			{
				return;
			}

			// Runs every step while the army is finished alive, not only once. It cancels pending
			// slot moves and leaves the unit in Wait or MeleeWait with no targets, power or
			// fright.
			if (Army.CurrentState.State == ArmyModel.StateType.FinishAlive)
			{
				foreach (SoldierModel soldier in AliveSoldiers)
				{
					soldier.CurrentState.InSlotChange = false;
				}
				// Cancel outstanding cost-free slot changes
				StateType endState = StateType.MeleeWait;
				if (IsWaiting || IsMarching)
				{
					endState = StateType.Wait;
				}
				if (endState != CurrentState.State)
				{
					ChangeState(endState);
				}
				EndPower();
				Frightened = false;
				CurrentState.RangeEnemy = null;
				CurrentState.Enemy = null;
				CurrentState.TauntedEnemy = null;
				CurrentState.TauntingEnemy = null;
			}

			// While frightened, every soldier that is alive and not yet fleeing gets a flee
			// attempt each time the delay runs out; the delay then restarts from the global
			// setting.
			if (Frightened)
			{
				CurrentState.MeleeDelayToNextFleeCheck -= deltaTime;
				if (CurrentState.MeleeDelayToNextFleeCheck <= Fixed32.Zero)
				{
					CurrentState.MeleeDelayToNextFleeCheck = (Fixed32)m_simulation.GlobalSettings.SoldierFightenedFleeCheckDelayTime;
					foreach (SoldierModel soldier in Soldiers)
					{
						if (soldier.IsAlive && !soldier.IsFleeing)
						{
							soldier.TryToFlee();
						}
					}
				}
			}
			// Moves the front before the state handler so that handler sees this step's position.
			// Example: speed 2, deltaTime 0.1 and ForwardX -1 move the front by -0.2.
			CurrentState.FrontPosition.x += deltaTime * CurrentState.MoveSpeed * Army.ForwardX;
			switch (CurrentState.State)
			{
				case StateType.Wait:
				case StateType.March:
					UpdateWaitOrMarch(deltaTime);
					break;
				case StateType.Taunted:
					UpdateTaunted();
					break;
				case StateType.Charge:
					UpdateCharge(deltaTime);
					break;
				case StateType.MeleeFight:
					UpdateMelee();
					break;
				case StateType.Regroup:
					UpdateMeleeRegroup(deltaTime);
					break;
				case StateType.MeleeWait:
					UpdateMeleeWait(deltaTime);
					break;
				case StateType.MeleeRange:
					UpdateMeleeRange(deltaTime);
					break;
				case StateType.MeleeTaunt:
					UpdateTaunt();
					break;
			}
			UpdateBoundingBoxes();

			// Update speed
			if (CurrentState.MoveSpeed < CurrentState.TargetMoveSpeed)
			{
				CurrentState.MoveSpeed = Fixed32.Min(CurrentState.MoveSpeed + (deltaTime * m_simulation.GlobalSettings.UnitMoveAcceleration), CurrentState.TargetMoveSpeed);
			}
			else if (CurrentState.MoveSpeed > CurrentState.TargetMoveSpeed)
			{
				CurrentState.MoveSpeed = Fixed32.Max(CurrentState.MoveSpeed - (deltaTime * m_simulation.GlobalSettings.UnitMoveAcceleration), CurrentState.TargetMoveSpeed);
			}

			// Fleeing soldiers are skipped here.
			foreach (SoldierModel soldier in Soldiers)
			{
				if (!soldier.IsFleeing)
				{
					soldier.Update(deltaTime);
				}
			}

			// When the timer reaches zero the power ends on the next step through the else branch.
			// Reinforce sets the timer to MaxValue, so it ends only when CreateReinforcements runs
			// out of soldiers to add.
			if (CurrentState.ActivePowerType != PowerType.None)
			{
				if (CurrentState.ActivePowerTimeLeft > Fixed32.Zero)
				{
					CurrentState.ActivePowerTimeLeft -= deltaTime;
					if (CurrentState.ActivePowerTimeLeft < Fixed32.Zero)
					{
						CurrentState.ActivePowerTimeLeft = Fixed32.Zero;
					}
				}
				else
				{
					EndPower();
				}
			}

			if (CurrentState.TimeLeftToNextReinforceAttempt > Fixed32.Zero)
			{
				CurrentState.TimeLeftToNextReinforceAttempt -= deltaTime;
				if (CurrentState.TimeLeftToNextReinforceAttempt < Fixed32.Zero)
				{
					CurrentState.TimeLeftToNextReinforceAttempt = Fixed32.Zero;
				}
			}

			// Active Skill Time
			if (CurrentState.ActiveSkillTimeLeft > Fixed32.Zero)
			{
				CurrentState.ActiveSkillTimeLeft -= deltaTime;
				if (CurrentState.ActiveSkillTimeLeft <= Fixed32.Zero)
				{
					CurrentState.ActiveSkillTimeLeft = Fixed32.Zero;

					if ((ActiveSkillType == SkillType.Rally || ActiveSkillType == SkillType.RiderBrotherhood || ActiveSkillType == SkillType.FeatherBrotherhood) && CurrentState.ReinforceCount > 0)
					{
						CurrentState.ActiveSkillTimeLeft = Fixed32.OneHundreth;
					}
					else
					{
						EndActiveSkill();
					}
				}
			}
		}
		#endregion

		#region Power

		/// <summary>
		/// Ends the running skill and the previous power first, so only one is ever active.
		/// powerDuration is the power's length and, for Reinforce, the delay between spawned
		/// soldiers. UsedPowerCount goes up on every accepted start.
		/// </summary>
		public void StartPower(PowerType powerType, int powerDuration)
		{
			if (powerType == PowerType.None)
			{
				return;
			}

			EndActiveSkill();
			EndPower();
			CurrentState.ActivePowerType = powerType;
			CurrentState.ActivePowerTimeLeft = (Fixed32)powerDuration;
			Frightened = false;

			CurrentState.UsedPowerCount++;

			if (powerType == PowerType.WarCry)
			{
				// War Cry has an immediate effect only when both this unit and its enemy are
				// already fighting each other.
				if (IsMeleeFighting && CurrentState.Enemy != null && CurrentState.Enemy.IsMeleeFighting)
				{
					TryToWarCryEnemy();
				}
			}
			else if (powerType == PowerType.Reinforce)
			{
				int soldierCount = Army.GetPowerValue(powerType, Type);
				StartReinforce(soldierCount, powerDuration);
				CurrentState.ActivePowerTimeLeft = Fixed32.MaxValue;
			}
			else if (powerType == PowerType.Swarm)
			{
				// Swarm drops the ranged target; CanRangeAttackNow also stays false while it runs.
				CurrentState.RangeEnemy = null;
			}
		}

		/// <summary>
		/// Clearing the cooldown lets the first soldier appear on the next CreateReinforcements
		/// call. The count replaces, rather than adds to, any reinforcements still pending.
		/// </summary>
		void StartReinforce(int soldierCount, int spawnDelay)
		{
			CurrentState.ReinforceCount = soldierCount;
			CurrentState.DelayToNextReinforceAttempt = (Fixed32)spawnDelay;
			CurrentState.TimeLeftToNextReinforceAttempt = Fixed32.Zero;
		}

		/// <summary>
		/// Returns the first alive soldier in list order within maxDistance, not the nearest; the
		/// comparison is strict.
		/// </summary>
		public SoldierModel GetAliveSoldier(Vector2D position, Fixed32 maxDistance, SoldierModel soldierToIgnore = null)
		{
			foreach (SoldierModel a in AliveSoldiers)
			{
				if (a == soldierToIgnore)
				{
					continue;
				}
				Vector2D d = a.CurrentState.Position - position;
				if (d.Magnitude < maxDistance)
				{
					return a;
				}
			}
			return null;
		}

		/// <summary>
		/// Dying soldiers leave the alive lists now and count as dead later through OnSoldierDead;
		/// a fleeing soldier does both at once in OnSoldierFlee.
		/// </summary>
		public void OnSoldierDying(SoldierModel soldier)
		{
			OnSoldierDyingOrFleeing(soldier);
		}

		public void OnSoldierDead()
		{
			OnSoldierDeadOrFled();
		}

		public void OnSoldierFlee(SoldierModel soldier)
		{
			OnSoldierDyingOrFleeing(soldier);
			OnSoldierDeadOrFled();
		}

		/// <summary>
		/// Targets the column 1 start position of the reserve's lane, pushed forward by the march
		/// distance, while claiming the army's front-line slot X. Travel time is the distance
		/// divided by the slot-change speed plus five seconds. Example: 20 units at speed 4 gives
		/// 10 seconds.
		/// </summary>
		public void ActivateReserve()
		{
			CurrentState.Enabled = true;

			var changeDistance = (Fixed32)m_simulation.GlobalSettings.ArmyOtherlineMarchDistance;
			var targetFrontPosition = Army.UnitStartPosition(1, CurrentState.Y);
			targetFrontPosition.x += ForwardDirection.x * changeDistance;
			var distanceToTravel = Fixed32.Abs(CurrentState.FrontPosition.x - targetFrontPosition.x);
			var travelTime = distanceToTravel / (Fixed32)m_simulation.GlobalSettings.UnitChangeSlotMoveSpeed + Fixed32.Five;
			StartSlotChange(null, Army.FrontLineSlotX, CurrentState.Y, targetFrontPosition, travelTime);
		}

		/// <summary>
		/// Bounding boxes are rebuilt straight away so the new positions count before the next
		/// Update.
		/// </summary>
		public void ResetSoldierPositionsToSlotPositions()
		{
			foreach (SoldierModel soldier in AliveSoldiers)
			{
				soldier.ResetPositionToSlotPosition();
			}

			UpdateBoundingBoxes();
		}

		#endregion

		#region Private

		/// <summary>
		/// Die starts as soon as no soldier is left in AliveSoldiers, even if some are still in
		/// their dying animation.
		/// </summary>
		void OnSoldierDyingOrFleeing(SoldierModel soldier)
		{
			AliveSoldiers.Remove(soldier);
			RangeAliveSoldiers.Remove(soldier);
			if (AliveSoldiers.Count == 0)
			{
				ChangeState(StateType.Die);
			}
		}

		/// <summary>
		/// Counts every dead or fled soldier. Dead is reached only when all soldiers, including
		/// reserves that never joined, are dead or fleeing.
		/// </summary>
		void OnSoldierDeadOrFled()
		{
			CurrentState.DeadSoldierCount++;
			foreach (SoldierModel soldier in Soldiers)
			{
				if (!soldier.IsDead && !soldier.IsFleeing)
				{
					return;
				}
			}
			ChangeState(StateType.Dead);
		}

		bool AnySoldiersInSlotChange
		{
			get
			{
				foreach (SoldierModel soldier in AliveSoldiers)
				{
					if (soldier.CurrentState.InSlotChange)
					{
						return true;
					}
				}
				return false;
			}
		}

		bool AnySoldiersInMeleeFight
		{
			get
			{
				foreach (SoldierModel soldier in AliveSoldiers)
				{
					if (soldier.CurrentState.State == SoldierModel.StateType.MeleeFight)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Same facing-edge gap as DistanceToEnemy but for any unit, with no sentinel for null.
		/// </summary>
		Fixed32 BoundingBoxSignedDistanceX(UnitModel otherUnit)
		{
			return Side == SideType.Left ? otherUnit.CurrentState.BoundingBoxMin.x - CurrentState.BoundingBoxMax.x : CurrentState.BoundingBoxMin.x - otherUnit.CurrentState.BoundingBoxMax.x;
		}

		/// <summary>
		/// Ending Reinforce also drops pending reinforcements. Ending any other power leaves
		/// ReinforceCount alone, so skill reinforcements keep coming.
		/// </summary>
		void EndPower()
		{
			if (CurrentState.ActivePowerType != PowerType.None)
			{
				if (CurrentState.ActivePowerType == PowerType.Reinforce)
				{
					CurrentState.ReinforceCount = 0;
				}
				CurrentState.ActivePowerType = PowerType.None;
				CurrentState.ActivePowerTimeLeft = Fixed32.Zero;
			}
		}

		/// <summary>
		/// Only stops the timer; ActiveSkillUsed stays true, so an ended skill cannot be started
		/// again.
		/// </summary>
		void EndActiveSkill()
		{
			CurrentState.ActiveSkillTimeLeft = Fixed32.Zero;
		}

		#region Visuals
		/// <summary>
		/// Contact weapon sets the melee groups first, then the range weapon overrides
		/// LocomoGroupType. Example: an infantry long sword unit with a long bow ends up with
		/// BowLocomo. Cavalry contact weapons other than spear and long sword, and infantry with no
		/// contact weapon, leave those groups at their default values.
		/// </summary>
		void SetAnimationGroupTypes()
		{
			if (IsCavalry)
			{
				LocomoGroupType = BattleAnimGroupType.CavalryLocomo;
				FleeGroupType = BattleAnimGroupType.CavalryFlee;
				switch (m_settings.ContactWeapon)
				{
					case ContactWeaponType.Spear:
						AttackGroupType = BattleAnimGroupType.CavalryLightAttack;
						DefendGroupType = BattleAnimGroupType.CavalryLightDefend;
						MeleeLocomoGroupType = BattleAnimGroupType.CavalryLightMeleeLocomo;
						break;

					case ContactWeaponType.LongSword:
						AttackGroupType = BattleAnimGroupType.CavalryHeavyAttack;
						DefendGroupType = BattleAnimGroupType.CavalryHeavyDefend;
						MeleeLocomoGroupType = BattleAnimGroupType.CavalryHeavyMeleeLocomo;
						break;
				}
			}
			else
			{
				FleeGroupType = BattleAnimGroupType.InfantryFlee;
				switch (m_settings.ContactWeapon)
				{
					case ContactWeaponType.None: break;
					case ContactWeaponType.Dagger:
					case ContactWeaponType.ShortSword:
						AttackGroupType = BattleAnimGroupType.SwordAttack;
						DefendGroupType = BattleAnimGroupType.SwordDefend;
						LocomoGroupType = BattleAnimGroupType.SwordLocomo;
						MeleeLocomoGroupType = BattleAnimGroupType.SwordMeleeLocomo;
						break;

					case ContactWeaponType.LongSword:
						AttackGroupType = BattleAnimGroupType.LongswordAttack;
						DefendGroupType = BattleAnimGroupType.LongswordDefend;
						LocomoGroupType = BattleAnimGroupType.LongswordLocomo;
						MeleeLocomoGroupType = BattleAnimGroupType.LongswordMeleeLocomo;
						break;

					case ContactWeaponType.Axe:
					case ContactWeaponType.Mace:
						AttackGroupType = BattleAnimGroupType.AxeAttack;
						DefendGroupType = BattleAnimGroupType.AxeDefend;
						LocomoGroupType = BattleAnimGroupType.LongswordLocomo;
						MeleeLocomoGroupType = BattleAnimGroupType.LongswordMeleeLocomo;
						break;

					case ContactWeaponType.Staff:
					case ContactWeaponType.Spear:
						AttackGroupType = BattleAnimGroupType.SpearAttack;
						DefendGroupType = BattleAnimGroupType.SpearDefend;
						LocomoGroupType = BattleAnimGroupType.SpearLocomo;
						MeleeLocomoGroupType = BattleAnimGroupType.SpearMeleeLocomo;
						break;

					case ContactWeaponType.GreatAxe:
					case ContactWeaponType.GreatMace:
						AttackGroupType = BattleAnimGroupType.AxedoubleAttack;
						DefendGroupType = BattleAnimGroupType.AxedoubleDefend;
						LocomoGroupType = BattleAnimGroupType.AxedoubleLocomo;
						MeleeLocomoGroupType = BattleAnimGroupType.AxedoubleMeleeLocomo;
						break;

					case ContactWeaponType.GreatSword:
						AttackGroupType = BattleAnimGroupType.SworddoubleAttack;
						DefendGroupType = BattleAnimGroupType.SworddoubleDefend;
						LocomoGroupType = BattleAnimGroupType.SworddoubleLocomo;
						MeleeLocomoGroupType = BattleAnimGroupType.SworddoubleMeleeLocomo;
						break;
				}
			}

			switch (m_settings.RangeWeapon)
			{
				case RangeWeaponType.LongBow:
				case RangeWeaponType.CompositeBow:
					RangedGroupType = BattleAnimGroupType.BowRanged;
					LocomoGroupType = BattleAnimGroupType.BowLocomo;
					break;

				case RangeWeaponType.Crossbow:
					RangedGroupType = BattleAnimGroupType.CrossbowRanged;
					LocomoGroupType = BattleAnimGroupType.CrossbowLocomo;
					break;

				case RangeWeaponType.Javelin:
					RangedGroupType = BattleAnimGroupType.SpearRanged;
					LocomoGroupType = BattleAnimGroupType.SpearLocomo;
					break;

				default: RangedGroupType = BattleAnimGroupType.None; break;
			}
		}
		#endregion

		#region Collisions
		/// <summary>
		/// Passes the collision to every soldier in Soldiers, alive or not; the strength scales the
		/// correction, with a weaker 0.1 used during slot swaps.
		/// </summary>
		void ResolveCollisions(UnitModel collidingUnit, Fixed32 strength)
		{
			foreach (SoldierModel soldier in Soldiers)
			{
				soldier.ResolveCollisions(collidingUnit, strength);
			}
		}
		#endregion

		#region Bounding Boxes
		/// <summary>
		/// Builds two boxes grown by each soldier's radius: the alive box from alive soldiers and
		/// the full box from every soldier not dead, which includes dying ones. Fleeing soldiers
		/// count in neither. Boxes with no contributors become zero, and a Dead unit keeps its last
		/// boxes.
		/// </summary>
		void UpdateBoundingBoxes()
		{
			if (IsDead)
			{
				return;
			}

			Vector2D bbMin = new Vector2D(Fixed32.OneThousand, Fixed32.OneThousand);
			Vector2D bbMax = new Vector2D(-Fixed32.OneThousand, -Fixed32.OneThousand);
			Vector2D aliveBbMin = new Vector2D(Fixed32.OneThousand, Fixed32.OneThousand);
			Vector2D aliveBbMax = new Vector2D(-Fixed32.OneThousand, -Fixed32.OneThousand);
			bool anyAlive = false;
			bool anyNotDead = false;
			foreach (SoldierModel soldier in Soldiers)
			{
				if (soldier.IsFleeing)
				{
					continue;
				}

				Fixed32 radius = soldier.Radius;

				Fixed32 px = soldier.Position.x;
				Fixed32 py = soldier.Position.y;

				if (soldier.IsAlive)
				{
					anyAlive = true;
					if (px - radius < aliveBbMin.x)
					{
						aliveBbMin.x = px - radius;
					}

					if (px + radius > aliveBbMax.x)
					{
						aliveBbMax.x = px + radius;
					}

					if (py - radius < aliveBbMin.y)
					{
						aliveBbMin.y = py - radius;
					}

					if (py + radius > aliveBbMax.y)
					{
						aliveBbMax.y = py + radius;
					}
				}

				if (!soldier.IsDead)
				{
					anyNotDead = true;
					if (px - radius < bbMin.x)
					{
						bbMin.x = px - radius;
					}

					if (px + radius > bbMax.x)
					{
						bbMax.x = px + radius;
					}

					if (py - radius < bbMin.y)
					{
						bbMin.y = py - radius;
					}

					if (py + radius > bbMax.y)
					{
						bbMax.y = py + radius;
					}
				}
			}

			if (anyAlive)
			{
				CurrentState.AliveBoundingBoxMin = aliveBbMin;
				CurrentState.AliveBoundingBoxMax = aliveBbMax;
			}
			else
			{
				CurrentState.AliveBoundingBoxMin = Vector2D.Zero;
				CurrentState.AliveBoundingBoxMax = Vector2D.Zero;
			}

			if (anyNotDead)
			{
				CurrentState.BoundingBoxMin = bbMin;
				CurrentState.BoundingBoxMax = bbMax;
			}
			else
			{
				CurrentState.BoundingBoxMin = Vector2D.Zero;
				CurrentState.BoundingBoxMax = Vector2D.Zero;
			}
		}
		#endregion
		#region State machine

		/// <summary>
		/// Always restamps StateStartTimeStep, even when re-entering the same state.
		/// GetVerticalEnemies compares these stamps between units.
		/// </summary>
		void ChangeState(StateType newState)
		{
			CurrentState.State = newState;
			CurrentState.StateStartTimeStep = m_simulation.TimestepIndex;
			switch (newState)
			{
				case StateType.Wait:
					CurrentState.TargetMoveSpeed = Fixed32.Zero;
					break;

				case StateType.MeleeFight:
					CurrentState.TargetMoveSpeed = Fixed32.Zero;
					// Entering MeleeFight needs a non-null Enemy, which is then linked back to
					// this unit; callers set Enemy before this call.
					CurrentState.Enemy.CurrentState.Enemy = this;
					CurrentState.FutureRangeEnemy = null;
					CurrentState.TryFrightenMeleeEnemy = true;
					if (IsSwarmed)
					{
						EndPower();
					}
					break;

				case StateType.MeleeTaunt:
					CurrentState.TargetMoveSpeed = Fixed32.Zero;
					CurrentState.FutureRangeEnemy = null;
					break;

				case StateType.Taunted:
					CurrentState.IsTaunted = true;
					CurrentState.FutureRangeEnemy = null;
					break;

				case StateType.Regroup:
					CurrentState.TargetMoveSpeed = Fixed32.Zero;
					StartMeleeRegroup();
					break;

				case StateType.MeleeWait:
					CurrentState.TargetMoveSpeed = Fixed32.Zero;
					break;

				case StateType.March:
					CurrentState.TargetMoveSpeed = m_simulation.GlobalSettings.ArmyMarchSpeed;
					break;

				case StateType.Charge:
					StartChargeState();
					break;

				case StateType.Die:
					StartStateDie();
					break;

				case StateType.Dead:
					CurrentState.TargetMoveSpeed = Fixed32.Zero;
					break;
			}
		}

		/// <summary>
		/// Stops the unit, ends its power and tells the army. If a front unit dies while the unit
		/// behind it in the lane is still marching, the two swap X at once: this unit moves to -1
		/// and the marcher becomes the front unit.
		/// </summary>
		void StartStateDie()
		{
			CurrentState.TargetMoveSpeed = Fixed32.Zero;
			EndPower();
			Army.OnUnitDie(this);

			if (CurrentState.X == 0)
			{
				UnitModel unitBehind = Army.GetUnit(1, CurrentState.Y);
				if (unitBehind != null && unitBehind.IsAlive && unitBehind.IsMarching)
				{
					CurrentState.X = -1;
					unitBehind.CurrentState.X = 0;
				}
			}
		}

		/// <summary>
		/// Does nothing unless the current ranged target can be fired at now. Every alive soldier
		/// gets the flurry fire delay and a number of extra volleys equal to the skill value; rank
		/// 3 also recharges the army's second unit action.
		/// </summary>
		void UseFlurrySkill()
		{
			if (CurrentState.RangeEnemy == null || !CanRangeFireAt(CurrentState.RangeEnemy))
			{
				return;
			}

			foreach (SoldierModel soldier in AliveSoldiers)
			{
				soldier.CurrentState.DelayToRangeFire = soldier.Simulation.RangeSettings.GetFlurrySkillFireDelay(RangeWeapon);
				soldier.CurrentState.SkillRemainingFlurryVolleys = ActiveSkillValue;
			}

			if (ActiveSkillRank == 3)
			{
				Army.UnitActions[1].StartInstantRecharge();
			}
		}

		/// <summary>
		/// Capped at the number of missing formation soldiers. Example: value 10, SoldierCount 20
		/// and 15 alive gives 5. With no spawn delay, all of them can appear in one
		/// CreateReinforcements call.
		/// </summary>
		void UseRallySkill()
		{
			int count = Math.Min(ActiveSkillValue, SoldierCount - AliveSoldiers.Count);
			StartReinforce(count, spawnDelay: 0);
		}

		/// <summary>
		/// Runs at activation and again on entering melee through TryFrightenMeleeEnemy, but only
		/// frightens while the skill timer is running, both units are fighting, and the enemy fails
		/// its unshakable roll.
		/// </summary>
		void UseBattleCrySkill()
		{
			if (IsMeleeFighting && HasActiveActiveSkill && ActiveSkillType == SkillType.BattleCry && CurrentState.Enemy.IsMeleeFighting && !CurrentState.Enemy.RollUnshakable())
			{
				FrightenEnemy();
			}
		}

		/// <summary>
		/// A frightened enemy also loses its running skill and power.
		/// </summary>
		void FrightenEnemy()
		{
			CurrentState.Enemy.Frightened = true;
			CurrentState.Enemy.EndActiveSkill();
			CurrentState.Enemy.EndPower();
		}

		/// <summary>
		/// Reinforces every alive cavalry unit in the army: this unit by the skill value, the
		/// others by one soldier each, each capped by its own missing count. Above rank 1 the
		/// army's first unit action is recharged.
		/// </summary>
		void UseRiderBrotherhoodSkill()
		{
			foreach (UnitModel unit in Army.AliveUnits)
			{
				if (unit.IsCavalry)
				{
					int count = unit.UniqueID == UniqueID ? ActiveSkillValue : 1;
					count = Math.Min(count, unit.SoldierCount - unit.AliveSoldiers.Count);
					unit.StartReinforce(count, spawnDelay: 0);
				}
			}
			if (ActiveSkillRank > 1)
			{
				Army.UnitActions[0].StartInstantRecharge();
			}
		}

		/// <summary>
		/// Same pattern for bow units, with two soldiers for each other unit and the army's second
		/// unit action recharged above rank 1.
		/// </summary>
		void UseFeatherBrotherhoodSkill()
		{
			foreach (UnitModel unit in Army.AliveUnits)
			{
				if (unit.HasBow)
				{
					int count = unit.UniqueID == UniqueID ? ActiveSkillValue : 2;
					count = Math.Min(count, unit.SoldierCount - unit.AliveSoldiers.Count);
					unit.StartReinforce(count, spawnDelay: 0);
				}
			}
			if (ActiveSkillRank > 1)
			{
				Army.UnitActions[1].StartInstantRecharge();
			}
		}

		#endregion

		#region Saviour Skill

		/// <summary>
		/// The friendly alive unit directly ahead in the same lane (one column closer to the
		/// front).
		/// </summary>
		UnitModel SaviourSkillTargetUnit { get { return Army.GetAliveUnit(CurrentState.X - 1, CurrentState.Y); } }

		bool CanUseSaviourSkillNow
		{
			get
			{
				var targetUnit = SaviourSkillTargetUnit;
				return IsWaiting && targetUnit != null && targetUnit.IsMeleeFighting;
			}
		}

		/// <summary>
		/// Takes over the fight of the friendly unit ahead: both sides of the old pairing are
		/// unlinked, this unit swaps slots with that unit, and its front is placed at the enemy's
		/// near edge. Enemy is set only after ChangeSlot because StartSlotChange clears it.
		/// </summary>
		void UseSaviourSkill()
		{
			if (!CanUseSaviourSkillNow)
			{
				return;
			}

			var targetUnit = SaviourSkillTargetUnit;
			var oldEnemy = targetUnit.CurrentState.Enemy;
			oldEnemy.CurrentState.Enemy = null;
			targetUnit.CurrentState.Enemy = null;
			ChangeState(StateType.MeleeWait);
			ChangeSlot(targetUnit.CurrentState.X, targetUnit.CurrentState.Y, oldEnemy);
			CurrentState.Enemy = oldEnemy;
			CurrentState.RangeEnemy = null;
		}
		#endregion


		#region War Cry
		/// <summary>
		/// Only acts while War Cry is this unit's active power.
		/// </summary>
		void TryToWarCryEnemy()
		{
			if (ActivePowerType == PowerType.WarCry && !CurrentState.Enemy.RollUnshakable())
			{
				FrightenEnemy();
			}
		}

		/// <summary>
		/// The medal value is a percentage. Example: 25 gives a 0.25 chance. Without the medal no
		/// random number is drawn, which keeps the shared random stream unchanged.
		/// </summary>
		bool RollUnshakable()
		{
			var chance = (Fixed32)GetEquipmentValue(EquipmentItemType.StDavidMedal) / (Fixed32)100;
			return chance > Fixed32.Zero && m_simulation.Random.Roll(chance);
		}
		#endregion

		#region Slot Change
		/// <summary>
		/// Claims the new slot and front position at once. It clears the melee enemy and the firing
		/// flag, restarts the volley countdown at its full length, and then lets each alive soldier
		/// start moving.
		/// </summary>
		void StartSlotChange(UnitModel swapUnit, int x, int y, Vector2D frontPosition, Fixed32 timeToSlotChangeEnd)
		{
			CurrentState.InSlotChange = true;
			CurrentState.TimeToSlotChangeEnd = timeToSlotChangeEnd;
			CurrentState.Enemy = null;
			CurrentState.SwapUnit = swapUnit;
			CurrentState.X = x;
			CurrentState.Y = y;
			CurrentState.FrontPosition = frontPosition;
			CurrentState.CanFireAtEnemy = false;
			CurrentState.RangeDelayToVolley = CurrentState.RangeDelayToVolleyMax;
			foreach (SoldierModel soldier in AliveSoldiers)
			{
				soldier.StartSlotChange();
			}
		}
		#endregion

		/// <summary>
		/// Soldiers already marked as range kill targets are alive but kept out of
		/// RangeAliveSoldiers so they cannot be picked again.
		/// </summary>
		void RecalculateAliveSoldiers()
		{
			AliveSoldiers.Clear();
			RangeAliveSoldiers.Clear();

			foreach (SoldierModel soldier in Soldiers)
			{
				if (soldier.IsAlive)
				{
					AliveSoldiers.Add(soldier);
					if (!soldier.CurrentState.IsRangeKillTarget)
					{
						RangeAliveSoldiers.Add(soldier);
					}
				}
			}
		}

		/// <summary>
		/// True when GetVerticalEnemies finds an engageable enemy in a lane above or below.
		/// </summary>
		bool HasVerticalEnemies
		{
			get
			{
				UnitModel enemyAbove;
				UnitModel enemyBelow;
				GetVerticalEnemies(out enemyAbove, out enemyBelow);
				return enemyAbove != null || enemyBelow != null;
			}
		}

		/// <summary>
		/// Scans up to two lanes each way and stops at the first lane holding either a friendly
		/// front unit (blocked) or an enemy front unit. That enemy is kept only if it is in
		/// MeleeWait or MeleeRange and entered that state no earlier than this unit entered its
		/// own. Example: at Y 1 with lane 2 clear of friends, a MeleeWait enemy there that started
		/// later becomes enemyAbove.
		/// </summary>
		void GetVerticalEnemies(out UnitModel enemyAbove, out UnitModel enemyBelow)
		{
			enemyAbove = null;

			for (int relSlotY = 1; relSlotY < 3; relSlotY++)
			{
				var slotY = CurrentState.Y + relSlotY;

				if (Army.GetEnabledAliveFrontUnit(slotY) != null)
				{
					break;
				}

				enemyAbove = Army.EnemyArmy.GetEnabledAliveFrontUnit(slotY);
				if (enemyAbove != null)
				{
					// && binds tighter than ||, so the enemy is dropped if it is in neither wait
					// state, or if its state started before this unit's.
					if (!enemyAbove.IsMeleeWaiting && !enemyAbove.IsMeleeRanging || enemyAbove.CurrentState.StateStartTimeStep < CurrentState.StateStartTimeStep)
					{
						enemyAbove = null;
					}
					break;
				}
			}

			enemyBelow = null;

			for (int relSlotY = 1; relSlotY < 3; relSlotY++)
			{
				var slotY = CurrentState.Y - relSlotY;

				if (Army.GetEnabledAliveFrontUnit(slotY) != null)
				{
					break;
				}

				enemyBelow = Army.EnemyArmy.GetEnabledAliveFrontUnit(slotY);
				if (enemyBelow != null)
				{
					if (!enemyBelow.IsMeleeWaiting && !enemyBelow.IsMeleeRanging || enemyBelow.CurrentState.StateStartTimeStep < CurrentState.StateStartTimeStep)
					{
						enemyBelow = null;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Adds dead soldiers first, then fleeing ones without weapons. Each addition sets the
		/// cooldown to DelayToNextReinforceAttempt; with a zero delay the loop goes on, so up to
		/// Soldiers.Length soldiers can appear in one step. When no candidate is left the pending
		/// count is cleared and a Reinforce power ends.
		/// </summary>
		void CreateReinforcements()
		{
			if (CurrentState.ReinforceCount <= 0 || CurrentState.TimeLeftToNextReinforceAttempt > Fixed32.Zero)
			{
				return;
			}

			for (int i = 0; i < Soldiers.Length; i++)
			{
				SoldierModel resurrectingSoldier = GetBestDeadSoldierToResurrect() ?? GetBestFleeingSoldierToResurrect();
				if (resurrectingSoldier == null)
				{
					CurrentState.ReinforceCount = 0;
				}
				else
				{
					resurrectingSoldier.Resurrect();
					CurrentState.DeadSoldierCount--;
					AliveSoldiers.Add(resurrectingSoldier);
					RangeAliveSoldiers.Add(resurrectingSoldier);
					CurrentState.ReinforceCount--;
					CurrentState.TimeLeftToNextReinforceAttempt = CurrentState.DelayToNextReinforceAttempt;
				}
				if (CurrentState.ReinforceCount <= 0 && CurrentState.ActivePowerType == PowerType.Reinforce)
				{
					EndPower();
				}
				if (CurrentState.ReinforceCount <= 0 || CurrentState.TimeLeftToNextReinforceAttempt > Fixed32.Zero)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Prefers dead soldiers that sink at death, earliest death first, and otherwise the
		/// earliest death of any dead soldier. Only deaths recorded before timestep 99999 qualify;
		/// ties keep the lower index.
		/// </summary>
		SoldierModel GetBestDeadSoldierToResurrect()
		{
			SoldierModel bestSoldier = null;

			// Default to oldest
			int bestSoldierDeathTimestep = 99999;
			// Some soldiers remember where they died - use them if possible.
			foreach (SoldierModel soldier in Soldiers)
			{
				if (soldier.IsDead && soldier.CurrentState.SinkAtDeath && soldier.CurrentState.TimestepOfDeath < bestSoldierDeathTimestep)
				{
					bestSoldier = soldier;
					bestSoldierDeathTimestep = soldier.CurrentState.TimestepOfDeath;
				}
			}

			if (bestSoldier != null)
			{
				return bestSoldier;
			}

			// Otherwise take the one who died first
			foreach (SoldierModel soldier in Soldiers)
			{
				if (soldier.IsDead && soldier.CurrentState.TimestepOfDeath < bestSoldierDeathTimestep)
				{
					bestSoldier = soldier;
					bestSoldierDeathTimestep = soldier.CurrentState.TimestepOfDeath;
				}
			}

			return bestSoldier;
		}

		/// <summary>
		/// Only fleeing soldiers that have dropped their weapons qualify. For the Left side x is
		/// negated, so the smallest x wins there and the largest x wins for the other side.
		/// </summary>
		SoldierModel GetBestFleeingSoldierToResurrect()
		{
			SoldierModel bestSoldier = null;

			// Default to whoever is the furthest towards the enemy
			var bestFrontDistance = -Fixed32.MaxValue;
			foreach (SoldierModel soldier in Soldiers)
			{
				if (soldier.IsFleeing && soldier.FleeingHasDroppedWeapons)
				{
					var thisFrontDistance = soldier.CurrentState.Position.x;
					if (Side == SideType.Left)
					{
						thisFrontDistance = -thisFrontDistance;
					}

					if (thisFrontDistance > bestFrontDistance)
					{
						bestSoldier = soldier;
						bestFrontDistance = thisFrontDistance;
					}
				}
			}

			return bestSoldier;
		}

		/// <summary>
		/// Spacing spreads the formation across the unit size, and jitter is bounded by spacing
		/// times Chaos times 0.4. Example: UnitSizeX 8 with 5 columns gives spacing 2, and Chaos
		/// 0.5 bounds the jitter at 0.4. The grid is centred half a unit size behind the front;
		/// with no random stream it is exact.
		/// </summary>
		Vector2D[,] CreateSoldierGrid(RandomSequence random = null)
		{
			Fixed32 chaos = Fixed32.FourTenth;
			Fixed32 maxRandomX = m_settings.Chaos * chaos;
			Fixed32 maxRandomY = m_settings.Chaos * chaos;

			var gs = m_simulation.GlobalSettings;

			int countX;
			int countY;
			m_settings.GetSoldierCount(InstanceSettings.RankIndex, out countX, out countY);

			Fixed32 spacingX = countX > 1 ? (Fixed32)gs.UnitSizeX / ((Fixed32)countX - Fixed32.One) : Fixed32.Zero;
			Fixed32 spacingY = countY > 1 ? (Fixed32)gs.UnitSizeY / ((Fixed32)countY - Fixed32.One) : Fixed32.Zero;
			return CreatePerturbedGrid(new Vector2D(-Army.ForwardX * (Fixed32)gs.UnitSizeX / Fixed32.Two, Fixed32.Zero), countX, countY, spacingX, spacingY, spacingX * maxRandomX, spacingY * maxRandomY, random);
		}

		/// <summary>
		/// Centres a countX by countY lattice on origin and adds random.Next of the bound to each
		/// coordinate. Draws are made x then y per point, row by row, and that order must stay
		/// fixed for repeatable battles. With a single row or column the size term is zero.
		/// </summary>
		static Vector2D[,] CreatePerturbedGrid(Vector2D origin, int countX, int countY, Fixed32 spacingX, Fixed32 spacingY, Fixed32 maxRandomX, Fixed32 maxRandomY, RandomSequence random = null)
		{
			Fixed32 sizeX = (Fixed32)(countX - 1) * spacingX;
			Fixed32 sizeY = (Fixed32)(countY - 1) * spacingY;
			Vector2D[,] grid = new Vector2D[countX, countY];
			Fixed32 y = origin.y - Fixed32.Half * sizeY;
			for (int j = 0; j < countY; j++)
			{
				Fixed32 x = origin.x - Fixed32.Half * sizeX;
				for (int i = 0; i < countX; i++)
				{
					grid[i, j] = random == null ? new Vector2D(x, y) : new Vector2D(x + random.Next(maxRandomX), y + random.Next(maxRandomY));
					x += spacingX;
				}
				y += spacingY;
			}
			return grid;
		}
		#endregion

		#region Charge Skill
		/// <summary>
		/// A boost can only begin in the Start phase, once the unit has reached its target speed
		/// and while its enemy is alive.
		/// </summary>
		public bool CanChargeBoost { get { return IsAlive && IsCharging && CurrentState.ChargePhase == ChargePhase.Start && CurrentState.MoveSpeed == CurrentState.TargetMoveSpeed && CurrentState.Enemy != null && CurrentState.Enemy.IsAlive; } }

		/// <summary>
		/// Faster rises from 0 to 1 as its timer runs out, Optimal is 1, and Slower falls back to
		/// 0. Example: Faster lasting 2 with 0.5 left gives 0.75.
		/// </summary>
		public Fixed32 ChargeBoost
		{
			get
			{
				switch (CurrentState.ChargePhase)
				{
					case ChargePhase.Faster:
						Fixed32 durationF = m_simulation.ChargeSettings.GetDuration(this, CurrentState.ChargePhase);
						return Fixed32.One - (CurrentState.ChargePhaseTimeLeft / durationF);

					case ChargePhase.Optimal:
						return Fixed32.One;

					case ChargePhase.Slower:
						Fixed32 durationS = m_simulation.ChargeSettings.GetDuration(this, CurrentState.ChargePhase);
						return CurrentState.ChargePhaseTimeLeft / durationS;

					default:
						return Fixed32.Zero;
				}
			}
		}

		/// <summary>
		/// A boost of 0.95 or more counts as perfect.
		/// </summary>
		public static bool IsPerfectCharge(Fixed32 chargeValue)
		{
			return chargeValue >= Fixed32.One - Fixed32.OneTwentieth;
		}

		/// <summary>
		/// Faster and Slower share the same rate: the gap between optimal and default charge speed
		/// divided by the phase duration.
		/// </summary>
		public Fixed32 ChargeAccelerationInPhase(ChargePhase phase)
		{
			if (phase == ChargePhase.Faster || phase == ChargePhase.Slower)
			{
				Fixed32 duration = m_simulation.ChargeSettings.GetDuration(this, phase);
				return (m_simulation.ChargeSettings.OptimalSpeed(this) - m_simulation.GlobalSettings.UnitChargeSpeed) / duration;
			}
			else
			{
				return Fixed32.Zero;
			}
		}

		public Fixed32 ChargeInitialVelocityInPhase(ChargePhase phase)
		{
			switch (phase)
			{
				case ChargePhase.Faster: return m_simulation.GlobalSettings.UnitChargeSpeed;
				case ChargePhase.Optimal:
				case ChargePhase.Slower: return m_simulation.ChargeSettings.OptimalSpeed(this);
				default: return m_simulation.GlobalSettings.UnitChargeSpeed;
			}
		}

		/// <summary>
		/// Returns the current cap before decaying it by ChargeKillChanceDecrease, down to a floor
		/// of ChargeAttackValue times ChargeValue over 100. Example: cap 0.9, attack 0.9,
		/// ChargeValue 50 and decrease 0.1 give 0.9, then 0.8, and so on until it settles at 0.45.
		/// </summary>
		public Fixed32 GetAndUpdateChargeKillChance()
		{
			Fixed32 capChance = CurrentState.ChargeKillChance;
			Fixed32 currentKillChance = CurrentState.ChargeAttackValue * (Fixed32)ChargeValue / (Fixed32)100;
			if (capChance > currentKillChance)
			{
				CurrentState.ChargeKillChance = Fixed32.Max(currentKillChance, capChance - m_simulation.ChargeSettings.ChargeKillChanceDecrease);
			}
			return capChance;
		}

		/// <summary>
		/// A charge always takes the front column and targets the enemy's front unit in this lane,
		/// linking both ways. Both units get overlay positions so the first pairing pass corrects
		/// for their centre offset.
		/// </summary>
		void StartChargeState()
		{
			CurrentState.X = 0;
			CurrentState.TargetMoveSpeed = m_simulation.GlobalSettings.UnitChargeSpeed;
			CurrentState.ChargeAttackValue = Fixed32.Zero;
			CurrentState.ChargeKillChance = Fixed32.Zero;
			CurrentState.Enemy = Army.EnemyArmy.GetEnabledAliveFrontUnit(CurrentState.Y);
			CurrentState.MeleeOverlayPositions = true;
			if (CurrentState.Enemy != null)
			{
				CurrentState.Enemy.CurrentState.MeleeOverlayPositions = true;
				CurrentState.Enemy.CurrentState.Enemy = this;
			}
			StartChargePhase(ChargePhase.Start);
		}

		/// <summary>
		/// Blends target speed between default and optimal by the boost. Example: boost 0.5 with
		/// speeds 4 and 8 gives 6. The phase timer stops once a charge value has been locked in.
		/// Start and End have no timed transition, and End turns into MeleeFight only against a
		/// stationary enemy.
		/// </summary>
		void UpdateCharge(Fixed32 deltaTime)
		{
			Fixed32 defaultSpeed = m_simulation.GlobalSettings.UnitChargeSpeed;
			Fixed32 optimalSpeed = m_simulation.ChargeSettings.OptimalSpeed(this);
			Fixed32 boostValue = ChargeBoost;
			CurrentState.TargetMoveSpeed = (Fixed32.One - boostValue) * defaultSpeed + boostValue * optimalSpeed;

			if (CurrentState.ChargeAttackValue <= Fixed32.Zero)
			{
				CurrentState.ChargePhaseTimeLeft -= deltaTime;
			}
			if (CurrentState.ChargePhaseTimeLeft <= Fixed32.Zero)
			{
				switch (CurrentState.ChargePhase)
				{
					case ChargePhase.Faster:
						StartChargePhase(ChargePhase.Optimal, Fixed32.One);
						break;

					case ChargePhase.Optimal:
						StartChargePhase(ChargePhase.Slower);
						break;

					case ChargePhase.Slower:
						StartChargePhase(ChargePhase.End);
						break;
				}
			}

			UnitModel enemy = CurrentState.Enemy;

			if (enemy != null && enemy.IsDead)
			{
				enemy = null;
			}

			if (enemy == null)
			{
				// With no live enemy the charge stops in MeleeWait once the alive centre comes
				// within a soldier radius of x = 0 from its own side.
				Fixed32 ax = AliveCentrePosition.x;
				if ((ForwardAngle == 0 && ax + m_simulation.GlobalSettings.SoldierRadius > Fixed32.Zero) || (ForwardAngle != 0 && ax - m_simulation.GlobalSettings.SoldierRadius < Fixed32.Zero))
				{
					ChangeState(StateType.MeleeWait);
				}
			}
			else
			{
				Fixed32 dist = BoundingBoxSignedDistanceX(enemy);

				// Calculate Charge Boost when boost ends
				if (CurrentState.ChargePhase != ChargePhase.Start &&
					CurrentState.ChargePhase != ChargePhase.End &&
					CurrentState.ChargeAttackValue == Fixed32.Zero &&
					dist < m_simulation.GlobalSettings.UnitChargeMinDistance)
				{
					// Locks in the boost once, the first time a boosting charge comes within the
					// minimum distance; a perfect one is counted for the army.
					CurrentState.ChargeAttackValue = ChargeBoost;
					CurrentState.ChargeKillChance = ChargeBoost;
					if (IsPerfectCharge(ChargeBoost))
					{
						Army.CurrentState.PerfectChargeCount++;
					}
				}

				// Without a boost, reaching the minimum distance ends the charge at once unless
				// the enemy unit is still changing slot.
				if (CurrentState.ChargePhase == ChargePhase.Start
					&& dist < m_simulation.GlobalSettings.UnitChargeMinDistance
					&& !enemy.CurrentState.InSlotChange // Unit in the way, wait
				   )
				{
					StartChargePhase(ChargePhase.End);
				}
				else if (dist < -m_simulation.ChargeSettings.OverChargeFactor * (CurrentState.AliveBoundingBoxMax.x - CurrentState.AliveBoundingBoxMin.x))
				{
					// Overran the enemy.  Give up.
					StartChargePhase(ChargePhase.End);
				}

				if (CurrentState.ChargePhase == ChargePhase.End)
				{
					// Require enemy unit to be stationary so a melee will start
					bool enemyStationary = !enemy.IsMarching && (!enemy.IsCharging || enemy.CurrentState.ChargePhase == ChargePhase.End);
					if (enemyStationary)
					{
						ChangeState(StateType.MeleeFight);
						enemy.CurrentState.Enemy = this;
					}
				}
			}
		}

		/// <summary>
		/// Every phase, Start and End included, gets its duration from the charge settings for this
		/// unit.
		/// </summary>
		void StartChargePhase(ChargePhase phase)
		{
			CurrentState.ChargePhase = phase;
			CurrentState.ChargePhaseTimeLeft = m_simulation.ChargeSettings.GetDuration(this, phase);
		}

		void StartChargePhase(ChargePhase phase, Fixed32 durationMultiplier)
		{
			CurrentState.ChargePhase = phase;
			CurrentState.ChargePhaseTimeLeft = m_simulation.ChargeSettings.GetDuration(this, phase) * durationMultiplier;
		}

		/// <summary>
		/// Starts the Faster phase at its full duration; Start phase speed and locking rules in
		/// UpdateCharge then apply.
		/// </summary>
		public void StartChargeBoost()
		{
			Fixed32 durationMultiplier = Fixed32.One;
			StartChargePhase(ChargePhase.Faster, durationMultiplier);
		}

		/// <summary>
		/// Picks the first alive soldier, apart from the one to ignore, that is level enough (dy
		/// times forward x between 0 and 2) and whose time to reach the attacker at the combined
		/// speed lies within 0.1 of the strike time. Example: dx 6 facing +x at speeds 2 and 1
		/// gives 2, a match for strike time 2.
		/// </summary>
		public SoldierModel GetChargeTargetSoldier(SoldierModel attacker, SoldierModel targetSoldierToIgnore)
		{
			foreach (SoldierModel targetSoldier in AliveSoldiers)
			{
				if (targetSoldier == targetSoldierToIgnore)
				{
					continue;
				}

				// Check they are level enough to strike
				var dy = attacker.Position.y - targetSoldier.Position.y;
				var dp1 = dy * attacker.Unit.ForwardDirection.x;
				if (dp1 < Fixed32.Zero || Fixed32.Two < dp1)
				{
					continue;
				}

				var relativeSpeedX = targetSoldier.CurrentState.MoveSpeed + attacker.CurrentState.MoveSpeed;
				Fixed32 timeToFront = Fixed32.Zero;
				if (relativeSpeedX != (Fixed32)0)
				{
					var dfx = targetSoldier.Position.x - attacker.Position.x;
					timeToFront = dfx * attacker.Unit.ForwardDirection.x / relativeSpeedX;
				}

				// Unit would have passed through our front?
				if (timeToFront > Fixed32.Zero)
				{
					/* Time taken 
					 * 0 = First contact      |=====< Length of the unit
					 * 1 = Units meet in the middle
					 * 2 = Last contact  
					 */
					var strikeTime = m_simulation.ChargeSettings.GetStrikeTime(attacker.Unit.IsCavalry);
					if ((strikeTime - Fixed32.OneTenth) <= timeToFront && timeToFront <= (strikeTime + Fixed32.OneTenth))
					{
						return targetSoldier;
					}
				}
			}
			return null;
		}
		#endregion


		#region MeleeWait

		/// <summary>
		/// A lost enemy ends the fight: MeleeWait if the whole enemy army is dead or a slot swap is
		/// pending, otherwise Regroup. Reinforcements still arrive during a fight.
		/// </summary>
		void UpdateMelee()
		{
			if ((CurrentState.Enemy == null) || (CurrentState.Enemy.IsDead))
			{
				Frightened = false;
				ChangeState((Army.EnemyArmy.IsDead || CurrentState.SwapUnit != null) ? StateType.MeleeWait : StateType.Regroup);
				return;
			}

			if (CurrentState.Enemy.IsMeleeFighting)
			{
				// Fright attempts run once per engagement, on the first step both units are
				// fighting after MeleeFight was entered.
				if (CurrentState.TryFrightenMeleeEnemy)
				{
					UseBattleCrySkill();
					TryToWarCryEnemy();
					CurrentState.TryFrightenMeleeEnemy = false;
				}

				// Claim Slot
				UpdateFightOpportunities();
			}

			CreateReinforcements();

			// Bit 1 of the timestep index alternates the collision target every two steps.
			// Example: steps 0 and 1 resolve against this unit, 2 and 3 against the enemy, 4 and 5
			// against this unit again.
			bool resolveFriendlyUnit = (((Army.Battlefield.Simulation.TimestepIndex >> 1) & 1) == 0);
			if (resolveFriendlyUnit)
			{
				ResolveCollisions(this, Fixed32.One);
			}
			else
			{
				ResolveCollisions(CurrentState.Enemy, Fixed32.One);
			}
		}

		/// <summary>
		/// One candidate pairing: Soldier1 moves its given slot to meet Soldier2's slot; Distance
		/// ranks candidates.
		/// </summary>
		class FightOpportunity
		{
			public SoldierModel Soldier1;
			public int Soldier1SlotIndex;
			public SoldierModel Soldier2;
			public int Soldier2SlotIndex;
			public Fixed32 Distance;
		}

		/// <summary>
		/// Only the unit with the lower UniqueID runs the pairing, so each opposing pair is matched
		/// once per step. Candidates are built from free slots, then assigned greedily by shortest
		/// distance, with conflicting candidates discarded after each pick.
		/// </summary>
		void UpdateFightOpportunities()
		{
			List<FightOpportunity> opportunities = new List<FightOpportunity>();

			if (UniqueID < CurrentState.Enemy.UniqueID)
			{
				Vector2D positionSeparation = Vector2D.Zero;
				// Only the first pass after a charge subtracts the centre offset; the flag is then
				// cleared.
				if (CurrentState.MeleeOverlayPositions)
				{
					positionSeparation = AliveCentrePosition - CurrentState.Enemy.AliveCentrePosition;
					CurrentState.MeleeOverlayPositions = false;
				}

				foreach (SoldierModel soldier1 in AliveSoldiers)
				{
					// Soldiers already moving toward a claimed melee target take no further
					// candidates until they arrive.
					if (soldier1.CurrentState.MeleeMoveTarget != null)
					{
						continue;
					}
					MeleeFight melee1 = soldier1.CurrentState.MeleeFight;
					foreach (SoldierModel soldier2 in CurrentState.Enemy.AliveSoldiers)
					{
						if (soldier2.CurrentState.MeleeMoveTarget != null)
						{
							continue;
						}

						if (!soldier1.CanMeleeFightEnemy(soldier2) && !soldier2.CanMeleeFightEnemy(soldier1))
						{
							continue;
						}

						MeleeFight melee2 = soldier2.CurrentState.MeleeFight;
						if (melee1 == null && melee2 == null)
						{
							// Both soldiers are unengaged.
							// Both are cavalry, so try to use multiple slots.
							if (IsCavalry && CurrentState.Enemy.IsCavalry)
							{
								for (int slot1Index = 0; slot1Index < soldier1.MeleeFightSlotCount(); slot1Index++)
								{
									if (soldier1.CurrentState.MeleeFightSlots[slot1Index] != null)
									{
										continue; // in use
									}
									for (int slot2Index = 0; slot2Index < soldier2.MeleeFightSlotCount(); slot2Index++)
									{
										if (soldier2.CurrentState.MeleeFightSlots[slot2Index] != null)
										{
											continue; // in use
										}

										opportunities.Add(new FightOpportunity()
										{
											Soldier1 = soldier1,
											Soldier1SlotIndex = slot1Index,
											Soldier2 = soldier2,
											Soldier2SlotIndex = slot2Index,
											Distance = (soldier1.GetMeleeSlotPosition(slot1Index) - soldier2.GetMeleeSlotPosition(slot2Index) - positionSeparation).Magnitude
										});
									}
								}
							}
							else if (IsCavalry || CurrentState.Enemy.IsCavalry)
							{
								// In a mixed pairing the cavalry soldier is always Soldier1 and
								// moves from its own position to a free infantry slot.
								SoldierModel cavalrySoldier = IsCavalry ? soldier1 : soldier2;
								SoldierModel infantrySoldier = IsCavalry ? soldier2 : soldier1;

								for (int slot2Index = 0; slot2Index < infantrySoldier.MeleeFightSlotCount(); slot2Index++)
								{
									if (infantrySoldier.CurrentState.MeleeFightSlots[slot2Index] != null)
									{
										continue; // in use
									}
									opportunities.Add(new FightOpportunity()
									{
										Soldier1 = cavalrySoldier,
										Soldier1SlotIndex = 0,
										Soldier2 = infantrySoldier,
										Soldier2SlotIndex = slot2Index,
										Distance = (cavalrySoldier.Position - infantrySoldier.GetMeleeSlotPosition(slot2Index) - positionSeparation).Magnitude
									});
								}
							}
							else
							{
								// Neither unit is cavalry.  Just pair the two soldiers
								opportunities.Add(new FightOpportunity()
								{
									Soldier1 = soldier1,
									Soldier1SlotIndex = 0,
									Soldier2 = soldier2,
									Soldier2SlotIndex = 0,
									Distance = (soldier1.Position - soldier2.Position - positionSeparation).Magnitude - soldier1.MeleeFightDistance(soldier2.Unit.IsCavalry)
								});
							}
						}
						else
						{
							// The soldier with no MeleeFight (soldier1 if free, else soldier2)
							// becomes the mover, whatever its unit type. Only a cavalry mover
							// offers its extra slots.
							SoldierModel cav = soldier1.MeleeFight == null ? soldier1 : soldier2;
							SoldierModel inf = soldier1.MeleeFight == null ? soldier2 : soldier1;
							SoldierModel[] cavSlots = cav.CurrentState.MeleeFightSlots;
							SoldierModel[] infSlots = inf.CurrentState.MeleeFightSlots;

							// Add all possible slots
							if (cav.Unit.IsCavalry)
							{
								// Advance cavalry into available slots
								for (int cavSlotIndex = 0; cavSlotIndex < cav.MeleeFightSlotCount(); cavSlotIndex++)
								{
									if (cavSlots[cavSlotIndex] != null)
									{
										continue;
									}
									for (int infSlotIndex = 0; infSlotIndex < inf.MeleeFightSlotCount(); infSlotIndex++)
									{
										if (infSlots[infSlotIndex] != null)
										{
											continue;
										}

										opportunities.Add(new FightOpportunity()
										{
											Soldier1 = cav,
											Soldier1SlotIndex = cavSlotIndex,
											Soldier2 = inf,
											Soldier2SlotIndex = infSlotIndex,
											Distance = (cav.GetMeleeSlotPosition(cavSlotIndex) - inf.GetMeleeSlotPosition(infSlotIndex) - positionSeparation).Magnitude
										});
									}
								}
							}
							else
							{
								for (int infSlotIndex = 0; infSlotIndex < inf.MeleeFightSlotCount(); infSlotIndex++)
								{
									if (infSlots[infSlotIndex] != null)
									{
										continue;
									}
									opportunities.Add(new FightOpportunity()
									{
										Soldier1 = cav,
										Soldier1SlotIndex = 0,
										Soldier2 = inf,
										Soldier2SlotIndex = infSlotIndex,
										Distance = (cav.Position - inf.GetMeleeSlotPosition(infSlotIndex) - positionSeparation).Magnitude
									});
								}
							}
						}
					}
				}

				// Repeatedly takes the shortest remaining candidate, with the earliest kept on
				// ties, so each Soldier1 claims at most once per pass.
				while (opportunities.Count > 0)
				{
					FightOpportunity best = null;
					foreach (FightOpportunity opp in opportunities)
					{
						if (best == null || opp.Distance < best.Distance)
						{
							best = opp;
						}
					}

					// Remove opportunities using the same soldiers or slots
					opportunities.Remove(best);
					for (int i = 0; i < opportunities.Count; )
					{
						FightOpportunity opp = opportunities[i];
						// Drops every candidate that reuses the winner's mover, reverses the same
						// pair, or takes a slot the winner just used on either soldier.
						if (opp.Soldier1 == best.Soldier1 ||
							(opp.Soldier1 == best.Soldier2 && opp.Soldier2 == best.Soldier1) ||
							(opp.Soldier1 == best.Soldier1 && opp.Soldier1SlotIndex == best.Soldier1SlotIndex) ||
							(opp.Soldier1 == best.Soldier2 && opp.Soldier1SlotIndex == best.Soldier2SlotIndex) ||
							(opp.Soldier2 == best.Soldier1 && opp.Soldier2SlotIndex == best.Soldier1SlotIndex) ||
							(opp.Soldier2 == best.Soldier2 && opp.Soldier2SlotIndex == best.Soldier2SlotIndex))
						{
							opportunities.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}

					// Start movement to melee position
					best.Soldier1.ClaimMeleeTarget(best.Soldier1SlotIndex, best.Soldier2, best.Soldier2SlotIndex);
				}
			}
		}

		#endregion

		#region MeleeRange
		/// <summary>
		/// Stays in MeleeRange only while no unswarmed enemy holds this lane and no vertical enemy
		/// is waiting; otherwise it drops its ranged target and goes back to MeleeWait.
		/// </summary>
		void UpdateMeleeRange(Fixed32 deltaTime)
		{
			if (CurrentState.InSlotChange)
			{
				UpdateSlotChange(deltaTime);
			}
			else
			{
				UnitModel enemyUnitOnFront = GetAliveEnemyUnitInFront;
				bool enemyIsEnabledAlive = enemyUnitOnFront != null && !enemyUnitOnFront.IsSwarmed;
				if (enemyIsEnabledAlive || HasVerticalEnemies)
				{
					CurrentState.RangeEnemy = null;
					ChangeState(StateType.MeleeWait);
				}
				else
				{
					if (CurrentState.RangeEnemy != null)
					{
						TimestepUpdateRange(deltaTime);
					}

					CreateReinforcements();
				}
			}
		}

		/// <summary>
		/// Checks in order: slot change, leaving the front column, army finished, linked enemy to
		/// fight, an enemy in this lane, enemies in nearby lanes to regroup onto, and finally range
		/// mode.
		/// </summary>
		void UpdateMeleeWait(Fixed32 deltaTime)
		{
			if (CurrentState.InSlotChange)
			{
				UpdateSlotChange(deltaTime);
				return;
			}

			if (CurrentState.X > 0)
			{
				// Moved into melee range
				ChangeState(StateType.Wait);
				return;
			}

			if (Army.IsFinished)
			{
				// Other army wiped out.  Yay!
				return;
			}

			// Other line still going
			if (CurrentState.Enemy != null && !CurrentState.Enemy.IsRegrouping)
			{
				ChangeState(StateType.MeleeFight);
			}
			else
			{
				// Keep units in melee apart so they don't get crushed forever to a point if killing off their enemy.
				ResolveCollisions(this, Fixed32.One);

				CreateReinforcements();


				UnitModel enemyUnitInFront = GetAliveEnemyUnitInFront;

				// Find adjacent units
				if (enemyUnitInFront != null)
				{
					// Equal slot coordinates in both armies mean the units face each other; a
					// waiting enemy there is engaged at once.
					if (enemyUnitInFront.CurrentState.X == CurrentState.X && enemyUnitInFront.CurrentState.Y == CurrentState.Y)
					{
						if (enemyUnitInFront.IsMeleeWaiting)
						{
							CurrentState.Enemy = enemyUnitInFront;
							CurrentState.Enemy.CurrentState.Enemy = this;
							ChangeState(StateType.MeleeFight);
						}
						return;
					}
					// A same-lane enemy in another column stops any repositioning unless it is
					// swarmed, in which case the vertical search is skipped and range mode
					// follows.
					if (!enemyUnitInFront.IsSwarmed)
					{
						// Not in melee, so don't change position.
						return;
					}
				}

				if (enemyUnitInFront == null)

				{
					// See other units above or below
					UnitModel enemyAbove;
					UnitModel enemyBelow;
					GetVerticalEnemies(out enemyAbove, out enemyBelow);

					UnitModel newTarget;
					// Example: 6 soldiers above and 4 below picks the unit below; on a tie the
					// unit above is picked.
					if (enemyAbove != null && enemyBelow != null)
					{
						// Go to the one with fewer units to fill.
						newTarget = enemyBelow.AliveSoldiers.Count < enemyAbove.AliveSoldiers.Count ? enemyBelow : enemyAbove;
					}
					else
					{
						newTarget = enemyAbove ?? enemyBelow;
					}

					if (newTarget != null)
					{
						// Rebase to new target unit
						int relSlotY = newTarget.CurrentState.Y;
						newTarget.CurrentState.Enemy = this;
						CurrentState.Enemy = newTarget;
						CurrentState.Y = relSlotY;
						CurrentState.FrontPosition.y = Army.UnitStartPosition(CurrentState.X, relSlotY).y;
						ChangeState(StateType.Regroup);
						return;
					}
				}

				// Back into range mode
				if (HasRangeAttack)
				{
					if (CurrentState.FutureRangeEnemy != null)
					{
						SetRangeAttackEnemy(CurrentState.FutureRangeEnemy);
					}
					ChangeState(StateType.MeleeRange);
				}
			}
		}

		/// <summary>
		/// Both units are linked both ways as enemies. The taunted unit loses its ranged target and
		/// enters Taunted, which also sets its IsTaunted flag.
		/// </summary>
		public void TauntEnemy(UnitModel enemyUnit)
		{
			CurrentState.Enemy = enemyUnit;
			CurrentState.TauntedEnemy = enemyUnit;
			ChangeState(StateType.MeleeTaunt);
			enemyUnit.CurrentState.RangeEnemy = null;
			enemyUnit.CurrentState.TauntingEnemy = this;
			enemyUnit.ChangeState(StateType.Taunted);
		}

		#endregion

		#region RangeAttack

		/// <summary>
		/// Only long bows and composite bows use flaming arrows, and only while the army carries
		/// that consumable.
		/// </summary>
		public bool HasFlamingRangeAttack { get { return (m_settings.RangeWeapon == RangeWeaponType.CompositeBow || m_settings.RangeWeapon == RangeWeaponType.LongBow) && Army.Consumable == ConsumableType.FlamingArrows; } }
		public ProjectileType RangeProjectileType { get { return RangeWeaponTypeInfo.GetProjectileType(m_settings.RangeWeapon, HasFlamingRangeAttack); } }

		public bool CanRangeTargetAnyone
		{
			get
			{
				foreach (UnitModel enemy in Army.EnemyArmy.EnabledAliveUnits)
				{
					if (CanRangeTarget(enemy))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Crossbows in MeleeRange may only target units in the same column within one lane; in
		/// other states only the same lane. Other weapons may target any lane. Reserve units are
		/// never valid targets.
		/// </summary>
		public bool CanRangeTarget(UnitModel targetUnit)
		{
			if (!CanRangeAttackNow || !targetUnit.IsAlive)
			{
				return false;
			}

			if (m_settings.RangeWeapon == RangeWeaponType.Crossbow)
			{
				if (CurrentState.State == StateType.MeleeRange)
				{
					// only target adjacent enemies
					if (targetUnit.CurrentState.X != CurrentState.X || Math.Abs(targetUnit.CurrentState.Y - CurrentState.Y) > 1)
					{
						return false;
					}
				}
				else if (targetUnit.CurrentState.Y != CurrentState.Y)
				{
					return false;
				}
			}
			return !targetUnit.IsReserve;
		}

		/// <summary>
		/// Adds the distance check, and for crossbows the line of sight check, on top of
		/// CanRangeTarget.
		/// </summary>
		public bool CanRangeFireAt(UnitModel targetUnit)
		{
			return CanRangeTarget(targetUnit) && IsInMyRange(targetUnit) && (m_settings.RangeWeapon != RangeWeaponType.Crossbow || HasLineOfSightTo(targetUnit));
		}

		public Fixed32 RangeRadius
		{
			get
			{
				Fixed32 weaponRange = (Fixed32)m_simulation.RangeSettings.GetWeaponRange(m_settings.RangeWeapon);
				if (ActiveSkillType == SkillType.WildShot && HasActiveActiveSkill)
				{
					// Example: a range of 30 becomes 300 while Wild Shot runs.
					weaponRange *= (Fixed32)10; // Results in +900%
				}
				return weaponRange;
			}
		}

		/// <summary>
		/// Progress from 0 to 1 through the current countdown. Example: a 3 second delay with 1
		/// second left gives about 0.667. It is zero when no countdown length is set or there is no
		/// target.
		/// </summary>
		public Fixed32 DelayToNextVolley
		{
			get
			{
				if (CurrentState.RangeDelayToVolleyMax <= Fixed32.Zero || CurrentState.RangeEnemy == null)
				{
					return Fixed32.Zero;
				}
				return Fixed32.One - CurrentState.RangeDelayToVolley / CurrentState.RangeDelayToVolleyMax;
			}
		}

		/// <summary>
		/// Uses one draw from the shared random stream each call with a non-empty pool.
		/// </summary>
		public SoldierModel GetRandomRangeAliveSoldier()
		{
			if (RangeAliveSoldiers.Count <= 0)
			{
				return null;
			}
			var index = m_simulation.Random.Next(RangeAliveSoldiers.Count);
			return RangeAliveSoldiers[index];
		}

		/// <summary>
		/// A soldier picked as a range kill target leaves the pool until it survives, so it is not
		/// picked twice.
		/// </summary>
		public void OnSoldierRangeKillTargeted(SoldierModel soldier)
		{
			RangeAliveSoldiers.Remove(soldier);
		}

		public void OnSoldierRangeKillSurvived(SoldierModel soldier)
		{
			RangeAliveSoldiers.Add(soldier);
		}

		/// <summary>
		/// MaxValue keeps the volley on hold until TimestepUpdateRange sees that firing is possible
		/// and starts a fresh delay.
		/// </summary>
		public void SetRangeAttackEnemy(UnitModel target)
		{
			CurrentState.RangeEnemy = target;
			CurrentState.RangeDelayToVolley = Fixed32.MaxValue;
			CurrentState.CanFireAtEnemy = false;
			CurrentState.FutureRangeEnemy = null;
		}

		/// <summary>
		/// Measured between the two units' front positions; being exactly at the radius is out of
		/// range.
		/// </summary>
		public bool IsInMyRange(UnitModel enemy)
		{
			return (CurrentState.FrontPosition - enemy.CurrentState.FrontPosition).Magnitude < RangeRadius;
		}

		/// <summary>
		/// A new random delay between the weapon's minimum and maximum, drawn from the shared
		/// stream.
		/// </summary>
		Fixed32 RandomVolleyDelay
		{
			get
			{
				BattleSimulationRangeSetup.RangeTypeSetup rangeSettings = m_simulation.RangeSettings.GetRangeSettings(m_settings.RangeWeapon);
				Fixed32 delay = m_simulation.Random.Next(rangeSettings.VolleyDelayMin, rangeSettings.VolleyDelayMax);
				return delay;
			}
		}

		void CheckRangeTargetValid()
		{
			if ((this.CurrentState.RangeEnemy != null) && !CanRangeTarget(this.CurrentState.RangeEnemy))
			{
				this.CurrentState.RangeEnemy = null;
			}
		}

		/// <summary>
		/// The target must be in column 0. In MeleeRange a same-column target one lane away is
		/// visible. Otherwise the target must share the lane, and the view passes one waiting or
		/// marching friend at X - 1 to check X - 2. It is clear if that slot is empty or its unit
		/// is fighting or charging this same target.
		/// </summary>
		bool HasLineOfSightTo(UnitModel targetUnit)
		{
			if (targetUnit.CurrentState.X > 0)
			{
				// No unit is able to hide others mid-field
				return false;
			}
			if (IsMeleeRanging)
			{
				// Melee Ranging allows firing at adjacent enemies
				int dy = Math.Abs(targetUnit.CurrentState.Y - CurrentState.Y);
				if (targetUnit.CurrentState.X == CurrentState.X && dy == 1)
				{
					return true;
				}
			}

			if (CurrentState.Y != targetUnit.CurrentState.Y)
			{
				return false;
			}

			UnitModel intermediateUnit = Army.GetAliveUnit(CurrentState.X - 1, CurrentState.Y);
			if (intermediateUnit != null && (intermediateUnit.IsWaiting || intermediateUnit.IsMarching))
			{
				intermediateUnit = Army.GetAliveUnit(CurrentState.X - 2, CurrentState.Y);
			}
			return intermediateUnit == null || ((intermediateUnit.IsMeleeFighting || intermediateUnit.IsCharging) && intermediateUnit.CurrentState.Enemy == targetUnit);
		}

		/// <summary>
		/// Handles three transitions in order: gaining a firing chance starts a delay, losing it
		/// resets the delay, and keeping it counts down toward a volley that every alive soldier
		/// fires. Crossbows wait 1.5 seconds before the first volley, others 3 plus a tenth of a
		/// random delay. Example: a random delay of 5 gives 3.5.
		/// </summary>
		void TimestepUpdateRange(Fixed32 deltaTime)
		{
			if (!CurrentState.RangeEnemy.IsAlive)
			{
				CurrentState.RangeEnemy = null;
				return;
			}

			CheckRangeTargetValid();
			if (CurrentState.RangeEnemy == null)
			{
				return;
			}

			bool currentCanFire = CanRangeFireAt(CurrentState.RangeEnemy);

			if (!CurrentState.CanFireAtEnemy && currentCanFire)
			{
				// Start a new delay
				CurrentState.RangeDelayToVolley = RangeWeapon == RangeWeaponType.Crossbow ? Fixed32.One + Fixed32.Half : (Fixed32)3 + Fixed32.OneTenth * RandomVolleyDelay;
				CurrentState.RangeDelayToVolleyMax = CurrentState.RangeDelayToVolley;
			}
			else if (CurrentState.CanFireAtEnemy && !currentCanFire)
			{
				// Reset the delay, as someone got in the way.
				CurrentState.RangeDelayToVolley = -Fixed32.One; // Prevent light volleys immediately after re-targeting (which happens naturally when things change)
				CurrentState.RangeDelayToVolleyMax = Fixed32.Zero;
			}
			else if (CurrentState.CanFireAtEnemy || currentCanFire) // Can fire now, just delay
			{
				CurrentState.RangeDelayToVolley -= deltaTime;
				if (CurrentState.RangeDelayToVolley <= Fixed32.Zero)
				{
					// Each volley gets a new battlefield-wide ID before the soldiers fire, and the
					// next delay is drawn at once.
					CurrentState.RangeCurrentVolleyID = m_simulation.Battlefield.NextUniqueVolleyID;
					CurrentState.RangeDelayToVolley = RandomVolleyDelay;
					CurrentState.RangeDelayToVolleyMax = CurrentState.RangeDelayToVolley;
					foreach (SoldierModel soldier in AliveSoldiers)
					{
						soldier.FireVolley();
					}
				}
			}
			CurrentState.CanFireAtEnemy = currentCanFire;
		}
		#endregion


		#region Regroup

		/// <summary>
		/// Regroup ends, and the taunted flag is cleared, once every soldier has reached its new
		/// slot or had its move aborted.
		/// </summary>
		void UpdateMeleeRegroup(Fixed32 deltaTime)
		{
			CreateReinforcements();

			UpdateSlotChange(deltaTime);

			if (!AnySoldiersInSlotChange)
			{
				ChangeState(StateType.MeleeWait);
				CurrentState.IsTaunted = false;
			}
			else
			{
				ResolveCollisions(this, Fixed32.One);
			}
		}

		/// <summary>
		/// Builds a compact grid for the survivors. Example: 7 alive with SoldierCountX 5 gives 3
		/// columns, 3 rows (rows are never fewer than columns) and 9 slots. Spacing is then scaled
		/// by the ratio to the full formation: UnitSizeX 8 with 3 columns gives 4, times 3/5 gives
		/// 2.4.
		/// </summary>
		void StartMeleeRegroup()
		{
			BattleSimulationGlobalSetup gs = m_simulation.GlobalSettings;

			// Perturb the grid in this fashion so starting soldier placement isn't so perfectly uniform
			Fixed32 chaosFactorX = m_settings.Chaos * Fixed32.FourTenth;
			Fixed32 chaosFactorY = m_settings.Chaos * Fixed32.FourTenth;

			// Generate a grid shape that is square-ish but with at least one fewer in front.
			int newSoldierGridX = (int)Math.Ceiling(Math.Sqrt(AliveSoldiers.Count));
			if (newSoldierGridX > m_settings.SoldierCountX)
			{
				newSoldierGridX = m_settings.SoldierCountX;
			}

			int newSoldierGridY = Fixed32.CeilToInt((Fixed32)AliveSoldiers.Count / (Fixed32)newSoldierGridX);
			if (newSoldierGridY < newSoldierGridX)
			{
				newSoldierGridY = newSoldierGridX;
			}

			// Recalculate the spacing based on the new grid size
			Fixed32 soldierGridSpacingX = newSoldierGridX > 1 ? (Fixed32)gs.UnitSizeX / ((Fixed32)newSoldierGridX - Fixed32.One) : Fixed32.Zero;
			Fixed32 soldierGridSpacingY = newSoldierGridY > 1 ? (Fixed32)gs.UnitSizeY / ((Fixed32)newSoldierGridY - Fixed32.One) : Fixed32.Zero;

			// Units with special grid layouts spread out when in disorder
			soldierGridSpacingX *= (Fixed32)newSoldierGridX / (Fixed32)m_settings.SoldierCountX;
			soldierGridSpacingY *= (Fixed32)newSoldierGridY / (Fixed32)m_settings.SoldierCountY;

			var	soldierGrid = CreatePerturbedGrid(new Vector2D(-Army.ForwardX * (Fixed32)gs.UnitSizeX * Fixed32.Half, Fixed32.Zero),
				newSoldierGridX, newSoldierGridY, soldierGridSpacingX, soldierGridSpacingY, soldierGridSpacingX * chaosFactorX, soldierGridSpacingY * chaosFactorY, m_simulation.Random);

			// Store the grid positions in a 1D array, and calculate their origin
			Vector2D[] newLocalSlotPositions = new Vector2D[newSoldierGridX * newSoldierGridY];
			Vector2D gridCentrePosition;
			gridCentrePosition = new Vector2D();
			// First Pass: Store Relative Solider Position
			for (int y = 0; y < newSoldierGridY; y++)
			{
				for (int x = 0; x < newSoldierGridX; x++)
				{
					newLocalSlotPositions[x + y * newSoldierGridX] = soldierGrid[x, y];
					gridCentrePosition += soldierGrid[x, y];
				}
			}

			// Second Pass: Replace Solider Position with Nearest Relative Position
			gridCentrePosition /= (Fixed32)(newSoldierGridX * newSoldierGridY);

			Vector2D unitCentrePosition = AliveCentrePosition;

			// Greedy nearest matching: soldier i takes the closest slot among the indices i onward
			// and swaps it into place i. Positions are compared relative to their centres, so
			// shape matters and position does not. Slots past AliveSoldiers.Count stay unused.
			for (int i = 0; i < AliveSoldiers.Count; i++)
			{
				SoldierModel soldier = AliveSoldiers[i];
				Fixed32 bestDistance = (Fixed32)9999;
				int bestIndex = -1;
				for (int j = i; j < AliveSoldiers.Count; j++)
				{
					var slotPosition = newLocalSlotPositions[j];
					Vector2D dp = soldier.Position - unitCentrePosition - (slotPosition - gridCentrePosition);
					Fixed32 dist = dp.MagnitudeSquared;
					if (dist < bestDistance)
					{
						bestDistance = dist;
						bestIndex = j;
					}
				}
				if (bestIndex >= 0)
				{
					// Swap slot positions as close as possible
					Vector2D old = newLocalSlotPositions[i];
					newLocalSlotPositions[i] = newLocalSlotPositions[bestIndex];
					newLocalSlotPositions[bestIndex] = old;
				}
			}

			// Third pass: Distribute slots to soldiers
			for (int i = 0; i < AliveSoldiers.Count; i++)
			{
				AliveSoldiers[i].CurrentState.LocalSlotPosition = newLocalSlotPositions[i];
				AliveSoldiers[i].StartSlotChange();
			}

			// The regrouped front is put at x = 0, and the slot change runs with a 10 second
			// timeout.
			CurrentState.FrontPosition.x = Fixed32.Zero;
			StartSlotChange(null, CurrentState.X, CurrentState.Y, CurrentState.FrontPosition, Fixed32.Ten);
		}
		#endregion

		#region Taunt
		/// <summary>
		/// Leaves the taunt when the enemy link changes or the enemy dies, starts the fight once
		/// the enemy waits or any soldier is already fighting, and otherwise keeps reinforcing.
		/// </summary>
		void UpdateTaunt()
		{
			if (CurrentState.Enemy == null)
			{
				return;
			}

			if (CurrentState.Enemy != CurrentState.TauntedEnemy || !CurrentState.Enemy.IsAlive)
			{
				CurrentState.Enemy = null;
				CurrentState.TauntedEnemy = null;
				ChangeState(StateType.MeleeWait);
			}
			else if (CurrentState.Enemy.IsMeleeWaiting || AnySoldiersInMeleeFight)
			{
				CurrentState.TauntedEnemy = null;
				CurrentState.Enemy.CurrentState.Enemy = this;
				ChangeState(StateType.MeleeFight);
			}
			else
			{
				CreateReinforcements();
			}
		}

		/// <summary>
		/// A pending taunter is adopted only once no soldier is still in a melee fight. The old
		/// enemy's link is cleared, and the unit moves to column 0 at the taunter's lane and front
		/// before regrouping. Afterwards it keeps following its enemy's front until the fight
		/// starts or the enemy is lost.
		/// </summary>
		void UpdateTaunted()
		{
			if (CurrentState.TauntingEnemy != null)
			{
				if (AnySoldiersInMeleeFight)
				{
					return;
				}
				if (CurrentState.Enemy != null)
				{
					CurrentState.Enemy.CurrentState.Enemy = null;
				}
				CurrentState.Enemy = CurrentState.TauntingEnemy;
				CurrentState.TauntingEnemy = null;
				CurrentState.X = 0;
				CurrentState.Y = CurrentState.Enemy.CurrentState.Y;
				CurrentState.FrontPosition.x = CurrentState.Enemy.CurrentState.FrontPosition.x;
				CurrentState.FrontPosition.y = CurrentState.Enemy.CurrentState.FrontPosition.y;
				ChangeState(StateType.Regroup);
			}
			else if (CurrentState.Enemy == null || !CurrentState.Enemy.IsAlive)
			{
				ChangeState(StateType.Regroup);
			}
			else if (AnySoldiersInMeleeFight)
			{
				ChangeState(StateType.MeleeFight);
			}
			else
			{
				CurrentState.X = 0;
				CurrentState.Y = CurrentState.Enemy.CurrentState.Y;
				CurrentState.FrontPosition.x = CurrentState.Enemy.CurrentState.FrontPosition.x;
				CurrentState.FrontPosition.y = CurrentState.Enemy.CurrentState.FrontPosition.y;
				CreateReinforcements();
			}
		}
		#endregion

		#region Wait/March

		/// <summary>
		/// Any friendly unit in the target slot is moved at once into this unit's old slot and
		/// front position. When an enemy to swap to is given, the new front is that enemy's near
		/// alive edge (min x for a Right-side enemy); otherwise it moves by the army's slot
		/// distance.
		/// </summary>
		public void ChangeSlot(int slotX, int slotY, UnitModel enemyUnitToSwapTo = null)
		{
			// Claim new slot immediately
			UnitModel swapUnit = Army.GetAliveUnit(slotX, slotY);
			if (swapUnit != null)
			{
				swapUnit.StartSlotChange(this, CurrentState.X, CurrentState.Y, CurrentState.FrontPosition, Fixed32.Ten);
			}

			Vector2D newFrontPosition;
			if (enemyUnitToSwapTo != null)
			{
				newFrontPosition.y = enemyUnitToSwapTo.CurrentState.FrontPosition.y;
				newFrontPosition.x = enemyUnitToSwapTo.Side == SideType.Right ? enemyUnitToSwapTo.CurrentState.AliveBoundingBoxMin.x : enemyUnitToSwapTo.CurrentState.AliveBoundingBoxMax.x;
			}
			else
			{
				newFrontPosition = CurrentState.FrontPosition + Army.SlotDistance(slotX - CurrentState.X, slotY - CurrentState.Y);
			}

			StartSlotChange(swapUnit, slotX, slotY, newFrontPosition, Fixed32.Ten);
		}

		/// <summary>
		/// Slots form a 3 by 3 grid. Example: from (1,1), moving to an occupied (0,1) is allowed if
		/// that unit can change slot too, moving to an empty (1,2) is allowed, and moving to an
		/// empty (0,1) needs allowForwardsIntoEmptySlot. Melee units may not enter a slot the enemy
		/// army holds.
		/// </summary>
		public bool CanChangeSlotTo(int slotX, int slotY, bool allowForwardsIntoEmptySlot = false)
		{
			if (slotX < 0 || slotX >= 3 || slotY < 0 || slotY >= 3)
			{
				return false;
			}

			if (!CanChangeSlot)
			{
				return false;
			}

			if (Army.GetArtillery(slotX, slotY) != null && Army.ArtilleryIsBlocking)
			{
				return false;
			}

			if (!Army.IsWaiting && !Army.IsPhase1Marching)
			{
				// Can't move back or forwards when marching together
				if ((CurrentState.X > 0 && slotX == 0) || (CurrentState.X == 0 && slotX > 0))
				{
					return false;
				}
			}

			if (IsInMelee)
			{
				UnitModel enemyUnit = Army.EnemyArmy.GetAliveUnit(slotX, slotY); 
				if (enemyUnit != null)
				{
					// Cannot move into enemy range
					return false;
				}
			}

			int moveX = Math.Abs(CurrentState.X - slotX);
			int moveY = Math.Abs(CurrentState.Y - slotY);
			UnitModel swapUnit = Army.GetAliveUnit(slotX, slotY);

			// Moving towards an empty slot
			if (swapUnit == null)
			{
				return (moveX == 0 && moveY == 1) || (allowForwardsIntoEmptySlot && slotX - CurrentState.X == -1 && moveY == 0);
			}
			else
			{
				return ((moveX == 1 && moveY == 0) || (moveX == 0 && moveY == 1)) && swapUnit.CanChangeSlot;
			}
		}

		/// <summary>
		/// When the timeout runs out the soldiers' moves are aborted. During a swap both units push
		/// apart at a tenth of the usual strength. The change ends once no soldier is still moving,
		/// which also turns a reserve into a normal unit unless the army has finished.
		/// </summary>
		void UpdateSlotChange(Fixed32 deltaTime)
		{
			if (CurrentState.TimeToSlotChangeEnd > Fixed32.Zero)
			{
				CurrentState.TimeToSlotChangeEnd -= deltaTime;
				if (CurrentState.TimeToSlotChangeEnd <= Fixed32.Zero)
				{
					CurrentState.TimeToSlotChangeEnd = Fixed32.Zero;
					foreach (SoldierModel soldier in AliveSoldiers)
					{
						soldier.AbortSlotChange();
					}
				}
			}

			if (CurrentState.SwapUnit != null)
			{
				ResolveCollisions(this, Fixed32.OneTenth);
				ResolveCollisions(CurrentState.SwapUnit, Fixed32.OneTenth);
			}

			if (!AnySoldiersInSlotChange)
			{
				CurrentState.SwapUnit = null;
				CurrentState.InSlotChange = false;
				CurrentState.TimeToSlotChangeEnd = Fixed32.Zero;
				if (CurrentState.IsReserve && !Army.IsFinished)
				{
					CurrentState.IsReserve = false;
				}
			}
		}

		/// <summary>
		/// Handles slot changes or reinforcements, waiting units joining the army's first march
		/// phase, front marchers charging after ChargeStartDelay, and rear marchers stopping once
		/// the army fights. It then fires at any ranged target, closes up toward the front line,
		/// and lets front units pick an enemy and charge.
		/// </summary>
		void UpdateWaitOrMarch(Fixed32 deltaTime)
		{
			if (CurrentState.InSlotChange)
			{
				UpdateSlotChange(deltaTime);
			}
			else
			{
				CreateReinforcements();
			}

			if (IsWaiting)
			{
				if (Army.IsPhase1Marching)
				{
					ChangeState(StateType.March);
					return;
				}
			}
			else if (IsMarching)
			{
				if (CurrentState.X == 0)
				{
					if (!Army.IsPhase1Marching)
					{
						if (!CurrentState.InSlotChange && CurrentState.ChargeStartDelay <= (Fixed32)0)
						{
							StartCharge();
							return;
						}
						else
						{
							CurrentState.ChargeStartDelay -= deltaTime;
						}
					}
				}
				else
				{
					if (Army.IsFighting)
					{
						ChangeState(StateType.Wait);
						return;
					}
				}
			}

			if (!CurrentState.InSlotChange && !IsSwarmed)
			{
				if (CurrentState.RangeEnemy != null)
				{
					TimestepUpdateRange(deltaTime);
				}

				int frontX = Army.FrontLineSlotX;

				UnitModel swapUnit = Army.GetAliveUnit(CurrentState.X - 1, CurrentState.Y);
				// Advances one column when the slot ahead is empty or its unit is neither waiting,
				// marching, melee waiting nor changing slot.
				if (CurrentState.X > frontX && (swapUnit == null || (!swapUnit.IsWaiting && !swapUnit.IsMeleeWaiting && !swapUnit.IsMarching && !swapUnit.CurrentState.InSlotChange)))
				{
					// Closing back towards frontline
					ChangeSlot(CurrentState.X - 1, CurrentState.Y);
				}
				else if (CurrentState.X == frontX)
				{
					if (swapUnit == null)
					{
						// Keeps the current enemy only while it is alive and holds the front
						// column of this lane; otherwise it takes the enemy army's front unit in
						// this lane.
						if (CurrentState.Enemy == null || CurrentState.Enemy.IsDead || CurrentState.Enemy.CurrentState.X != frontX || CurrentState.Y != CurrentState.Enemy.CurrentState.Y)
						{
							CurrentState.Enemy = Army.EnemyArmy.GetEnabledAliveFrontUnit(CurrentState.Y);
						}
					}

					if (Army.IsFighting)
					{
						if (CurrentState.Enemy != null)
						{
							UnitModel enemyUnitModel = CurrentState.Enemy;
							// Charges an enemy that is not fighting, taunted or swarmed, and not
							// changing slot, with regrouping allowed once under 7 seconds of its
							// slot change remain.
							if (!enemyUnitModel.IsMeleeFighting &&
								(!enemyUnitModel.IsRegrouping || enemyUnitModel.CurrentState.TimeToSlotChangeEnd < (Fixed32)7) &&
								!enemyUnitModel.IsTaunted &&
								!enemyUnitModel.IsSwarmed &&
								(!enemyUnitModel.CurrentState.InSlotChange || enemyUnitModel.IsRegrouping))
							{
								StartCharge();
							}
						}
						else
						{
							// With no enemy in the lane and no friend ahead, the unit charges
							// anyway; UpdateCharge then stops it near x = 0.
							if (swapUnit == null)
							{
								StartCharge();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The ranged target is kept in FutureRangeEnemy so UpdateMeleeWait can restore it once the
		/// melee is over.
		/// </summary>
		void StartCharge()
		{
			ChangeState(StateType.Charge);
			CurrentState.FutureRangeEnemy = CurrentState.RangeEnemy;
			CurrentState.RangeEnemy = null;
		}

		#endregion
	}
}
