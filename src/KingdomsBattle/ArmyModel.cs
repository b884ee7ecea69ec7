/*
 * Holds one side's battle state and advances it once per tick. The constructor turns a military
 * config into unit and artillery models, adds a mercenary reserve unit, and enters Wait. Update
 * then moves the army through Wait, March1, March2 and Fight on timers, pushes the front line
 * during marches, promotes reserves while fighting, and updates units, artillery, powers and unit
 * actions. AliveUnits and EnabledAliveUnits are caches over Units, kept in step by OnUnitDie,
 * UpdateReserves, the Consumable setter and RecalculateUnitLists. EnemyArmy must be set before the
 * first Update, because Update reads EnemyArmy.IsDead on every tick.
 */
using System.Collections.Generic;

namespace KingdomsBattle 
{
	// Model for one player's army.
	public class ArmyModel
	{
		/// <summary>
		/// Value type, so assigning CurrentState into a snapshot copies every field, but
		/// ScoutPowerTargetUnit is a reference and the copy points at the same unit object.
		/// </summary>
		public struct ModelState
		{
			public StateType State;
			/// <summary>
			/// ChangeState sets StateDuration and StateTimeLeft to the same value, so StateDuration
			/// minus StateTimeLeft is the time spent in the current state.
			/// </summary>
			public Fixed32 StateDuration;
			public Fixed32 StateTimeLeft;
			/// <summary>
			/// Starts at the initial front line x, moves toward the enemy during both marches, and
			/// is pulled back one column spacing when March1 ends.
			/// </summary>
			public Fixed32 FrontLinePositionX;
			/// <summary>
			/// A value above zero means the scout power is active. Update counts it down, clamps it
			/// at zero, and zeroes it early if the target unit dies.
			/// </summary>
			public Fixed32 ScoutPowerTimeLeft;
			public UnitModel ScoutPowerTargetUnit;
			public bool UsedPowers;
			public int PerfectChargeCount;
			public int ArtilleryKillCount;
		}

		/// <summary>
		/// Update moves through Wait, March1, March2 and Fight in that order as each timer runs
		/// out. Both Finish states are entered with a MaxValue duration and have no timed exit.
		/// Init is only the constructor's starting value before it switches to Wait.
		/// </summary>
		public enum StateType
		{
			Init,
			Wait,			// Wait before frontlane pushoff
			March1,			// Slow march of frontlane before fight (clash together)
			March2,			// Slow marching of second lane to same line as first one
			Fight,
			FinishDead,		// All units dead
			FinishAlive,	// All units surrendered or left -> automatic WIN
		}

		/// <summary>
		/// Snapshot for SetTimelineInfo. Each array is matched by index to Units, Artilleries,
		/// Powers and UnitActions, so a snapshot can only be restored into an army with the same
		/// lengths and order.
		/// </summary>
		public class TimelineInfo
		{
			public ModelState State;
			public UnitModel.TimelineInfo[] UnitInfos;
			public ArtilleryModel.ModelState[] ArtilleryInfos;
			public Power.ModelState[] PowerInfos;
			public UnitAction.ModelState[] UnitActionInfos;
		}

		// All variables that need to be saved in the timeline info
		public ModelState CurrentState;

		// Whole army
		public bool IsWaiting { get { return CurrentState.State == StateType.Wait; } }
		public bool IsPhase1Marching { get { return CurrentState.State == StateType.March1; } }
		public bool IsPhase2Marching { get { return CurrentState.State == StateType.March2; } }
		public bool IsFighting { get { return CurrentState.State == StateType.Fight; } }
		public bool IsDead { get { return CurrentState.State == StateType.FinishDead; } }

		/// <summary>
		/// Fixed unique IDs for each side's mercenary reserve unit. The Consumable setter finds
		/// that unit by ID through GetUnit(int).
		/// </summary>
		public const int LeftMercenaryReservesID = 50;
		public const int RightMercenaryReservesID = 150;

		/// <summary>
		/// +1 for the left side and -1 for the right side. Offsets are multiplied by it so that
		/// they point toward the enemy.
		/// </summary>
		public Fixed32 ForwardX { get; private set; }	// PositionBackward = ForwardX*(-1)
		public SideType Side { get; private set; }
		public int AITier { get; private set; }
		public BattlefieldModel Battlefield { get; private set; }
		public ArmyModel EnemyArmy { get; set; }
		public Vector2D StartPosition { get; private set; }
		private readonly BattleSystemSetup m_battleSystemSettings;

		// Units
		public UnitType MercenariesType { get; private set; }
		/// <summary>
		/// Computed from the cached AliveUnits list, so it is only as current as that list. Units
		/// also contains the mercenary reserve unit.
		/// </summary>
		public int NotAliveUnitCount { get { return Units.Length - AliveUnits.Count; } }
		public int PowerCooldownReduction { get; private set; }

		// Other
		public UnitModel[] Units { get; private set; }
		public ArtilleryModel[] Artilleries { get; private set; }
		public Power[] Powers { get; private set; }
		public bool UsedPowers { get { return CurrentState.UsedPowers; } }
		public int PerfectChargeCount { get { return CurrentState.PerfectChargeCount; } }
		public int ArtilleryKillCount { get { return CurrentState.ArtilleryKillCount; } }
		public UnitAction[] UnitActions { get; private set; }
		public List<UnitModel> AliveUnits { get; private set; }
		public List<UnitModel> EnabledAliveUnits { get; private set; }
		/// <summary>
		/// Artillery is blocked for the whole Wait state and for the first five seconds of March1.
		/// Example: a March1 duration of 12 with 9 left gives 3 elapsed, so artillery is blocked;
		/// with 6 left, 6 have elapsed and it is not.
		/// </summary>
		public bool ArtilleryIsBlocking
		{
			get
			{
				if (IsWaiting)
					return true;

				// Blocking include some delay in phase1march
				if (IsPhase1Marching)
					return CurrentState.StateDuration - CurrentState.StateTimeLeft < Fixed32.Five;

				return false;
			}
		}
		public ConsumableType Consumable
		{
			get { return m_consumable; }
			set
			{
				// Setting the flag stops Update from forcing ConsumableType.None on the first
				// tick.
				m_consumable = value;
				m_consumableSet = true;
				if (ConsumableTypeInfo.IsMercenaries(m_consumable))
				{
					// Looks for the first lane whose column-0 slot holds no unit. GetUnit searches
					// all Units, so a dead unit still placed there counts as filling the slot. The
					// mercenary reserve is placed only in that lane, and nothing happens if all
					// three lanes are occupied.
					for (int y = 0; y < 3; y++)
					{
						if (GetUnit(0, y) == null) // If the outer line is empty
						{
							UnitModel mercenaryReserves = GetUnit(MercenaryReservesID);
							mercenaryReserves.ReserveCancelled(0, y);
							EnabledAliveUnits.Add(mercenaryReserves);
							break;
						}
					}
				}
				else
				{
					// Any consumable that is not mercenaries removes the reserve mercenary unit
					// from both alive caches.
					UnitModel mercenaryReserves = GetUnit(MercenaryReservesID);
					AliveUnits.Remove(mercenaryReserves);
					EnabledAliveUnits.Remove(mercenaryReserves);
					mercenaryReserves.ReserveCancelled();
					if (m_consumable == ConsumableType.TacticalAdvisor)
					{
						// The speedup is the fraction of reload time saved. Example: a reload of
						// 10 that drops to 8 with the advisor gives 1 - 8/10 = 0.2.
						foreach (var artillery in Artilleries)
							artillery.SetReloadSpeedup(Fixed32.One - artillery.GetReloadDuration(ConsumableType.TacticalAdvisor)/artillery.GetReloadDuration(ConsumableType.None));
					}
				}

				// Metrics are sent each time the setter runs, including the default set made by
				// Update.
				SendArmyCompositionMetrics();
			}
		}

		/// <summary>
		/// Integer column index: unit columns below this value are in front of the reserves'
		/// activation point (see CanActivateReserveInLane).
		/// </summary>
		public int FrontLineSlotX	// Which columns play against each other
		{
			get
			{
				// In wait and phase1, only 0 column plays together on both armies
				if (IsWaiting || IsPhase1Marching)
					return 0;

				// After frontlines meet, the both columns 0 and 1 battle each other
				return 1;
			}
		}

		/// <summary>
		/// Extra soldiers this unit can draw as reserves. It starts from the army's Reinforce rank,
		/// adds the unit's own value for three reinforce-type active skills, then adds support from
		/// other assigned units. Example: a base of 3 for a bow unit with two FeatherBrotherhood
		/// units assigned gives 3 + 2*2 = 7.
		/// </summary>
		private int ReserveSoldierCount(MilitaryConfig militaryConfig, MilitaryConfig.Unit unit)
		{
			// Base reinforce power
			int r = militaryConfig.GetAssignedPowerRank(PowerType.Reinforce);
			// Passes no master effects, unlike GetPowerValue, which uses the power's
			// MasterEffects.
			int reinforceCount = m_battleSystemSettings.GetPowerValue(PowerType.Reinforce, r, null, UnitType.None);

			// Active reinforce skills
			switch (unit.GetActiveSkillType(m_battleSystemSettings))
			{
			case SkillType.Rally:
			case SkillType.RiderBrotherhood:
			case SkillType.FeatherBrotherhood:
				reinforceCount += unit.GetActiveSkillValue(m_battleSystemSettings);
				break;
			}

			// Passive support from other units
			if (RangeWeaponTypeInfo.IsBow(m_battleSystemSettings.GetUnitSetup(unit.Type, unit.TierIndex).RangeWeapon))
			{
				int assignedFeatherBrotherhoods = militaryConfig.GetAssignedUnitCountWithSkill(SkillType.FeatherBrotherhood, m_battleSystemSettings, unit.ID);
				reinforceCount += assignedFeatherBrotherhoods * FeatherBrotherhoodSkillReinforceOtherUnitsValue;
			}
			if (UnitTypeInfo.IsCavalry(unit.Type))
			{
				int assignedRiderBrotherhoods = militaryConfig.GetAssignedUnitCountWithSkill(SkillType.RiderBrotherhood, m_battleSystemSettings, unit.ID);
				reinforceCount += assignedRiderBrotherhoods * RiderBrotherhoodSkillReinforceOtherUnitsValue;
			}

			return reinforceCount;
		}

		public const int RiderBrotherhoodSkillReinforceOtherUnitsValue = 1;
		public const int FeatherBrotherhoodSkillReinforceOtherUnitsValue = 2;

		private ConsumableType m_consumable;
		private bool m_consumableSet = false;
		public ArmyModel(BattlefieldModel battlefield, SideType side, MilitaryConfig militaryConfig, int idleDuration, Vector2D initialFrontlinePosition, int firstUnitID, bool isPVP = false)
		{
			Side = side;
			Battlefield = battlefield;
			// Axis signs are fixed here so that later position math only multiplies by ForwardX.
			ForwardX = (Side == SideType.Left) ? Fixed32.One : -Fixed32.One;
			StartPosition = initialFrontlinePosition;
			AITier = militaryConfig.AITier;
			m_battleSystemSettings = battlefield.Simulation.BattleSystemSettings;
			MercenariesType = UnitType.SaxonMercenaries;
			PowerCooldownReduction = militaryConfig.PowerCooldownReductionPercent;
			if (militaryConfig.HasMastery(MasterType.PictWarchief))
				MercenariesType = UnitType.PictMercenaries;
			CurrentState = new ModelState { State = StateType.Init, FrontLinePositionX = initialFrontlinePosition.x };

			// Powers
			List<Power> powers = new List<Power>();
			foreach (MilitaryConfig.PowerConfig powerConfig in militaryConfig.GetAssignedPowers())
			{
				// Powers of rank 0 are never created, so GetPower returns null for them and every
				// power check treats them as absent.
				if (powerConfig.Rank > 0)
				{
					Power power = new Power(powerConfig, m_battleSystemSettings);
					powers.Add(power);
				}
			}
			Powers = powers.ToArray();

			// Unit Actions
			UnitActions = new UnitAction[4];
			for(int i = 0; i < UnitActions.Length; i++)
				UnitActions[i] = new UnitAction();

			// Units
			int nextGeneratedIndex	 = Side == SideType.Left ? 0 : 1000;
			List<UnitModel> modelList = new List<UnitModel>();
			List<ArtilleryModel> artilleryList = new List<ArtilleryModel>();
			foreach (MilitaryConfig.ArmyUnitConfig slot in militaryConfig.GetAssignedUnits())
			{
				int x = slot.SlotX;
				int y = slot.SlotY;
				
				// Array for PVP is indexed from left to right, not like in traditional view (from right to left)
				if (Side == SideType.Right && isPVP)
					y = 2 - y;

				// Check for duplicates of slots - happens when forcefully adding more units than army slot count can hold
				bool foundDuplicate = false;
				// Only regular units already created are compared, using the flipped y. The first
				// unit in a slot wins.
				foreach(UnitModel modelSearch in modelList)
				{
					if(modelSearch.CurrentState.X == x && modelSearch.CurrentState.Y == y)
					{
						foundDuplicate = true;
						break;
					}
				}
				if(foundDuplicate)
					continue;	// Skip duplicates

				// Create new unit and log its id
				MilitaryConfig.Unit unit = militaryConfig.GetUnit(slot.ID);
				if (UnitTypeInfo.IsArtillery(unit.Type))
				{
					// Create artillery
					ArtilleryModel artillery = new ArtilleryModel(unit.Type, firstUnitID++, unit.RankIndex, this, slot.SlotX, y, Battlefield.Simulation);
					artilleryList.Add(artillery);
				}
				else
				{
					// Create regular units
					modelList.Add(new UnitModel(unit, this, slot.SlotX, y, firstUnitID++, ref nextGeneratedIndex, Battlefield.Simulation, ReserveSoldierCount(militaryConfig, unit)));
				}
			}
			// The mercenary tier comes from the overall army rank, not from any slot.
			MilitaryConfig.Unit mercenaries = new MilitaryConfig.Unit { Type = MercenariesType, TierIndex = MercenaryTier(militaryConfig.GetArmyRank(m_battleSystemSettings)) };
			// The mercenary reserve starts at column 3, lane 0, with a fixed side ID, so it does
			// not consume firstUnitID.
			modelList.Add(new UnitModel(mercenaries, this, 3, 0, MercenaryReservesID, ref nextGeneratedIndex, Battlefield.Simulation, ReserveSoldierCount(militaryConfig, mercenaries)));
			Units = modelList.ToArray();
			Artilleries = artilleryList.ToArray();
			AliveUnits = new List<UnitModel>(Units.Length);
			EnabledAliveUnits = new List<UnitModel>(Units.Length);
			// Builds both alive caches for the first time, once Units is complete.
			RecalculateUnitLists();

			// Initial actions
			StartPowerRecharge(PowerType.Overwhelm);

			ChangeState(StateType.Wait, (Fixed32)idleDuration);
		}

		private int MercenaryReservesID
		{
			get { return Side == SideType.Left ? LeftMercenaryReservesID : RightMercenaryReservesID; }
		}

		/// <summary>
		/// Maps army rank to tier. Example: rank 21 gives tier 2 for Saxon mercenaries and tier 1
		/// for Pict mercenaries; rank 24 and above gives 3 and 2.
		/// </summary>
		private int MercenaryTier(int armyRank)
		{
			if (MercenariesType == UnitType.PictMercenaries) {
				if (armyRank >= 24)
					return 2;
				return 1;
			}
			else {
				if (armyRank >= 24)
					return 3;
				else if (armyRank >= 20)
					return 2;
				else if (armyRank >= 14)
					return 1;
				return 0;
			}
		}

		/// <summary>
		/// Resets both timers together. Entering March1 also assigns the charge delays.
		/// </summary>
		private void ChangeState(StateType newState, Fixed32 stateDuration)
		{
			CurrentState.State = newState;
			CurrentState.StateDuration = stateDuration;
			CurrentState.StateTimeLeft = stateDuration;
			if (newState == StateType.March1)
				StartMarch1State();
		}

		/// <summary>
		/// Only the left army shuffles, and it writes delays to its own and the enemy's front
		/// units, so both sides share one delay per lane and the random stream is drawn once. The
		/// delay index is the shuffle position. Example: a shuffle of [2,0,1] gives lane 2
		/// delay(0), lane 0 delay(1) and lane 1 delay(2).
		/// </summary>
		private void StartMarch1State()
		{
			// Tutorial case, no charge randomizer there
			if (Battlefield.Simulation.IsTutorial || Side == SideType.Right)
				return;

			List<int> laneIndices = new List<int>(new[] {0, 1, 2});
			laneIndices.Shuffle(Battlefield.Simulation.Random);
			for (int i = 0; i < laneIndices.Count; i++)
			{
				Fixed32 chargeDelay = Battlefield.Simulation.ChargeSettings.GetUnitChargeDelay(i);
				UnitModel leftUnit = GetUnit(0, laneIndices[i]);
				if (leftUnit != null)
					leftUnit.CurrentState.ChargeStartDelay = chargeDelay;
				UnitModel rightUnit = EnemyArmy.GetUnit(0, laneIndices[i]);
				if (rightUnit != null)
					rightUnit.CurrentState.ChargeStartDelay = chargeDelay;
			}
		}

		public void Update(Fixed32 deltaTime)
		{
			// Set receive full army if not initialized by now
			if (!m_consumableSet)
				Consumable = ConsumableType.None;
			
			// Update army state
			bool allDead = true;
			// Stops at the first unit that is not dead. Units that are both disabled and not alive
			// are skipped, so an army where every unit is skipped counts as all dead.
			foreach (UnitModel unit in Units)
			{
				if (!unit.CurrentState.Enabled && !unit.IsAlive)
					continue;	// Skip disabled and dead units
				if (!unit.IsDead)
				{
					allDead = false;
					break;
				}
			}
			// FinishDead is checked before FinishAlive. Both are re-entered on every tick that
			// their condition holds, which keeps their timer at MaxValue.
			if (allDead) 
				ChangeState(StateType.FinishDead, Fixed32.MaxValue);
			else if (EnemyArmy.IsDead) 
				ChangeState(StateType.FinishAlive, Fixed32.MaxValue);

			// Move frontlane forward
			else if (IsPhase1Marching || IsPhase2Marching)
			{
				// Example: a march speed of 4 and a delta of 0.1 moves a right-side line by -0.4.
				CurrentState.FrontLinePositionX += ForwardX * Battlefield.Simulation.GlobalSettings.ArmyMarchSpeed * deltaTime;
			}

			// Check timed state change
			if (CurrentState.StateTimeLeft <= Fixed32.Zero)
			{
				switch (CurrentState.State)
				{
					case StateType.Wait:
						BattleSimulationGlobalSetup gs = Battlefield.Simulation.GlobalSettings;
						// The duration is distance divided by speed, so the front line covers
						// exactly the front-line march distance. Example: a distance of 20 at
						// speed 4 gives 5 seconds.
						ChangeState(StateType.March1, (Fixed32)gs.ArmyFrontlineMarchDistance / gs.ArmyMarchSpeed);
						break;
					case StateType.March1:
						gs = Battlefield.Simulation.GlobalSettings;
						// Moves the line back one column spacing. March2 then covers the remaining
						// distance between the two march distances at the same speed.
						CurrentState.FrontLinePositionX -= ForwardX * (Fixed32)gs.UnitDistanceX;
						ChangeState(StateType.March2, ((Fixed32)(gs.ArmyOtherlineMarchDistance - gs.ArmyFrontlineMarchDistance)) / gs.ArmyMarchSpeed);
						break;
					case StateType.March2:
						ChangeState(StateType.Fight, Fixed32.MaxValue);
						break;
					default:
						break;
				}
			}
			else
				CurrentState.StateTimeLeft -= deltaTime;

			// Update reserves
			if (IsFighting)
			{
				UpdateReserves();
			}

			// Update units
			foreach (UnitModel unit in Units)
				unit.Update(deltaTime);
			foreach (ArtilleryModel artillery in Artilleries)
				artillery.Update(deltaTime);


			// Check for tiredness (slower power recharge)
			Fixed32 powerSlowFactor = Fixed32.One;
			// Each full TimeToTired period that has passed multiplies the slow factor once, and
			// power deltas are divided by it. Example: 250 s elapsed with a 100 s period and a
			// factor of 2 loops twice, giving 4, so powers recharge at a quarter of normal speed.
			// Because the test is strict, exactly 200 s loops only once.
			if (!Battlefield.Simulation.IsTutorial)
			{
				Fixed32 timestepSeconds = (Fixed32)Battlefield.Simulation.TimestepIndex * Battlefield.Simulation.GlobalSettings.TimestepAsFixed32;
				Fixed32 tiredAfterSeconds = (Fixed32)Battlefield.Simulation.GlobalSettings.TimeToTired;
				while (timestepSeconds > tiredAfterSeconds)
				{
					timestepSeconds -= tiredAfterSeconds;
					powerSlowFactor *= (Fixed32)Battlefield.Simulation.GlobalSettings.TiredPowersTimesSlow;
				}
			}
			// Update powers
			foreach (Power power in Powers)
				power.Update(deltaTime / powerSlowFactor);

			// Update actions
			foreach (UnitAction unitAction in UnitActions)
				unitAction.Update(deltaTime);
			
			// Scout power
			if (ScoutPowerActive)
			{
				// Clamped so that ScoutPowerActive turns false exactly at zero.
				CurrentState.ScoutPowerTimeLeft = Fixed32.Max(Fixed32.Zero, CurrentState.ScoutPowerTimeLeft - deltaTime);
				if (!CurrentState.ScoutPowerTargetUnit.IsAlive)
					CurrentState.ScoutPowerTimeLeft = Fixed32.Zero;
			}
		}

		/// <summary>
		/// The recharge time comes from the settings, and TacticalAdvisor cuts it by the
		/// consumable's Value as a percentage. Example: 30 s with a value of 25 gives 30 * 0.75 =
		/// 22.5 s.
		/// </summary>
		public void StartUnitAction(UnitActionType actionType)
		{
			UnitAction unitAction = UnitActions[(int)actionType];
			Fixed32 rechargeTimeSeconds = (Fixed32)m_battleSystemSettings.GetUnitActionRechargeTime(actionType);
			
			// Support for tactical advisor
			if (m_consumable == ConsumableType.TacticalAdvisor)
			{
				Fixed32 speedup = (Fixed32)m_battleSystemSettings.Consumables[(int)m_consumable].Value / Fixed32.OneHundred;
				rechargeTimeSeconds = rechargeTimeSeconds * (Fixed32.One - speedup);
			}
			
			unitAction.StartNormalRecharge(rechargeTimeSeconds);
		}

		public void Surrendered()
		{
			ChangeState(StateType.FinishAlive, Fixed32.MaxValue);
		}

		public void EnemySurrendered()
		{
			ChangeState(StateType.FinishAlive, Fixed32.MaxValue);
		}

		public bool ScoutPowerActive
		{
			get { return CurrentState.ScoutPowerTimeLeft > Fixed32.Zero; }
		}

		public bool IsFinished
		{
			get { return CurrentState.State == StateType.FinishAlive || CurrentState.State == StateType.FinishDead; }
		}

		/// <summary>
		/// Reserves sit at columns 3 and above. Each alive unit beyond column 3 steps forward one
		/// column when no alive unit holds column 3 in its lane. A column-3 unit can activate when
		/// its lane passes CanActivateReserveInLane, and mercenaries may move to any lane that
		/// passes. At most one reserve is activated per call.
		/// </summary>
		private void UpdateReserves()
		{
			UnitModel reserveToActivate = null;
			foreach (UnitModel unit in AliveUnits)
			{
				if (unit.CurrentState.X > 3)
				{
					// Only alive units block the step forward, so a dead unit at column 3 does not
					// hold the lane back.
					UnitModel leftUnit = GetAliveUnit(3, unit.CurrentState.Y);
					if (leftUnit == null)
						unit.CurrentState.X--;
				}
				if (unit.CurrentState.X == 3)
				{
					if (unit.IsMercenaries)
					{
						// Special case, check all lanes
						for(int y = 0; y < 3; y++)
						{
							if (CanActivateReserveInLane(y))
							{
								if (y != unit.CurrentState.Y)
								{
									unit.CurrentState.Y = y;
									// Moving lanes changes the spawn position, so the unit and its
									// soldiers are repositioned for the new lane.
									unit.CurrentState.FrontPosition = UnitStartPosition(unit.CurrentState.X, y);
									unit.ResetSoldierPositionsToSlotPositions();
								}
								reserveToActivate = unit;
								break;
							}
						}	
					}
					else if (CanActivateReserveInLane(unit.CurrentState.Y))
					{
						reserveToActivate = unit;
						break;
					}
				}
			}
			if (reserveToActivate != null)
			{
				// Move the reserves behind the activated one a slot forward in the same lane
				foreach (UnitModel unit in AliveUnits)
				{
					// Closes the gap left by the activated reserve so that the units behind it in
					// its lane keep consecutive columns.
					if (unit.CurrentState.Y == reserveToActivate.CurrentState.Y && unit.CurrentState.X > reserveToActivate.CurrentState.X)
						unit.CurrentState.X--;
				}
				reserveToActivate.ActivateReserve();
				// The unit is already in AliveUnits. Adding it here makes it a valid power target
				// and a candidate for the front and rear lookups.
				EnabledAliveUnits.Add(reserveToActivate);
			}
		}

		public Fixed32 GetUnitActionRechargeProgress(UnitActionType actionType)
		{
			UnitAction unitAction = UnitActions[(int)actionType];
			return unitAction.RechargeProgress;
		}

		/// <summary>
		/// Example: left side with UnitDistanceX 5 and UnitDistanceY 4, slot (3,1): the offset is
		/// (-15, 4), and the reserve bonus adds 10, giving (-5, 4) from StartPosition.
		/// </summary>
		public Vector2D UnitStartPosition(int slotX, int slotY)
		{
			Vector2D backFromFrontLine = SlotDistance(slotX, slotY);
			Vector2D pos = StartPosition + backFromFrontLine;

			// Add some position in forward towards enemy when spawning from reserves
			if (slotX >= 3)
				pos.x += ForwardX*Fixed32.Ten; // Walked 10 units towards enemy

			return pos;
		}

		/// <summary>
		/// Columns go back from the front line against ForwardX, while lanes go along +y for both
		/// sides without mirroring.
		/// </summary>
		public Vector2D SlotDistance(int dX, int dY)
		{
			BattleSimulationGlobalSetup setup = Battlefield.Simulation.GlobalSettings;
			return new Vector2D((Fixed32)(-dX*setup.UnitDistanceX)*ForwardX,
								 (Fixed32)(dY*setup.UnitDistanceY));
		}

		/// <summary>
		/// The power must exist, because the result of GetPower is used without a null check.
		/// CanApplyPower checks for null before calling this.
		/// </summary>
		public bool IsPowerRecharging(PowerType powerType)
		{
			return GetPower(powerType).RechargeProgress < Fixed32.One;
		}


		/// <summary>
		/// Overwhelm and Scout need only to be charged. Any other power is usable only if at least
		/// one enabled alive unit on either side passes the per-target check.
		/// </summary>
		public bool CanApplyPower(PowerType powerType)
		{
			Power power = GetPower(powerType);
			if (power == null || IsPowerRecharging(powerType))
				return false;

			// Some powers always work
			if (powerType == PowerType.Overwhelm || powerType == PowerType.Scout)
				return true;

			// Others require that there are possible targets:

			// Own units
			foreach (UnitModel unit in EnabledAliveUnits)
			{
				if (CanApplyPower(powerType, unit))
					return true;
			}
			// Enemy units
			foreach (UnitModel unit in EnemyArmy.EnabledAliveUnits)
			{
				if (CanApplyPower(powerType, unit))
					return true;
			}
			return false;
		}

		public bool CanApplyPower(PowerType powerType, UnitModel targetUnit)
		{
			// Reserves and dead units are never targets, whichever power is used.
			if(!targetUnit.IsAlive || targetUnit.IsReserve) {
				return false;	// Ignore dead and reserves as target
			}

			Power power = GetPower(powerType);
			if (power == null || IsPowerRecharging(powerType))
				return false;

			bool sameSide = targetUnit.Side == Side;
			bool activeCharge = targetUnit.IsCharging && targetUnit.CurrentState.Enemy != null;
			switch (power.Type)
			{
				// Global actions
				case PowerType.Overwhelm:
					// Overwhelm has no unit target, so the per-unit check always rejects it.
					return false;
				case PowerType.Scout:
					return !sameSide;
				case PowerType.Reinforce:
					// Reinforce needs at least as many dead soldiers as the reinforce value.
					// Example: a value of 3 with 2 dead gives false.
					return sameSide && !activeCharge && !(targetUnit.DeadSoldierCount < GetPowerValue(PowerType.Reinforce, targetUnit.Type));
				case PowerType.ShieldWall:
					return sameSide && !activeCharge && (targetUnit.Shield != ShieldType.None);
				case PowerType.Swarm:
					// Swarm targets enemies only while this army is fighting, and only when the
					// enemy is idle or melee-ranging, not charging, and not changing slot.
					return !sameSide && IsFighting && (targetUnit.IsWaiting || targetUnit.IsMeleeRanging) && !activeCharge && !targetUnit.CurrentState.InSlotChange;
				case PowerType.TakeAim:
					return sameSide && !activeCharge  && targetUnit.HasRangeAttack && targetUnit.InRangeMode;
				default:
					return sameSide && !activeCharge;
			}
		}

		/// <summary>
		/// Routes Overwhelm and Scout through the army-wide check and every other power through the
		/// per-target check. A recharge is started and the usage flag set only when the power was
		/// actually applied.
		/// </summary>
		public void TryApplyPower(PowerType powerType, UnitModel targetUnit = null)
		{
			Power power = GetPower(powerType);
			if (power == null)
				return;	// Fail safe for no power found, ignore power

			if (power.Type == PowerType.Overwhelm)
			{
				if (!CanApplyPower(powerType))
					return;
				else
					StartOverwhelmPower();
			}
			else if (powerType == PowerType.Scout)
			{
				if (!CanApplyPower(powerType))
					return;
				StartScoutPower(targetUnit);
			}
			else
			{
				if (!CanApplyPower(powerType, targetUnit))
					return;	// Power can not affect to this unit

				int activeDuration = m_battleSystemSettings.GetPowerActiveDuration(power.Type, power.Rank);
				targetUnit.StartPower(powerType, activeDuration);
			}
			StartPowerRecharge(powerType);
			CurrentState.UsedPowers = true; // Statistics for win stars
		}

		/// <summary>
		/// Scout has no per-unit effect. The army tracks it through ScoutPowerTimeLeft and the
		/// stored target.
		/// </summary>
		private void StartScoutPower(UnitModel targetUnit)
		{
			Power power = GetPower(PowerType.Scout);
			int activeDuration = m_battleSystemSettings.GetPowerActiveDuration(power.Type, power.Rank);
			CurrentState.ScoutPowerTimeLeft = (Fixed32)activeDuration;
			CurrentState.ScoutPowerTargetUnit = targetUnit;
		}

		/// <summary>
		/// Every action and power, Overwhelm included, is switched to instant recharge.
		/// TryApplyPower then restarts Overwhelm's own recharge afterwards.
		/// </summary>
		private void StartOverwhelmPower()
		{
			foreach (UnitAction unitAction in UnitActions)
				unitAction.ChangeToInstantRecharge();
			foreach (Power power in Powers)
				power.ChangeToInstantRecharge();
		}

		/// <summary>
		/// Linear search that returns the first match, or null if the power was never assigned or
		/// had rank 0.
		/// </summary>
		public Power GetPower(PowerType powerType)
		{
			foreach (Power power in Powers)
			{
				if (power.Type == powerType)
					return power;
			}
			return null;
		}

		/// <summary>
		/// Returns 0 for a missing power and includes the power's master effects and the given unit
		/// type.
		/// </summary>
		public int GetPowerValue(PowerType powerType, UnitType unitType = UnitType.None)
		{
			Power power = GetPower(powerType);
			if (power == null)
				return 0;
			return m_battleSystemSettings.GetPowerValue(power.Type, power.Rank, power.MasterEffects, unitType);
		}

		public int GetPowerRank(PowerType powerType)
		{
			Power power = GetPower(powerType);
			if (power == null)
				return 0;
			return power.Rank;
		}

		/// <summary>
		/// The cooldown is reduced by the army's percentage. Example: a 40 s refresh with 25%
		/// reduction gives 30 s. The current consumable is passed in and may change the base
		/// duration.
		/// </summary>
		private void StartPowerRecharge(PowerType powerType)
		{
			Power power = GetPower(powerType);
			if (power == null)
				return;

			Fixed32 refreshDuration = power.GetRefreshDuration(m_battleSystemSettings, Consumable);
			refreshDuration -= refreshDuration * (Fixed32)PowerCooldownReduction / Fixed32.OneHundred;
			power.StartRecharge(refreshDuration);
		}

		/// <summary>
		/// Rebuilds both caches from the unit flags in Units order. It is used after construction
		/// and after a timeline restore, because the caches are not part of the snapshot.
		/// </summary>
		private void RecalculateUnitLists()
		{
			AliveUnits.Clear();
			EnabledAliveUnits.Clear();
			foreach (UnitModel unit in Units)
			{
				if (unit.IsAlive)
				{
					AliveUnits.Add(unit);
					if (unit.CurrentState.Enabled)
						EnabledAliveUnits.Add(unit);
				}
			}
		}

		public ArtilleryModel GetArtillery(int slotX, int slotY)
		{
			foreach (ArtilleryModel artillery in Artilleries)
			{
				if (artillery.X == slotX && artillery.Y == slotY)
					return artillery;
			}
			return null;
		}

		/// <summary>
		/// Unlike GetUnit, this ignores dead units that still hold a slot.
		/// </summary>
		public UnitModel GetAliveUnit(int slotX, int slotY)
		{
			foreach (UnitModel unit in AliveUnits)
			{
				if (unit.CurrentState.X == slotX && unit.CurrentState.Y == slotY)
					return unit;
			}
			return null;
		}

		public UnitModel GetUnit(int slotX, int slotY)
		{
			foreach (UnitModel unit in Units)
			{
				if (unit.CurrentState.X == slotX && unit.CurrentState.Y == slotY)
					return unit;
			}
			return null;
		}
		
		public UnitModel GetUnit(int unitID)
		{
			foreach (UnitModel unit in Units)
			{
				if (unit.UniqueID == unitID)
					return unit;
			}
			return null;
		}

		/// <summary>
		/// Searches columns 0 to 2 front first, so reserves at column 3 and above are never
		/// returned.
		/// </summary>
		public UnitModel GetEnabledAliveFrontUnit(int slotY)
		{
			for (int x = 0; x < 3; x++)
			{
				foreach (UnitModel unit in EnabledAliveUnits)
				{
					if (unit.CurrentState.X == x && unit.CurrentState.Y == slotY)
						return unit;
				}
			}
			return null;
		}

		/// <summary>
		/// Same as GetEnabledAliveFrontUnit but searches from column 2 toward 0, returning the
		/// rearmost enabled unit in the lane.
		/// </summary>
		public UnitModel GetEnabledAliveRearUnit(int slotY)
		{
			for (int x = 2; x >= 0; x--)
			{
				foreach (UnitModel unit in EnabledAliveUnits)
				{
					if (unit.CurrentState.X == x && unit.CurrentState.Y == slotY)
						return unit;
				}
			}

			return null;
		}

		public void OnUnitDie(UnitModel dyingUnit)
		{
			// Removing a unit that is not in a list has no effect, so a repeated call causes no
			// harm.
			AliveUnits.Remove(dyingUnit);
			EnabledAliveUnits.Remove(dyingUnit);
		}

        public TimelineInfo GetTimelineInfo()
		{
			UnitModel.TimelineInfo[] unitInfos = new UnitModel.TimelineInfo[Units.Length];
			for (int i = 0; i < Units.Length; i++)
				unitInfos[i] = Units[i].GetTimelineInfo();
			
			ArtilleryModel.ModelState[] artilleryInfos = new ArtilleryModel.ModelState[Artilleries.Length];
			for (int i = 0; i < Artilleries.Length; i++) {
				// The struct copy shares the projectile list reference, so a new list is built to
				// keep the snapshot apart from live changes.
				artilleryInfos[i] = Artilleries[i].CurrentState;
				// Clone projectile lsit
				artilleryInfos[i].ActiveProjectileIDs = new List<int>();
				foreach(int projectileID in Artilleries[i].CurrentState.ActiveProjectileIDs) {
					artilleryInfos[i].ActiveProjectileIDs.Add(projectileID);
				}

			}

			Power.ModelState[] powerInfos = new Power.ModelState[Powers.Length];
			for (int i = 0; i < Powers.Length; i++)
				powerInfos[i] = Powers[i].CurrentState;

			UnitAction.ModelState[] actionInfos = new UnitAction.ModelState[UnitActions.Length];
			for (int i = 0; i < UnitActions.Length; i++)
				actionInfos[i] = UnitActions[i].CurrentState;

			return new TimelineInfo { State = CurrentState, UnitInfos = unitInfos, ArtilleryInfos = artilleryInfos, PowerInfos = powerInfos, UnitActionInfos = actionInfos };
		}

		public void SetTimelineInfo(TimelineInfo info)
		{
			CurrentState = info.State;

			// Restores by index, so info must come from GetTimelineInfo on this same army.
			for (int i = 0; i < Units.Length; i++)
				Units[i].SetTimelineInfo(info.UnitInfos[i]);

			for (int i = 0; i < Artilleries.Length; i++) {
				Artilleries[i].CurrentState = info.ArtilleryInfos[i];
				// Clone projectile list, value types, but class type list
				Artilleries[i].CurrentState.ActiveProjectileIDs = new List<int>();
				foreach(int projectileID in info.ArtilleryInfos[i].ActiveProjectileIDs) {
					Artilleries[i].CurrentState.ActiveProjectileIDs.Add(projectileID);
				}
			}

			for (int i = 0; i < Powers.Length; i++)
				Powers[i].CurrentState = info.PowerInfos[i];

			for (int i = 0; i < UnitActions.Length; i++)
				UnitActions[i].CurrentState = info.UnitActionInfos[i];

			// Calculate liveUnits again
			RecalculateUnitLists();
		}
		
		/// <summary>
		/// Overwrites only the remaining time of the current state. StateDuration is kept, so
		/// ArtilleryIsBlocking's elapsed-time check still uses the old duration.
		/// </summary>
		public void SetWaitTime(Fixed32 time)
		{
			CurrentState.StateTimeLeft = time;
		}

		/// <summary>
		/// Does nothing when no metrics sender is present. Each troop gets consecutive keys, and
		/// its slot is encoded as Y*3+X; example: column 1, lane 2 gives 7.
		/// </summary>
		private void SendArmyCompositionMetrics()
		{
			BattleTriggerSender triggerSender = Battlefield.Simulation.MetricsTriggerSender;
			if (triggerSender != null)
			{
				Dictionary<string, object> metricsParameters = new Dictionary<string, object>();
				metricsParameters.Add("Unique_Battle_Id", Battlefield.Simulation.UniqueId);
				int parameterCounter = 0;
				foreach (UnitModel unit in Units)
				{
					// Mercenaries that are not alive are left out, but their absence does not
					// leave a gap in the counter.
					if (unit.IsMercenaries && !unit.IsAlive)
						continue; // Don't send unused mercenaries

					AddTroopMetricsParameter(metricsParameters, parameterCounter, unit.UniqueID, unit.CurrentState.Y * 3 + unit.CurrentState.X, unit.Type, unit.TierIndex);
					parameterCounter += 1;
				}

				// Add artilleries
				foreach(var artillery in Artilleries) {
					AddTroopMetricsParameter(metricsParameters, parameterCounter, artillery.ID, artillery.Y * 3 + artillery.X, artillery.Type, artillery.RankIndex);
					parameterCounter += 1;
				}

				triggerSender.RecordMetricsTrigger(Side, BattleMetricsTriggerType.Battle_Army_Composition, metricsParameters);
			}
		}

		private static void AddTroopMetricsParameter(Dictionary<string, object> metricsParameters, int unitIndex, int uniqueID, int positionIndex, UnitType type, int tierIndex)
		{
			metricsParameters.Add("Unit" + unitIndex + "_ID", uniqueID);
			metricsParameters.Add("Unit" + unitIndex + "_Pos", positionIndex);
			metricsParameters.Add("Unit" + unitIndex + "_Type", type);
			metricsParameters.Add("Unit" + unitIndex + "_Rank", tierIndex);
		}

		/// <summary>
		/// Example: during Fight, FrontLineSlotX is 1, so a lane qualifies when it has no enabled
		/// alive unit or its rearmost one is at column 0.
		/// </summary>
		private bool CanActivateReserveInLane(int slotY)
		{
			UnitModel unitInfront = GetEnabledAliveRearUnit(slotY);
			return unitInfront == null || unitInfront.CurrentState.X < FrontLineSlotX;
		}
	}
}
