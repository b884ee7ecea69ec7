/*
 * Static formulas turn unit stats, settings tables and active powers or skills into kill chances
 * for charges, artillery, ranged and melee attacks. Range and melee chances are built in whole
 * percents and divided by 100 only at the end.
 */
using System;

namespace KingdomsBattle
{

public static class KillChances
{
  /// <summary>
  /// Each charge attempt halves the chance: 0.8 with two attempts gives 0.8 / 4 = 0.2, and zero
  /// attempts leave it unchanged.
  /// </summary>
  public static Fixed32 GetChargeKillChance (Fixed32 unitKillChance, int chargeAttemptCount)
  {
    return unitKillChance * Fixed32.Pow (2, -chargeAttemptCount);
  }

  public static Fixed32 GetArtilleryKillChance (BattleSystemSetup settings, ArtilleryModel artillery, SoldierModel defendingSoldier)
  {
    switch (artillery.Type)
    {
    case UnitType.Mangonel:
      {
        // Mangonel hits use the jar armour row, e.g. an armour mod of 30 gives a 0.7 chance;
        // every other engine always kills.
        int armourMod = settings.RangeWeaponAtttackArmourMods[ (int) RangeWeaponType.Jar, (int) defendingSoldier.Unit.Armour];
        Fixed32 chance = Fixed32.One - (Fixed32)armourMod / Fixed32.OneHundred;
        return chance;
      }
    case UnitType.Ballista:
      return Fixed32.One;
    default:
      return Fixed32.One;
    }
  }

  public static Fixed32 GetRangeKillChance (BattleSystemSetup settings, UnitModel attackingUnit, UnitModel defendingUnit, bool scoutPowerActive, bool takeAimPowerActive, bool precisionActive)
  {
    int attackerInspiration = 0;

    // Flaming Arrows adds its percent only for units with a flaming range attack, and the Scout
    // bonus below counts only against the army's scouted unit.
    if (attackingUnit.HasFlamingRangeAttack)
    {
      ConsumableType consType = attackingUnit.Army.Consumable;
      if (consType == ConsumableType.FlamingArrows)
      {
        attackerInspiration += settings.Consumables[(int)consType].Value;
      }
    }

    if (takeAimPowerActive)
    {
      attackerInspiration += attackingUnit.Army.GetPowerValue (attackingUnit.CurrentState.ActivePowerType);
    }

    ArmyModel attackingArmy = attackingUnit.Army;

    if (scoutPowerActive && attackingArmy.CurrentState.ScoutPowerTargetUnit == defendingUnit)
    {
      attackerInspiration += attackingArmy.GetPowerValue (PowerType.Scout);
    }

    int shieldMod = settings.RangeWeaponAtttackShieldMods[ (int) attackingUnit.RangeWeapon, (int) defendingUnit.Shield];
    int armourMod = settings.RangeWeaponAtttackArmourMods[ (int) attackingUnit.RangeWeapon, (int) defendingUnit.Armour];
    // Precision cancels only a positive shield modifier; a negative one still applies.
    if (shieldMod > 0 && precisionActive)
    {
      shieldMod = 0;
    }
    int totalMod = shieldMod + armourMod;

    // Example: attack 60 plus 10 inspiration, with shield 20 and armour 10, gives 70 * 0.7 = 49
    // and so 0.49. The clamp keeps a total modifier above 100 from producing a negative chance.
    Fixed32 chance = (Fixed32) (attackingUnit.RangeAttackValue + attackerInspiration);
    chance *= (Fixed32.OneHundred - totalMod) / Fixed32.OneHundred;

    chance = Fixed32.Clamp (chance, Fixed32.Zero, Fixed32.OneHundred);

    return chance / Fixed32.OneHundred;
  }

  public static Fixed32 GetMeleeKillChance (BattleSystemSetup settings, UnitModel attackingUnit, UnitModel defendingUnit,
      bool attackerSlayThemAllPowerActive, bool skillEnrageActive, bool skillCriticalStrikeActive)
  {
    int attackerInspiration = 0;

    if (attackerSlayThemAllPowerActive)
    {
      attackerInspiration += attackingUnit.ActivePowerValue;
    }

    if (skillEnrageActive)
    {
      int value = attackingUnit.ActiveSkillValue;
      attackerInspiration += value;
    }

    ConsumableType consType = attackingUnit.Army.Consumable;
    if (consType == ConsumableType.FieldBlacksmith)
    {
      attackerInspiration += settings.Consumables[(int)consType].Value;
    }

    int defenderInspiration = 0;
    if (defendingUnit.ActivePowerType == PowerType.SlayThemAll)
    {
      defenderInspiration += defendingUnit.ActivePowerValue;
    }
    if (defendingUnit.ActiveSkillType == SkillType.Saviors && defendingUnit.HasActiveActiveSkill)
    {
      defenderInspiration += defendingUnit.ActiveSkillValue;
    }

    int attackerArmorMod = settings.ContactWeaponAtttackMods[(int)attackingUnit.ContactWeapon, (int)defendingUnit.Armour];
    // Critical Strike drops only a negative weapon-versus-armour modifier, which is added to the
    // attack value rather than applied as a percent.
    if (attackerArmorMod < 0 && skillCriticalStrikeActive)
    {
      attackerArmorMod = 0;
    }

    Fixed32 chance = (Fixed32) (attackingUnit.AttackValue + attackerInspiration + attackerArmorMod);

    int shieldMod = defendingUnit.DefenceValue;
    // Defence plus defender bonuses is a percent cut clamped to 0..100. Example: attack 50 + 10
    // inspiration - 10 armour = 50, and defence 35 leaves 32.5. A melee table value of 100 keeps
    // that, and within the settings' limits the result is 0.325.
    int defenderShieldMod = MathHelpers.Clamp (shieldMod + defenderInspiration, 0, 100);
    chance *= ((Fixed32.OneHundred - defenderShieldMod) / Fixed32.OneHundred);

    chance *= (Fixed32)settings.MeleeDefenceMods[(int)attackingUnit.MeleeType, (int)defendingUnit.MeleeType] / Fixed32.OneHundred;
    chance = Fixed32.Max (chance, (Fixed32)settings.KillChanceMinPercent);
    chance = Fixed32.Min (chance, (Fixed32)settings.KillChanceMaxPercent);

    return chance / Fixed32.OneHundred;
  }
}

} // namespace
