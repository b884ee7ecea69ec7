/*
 * Simulates one soldier of a unit. Every per-soldier value lives in the ModelState struct
 * CurrentState, and Update advances it each timestep: it runs the handler for the current
 * StateType, then eases radius and move speed, ticks the running animation action, the skill
 * display and ranged-fire countdowns, and turning. States change only through ChangeState, which
 * runs the Start method of the state being entered. Melee pairing is kept in MeleeFightSlots
 * arrays that two soldiers fill for each other, and in shared MeleeFight objects. Every kill path
 * ends in Die, which picks a death animation and enters Dying, then Dead once that animation ends.
 */
using System;
using System.Collections.Generic;


namespace KingdomsBattle
{
	/// <summary>
	/// Holds references to its UnitModel and BattleSimulation. Most decisions read unit-level
	/// flags, the unit's enemy and the global settings rather than values stored on the soldier.
	/// </summary>
	public class SoldierModel
	{
		/// <summary>
		/// Behaviour states that Update dispatches on. Init and Dead have no per-step handler, and
		/// Update returns at once for Dead.
		/// </summary>
		public enum StateType
		{
			Init,
			Unit,
			Charge,
			MeleeRange,
			MeleeWait,
			MeleeMove,
			MeleeFight,
			MeleeFlee,
			Dying,
			Dead,
		}
		
		/// <summary>
		/// Four sectors around the facing, as chosen by GetTargetQuadrant: Front within 45 degrees
		/// either side, Back beyond 135, and Left or Right in between.
		/// </summary>
		private enum QuadrantType
		{
			Front,
			Left,
			Back,
			Right,
		}
		
		/// <summary>
		/// Sectors split at 0 and at plus or minus 90 degrees of delta angle. Cavalry animations
		/// use them to tell left from right and front from rear.
		/// </summary>
		private enum CavalryQuadrantType
		{
			LeftFront,
			RightFront,
			LeftRear,
			RightRear,
		}

		/// <summary>
		/// Steps of the flee sequence that UpdateStateMeleeFlee runs in this order. None means the
		/// soldier is not fleeing, and Turn or Run mean the weapon has already been dropped.
		/// </summary>
		public enum MeleeFleeState
		{
			None,
			DropWeapon,
			Turn,
			Run,
		}
		
		/// <summary>
		/// A plain struct, so GetTimelineInfo can copy it by assignment. MeleeFightSlots is the
		/// only field that needs a separate array copy; the SoldierModel and MeleeFight fields are
		/// copied as references to the same objects.
		/// </summary>
		public struct ModelState
		{
			public StateType State;
			
			public Vector2D LocalSlotPosition;
			/// <summary>
			/// True while walking to a newly assigned LocalSlotPosition. UpdateSlotChange clears it
			/// on arrival, and StrikeVictoryPose clears it too.
			/// </summary>
			public bool InSlotChange;
			/// <summary>
			/// Random wait before the slot walk begins, set by StartSlotChange.
			/// </summary>
			public Fixed32 SlotChangeStartDelay;
			/// <summary>
			/// Distance to the slot seen on the previous step. UpdateSlotChange compares against it
			/// to notice when the soldier moves away from its slot.
			/// </summary>
			public Fixed32 SlotChangeDistance;
			/// <summary>
			/// Random pause before following the unit from a standstill, counted down by
			/// UpdateStateUnit.
			/// </summary>
			public Fixed32 StartWalkDelay;
			
			public Vector2D Position;
			/// <summary>
			/// Facing in degrees. Write it only through the Rotation property so that Direction
			/// stays in step.
			/// </summary>
			public Fixed32 Rotation;
			public Vector2D Direction;
			/// <summary>
			/// Free turn still to be made, applied by UpdateRotation at RotationSpeed. Positive and
			/// negative values are turned in opposite directions.
			/// </summary>
			public Fixed32 DeltaRotation;
			public Fixed32 MoveSpeed;
			/// <summary>
			/// Each update eases MoveSpeed toward this value, using the cavalry or infantry
			/// acceleration.
			/// </summary>
			public Fixed32 TargetMoveSpeed;
			public Fixed32 Radius;
			/// <summary>
			/// Radius eases toward this value at the end of Update. It is zero in MeleeMove and
			/// MeleeFight and after dying starts.
			/// </summary>
			public Fixed32 TargetRadius;
			
			/// <summary>
			/// Countdown to the next shot. A negative value means no shot is pending, and crossing
			/// zero calls FireRangeWeapon once.
			/// </summary>
			public Fixed32 DelayToRangeFire;
			public bool IsVolleyRangeFire;
			/// <summary>
			/// Set when a shooter picks this soldier to die. OnProjectileHit clears it if the hit
			/// is blocked.
			/// </summary>
			public bool IsRangeKillTarget;
			public bool IsOnFire;
			public int ResurrectedCount;
			
			/// <summary>
			/// Simulation timestep at which the soldier became Dead. It starts at -10000 for
			/// soldiers that have not died.
			/// </summary>
			public int TimestepOfDeath;
			public bool SinkAtDeath;
			
			/// <summary>
			/// Incremented by every PlayAction, so it changes even when the same animation index is
			/// played again.
			/// </summary>
			public int ActionStartID;
			public int ActionIndex;					// negative => No Action
			/// <summary>
			/// Turn built into the current animation, spent at ActionRotationVelocity.
			/// TargetRotation subtracts it so that free turning does not count the same angle
			/// twice.
			/// </summary>
			public Fixed32 ActionRotationRemaining;
			public Fixed32 ActionRotationVelocity;
			/// <summary>
			/// ActionStartDelay is counted down first. After that, ActionTimeDone grows and
			/// ActionTimeLeft shrinks, both scaled by ActionSpeed, until the action ends.
			/// </summary>
			public Fixed32 ActionStartDelay;
			public Fixed32 ActionTimeDone;
			public Fixed32 ActionTimeLeft;
			public Fixed32 ActionSpeed;
			public BattleAnimCategoryType ActionCategory;
			
			/// <summary>
			/// Last soldier a charge kill was attempted on, passed back to GetChargeTargetSoldier.
			/// ChargeAttemptCount feeds the charge kill chance.
			/// </summary>
			public SoldierModel ChargeIgnore;
			public int ChargeAttemptCount;
			
			/// <summary>
			/// Enemy this soldier runs toward in MeleeMove. ClaimMeleeTarget can also set it on the
			/// enemy, pointing back at this soldier.
			/// </summary>
			public SoldierModel MeleeMoveTarget;
			public Vector2D MeleeMoveGoalPosition;
			public bool MeleeMoveTurning;
			
			public MeleeFight MeleeFight;
			public MeleeFight MeleeNewFight;			// Set when need to join/leave melee fight but already in a melee fight
			public bool MeleeFightIsAttacker;
			/// <summary>
			/// Enemies engaged around this soldier, indexed by slot. The array is sized once at
			/// construction for the largest possible count, and loops use MeleeFightSlotCount, so
			/// only its leading entries are in play for a given enemy type.
			/// </summary>
			public SoldierModel[] MeleeFightSlots;
			/// <summary>
			/// Base angle from which GetMeleeSlotOffset lays out the slot ring. It follows Rotation
			/// while waiting or running and is fixed when a fight starts.
			/// </summary>
			public Fixed32 MeleeFightSlotsRotation;
			public bool MustMeleeFightFlee;				// Set when the soldier has started a fleeing melee path
			public MeleeFleeState MeleeFleeState;
			
			/// <summary>
			/// Encoded index of a skill or power just triggered: a power as its own value, a skill
			/// as 10 plus its value. It drops back to 0 once SkillOrPowerUsedDelay runs out, or
			/// when a melee round or fight ends.
			/// </summary>
			public int SkillOrPowerUsed;
			public Fixed32 SkillOrPowerUsedDelay;
			/// <summary>
			/// Extra shots left from a flurry. While this is above zero, FireRangeWeapon re-arms
			/// DelayToRangeFire after each shot.
			/// </summary>
			public int SkillRemainingFlurryVolleys;
			
			/// <summary>
			/// Type of the unblocked projectile that killed the soldier. Resurrect resets it to
			/// None.
			/// </summary>
			public ProjectileType ProjectileInChest;
		}

		// public timeline functions 

		public class TimelineInfo
		{
			/// <summary>
			/// A snapshot with its own copy of the slot array, made by GetTimelineInfo.
			/// </summary>
			public ModelState State;
		}

		/// <summary>
		/// Pools from which GetMeleeKillCategory picks one entry at random. Spear infantry use the
		/// smaller second pool, and any infantry attacking cavalry use the cavalry pool.
		/// </summary>
		private static readonly BattleAnimCategoryType[] ms_meleeGeneralInfVsInfKillCategories = new BattleAnimCategoryType[]
		{
			BattleAnimCategoryType.AttackKillHighLeft,
			BattleAnimCategoryType.AttackKillHighRight,
			BattleAnimCategoryType.AttackKillMid,
			BattleAnimCategoryType.AttackKillHighCentre,
		};
		
		private static readonly BattleAnimCategoryType[] ms_meleeSpearInfVsInfKillCategories = new BattleAnimCategoryType[]
		{
			BattleAnimCategoryType.AttackKillMid,
			BattleAnimCategoryType.AttackKillHighCentre,
		};
		
		private static readonly BattleAnimCategoryType[] ms_meleeInfVsCavKillCategories = new BattleAnimCategoryType[]
		{
			BattleAnimCategoryType.AttackCavalryKillMid,
			BattleAnimCategoryType.AttackCavalryKillHigh,
		};
		
		/// <summary>
		/// GetMeleeAttackCategory picks from these. If the pick equals the category already
		/// playing, it takes the mirrored index (length - 1 - index) instead, so with 6 entries
		/// index 1 becomes 4 and the same blow is not repeated.
		/// </summary>
		private static readonly BattleAnimCategoryType[] ms_meleeInfVsInfHitCategories = new BattleAnimCategoryType[]
		{
			BattleAnimCategoryType.AttackHitMidLeft,
			BattleAnimCategoryType.AttackHitMidRight,
			BattleAnimCategoryType.AttackHitMidCentre,
			BattleAnimCategoryType.AttackHitHighLeft,
			BattleAnimCategoryType.AttackHitHighRight,
			BattleAnimCategoryType.AttackHitHighCentre,
		};
		
		private static readonly BattleAnimCategoryType[] ms_meleeInfVsCavHitCategories = new BattleAnimCategoryType[]
		{
			BattleAnimCategoryType.AttackCavalryHitMid,
			BattleAnimCategoryType.AttackCavalryHitHigh,
		};

		/// <summary>
		/// Because it is a field of struct type, its members can be assigned in place, including on
		/// other soldiers (enemy.CurrentState.DeltaRotation); a property would return a copy.
		/// </summary>
		public SoldierModel.ModelState CurrentState;

		/// <summary>
		/// Places the soldier at the unit's front position plus its slot offset, facing the unit's
		/// forward angle. A soldier created dead keeps State Dead and zero radius; any other
		/// soldier moves from Init to Unit at once.
		/// </summary>
		public SoldierModel ( int id, UnitModel unit, Vector2D localSlotPosition, BattleSimulation simulation, bool startDead = false )
		{ 
			ID = id;
			Unit = unit;
			Simulation = simulation;

			// The array must hold as many entries as the largest count MeleeFightSlotCount can
			// return: 2 or 4 for cavalry, or either infantry setting. With settings 3 and 6 it
			// gets 6 entries; with 2 and 3 it gets 4.
			int meleeSlotCount = 2;

			meleeSlotCount = Math.Max(meleeSlotCount, 4);
			meleeSlotCount = Math.Max(meleeSlotCount, simulation.GlobalSettings.SoldierMeleeMaxEnemyCountVsCavalry);
			meleeSlotCount = Math.Max(meleeSlotCount, simulation.GlobalSettings.SoldierMeleeMaxEnemyCountVsInfantry);

			CurrentState = new ModelState
			{
				State = startDead ? StateType.Dead : StateType.Init,
				LocalSlotPosition = localSlotPosition,
				Position = unit.CurrentState.FrontPosition + localSlotPosition,
				Radius = startDead ? (Fixed32)0 : simulation.GlobalSettings.SoldierRadius,
				TargetRadius = startDead ? (Fixed32)0 : simulation.GlobalSettings.SoldierRadius,
				ActionSpeed = (Fixed32)1,
				ActionCategory = BattleAnimCategoryType.None,
				TimestepOfDeath = -10000,
				SinkAtDeath = true,
				DelayToRangeFire = (Fixed32)(-1),
				ProjectileInChest = ProjectileType.None,
				MeleeFightSlots = new SoldierModel[meleeSlotCount],
				ActionIndex = -1,
			};
			
			// Set through the property so that Direction is derived from the starting angle as
			// well.
			Rotation = (Fixed32)Unit.ForwardAngle;
			
			// No Start method exists for Unit, so this only records the state.
			if ( !startDead )
				ChangeState ( StateType.Unit );
		}
		
		public int ID { get; private set; }
		public UnitModel Unit { get; private set; }
		public BattleSimulation Simulation { get; private set; }

		/// <summary>
		/// World position of the assigned slot. It moves along with the unit's front position.
		/// </summary>
		public Vector2D SlotPosition { get { return Unit.CurrentState.FrontPosition + CurrentState.LocalSlotPosition; } }
		public bool IsAlive { get { return CurrentState.State != StateType.Dying && CurrentState.State != StateType.Dead; } }
		public bool IsDead { get { return CurrentState.State == StateType.Dead; } }
		/// <summary>
		/// True when either the soldier or its unit moves faster than 0.2. The projectile Die
		/// overload uses it to choose moving death animations.
		/// </summary>
		private bool IsMoving { get { return CurrentState.MoveSpeed > Fixed32.TwoTenth || Unit.CurrentState.MoveSpeed > Fixed32.TwoTenth; } }
		
		public bool IsFleeing { get { return CurrentState.MeleeFleeState != MeleeFleeState.None; } }
		/// <summary>
		/// True only after the drop-weapon step, that is in Turn or Run.
		/// </summary>
		public bool FleeingHasDroppedWeapons { get { return CurrentState.MeleeFleeState == MeleeFleeState.Turn || CurrentState.MeleeFleeState == MeleeFleeState.Run; } }
		
		public Vector2D Position { get { return CurrentState.Position; } }
		/// <summary>
		/// Set-only; readers use CurrentState.Rotation. Direction is built from the negated angle,
		/// the same convention TargetDirection uses with -GetAngle.
		/// </summary>
		public Fixed32 Rotation
		{
			set
			{
				CurrentState.Rotation = value;
				CurrentState.Direction = new Vector2D ( -CurrentState.Rotation );
			}
		}
		public Fixed32 Radius { get { return CurrentState.Radius; } }
		
		public MeleeFight MeleeFight { get { return CurrentState.MeleeFight; } }
		public MeleeFight MeleeNewFight { get { return CurrentState.MeleeNewFight; } }
		public bool MustMeleeFightFlee { get { return CurrentState.MustMeleeFightFlee; } }
		/// <summary>
		/// ActionIndex returns to -1 when an action's time runs out or the soldier becomes Dead.
		/// </summary>
		public bool ExecutingAction { get { return CurrentState.ActionIndex >= 0; } }

		/// <summary>
		/// The count depends on both sides. Cavalry get 2 slots against cavalry and 4 against
		/// infantry; infantry use the two global settings. Without an argument, the unit's current
		/// enemy decides, and with no enemy the non-cavalry count applies.
		/// </summary>
		public int MeleeFightSlotCount ( SoldierModel enemySoldier = null )
		{
			var enemyUnit = enemySoldier != null ? enemySoldier.Unit : Unit.CurrentState.Enemy;

			if ( Unit.IsCavalry )
				return enemyUnit != null && enemyUnit.IsCavalry ? 2 : 4;
			else
				return enemyUnit != null && enemyUnit.IsCavalry ? Simulation.GlobalSettings.SoldierMeleeMaxEnemyCountVsCavalry : Simulation.GlobalSettings.SoldierMeleeMaxEnemyCountVsInfantry;
		}

		/// <summary>
		/// ChangeState ignores a switch to the current state anyway. For a soldier in any other
		/// state, StartStateMeleeWait stops it and cancels any remaining free turn.
		/// </summary>
		public void StartVictoryState ()
		{
			if ( CurrentState.State != StateType.MeleeWait )
				ChangeState ( StateType.MeleeWait );
		}

		public override string ToString ()
		{
			return ID + " " + Unit.Type + " " + CurrentState.State;
		}
		
		#region Timeline Functions
		
		/// <summary>
		/// Makes the current position the new slot, relative to the unit front, so a slot walk has
		/// no distance left to cover. InSlotChange is left as it is.
		/// </summary>
		public void AbortSlotChange()
		{
			CurrentState.LocalSlotPosition = CurrentState.Position - Unit.CurrentState.FrontPosition;
		}
		
		/// <summary>
		/// Struct assignment copies every field, but MeleeFightSlots would still point at the live
		/// array. A fresh array is therefore filled, so that later slot changes do not alter the
		/// snapshot.
		/// </summary>
		public TimelineInfo GetTimelineInfo()
		{
			var stateCopy = CurrentState;
			var meleeSlotCount = CurrentState.MeleeFightSlots.Length;
			
			stateCopy.MeleeFightSlots = new SoldierModel[meleeSlotCount];
			Array.Copy ( CurrentState.MeleeFightSlots, stateCopy.MeleeFightSlots, meleeSlotCount );
			
			return new TimelineInfo
			{
				State = stateCopy
			};
		}
		
		/// <summary>
		/// Assigns the whole saved struct, then puts the live array object back before copying the
		/// saved contents into it. Both arrays have the same length, because GetTimelineInfo sizes
		/// its copy from the live array.
		/// </summary>
		public void SetTimelineInfo ( TimelineInfo info )
		{
			var meleeFightSlots = CurrentState.MeleeFightSlots;
			
			CurrentState = info.State;
			CurrentState.MeleeFightSlots = meleeFightSlots;
			
			// Restores the slot contents into the live state's own array, so later slot changes
			// leave the snapshot's array as it was saved.
			Array.Copy ( info.State.MeleeFightSlots, CurrentState.MeleeFightSlots, CurrentState.MeleeFightSlots.Length );
		}
		
		#endregion
		
		/// <summary>
		/// Rolls against Unit.FleeChance. A soldier in a fight only sets MustMeleeFightFlee;
		/// UpdateStateMeleeFight later removes it from the fight, and LeaveMeleeFight then enters
		/// MeleeFlee. Any other soldier starts fleeing at once.
		/// </summary>
		public void TryToFlee()
		{
			if ( Simulation.Random.Roll ( Unit.FleeChance ) )
			{
				if ( CurrentState.State == StateType.MeleeFight )
					CurrentState.MustMeleeFightFlee = true;
				else				
					ChangeState ( StateType.MeleeFlee );
			}
		}
		
		/// <summary>
		/// Order matters here. The state handler runs first, so the TargetRadius, TargetMoveSpeed
		/// and DeltaRotation it sets take effect in this same step through the easing and
		/// UpdateRotation below. Dying soldiers still shrink and advance their death action, but
		/// they neither turn nor change speed.
		/// </summary>
		public void Update ( Fixed32 deltaTime )
		{
			var globalSDConfig = Simulation.GlobalSettings;
			
			if ( IsDead )
				return;
			
			switch ( CurrentState.State )
			{
			case StateType.Unit:
				// The radius target changes while the soldier walks to a new slot; the actual
				// Radius eases toward it at the end of Update.
				CurrentState.TargetRadius = CurrentState.InSlotChange ? globalSDConfig.SoldierRadiusSlotChange : globalSDConfig.SoldierRadius;
				UpdateStateUnit ( deltaTime );
				break;
			case StateType.Charge:
				UpdateStateCharge ( deltaTime );
				break;
			case StateType.MeleeRange:
				CurrentState.TargetRadius = CurrentState.InSlotChange ? globalSDConfig.SoldierRadiusRegroup : globalSDConfig.SoldierRadiusMelee;
				UpdateStateMeleeRange ( deltaTime );
				break;
			case StateType.MeleeWait:
				CurrentState.TargetRadius = CurrentState.InSlotChange ? globalSDConfig.SoldierRadiusRegroup : globalSDConfig.SoldierRadiusMelee;
				UpdateStateMeleeWait ( deltaTime );
				break;
			case StateType.MeleeMove:
				UpdateStateMeleeMove ( deltaTime );
				break;
			case StateType.MeleeFight:
				UpdateStateMeleeFight();
				break;
			case StateType.MeleeFlee:
				UpdateStateMeleeFlee ( deltaTime );
				break;
			case StateType.Dying:
				UpdateStateDying ( deltaTime );
				break;
			}
			
			// Dying soldiers shrink toward the zero TargetRadius set in StartStateDying, at a
			// separate rate.
			var radiusSpeed = IsAlive ? globalSDConfig.SoldierRadiusSpeed : globalSDConfig.SoldierRadiusSpeedDying;
			Fixed32.UpdateValue ( ref CurrentState.Radius, CurrentState.TargetRadius, deltaTime * radiusSpeed );
			
			// The start delay is used up before any action time passes. For example, a delay of
			// 0.1 with deltaTime 0.05 takes two steps to drain, and ActionTimeDone starts growing
			// on the third.
			if ( CurrentState.ActionStartDelay > Fixed32.Zero )
				CurrentState.ActionStartDelay -= deltaTime;
			else if ( CurrentState.ActionTimeLeft > Fixed32.Zero )
			{
				// ActionSpeed scales both counters. At speed 1.2, an ActionTimeLeft of 1 runs out
				// after about 0.83 of simulated time.
				CurrentState.ActionTimeDone += deltaTime * CurrentState.ActionSpeed;
				CurrentState.ActionTimeLeft -= deltaTime * CurrentState.ActionSpeed;
				
				// Clamping to zero and clearing ActionIndex ends ExecutingAction. UpdateStateDying
				// waits for ActionTimeLeft to reach zero before switching to Dead.
				if ( CurrentState.ActionTimeLeft <= Fixed32.Zero )
				{
					CurrentState.ActionTimeLeft = Fixed32.Zero;
					CurrentState.ActionIndex = -1;
				}
			}
			
			if ( IsAlive )
			{
				// Clears the used skill or power marker once its half-second display delay has
				// passed.
				UpdateSkillOrPowerUsed ( ref CurrentState.SkillOrPowerUsed, ref CurrentState.SkillOrPowerUsedDelay, deltaTime );
				
				if ( CurrentState.DelayToRangeFire > Fixed32.Zero )
				{
					CurrentState.DelayToRangeFire -= deltaTime;
					
					// The shot is fired once, when the countdown crosses zero. FireRangeWeapon may
					// set a new delay for a remaining flurry shot.
					if ( CurrentState.DelayToRangeFire <= Fixed32.Zero )
					{
						CurrentState.DelayToRangeFire = Fixed32.Zero;
						FireRangeWeapon();
					}
				}
				
				// Only living soldiers turn and ease their speed. A Dying soldier keeps its last
				// MoveSpeed, which UpdateStateDying scales down by itself.
				UpdateRotation ( deltaTime );
				Fixed32.UpdateValue ( ref CurrentState.MoveSpeed, CurrentState.TargetMoveSpeed, deltaTime * Simulation.GlobalSettings.MoveAcceleration ( Unit.IsCavalry ) );
			}
		}
		
		/// <summary>
		/// UpdateSlotChange lets slot walking continue during these aiming and weapon-switch
		/// animations, but waits for any other action to finish.
		/// </summary>
		public static bool IsRangeAnimationCategory ( BattleAnimCategoryType category )
		{
			switch ( category )
			{
			case BattleAnimCategoryType.RangeIdleToAim:
			case BattleAnimCategoryType.RangeAim:
			case BattleAnimCategoryType.RangeAimToIdle:
			case BattleAnimCategoryType.RangeFireToAim:
			case BattleAnimCategoryType.RangeFireToIdle:
			case BattleAnimCategoryType.RangeToMeleeWeapon:
			case BattleAnimCategoryType.MeleeToRangeWeapon:
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Dies at once at normal speed. With None no animation is started, so Dying ends as soon
		/// as ActionTimeLeft is zero; melee kills pass None because the victim's paired defence
		/// animation is already playing.
		/// </summary>
		public void Die ( BattleAnimCategoryType category )
		{
			Die ( category, Fixed32.Zero, Fixed32.One );
		}
		
		private void Die ( BattleAnimCategoryType category, Fixed32 delay, Fixed32 speed )
		{
			if ( category != BattleAnimCategoryType.None )
				PlayActionCategory ( category, speed, delay, 0 );
			
			ChangeState ( StateType.Dying );
		}

		private void SetSkillOrPowerUsed ( PowerType powertype )
		{
			SetSkillOrPowerUsed ( (int) powertype );
		}

		/// <summary>
		/// The decoding treats every index of 10 or more as a skill, so power values must stay
		/// below 10 for the two ranges to stay apart.
		/// </summary>
		private void SetSkillOrPowerUsed ( SkillType skillType )
		{
			SetSkillOrPowerUsed ( 10 + (int) skillType );
		}

		/// <summary>
		/// Stores the encoded index and shows it for half a second, counted down by
		/// UpdateSkillOrPowerUsed.
		/// </summary>
		private void SetSkillOrPowerUsed ( int index )
		{
			CurrentState.SkillOrPowerUsed = index;
			CurrentState.SkillOrPowerUsedDelay = Fixed32.Half;
		}

		/// <summary>
		/// Reverses the encoding. For example, 13 gives skill value 3 with PowerType.None, and 4
		/// gives power value 4 with SkillType.None.
		/// </summary>
		public static void GetPowerOrSkillTypeFromIndex ( int index, out PowerType powerType, out SkillType skillType )
		{
			if ( index >= 10 )
			{
				powerType = PowerType.None;
				skillType = (SkillType) (index - 10);
			}
			else
			{
				powerType = (PowerType) index;
				skillType = SkillType.None;
			}
		}

		/// <summary>
		/// Chooses a death animation from the projectile type, whether the soldier or its unit is
		/// moving, and the side the hit came from. The Range variants are used while the unit has a
		/// ranged attack and is in range mode.
		/// </summary>
		private void Die ( Vector2D projectilePosition, Vector2D projectileDirection, ProjectileModel projectile )
		{
			var type = projectile.CurrentState.Type;
			// The sector is taken for Position minus projectileDirection. From OnProjectileHit
			// this is the projectile's start point; from OnAOEProjectileImpact it is the impact
			// point.
			var quadrant = GetTargetQuadrant ( CurrentState.Position - projectileDirection );
			BattleAnimCategoryType categ = BattleAnimCategoryType.None;
			bool hasRangeAttack = Unit.HasRangeAttack && Unit.InRangeMode;
			Fixed32 delay = Fixed32.Zero;
			Fixed32 speed = Fixed32.One;
			
			switch ( type )
			{
			case ProjectileType.Javelin:
				if ( IsMoving )
				{
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieSpearMoving
						: BattleAnimCategoryType.LocomoDieSpearMovingFront;
				}
				else
				{
					switch ( quadrant )
					{
					case QuadrantType.Front:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieSpearFront
							: BattleAnimCategoryType.DefendDieSpearFront;
						break;
					case QuadrantType.Back:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieSpearBack
							: BattleAnimCategoryType.DefendDieSpearBack;
						break;
					case QuadrantType.Left:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieSpearLeft
							: BattleAnimCategoryType.DefendDieSpearLeft;
						break;
					case QuadrantType.Right:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieSpearRight
							: BattleAnimCategoryType.DefendDieSpearRight;
						break;
					}
				}
				
				break;
			case ProjectileType.Arrow:
			case ProjectileType.FlamingArrow:
			case ProjectileType.CrossbowBolt:
				// Flaming arrows set the fire flag. Other arrow types leave any existing fire flag
				// on.
				CurrentState.IsOnFire |= ( type == ProjectileType.FlamingArrow );
				
				if ( IsMoving )
				{
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieArrowMoving
						: BattleAnimCategoryType.LocomoDieArrowMoving;
				}
				else
				{
					switch ( quadrant )
					{
						case QuadrantType.Front:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieArrowFront
							: BattleAnimCategoryType.DefendDieArrowFront;
						break;
					case QuadrantType.Back:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieArrowBack
							: BattleAnimCategoryType.DefendDieArrowBack;
						break;
					case QuadrantType.Left:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieArrowLeft
							: BattleAnimCategoryType.DefendDieArrowLeft;
						break;
					case QuadrantType.Right:
						categ = ( hasRangeAttack ) 
							? BattleAnimCategoryType.RangeDieArrowRight
							: BattleAnimCategoryType.DefendDieArrowRight;
						break;
					}
				}
				
				break;
			case ProjectileType.BallistaBolt:
				categ = ( hasRangeAttack ) 
					? BattleAnimCategoryType.RangeDieImpaleFront
					: BattleAnimCategoryType.DefendDieImpaleFront;
				break;
			// For rocks, Front and Back are swapped compared with the other projectile types: a
			// rock from the front plays the ImpactBack animation.
			case ProjectileType.TrebuchetRock:
				switch ( quadrant )
				{
				case QuadrantType.Back:
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieImpactFront
						: BattleAnimCategoryType.DefendDieImpactFront;
					break;
				case QuadrantType.Front:
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieImpactBack
						: BattleAnimCategoryType.DefendDieImpactBack;
					break;
				case QuadrantType.Left:
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieImpactLeft
						: BattleAnimCategoryType.DefendDieImpactLeft;
					break;
				case QuadrantType.Right:
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieImpactRight
						: BattleAnimCategoryType.DefendDieImpactRight;
					break;
				}
				
				// A random delay of up to 0.1 and up to 0.2 extra speed vary the timing between
				// soldiers hit by the same rock.
				delay = Simulation.Random.Next ( Fixed32.Zero, Fixed32.OneTenth );
				speed = Fixed32.One + Simulation.Random.Next ( Fixed32.TwoTenth );
				break;
			case ProjectileType.MangonelJar:
				CurrentState.IsOnFire = true;
				
				if ( IsMoving )
				{
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieOnFireMoving
						: BattleAnimCategoryType.LocomoDieOnFireMoving;
				}
				else
				{
					categ = ( hasRangeAttack ) 
						? BattleAnimCategoryType.RangeDieOnFire
						: BattleAnimCategoryType.DefendDieOnFire;
				}
				
				// The delay grows by a quarter for each unit of distance from projectilePosition,
				// so a soldier 2 away starts dying 0.5 later. OnProjectileHit passes the soldier's
				// own position, which gives no delay.
				var distance = (projectilePosition - CurrentState.Position).Magnitude;
				
				delay = distance / Fixed32.Four;
				speed = Fixed32.One + Simulation.Random.Next ( Fixed32.TwoTenth );
				break;
			}
			
			Die ( categ, delay, speed );
		}
		
		/// <summary>
		/// Brings a dead soldier back. It clears fire, fight, flee and slot data, marks the
		/// Reinforce power, takes a slot from the unit and snaps to it, then enters Unit or
		/// MeleeWait depending on the unit's mode. The Update handlers for those states set
		/// TargetRadius again, so the radius grows back from zero.
		/// </summary>
		public void Resurrect()
		{
			CurrentState.IsOnFire = false;
			CurrentState.ProjectileInChest = ProjectileType.None;
			CurrentState.MeleeMoveTarget = null;
			CurrentState.MeleeFight = null;
			CurrentState.MeleeNewFight = null;
			CurrentState.MustMeleeFightFlee = false;
			CurrentState.MeleeFleeState = MeleeFleeState.None;
			CurrentState.ResurrectedCount++;
			Rotation = (Fixed32) Unit.ForwardAngle;
			
			for ( int i = 0 ; i < CurrentState.MeleeFightSlots.Length ; i++ )
				CurrentState.MeleeFightSlots[i] = null;
			
			SetSkillOrPowerUsed ( PowerType.Reinforce );
			CurrentState.LocalSlotPosition = Unit.GetBestSoldierResurrectSlotPosition();
			
			ResetPositionToSlotPosition();
			ChangeState ( Unit.InRangeMode ? StateType.Unit : StateType.MeleeWait );
		}
		
		/// <summary>
		/// Turns at once. Setting TargetDirection computes DeltaRotation, TargetRotation reads
		/// rotation plus that delta, and zeroing the delta afterwards stops UpdateRotation from
		/// turning any further.
		/// </summary>
		public void StrikeVictoryPose ( Vector2D direction )
		{
			TargetDirection = direction;
			Rotation = TargetRotation;
			CurrentState.InSlotChange = false;
			CurrentState.DeltaRotation = Fixed32.Zero;
		}
		
		/// <summary>
		/// Starts a walk to the slot after a random delay between 0.01 and 0.5. A
		/// SlotChangeDistance of 9999 means the first moving step can never count as moving away
		/// from the slot.
		/// </summary>
		public void StartSlotChange()
		{
			CurrentState.InSlotChange = true;
			CurrentState.SlotChangeDistance = (Fixed32) 9999;
			CurrentState.SlotChangeStartDelay = Simulation.Random.Next ( Fixed32.OneHundreth, Fixed32.Half );
		}
		
		#region RangeFire
		
		/// <summary>
		/// Two cavalry fight from the side, using slots at -90 and 90, so for them a target on the
		/// left or right counts as facing. For everyone else only the front sector counts.
		/// </summary>
		public bool IsFacing ( SoldierModel target )
		{
			var quadrant = GetTargetQuadrant ( target );
			
			if ( Unit.IsCavalry && target.Unit.IsCavalry )
				return quadrant == QuadrantType.Left || quadrant == QuadrantType.Right;
			else
				return quadrant == QuadrantType.Front;
		}
		
		/// <summary>
		/// Schedules a shot after a random delay of up to the weapon's fire-random-delay setting.
		/// The volley flag keeps that shot from using up a flurry volley.
		/// </summary>
		public void FireVolley()
		{
			CurrentState.DelayToRangeFire = Simulation.Random.Next ( Fixed32.Zero, Simulation.RangeSettings.GetFireRandomDelay ( Unit.RangeWeapon ) );
			CurrentState.IsVolleyRangeFire = true;
		}

		private void MakeRangeKillTarget()
		{
			Unit.OnSoldierRangeKillTargeted ( this );
			CurrentState.IsRangeKillTarget = true;
		}
		
		#endregion
		
		/// <summary>
		/// Artillery projectiles kill without exception. Other projectiles are blocked by an active
		/// Invictus skill or ShieldWall power, which is marked as used and reported to the unit as
		/// a survival. An unblocked hit records the projectile type, starts Dying, adds to the
		/// firing artillery's kill count, and, when a metrics sender exists, records a
		/// Battle_Unit_Dies event.
		/// </summary>
		public void OnProjectileHit ( Vector2D projectileStartPosition, ProjectileModel projectile )
		{
			bool projectileKillTarget = true;

			if ( ProjectileTypeInfo.IsArtilleryProjectile ( projectile.CurrentState.Type ) )
			{
				// always kill		
			}
			else
			{
				if ( Unit.ActiveSkillType == SkillType.Invictus && Unit.HasActiveActiveSkill )
				{
					projectileKillTarget = false;
					SetSkillOrPowerUsed ( SkillType.Invictus );
				}
				else if ( Unit.ActivePowerType == PowerType.ShieldWall )
				{
					projectileKillTarget = false;
					SetSkillOrPowerUsed ( PowerType.ShieldWall );
				}
				else
					CurrentState.ProjectileInChest = projectile.CurrentState.Type;
			}

			if ( projectileKillTarget )
			{
				// Passing Position minus the start point makes Die evaluate the sector of the
				// shooter's origin.
				Die ( CurrentState.Position, CurrentState.Position - projectileStartPosition, projectile );

				if ( projectile.CurrentState.FromArtillery != null )
					projectile.CurrentState.FromArtillery.Army.CurrentState.ArtilleryKillCount++;
				
				// trigger recording event after killed soldier
				var triggerSender = Simulation.MetricsTriggerSender;
				if ( triggerSender != null )
				{
					// The killer fields come from the soldier or the artillery that the projectile
					// records as its source.
					var eventParams = new Dictionary<string, object> 
					{ 
						{ "Unique_Battle_Id", Unit.Army.Battlefield.Simulation.UniqueId },
						{ "Unit_ID", Unit.UniqueID }, 
						{ "Unit_Type", Unit.Type },
						{ "Unit_Rank", Unit.TierIndex },
						{ "State", "Range_Attack" },
						{ "Victim_Controller", Unit.Army.Battlefield.Simulation.IsSideAIControlled( Unit.Army.Side ) ? "AI" : "Player" }
					};

					var fromSoldier = projectile.CurrentState.FromSoldier;
					if ( fromSoldier != null )
					{
						eventParams.Add("Killer_ID", fromSoldier.Unit.UniqueID);
						eventParams.Add("Killer_Type", fromSoldier.Unit.Type);
						eventParams.Add("Killer_Rank", fromSoldier.Unit.TierIndex);
						eventParams.Add("Killer_Controller", fromSoldier.Unit.Army.Battlefield.Simulation.IsSideAIControlled ( fromSoldier.Unit.Army.Side ) ? "AI" : "Player" );
					}

					var fromArtillery = projectile.CurrentState.FromArtillery;
					if ( fromArtillery != null )
					{
						eventParams.Add("Killer_Type", fromArtillery.Type);
						eventParams.Add("Killer_Rank", 0);
						eventParams.Add("Killer_Controller", fromArtillery.Army.Battlefield.Simulation.IsSideAIControlled ( fromArtillery.Army.Side ) ? "AI" : "Player" );
					}

					triggerSender.RecordMetricsTrigger( Unit.Army.Side, BattleMetricsTriggerType.Battle_Unit_Dies, eventParams );
				}
			}
			else
			{
				CurrentState.IsRangeKillTarget = false;
				Unit.OnSoldierRangeKillSurvived ( this );
			}
		}
		
		public void ResetPositionToSlotPosition()
		{
			CurrentState.Position = Unit.CurrentState.FrontPosition + CurrentState.LocalSlotPosition;
		}
		
		/// <summary>
		/// Tests this soldier against an artillery impact. Ballista bolts skip their own side.
		/// Soldiers farther than the kill radius (scaled by the scout bonus) are skipped, comparing
		/// squared distances: with radius 3, a soldier 2.5 away gives 6.25, which is not above 9.
		/// The rest die on a roll of the artillery kill chance.
		/// </summary>
		public void OnAOEProjectileImpact ( ProjectileModel projectile )
		{
			var from = projectile.CurrentState.FromArtillery;
			
			if ( projectile.CurrentState.Type == ProjectileType.BallistaBolt && from.Side == Unit.Side )
				return;
			
			var to = projectile.CurrentState.ToPosition;
			var dist = (CurrentState.Position - to).MagnitudeSquared;
			var radius = from.ProjectileKillRadius ( projectile.CurrentState.ScoutBonus );
			
			if ( dist > radius*radius )
				return;
			
			var chance = KillChances.GetArtilleryKillChance ( Simulation.BattleSystemSettings, from, this );
			
			// A chance of 1 or more skips the roll, so no random number is drawn for a certain
			// kill.
			if ( chance >= Fixed32.One || Simulation.Random.Roll ( chance ) )
			{
				var direction = CurrentState.Position - to;
				
				Die ( to, direction, projectile );
				from.Army.CurrentState.ArtilleryKillCount++;
				
				// record a kill by an artillery
				var triggerSender = Simulation.MetricsTriggerSender;
				if ( triggerSender != null )
				{
					var eventParams = new Dictionary<string, object> 
					{ 
						{ "Unique_Battle_Id", Unit.Army.Battlefield.Simulation.UniqueId },
						{ "Unit_ID", Unit.UniqueID }, 
						{ "Unit_Type", Unit.Type },
						{ "Unit_Rank", Unit.TierIndex },
						{ "Killer_Type", from.Type },
						{ "Killer_Rank", 0 },
						{ "State", "AOE_Projectile_Impact" },
						{ "Killer_Controller", from.Army.Battlefield.Simulation.IsSideAIControlled ( from.Army.Side ) ? "AI" : "Player" },
						{ "Victim_Controller", Unit.Army.Battlefield.Simulation.IsSideAIControlled ( Unit.Army.Side ) ? "AI" : "Player" }
					};

					triggerSender.RecordMetricsTrigger( Unit.Army.Side, BattleMetricsTriggerType.Battle_Unit_Dies, eventParams );
				}
			}
		}
		
		private Fixed32 DistanceToSlotPosition { get { return ( CurrentState.Position - SlotPosition ).Magnitude; } }
		
		/// <summary>
		/// One plus a random amount drawn with the action speed variation setting. Melee attacks
		/// and shots use it so that soldiers do not animate in lockstep.
		/// </summary>
		private Fixed32 RandomisedActionSpeed { get { return Fixed32.One + Simulation.Random.Next ( Simulation.GlobalSettings.SoldierActionSpeedVariation ); } }
		
		/// <summary>
		/// Turns a direction into a facing with -GetAngle, the same sign convention Direction uses,
		/// and hands it to TargetRotation.
		/// </summary>
		private Vector2D TargetDirection
		{
			set
			{
				TargetRotation = -value.GetAngle();
			}
		}
		
		/// <summary>
		/// Reads as the current rotation plus the free turn still to do. Setting it stores the
		/// clamped difference minus the turn an animation has yet to apply, so the two together
		/// reach the target: rotation 10, animation turn left 30, target 90 gives DeltaRotation 50.
		/// </summary>
		private Fixed32 TargetRotation
		{
			get
			{
				return Fixed32.ClampRotation ( CurrentState.Rotation + CurrentState.DeltaRotation );
			}
			set
			{
				var deltaAngle = value - CurrentState.Rotation - CurrentState.ActionRotationRemaining;
				
				CurrentState.DeltaRotation = Fixed32.ClampRotation ( deltaAngle );
			}
		}
		
		private QuadrantType GetTargetQuadrant ( SoldierModel target )
		{
			return GetTargetQuadrant ( target.CurrentState.Position );
		}
		
		/// <summary>
		/// Classifies the delta angle from the current facing. For example, -100 is Left, 170 is
		/// Back and 30 is Front, while exactly 45 or 135 falls in the inner sector.
		/// </summary>
		private QuadrantType GetTargetQuadrant ( Vector2D targetPosition )
		{
			var deltaAngleToTarget = GetDeltaAngleToPosition ( targetPosition );
			
			if ( deltaAngleToTarget > Fixed32.OneThreeFive || deltaAngleToTarget < -Fixed32.OneThreeFive )
				return QuadrantType.Back;
			
			if ( deltaAngleToTarget < -Fixed32.FortyFive )
				return QuadrantType.Left;
			
			if ( deltaAngleToTarget > Fixed32.FortyFive )
				return QuadrantType.Right;
			
			return QuadrantType.Front;
		}
		
		/// <summary>
		/// Takes the fields by ref, so it updates CurrentState in place.
		/// </summary>
		private static void UpdateSkillOrPowerUsed ( ref int powerUsed, ref Fixed32 usedDelay, Fixed32 deltaTime )
		{
			if ( usedDelay > Fixed32.Zero )
			{
				usedDelay -= deltaTime;
				
				if ( usedDelay <= Fixed32.Zero )
					powerUsed = 0;
			}
		}
		
		private Fixed32 GetTargetQuadrantAngle ( SoldierModel target )
		{
			return GetTargetQuadrantAngle ( target.Position );
		}

		/// <summary>
		/// Returns the angle still left after the sector's own turn: unchanged for Front, plus or
		/// minus 90 for the sides, and 180 for Back. For example, 100 gives 10, -120 gives -30 and
		/// 160 gives -20. Callers add it to a 90 or 180 degree turn animation so the total lands on
		/// the target.
		/// </summary>
		private Fixed32 GetTargetQuadrantAngle ( Vector2D position )
		{
			var deltaAngleToTarget = GetDeltaAngleToPosition ( position );
			
			if ( deltaAngleToTarget > Fixed32.OneThreeFive || deltaAngleToTarget < -Fixed32.OneThreeFive )
				deltaAngleToTarget = deltaAngleToTarget > Fixed32.Zero ? deltaAngleToTarget - Fixed32.OneEighty : deltaAngleToTarget + Fixed32.OneEighty;
			else if ( deltaAngleToTarget < -Fixed32.FortyFive )
				deltaAngleToTarget += Fixed32.Ninety;
			else if ( deltaAngleToTarget > Fixed32.FortyFive )
				deltaAngleToTarget -= Fixed32.Ninety;
			
			return deltaAngleToTarget;
		}

		/// <summary>
		/// For example, -120 is LeftRear, -30 is LeftFront, 30 is RightFront, and 90 or more is
		/// RightRear.
		/// </summary>
		private CavalryQuadrantType GetTargetCavalryQuadrant ( Vector2D targetPosition )
		{
			var deltaAngleToTarget = GetDeltaAngleToPosition ( targetPosition );

			if ( deltaAngleToTarget < -Fixed32.Ninety )
				return CavalryQuadrantType.LeftRear;

			if ( deltaAngleToTarget < Fixed32.Zero )
				return CavalryQuadrantType.LeftFront;

			if ( deltaAngleToTarget < Fixed32.Ninety )
				return CavalryQuadrantType.RightFront;
			
			return CavalryQuadrantType.RightRear;
		}

		/// <summary>
		/// Negates the direction's angle to match the rotation convention, then measures from the
		/// current facing only; DeltaRotation and animation turns still pending are not included.
		/// </summary>
		private Fixed32 GetDeltaAngleToPosition ( Vector2D position )
		{
			var direction = position - CurrentState.Position;
			var angleToTarget = -direction.GetAngle();
			var deltaAngleToTarget = Fixed32.DeltaAngle ( CurrentState.Rotation, angleToTarget );
			
			return deltaAngleToTarget;
		}
		
		/// <summary>
		/// Applies two separate turns. The free DeltaRotation turns at RotationSpeed and never
		/// overshoots: 30 at speed 200 with deltaTime 0.05 turns 10 and leaves 20. The animation's
		/// turn runs at its fixed velocity and stops once its remaining amount changes sign.
		/// </summary>
		private void UpdateRotation ( Fixed32 deltaTime )
		{
			var changeRotation = false;
			
			if ( CurrentState.DeltaRotation != Fixed32.Zero )
			{
				var speed = (Fixed32) RotationSpeed;

				if ( CurrentState.DeltaRotation > Fixed32.Zero )
				{
					var delta = Fixed32.Min ( deltaTime * speed, CurrentState.DeltaRotation );
					
					Rotation = CurrentState.Rotation + delta;
					CurrentState.DeltaRotation -= delta;
				}
				else
				{
					var delta = Fixed32.Min ( deltaTime * speed, -CurrentState.DeltaRotation );
					
					Rotation = CurrentState.Rotation - delta;
					CurrentState.DeltaRotation += delta;
				}
				
				changeRotation = true;
			}
			
			if ( CurrentState.ActionRotationRemaining != Fixed32.Zero )
			{
				var delta = deltaTime * CurrentState.ActionRotationVelocity;
				
				Rotation = CurrentState.Rotation + delta;
				
				if ( CurrentState.ActionRotationRemaining > Fixed32.Zero )
				{
					CurrentState.ActionRotationRemaining -= delta;
					
					// Only the remaining counter is clamped here. The rotation already applied in
					// this step is kept even if it passed the planned amount.
					if ( CurrentState.ActionRotationRemaining <= Fixed32.Zero )
					{
						CurrentState.ActionRotationRemaining = Fixed32.Zero;
						CurrentState.ActionRotationVelocity = Fixed32.Zero;
					}
				}
				else
				{
					CurrentState.ActionRotationRemaining -= delta;
					
					if ( CurrentState.ActionRotationRemaining >= Fixed32.Zero )
					{
						CurrentState.ActionRotationRemaining = Fixed32.Zero;
						CurrentState.ActionRotationVelocity = Fixed32.Zero;
					}
				}
				
				changeRotation = true;
			}
			
			if ( changeRotation )
				Rotation = Fixed32.ClampRotation ( CurrentState.Rotation );
		}
		
		/// <summary>
		/// Cavalry use a faster setting while in MeleeMove. Infantry have separate settings for
		/// MeleeFight and MeleeMove and a default for every other state.
		/// </summary>
		private int RotationSpeed
		{
			get
			{
				var globalSDConfig = Simulation.GlobalSettings;
				
				if ( Unit.IsCavalry )
					return CurrentState.State == StateType.MeleeMove ? globalSDConfig.CavalryMeleeMoveRotationSpeed : globalSDConfig.CavalryRotationSpeed;
				
				switch ( CurrentState.State )
				{
				case StateType.MeleeFight:
					return globalSDConfig.SoldierMeleeFightRotationSpeed;
				case StateType.MeleeMove:
					return globalSDConfig.SoldierMeleeMoveRotationSpeed;
				default:
					return globalSDConfig.SoldierRotationSpeed;
				}
			}
		}
		
		#region StateMachine
		
		/// <summary>
		/// The new state is stored before its Start method runs, so Start code and RotationSpeed
		/// see the new state. Switching to the current state does nothing, and Init, Unit and
		/// MeleeRange have no Start method. Only StartStateMeleeFight receives target.
		/// </summary>
		private void ChangeState ( StateType newState, SoldierModel target = null )
		{
			if ( newState == CurrentState.State )
				return;
			
			var oldState = CurrentState.State;
			
			CurrentState.State = newState;
			
			switch ( CurrentState.State )
			{
			case StateType.Charge:
				StartStateCharge();
				break;
			case StateType.MeleeWait:
				StartStateMeleeWait();
				break;
			case StateType.MeleeMove:
				StartStateMeleeMove();
				break;
			case StateType.MeleeFight:
				StartStateMeleeFight ( target, oldState );
				break;
			case StateType.MeleeFlee:
				StartStateMeleeFlee();
				break;
			case StateType.Dying:
				StartStateDying();
				break;
			case StateType.Dead:
				StartStateDead();
				break;
			}
		}
		
		/// <summary>
		/// With syncTo, the start is delayed by the difference in sync times so that both actions
		/// reach their sync points together. For example, an attack sync of 0.6 and a defence sync
		/// of 0.4 delay the defence by 0.2. The played time is the action length minus the global
		/// shorten setting.
		/// </summary>
		private void PlayAction ( BattleAnimInfo actionInfo, BattleAnimCategoryType category, Fixed32 speed, Fixed32 delay, int actionRotation = 0, BattleAnimInfo syncTo = null )
		{
			delay += syncTo != null ? syncTo.SyncTime - actionInfo.SyncTime : Fixed32.Zero;
			
			CurrentState.ActionStartID++;
			CurrentState.ActionIndex = actionInfo.Index;
			CurrentState.ActionStartDelay = delay;
			CurrentState.ActionSpeed = speed;
			CurrentState.ActionRotationRemaining = actionRotation;
			// The turn is spread over the full action length at the given speed, so 90 degrees on
			// a length-1.5 action at speed 1 turns 60 per unit of time.
			CurrentState.ActionRotationVelocity = speed * (Fixed32) actionRotation / actionInfo.Length;
			CurrentState.ActionTimeDone = Fixed32.Zero;
			CurrentState.ActionTimeLeft = actionInfo.Length - Simulation.GlobalSettings.SoldierActionShortenTime;
			CurrentState.ActionCategory = category;
		}
		
		private void PlayActionCategory ( BattleAnimCategoryType category, int actionRotation = 0 )
		{
			PlayActionCategory ( category, Fixed32.One, Fixed32.Zero, actionRotation );
		}
		
		private void PlayActionCategory ( BattleAnimCategoryType category, Fixed32 speed, Fixed32 delay, int actionRotation = 0, BattleAnimInfo syncTo = null )
		{
			var actionInfo = GetRandomAction ( category );
			
			PlayAction ( actionInfo, category, speed, delay, actionRotation, syncTo );
		}
		
		/// <summary>
		/// A random number is drawn only when more than one variation exists, so single-variation
		/// categories do not advance the random sequence.
		/// </summary>
		private BattleAnimInfo GetRandomAction ( BattleAnimCategoryType category )
		{
			var actions = Unit.Actions.GetVariations ( category );
			var index = actions.Length > 1 ? Simulation.Random.Next ( actions.Length ) : 0;
			
			return actions[index];
		}
		
		/// <summary>
		/// Picks a random living soldier of the range enemy and decides hit or miss, then may
		/// redirect a miss onto that soldier's melee opponent. It marks the final target to die and
		/// creates the projectile with the miss flag. Only one bonus is used per shot: Precision
		/// first, then TakeAim, then Scout.
		/// </summary>
		private void FireRangeWeapon()
		{
			if ( Unit.CurrentState.RangeEnemy != null )
			{
				var target = Unit.CurrentState.RangeEnemy.GetRandomRangeAliveSoldier();
				
				if ( target != null )
				{
					var rangeConfig = Simulation.BattleSystemSettings;
					var isScouting = Unit.Army.ScoutPowerActive;
					var isTakingAim = Unit.ActivePowerType == PowerType.TakeAim;
					var isPrecise = Unit.ActiveSkillType == SkillType.Precision && Unit.HasActiveActiveSkill;

					bool missedTarget = false;

					// The percent setting becomes a fraction, so 25 gives a 0.25 chance that the
					// shot is deflected and misses.
					if ( target.Unit.IsCavalry )
						missedTarget = Simulation.Random.Roll ( (Fixed32) rangeConfig.CavalryDeflectRangeAttackChancePercent / Fixed32.OneHundred );

					if ( !missedTarget )
					{
						// The base chance is computed without bonuses. Each bonus branch compares
						// its roll against both chances.
						var killChance = KillChances.GetRangeKillChance ( rangeConfig, Unit, target.Unit, false, false, false );
						
						if ( isPrecise )
						{
							var preciseKillChance = KillChances.GetRangeKillChance ( rangeConfig, Unit, target.Unit, isScouting, isTakingAim, true );
							// One roll is tested against both chances. A hit that the base chance
							// alone would have missed marks the skill as used: base 0.4, boosted
							// 0.6 and a roll of 0.5 is a hit that shows Precision.
							var preciseRoll = Simulation.Random.NextFixed();
							
							missedTarget = preciseRoll >= preciseKillChance;
							
							if ( !missedTarget && preciseRoll >= killChance )
								SetSkillOrPowerUsed ( SkillType.Precision );
						}
						else if ( isTakingAim )
						{
							var takingAimKillChance = KillChances.GetRangeKillChance ( rangeConfig, Unit, target.Unit, isScouting, true, false );
							var takingAimRoll = Simulation.Random.NextFixed();
							
							missedTarget = takingAimRoll >= takingAimKillChance;
							
							if ( !missedTarget && takingAimRoll >= killChance )
								SetSkillOrPowerUsed ( PowerType.TakeAim );
						}
						else if ( isScouting )
						{
							var scoutKillChance = KillChances.GetRangeKillChance ( rangeConfig, Unit, target.Unit, true, false, false );
							var scoutRoll = Simulation.Random.NextFixed();
							
							missedTarget = scoutRoll >= scoutKillChance;
							
							if ( !missedTarget && scoutRoll >= killChance )
								SetSkillOrPowerUsed ( PowerType.Scout );
						}
						else
							missedTarget = !Simulation.Random.Roll ( killChance );
					}

					// Without an active Precision skill, a miss on a soldier engaged in melee can
					// still kill one of that soldier's opponents on a fresh roll. TakeAim shots
					// are never redirected this way.
					if ( Unit.ActiveSkillType != SkillType.Precision || !Unit.HasActiveActiveSkill )
					{
						if ( missedTarget && Unit.ActivePowerType != PowerType.TakeAim && target.Unit.IsMeleeFighting && target.Unit.CurrentState.Enemy != null )
						{
							var otherUnit = target.Unit.CurrentState.Enemy;
							var otherSoldier = otherUnit.GetRandomRangeAliveSoldier();
							
							if ( otherSoldier != null )
							{
								var killChance = KillChances.GetRangeKillChance ( rangeConfig, Unit, otherSoldier.Unit, isScouting, isTakingAim, isPrecise );
								var roll = Simulation.Random.Roll ( killChance );
								
								if ( roll )
								{
									target = otherSoldier;
									missedTarget = false;
								}
							}
						}
					}
					
					// Marked when the shot is fired. OnProjectileHit clears IsRangeKillTarget
					// again if the hit is blocked.
					if ( !missedTarget )
						target.MakeRangeKillTarget();
					
					PlayActionCategory ( BattleAnimCategoryType.RangeFireToAim, RandomisedActionSpeed, Fixed32.Zero );
					
					Unit.Army.Battlefield.CreateProjectile ( Unit.RangeProjectileType, CurrentState.Position, null, target, this, Unit.CurrentState.RangeCurrentVolleyID, missedTarget );
					
					// A volley shot does not use up a flurry volley, but every other shot does,
					// and any remaining volley schedules the next shot. With 2 remaining, a
					// non-volley shot leaves 1 and arms the flurry delay.
					if ( CurrentState.SkillRemainingFlurryVolleys > 0 )
					{
						if ( !CurrentState.IsVolleyRangeFire )
							CurrentState.SkillRemainingFlurryVolleys--;
						
						if ( CurrentState.SkillRemainingFlurryVolleys > 0 )
							CurrentState.DelayToRangeFire = Simulation.RangeSettings.GetFlurrySkillFireDelay ( Unit.RangeWeapon );
					}
					
					CurrentState.IsVolleyRangeFire = false;
				}
			}
		}
		
		/// <summary>
		/// Moves along the current facing, not toward a goal, so callers turn first.
		/// </summary>
		private void MovePosition ( Fixed32 distance )
		{
			CurrentState.Position += CurrentState.Direction * distance;
		}
		
		/// <summary>
		/// Walks the soldier to SlotPosition. It waits out the start delay, stops and plays a turn
		/// step if the slot is not ahead, then moves there with speed tapering near the end. On
		/// arrival it turns to the unit's forward direction. Unit, MeleeRange and MeleeWait call it
		/// while InSlotChange is set.
		/// </summary>
		private void UpdateSlotChange ( Fixed32 deltaTime )
		{
			if ( ExecutingAction && !IsRangeAnimationCategory ( CurrentState.ActionCategory ) )
				return;
			
			if ( CurrentState.SlotChangeStartDelay > Fixed32.Zero )
			{
				CurrentState.SlotChangeStartDelay -= deltaTime;
				
				if ( CurrentState.SlotChangeStartDelay <= Fixed32.Zero )
				{
					CurrentState.SlotChangeStartDelay = Fixed32.Zero;
					// When the delay ends, a turn animation is played at once if the slot is not
					// in the front sector.
					TryNonMeleeStepRotation ( SlotPosition );
				}
					
				return;
			}
			
			var distanceToSlot = DistanceToSlotPosition;
			
			// A slot more than 0.5 away and outside the front sector means stopping; once speed is
			// down to 0.1 or less, a turn animation starts.
			if ( distanceToSlot > Fixed32.Half && GetTargetQuadrant ( SlotPosition ) != QuadrantType.Front )
			{
				CurrentState.TargetMoveSpeed = Fixed32.Zero;
				
				if ( CurrentState.MoveSpeed <= Fixed32.OneTenth )
					TryNonMeleeStepRotation ( SlotPosition );
				
				return;
			}
			
			var distance = deltaTime * CurrentState.MoveSpeed;
			
			// Counts as arrival if this step would pass the slot, if the soldier is within 0.5 but
			// farther than on the last step (moving away), or if it is within 0.1.
			if ( distance > distanceToSlot || (distanceToSlot < Fixed32.Half && distanceToSlot > CurrentState.SlotChangeDistance) || distanceToSlot < Fixed32.OneTenth )
			{
				// arrived
				CurrentState.TargetMoveSpeed = Fixed32.Zero;
				CurrentState.MoveSpeed = Fixed32.Zero;
				CurrentState.Position = SlotPosition;
				
				// If the forward point is not ahead, a turn animation plays and InSlotChange stays
				// set, so a later step arrives again and checks once more. Otherwise a free turn
				// to the forward angle ends the slot change.
				if ( !TryNonMeleeStepRotation ( SlotPosition + Unit.ForwardDirection ) )
				{
					TargetRotation = (Fixed32) Unit.ForwardAngle;
					CurrentState.InSlotChange = false;
				}
			}
			else
			{
				CurrentState.SlotChangeDistance = distanceToSlot;
				
				var direction = SlotPosition - CurrentState.Position;
				
				TargetDirection = direction;
				// Speed tapers as 6 times the distance plus 0.2, capped at jog speed. At 0.5 away
				// the target speed is 3.2, unless the jog speed is lower.
				CurrentState.TargetMoveSpeed = Fixed32.Min ( Simulation.GlobalSettings.SoldierJogSpeed, Fixed32.Six * direction.Magnitude + Fixed32.TwoTenth );
				MovePosition ( distance );
			}
		}
		
		/// <summary>
		/// Returns the offset of the slot that holds enemy, or zero when enemy holds no slot, which
		/// makes this soldier's own position the goal.
		/// </summary>
		private Vector2D GetMeleeSlotOffset ( SoldierModel enemy )
		{
			for ( int i = 0 ; i < MeleeFightSlotCount ( enemy ) ; i++ )
			{
				var slot = CurrentState.MeleeFightSlots[i];
				
				if ( enemy == slot )
					return GetMeleeSlotOffset ( i );
			}
			
			return Vector2D.Zero;
		}

		private Vector2D GetMeleeSlotPosition ( SoldierModel enemy )
		{
			return Position + GetMeleeSlotOffset ( enemy );
		}

		/// <summary>
		/// In the front sector it only adds a free turn, and only when asked to. Otherwise it plays
		/// a 90 or 180 degree turn animation, using the flee versions while fleeing, plus the
		/// leftover from GetTargetQuadrantAngle: a target at 100 plays a right turn with rotation
		/// 100. The 180 direction comes from the unit's MeleeMoveTurn180Direction.
		/// </summary>
		public void TurnToFacePosition ( Vector2D position, bool rotateWhenInFrontQuadrant = false )
		{
			var action = BattleAnimCategoryType.None;
			var actionRotation = 0;
			var quadrant = GetTargetQuadrant ( position );

			if ( quadrant == QuadrantType.Front )
			{
				if ( rotateWhenInFrontQuadrant )
				{
					// apply a deltarotation abs less than 45
					
					var deltaRotation = GetTargetQuadrantAngle ( position );
					
					// Subtracting the animation's remaining turn keeps the combined turn on
					// target.
					CurrentState.DeltaRotation = deltaRotation - CurrentState.ActionRotationRemaining;
				}

				return;
			}
			
			switch ( quadrant )
			{
			case QuadrantType.Left:
				action = IsFleeing ? BattleAnimCategoryType.LocomoFleeTurnLeft90 : BattleAnimCategoryType.LocomoTurnLeft90;
				actionRotation = -90;
				break;
			case QuadrantType.Back:
				action = IsFleeing ? BattleAnimCategoryType.LocomoFleeTurn180 : BattleAnimCategoryType.LocomoTurn180;
				actionRotation = -180 * Unit.MeleeMoveTurn180Direction;
				break;
			case QuadrantType.Right:
				action = IsFleeing ? BattleAnimCategoryType.LocomoFleeTurnRight90 : BattleAnimCategoryType.LocomoTurnRight90;
				actionRotation = 90;
				break;
			}
			
			// The free turn is cleared so it is not added on top of the animated turn.
			CurrentState.DeltaRotation = 0;
			
			actionRotation += (int) GetTargetQuadrantAngle ( position );
			
			PlayActionCategory ( action, actionRotation );
		}

		/// <summary>
		/// Uses the same turn choice as TurnToFacePosition, but without flee variants and with a
		/// fixed 180 direction: positive for cavalry, negative for infantry. Cavalry play it at 1.5
		/// times speed. Returns false when the goal is already in front, and the caller then
		/// handles facing itself.
		/// </summary>
		private bool TryNonMeleeStepRotation ( Vector2D goalPosition )
		{
			int actionRotation = 0;
			var action = BattleAnimCategoryType.None;
			var quadrant = GetTargetQuadrant ( goalPosition );
			
			switch ( quadrant )
			{
			case QuadrantType.Left:
				action = BattleAnimCategoryType.LocomoTurnLeft90;
				actionRotation = -90;
				break;
			case QuadrantType.Right:
				action = BattleAnimCategoryType.LocomoTurnRight90;
				actionRotation = 90;
				break;
			case QuadrantType.Back:
				action = BattleAnimCategoryType.LocomoTurn180;
				actionRotation = 180 * (Unit.IsCavalry ? 1 : -1);
				break;
			}
			
			if ( action == BattleAnimCategoryType.None )
				return false;
			
			CurrentState.DeltaRotation = 0;
			actionRotation += (int) GetTargetQuadrantAngle ( goalPosition );

			var speed = Unit.IsCavalry ? Fixed32.One + Fixed32.Half : Fixed32.One;
			
			PlayActionCategory ( action, speed, Fixed32.Zero, actionRotation );
			
			return true;
		}

		private void StartStateCharge()
		{
			CurrentState.ChargeIgnore = null;
			CurrentState.ChargeAttemptCount = 0;
			CurrentState.TargetRadius = Simulation.GlobalSettings.SoldierRadiusCharge;
		}
		
		/// <summary>
		/// While the unit is charging, follows the unit's target speed along the soldier's own
		/// facing. Close to a living enemy, it steers past the nearest enemy straight ahead, and
		/// whenever no action is running it makes one charge kill attempt on a target picked by the
		/// enemy unit. Returns to MeleeWait once the unit stops charging.
		/// </summary>
		private void UpdateStateCharge ( Fixed32 deltaTime )
		{
			if ( !Unit.IsCharging )
			{
				ChangeState ( StateType.MeleeWait );
				return;
			}
			
			CurrentState.TargetMoveSpeed = Unit.CurrentState.TargetMoveSpeed;
			MovePosition ( CurrentState.MoveSpeed * deltaTime );
			
			var minDistanceBetweenY = Fixed32.Two * CurrentState.Radius;
			
			if ( Unit.CurrentState.Enemy != null && Unit.CurrentState.Enemy.IsAlive && Unit.DistanceToEnemy < Simulation.GlobalSettings.UnitChargeMinDistance )
			{
				// check if there's an enemy right in front
	
				SoldierModel closestSoldier = null;
				Fixed32 minDistance = 9999;

				foreach ( var soldier in Unit.CurrentState.Enemy.AliveSoldiers )
				{
					var direction = soldier.CurrentState.Position - CurrentState.Position;

					// Mirroring x for the right side makes "ahead" mean positive x for both
					// armies.
					if ( Unit.Side == SideType.Right )
						direction.x = -direction.x;

					// Only soldiers ahead and within two radii sideways count, and the nearest
					// ahead wins. With radius 0.5, an enemy 3 ahead and 0.8 to the side counts,
					// but one 1.2 to the side does not.
					if ( direction.x > Fixed32.Zero && Fixed32.Abs ( direction.y ) < minDistanceBetweenY && direction.x < minDistance )
					{
						closestSoldier = soldier;
						minDistance = direction.x;
					}
				}

				if ( closestSoldier != null )
				{
					var otherPosition = closestSoldier.CurrentState.Position;

					// Aims at a point moved two radii from the enemy toward this soldier's side,
					// so the path passes beside that enemy.
					otherPosition.y += otherPosition.y < CurrentState.Position.y ? minDistanceBetweenY : -minDistanceBetweenY;

					TargetDirection = otherPosition - CurrentState.Position;
				}
				else 
					TargetRotation = (Fixed32) Unit.ForwardAngle;
				
				// A new attempt waits until the previous charge animation has finished.
				if ( !ExecutingAction )
				{
					var chargeTargetSoldier = Unit.CurrentState.Enemy.GetChargeTargetSoldier ( this, CurrentState.ChargeIgnore );
					
					if ( chargeTargetSoldier != null )
					{
						var killFormula = Unit.GetAndUpdateChargeKillChance();
						var killChance = KillChances.GetChargeKillChance ( killFormula, CurrentState.ChargeAttemptCount );
						
						if ( Simulation.Random.Roll ( killChance ) )
						{
							// Check for spear wall skill
							var takingDamage = true;
							
							// An active SpearWall on the target blocks the kill, but the attempt
							// is still counted below.
							if ( chargeTargetSoldier.Unit.ActiveSkillType == SkillType.SpearWall && chargeTargetSoldier.Unit.HasActiveActiveSkill)
							{
								takingDamage = false;
								chargeTargetSoldier.SetSkillOrPowerUsed( SkillType.SpearWall );
							}
							
							if ( takingDamage )
							{
								var attackCategory = Unit.IsCavalry && chargeTargetSoldier.Unit.IsCavalry ? BattleAnimCategoryType.CavalryChargeKillCavalry : BattleAnimCategoryType.ChargeKill;
								// A cavalry target moving slower than 2 plays no death animation
								// of its own.
								var defendCategory = chargeTargetSoldier.Unit.IsCavalry && chargeTargetSoldier.Unit.CurrentState.MoveSpeed < Fixed32.Two ? BattleAnimCategoryType.None : BattleAnimCategoryType.ChargeDie;
								
								PlayActionCategory ( attackCategory );
								// The victim's death starts after the charge strike time for
								// cavalry or infantry.
								chargeTargetSoldier.Die ( defendCategory, Simulation.ChargeSettings.GetStrikeTime ( Unit.IsCavalry ), Fixed32.One );

								// record a charge kill
								var triggerSender = Simulation.MetricsTriggerSender;
								if ( triggerSender != null )
								{
									var eventParams = new Dictionary<string, object> 
									{ 
										{ "Unique_Battle_Id", Unit.Army.Battlefield.Simulation.UniqueId },
										{ "Unit_ID", chargeTargetSoldier.Unit.UniqueID }, 
										{ "Unit_Type", chargeTargetSoldier.Unit.Type },
										{ "Unit_Rank", chargeTargetSoldier.Unit.TierIndex },
										{ "Killer_Unit_ID", Unit.UniqueID },
										{ "Killer_Type", Unit.Type },
										{ "Killer_Rank", Unit.TierIndex },
										{ "State", "Charge" },
										{ "Killer_Controller", Unit.Army.Battlefield.Simulation.IsSideAIControlled ( Unit.Army.Side ) ? "AI" : "Player" },
										{ "Victim_Controller", chargeTargetSoldier.Unit.Army.Battlefield.Simulation.IsSideAIControlled ( chargeTargetSoldier.Unit.Army.Side ) ? "AI" : "Player" }
									};
									
									triggerSender.RecordMetricsTrigger( chargeTargetSoldier.Unit.Army.Side, BattleMetricsTriggerType.Battle_Unit_Dies, eventParams );
								}

							}
						}
						
						// Recorded after every attempt, whether it killed or not, so the next pick
						// can pass it as the soldier to ignore.
						CurrentState.ChargeIgnore = chargeTargetSoldier;
						CurrentState.ChargeAttemptCount++;
					}
				}
			}
		}
		
		public void ResolveCollisions ( UnitModel collidingUnit, Fixed32 strength )
		{
		}
		
		/// <summary>
		/// For each fight that involves this unit and whose bounds overlap this soldier, pushes the
		/// soldier 0.005 per call away from the fight's centre. Soldiers with zero radius,
		/// including dying and fighting ones, are skipped.
		/// </summary>
		public void ResolveCollisions ( IEnumerable<MeleeFight> meleeFights )
		{
			if ( Radius == Fixed32.Zero )
				return;

			foreach ( var meleeFight in meleeFights )
			{
				if ( meleeFight.CurrentState.BoundsRadius == Fixed32.Zero || !meleeFight.InvolvesUnit ( Unit ) )
					continue;
				
				var boundsDistanceSquared = ( meleeFight.CurrentState.BoundsCentre - CurrentState.Position ).MagnitudeSquared;
				var radiusCombined = CurrentState.Radius + meleeFight.CurrentState.BoundsRadius;
				
				if ( boundsDistanceSquared >= radiusCombined * radiusCombined )
					continue;
				
				// Calc how far within the bounding radius the soldier overlaps
				var dirTowardsCentre = ( CurrentState.Position - meleeFight.CurrentState.BoundsCentre ).Normalized;
				
				CurrentState.Position += dirTowardsCentre * Fixed32.OneHundreth / Fixed32.Two;
			}
		}
		
		/// <summary>
		/// Cavalry count as five times the mass of an infantry soldier.
		/// </summary>
		private Fixed32 Mass
		{
			get
			{
				var mass = Fixed32.One;
				
				if ( Unit.IsCavalry )
					mass *= Fixed32.Five;
				
				return mass;
			}
		}
		
		/// <summary>
		/// Slots are cleared here only when no melee fight still holds this soldier. The timestep
		/// of death is recorded, and a roll on DeadSoldierKeepChance decides whether the body stays
		/// or sinks. Fleeing soldiers do not notify the unit.
		/// </summary>
		private void StartStateDead()
		{
			if ( CurrentState.MeleeFight == null )
				ClearAllMeleeFightSlots();
			
			CurrentState.ActionIndex = -1;
			// The radius snaps to its target, zero after dying, instead of easing.
			CurrentState.Radius = CurrentState.TargetRadius;
			CurrentState.TimestepOfDeath = Simulation.TimestepIndex;
			CurrentState.SinkAtDeath = !Simulation.Random.Roll ( Simulation.GlobalSettings.DeadSoldierKeepChance );

			if ( !IsFleeing )	// special handling for fleeing soldiers
				Unit.OnSoldierDead();
		}
		
		private void StartStateDying()
		{
			CurrentState.TargetRadius = Fixed32.Zero;
			
			if ( CurrentState.MeleeFight == null )
				ClearAllMeleeFightSlots();

			if ( !IsFleeing )	// special handling for fleeing soldiers
				Unit.OnSoldierDying ( this );
		}
		
		/// <summary>
		/// A soldier killed while moving slides on at full speed until the death action starts,
		/// then at (0.5 - time done) times MoveSpeed, stopping half a second into the animation. At
		/// 0.2 into the action it moves at 0.3 of MoveSpeed.
		/// </summary>
		private void UpdateStateDying ( Fixed32 deltaTime )
		{
			if ( CurrentState.MoveSpeed > Fixed32.Zero )
			{
				var speedMultiplier = Fixed32.One;

				if ( CurrentState.ActionStartDelay <= Fixed32.Zero )
					speedMultiplier =  Fixed32.Max ( Fixed32.Zero, Fixed32.Half - CurrentState.ActionTimeDone );
				
				MovePosition ( speedMultiplier * CurrentState.MoveSpeed * deltaTime );
			}
			
			// Becomes Dead when no action time is left, which happens at once if no death
			// animation was played.
			if ( CurrentState.ActionTimeLeft <= Fixed32.Zero )
				ChangeState ( StateType.Dead );
		}
		
		public bool HasFreeMeleeFightSlot
		{
			get
			{
				for ( int i = 0 ; i < MeleeFightSlotCount() ; i++ )
				{
					if ( CurrentState.MeleeFightSlots[i] == null )
						return true;
				}
				
				return false;
			}
		}
		
		public bool HasEnemyInMeleeSlot ( SoldierModel enemy )
		{
			for ( int i = 0 ; i < MeleeFightSlotCount ( enemy ) ; i++ )
			{
				if ( CurrentState.MeleeFightSlots[i] == enemy )
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// If the fight given is not the current one, only a pending new fight is forgotten.
		/// Otherwise the soldier moves into the pending MeleeNewFight if that fight is unfinished
		/// and the soldier is neither fleeing nor taunted; if not, it is removed from the pending
		/// fight. A soldier left with no fight goes to MeleeFlee or MeleeWait, while one joining a
		/// new fight keeps state MeleeFight.
		/// </summary>
		public void LeaveMeleeFight ( MeleeFight fight )
		{
			if ( fight != CurrentState.MeleeFight )
			{
				CurrentState.MeleeNewFight = null;
				return;
			}
			
			var joinNewFight = !MustMeleeFightFlee && CurrentState.MeleeNewFight != null && !CurrentState.MeleeNewFight.CurrentState.Finished && !Unit.IsTaunted;
			
			if ( !joinNewFight && CurrentState.MeleeNewFight != null )
				CurrentState.MeleeNewFight.RemoveFighter ( this );
			
			CurrentState.SkillOrPowerUsed = 0;
			CurrentState.MeleeFight = joinNewFight ? CurrentState.MeleeNewFight : null;
			CurrentState.MeleeNewFight = null;
			
			// Runs after MeleeFight is updated, so slots held by soldiers in the new fight are
			// kept.
			ClearAllOldMeleeFightSlots();
			
			if ( joinNewFight )
				CurrentState.MeleeFight.OnSoldierStealSuccess();
			
			if ( IsAlive && CurrentState.MeleeFight == null )
				ChangeState ( MustMeleeFightFlee ? StateType.MeleeFlee : StateType.MeleeWait );
		}
		
		public void MeleeFightRoundEnded()
		{
			CurrentState.SkillOrPowerUsed = 0;
			CurrentState.MeleeFightIsAttacker = false;
		}
		
		/// <summary>
		/// Infantry arriving from MeleeMove lay out their slot ring from the direction to the
		/// enemy, as Atan2 in degrees negated to the rotation convention. With a target, the fight
		/// is joined or created. Movement stops and the radius target drops to zero.
		/// </summary>
		private void StartStateMeleeFight ( SoldierModel target, StateType oldState )
		{
			if ( oldState == StateType.MeleeMove && !Unit.IsCavalry )
			{
				var enemy = target != null ? target : CurrentState.MeleeFight.GetEnemyFighter ( this );
				var toEnemy = enemy.Position - Position;

				CurrentState.MeleeFightSlotsRotation = - Fixed32.Atan2 ( toEnemy.y, toEnemy.x ) * Fixed32.Rad2Deg;
			}
			
			if ( target != null )
				StartMeleeFightWithEnemy ( target );
			
			CurrentState.MeleeMoveTarget = null;
			CurrentState.TargetMoveSpeed = Fixed32.Zero;
			CurrentState.MoveSpeed = Fixed32.Zero;
			CurrentState.TargetRadius = Fixed32.Zero;
		}

		/// <summary>
		/// Only the soldiers named in the fight's pending attack act. A bystander leaves if a new
		/// fight or fleeing is waiting for it. The attacker waits for its action to end and then
		/// ends the round. A soldier that has just become the pending attacker plays the round:
		/// kill or plain attack, defences that cancel a kill, turning both soldiers, paired
		/// animations, and the kill itself.
		/// </summary>
		private void UpdateStateMeleeFight()
		{
			var fight = CurrentState.MeleeFight;

			if ( fight.CurrentState.PendingAttackSoldier != this && fight.CurrentState.PendingTargetSoldier != this )
			{
				if ( CurrentState.MeleeNewFight != null || MustMeleeFightFlee ) // is waiting for melee fight to end before joining to another melee fight
				{
					fight.RemoveFighter ( this );
					LeaveMeleeFight ( fight );
				}

				return;
			}
			
			if ( CurrentState.MeleeFightIsAttacker )
			{
				if ( CurrentState.ActionTimeLeft <= Fixed32.Zero )
					fight.EndRound();
				
				return;
			}
			
			if ( fight.CurrentState.PendingAttackSoldier != this )
				return;
			
			CurrentState.MeleeFightIsAttacker = true;

			// Kill chance for enemy
			var enemy = fight.CurrentState.PendingTargetSoldier;
			var winsRound = 0;
			var attemptKill = fight.CurrentState.PendingAttackIsKill;
			
			// LastStand protects only while the enemy unit has no more living soldiers than the
			// power value: with value 3, it protects once 3 or fewer soldiers remain.
			if ( enemy.Unit.ActivePowerType == PowerType.LastStand )
			{
				var enemyPowerValue = enemy.Unit.Army.GetPowerValue ( PowerType.LastStand );
				
				if ( enemy.Unit.AliveSoldiers.Count <= enemyPowerValue )
				{
					attemptKill = false;
					enemy.SetSkillOrPowerUsed ( PowerType.LastStand );
				}
			}
			else if ( enemy.Unit.ActivePowerType == PowerType.ShieldWall )
			{
				attemptKill = false;
				enemy.SetSkillOrPowerUsed ( PowerType.ShieldWall );
			}
			else if ( enemy.Unit.ActiveSkillType == SkillType.Invictus && enemy.Unit.HasActiveActiveSkill )
			{
				attemptKill = false;
				enemy.SetSkillOrPowerUsed ( SkillType.Invictus );
			}
			else if ( enemy.Unit.ActiveSkillType == SkillType.SpearWall && enemy.Unit.HasActiveActiveSkill )
			{
				attemptKill = false;
				enemy.SetSkillOrPowerUsed ( SkillType.SpearWall );
			}
			
			BattleAnimCategoryType attackCategory;
			
			if ( attemptKill )
			{
				// Begin/prepare kill
				attackCategory = GetMeleeKillCategory( enemy );
				
				// The marker shows the first matching bonus whose skill time or power is still
				// active.
				if ( fight.CurrentState.PendingAttackIsCriticalStrikeKill && Unit.CurrentState.ActiveSkillTimeLeft > Fixed32.Zero )
					SetSkillOrPowerUsed ( SkillType.CriticalStrike );
				else if ( fight.CurrentState.PendingAttackIsEnrageKill && Unit.CurrentState.ActiveSkillTimeLeft > Fixed32.Zero )
					SetSkillOrPowerUsed ( SkillType.Enrage );
				else if ( fight.CurrentState.PendingAttackIsSlayThemAllKill && Unit.CurrentState.ActivePowerType == PowerType.SlayThemAll )
					SetSkillOrPowerUsed ( PowerType.SlayThemAll );
			}
			else
				attackCategory = GetMeleeAttackCategory( enemy, out winsRound );

			// Cavalry keep their facing. Infantry get a free turn that puts the enemy on the
			// nearest sector axis, and the attack animation's own turn covers the rest.
			if ( !Unit.IsCavalry )
			{	// make attack face direction of combat
				var deltaRotation = GetTargetQuadrantAngle ( enemy );
				
				CurrentState.DeltaRotation = deltaRotation;
			}
			
			if ( !enemy.Unit.IsCavalry )
			{
				// make enemy face direction of combat
				enemy.CurrentState.DeltaRotation = enemy.GetTargetQuadrantAngle ( this );
			}
			
			var speed = RandomisedActionSpeed;
			var defenceCategory = enemy.GetMeleeDefendCategory ( attackCategory, this );
			
			// Without a matching defence animation, the attacker plays its animation alone.
			if ( defenceCategory != BattleAnimCategoryType.None )
			{
				PlayActionCategoryPair ( attackCategory, winsRound, defenceCategory, enemy, speed );
			}
			else
			{
				PlayActionCategory ( attackCategory, speed, Fixed32.Zero, winsRound );
			}
			
			if ( attemptKill )
			{
				// Die with None enters Dying without replacing the defence animation that the pair
				// has just started.
				enemy.Die ( BattleAnimCategoryType.None );

				if ( Simulation.MetricsTriggerSender != null )
				{
					var killingUnit = fight.CurrentState.PendingAttackSoldier.Unit;
					// record a melee kill
					var eventParams = new Dictionary<string, object> 
					{ 
						{ "Unique_Battle_Id", Unit.Army.Battlefield.Simulation.UniqueId },
						{ "Unit_ID", enemy.Unit.UniqueID }, 
						{ "Unit_Type", enemy.Unit.Type },
						{ "Unit_Rank", enemy.Unit.TierIndex },
						{ "Killer_Unit_ID", killingUnit.UniqueID },
						{ "Killer_Type", killingUnit.Type },
						{ "Killer_Rank", killingUnit.TierIndex },
						{ "State", "Melee" },
						{ "Killer_Controller", Simulation.IsSideAIControlled ( killingUnit.Army.Side ) ? "AI" : "Player" },
						{ "Victim_Controller", Simulation.IsSideAIControlled ( enemy.Unit.Army.Side ) ? "AI" : "Player" }
					};
					
					Simulation.MetricsTriggerSender.RecordMetricsTrigger( enemy.Unit.Army.Side, BattleMetricsTriggerType.Battle_Unit_Dies, eventParams );
				}
			}
			
		}
		
		/// <summary>
		/// Frees the slots held by soldiers who are not in this soldier's current fight, or all
		/// slots if it has no fight. For each one it also releases that soldier's move target on
		/// this soldier and its matching slot.
		/// </summary>
		private void ClearAllOldMeleeFightSlots()
		{
			var oldMeleeFightSlots = CurrentState.MeleeFightSlots;
			
			for ( int i = 0 ; i < MeleeFightSlotCount() ; i++ )
			{
				if ( oldMeleeFightSlots[i] != null )
				{
					if ( CurrentState.MeleeFight == null || oldMeleeFightSlots[i].CurrentState.MeleeFight != CurrentState.MeleeFight )
					{
						if ( oldMeleeFightSlots[i].CurrentState.MeleeMoveTarget == this )
							oldMeleeFightSlots[i].CurrentState.MeleeMoveTarget = null;

						oldMeleeFightSlots[i].ClearSlot ( this );
						oldMeleeFightSlots[i] = null;
					}
				}
			}
		}
		
		/// <summary>
		/// The action whose sync point comes later starts at once, and the other is delayed so that
		/// both sync points coincide, which keeps every delay zero or more.
		/// </summary>
		private void PlayActionCategoryPair ( BattleAnimCategoryType attackCategory, int attackRotation, BattleAnimCategoryType defendCategory, SoldierModel defender, Fixed32 speed )
		{
			var attackAction = GetRandomAction ( attackCategory );
			var defenceAction = defender.GetRandomAction ( defendCategory );
			
			if ( attackAction.SyncTime >= defenceAction.SyncTime )
			{
				// sync defend to attack action
				
				PlayAction ( attackAction, attackCategory, speed, Fixed32.Zero, attackRotation );
				defender.PlayAction ( defenceAction, defendCategory, speed, Fixed32.Zero, 0, attackAction );
			}
			else
			{
				// sync attack to defence action
				
				defender.PlayAction ( defenceAction, defendCategory, speed, Fixed32.Zero, 0 );
				PlayAction ( attackAction, attackCategory, speed, Fixed32.Zero, attackRotation, defenceAction );
			}
		}
		
		/// <summary>
		/// Joins the enemy's fight when the enemy is the only fighter of its side in it. Otherwise
		/// it creates a new fight with both soldiers; the enemy enters it now, or, if it is already
		/// in another fight, gets it queued as MeleeNewFight.
		/// </summary>
		private void StartMeleeFightWithEnemy ( SoldierModel enemy )
		{
			var enemyMeleeFight = enemy.CurrentState.MeleeFight;
			
			if ( enemyMeleeFight != null && enemyMeleeFight.GetFighterCount ( enemy.Unit.Side ) == 1 )
			{
				// can join the enmies own melee fight since no other friend of his is fighting yet
				
				enemyMeleeFight.AddFighter ( this );
				CurrentState.MeleeFight = enemyMeleeFight;
				
				return;
			}
			
			var mf = Simulation.Battlefield.CreateMeleeFight ( this, enemy );
			
			if ( enemyMeleeFight == null )
			{
				// neither of the soldiers are in a melee fight, change both to be in mf's melee fight
				
				enemy.CurrentState.MeleeFight = mf;
				// The enemy's MeleeFight is set before its ChangeState, and no target is passed,
				// so its StartStateMeleeFight creates no second fight.
				enemy.ChangeState ( StateType.MeleeFight );
			}
			else
			{
				enemy.MustChangeMeleeFight ( mf );
			}
			
			CurrentState.MeleeFight = mf;
		}
		
		private void MustChangeMeleeFight ( MeleeFight newFight )
		{
			CurrentState.MeleeNewFight = newFight;
		}
		
		/// <summary>
		/// Fleeing or taunted enemies cannot be fought, and this soldier must have no fight of its
		/// own. An enemy already in a fight qualifies if this soldier may join that fight or the
		/// enemy may leave it.
		/// </summary>
		public bool CanMeleeFightEnemy ( SoldierModel enemyToFight )
		{
			if ( enemyToFight.IsFleeing || enemyToFight.Unit.IsTaunted )
				return false;
			
			var enemyFight = enemyToFight.CurrentState.MeleeFight;
			var canMeleeFightEnemy = CurrentState.MeleeFight == null && ( enemyFight == null || enemyFight.SoldierCanJoinFight ( this ) || enemyFight.SoldierCanLeaveFight ( enemyToFight ) );

			return canMeleeFightEnemy;
		}
		
		/// <summary>
		/// Maps the attack animation to the defender's matching block, death or dodge. Cavalry
		/// defences use the side on which the attacker stands relative to this defender. None means
		/// the attacker plays alone.
		/// </summary>
		private BattleAnimCategoryType GetMeleeDefendCategory ( BattleAnimCategoryType category, SoldierModel attacker )
		{
			switch ( category )
			{
			case BattleAnimCategoryType.AttackHitMidLeft:
				return BattleAnimCategoryType.DefendBlockMidLeft;
			case BattleAnimCategoryType.AttackHitMidRight:
				return BattleAnimCategoryType.DefendBlockMidRight;
			case BattleAnimCategoryType.AttackHitMidCentre:
				return BattleAnimCategoryType.DefendBlockMidCentre;
			case BattleAnimCategoryType.AttackHitHighLeft:
				return BattleAnimCategoryType.DefendBlockHighLeft;
			case BattleAnimCategoryType.AttackHitHighRight:
				return BattleAnimCategoryType.DefendBlockHighRight;
			case BattleAnimCategoryType.AttackKillMid:
				return BattleAnimCategoryType.DefendDieMid;
			case BattleAnimCategoryType.AttackKillHighCentre:
				return BattleAnimCategoryType.DefendDieHighCentre;
			case BattleAnimCategoryType.AttackKillHighLeft:
				return BattleAnimCategoryType.DefendDieHighLeft;
			case BattleAnimCategoryType.AttackKillHighRight:
				return BattleAnimCategoryType.DefendDieHighRight;
				
			case BattleAnimCategoryType.AttackCavalryKillMid:
			case BattleAnimCategoryType.AttackCavalryKillHigh:
				switch ( GetTargetCavalryQuadrant ( attacker.CurrentState.Position ) )
				{
					case CavalryQuadrantType.LeftFront:
					case CavalryQuadrantType.LeftRear:
						return BattleAnimCategoryType.CavalryDefendInfantryDieLeft;
					case CavalryQuadrantType.RightFront:
					case CavalryQuadrantType.RightRear:
						return BattleAnimCategoryType.CavalryDefendInfantryDieRight;
					default:
						return BattleAnimCategoryType.None;
				}
			case BattleAnimCategoryType.CavalryAttackInfantryKillLeftFront:
			case BattleAnimCategoryType.CavalryAttackInfantryKillRightFront:
			case BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear:
			case BattleAnimCategoryType.CavalryAttackInfantryKillRightRear:
				return BattleAnimCategoryType.DefendDieHighCentre;
			case BattleAnimCategoryType.CavalryAttackCavalryHitMidLeft:
			case BattleAnimCategoryType.CavalryAttackCavalryHitMidRight:
				switch ( GetTargetCavalryQuadrant ( attacker.CurrentState.Position ) )
				{
					case CavalryQuadrantType.LeftFront:
					case CavalryQuadrantType.LeftRear:
						return BattleAnimCategoryType.CavalryDefendCavalryBlockMidLeft;
					case CavalryQuadrantType.RightFront:
					case CavalryQuadrantType.RightRear:
						return BattleAnimCategoryType.CavalryDefendCavalryBlockMidRight;
					default:
						return BattleAnimCategoryType.None;
				}
			case BattleAnimCategoryType.CavalryAttackCavalryHitHighLeft:
			case BattleAnimCategoryType.CavalryAttackCavalryHitHighRight:
				switch ( GetTargetCavalryQuadrant ( attacker.CurrentState.Position ) )
				{
					case CavalryQuadrantType.LeftFront:
					case CavalryQuadrantType.LeftRear:
						return BattleAnimCategoryType.CavalryDefendCavalryBlockHighLeft;
					case CavalryQuadrantType.RightFront:
					case CavalryQuadrantType.RightRear:
						return BattleAnimCategoryType.CavalryDefendCavalryBlockHighRight;
					default:
						return BattleAnimCategoryType.None;
				}
			case BattleAnimCategoryType.CavalryAttackCavalryKillLeft:
			case BattleAnimCategoryType.CavalryAttackCavalryKillRight:
				switch ( GetTargetCavalryQuadrant ( attacker.CurrentState.Position ) )
				{
					case CavalryQuadrantType.LeftFront:
					case CavalryQuadrantType.LeftRear:
						return BattleAnimCategoryType.CavalryDefendCavalryDieLeft;
					case CavalryQuadrantType.RightFront:
					case CavalryQuadrantType.RightRear:
						return BattleAnimCategoryType.CavalryDefendCavalryDieRight;
					default:
						return BattleAnimCategoryType.None;
				}
			case BattleAnimCategoryType.CavalryAttackInfantryMissLeftFront:
			case BattleAnimCategoryType.CavalryAttackInfantryMissRightFront:
			case BattleAnimCategoryType.CavalryAttackInfantryMissLeftRear:
			case BattleAnimCategoryType.CavalryAttackInfantryMissRightRear:
			case BattleAnimCategoryType.AttackMiss:
				return BattleAnimCategoryType.DefendDodge;
			case BattleAnimCategoryType.AttackHitHighCentreRight90:
			case BattleAnimCategoryType.AttackHitHighCentreLeft90:
			case BattleAnimCategoryType.AttackHitHighCentre180:
			case BattleAnimCategoryType.AttackHitHighCentre:
				return GetHitHighCentreDefenseCategory ( attacker );
			case BattleAnimCategoryType.AttackCavalryHitMid:
			case BattleAnimCategoryType.AttackCavalryHitHigh:
			case BattleAnimCategoryType.CavalryAttackInfantryHitLeftFront:
			case BattleAnimCategoryType.CavalryAttackInfantryHitRightFront:
			case BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear:
			case BattleAnimCategoryType.CavalryAttackInfantryHitRightRear:
				return GetHitHighCentreDefenseCategory ( attacker );
				
			default:
				return BattleAnimCategoryType.None;
			}
		}

		/// <summary>
		/// Mounted defenders block to the side where the attacker stands. Infantry defenders pick
		/// the block that matches the attacker's sector.
		/// </summary>
		private BattleAnimCategoryType GetHitHighCentreDefenseCategory ( SoldierModel attacker )
		{
			if ( Unit.IsCavalry )
			{
				var quadrant = GetTargetCavalryQuadrant ( attacker.Position );
				
				if ( quadrant == CavalryQuadrantType.LeftFront || quadrant == CavalryQuadrantType.LeftRear )
					return BattleAnimCategoryType.CavalryDefendInfantryBlockMidLeft;
				
				return BattleAnimCategoryType.CavalryDefendInfantryBlockMidRight;
			}
			else
			{
				var quadrant = GetTargetQuadrant ( attacker );
				
				switch ( quadrant )
				{
					case QuadrantType.Front:
						return BattleAnimCategoryType.DefendBlockHighCentre;
					case QuadrantType.Left:
						return BattleAnimCategoryType.DefendBlockHighCentreLeft90;
					case QuadrantType.Right:
						return BattleAnimCategoryType.DefendBlockHighCentreRight90;
					case QuadrantType.Back:
						return BattleAnimCategoryType.DefendBlockHighCentre180;
					default:
						return BattleAnimCategoryType.None;
				}
			}
		}
		
		/// <summary>
		/// Cavalry choose by where the victim stands: against cavalry the left kill if the victim
		/// is on the left and the right kill otherwise, against infantry by the four cavalry
		/// sectors. Infantry pick at random from the pools, and a cavalry victim overrides the
		/// spear pool.
		/// </summary>
		private BattleAnimCategoryType GetMeleeKillCategory ( SoldierModel victim )
		{
			var isInf = !Unit.IsCavalry;
			var noCav = !victim.Unit.IsCavalry;
			
			if ( !isInf )
			{
				if ( !noCav )
				{
					// cav vs cav
					var quadrant = GetTargetQuadrant ( victim );
					
					return quadrant == QuadrantType.Left ? BattleAnimCategoryType.CavalryAttackCavalryKillLeft : BattleAnimCategoryType.CavalryAttackCavalryKillRight;
				}
				else
				{
					// cav vs inf
					var quadrant = GetTargetCavalryQuadrant ( victim.CurrentState.Position );
					
					switch ( quadrant )
					{
					case CavalryQuadrantType.LeftFront:
						return BattleAnimCategoryType.CavalryAttackInfantryKillLeftFront;
					case CavalryQuadrantType.RightFront:
						return BattleAnimCategoryType.CavalryAttackInfantryKillRightFront;
					case CavalryQuadrantType.LeftRear:
						return BattleAnimCategoryType.CavalryAttackInfantryKillLeftRear;
					case CavalryQuadrantType.RightRear:
						return BattleAnimCategoryType.CavalryAttackInfantryKillRightRear;
					}
				}
			}
			else
			{
				var options = ms_meleeGeneralInfVsInfKillCategories;

				if ( Unit.ContactWeapon == ContactWeaponType.Spear )
					options = ms_meleeSpearInfVsInfKillCategories;

				if ( !noCav )
					options = ms_meleeInfVsCavKillCategories;
				
				return options[ Simulation.Random.Next ( options.Length ) ];
			}

			return BattleAnimCategoryType.None;
		}

		/// <summary>
		/// Returns a non-kill animation together with the turn it includes in actionRotation.
		/// Sector by sector, side and rear targets get a 90 or 180 degree turning strike, with the
		/// 180 direction taken from the unit.
		/// </summary>
		private BattleAnimCategoryType GetMeleeAttackCategory ( SoldierModel defender, out int actionRotation )
		{
			actionRotation = 0;
			
			if ( Unit.IsCavalry )
			{
				if ( defender.Unit.IsCavalry )
				{
					// cav attacks other cav
					
					var quadrant = GetTargetQuadrant ( defender.CurrentState.Position );
					
					switch ( quadrant )
					{
					case QuadrantType.Front:
						// A rider straight ahead gets a turn animation instead of a strike. The
						// rotation is the heading difference, shifted by 180 and clamped again
						// when it exceeds 90 either way.
						actionRotation = (int) Fixed32.DeltaAngle ( CurrentState.Rotation, defender.CurrentState.Rotation );
						
						if ( Math.Abs ( actionRotation ) > 90 )
							actionRotation = (int) Fixed32.ClampRotation ( Fixed32.OneEighty + actionRotation );

						return actionRotation > 0 ? BattleAnimCategoryType.LocomoTurnRight90 : BattleAnimCategoryType.LocomoTurnLeft90;
					case QuadrantType.Left:
						return Simulation.Random.Roll ( Fixed32.Half ) ? BattleAnimCategoryType.CavalryAttackCavalryHitMidLeft : BattleAnimCategoryType.CavalryAttackCavalryHitHighLeft;
					case QuadrantType.Right:
						return Simulation.Random.Roll ( Fixed32.Half ) ? BattleAnimCategoryType.CavalryAttackCavalryHitMidRight : BattleAnimCategoryType.CavalryAttackCavalryHitHighRight;
					case QuadrantType.Back:
						actionRotation = -180;
						return BattleAnimCategoryType.LocomoTurn180;
					}
				}
				else
				{
					// cav attacks inf
					
					var quadrant = GetTargetCavalryQuadrant ( defender.CurrentState.Position );
					// The miss chance comes from the defender's armour type.
					var missTarget = RollAttackMiss ( defender.Unit.Armour );
					
					switch ( quadrant )
					{
					case CavalryQuadrantType.LeftFront:
						return missTarget ? BattleAnimCategoryType.CavalryAttackInfantryMissLeftFront : BattleAnimCategoryType.CavalryAttackInfantryHitLeftFront;
					case CavalryQuadrantType.RightFront:
						return missTarget ? BattleAnimCategoryType.CavalryAttackInfantryMissRightFront : BattleAnimCategoryType.CavalryAttackInfantryHitRightFront;
					case CavalryQuadrantType.LeftRear:
						return missTarget ? BattleAnimCategoryType.CavalryAttackInfantryMissLeftRear : BattleAnimCategoryType.CavalryAttackInfantryHitLeftRear;
					case CavalryQuadrantType.RightRear:
						return missTarget ? BattleAnimCategoryType.CavalryAttackInfantryMissRightRear : BattleAnimCategoryType.CavalryAttackInfantryHitRightRear;
					}
				}
			}
			else
			{
				if ( defender.Unit.IsCavalry )
				{
					// inf attack cav
					
					var quadrant = GetTargetQuadrant ( defender );
					
					switch ( quadrant )
					{
					case QuadrantType.Front:
						{
							var options = ms_meleeInfVsCavHitCategories;
							var optionIndex = Simulation.Random.Next ( options.Length );
							
							if ( options[optionIndex] == CurrentState.ActionCategory )
								optionIndex = options.Length - 1 - optionIndex;
							
							return options[optionIndex];
						}
					case QuadrantType.Left:
						actionRotation = -90;
						return BattleAnimCategoryType.AttackHitHighCentreLeft90;
					case QuadrantType.Right:
						actionRotation = 90;
						return BattleAnimCategoryType.AttackHitHighCentreRight90;
					case QuadrantType.Back:
						actionRotation = -180 * Unit.MeleeFightTurn180Direction;
						return BattleAnimCategoryType.AttackHitHighCentre180;
					}
				}
				else
				{
					// inf attack inf
					
					var quadrant = GetTargetQuadrant ( defender );
					
					switch ( quadrant )
					{
					case QuadrantType.Front:
						// Only a defender in front that also faces back gets a miss roll and the
						// varied blows. A defender facing away is struck with AttackHitHighCentre.
						if ( defender.IsFacing ( this ) )
						{
							// enemy is facing soldier
							
							var missTarget = RollAttackMiss ( defender.Unit.Armour );

							if ( missTarget )
								return BattleAnimCategoryType.AttackMiss;

							var options = ms_meleeInfVsInfHitCategories;
							var optionIndex = Simulation.Random.Next ( options.Length );
							
							if ( options[optionIndex] == CurrentState.ActionCategory )
								optionIndex = options.Length - 1 - optionIndex;
							
							return options[optionIndex];
						}
						else
						{
							// enemy is not facing soldier - weird situation - very rare
							
							return BattleAnimCategoryType.AttackHitHighCentre;
						}
					case QuadrantType.Left:
						actionRotation = -90;
						return BattleAnimCategoryType.AttackHitHighCentreLeft90;
					case QuadrantType.Right:
						actionRotation = 90;
						return BattleAnimCategoryType.AttackHitHighCentreRight90;
					case QuadrantType.Back:
						actionRotation = -180 * Unit.MeleeFightTurn180Direction;
						return BattleAnimCategoryType.AttackHitHighCentre180;
					}
				}
			}
			
			return BattleAnimCategoryType.None;
		}
		
		private bool RollAttackMiss ( ArmourType enemyArmour )
		{
			return Simulation.Random.Roll ( Simulation.BattleSystemSettings.GetAttackMissChance ( enemyArmour ) );
		}
		
		/// <summary>
		/// For infantry, a point at fight distance from this soldier in the direction of
		/// forSoldier. Cavalry use the slot position held for forSoldier instead.
		/// </summary>
		private Vector2D GetPositionAtFightDistance ( SoldierModel forSoldier )
		{
			if ( Unit.IsCavalry )
			{
				return GetMeleeSlotPosition ( forSoldier );
			}
			
			var canDirection = ( forSoldier.CurrentState.Position - CurrentState.Position ).Normalized;
			
			return CurrentState.Position + Simulation.GlobalSettings.SoldierMeleeFightDistance * canDirection;
		}
		
		#region Fleeing
		
		/// <summary>
		/// Stops the soldier, cancels any animation turn, tells the unit, and starts the
		/// drop-weapon animation. UpdateStateMeleeFlee carries on once that animation ends.
		/// </summary>
		private void StartStateMeleeFlee()
		{
			CurrentState.MeleeFleeState = MeleeFleeState.DropWeapon;
			CurrentState.TargetMoveSpeed = Fixed32.Zero;
			CurrentState.ActionRotationRemaining = Fixed32.Zero;
			CurrentState.ActionRotationVelocity = Fixed32.Zero;
			
			Unit.OnSoldierFlee ( this );

			PlayActionCategory ( BattleAnimCategoryType.LocomoFleeDropWeapon );
		}
		
		/// <summary>
		/// Each step waits for the running action. After the weapon drop it turns toward the
		/// negated ForwardX direction; after the turn it runs at 1.0 to 1.3 times the charge
		/// optimal speed; while running it enters Dying once it passes x 250 on its own side.
		/// </summary>
		private void UpdateStateMeleeFlee ( Fixed32 deltaTime )
		{
			if ( ExecutingAction )
				return;

			if ( CurrentState.MeleeFleeState == MeleeFleeState.DropWeapon )
			{
				CurrentState.MeleeFleeState = MeleeFleeState.Turn;
				
				var turnTowards = new Vector2D( -Unit.Army.ForwardX, Fixed32.Zero );
				
                TurnToFacePosition( Position + turnTowards, true );
			}
			else if ( CurrentState.MeleeFleeState == MeleeFleeState.Turn )
			{
				CurrentState.MeleeFleeState = MeleeFleeState.Run;

				var speed = Fixed32.One + Simulation.Random.Next ( Fixed32.ThreeTenth );
				
				CurrentState.TargetMoveSpeed = speed * Simulation.ChargeSettings.OptimalSpeed ( Unit );
			}
			else
			{
				var distanceToMove = deltaTime * CurrentState.MoveSpeed;
				
				MovePosition ( distanceToMove );
				
				var xpos = Fixed32.RoundToInt ( CurrentState.Position.x );

				// The x position is rounded first, so a left-side soldier at -250.4 rounds to -250
				// and keeps running, while one at -251 leaves the battle.
				if ( Unit.Army.Side == SideType.Left && xpos < -250 || Unit.Army.Side == SideType.Right && xpos > 250 )
				{
					ChangeState ( StateType.Dying );
				}
			}
		}
		
		#endregion
		
		public Fixed32 MeleeFightDistance ( bool enemyIsCavalry )
		{
			var globalSDConfig = Simulation.GlobalSettings;
			
			if ( Unit.IsCavalry && enemyIsCavalry )
				return globalSDConfig.CavalryMeleeFightDistance;
			else
				return globalSDConfig.SoldierMeleeFightDistance;
		}
		
		/// <summary>
		/// Books slots on both soldiers at once so each one knows the other. A free enemy is also
		/// pointed back at this soldier, and UpdateStateMeleeWait then sends it to MeleeMove so
		/// both close in.
		/// </summary>
		public void ClaimMeleeTarget ( int mySlotIndex, SoldierModel enemy, int enemySlotIndex )
		{
			SetSlot ( enemy, mySlotIndex );
			enemy.SetSlot ( this, enemySlotIndex );
			
			CurrentState.MeleeMoveTarget = enemy;
			
			if ( enemy.MeleeFight == null && enemy.CurrentState.MeleeMoveTarget == null )
				enemy.CurrentState.MeleeMoveTarget = this;   // highjack enemy for local sake too
		}
		
		private void StartStateMeleeMove()
		{
			CurrentState.TargetMoveSpeed = Simulation.GlobalSettings.SoldierRunSpeed;
			CurrentState.MeleeMoveTurning = false;
			CurrentState.MeleeFightSlotsRotation = CurrentState.Rotation;
			CurrentState.TargetRadius = Fixed32.Zero;

			var target = CurrentState.MeleeMoveTarget;
			
			if ( target != null )
				CurrentState.MeleeMoveGoalPosition = target.CurrentState.Position;
		}
		
		/// <summary>
		/// Runs toward the slot the target holds for this soldier, or toward a fight-distance point
		/// when the target is infantry that is also running. It gives up to MeleeWait on regroup, a
		/// slot change, unit melee wait, or a lost target (after slowing to 0.1). A goal outside
		/// the front sector means stopping and turning first; within 0.1 it enters MeleeFight.
		/// </summary>
		private void UpdateStateMeleeMove ( Fixed32 deltaTime )
		{
			// The slot ring follows the facing while running, so soldiers heading for a slot on
			// this one see that slot move as it turns.
			CurrentState.MeleeFightSlotsRotation = CurrentState.Rotation;
			
			if ( ExecutingAction )
				return;
			
			if ( CurrentState.MeleeMoveTurning )
			{
				// After a turn animation, cavalry move occupants into the nearest free slots.
				if ( Unit.IsCavalry )
					UpdateBestMeleeFightSlots();
				
				CurrentState.MeleeMoveTurning = false;
			}
			
			if ( Unit.IsRegrouping || CurrentState.InSlotChange )
			{
				ReleaseMeleeTarget ( true );
				ChangeState ( StateType.MeleeWait );
				return;
			}
			
			if ( Unit.IsMeleeWaiting )
			{
				ChangeState ( StateType.MeleeWait );

				return;
			}
			
			var target = CurrentState.MeleeMoveTarget;
			
			if ( target == null || !target.IsAlive || !CanMeleeFightEnemy ( target ) )
			{
				CurrentState.TargetMoveSpeed = Fixed32.Zero;
				
				if ( CurrentState.MoveSpeed <= Fixed32.OneTenth )
				{
					ReleaseMeleeTarget ( true );
					ChangeState ( StateType.MeleeWait );
				}
				else
					MovePosition ( deltaTime * CurrentState.MoveSpeed );
				
				return;
			}
			
			var target2d = ( target.CurrentState.State == StateType.MeleeMove && !target.Unit.IsCavalry ) ? target.GetPositionAtFightDistance ( this ) : target.GetMeleeSlotPosition ( this );
			
			var distanceToMove = deltaTime * CurrentState.MoveSpeed;
			
			if ( Unit.IsCavalry )
			{
				// check if it will collide with any of it's friends
				
				Fixed32 minDistanceSquared;
				int targeterCount;
				var nearestTargeterFriend = GetNearestTargeter ( out minDistanceSquared, out targeterCount );
				
				if ( nearestTargeterFriend != null && minDistanceSquared < Fixed32.Four )
				{
					// compare IDs
					
					if ( !nearestTargeterFriend.Unit.IsCavalry || targeterCount > 1 || nearestTargeterFriend.ID > ID )
					{
						CurrentState.TargetMoveSpeed = Fixed32.Zero;
						CurrentState.DeltaRotation = Fixed32.Zero;
						MovePosition ( distanceToMove );

						return;
					}
				}
			}

			var distanceToSlot = ( target2d - CurrentState.Position ).Magnitude;

			if ( distanceToSlot > Fixed32.Half && GetTargetQuadrant ( target2d ) != QuadrantType.Front )
			{
				// slot is behind, needs to face towards the enemy first
				
				CurrentState.TargetMoveSpeed = Fixed32.Zero;
				
				if ( CurrentState.MoveSpeed <= Fixed32.OneTenth )
				{
					TurnToFacePosition ( target2d );
					CurrentState.MeleeMoveTurning = true;
				}
				else
					MovePosition ( distanceToMove );
			}
			else
			{
				if ( distanceToSlot < Fixed32.OneTenth )
				{
					// arrived
					
					// during cav melee, if the soldier moves into an already occupied slot, then we have an invalid configuration. so find this and remove it
					
					if ( Unit.IsCavalry && target.Unit.IsCavalry )
					{
						// If the target reached a different slot than the one booked, the two
						// entries are swapped so the array matches where the target actually is.
						var expectedSlotIndex = GetMeleeSlotIndex ( target );
						var slotIndex = GetClosestMeleeSlotIndex ( target );
						
						if ( expectedSlotIndex != slotIndex )
						{
							var oldSoldier = CurrentState.MeleeFightSlots[slotIndex];
							
							CurrentState.MeleeFightSlots[slotIndex] = target;
							CurrentState.MeleeFightSlots[expectedSlotIndex] = oldSoldier;
						}
						
						// if target behind, turn to face front
						
						var quadrant = GetTargetQuadrant ( target );

						// Cavalry fight side-on. A target ahead or behind triggers a 90 degree
						// turn with the leftover folded in, and the fight starts on a later step:
						// a target 20 degrees to the right gives a left turn of -70, which leaves
						// it on the right side.
						if ( quadrant == QuadrantType.Front || quadrant == QuadrantType.Back )
						{
							// face directly forwards or backwards, face in closest direction
							
							CurrentState.DeltaRotation = Fixed32.Zero;  // must reset this before calling GetTargetQuadrantAngle
							
							var deltaAngle = GetTargetQuadrantAngle ( target );
							var action = deltaAngle > Fixed32.Zero ? BattleAnimCategoryType.LocomoTurnLeft90 : BattleAnimCategoryType.LocomoTurnRight90;
							var delta = deltaAngle > Fixed32.Zero ? -Fixed32.Ninety + deltaAngle : Fixed32.Ninety + deltaAngle;
							
							PlayActionCategory ( action, (int) delta );
							
							return;
						}
					}
					
					if ( Unit.IsCavalry )
					{
						// check that we are not turning towards a slot that has been taken by another soldier, if so attack that target
						
						UpdateBestMeleeFightSlots();
						
						// Faces the first occupied slot's soldier, rotated by that slot's angle,
						// so that soldier ends up at its slot's angle.
						var targetIndex = GetFirstFilledMeleeSlotIndex();
						var target0 = CurrentState.MeleeFightSlots[targetIndex];
						var angle = GetMeleeSlotAngleLocal ( targetIndex );
						var position0 = target0.Position - Position;
						
						position0 = position0.Rotate ( angle ) + Position;
						
						TurnToFacePosition ( position0, true );
						
						// The ring uses the facing after all pending free and animated turns.
						CurrentState.MeleeFightSlotsRotation = CurrentState.Rotation + CurrentState.DeltaRotation + CurrentState.ActionRotationRemaining;
					}
					
					ReleaseMeleeTarget ( false );
					ChangeState ( StateType.MeleeFight, target );
				}
				else
				{
					var distanceToTarget = target2d - CurrentState.Position;
					
					TargetDirection = distanceToTarget;
					// Speed tapers as 6 times the distance plus 0.1, capped at run speed.
					CurrentState.TargetMoveSpeed = Fixed32.Min ( Simulation.GlobalSettings.SoldierRunSpeed, Fixed32.Six * distanceToTarget.Magnitude + Fixed32.OneTenth );
					MovePosition ( distanceToMove );
				}
				
				CurrentState.MeleeMoveGoalPosition = target2d;
			}
		}
		
		private int GetFirstFilledMeleeSlotIndex()
		{
			for ( int i = 0 ; i < MeleeFightSlotCount() ; i++ )
			{
				if ( CurrentState.MeleeFightSlots[i] != null )
					return i;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Moves each occupant to its closest slot when that slot is empty. Only this soldier's
		/// array changes.
		/// </summary>
		private void UpdateBestMeleeFightSlots()
		{
			// if soldier is turning and things are changing, take up a better slot of an empty one is closer
			
			for ( int i = 0 ; i < MeleeFightSlotCount() ; i++ )
			{
				var soldier = CurrentState.MeleeFightSlots[i];
				
				if ( soldier == null )
					continue;
				
				var closestSlot = GetClosestMeleeSlotIndex ( soldier );
				
				if ( closestSlot != i && CurrentState.MeleeFightSlots[closestSlot] == null )
				{
					CurrentState.MeleeFightSlots[i] = null;
					CurrentState.MeleeFightSlots[closestSlot] = soldier;
				}
			}
		}

		/// <summary>
		/// Drops the move target. With clearSlot, both soldiers also free the slots they booked for
		/// each other. The target's own pointer back at this soldier is cleared as well.
		/// </summary>
		private void ReleaseMeleeTarget ( bool clearSlot )
		{
			var target = CurrentState.MeleeMoveTarget;
			
			if ( target != null )
			{
				if ( clearSlot )
				{
					ClearSlot ( target );
					target.ClearSlot ( this );
				}
				
				if ( target.CurrentState.MeleeMoveTarget == this )
					target.CurrentState.MeleeMoveTarget = null;
				
				CurrentState.MeleeMoveTarget = null;
			}
		}
		
		/// <summary>
		/// Frees only the first slot that holds enemy, searching within the slot count for enemy's
		/// type.
		/// </summary>
		private void ClearSlot ( SoldierModel enemy )
		{
			var slots = CurrentState.MeleeFightSlots;
			
			for ( int i = 0 ; i < MeleeFightSlotCount ( enemy ) ; i++ )
			{
				if ( slots[i] == enemy )
				{
					slots[i] = null;
					break;
				}
			}
		}
		
		private void ClearAllMeleeFightSlots()
		{
			var slots = CurrentState.MeleeFightSlots;
			
			for ( int i = 0 ; i < MeleeFightSlotCount() ; i++ )
			{
				if ( slots[i] != null )
				{
					slots[i].ClearSlot ( this );
					slots[i] = null;
				}
			}
		}
		
		private void SetSlot ( SoldierModel enemy, int slotIndex )
		{
			var slots = CurrentState.MeleeFightSlots;
			
			slots[slotIndex] = enemy;
		}
		
		public Vector2D GetMeleeSlotPosition ( int slotIndex )
		{
			return CurrentState.Position + GetMeleeSlotOffset ( slotIndex );
		}
		
		/// <summary>
		/// Places the slot at melee distance along the slot angle plus the ring rotation, using the
		/// negated-angle convention of Direction. The cavalry distance applies only when both this
		/// unit and its current enemy are cavalry.
		/// </summary>
		private Vector2D GetMeleeSlotOffset ( int slotIndex )
		{
			var angle = GetMeleeSlotAngleLocal ( slotIndex );
			var distance = MeleeFightDistance ( Unit.CurrentState.Enemy != null && Unit.CurrentState.Enemy.IsCavalry );
			var offset = distance * new Vector2D ( - angle - CurrentState.MeleeFightSlotsRotation );
			
			return offset;
		}
		
		/// <summary>
		/// Cavalry against cavalry use slots at -90 and 90. Cavalry against infantry use two
		/// configured angles, mirrored to give four slots in the order -slot2, -slot1, slot1,
		/// slot2. Infantry spread slots evenly, so with 4 slots index 1 sits at 90 and index 3 at
		/// 270.
		/// </summary>
		private Fixed32 GetMeleeSlotAngleLocal ( int slotIndex )
		{
			if ( Unit.IsCavalry )
			{
				var angle = Fixed32.Zero;
				
				if ( Unit.CurrentState.Enemy != null && Unit.CurrentState.Enemy.IsCavalry )
				{
					angle = slotIndex == 0 ? -Fixed32.Ninety : Fixed32.Ninety;
				}
				else
				{
					var globalSDConfig = Simulation.GlobalSettings;

					switch ( slotIndex )
					{
					case 0:
						angle = (Fixed32) (-globalSDConfig.CavalryMeleeSlot2Angle);
						break;
					case 1:
						angle = (Fixed32) (-globalSDConfig.CavalryMeleeSlot1Angle);
						break;
					case 2:
						angle = (Fixed32) globalSDConfig.CavalryMeleeSlot1Angle;
						break;
					case 3:
						angle = (Fixed32) globalSDConfig.CavalryMeleeSlot2Angle;
						break;
					}
				}
				
				return angle;
			}
			
			return Fixed32.Rad2Deg * Fixed32.TwoPI * slotIndex / MeleeFightSlotCount();
		}
		
		private int GetMeleeSlotIndex ( SoldierModel enemy )
		{
			for ( int i = 0 ; i < MeleeFightSlotCount ( enemy ) ; i++ )
			{
				if ( enemy == CurrentState.MeleeFightSlots[i] )
					return i;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Ties keep the lower index, and index 0 is returned when no slot is in range.
		/// </summary>
		private int GetClosestMeleeSlotIndex ( SoldierModel enemy )
		{
			var minDistance = (Fixed32) 9999;
			var minIndex = 0;
			
			for ( int i = 0 ; i < MeleeFightSlotCount ( enemy ) ; i++ )
			{
				var slotPosition = GetMeleeSlotPosition ( i );
				var distance = ( slotPosition - enemy.Position ).MagnitudeSquared;
				
				if ( distance < minDistance )
				{
					minDistance = distance;
					minIndex = i;
				}
			}
			
			return minIndex;
		}
		
		/// <summary>
		/// Counts the slot occupants that are in MeleeMove toward this soldier and returns the
		/// closest one with its distance, or null and 9999 when there are none.
		/// </summary>
		private SoldierModel GetNearestTargeter ( out Fixed32 minDistSquared, out int targeterCount )
		{
			targeterCount = 0;
			minDistSquared = (Fixed32) 9999;
			
			SoldierModel nearest = null;
			
			for ( int i = 0 ; i < MeleeFightSlotCount() ; i++ )
			{
				var slot = CurrentState.MeleeFightSlots[i];
				
				if ( slot == null || slot.CurrentState.State != StateType.MeleeMove || slot.CurrentState.MeleeMoveTarget != this )
					continue;
				
				targeterCount++;
				
				var distance = (slot.CurrentState.Position - CurrentState.Position).Magnitude;
				
				if ( distance < minDistSquared )
				{
					minDistSquared = distance;
					nearest = slot;
				}
			}
			
			return nearest;
		}
		
		/// <summary>
		/// For a ranged unit held near melee: after any action and slot change, keeps turning with
		/// step animations toward the range enemy, or toward the unit's forward direction when
		/// there is no range enemy. Returns to MeleeWait when the unit stops melee ranging.
		/// </summary>
		private void UpdateStateMeleeRange ( Fixed32 deltaTime )
		{
			if ( ExecutingAction )
				return;

			if ( CurrentState.InSlotChange )
			{
				UpdateSlotChange ( deltaTime );
				return;
			}
			
			if ( !Unit.IsMeleeRanging )
			{
				ChangeState ( StateType.MeleeWait );
				return;
			}
			
			if ( Unit.CurrentState.RangeEnemy != null )
			{
				// Offsets the enemy centre by this soldier's offset from its own unit centre, so
				// each soldier aims along a parallel line instead of at one shared point.
				TryNonMeleeStepRotation ( Unit.CurrentState.RangeEnemy.AliveCentrePosition + Position - Unit.AliveCentrePosition );
			}
			else if ( Unit.CurrentState.RangeEnemy == null )
			{
				TryNonMeleeStepRotation ( Position + Unit.ForwardDirection );
			}
		}
		
		/// <summary>
		/// Stops the soldier and fixes the ring. Setting TargetRotation to the current rotation
		/// leaves a DeltaRotation equal to minus any animation turn still pending.
		/// </summary>
		private void StartStateMeleeWait()
		{
			CurrentState.TargetMoveSpeed = Fixed32.Zero;
			CurrentState.MeleeFightSlotsRotation = CurrentState.Rotation;
			TargetRotation = CurrentState.Rotation;
		}
		
		/// <summary>
		/// Unless walking to a new slot, follows the unit's mode to Unit or MeleeRange and holds
		/// while the unit melee-waits or taunts. After that, including during a slot change, a
		/// booked move target sends it to MeleeMove; with no target it is nudged out of overlapping
		/// melee fights.
		/// </summary>
		private void UpdateStateMeleeWait ( Fixed32 deltaTime )
		{
			CurrentState.MeleeFightSlotsRotation = CurrentState.Rotation;
			
			if ( CurrentState.InSlotChange )
			{
				UpdateSlotChange ( deltaTime );
			}
			else
			{
				if ( Unit.IsWaiting )
				{
					ChangeState ( StateType.Unit );
					return;
				}
				
				if ( Unit.IsMeleeRanging )
				{
					ChangeState ( StateType.MeleeRange );
					return;
				}
				
				if ( Unit.IsMeleeWaiting || Unit.IsMeleeTaunting )
					return;
			}
			
			if ( CurrentState.MeleeMoveTarget != null )
			{
				ChangeState ( StateType.MeleeMove );
			}
			else
			{
				ResolveCollisions ( Unit.Army.Battlefield.MeleeFights );
			}
		}

		/// <summary>
		/// While the unit waits or marches, continues any slot change and otherwise moves with the
		/// unit. When the unit does neither, it goes to Charge, or to MeleeMove if the unit is
		/// taunted.
		/// </summary>
		private void UpdateStateUnit ( Fixed32 deltaTime )
		{
			var unit = Unit;
			
			if ( !unit.IsWaiting && !unit.IsMarching )
			{
				CurrentState.StartWalkDelay = Fixed32.Zero;
				ChangeState ( Unit.IsTaunted ? StateType.MeleeMove : StateType.Charge );
				return;
			}
			
			if ( CurrentState.InSlotChange )
			{
				UpdateSlotChange ( deltaTime );
				return;
			}

			// When the unit starts moving while this soldier is still, a random delay of 0.01 to
			// 0.5 is drawn first and then waited out before the soldier follows.
			if ( CurrentState.TargetMoveSpeed <= Fixed32.Zero && unit.CurrentState.MoveSpeed > Fixed32.Zero )
			{
				// To fix startup when regrouping, wait a short random time to let a line form
				
				if ( CurrentState.StartWalkDelay > Fixed32.Zero )
				{
					CurrentState.StartWalkDelay -= deltaTime;

					if ( CurrentState.StartWalkDelay > Fixed32.Zero )
						return;
					
					CurrentState.StartWalkDelay = Fixed32.Zero;
				}
				else
				{
					CurrentState.StartWalkDelay = Simulation.Random.Next ( Fixed32.OneHundreth, Fixed32.Half );
					return;
				}
			}
			
			CurrentState.TargetMoveSpeed = unit.CurrentState.MoveSpeed;

			// Moves along the soldier's own facing at its eased speed, not toward its slot.
			CurrentState.Position += CurrentState.Direction * CurrentState.MoveSpeed * deltaTime;
		}
		
		#endregion
	}
}
