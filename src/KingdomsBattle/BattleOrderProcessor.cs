/*
 * Turns text orders issued by either side into actions on a battlefield model. ExecuteOrder splits
 * an order on spaces, parses the first word as an order type, and hands the remaining words,
 * starting at index 1, to the handler for that type. Each handler parses its arguments and looks
 * up units or artillery by id. It then acts only when the object exists, belongs to the issuing
 * side where that is checked, and passes the object's own capability test. Two order types take
 * effect only when the processor was built for a tutorial battle.
 */
using System;

namespace KingdomsBattle
{
  /// <summary>
  /// Pairs an order's text with the side that issued it and a time stamp.
  /// </summary>
  public class BattleOrder
  {
    public bool LeftSide;
    public int TimeStamp;
    public string Description;
  }

  public class BattleOrderProcessor
  {
    public BattleOrderProcessor( BattlefieldModel battlefield, bool isTutorialBattle )
    {
      m_battlefield = battlefield;
      m_isTutorialBattle = isTutorialBattle;
    }

    public void ExecuteOrder( string orderDescription, bool leftSide )
    {
      var side = (leftSide ? SideType.Left : SideType.Right);
      var words = orderDescription.Split(' ');
      
      if( words.Length == 1 ) return; //end of frame marker

      // Any exception while parsing or executing, such as an unknown type name, a missing argument
      // or a non-numeric id, is caught below. The order is then dropped silently and the caller is
      // not interrupted.
      try {
        var type = (BattleOrderType)System.Enum.Parse( typeof(BattleOrderType), words[0] );
        switch (type) {
          case BattleOrderType.Power:       ExecutePowerOrder(words, 1, side); break;
          case BattleOrderType.RangeAttack: ExecuteRangeAttackOrder(words, 1, side); break;
          case BattleOrderType.Taunt:       ExecuteTauntOrder(words, 1, side); break;
          case BattleOrderType.ChangeSlot:  ExecuteChangeSlotOrder(words, 1, side); break;
          case BattleOrderType.ChargeBoost: ExecuteChargeBoostOrder(words, 1, side); break;
          case BattleOrderType.FireArtillery: ExecuteFireArtilleryOrder(words, 1, side); break;
					case BattleOrderType.ArmiesWaitTime: ExecuteArmiesWaitTimeOrder(words, 1); break;					
					case BattleOrderType.EnableAIPlayers: ExecuteEnableAIPlayersOrder(words, 1); break;
          case BattleOrderType.StartActiveSkill: ExecuteStartActiveSkillOrder(words, 1, side); break;
          default: break; // Not handled
        }
      }
      catch(System.Exception /* unexpectedException */) {
      }
    }

    private void ExecuteArmiesWaitTimeOrder( string[] words, int startIndex)
    {
			// Wait-time and AI-toggle orders are ignored outside tutorial battles, whichever side
			// sends them.
			if (m_isTutorialBattle)
			{
				var newWaitTime = Fixed32.Deserialize(words[startIndex]);
				m_battlefield.SetArmyWaitTime(newWaitTime);
			}
    }
		
		private void ExecuteEnableAIPlayersOrder( string[] words, int startIndex)
		{
			if (m_isTutorialBattle)
			{
				var isAIEnabled = bool.Parse(words[startIndex]);
				m_battlefield.Simulation.EnableAIPlayers = isAIEnabled;
			}
		}

    private void ExecuteStartActiveSkillOrder( string[] words, int startIndex, SideType issuedSide)
    {
      // The unit is looked up only in the issuing side's army, so unlike the other unit orders no
      // separate side check is made.
      var army = (issuedSide == SideType.Left ? m_battlefield.LeftArmy : m_battlefield.RightArmy);
      var unitId = int.Parse( words[startIndex] );
      var unit = army.GetUnit(unitId);
      if (unit != null && unit.IsAlive)
      {
        unit.TryStartActiveSkill();
      }
    }

    private void ExecutePowerOrder( string[] words, int startIndex, SideType issuedSide)
    {
      var army = (issuedSide == SideType.Left ? m_battlefield.LeftArmy : m_battlefield.RightArmy);
      // The power arrives as its numeric enum value. A power the army does not have ends the
      // order.
      var powerType = (PowerType) int.Parse( words[startIndex++] );
      
      var power = army.GetPower( powerType );
      if( power == null ) return;

      // With no further word, the power is applied without a target. Otherwise the target is
      // looked up across the whole battlefield, so it may belong to either side, but it must be
      // alive.
      if( startIndex == words.Length ) {
        army.TryApplyPower( powerType, null );
        return;
      }
      
      var unitId = int.Parse( words[startIndex] );
      var unit = m_battlefield.GetUnit(unitId);
      if( unit != null && unit.IsAlive )
      {
        army.TryApplyPower( powerType, unit );
      }
    }

    private void ExecuteFireArtilleryOrder( string[] words, int startIndex, SideType issuedSide)
    {
      var artilleryId = int.Parse( words[startIndex++] );
      var direction = Vector2D.Deserialize( words[startIndex] );
      
      var artillery = m_battlefield.GetArtillery(artilleryId);

			if (artillery != null && issuedSide == artillery.Side && artillery.CanFireNow
      && artillery.Army.ForwardX * direction.x > artillery.Army.ForwardX * artillery.Army.CurrentState.FrontLinePositionX )
			{
        artillery.TryFire(direction);
      }
    }	
    
		private void ExecuteRangeAttackOrder( string[] words, int startIndex, SideType issuedSide)
    {
      var attackerUnitId = int.Parse( words[startIndex++] );
      var targetUnitId =  int.Parse( words[startIndex] );
      
      var attacker = m_battlefield.GetUnit(attackerUnitId);
      var target = m_battlefield.GetUnit(targetUnitId);

      if( attacker == null || issuedSide != attacker.Side ) return;
      // A missing target is allowed and falls through to StopFire with a null enemy; a target
      // that exists must be an enemy this unit can hit right now.
      if( target != null && (issuedSide == target.Side || false == attacker.CanRangeAttackNow || false == attacker.CanRangeTarget(target))) return;

      // The unit action is started before the enemy is set. A null target sets no enemy and stops
      // firing.
      attacker.Army.StartUnitAction( target != null ? UnitActionType.Fire : UnitActionType.StopFire );
      attacker.SetRangeAttackEnemy(target);
    }

    private void ExecuteTauntOrder( string[] words, int startIndex, SideType issuedSide)
    {
      var attackerUnitId = int.Parse( words[startIndex++] );
      var targetUnitId =  int.Parse( words[startIndex] );
      
      var attacker = m_battlefield.GetUnit(attackerUnitId);
      var enemy = m_battlefield.GetUnit(targetUnitId);

			// Both ids must resolve, the taunting unit must belong to the issuer, and the enemy
			// must be on the other side.
			if (attacker != null && enemy != null && issuedSide == attacker.Side && issuedSide != enemy.Side && attacker.CanTaunt(enemy))
			{
			  attacker.Army.StartUnitAction( UnitActionType.Taunt );
        attacker.TauntEnemy(enemy);
      }
    }

    private void ExecuteChangeSlotOrder( string[] words, int startIndex, SideType issuedSide)
    {
      // The words after the type are the unit id, then the row, then the column.
      var attackerUnitId = int.Parse( words[startIndex++] );
      var newRowIndex = int.Parse( words[startIndex++] );
      var newColumnIndex =  int.Parse( words[startIndex] );
      
      var unit = m_battlefield.GetUnit(attackerUnitId);

      if( unit != null && issuedSide == unit.Side && unit.CanChangeSlotTo(newRowIndex, newColumnIndex, false) ) {
        unit.Army.StartUnitAction( UnitActionType.Move );
        unit.ChangeSlot(newRowIndex, newColumnIndex, null);
      }
    }
    
    private void ExecuteChargeBoostOrder( string[] words, int startIndex, SideType issuedSide)
    {
      var attackerUnitId = int.Parse( words[startIndex] );
      
      var unit = m_battlefield.GetUnit(attackerUnitId);
      if( unit != null && issuedSide == unit.Side && unit.CanChargeBoost )
      {
        unit.StartChargeBoost();
      }
    }

    private readonly BattlefieldModel m_battlefield;
    private readonly bool m_isTutorialBattle;
  }
}
