/*
 * Holds the battle and economy balance tables (units per type and tier, combat modifiers, powers,
 * skills, equipment, missions, quests, rewards, honor, outposts, invaders, crafting) and answers
 * rule questions from them, mostly by casting an enum to an array index. The upgrade checks build
 * on GetStatLimit and the experience-cost helpers, and every equipment helper starts from the slot
 * layout made by GetEquipmentTabs. Serialize flattens the object and each nested setup into
 * comma-separated tokens in a fixed order. Deserialize reads them back with one shared index in
 * that same order, so both sides must change together.
 */
using System;
using System.Collections.Generic;
using KingdomsBattle;

/// <summary>
/// Instances start empty and are filled either by Deserialize or by code that assigns the public
/// fields. Most lookups below index these arrays directly with an enum cast and no range check, so
/// each enum-indexed table must hold one entry per enum value, in enum order, before it is queried.
/// </summary>
public class BattleSystemSetup
{
    /// <summary>
    /// TutorialBattleID holds the same text as TutorialEnemyMissionName, and GetBattleType compares
    /// against it before any other rule, so that mission id always resolves to the tutorial battle
    /// type.
    /// </summary>
    public const string TutorialPlayerMissionName = "FTUEPlayerArmy";
    public const string TutorialEnemyMissionName  = "FTUEBanditCamp";
    public const string TutorialBattleID          = "FTUEBanditCamp";

    /// <summary>
    /// The army is a 3 by 3 grid of slots, which makes FullArmySize 9. MissionSetup sizes the first
    /// dimension of its per-slot unit tables from these two values.
    /// </summary>
    public const int ArmySlotCountX           = 3;
    public const int ArmySlotCountY           = 3;
    public const int FullArmySize             = ArmySlotCountX * ArmySlotCountY;
    /// <summary>
    /// Reserve row width; it is not read anywhere else in this class.
    /// </summary>
    public const int ArmyReserveSlotCountX    = 6;
    /// <summary>
    /// ArmyMaxPowerCount sizes the default MissionSetup.Powers array (6 entries).
    /// </summary>
    public const int ArmyMaxPowerCount        = 6;
    /// <summary>
    /// Modulus used by CanUnitUpgradeSkill to find the two skill slots other than the one being
    /// upgraded, so slot indices run 0 to 2.
    /// </summary>
    public const int UnitMaxSkillCount        = 3;
    /// <summary>
    /// Unit rank indices run from 0 to UnitRankCount - 1. CanUnitUpgradeStat reads the limit at
    /// index 2 as the absolute cap, and the heal tables and mission unit tables are sized by this
    /// count.
    /// </summary>
    public const int UnitRankCount            = 3;
    /// <summary>
    /// A skill at rank 3 reports MaxedOut in CanUnitUpgradeSkill. Skill and power ranks are 1-based
    /// in the value tables: rank r reads column r - 1 and rank 0 means nothing learned.
    /// </summary>
    public const int SkillRankCount           = 3;
    public const int PowerRankCount           = 3;
    /// <summary>
    /// Every unit has exactly five equipment slots (tabs), and each tab offers four rows of items
    /// in GetEquipmentRows.
    /// </summary>
    public const int EquipmentTypeCount       = 5;
    public const int EquipmentRowCount        = 4;
    /// <summary>
    /// Rank r expects between 5r and 5r + 4 total stat upgrades before moving up.
    /// MinimumStatBeforeUpgradingRank reports how many are still missing to reach 5(r + 1).
    /// </summary>
    public const int MinimumStatUpgradesPerRank = 5;
    public const int PlayerMaxPowerCount      = 3;
    public const int MinimumSoldierUnitCountForBattle = 5;
    /// <summary>
    /// These three counts size the default arrays of CraftingSetup and its CraftingChances entries.
    /// </summary>
    public const int CraftingStageCount       = 5;
    public const int CraftingTypeCount        = 4;
    /// <summary>
    /// CraftResultBoundaries gets BuildingTierCount entries (3) and CraftingChanceValues gets one
    /// fewer (2).
    /// </summary>
    public const int BuildingTierCount        = 3;

    /// <summary>
    /// Token separator for the text format. Nested setup classes use it too, which works because
    /// nested types can see private members of the enclosing class.
    /// </summary>
    private const string Comma = ",";
    public int CavalryDeflectRangeAttackChancePercent;
    public int KillChanceMinPercent;
    public int KillChanceMaxPercent;
    /// <summary>
    /// Indexed as [(int)UnitType, tier] through GetUnitSetup. Many helpers read tier 0 only, so
    /// that column must be filled for every unit type they are asked about.
    /// </summary>
    public BattleSystemSetup.UnitSetup[,] Units = null;
    /// <summary>
    /// Combat modifier grids. In this class they are only carried through Serialize and
    /// Deserialize, each written as its two dimension lengths followed by its cells.
    /// </summary>
    public int[,] MeleeDefenceMods = null;
    public int[,] ContactWeaponAtttackMods = null;
    public int[,] RangeWeaponAtttackArmourMods = null;
    public int[,] RangeWeaponAtttackShieldMods = null;
    /// <summary>
    /// Miss chance percent per ArmourType, turned into a fraction by GetAttackMissChance.
    /// </summary>
    public int[] AttackMissChances = null;
    /// <summary>
    /// A power's position in this array is its PowerType value. Each entry's Index is a second
    /// number that GetPowerType maps back to that position.
    /// </summary>
    public BattleSystemSetup.PowerSetup[] Powers = null;
    /// <summary>
    /// Indexed by ConsumableType in GetConsumableCost.
    /// </summary>
    public BattleSystemSetup.ConsumableSetup[] Consumables = null;
    /// <summary>
    /// Indexed by GoldCostType in GetGoldCost.
    /// </summary>
    public int[] GoldCosts;
    public int[] ExperiencePoints;
    /// <summary>
    /// Indexed by UnitActionType in GetUnitActionRechargeTime.
    /// </summary>
    public int[] UnitActionRechargeTimes;
    /// <summary>
    /// Starts as a default RewardSetup with 30 army-rank rows. Deserialize replaces it with
    /// whatever the stream holds, which can be null when an "x" marker was written.
    /// </summary>
    public RewardSetup RewardTable = new RewardSetup();
    public int MilitaryAdvisorPercent;
    /// <summary>
    /// Ordered bands that GetStatLimit searches. The charge set applies only to the Charge stat and
    /// the other set to every other stat.
    /// </summary>
    public StatLimitSetup[] NonchargeStatLimits = null;
    public StatLimitSetup[] ChargeStatLimits = null;
    /// <summary>
    /// Both tables are indexed [(int)SkillType, rank - 1].
    /// </summary>
    public int[,] SkillValues = null;
    public int[,] SkillDurations = null;
    public int StatExperienceCost;
    /// <summary>
    /// Read at rank index + 1 by GetUpgradeRankExperienceCost, so entry 0 is not used by that
    /// lookup.
    /// </summary>
    public int[] RankExperienceCost;
    /// <summary>
    /// Indexed by a unit's total skill rank across its three slots.
    /// </summary>
    public int[] SkillExperienceCosts;
    public int FriendPurchasePercentage;
    public BattleSystemSetup.ShopPackageSetup[] ShopPackages;
    /// <summary>
    /// Gold per leaderboard position; positions past the end earn nothing in
    /// HOTDPositionGoldReward.
    /// </summary>
    public int[] HOTDGoldRewards;
    /// <summary>
    /// Indexed by EquipmentItemType; a null entry reads as 0 cost and 0 value.
    /// </summary>
    public EquipmentSetup[] Equipments;

    /// <summary>
    /// Name lookups search Missions before SpecialMissions. Index lookups, difficulty lists and
    /// IsPlayableMission look only at Missions.
    /// </summary>
    public MissionSetup[]      Missions = null;
    public MissionSetup[]      SpecialMissions = null;
    /// <summary>
    /// A battle id found in any quest's mission list makes GetBattleType answer Quest.
    /// </summary>
    public QuestSetup[]        Quests = null;
    public int[]               PVPSilverRewards;
    /// <summary>
    /// Starts as a default HealSetup; Deserialize overwrites it in the same way as RewardTable.
    /// </summary>
    public HealSetup           HealSettings = new HealSetup();
    public SeasonModifiersSetup SeasonModifiers;
    public int                 ExperienceCap;
    /// <summary>
    /// Summed by CalcHonorRewardForGameAction for every game action that is neither a battle result
    /// nor a prey-tracking action.
    /// </summary>
    public HonorObjective[]    HonorObjectives;
    /// <summary>
    /// Ordered by level. The realm quest reward is a share of the RequiredHonor gap between two
    /// consecutive entries.
    /// </summary>
    public HonorLevelReward[]  HonorLevelRewards;
    /// <summary>
    /// Percent of battle experience converted to honor, one ratio for duels and one for other
    /// battles.
    /// </summary>
    public int                 PVPExpToHonorRatioPercent;
    public int                 PVEExpToHonorRatioPercent;
    /// <summary>
    /// Share of the level honor gap paid for tier 1, 2 and 3 realm quests; tier digits above 3 also
    /// use the tier 3 share.
    /// </summary>
    public int                 Tier1QuestLevelDeltaHonorPercent;
    public int                 Tier2QuestLevelDeltaHonorPercent;
    public int                 Tier3QuestLevelDeltaHonorPercent;
    /// <summary>
    /// Searched linearly by master type or by effect type; both lookups return the first match.
    /// </summary>
    public MasterDetails[]     MasterTypeDetails;
    public int[]               GoldAwardedToPlayers;
    public OutpostSetup        OutpostSettings;
    /// <summary>
    /// Holds the region invader and raider battle ids that GetBattleType checks.
    /// </summary>
    public InvadersSetup       InvadersSettings;
    public CraftingSetup       CraftingSettings;
    public DailyRewardSetup[]  DailyRewardSettings;
    public int[]               MetricSamplingRates;

    /// <summary>
    /// Indexed by AdvisorEffectType; the None effect never reaches this table.
    /// </summary>
    public int[] AdvisorEffectPercentages;
    public int[] AdvisorDurations;

    /// <summary>
    /// Leaves every table at its field initializer: null for most arrays, and default instances for
    /// RewardTable and HealSettings.
    /// </summary>
    public BattleSystemSetup()
    {
    }

    /// <summary>
    /// Returns the gold reward for a leaderboard position, or 0 for a position beyond the table.
    /// For example, with rewards {500, 300, 100}, position 1 gives 300 and position 3 gives 0.
    /// </summary>
    public int HOTDPositionGoldReward(int position)
    {
        return HOTDGoldRewards.Length > position ? HOTDGoldRewards[position] : 0;
    }

    /// <summary>
    /// First blood applies only to hostile battles that have a real, non-tutorial battle type and a
    /// difficulty of Easy or any value declared after Easy in DifficultyType, since the test
    /// compares enum order.
    /// </summary>
    public static bool CanApplyFirstBloodToBattle(BattleType battleType, DifficultyType difficulty, bool friendly)
    {
        return !friendly && battleType != BattleType.None && battleType != BattleType.Tutorial && difficulty >= DifficultyType.Easy;
    }

    /// <summary>
    /// The None effect short-circuits to 0 without touching the table. Any other effect reads the
    /// table at its enum value.
    /// </summary>
    public int GetAdvisorEffectPercent(AdvisorEffectType effectType)
    {
        if (effectType == AdvisorEffectType.None)
            return 0;
        return AdvisorEffectPercentages[(int)effectType];
    }

    /// <summary>
    /// Always reads the tier 0 setup, so the soldier grid depends only on unit type and rank.
    /// GetSoldierCount then adds the rank to the row count for non-militia units.
    /// </summary>
    public void GetUnitSoldierCount(UnitType type, int rank, out int countX, out int countY)
    {
        GetUnitSetup(type, 0).GetSoldierCount(rank, out countX, out countY);
    }

    /// <summary>
    /// Returns the first master whose effect matches and throws ArgumentOutOfRangeException when
    /// none does. GetPowerValue relies on this, so a Reinforce bonus request needs such a master to
    /// be configured.
    /// </summary>
    public MasterDetails GetMasterDetailsByEffect(MasterEffectType effectType)
    {
        foreach (var details in MasterTypeDetails)
        {
            if (details.EffectType == effectType)
            {
                return details;
            }
        }

        throw new ArgumentOutOfRangeException("GetMasterDetailsByEffect " + effectType + " not found!");
    }

    /// <summary>
    /// Same linear search keyed by master type; a missing type throws rather than returning null.
    /// </summary>
    public MasterDetails GetMasterDetailsByType(MasterType masterType)
    {
        foreach (var details in MasterTypeDetails)
        {
            if (details.MasterType == masterType)
            {
                return details;
            }
        }

        throw new ArgumentOutOfRangeException(masterType + " not found in m_masterTypeDetails");
    }

    /// <summary>
    /// Labels not starting with the realm prefix earn nothing. For the rest, the quest level
    /// follows the prefix and the tier is the label's final character. The reward is a
    /// tier-dependent share of the honor needed to go from that level's reward entry to the
    /// previous one.
    /// </summary>
    public int CalcHonorRewardForRealmQuest(string questNameLabel)
    {
        if (!questNameLabel.StartsWith("Realm_Level"))
            return 0;

        // int.TryParse writes 0 here on every failed attempt. If no width parses, the level stays
        // 0, nextLevelIndex becomes -1 and the method returns 0.
        int levelForQuest = 0;
        int postFixPos = "Realm_Level".Length;
        // Tries the three characters after the prefix, then two, then one, and keeps the first
        // that parses. For "Realm_Level7_3", "7_3" and "7_" fail and "7" gives level 7. The label
        // needs at least three characters after the prefix because the first attempt takes three.
        for (int i = 3; i > 0; i--)
        {
            string levelNumStr = questNameLabel.Substring(postFixPos, i);
            if (int.TryParse(levelNumStr, out levelForQuest))
                break;
        }

        // The tier must be a single digit at the very end of the label. In the example above it is
        // 3.
        int tier = int.Parse(questNameLabel[questNameLabel.Length - 1].ToString());
        int honorReward = 0;
        // Level 7 maps to index 6. The gap below is HonorLevelRewards[7].RequiredHonor minus
        // HonorLevelRewards[6].RequiredHonor, so the table needs an entry one past the quest
        // level.
        int nextLevelIndex = levelForQuest - 1;
        if (nextLevelIndex >= 0)
        {
            int honorDelta = HonorLevelRewards[nextLevelIndex + 1].RequiredHonor - HonorLevelRewards[nextLevelIndex].RequiredHonor;
            int tierIndex = tier - 1;
            // Tier 3 or higher uses the tier 3 share, tier 2 uses tier 2, and anything lower,
            // including a final digit of 0, uses tier 1.
            int deltaHonorPercentage = tierIndex >= 2 ? Tier3QuestLevelDeltaHonorPercent : (tierIndex >= 1 ? Tier2QuestLevelDeltaHonorPercent : Tier1QuestLevelDeltaHonorPercent);
            // The float product is truncated toward zero. With a gap of 400 honor and a 25 percent
            // share, the reward is 100.
            honorReward = (int) (deltaHonorPercentage / 100.0f * honorDelta);
        }

        return honorReward;
    }

    /// <summary>
    /// Exactly one rule applies per action: battle results convert experience, prey tracking may
    /// give a flat bonus, and every other action is offered to each configured honor objective.
    /// </summary>
    public int CalcHonorRewardForGameAction(KingdomsRealm.RealmState realmState, GameAction gameAction)
    {
        int honorReward = 0;

        if (gameAction is GameActionBattleResult)
        {
            var battleAction = (gameAction as GameActionBattleResult);
            // Duels use the PVP ratio and all other battles the PVE ratio, both stored as whole
            // percents.
            float honorRatio = (battleAction.BattleInfo.WasDuelBattle ? PVPExpToHonorRatioPercent : PVEExpToHonorRatioPercent) / 100.0f;
            // Rounded up, so any fraction earns a full point. At a 50 percent ratio, 250
            // experience gives 125 honor and 251 gives 126.
            honorReward = (int) Math.Ceiling(battleAction.BattleInfo.Experience * honorRatio);
        }
        else if (gameAction is GameActionHuntingPreyTracked)
        {
            // Master details are looked up through the realm state's own settings, not through
            // this instance. A master type missing from those settings throws.
            foreach (var masterPair in realmState.AssignedMasters)
            {
                var details = realmState.BattleSystemSettings.GetMasterDetailsByType(masterPair.Key);
                if (details.EffectType == MasterEffectType.HonourGainForFastAnimalTracking)
                {
                    // Qualifies when the prey was tracked in no more attempts than the master's
                    // effect value. With an effect value of 3, three attempts earn the bonus and
                    // four do not.
                    if ((gameAction as GameActionHuntingPreyTracked).TrackAttempts <= details.EffectValue)
                    {
                        // A flat 100 honor, paid once however many qualifying masters are
                        // assigned; the break stops at the first one.
                        honorReward = 100;
                        break;
                    }
                }
            }
        }
        else
        {
            // Each objective returns 0 for actions it does not care about, so the sum equals the
            // honor from matching objectives. An objective type that HandleGameAction does not
            // list throws from there.
            foreach (var objective in HonorObjectives)
            {
                honorReward += objective.HandleGameAction(gameAction);
            }
        }
        
        return honorReward;
    }

    /// <summary>
    /// Direct enum-indexed read; GoldCosts must follow GoldCostType order.
    /// </summary>
    public int GetGoldCost(GoldCostType costType)
    {
        return GoldCosts[(int)costType];
    }

    public int GetUnitActionRechargeTime(KingdomsBattle.UnitActionType unitAction)
    {
        return UnitActionRechargeTimes[(int)unitAction];
    }

    /// <summary>
    /// Converts the stored whole percent to a Fixed32 fraction; a stored 25 yields 0.25.
    /// </summary>
    public Fixed32 GetAttackMissChance(ArmourType enemyArmour)
    {
        return AttackMissChances[(int)enemyArmour] / Fixed32.OneHundred;
    }

    /// <summary>
    /// Base stat of the unit's type and tier plus the unit's own attack buff total. The three
    /// methods below follow the same pattern for defence, charge and range attack.
    /// </summary>
    public int GetFinalAttackValue(MilitaryConfig.Unit unit)
    {
        var setup = GetUnitSetup(unit.Type, unit.TierIndex);
        return setup.Attack + unit.AttackBuffTotal;
    }

    public int GetFinalDefenceValue(MilitaryConfig.Unit unit)
    {
        var setup = GetUnitSetup(unit.Type, unit.TierIndex);
        return setup.Defence + unit.DefenceBuffTotal;
    }

    public int GetFinalChargeValue(MilitaryConfig.Unit unit)
    {
        var setup = GetUnitSetup(unit.Type, unit.TierIndex);
        return setup.Charge + unit.ChargeBuffTotal;
    }

    public int GetFinalRangeAttackValue(MilitaryConfig.Unit unit)
    {
        var setup = GetUnitSetup(unit.Type, unit.TierIndex);
        return setup.RangeAttack + unit.RangeAttackBuffTotal;
    }

    /// <summary>
    /// The cost to leave rank index r is stored at r + 1. Upgrading from rank 0 costs
    /// RankExperienceCost[1].
    /// </summary>
    public int GetUpgradeRankExperienceCost(int unitRankIndex)
    {
        return RankExperienceCost[unitRankIndex + 1];
    }

    /// <summary>
    /// Each further upgrade of a stat costs one more multiple of StatExperienceCost. At a base of
    /// 50, a stat already upgraded twice costs 150 to raise again.
    /// </summary>
    public int GetUpgradeStatExperienceCost(MilitaryConfig.Unit unit, StatType type)
    {
        switch (type)
        {
            case StatType.Attack: return StatExperienceCost * (unit.AttackBuffUpgrade + 1);
            case StatType.Defence: return StatExperienceCost * (unit.DefenceBuffUpgrade + 1);
            case StatType.Charge: return StatExperienceCost * (unit.ChargeBuffUpgrade + 1);
            case StatType.RangeAttack: return StatExperienceCost * (unit.RangeAttackBuffUpgrade + 1);
        }
        // Stat types without a case here get -1.
        return -1;
    }

    /// <summary>
    /// The cost depends on the points already spent across all three skill slots, not on which slot
    /// is upgraded next.
    /// </summary>
    public int GetUpgradeSkillExperienceCost(MilitaryConfig.Unit unit)
    {
        int totalRank = 0;
        // Get the total skill rank points
        totalRank += unit.GetSkillRank(0);
        // Slots 1 and 2 are added the same way as slot 0 above; three calls match
        // UnitMaxSkillCount.
        totalRank += unit.GetSkillRank(1);
        totalRank += unit.GetSkillRank(2);

        // With ranks 2, 0 and 0 the total is 2 and the cost is SkillExperienceCosts[2]. Once the
        // total reaches the table length, -1 is returned.
        return totalRank < SkillExperienceCosts.Length ? SkillExperienceCosts[totalRank] : -1;
    }

    /// <summary>
    /// Returns how many more stat upgrades the unit needs before its next rank, or -1 when none are
    /// owed.
    /// </summary>
    public static int MinimumStatBeforeUpgradingRank(MilitaryConfig.Unit unit)
    {
        int totalStats = 0;
        totalStats += unit.AttackBuffUpgrade;
        totalStats += unit.DefenceBuffUpgrade;
        totalStats += unit.ChargeBuffUpgrade;
        totalStats += unit.RangeAttackBuffUpgrade;

        // Answers only while the total sits inside the current rank's band [5r, 5r + 5) and r is a
        // valid rank index (below 3).
        if (unit.RankIndex < UnitRankCount && totalStats >= unit.RankIndex * MinimumStatUpgradesPerRank && totalStats < (unit.RankIndex + 1) * MinimumStatUpgradesPerRank)
        {
            // At rank 1 with 7 upgrades the band is 5 to 9, so 10 - 7 = 3 more are needed.
            return (unit.RankIndex + 1) * MinimumStatUpgradesPerRank - totalStats;
        }

        // Reached when the threshold is already met (rank 1 with 10 upgrades), when the total is
        // below the rank's own floor, or when the rank index is 3 or more.
        return -1;
    }

    /// <summary>
    /// Checks in a fixed order: no capacity at all, then the absolute cap, then the current rank's
    /// cap, and finally experience.
    /// </summary>
    public CanUpgradeMessageType CanUnitUpgradeStat(MilitaryConfig.Unit unit, StatType statType)
    {
        // The limit at the highest rank index is the stat's absolute ceiling for this type and
        // tier.
        int max = GetStatLimit(unit.Type, unit.TierIndex, UnitRankCount - 1, statType);

        // A ceiling of 0 means the stat can never be raised for this unit, for example when its
        // base value falls outside every limit band.
        if (max == 0)
            return CanUpgradeMessageType.CantUpgrade;

        // Cap for the unit's current rank; reaching it means the rank must rise before this stat
        // can grow further.
        int rankLimit = GetStatLimit(unit.Type, unit.TierIndex, unit.RankIndex, statType);
        switch (statType)
        {
            case StatType.Attack:
                // The absolute cap is tested before the rank cap. At the top rank both caps are
                // equal, so the unit reports MaxedOut rather than NeedToUpgradeRank.
                if (unit.AttackBuffUpgrade == max)
                    return CanUpgradeMessageType.MaxedOut;
                if (unit.AttackBuffUpgrade >= rankLimit)
                    return CanUpgradeMessageType.NeedToUpgradeRank;
                break;

            case StatType.Defence:
                if (unit.DefenceBuffUpgrade == max)
                    return CanUpgradeMessageType.MaxedOut;
                if (unit.DefenceBuffUpgrade >= rankLimit)
                    return CanUpgradeMessageType.NeedToUpgradeRank;
                break;

            case StatType.Charge:
                if (unit.ChargeBuffUpgrade == max)
                    return CanUpgradeMessageType.MaxedOut;
                if (unit.ChargeBuffUpgrade >= rankLimit)
                    return CanUpgradeMessageType.NeedToUpgradeRank;
                break;

            case StatType.RangeAttack:
                if (unit.RangeAttackBuffUpgrade == max)
                    return CanUpgradeMessageType.MaxedOut;
                if (unit.RangeAttackBuffUpgrade >= rankLimit)
                    return CanUpgradeMessageType.NeedToUpgradeRank;
                break;
        }

        // Only after every cap check passes does experience decide, compared against the linear
        // cost from GetUpgradeStatExperienceCost.
        return unit.Experience < GetUpgradeStatExperienceCost(unit, statType) ? CanUpgradeMessageType.InsufficientExperience : CanUpgradeMessageType.Possible;
    }

    /// <summary>
    /// Skill upgrades follow these rules: a full skill stops, points may go into one skill slot
    /// only, a skill may not run ahead of the unit's rank, and experience must cover the cost.
    /// </summary>
    public CanUpgradeMessageType CanUnitUpgradeSkill(MilitaryConfig.Unit unit, int skillIndex)
    {
        // A skill at rank 3 (SkillRankCount) cannot go further.
        if (unit.GetSkillRank(skillIndex) == SkillRankCount)
            return CanUpgradeMessageType.MaxedOut;

        // The modulus picks the other two slots. For slot 2 these are (2 + 1) % 3 = 0 and (2 + 2)
        // % 3 = 1.
        int otherSkillRank0 = unit.GetSkillRank((skillIndex + 1) % UnitMaxSkillCount);
        int otherSkillRank1 = unit.GetSkillRank((skillIndex + 2) % UnitMaxSkillCount);

        // Any rank from 1 to 3 in another slot blocks this one, which keeps all of a unit's skill
        // points in a single slot.
        if ((otherSkillRank0 > 0 && otherSkillRank0 <= SkillRankCount) ||
            (otherSkillRank1 > 0 && otherSkillRank1 <= SkillRankCount))
            return CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill;

        // The skill rank may exceed the unit's rank index by at most one after an upgrade. At rank
        // index 0 a skill can go from 0 to 1 but not from 1 to 2.
        if (unit.GetSkillRank(skillIndex) > unit.RankIndex)
            return CanUpgradeMessageType.NeedToUpgradeRank;

        bool isExpEnough = unit.Experience >= GetUpgradeSkillExperienceCost(unit);
        return isExpEnough ? CanUpgradeMessageType.Possible : CanUpgradeMessageType.InsufficientExperience;
    }

    /// <summary>
    /// Units is indexed [unit type, tier]. Out-of-range values throw from the array access.
    /// </summary>
    public UnitSetup GetUnitSetup(UnitType unitType, int unitTier = 0)
    {
        return Units[(int)unitType, unitTier];
    }

    /// <summary>
    /// Finds the limit band that holds the unit's base value for the stat, then returns that band's
    /// entry for the requested rank.
    /// </summary>
    public int GetStatLimit(UnitType unitType, int unitTier, int unitRank, StatType statType)
    {
        UnitSetup unitSetup = GetUnitSetup(unitType, unitTier);
        int statValue = 0;

        switch (statType)
        {
            case StatType.Attack: statValue = unitSetup.Attack; break;
            case StatType.Defence: statValue = unitSetup.Defence; break;
            case StatType.RangeAttack: statValue = unitSetup.RangeAttack; break;
            case StatType.Charge: statValue = unitSetup.Charge; break;
        }

        // Charge has its own band table; attack, defence and range attack share the other.
        StatLimitSetup[] limits = statType == StatType.Charge ? ChargeStatLimits : NonchargeStatLimits;
        // The first band whose Max is at least the stat value wins, so the bands must be stored in
        // ascending Max order. With Max values 4, 8 and 12, a base attack of 6 lands in the second
        // band.
        foreach (StatLimitSetup setup in limits)
        {
            if (statValue <= setup.Max)
            {
                // RankValues is indexed by unit rank index, so each band needs at least
                // UnitRankCount entries.
                return setup.RankValues[unitRank];
            }
        }

        return 0; // no units default to 0 values meaning they never start with buffs
    }

    /// <summary>
    /// Total stat upgrades allowed at a rank: the sum of GetStatLimit over every StatType value
    /// below Count.
    /// </summary>
    public int GetUpgradeLimit(UnitType unitType, int unitTier, int unitRank)
    {
        int limit = 0;
        for (int statTypeIndex = 0; statTypeIndex < (int)StatType.Count; statTypeIndex++)
        {
            limit += GetStatLimit(unitType, unitTier, unitRank, (StatType)statTypeIndex);
        }
        return limit;
    }

    /// <summary>
    /// Builds the unit's five slot kinds. Gear tabs come first in the fixed order weapon, armour,
    /// shield, range weapon, each present only if the tier 0 setup has that part. All remaining
    /// slots are medals.
    /// </summary>
    public EquipmentType[] GetEquipmentTabs(UnitType unitType)
    {
        EquipmentType[] result   = new EquipmentType[EquipmentTypeCount];
        UnitSetup       unit     = GetUnitSetup(unitType);
        int             resultAt = 0;
        // A unit with a contact weapon, a shield and a range weapon but no armour gets Weapon,
        // Shield and RangeWeapon in slots 0 to 2.
        if (unit.ContactWeapon != ContactWeaponType.None)
            result[resultAt++] = EquipmentType.Weapon;
        if (unit.Armour != ArmourType.None)
            result[resultAt++] = EquipmentType.Armour;
        if (unit.Shield != ShieldType.None)
            result[resultAt++] = EquipmentType.Shield;
        if (unit.RangeWeapon != RangeWeaponType.None)
            result[resultAt++] = EquipmentType.RangeWeapon;

        // Fills the rest with Medal tabs. At most four gear tabs exist among five slots, so every
        // unit has at least one medal slot; the example unit gets two.
        for (int unused = resultAt; unused < EquipmentTypeCount; unused++)
            result[resultAt++] = EquipmentType.Medal;

        return result;
    }

    /// <summary>
    /// Maps each item to its category across tiers T0 to T3, and the four saint medals to Medal.
    /// Any other item, including None, maps to EquipmentType.None.
    /// </summary>
    public static EquipmentType GetEquipmentTypeFromItem(EquipmentItemType equipmentItemType)
    {
        switch (equipmentItemType)
        {
            case EquipmentItemType.T0SuperiorWeapon:
            case EquipmentItemType.T1SuperiorWeapon:
            case EquipmentItemType.T2SuperiorWeapon:
            case EquipmentItemType.T3SuperiorWeapon:
                return EquipmentType.Weapon;
            case EquipmentItemType.T0SuperiorArmour:
            case EquipmentItemType.T1SuperiorArmour:
            case EquipmentItemType.T2SuperiorArmour:
            case EquipmentItemType.T3SuperiorArmour:
                return EquipmentType.Armour;
            case EquipmentItemType.T0SuperiorShield:
            case EquipmentItemType.T1SuperiorShield:
            case EquipmentItemType.T2SuperiorShield:
            case EquipmentItemType.T3SuperiorShield:
                return EquipmentType.Shield;
            case EquipmentItemType.T0SuperiorRangeWeapon:
            case EquipmentItemType.T1SuperiorRangeWeapon:
            case EquipmentItemType.T2SuperiorRangeWeapon:
            case EquipmentItemType.T3SuperiorRangeWeapon:
                return EquipmentType.RangeWeapon;
            case EquipmentItemType.StDavidMedal:
            case EquipmentItemType.StGeorgeMedal:
            case EquipmentItemType.StAndrewMedal:
            case EquipmentItemType.StEustaceMedal:
                return EquipmentType.Medal;
        }
        return EquipmentType.None;
    }
    
    /// <summary>
    /// Items of different categories never compare as better. Within a category, the one with the
    /// higher enum value wins, so the tier members must be declared in ascending order.
    /// </summary>
    public static bool IsEquipmentABetterThanB(EquipmentItemType equipmentA, EquipmentItemType equipmentB)
    {
        if (!IsEquipmentASameTypeAsB(equipmentA, equipmentB))
            return false;
        return (int)equipmentA > (int)equipmentB;
    }

    /// <summary>
    /// Row lookup inside the tab's fixed list from GetEquipmentRows; rows run 0 to 3.
    /// </summary>
    public EquipmentItemType GetEquipmentItemType(UnitType unitType, int tab, int row)
    {
        return GetEquipmentRows(unitType, tab)[row];
    }

    /// <summary>
    /// Reverse lookup from a power's Index to its PowerType. For example, if Powers[4].Index is 12,
    /// GetPowerType(12) returns (PowerType)4. Null entries are skipped and an unmatched index
    /// yields PowerType.None.
    /// </summary>
    public PowerType GetPowerType(int powerIndex)
    {
        for (int i = 0; i < Powers.Length; i++)
        {
            if (Powers[i] != null && Powers[i].Index == powerIndex)
            {
                return (PowerType)i;
            }
        }

        return PowerType.None;
    }

    /// <summary>
    /// For ShieldWall and Swarm the rank value is extra duration added to the base. A base of 10
    /// with a rank 2 value of 4 gives 14.
    /// </summary>
    public int GetPowerActiveDuration(PowerType powerType, int powerRank)
    {
        int activeDuration = Powers[(int)powerType].ActiveDuration;

        if (powerType == PowerType.ShieldWall || powerType == PowerType.Swarm) // Active duration is stored in the power value
        {
            if (powerRank > 0)
                activeDuration += GetPowerValue(powerType, powerRank);
        }

        return activeDuration;
    }

    /// <summary>
    /// Rank 0 means the skill is not learned and lasts 0. Rank r reads column r - 1 of the skill's
    /// row.
    /// </summary>
    public int GetActiveSkillDuration(SkillType skillType, int skillRank)
    {
        return skillRank == 0 ? 0 : SkillDurations[(int) skillType, skillRank - 1];
    }

    /// <summary>
    /// The power's rank value, plus an optional master bonus. The bonus applies only to Reinforce,
    /// only when the effect list contains IncreasedReinforcePower, and only for footman units.
    /// </summary>
    public int GetPowerValue(PowerType powerType, int powerRank, List<MasterEffectType> masterEffects = null, UnitType unitType = UnitType.None)
    {
        // Rank 0 yields 0 without touching the table; rank r reads RankValues[r - 1].
        int value = powerRank == 0 ? 0 : Powers[(int)powerType].RankValues[powerRank - 1];

        // The bonus amount is the configured master's EffectValue, and GetMasterDetailsByEffect
        // throws if no master has that effect. Omitting the list or the unit type leaves the value
        // unchanged.
        if (masterEffects != null && powerType == PowerType.Reinforce && masterEffects.Contains(MasterEffectType.IncreasedReinforcePower) && UnitTypeInfo.IsFootman(unitType))
            value += GetMasterDetailsByEffect(MasterEffectType.IncreasedReinforcePower).EffectValue;

        return value;
    }

    /// <summary>
    /// Overwhelm uses its rank value as a cut to the refresh time, so a base of 60 with a rank
    /// value of 10 refreshes in 50. All other powers use the base.
    /// </summary>
    public int GetPowerRefreshDuration(PowerType type, int rank)
    {
        int duration = Powers[(int)type].RefreshDuration;

        if (type == PowerType.Overwhelm)
        {
            duration -= GetPowerValue(type, rank);
        }

        return duration;
    }

    /// <summary>
    /// Same 1-based rank lookup as GetActiveSkillDuration, reading SkillValues instead.
    /// </summary>
    public int GetSkillValue(SkillType skilltype, int skillRank)
    {
        return skillRank == 0 ? 0 : SkillValues[(int)skilltype, skillRank - 1];
    }

    /// <summary>
    /// Items without an EquipmentSetup entry cost 0; GetEquipmentValue treats them the same way.
    /// </summary>
    public int GetEquipmentCost(EquipmentItemType equipmentItemType)
    {
        return Equipments[(int)equipmentItemType] == null ? 0 : Equipments[(int)equipmentItemType].Cost;
    }

    public int GetEquipmentValue(EquipmentItemType equipmentItemType)
    {
        return Equipments[(int)equipmentItemType] == null ? 0 : Equipments[(int)equipmentItemType].Value;
    }

    /// <summary>
    /// Sums the value of whatever item sits in each slot whose tab kind is Weapon, using the layout
    /// from GetEquipmentTabs. The defence and range attack versions below differ only in which tab
    /// kinds count.
    /// </summary>
    public int GetEquipmentAttackBuff(MilitaryConfig.Unit unit)
    {
        int attackBuff = 0;
        for (int slotIndex = 0; slotIndex < EquipmentTypeCount; slotIndex++)
        {
            EquipmentType equipmentType = GetEquipmentTabs(unit.Type)[slotIndex];
            if (equipmentType == EquipmentType.Weapon)
                attackBuff += GetEquipmentValue(unit.GetEquipmentItemTypeForSlot(slotIndex));
        }
        return attackBuff;
    }

    public int GetEquipmentDefenceBuff(MilitaryConfig.Unit unit)
    {
        int defenceBuff = 0;
        for (int slotIndex = 0; slotIndex < EquipmentTypeCount; slotIndex++)
        {
            EquipmentType equipmentType = GetEquipmentTabs(unit.Type)[slotIndex];
            // Defence counts both shield and armour slots.
            if (equipmentType == EquipmentType.Shield || equipmentType == EquipmentType.Armour)
                defenceBuff += GetEquipmentValue(unit.GetEquipmentItemTypeForSlot(slotIndex));
        }
        return defenceBuff;
    }

    public int GetEquipmentRangeAttackBuff(MilitaryConfig.Unit unit)
    {
        int rangeAttackBuff = 0;
        for (int slotIndex = 0; slotIndex < EquipmentTypeCount; slotIndex++)
        {
            EquipmentType equipmentType = GetEquipmentTabs(unit.Type)[slotIndex];
            if (equipmentType == EquipmentType.RangeWeapon)
                rangeAttackBuff += GetEquipmentValue(unit.GetEquipmentItemTypeForSlot(slotIndex));
        }
        return rangeAttackBuff;
    }

    public int GetConsumableCost(ConsumableType consumableType)
    {
        return Consumables[(int)consumableType].Cost;
    }

    public int GetConsumableBraceletCost(ConsumableType consumableType)
    {
        return 1;
    }

    /// <summary>
    /// Checks all five slots, so a medal sitting in any slot counts as in use.
    /// </summary>
    public static bool IsMedalInUse(MilitaryConfig.Unit unit, EquipmentItemType medalType)
    {
        for (int i = 0; i < BattleSystemSetup.EquipmentTypeCount; i++)
        {
            if (unit.GetEquipmentItemTypeForSlot(i) == medalType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Marks one of four medal flags on the unit: David 0, George 1, Andrew 2, Eustace 3.
    /// IsMedalPaidFor reads the same flags, so the two mappings must stay identical. Items other
    /// than these medals change nothing.
    /// </summary>
    public static void BuyMedal(MilitaryConfig.Unit unit, EquipmentItemType equipment)
    {
        switch (equipment)
        {
            case EquipmentItemType.StDavidMedal: unit.SetMedalEquippedState(0, true); break;
            case EquipmentItemType.StGeorgeMedal: unit.SetMedalEquippedState(1, true); break;
            case EquipmentItemType.StAndrewMedal: unit.SetMedalEquippedState(2, true); break;
            case EquipmentItemType.StEustaceMedal: unit.SetMedalEquippedState(3, true); break;
        }
    }

    /// <summary>
    /// Reads the flag that BuyMedal sets for this medal. Non-medal items return false.
    /// </summary>
    public static bool IsMedalPaidFor(MilitaryConfig.Unit unit, EquipmentItemType equipment)
    {
        switch (equipment)
        {
            case EquipmentItemType.StDavidMedal: return unit.IsMedalEquipped(0);
            case EquipmentItemType.StGeorgeMedal: return unit.IsMedalEquipped(1);
            case EquipmentItemType.StAndrewMedal: return unit.IsMedalEquipped(2);
            case EquipmentItemType.StEustaceMedal: return unit.IsMedalEquipped(3);
        }
        return false;
    }

    /// <summary>
    /// Artillery answers slot 0 for any skill type without consulting its skill list. Other units
    /// return the first slot holding the skill type at the given tier, or -1.
    /// </summary>
    public int GetSkillIndex(UnitType unitType, int unitTier, SkillType skillType)
    {
        if (UnitTypeInfo.IsArtillery(unitType))
            return 0;

        var skills = Units[(int)unitType, unitTier].Skills;
        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i].Type == skillType)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Returns the starting rank configured for a skill slot at this tier. A missing skill list or
    /// an index outside it gives 0.
    /// </summary>
    public int GetSkillRank(UnitType unitType, int unitTier, int skillIndex)
    {
        var skills = Units[(int)unitType, unitTier].Skills;
        return skills != null && 0 <= skillIndex && skillIndex < skills.Length ? skills[skillIndex].Rank : 0;
    }

    /// <summary>
    /// Returns positions in Missions (SpecialMissions are not included) whose difficulty relative
    /// to the army rank equals the request. Only missions whose NameStringID starts with "MT" are
    /// kept.
    /// </summary>
    public List<int> GetMissionsWithDifficulty(int armyRank, DifficultyType difficulty)
    {
        List<int> result = new List<int>();

        for (int missionIndex = 0; missionIndex < Missions.Length; missionIndex++)
        {
            DifficultyType difficultyType = GetMissionDifficulty(armyRank, Missions[missionIndex].ArmyRank);
            if (difficultyType == difficulty && Missions[missionIndex].NameStringID.StartsWith("MT"))
            {
                result.Add(missionIndex);
            }
        }

        return result;
    }

    /// <summary>
    /// Compares lower-cased Name and NameStringID against the lower-cased request. Missions are
    /// searched before SpecialMissions, and null is returned when nothing matches.
    /// </summary>
    public MissionSetup GetMissionCaseInsentitive(string missionName)
    {
        string mName = missionName.ToLower();
        foreach (var mission in Missions)
        {
            if (mission.Name.ToLower() == mName || mission.NameStringID.ToLower() == mName)
                return mission;
        }
        foreach (var mission in SpecialMissions)
        {
            if (mission.Name.ToLower() == mName || mission.NameStringID.ToLower() == mName)
                return mission;
        }
        return null;
    }

    /// <summary>
    /// Exact, case-sensitive match on Name only, searching Missions first. Unlike the
    /// case-insensitive lookup, NameStringID is not compared.
    /// </summary>
    public MissionSetup GetMission(string missionName)
    {
        for (int missionIndex = 0; missionIndex < Missions.Length; missionIndex++)
        {
            if (Missions[missionIndex].Name == missionName)
            {
                return Missions[missionIndex];
            }
        }
        for (int missionIndex = 0; missionIndex < SpecialMissions.Length; missionIndex++)
        {
            if (SpecialMissions[missionIndex].Name == missionName)
            {
                return SpecialMissions[missionIndex];
            }
        }

        return null;
    }

    /// <summary>
    /// Bounds-checked index into Missions only; out-of-range indices give null instead of throwing.
    /// </summary>
    public MissionSetup GetMission(int index)
    {
        return index >= 0 && index < Missions.Length ? Missions[index] : null;
    }

    /// <summary>
    /// Unknown mission names produce the literal "N/A" instead of null.
    /// </summary>
    public string GetMissionNameStringID(string missionName)
    {
        MissionSetup mission = GetMission(missionName);
        return mission != null ? mission.NameStringID : "N/A";
    }

    /// <summary>
    /// Base silver for the player's army rank, adjusted by the difficulty's percent modifier and
    /// floored at 0.
    /// </summary>
    public int GetSilverReward(int yourArmyRank, DifficultyType difficulty)
    {
        int silver = RewardTable.Silver[yourArmyRank];
        int silverMod = RewardTable.SilverModifier[(int)difficulty];
        // Integer division truncates toward zero. With 200 silver: a -25 modifier gives 200 - 50 =
        // 150, a +50 modifier gives 300, and -150 gives -100, which the Max clamps to 0.
        return Math.Max(0, silver + (silver * silverMod) / 100);
    }

    /// <summary>
    /// Compares the mission rank with thresholds from the army rank's row. The first two
    /// comparisons are inclusive and the last two exclusive, and column 2 is not consulted.
    /// </summary>
    public DifficultyType GetMissionDifficulty(int armyRank, int missionRank)
    {
        int[,] values = RewardTable.ArmyVsMissionRanks;
        // With a row of 3, 5, _, 8, 10: mission rank 3 is Easy, 5 is Normal, 6 is Challenging, 8
        // is Brutal and 10 is Insane.
        if (missionRank <= values[armyRank, 0])
            return DifficultyType.Easy;
        if (missionRank <= values[armyRank, 1])
            return DifficultyType.Normal;
        if (missionRank < values[armyRank, 3])
            return DifficultyType.Challenging;
        if (missionRank < values[armyRank, 4])
            return DifficultyType.Brutal;
        return DifficultyType.Insane;
    }

    /// <summary>
    /// The rules are tried in order and the first match wins. The tutorial id beats everything, and
    /// a quest mission is classed as Quest even when it is also a playable mission. Anything
    /// unmatched falls back to Mission.
    /// </summary>
    public BattleType GetBattleType(string battleID)
    {
        if (battleID == TutorialBattleID)
            return BattleType.Tutorial;

        if (IsQuestMission(battleID))
            return BattleType.Quest;

        if (IsPlayableMission(battleID))
            return BattleType.Mission;

        // Player-versus-player battles are recognised by this fixed id rather than by any table.
        if (battleID == "PVP")
            return BattleType.PVP;

        // Invader ids are checked before raider ids, both against this object's InvadersSettings.
        if (IsInvaderBattle(battleID, InvadersSettings))
            return BattleType.Invaders;

        if (IsRaiderBattle(battleID, InvadersSettings))
            return BattleType.Raiders;

        // The five fixed region army ids mark tower battles.
        if (battleID == "Region2Army" ||
            battleID == "Region3Army" ||
            battleID == "Region4Army" ||
            battleID == "Region5Army" ||
            battleID == "Region6Army")
            return BattleType.Tower;

        return BattleType.Mission;
    }

    /// <summary>
    /// Two items that map to no category both yield None and therefore count as the same type.
    /// </summary>
    private static bool IsEquipmentASameTypeAsB(EquipmentItemType equipmentA, EquipmentItemType equipmentB)
    {
        EquipmentType equipmentTypeA = GetEquipmentTypeFromItem(equipmentA);
        EquipmentType equipmentTypeB = GetEquipmentTypeFromItem(equipmentB);
        return equipmentTypeA == equipmentTypeB;
    }


    /// <summary>
    /// Returns the first slot with the given kind, or -1 when the unit has none.
    /// </summary>
    public int GetTabWithEquipmentItemType(UnitType unitType, EquipmentType equipmentType)
    {
        EquipmentType[] tabs = GetEquipmentTabs(unitType);
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tabs[i] == equipmentType)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Returns every matching slot in ascending order, which matters for medals because a unit can
    /// have several medal slots.
    /// </summary>
    public List<int>  GetTabsWithEquipmentItemType(UnitType unitType, EquipmentType equipmentType)
    {
        List<int> tabs = new List<int>();
        
        EquipmentType[] tabsArray = GetEquipmentTabs(unitType);
        for (int i = 0; i < tabsArray.Length; i++)
        {
            if (tabsArray[i] == equipmentType)
                tabs.Add(i);
        }

        return tabs;
    }
    
    /// <summary>
    /// Returns the four item choices for a tab. Gear tabs offer T1 to T3 followed by None in the
    /// last row, so T0 items are never offered. Medal tabs list Andrew, George, David and Eustace
    /// in that order.
    /// </summary>
    private EquipmentItemType[] GetEquipmentRows(UnitType unitType, int tab)
    {
        EquipmentType      equipmentType = GetEquipmentTabs(unitType)[tab];
        EquipmentItemType[] rows          = new EquipmentItemType[EquipmentRowCount];
        switch (equipmentType)
        {
            case EquipmentType.Weapon:
                rows[0] = EquipmentItemType.T1SuperiorWeapon;
                rows[1] = EquipmentItemType.T2SuperiorWeapon;
                rows[2] = EquipmentItemType.T3SuperiorWeapon;
                rows[3] = EquipmentItemType.None;
                break;
                
            case EquipmentType.Armour:
                rows[0] = EquipmentItemType.T1SuperiorArmour;
                rows[1] = EquipmentItemType.T2SuperiorArmour;
                rows[2] = EquipmentItemType.T3SuperiorArmour;
                rows[3] = EquipmentItemType.None;
                break;

            case EquipmentType.Shield:
                rows[0] = EquipmentItemType.T1SuperiorShield;
                rows[1] = EquipmentItemType.T2SuperiorShield;
                rows[2] = EquipmentItemType.T3SuperiorShield;
                rows[3] = EquipmentItemType.None;
                break;

            case EquipmentType.RangeWeapon:
                rows[0] = EquipmentItemType.T1SuperiorRangeWeapon;
                rows[1] = EquipmentItemType.T2SuperiorRangeWeapon;
                rows[2] = EquipmentItemType.T3SuperiorRangeWeapon;
                rows[3] = EquipmentItemType.None;
                break;

            case EquipmentType.Medal:
                rows[0] = EquipmentItemType.StAndrewMedal;
                rows[1] = EquipmentItemType.StGeorgeMedal;
                rows[2] = EquipmentItemType.StDavidMedal;
                rows[3] = EquipmentItemType.StEustaceMedal;
                break;
        }
        return rows;
    }

    /// <summary>
    /// Computes the item by enum arithmetic. Gear tier index t gives the member t + 1 places after
    /// the category's T0 entry, so tier 0 gives the T1 item, provided the tiers of a category are
    /// declared consecutively. Medals count from StDavidMedal without that offset.
    /// </summary>
    public static EquipmentItemType GetEquipmentItemType(EquipmentType equipmentType, int tierIndex)
    {
        switch (equipmentType)
        {
            case EquipmentType.None: return EquipmentItemType.None;
            case EquipmentType.Weapon: return EquipmentItemType.T0SuperiorWeapon + 1 + tierIndex;
            case EquipmentType.Armour: return EquipmentItemType.T0SuperiorArmour + 1 + tierIndex;
            case EquipmentType.Shield: return EquipmentItemType.T0SuperiorShield + 1 + tierIndex;
            case EquipmentType.RangeWeapon: return EquipmentItemType.T0SuperiorRangeWeapon + 1 + tierIndex;
            case EquipmentType.Medal: return EquipmentItemType.StDavidMedal + tierIndex;
        }
        return EquipmentItemType.None;
    }

    /// <summary>
    /// True only for an exact Name match in Missions; SpecialMissions do not count.
    /// </summary>
    private bool IsPlayableMission(string missionName)
    {
        for (int missionIndex = 0; missionIndex < Missions.Length; missionIndex++)
        {
            if (Missions[missionIndex].Name == missionName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Searches the region 3 to 6 invader id lists of the setup passed in. All four lists must be
    /// non-null for the search to complete.
    /// </summary>
    public bool IsInvaderBattle(string missionName, InvadersSetup invadersSetup)
    {
        foreach (string invader in invadersSetup.Regions3Invaders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }
        foreach (string invader in invadersSetup.Regions4Invaders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }
        foreach (string invader in invadersSetup.Regions5Invaders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }
        foreach (string invader in invadersSetup.Regions6Invaders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same search over the region 3 to 6 raider lists.
    /// </summary>
    public bool IsRaiderBattle(string missionName, InvadersSetup invadersSetup)
    {
        foreach (string invader in invadersSetup.Regions3Raiders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }
        foreach (string invader in invadersSetup.Regions4Raiders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }
        foreach (string invader in invadersSetup.Regions5Raiders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }
        foreach (string invader in invadersSetup.Regions6Raiders)
        {
            if (invader == missionName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans every quest's mission names. Unfilled slots in a quest's default ten-entry list hold
    /// null and never match a non-null name.
    /// </summary>
    private bool IsQuestMission(string missionName)
    {
        foreach (QuestSetup quest in Quests)
        {
            foreach (string qMissionName in quest.MissionNames)
            {
                if (qMissionName == missionName)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Every member is written as one or more tokens in a fixed order. Deserialize must read
    /// exactly the same sequence, so any new member has to be added at the same position in both
    /// methods.
    /// </summary>
    public static string Serialize(BattleSystemSetup o)
    {
        // A null setup is the single token "x"; nested setups use the same marker.
        if (o == null)
        {
            return "x";
        }
        // "v" marks a present object. Deserialize consumes it without checking its value.
        string s = "v,";
        s += o.CavalryDeflectRangeAttackChancePercent + Comma;
        s += o.KillChanceMinPercent + Comma;
        s += o.KillChanceMaxPercent + Comma;
        // A null array is written as the single length "-1" with no second dimension and no items.
        // Deserialize reads the second dimension only when the first length is not negative.
        if (o.Units == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.Units.GetLength(0) + Comma;
            s += o.Units.GetLength(1) + Comma;
            // foreach walks a two-dimensional array in row-major order, with the last index
            // varying fastest, which matches the j-outer, k-inner loops in Deserialize. A 2 by 2
            // grid of 1, 2 / 3, 4 is written as "2,2,1,2,3,4".
            foreach (var item in o.Units)
            {
                // Each nested setup writes its own comma-separated tokens without a length of its
                // own, so the parent's index stays aligned only because each nested Deserialize
                // consumes exactly what its Serialize wrote.
                s += UnitSetup.Serialize(item) + Comma;
            }
        }
        if (o.MeleeDefenceMods == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.MeleeDefenceMods.GetLength(0) + Comma;
            s += o.MeleeDefenceMods.GetLength(1) + Comma;
            foreach (var item in o.MeleeDefenceMods)
            {
                s += item + Comma;
            }
        }
        if (o.ContactWeaponAtttackMods == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.ContactWeaponAtttackMods.GetLength(0) + Comma;
            s += o.ContactWeaponAtttackMods.GetLength(1) + Comma;
            foreach (var item in o.ContactWeaponAtttackMods)
            {
                s += item + Comma;
            }
        }
        if (o.RangeWeaponAtttackArmourMods == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.RangeWeaponAtttackArmourMods.GetLength(0) + Comma;
            s += o.RangeWeaponAtttackArmourMods.GetLength(1) + Comma;
            foreach (var item in o.RangeWeaponAtttackArmourMods)
            {
                s += item + Comma;
            }
        }
        if (o.RangeWeaponAtttackShieldMods == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.RangeWeaponAtttackShieldMods.GetLength(0) + Comma;
            s += o.RangeWeaponAtttackShieldMods.GetLength(1) + Comma;
            foreach (var item in o.RangeWeaponAtttackShieldMods)
            {
                s += item + Comma;
            }
        }
        if (o.AttackMissChances == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.AttackMissChances.GetLength(0) + Comma;
            foreach (var item in o.AttackMissChances)
            {
                s += item + Comma;
            }
        }
        if (o.Powers == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.Powers.GetLength(0) + Comma;
            foreach (var item in o.Powers)
            {
                s += PowerSetup.Serialize(item) + Comma;
            }
        }
        if (o.Consumables == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.Consumables.GetLength(0) + Comma;
            foreach (var item in o.Consumables)
            {
                s += ConsumableSetup.Serialize(item) + Comma;
            }
        }
        if (o.GoldCosts == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.GoldCosts.GetLength(0) + Comma;
            foreach (var item in o.GoldCosts)
            {
                s += item + Comma;
            }
        }
        if (o.ExperiencePoints == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.ExperiencePoints.GetLength(0) + Comma;
            foreach (var item in o.ExperiencePoints)
            {
                s += item + Comma;
            }
        }
        if (o.UnitActionRechargeTimes == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.UnitActionRechargeTimes.GetLength(0) + Comma;
            foreach (var item in o.UnitActionRechargeTimes)
            {
                s += item + Comma;
            }
        }
        // Plain integers sit between the arrays at fixed positions, so moving one here also moves
        // it in Deserialize.
        s += o.MilitaryAdvisorPercent + Comma;
        if (o.NonchargeStatLimits == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.NonchargeStatLimits.GetLength(0) + Comma;
            foreach (var item in o.NonchargeStatLimits)
            {
                s += StatLimitSetup.Serialize(item) + Comma;
            }
        }
        if (o.ChargeStatLimits == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.ChargeStatLimits.GetLength(0) + Comma;
            foreach (var item in o.ChargeStatLimits)
            {
                s += StatLimitSetup.Serialize(item) + Comma;
            }
        }
        if (o.SkillValues == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.SkillValues.GetLength(0) + Comma;
            s += o.SkillValues.GetLength(1) + Comma;
            foreach (var item in o.SkillValues)
            {
                s += item + Comma;
            }
        }
        if (o.SkillDurations == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.SkillDurations.GetLength(0) + Comma;
            s += o.SkillDurations.GetLength(1) + Comma;
            foreach (var item in o.SkillDurations)
            {
                s += item + Comma;
            }
        }
        s += o.StatExperienceCost + Comma;
        if (o.RankExperienceCost == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.RankExperienceCost.GetLength(0) + Comma;
            foreach (var item in o.RankExperienceCost)
            {
                s += item + Comma;
            }
        }
        if (o.SkillExperienceCosts == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.SkillExperienceCosts.GetLength(0) + Comma;
            foreach (var item in o.SkillExperienceCosts)
            {
                s += item + Comma;
            }
        }
        s += o.FriendPurchasePercentage + Comma;
        if (o.ShopPackages == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.ShopPackages.GetLength(0) + Comma;
            foreach (var item in o.ShopPackages)
            {
                s += ShopPackageSetup.Serialize(item) + Comma;
            }
        }
        if (o.HOTDGoldRewards == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.HOTDGoldRewards.GetLength(0) + Comma;
            foreach (var item in o.HOTDGoldRewards)
            {
                s += item + Comma;
            }
        }
        if (o.Equipments == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.Equipments.GetLength(0) + Comma;
            foreach (var item in o.Equipments)
            {
                s += EquipmentSetup.Serialize(item) + Comma;
            }
        }
        if (o.Missions == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.Missions.GetLength(0) + Comma;
            foreach (var item in o.Missions)
            {
                s += MissionSetup.Serialize(item) + Comma;
            }
        }
        if (o.SpecialMissions == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.SpecialMissions.GetLength(0) + Comma;
            foreach (var item in o.SpecialMissions)
            {
                s += MissionSetup.Serialize(item) + Comma;
            }
        }
        if (o.Quests == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.Quests.GetLength(0) + Comma;
            foreach (var item in o.Quests)
            {
                s += QuestSetup.Serialize(item) + Comma;
            }
        }
        // Single nested objects have no count prefix and begin directly with their own "v" or "x"
        // marker.
        s += RewardSetup.Serialize(o.RewardTable) + Comma;
        if (o.PVPSilverRewards == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.PVPSilverRewards.GetLength(0) + Comma;
            foreach (var item in o.PVPSilverRewards)
            {
                s += item + Comma;
            }
        }
        s += HealSetup.Serialize(o.HealSettings) + Comma;
        s += SeasonModifiersSetup.Serialize(o.SeasonModifiers) + Comma;
        s += o.ExperienceCap + Comma;
        if (o.HonorObjectives == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.HonorObjectives.GetLength(0) + Comma;
            foreach (var item in o.HonorObjectives)
            {
                s += HonorObjective.Serialize(item) + Comma;
            }
        }
        if (o.HonorLevelRewards == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.HonorLevelRewards.GetLength(0) + Comma;
            foreach (var item in o.HonorLevelRewards)
            {
                s += HonorLevelReward.Serialize(item) + Comma;
            }
        }
        s += o.PVPExpToHonorRatioPercent + Comma;
        s += o.PVEExpToHonorRatioPercent + Comma;
        s += o.Tier1QuestLevelDeltaHonorPercent + Comma;
        s += o.Tier2QuestLevelDeltaHonorPercent + Comma;
        s += o.Tier3QuestLevelDeltaHonorPercent + Comma;
        if (o.MasterTypeDetails == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.MasterTypeDetails.GetLength(0) + Comma;
            foreach (var item in o.MasterTypeDetails)
            {
                s += MasterDetails.Serialize(item) + Comma;
            }
        }
        if (o.GoldAwardedToPlayers == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.GoldAwardedToPlayers.GetLength(0) + Comma;
            foreach (var item in o.GoldAwardedToPlayers)
            {
                s += item + Comma;
            }
        }
        s += OutpostSetup.Serialize(o.OutpostSettings) + Comma;
        s += InvadersSetup.Serialize(o.InvadersSettings) + Comma;
        s += CraftingSetup.Serialize(o.CraftingSettings) + Comma;
        if (o.DailyRewardSettings == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.DailyRewardSettings.GetLength(0) + Comma;
            foreach (var item in o.DailyRewardSettings)
            {
                s += DailyRewardSetup.Serialize(item) + Comma;
            }
        }
        if (o.MetricSamplingRates == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.MetricSamplingRates.GetLength(0) + Comma;
            foreach (var item in o.MetricSamplingRates)
            {
                s += item + Comma;
            }
        }
        if (o.AdvisorEffectPercentages == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.AdvisorEffectPercentages.GetLength(0) + Comma;
            foreach (var item in o.AdvisorEffectPercentages)
            {
                s += item + Comma;
            }
        }
        if (o.AdvisorDurations == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.AdvisorDurations.GetLength(0) + Comma;
            foreach (var item in o.AdvisorDurations)
            {
                s += item + Comma;
            }
        }
        // Every token above is followed by a comma; this drops the last one, so the text has no
        // trailing empty token after splitting.
        return s.Substring(0, s.Length - 1);
    }

    /// <summary>
    /// Trims surrounding whitespace so the final token parses, splits on commas, and parses from
    /// token 0. Strings carry their commas as semicolons, so this split never cuts inside one.
    /// </summary>
    public static BattleSystemSetup Deserialize(string s)
    {
        string[] words = s.Trim().Split(new char[] { ',' });
        int i = 0;
        return Deserialize(words, ref i);
    }

    /// <summary>
    /// Reads tokens in exactly the order Serialize writes them, advancing the shared index past
    /// everything it consumes. This lets a parent call it in the middle of a larger stream.
    /// </summary>
    public static BattleSystemSetup Deserialize(string[] words, ref int i)
    {
        // The marker token is consumed whether or not it is "x", so the next read starts at the
        // first real value.
        if (words[i++] == "x")
        {
            return null;
        }
        BattleSystemSetup o = new BattleSystemSetup();
        o.CavalryDeflectRangeAttackChancePercent = int.Parse(words[i++]);
        o.KillChanceMinPercent = int.Parse(words[i++]);
        o.KillChanceMaxPercent = int.Parse(words[i++]);
        // A length of -1 skips the block and leaves the field at its initializer, which is null
        // for the arrays of this class.
        int length = int.Parse(words[i++]);
        if (length >= 0)
        {
            // The second dimension is present only for two-dimensional arrays that were not null.
            int length2 = int.Parse(words[i++]);
            o.Units = new UnitSetup[length, length2];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    o.Units[j, k] = UnitSetup.Deserialize(words, ref i);
                }
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            int length2 = int.Parse(words[i++]);
            o.MeleeDefenceMods = new int[length, length2];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    o.MeleeDefenceMods[j, k] = int.Parse(words[i++]);
                }
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            int length2 = int.Parse(words[i++]);
            o.ContactWeaponAtttackMods = new int[length, length2];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    o.ContactWeaponAtttackMods[j, k] = int.Parse(words[i++]);
                }
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            int length2 = int.Parse(words[i++]);
            o.RangeWeaponAtttackArmourMods = new int[length, length2];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    o.RangeWeaponAtttackArmourMods[j, k] = int.Parse(words[i++]);
                }
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            int length2 = int.Parse(words[i++]);
            o.RangeWeaponAtttackShieldMods = new int[length, length2];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    o.RangeWeaponAtttackShieldMods[j, k] = int.Parse(words[i++]);
                }
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.AttackMissChances = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.AttackMissChances[j] = int.Parse(words[i++]);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.Powers = new PowerSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.Powers[j] = PowerSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.Consumables = new ConsumableSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.Consumables[j] = ConsumableSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.GoldCosts = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.GoldCosts[j] = int.Parse(words[i++]);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.ExperiencePoints = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.ExperiencePoints[j] = int.Parse(words[i++]);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.UnitActionRechargeTimes = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.UnitActionRechargeTimes[j] = int.Parse(words[i++]);
            }
        }
        o.MilitaryAdvisorPercent = int.Parse(words[i++]);
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.NonchargeStatLimits = new StatLimitSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.NonchargeStatLimits[j] = StatLimitSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.ChargeStatLimits = new StatLimitSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.ChargeStatLimits[j] = StatLimitSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            int length2 = int.Parse(words[i++]);
            o.SkillValues = new int[length, length2];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    o.SkillValues[j, k] = int.Parse(words[i++]);
                }
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            int length2 = int.Parse(words[i++]);
            o.SkillDurations = new int[length, length2];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < length2; k++)
                {
                    o.SkillDurations[j, k] = int.Parse(words[i++]);
                }
            }
        }
        o.StatExperienceCost = int.Parse(words[i++]);
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.RankExperienceCost = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.RankExperienceCost[j] = int.Parse(words[i++]);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.SkillExperienceCosts = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.SkillExperienceCosts[j] = int.Parse(words[i++]);
            }
        }
        o.FriendPurchasePercentage = int.Parse(words[i++]);
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.ShopPackages = new ShopPackageSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.ShopPackages[j] = ShopPackageSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.HOTDGoldRewards = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.HOTDGoldRewards[j] = int.Parse(words[i++]);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.Equipments = new EquipmentSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.Equipments[j] = EquipmentSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.Missions = new MissionSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.Missions[j] = MissionSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.SpecialMissions = new MissionSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.SpecialMissions[j] = MissionSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.Quests = new QuestSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.Quests[j] = QuestSetup.Deserialize(words, ref i);
            }
        }
        // RewardTable and HealSettings are replaced outright by the nested result, so a serialized
        // "x" leaves them null rather than at their default instances.
        o.RewardTable = RewardSetup.Deserialize(words, ref i);
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.PVPSilverRewards = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.PVPSilverRewards[j] = int.Parse(words[i++]);
            }
        }
        o.HealSettings = HealSetup.Deserialize(words, ref i);
        o.SeasonModifiers = SeasonModifiersSetup.Deserialize(words, ref i);
        o.ExperienceCap = int.Parse(words[i++]);
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.HonorObjectives = new HonorObjective[length];
            for (int j = 0; j < length; j++)
            {
                o.HonorObjectives[j] = HonorObjective.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.HonorLevelRewards = new HonorLevelReward[length];
            for (int j = 0; j < length; j++)
            {
                o.HonorLevelRewards[j] = HonorLevelReward.Deserialize(words, ref i);
            }
        }
        o.PVPExpToHonorRatioPercent = int.Parse(words[i++]);
        o.PVEExpToHonorRatioPercent = int.Parse(words[i++]);
        o.Tier1QuestLevelDeltaHonorPercent = int.Parse(words[i++]);
        o.Tier2QuestLevelDeltaHonorPercent = int.Parse(words[i++]);
        o.Tier3QuestLevelDeltaHonorPercent = int.Parse(words[i++]);
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.MasterTypeDetails = new MasterDetails[length];
            for (int j = 0; j < length; j++)
            {
                o.MasterTypeDetails[j] = MasterDetails.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.GoldAwardedToPlayers = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.GoldAwardedToPlayers[j] = int.Parse(words[i++]);
            }
        }
        o.OutpostSettings = OutpostSetup.Deserialize(words, ref i);
        o.InvadersSettings = InvadersSetup.Deserialize(words, ref i);
        o.CraftingSettings = CraftingSetup.Deserialize(words, ref i);
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.DailyRewardSettings = new DailyRewardSetup[length];
            for (int j = 0; j < length; j++)
            {
                o.DailyRewardSettings[j] = DailyRewardSetup.Deserialize(words, ref i);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.MetricSamplingRates = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.MetricSamplingRates[j] = int.Parse(words[i++]);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.AdvisorEffectPercentages = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.AdvisorEffectPercentages[j] = int.Parse(words[i++]);
            }
        }
        length = int.Parse(words[i++]);
        if (length >= 0)
        {
            o.AdvisorDurations = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.AdvisorDurations[j] = int.Parse(words[i++]);
            }
        }
        return o;
    }

    /// <summary>
    /// Makes a string safe to sit between commas: null becomes "x" and commas become semicolons.
    /// </summary>
    private static string EncodeString(string s)
    {
        if (s == null)
        {
            return "x";
        }
        // A string already holding ';' is rejected with an exception, since ';' stands for a comma
        // in the stream and could not be told apart after decoding.
        if (s.Contains(";"))
        {
            throw new Exception("Nesting too deep");
        }
        return s.Replace(',', ';');
    }

    /// <summary>
    /// Reverses EncodeString: the "x" token becomes null and semicolons turn back into commas.
    /// </summary>
    private static string DecodeString(string s)
    {
        return s == "x" ? null : s.Replace(';', ',');
    }

    /// <summary>
    /// Honor threshold and rewards for one honor level. Content rewards are written and parsed by
    /// enum member name.
    /// </summary>
    [Serializable]
    public class HonorLevelReward
    {
        public int Level;
        public int RequiredHonor;
        public int GoldReward;
        public GatedContentType[] ContentRewards;

        public HonorLevelReward()
        {
        }

        public static string Serialize(HonorLevelReward o)
        {
            if (o == null)
            {
                return "x";
            }
            
            string s = "v,";
            s += o.Level + Comma;
            s += o.RequiredHonor + Comma;
            s += o.GoldReward + Comma;

            if (o.ContentRewards == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.ContentRewards.GetLength(0) + Comma;
                foreach (var item in o.ContentRewards)
                {
                    s += item + Comma;
                }
            }

            return s.Substring(0, s.Length - 1);
        }

        public static HonorLevelReward Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }

            var o = new HonorLevelReward();

            o.Level         = int.Parse(words[i++]);
            o.RequiredHonor = int.Parse(words[i++]);
            o.GoldReward    = int.Parse(words[i++]);
            int length      = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.ContentRewards = new GatedContentType[length];
                for (int j = 0; j < length; j++)
                {
                    // Each entry must be a GatedContentType member name; Enum.Parse throws on any
                    // other text.
                    o.ContentRewards[j] = (GatedContentType)Enum.Parse(typeof(GatedContentType), words[i++]);
                }
            }

            return o;
        }
    }

    /// <summary>
    /// Base stats, gear and skills for one unit type at one tier. Gear fields set to None are what
    /// remove tabs in GetEquipmentTabs.
    /// </summary>
    [Serializable]
    public class UnitSetup
    {
        public UnitType Type;
        public int TierIndex;
        public MeleeType MeleeType;
        public int SoldierCountX;
        public int SoldierCountY;
        public int Attack;
        public int Defence;
        public int RangeAttack;
        public int Charge;
        public int DisciplinePercent;
        public ContactWeaponType ContactWeapon;
        public RangeWeaponType RangeWeapon;
        public ShieldType Shield;
        public ArmourType Armour;
        public SourceType Source;
        public bool Unique;
        public SkillSetup[] Skills;
        public int PurchaseCost;
        public int ArtilleryProjectileCount;
        public int ArtilleryImpactRadius;
        public int ArtilleryDamageRadius;
        public int ArtilleryReloadTime;

        /// <summary>
        /// Stored as a whole percent; a DisciplinePercent of 80 gives a Discipline of 0.8.
        /// </summary>
        public Fixed32 Discipline { get { return DisciplinePercent / Fixed32.OneHundred; } }
        /// <summary>
        /// The complement of Discipline; with 80 percent discipline, Chaos is (100 - 80) / 100 =
        /// 0.2.
        /// </summary>
        public Fixed32 Chaos { get { return (Fixed32.OneHundred - DisciplinePercent) / Fixed32.OneHundred; } }

        /// <summary>
        /// Columns stay fixed. Each rank adds one row for every type except militia: a 6 by 3 unit
        /// at rank 2 becomes 6 by 5, while a militia unit stays 6 by 3.
        /// </summary>
        public void GetSoldierCount(int rank, out int countX, out int countY)
        {
            countX = SoldierCountX;
            countY = SoldierCountY + (UnitTypeInfo.IsMilitia(Type) ? 0 : rank);
        }

        public static string Serialize(UnitSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            // Enums are written by member name and booleans as True or False, matching the
            // Enum.Parse and bool.Parse calls in Deserialize.
            s += o.Type + Comma;
            s += o.TierIndex + Comma;
            s += o.MeleeType + Comma;
            s += o.SoldierCountX + Comma;
            s += o.SoldierCountY + Comma;
            s += o.Attack + Comma;
            s += o.Defence + Comma;
            s += o.RangeAttack + Comma;
            s += o.Charge + Comma;
            s += o.DisciplinePercent + Comma;
            s += o.ContactWeapon + Comma;
            s += o.RangeWeapon + Comma;
            s += o.Shield + Comma;
            s += o.Armour + Comma;
            s += o.Source + Comma;
            s += o.Unique + Comma;
            if (o.Skills == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Skills.GetLength(0) + Comma;
                foreach (var item in o.Skills)
                {
                    s += SkillSetup.Serialize(item) + Comma;
                }
            }
            s += o.PurchaseCost + Comma;
            s += o.ArtilleryProjectileCount + Comma;
            s += o.ArtilleryImpactRadius + Comma;
            s += o.ArtilleryDamageRadius + Comma;
            s += o.ArtilleryReloadTime + Comma;
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Mirrors Serialize field for field, including the nested skill list with its length
        /// prefix.
        /// </summary>
        public static UnitSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            UnitSetup o = new UnitSetup();
            o.Type = (UnitType) Enum.Parse(typeof(UnitType), words[i++]);
            o.TierIndex = int.Parse(words[i++]);
            o.MeleeType = (MeleeType) Enum.Parse(typeof(MeleeType), words[i++]);
            o.SoldierCountX = int.Parse(words[i++]);
            o.SoldierCountY = int.Parse(words[i++]);
            o.Attack = int.Parse(words[i++]);
            o.Defence = int.Parse(words[i++]);
            o.RangeAttack = int.Parse(words[i++]);
            o.Charge = int.Parse(words[i++]);
            o.DisciplinePercent = int.Parse(words[i++]);
            o.ContactWeapon = (ContactWeaponType) Enum.Parse(typeof(ContactWeaponType), words[i++]);
            o.RangeWeapon = (RangeWeaponType)Enum.Parse(typeof(RangeWeaponType), words[i++]);
            o.Shield = (ShieldType)Enum.Parse(typeof(ShieldType), words[i++]);
            o.Armour = (ArmourType)Enum.Parse(typeof(ArmourType), words[i++]);
            o.Source = (SourceType)Enum.Parse(typeof(SourceType), words[i++]);
            o.Unique = bool.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Skills = new SkillSetup[length];
                for (int j = 0; j < length; j++)
                {
                    o.Skills[j] = SkillSetup.Deserialize(words, ref i);
                }
            }
            o.PurchaseCost = int.Parse(words[i++]);
            o.ArtilleryProjectileCount = int.Parse(words[i++]);
            o.ArtilleryImpactRadius = int.Parse(words[i++]);
            o.ArtilleryDamageRadius = int.Parse(words[i++]);
            o.ArtilleryReloadTime = int.Parse(words[i++]);
            return o;
        }

        /// <summary>
        /// One skill slot: its type and the rank it starts at, read by GetSkillRank and
        /// GetSkillIndex.
        /// </summary>
        [Serializable]
        public class SkillSetup
        {
            public SkillType Type;
            public int Rank;

            public SkillSetup()
            {
            }

            public static string Serialize(SkillSetup o)
            {
                if (o == null)
                {
                    return "x";
                }
                string s = "v,";
                s += o.Type + Comma;
                s += o.Rank + Comma;
                return s.Substring(0, s.Length - 1);
            }

            public static SkillSetup Deserialize(string[] words, ref int i)
            {
                if (words[i++] == "x")
                {
                    return null;
                }
                SkillSetup o = new SkillSetup();
                o.Type = (SkillType)Enum.Parse(typeof(SkillType), words[i++]);
                o.Rank = int.Parse(words[i++]);
                return o;
            }
        }
    }

    /// <summary>
    /// Invader and raider tuning plus the battle id lists for regions 3 to 6. The lists feed
    /// IsInvaderBattle and IsRaiderBattle.
    /// </summary>
    [Serializable]
    public class InvadersSetup
    {
        public int     RegionTrigger;
        public int     Frequency;
        public int     Chances;
        public int     Invaders;
        /// <summary>
        /// The only numeric array here; the scalar tuning values around it are plain integers at
        /// fixed stream positions.
        /// </summary>
        public int[]   MaxInvaders;
        public int     HexRangeIs2Chance;
        public int     LootingtimeMin;
        public int     LootingtimeMax;
        public int     LootingratioMin;
        public int     LootingratioMax;
        public int     InvadersTributeMin;
        public int     InvadersTributeMax;
        public int     AttackTimeMin;
        public int     AttackTimeMax;
        public int     RaidersTributeMin;
        public int     RaidersTributeMax;
        public int     CastleLootingRatioMin;
        public int     CastleLootingRatioMax;
        public string[] Regions3Invaders;
        public string[] Regions4Invaders;
        public string[] Regions5Invaders;
        public string[] Regions6Invaders;
        public string[] Regions3Raiders;
        public string[] Regions4Raiders;
        public string[] Regions5Raiders;
        public string[] Regions6Raiders;

        public InvadersSetup() {}

        public static string Serialize(InvadersSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.RegionTrigger + Comma;
            s += o.Frequency + Comma;
            s += o.Chances + Comma;
            s += o.Invaders + Comma;
            if (o.MaxInvaders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.MaxInvaders.GetLength(0) + Comma;
                foreach (var item in o.MaxInvaders)
                {
                    s += item + Comma;
                }
            }
            s += o.HexRangeIs2Chance + Comma;
            s += o.LootingtimeMin + Comma;
            s += o.LootingtimeMax + Comma;
            s += o.LootingratioMin + Comma;
            s += o.LootingratioMax + Comma;
            s += o.InvadersTributeMin + Comma;
            s += o.InvadersTributeMax + Comma;
            s += o.AttackTimeMin + Comma;
            s += o.AttackTimeMax + Comma;
            s += o.RaidersTributeMin + Comma;
            s += o.RaidersTributeMax + Comma;
            s += o.CastleLootingRatioMin + Comma;
            s += o.CastleLootingRatioMax + Comma;
            if (o.Regions3Invaders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions3Invaders.GetLength(0) + Comma;
                foreach (var item in o.Regions3Invaders)
                {
                    // Battle ids pass through EncodeString, so a null id is written as "x" and
                    // commas inside an id become semicolons.
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.Regions4Invaders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions4Invaders.GetLength(0) + Comma;
                foreach (var item in o.Regions4Invaders)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.Regions5Invaders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions5Invaders.GetLength(0) + Comma;
                foreach (var item in o.Regions5Invaders)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.Regions6Invaders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions6Invaders.GetLength(0) + Comma;
                foreach (var item in o.Regions6Invaders)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.Regions3Raiders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions3Raiders.GetLength(0) + Comma;
                foreach (var item in o.Regions3Raiders)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.Regions4Raiders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions4Raiders.GetLength(0) + Comma;
                foreach (var item in o.Regions4Raiders)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.Regions5Raiders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions5Raiders.GetLength(0) + Comma;
                foreach (var item in o.Regions5Raiders)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.Regions6Raiders == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Regions6Raiders.GetLength(0) + Comma;
                foreach (var item in o.Regions6Raiders)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Field order must match Serialize: four scalars, the MaxInvaders array, thirteen scalars,
        /// then the four invader lists followed by the four raider lists.
        /// </summary>
        public static InvadersSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            InvadersSetup o = new InvadersSetup();
            o.RegionTrigger = int.Parse(words[i++]);
            o.Frequency = int.Parse(words[i++]);
            o.Chances = int.Parse(words[i++]);
            o.Invaders = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.MaxInvaders = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.MaxInvaders[j] = int.Parse(words[i++]);
                }
            }
            o.HexRangeIs2Chance        = int.Parse(words[i++]);
            o.LootingtimeMin           = int.Parse(words[i++]);
            o.LootingtimeMax           = int.Parse(words[i++]);
            o.LootingratioMin          = int.Parse(words[i++]);
            o.LootingratioMax          = int.Parse(words[i++]);
            o.InvadersTributeMin       = int.Parse(words[i++]);
            o.InvadersTributeMax       = int.Parse(words[i++]);
            o.AttackTimeMin            = int.Parse(words[i++]);
            o.AttackTimeMax            = int.Parse(words[i++]);
            o.RaidersTributeMin        = int.Parse(words[i++]);
            o.RaidersTributeMax        = int.Parse(words[i++]);
            o.CastleLootingRatioMin    = int.Parse(words[i++]);
            o.CastleLootingRatioMax    = int.Parse(words[i++]);
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions3Invaders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions3Invaders[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions4Invaders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions4Invaders[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions5Invaders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions5Invaders[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions6Invaders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions6Invaders[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions3Raiders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions3Raiders[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions4Raiders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions4Raiders[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions5Raiders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions5Raiders[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Regions6Raiders = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.Regions6Raiders[j] = DecodeString(words[i++]);
                }
            }
            return o;
        }
    }

    /// <summary>
    /// Tuning for one power. Index is the external number GetPowerType maps back to this entry's
    /// position.
    /// </summary>
    [Serializable]
    public class PowerSetup
    {
        public int Index;
        /// <summary>
        /// Value per rank starting at rank 1, read at rank - 1 by GetPowerValue.
        /// </summary>
        public int[] RankValues;
        public int ActiveDuration;
        public int RefreshDuration;

        public PowerSetup()
        {
        }

        public static string Serialize(PowerSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.Index + Comma;
            if (o.RankValues == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.RankValues.GetLength(0) + Comma;
                foreach (var item in o.RankValues)
                {
                    s += item + Comma;
                }
            }
            s += o.ActiveDuration + Comma;
            s += o.RefreshDuration + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static PowerSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            PowerSetup o = new PowerSetup();
            o.Index = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.RankValues = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.RankValues[j] = int.Parse(words[i++]);
                }
            }
            o.ActiveDuration = int.Parse(words[i++]);
            o.RefreshDuration = int.Parse(words[i++]);
            return o;
        }
    }

    /// <summary>
    /// Value and cost of one consumable, indexed by ConsumableType in the parent table.
    /// </summary>
    [Serializable]
    public class ConsumableSetup
    {
        public int Value;
        public int Cost;

        public ConsumableSetup()
        {
        }

        public static string Serialize(ConsumableSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.Value + Comma;
            s += o.Cost + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static ConsumableSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            ConsumableSetup o = new ConsumableSetup();
            o.Value = int.Parse(words[i++]);
            o.Cost = int.Parse(words[i++]);
            return o;
        }
    }

    /// <summary>
    /// One band of stat limits: base stat values up to Max, inclusive, use these per-rank caps.
    /// </summary>
    [Serializable]
    public class StatLimitSetup
    {
        public int Max;
        /// <summary>
        /// One cap per unit rank index, read by GetStatLimit.
        /// </summary>
        public int[] RankValues;

        public StatLimitSetup()
        {
        }

        public static string Serialize(StatLimitSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.Max + Comma;
            if (o.RankValues == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.RankValues.GetLength(0) + Comma;
                foreach (var item in o.RankValues)
                {
                    s += item + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        public static StatLimitSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            StatLimitSetup o = new StatLimitSetup();
            o.Max = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.RankValues = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.RankValues[j] = int.Parse(words[i++]);
                }
            }
            return o;
        }
    }

    /// <summary>
    /// Value and cost of one equipment item. Value is what the equipment buff sums add up.
    /// </summary>
    [Serializable]
    public class EquipmentSetup
    {
        public int Value;
        public int Cost;

        public EquipmentSetup()
        {
        }

        public static string Serialize(EquipmentSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.Value + Comma;
            s += o.Cost + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static EquipmentSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            EquipmentSetup o = new EquipmentSetup();
            o.Value = int.Parse(words[i++]);
            o.Cost = int.Parse(words[i++]);
            return o;
        }
    }

    /// <summary>
    /// A mission's identity, rank, battlefield, reward, enemy army layout and crest. The array
    /// fields start at their default sizes so a new mission is immediately fillable.
    /// </summary>
    [Serializable]
    public class MissionSetup
    {
        public string Name;
        public int ArmyRank;
        public string NameStringID;
        public int AITier;
        public BattlefieldType Battlefield;
        public ResourceType ResourceReward;
        /// <summary>
        /// One row per army slot (9) with UnitRankCount columns; UnitTiers uses the same shape.
        /// </summary>
        public UnitType[,] UnitTypes  = new UnitType[ ArmySlotCountX * ArmySlotCountY, UnitRankCount ];
        public int[,] UnitTiers       = new int[     ArmySlotCountX * ArmySlotCountY, UnitRankCount ];
        public PowerType[] Powers     = new PowerType[ ArmyMaxPowerCount ];
        /// <summary>
        /// The field shares its name with its type, so inside this class the type has to be reached
        /// as global::CrestConfig.
        /// </summary>
        public CrestConfig  CrestConfig;

        public MissionSetup()
        {
            
        }

        public static string Serialize(MissionSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            // Both names go through EncodeString, so they may contain commas and may be null.
            s += EncodeString(o.Name) + Comma;
            s += o.ArmyRank + Comma;
            s += EncodeString(o.NameStringID) + Comma;
            s += o.AITier + Comma;
            s += o.Battlefield + Comma;
            s += o.ResourceReward + Comma;
            if (o.UnitTypes == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.UnitTypes.GetLength(0) + Comma;
                s += o.UnitTypes.GetLength(1) + Comma;
                foreach (var item in o.UnitTypes)
                {
                    s += item + Comma;
                }
            }
            if (o.UnitTiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.UnitTiers.GetLength(0) + Comma;
                s += o.UnitTiers.GetLength(1) + Comma;
                foreach (var item in o.UnitTiers)
                {
                    s += item + Comma;
                }
            }
            if (o.Powers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Powers.GetLength(0) + Comma;
                foreach (var item in o.Powers)
                {
                    s += item + Comma;
                }
            }
            s += global::CrestConfig.Serialize(o.CrestConfig) + Comma;
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// A length of -1 leaves the array the constructor created, so a null array written by
        /// Serialize reads back as a zero-filled array of the default size rather than null.
        /// </summary>
        public static MissionSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            MissionSetup o = new MissionSetup();
            o.Name = DecodeString(words[i++]);
            o.ArmyRank = int.Parse(words[i++]);
            o.NameStringID = DecodeString(words[i++]);
            o.AITier = int.Parse(words[i++]);
            o.Battlefield = (BattlefieldType)Enum.Parse(typeof(BattlefieldType), words[i++]);
            o.ResourceReward = (ResourceType)Enum.Parse(typeof(ResourceType), words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                int length2 = int.Parse(words[i++]);
                o.UnitTypes = new UnitType[length, length2];
                for (int j = 0; j < length; j++)
                {
                    for (int k = 0; k < length2; k++)
                    {
                        o.UnitTypes[j, k] = (UnitType)Enum.Parse(typeof(UnitType), words[i++]);
                    }
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                int length2 = int.Parse(words[i++]);
                o.UnitTiers = new int[length, length2];
                for (int j = 0; j < length; j++)
                {
                    for (int k = 0; k < length2; k++)
                    {
                        o.UnitTiers[j, k] = int.Parse(words[i++]);
                    }
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Powers = new PowerType[length];
                for (int j = 0; j < length; j++)
                {
                    o.Powers[j] = (PowerType)Enum.Parse(typeof(PowerType), words[i++]);
                }
            }
            // The global qualifier selects the CrestConfig type rather than this object's
            // CrestConfig field.
            o.CrestConfig = global::CrestConfig.Deserialize(words, ref i);
            return o;
        }
    }

    /// <summary>
    /// A quest: its names, completion reward, and up to ten mission names with a repeat count for
    /// each.
    /// </summary>
    [Serializable]
    public class QuestSetup
    {
        public string   Name;
        public string   NameStringID;
        public int      CompletionReward;
        /// <summary>
        /// Both arrays default to ten entries; unused name slots stay null and are written as "x".
        /// </summary>
        public string[] MissionNames = new string[10];
        public int[]    MissionRepeats = new int[10];
       

        public QuestSetup()
        {
        }

        public static string Serialize(QuestSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += EncodeString(o.Name) + Comma;
            s += EncodeString(o.NameStringID) + Comma;
            s += o.CompletionReward + Comma;
            if (o.MissionNames == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.MissionNames.GetLength(0) + Comma;
                foreach (var item in o.MissionNames)
                {
                    s += EncodeString(item) + Comma;
                }
            }
            if (o.MissionRepeats == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.MissionRepeats.GetLength(0) + Comma;
                foreach (var item in o.MissionRepeats)
                {
                    s += item + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// As with MissionSetup, a "-1" length keeps the default ten-entry arrays instead of null.
        /// </summary>
        public static QuestSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            QuestSetup o = new QuestSetup();
            o.Name = DecodeString(words[i++]);
            o.NameStringID = DecodeString(words[i++]);
            o.CompletionReward = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.MissionNames = new string[length];
                for (int j = 0; j < length; j++)
                {
                    o.MissionNames[j] = DecodeString(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.MissionRepeats = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.MissionRepeats[j] = int.Parse(words[i++]);
                }
            }
            return o;
        }
    }

    /// <summary>
    /// Silver tables used by GetSilverReward and rank thresholds used by GetMissionDifficulty.
    /// </summary>
    [Serializable]
    public class RewardSetup
    {
        /// <summary>
        /// Silver is indexed by army rank (30 by default) and SilverModifier by difficulty value (5
        /// by default).
        /// </summary>
        public int[] Silver = new int[30];
        public int[] SilverModifier = new int[5];
        /// <summary>
        /// One row per army rank. GetMissionDifficulty reads columns 0, 1, 3 and 4 of a row as
        /// thresholds.
        /// </summary>
        public int[,] ArmyVsMissionRanks = new int[30, 5];

        public RewardSetup()
        {
        }

        public static string Serialize(RewardSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            if (o.Silver == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Silver.GetLength(0) + Comma;
                foreach (var item in o.Silver)
                {
                    s += item + Comma;
                }
            }
            if (o.SilverModifier == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.SilverModifier.GetLength(0) + Comma;
                foreach (var item in o.SilverModifier)
                {
                    s += item + Comma;
                }
            }
            if (o.ArmyVsMissionRanks == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.ArmyVsMissionRanks.GetLength(0) + Comma;
                s += o.ArmyVsMissionRanks.GetLength(1) + Comma;
                foreach (var item in o.ArmyVsMissionRanks)
                {
                    s += item + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Reads the two flat arrays, then the grid as two lengths followed by its cells row by
        /// row.
        /// </summary>
        public static RewardSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            RewardSetup o = new RewardSetup();
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Silver = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.Silver[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.SilverModifier = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.SilverModifier[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                int length2 = int.Parse(words[i++]);
                o.ArmyVsMissionRanks = new int[length, length2];
                for (int j = 0; j < length; j++)
                {
                    for (int k = 0; k < length2; k++)
                    {
                        o.ArmyVsMissionRanks[j, k] = int.Parse(words[i++]);
                    }
                }
            }
            return o;
        }
    }

    /// <summary>
    /// Healing and recovery tuning: a wounded share, per-unit heal cost, and waiting times and
    /// costs for militia and for recruited units.
    /// </summary>
    [Serializable]
    public class HealSetup
    {
        public int   UnitWoundedPercentage;
        public int   HealCostForSingleUnit;
        public int   MilitiaWaitingMinutes;
        public int   MilitiaCostValue;
        /// <summary>
        /// Recruited-unit tables hold one entry per unit rank.
        /// </summary>
        public int[] RecruitedUnitWaitingMinutes = new int[UnitRankCount];
        public int[] RecruitedUnitCostValue      = new int[UnitRankCount];

        /// <summary>
        /// Converts the whole percent to a float fraction; 25 becomes 0.25.
        /// </summary>
        public float UnitWoundedFraction { get { return UnitWoundedPercentage / 100.0f; } }

        public HealSetup()
        {
        }

        public static string Serialize(HealSetup o)
        {
            if (o == null)
            {
                return "x";
            }

            string s = "v,";
            s += o.UnitWoundedPercentage + Comma;
            s += o.HealCostForSingleUnit + Comma;
            s += o.MilitiaWaitingMinutes + Comma;
            s += o.MilitiaCostValue + Comma;
            if (o.RecruitedUnitWaitingMinutes == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.RecruitedUnitWaitingMinutes.GetLength(0) + Comma;
                foreach (var item in o.RecruitedUnitWaitingMinutes)
                {
                    s += item + Comma;
                }
            }
            if (o.RecruitedUnitCostValue == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.RecruitedUnitCostValue.GetLength(0) + Comma;
                foreach (var item in o.RecruitedUnitCostValue)
                {
                    s += item + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Four scalars followed by the two rank tables, matching Serialize.
        /// </summary>
        public static HealSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            HealSetup o = new HealSetup();
            o.UnitWoundedPercentage = int.Parse(words[i++]);
            o.HealCostForSingleUnit = int.Parse(words[i++]);
            o.MilitiaWaitingMinutes = int.Parse(words[i++]);
            o.MilitiaCostValue = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.RecruitedUnitWaitingMinutes = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.RecruitedUnitWaitingMinutes[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.RecruitedUnitCostValue = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.RecruitedUnitCostValue[j] = int.Parse(words[i++]);
                }
            }
            return o;
        }
    }

    /// <summary>
    /// Per-season modifiers for world timing. Every array defaults to one entry per SeasonType
    /// value below Count.
    /// </summary>
    [Serializable]
    public class SeasonModifiersSetup
    {
        public int[] WaterSourceUpdateTime = new int[(int) SeasonType.Count];
        public int[] WaterEvaporationTime = new int[(int) SeasonType.Count];
        public int[] WaterMaxTravelStart = new int[(int) SeasonType.Count];
        public int[] WaterMaxTravelEnd = new int[(int) SeasonType.Count];
        public int[] CropGrowthTimeModifiers = new int[(int) SeasonType.Count];
        public int[] TreeGrowthTimeModifiers = new int[(int) SeasonType.Count];
        public int[] GrassGrowthTimeModifiers = new int[(int) SeasonType.Count];
        public int[] TavernProductionTimeModifiers = new int[(int) SeasonType.Count];
        public int[] BlacksmithProductionTimeModifiers = new int[(int) SeasonType.Count];
        public int[] QuarryCollectionTimeModifiers = new int[(int) SeasonType.Count];
        public int[] ConstructionTimeModifiers = new int[(int) SeasonType.Count];
        public int[] ButcherCattleModifiers = new int[(int) SeasonType.Count];

        public SeasonModifiersSetup()
        {
        }

        /// <summary>
        /// Writes the twelve arrays in declaration order, each with its own length prefix.
        /// </summary>
        public static string Serialize(SeasonModifiersSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            if (o.WaterSourceUpdateTime == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.WaterSourceUpdateTime.GetLength(0) + Comma;
                foreach (var item in o.WaterSourceUpdateTime)
                {
                    s += item + Comma;
                }
            }
            if (o.WaterEvaporationTime == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.WaterEvaporationTime.GetLength(0) + Comma;
                foreach (var item in o.WaterEvaporationTime)
                {
                    s += item + Comma;
                }
            }
            if (o.WaterMaxTravelStart == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.WaterMaxTravelStart.GetLength(0) + Comma;
                foreach (var item in o.WaterMaxTravelStart)
                {
                    s += item + Comma;
                }
            }
            if (o.WaterMaxTravelEnd == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.WaterMaxTravelEnd.GetLength(0) + Comma;
                foreach (var item in o.WaterMaxTravelEnd)
                {
                    s += item + Comma;
                }
            }
            if (o.CropGrowthTimeModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.CropGrowthTimeModifiers.GetLength(0) + Comma;
                foreach (var item in o.CropGrowthTimeModifiers)
                {
                    s += item + Comma;
                }
            }
            if (o.TreeGrowthTimeModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.TreeGrowthTimeModifiers.GetLength(0) + Comma;
                foreach (var item in o.TreeGrowthTimeModifiers)
                {
                    s += item + Comma;
                }
            }
            if (o.GrassGrowthTimeModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.GrassGrowthTimeModifiers.GetLength(0) + Comma;
                foreach (var item in o.GrassGrowthTimeModifiers)
                {
                    s += item + Comma;
                }
            }
            if (o.TavernProductionTimeModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.TavernProductionTimeModifiers.GetLength(0) + Comma;
                foreach (var item in o.TavernProductionTimeModifiers)
                {
                    s += item + Comma;
                }
            }
            if (o.BlacksmithProductionTimeModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.BlacksmithProductionTimeModifiers.GetLength(0) + Comma;
                foreach (var item in o.BlacksmithProductionTimeModifiers)
                {
                    s += item + Comma;
                }
            }
            if (o.QuarryCollectionTimeModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.QuarryCollectionTimeModifiers.GetLength(0) + Comma;
                foreach (var item in o.QuarryCollectionTimeModifiers)
                {
                    s += item + Comma;
                }
            }
            if (o.ConstructionTimeModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.ConstructionTimeModifiers.GetLength(0) + Comma;
                foreach (var item in o.ConstructionTimeModifiers)
                {
                    s += item + Comma;
                }
            }
            if (o.ButcherCattleModifiers == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.ButcherCattleModifiers.GetLength(0) + Comma;
                foreach (var item in o.ButcherCattleModifiers)
                {
                    s += item + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Reads the twelve arrays back in the same order; a "-1" leaves that season array at its
        /// default size.
        /// </summary>
        public static SeasonModifiersSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            SeasonModifiersSetup o = new SeasonModifiersSetup();
            var length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.WaterSourceUpdateTime = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.WaterSourceUpdateTime[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.WaterEvaporationTime = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.WaterEvaporationTime[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.WaterMaxTravelStart = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.WaterMaxTravelStart[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.WaterMaxTravelEnd = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.WaterMaxTravelEnd[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.CropGrowthTimeModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.CropGrowthTimeModifiers[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.TreeGrowthTimeModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.TreeGrowthTimeModifiers[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.GrassGrowthTimeModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.GrassGrowthTimeModifiers[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.TavernProductionTimeModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.TavernProductionTimeModifiers[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.BlacksmithProductionTimeModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.BlacksmithProductionTimeModifiers[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.QuarryCollectionTimeModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.QuarryCollectionTimeModifiers[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.ConstructionTimeModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.ConstructionTimeModifiers[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.ButcherCattleModifiers = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.ButcherCattleModifiers[j] = int.Parse(words[i++]);
                }
            }
            return o;
        }
    }

    /// <summary>
    /// A purchasable gold package with fixed prices in cents for three currencies.
    /// </summary>
    [Serializable]
    public class ShopPackageSetup
    {
        public int GoldAmount;
        public int CostCentsInUsd;
        public int CostCentsInGbp;
        public int CostCentsInEur;

        public ShopPackageSetup()
        {
            
        }

        /// <summary>
        /// Unlisted currencies fall back to the USD price.
        /// </summary>
        public int GetCost(CurrencyType currency)
        {
            switch (currency)
            {
                case CurrencyType.USD: return CostCentsInUsd;
                case CurrencyType.GBP: return CostCentsInGbp;
                case CurrencyType.Eur: return CostCentsInEur;
                default: return CostCentsInUsd;
            }
        }

        public static string Serialize(ShopPackageSetup o)
        {
            if (o == null)
            {
                return "x";
            }

            string s = "v,";
            s += o.GoldAmount + Comma;
            s += o.CostCentsInUsd + Comma;
            s += o.CostCentsInGbp + Comma;
            s += o.CostCentsInEur + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static ShopPackageSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            ShopPackageSetup o = new ShopPackageSetup();
            o.GoldAmount = int.Parse(words[i++]);
            o.CostCentsInUsd = int.Parse(words[i++]);
            o.CostCentsInGbp = int.Parse(words[i++]);
            o.CostCentsInEur = int.Parse(words[i++]);
            return o;
        }
    }

    /// <summary>
    /// A master's effect, its strength, its objective and the buildings it may occupy.
    /// </summary>
    [Serializable]
    public class MasterDetails
    {
        public MasterType MasterType;
        public MasterEffectType EffectType;
        public int EffectValue;
        public GridCellType[] LegalBuildings;
        public MasterObjective Objective;

        public MasterDetails(MasterType masterType, MasterObjective objective, MasterEffectType effectType, int effectValue, List<GridCellType> legalBuildings)
        {
            this.MasterType = masterType;
            this.Objective = objective;
            this.EffectType = effectType;
            this.EffectValue = effectValue;
            // Copies the list into a new array, so later changes to the caller's list do not reach
            // this object.
            this.LegalBuildings = legalBuildings.ToArray();
        }

        public MasterDetails()
        {
        }
        
        /// <summary>
        /// Linear membership test over LegalBuildings.
        /// </summary>
        public bool CanOccupyBuilding(GridCellType cellType)
        {
            foreach (GridCellType legalBuilding in LegalBuildings)
            {
                if (legalBuilding == cellType)
                {
                    return true;
                }
            }

            return false;
        }

        public static string Serialize(MasterDetails o)
        {
            if (o == null)
            {
                return "x";
            }

            string s = "v,";
            s += o.MasterType + Comma;
            s += o.EffectType + Comma;
            s += o.EffectValue + Comma;
            if (o.LegalBuildings == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.LegalBuildings.GetLength(0) + Comma;
                foreach (var item in o.LegalBuildings)
                {
                    s += item + Comma;
                }
            }
            // The objective is a nested object written after the building list.
            s += MasterObjective.Serialize(o.Objective) + Comma;
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Enum fields are parsed by member name, in the same order Serialize writes them.
        /// </summary>
        public static MasterDetails Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }

            MasterDetails o = new MasterDetails();
            o.MasterType  = (MasterType)Enum.Parse(typeof(MasterType), words[i++]);
            o.EffectType  = (MasterEffectType)Enum.Parse(typeof(MasterEffectType), words[i++]);
            o.EffectValue = int.Parse(words[i++]);
            int length    = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.LegalBuildings = new GridCellType[length];
                for (int j = 0; j < length; j++)
                {
                    o.LegalBuildings[j] = (GridCellType)Enum.Parse(typeof(GridCellType), words[i++]);
                }
            }
            o.Objective = MasterObjective.Deserialize(words, ref i);
            return o;
        }
    }

    /// <summary>
    /// Outpost tuning: a resource cap, reward percentages per leaderboard bracket, and the list of
    /// outpost maps.
    /// </summary>
    [Serializable]
    public class OutpostSetup
    {
        public int                       ResourceCap;
        /// <summary>
        /// One percentage per RewardMultiplierType value below Count, five by default.
        /// </summary>
        public int[]                     RewardPercentages = new int[(int)RewardMultiplierType.Count];
        public OutpostMapSetup[]         MapSetups;

        public OutpostSetup()
        {

        }

        public static string Serialize(OutpostSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.ResourceCap + Comma;
            if (o.RewardPercentages == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.RewardPercentages.GetLength(0) + Comma;
                foreach (var item in o.RewardPercentages)
                {
                    s += item + Comma;
                }
            }
            if (o.MapSetups == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.MapSetups.GetLength(0) + Comma;
                foreach (var item in o.MapSetups)
                {
                    s += OutpostMapSetup.Serialize(item) + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Reads the cap, the percentage array and the map list, each map through its own
        /// Deserialize.
        /// </summary>
        public static OutpostSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            OutpostSetup o = new OutpostSetup();
            o.ResourceCap = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.RewardPercentages = new int[length];
                for (int j = 0; j < length; j++)
                {
                    o.RewardPercentages[j] = int.Parse(words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.MapSetups = new OutpostMapSetup[length];
                for (int j = 0; j < length; j++)
                {
                    o.MapSetups[j] = OutpostMapSetup.Deserialize(words, ref i);
                }
            }
            return o;
        }

        /// <summary>
        /// Cost categories for shipping; Count is a sentinel, three, which matches the default
        /// length of OutpostMapSetup.ShipCosts.
        /// </summary>
        public enum ShipsCostType
        {
            Longship,
            SmallFleet,
            LargeFleet,
            Count
        }

        /// <summary>
        /// Leaderboard brackets; Count (five) sizes RewardPercentages.
        /// </summary>
        public enum RewardMultiplierType
        {
            First,
            Second,
            Third,
            Top10,
            Top35,
            Count
        }

        /// <summary>
        /// One outpost map: names, season, starting resources, the shipment description and three
        /// ship costs.
        /// </summary>
        [Serializable]
        public class OutpostMapSetup
        {
            public string                   MapName;
            public string                   SceneName;
            public SeasonType               Season;
            public KingdomsRealm.ConstructionCost StartResources;
            public KingdomsRealm.ConstructionCost ShipmentDesc;
            public int[]                    ShipCosts = new int[3];

            /// <summary>
            /// Builds a map from a positional token list, separate from the v/x stream format. It
            /// reads 16 tokens starting at index 0: two names, the season, five start resources,
            /// five shipment amounts and three ship costs, with no markers, length prefix or
            /// semicolon decoding.
            /// </summary>
            public OutpostMapSetup(string[] words)
            {
                int wordIndex = 0;
                MapName = words[wordIndex++];
                SceneName = words[wordIndex++];
                Season = (SeasonType)System.Enum.Parse(typeof(SeasonType), words[wordIndex++]);
                // Only these five resource members are set for the start resources;
                // CraftingMaterial is not assigned here.
                StartResources = new KingdomsRealm.ConstructionCost()
                {
                    Gold = int.Parse(words[wordIndex++]),
                    Silver = int.Parse(words[wordIndex++]),
                    Food = int.Parse(words[wordIndex++]),
                    Stone = int.Parse(words[wordIndex++]),
                    Wood = int.Parse(words[wordIndex++]),
                };
                // The shipment description sets CraftingMaterial instead of Gold, so Gold is the
                // member left unassigned.
                ShipmentDesc = new KingdomsRealm.ConstructionCost()
                {
                    Silver = int.Parse(words[wordIndex++]),
                    Food = int.Parse(words[wordIndex++]),
                    Stone = int.Parse(words[wordIndex++]),
                    Wood = int.Parse(words[wordIndex++]),
                    CraftingMaterial = int.Parse(words[wordIndex++]),
                };
                ShipCosts[0] = int.Parse(words[wordIndex++]);
                ShipCosts[1] = int.Parse(words[wordIndex++]);
                ShipCosts[2] = int.Parse(words[wordIndex++]);
            }

            public OutpostMapSetup()
            {
            }

            /// <summary>
            /// The two resource descriptions are nested objects written by ConstructionCost's own
            /// Serialize, followed by the ship cost array with a length prefix.
            /// </summary>
            public static string Serialize(OutpostMapSetup o)
            {
                if (o == null)
                {
                    return "x";
                }

                string s = "v,";
                s += EncodeString(o.MapName) + Comma;
                s += EncodeString(o.SceneName) + Comma;
                s += o.Season + Comma;
                s += KingdomsRealm.ConstructionCost.Serialize(o.StartResources) + Comma;
                s += KingdomsRealm.ConstructionCost.Serialize(o.ShipmentDesc) + Comma;
                if (o.ShipCosts == null)
                {
                    s += "-1" + Comma;
                }
                else
                {
                    s += o.ShipCosts.GetLength(0) + Comma;
                    foreach (var item in o.ShipCosts)
                    {
                        s += item + Comma;
                    }
                }
                return s.Substring(0, s.Length - 1);
            }

            /// <summary>
            /// Reads the stream written by Serialize, not the positional list the word-array
            /// constructor takes.
            /// </summary>
            public static OutpostMapSetup Deserialize(string[] words, ref int i)
            {
                if (words[i++] == "x")
                {
                    return null;
                }
                OutpostMapSetup o = new OutpostMapSetup();
                o.MapName = DecodeString(words[i++]);
                o.SceneName = DecodeString(words[i++]);
                o.Season = (SeasonType)Enum.Parse(typeof(SeasonType), words[i++]);
                o.StartResources = KingdomsRealm.ConstructionCost.Deserialize(words, ref i);
                o.ShipmentDesc = KingdomsRealm.ConstructionCost.Deserialize(words, ref i);
                int length = int.Parse(words[i++]);
                if (length >= 0)
                {
                    o.ShipCosts = new int[length];
                    for (int j = 0; j < length; j++)
                    {
                        o.ShipCosts[j] = int.Parse(words[i++]);
                    }
                }
                return o;
            }
        }
    }

    /// <summary>
    /// Crafting tuning. The arrays hold the craftable items, the resource per stage, the chances
    /// per building tier step and the quality boundaries per tier.
    /// </summary>
    [Serializable]
    public class CraftingSetup
    {
        public int ProductionTime;
        public int CraftsmanSpeedup;
        public int Gold;
        public Craft[]             Crafts             = new Craft[CraftingTypeCount];
        public ResourceType[]      StageResources     = new ResourceType[CraftingStageCount];
        /// <summary>
        /// One fewer entry than building tiers (2), while CraftResultBoundaries has one per tier
        /// (3).
        /// </summary>
        public CraftingChances[]   CraftingChanceValues = new CraftingChances[BuildingTierCount - 1];
        public ResultBoundaries[]  CraftResultBoundaries = new ResultBoundaries[BuildingTierCount];

        public CraftingSetup()
        {
        }

        public static string Serialize(CraftingSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            if (o.Crafts == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Crafts.GetLength(0) + Comma;
                foreach (var item in o.Crafts)
                {
                    s += Craft.Serialize(item) + Comma;
                }
            }
            if (o.StageResources == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.StageResources.GetLength(0) + Comma;
                foreach (var item in o.StageResources)
                {
                    s += item + Comma;
                }
            }
            if (o.CraftingChanceValues == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.CraftingChanceValues.GetLength(0) + Comma;
                foreach (var item in o.CraftingChanceValues)
                {
                    s += CraftingChances.Serialize(item) + Comma;
                }
            }
            if (o.CraftResultBoundaries == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.CraftResultBoundaries.GetLength(0) + Comma;
                foreach (var item in o.CraftResultBoundaries)
                {
                    s += ResultBoundaries.Serialize(item) + Comma;
                }
            }
            // The three scalars are written after the arrays, the reverse of their declaration
            // order; Deserialize reads them last as well.
            s += o.ProductionTime + Comma;
            s += o.CraftsmanSpeedup + Comma;
            s += o.Gold + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static CraftingSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            CraftingSetup o = new CraftingSetup();
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Crafts = new Craft[length];
                for (int j = 0; j < length; j++)
                {
                    o.Crafts[j] = Craft.Deserialize(words, ref i);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.StageResources = new ResourceType[length];
                for (int j = 0; j < length; j++)
                {
                    o.StageResources[j] = (ResourceType)Enum.Parse(typeof(ResourceType), words[i++]);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.CraftingChanceValues = new CraftingChances[length];
                for (int j = 0; j < length; j++)
                {
                    o.CraftingChanceValues[j] = CraftingChances.Deserialize(words, ref i);
                }
            }
            length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.CraftResultBoundaries = new ResultBoundaries[length];
                for (int j = 0; j < length; j++)
                {
                    o.CraftResultBoundaries[j] = ResultBoundaries.Deserialize(words, ref i);
                }
            }
            // Matches Serialize, which puts these scalars after all four arrays.
            o.ProductionTime = int.Parse(words[i++]);
            o.CraftsmanSpeedup = int.Parse(words[i++]);
            o.Gold = int.Parse(words[i++]);
            return o;
        }

        /// <summary>
        /// Material count, gold multiplier and three quality values for one craftable item type.
        /// </summary>
        [Serializable]
        public class Craft
        {
            public CraftingItemType Type;
            public int CraftingMaterialCount;
            public int GoldCostMulitplier;
            public int Quality1;
            public int Quality2;
            public int Quality3;

            public Craft()
            {
            }

            public static string Serialize(Craft o)
            {
                if (o == null)
                {
                    return "x";
                }
                string s = "v,";
                s += o.Type + Comma;
                s += o.CraftingMaterialCount + Comma;
                s += o.GoldCostMulitplier + Comma;
                s += o.Quality1 + Comma;
                s += o.Quality2 + Comma;
                s += o.Quality3 + Comma;
                return s.Substring(0, s.Length - 1);
            }

            public static Craft Deserialize(string[] words, ref int i)
            {
                if (words[i++] == "x")
                {
                    return null;
                }
                Craft o = new Craft();
                o.Type = (CraftingItemType)Enum.Parse(typeof(CraftingItemType), words[i++]);
                o.CraftingMaterialCount = int.Parse(words[i++]);
                o.GoldCostMulitplier = int.Parse(words[i++]);
                o.Quality1 = int.Parse(words[i++]);
                o.Quality2 = int.Parse(words[i++]);
                o.Quality3 = int.Parse(words[i++]);
                return o;
            }
        }

        /// <summary>
        /// A value paired with per-tier chance and quality tables, three entries each by default.
        /// </summary>
        [Serializable]
        public class CraftingChances
        {
            public int Value;
            public int[] Chances = new int[BuildingTierCount];
            public int[] Quality = new int[BuildingTierCount];

            public CraftingChances()
            {
            }

            public static string Serialize(CraftingChances o)
            {
                if (o == null)
                {
                    return "x";
                }
                string s = "v,";
                s += o.Value + Comma;
                if (o.Chances == null)
                {
                    s += "-1" + Comma;
                }
                else
                {
                    s += o.Chances.GetLength(0) + Comma;
                    foreach (var item in o.Chances)
                    {
                        s += item + Comma;
                    }
                }
                if (o.Quality == null)
                {
                    s += "-1" + Comma;
                }
                else
                {
                    s += o.Quality.GetLength(0) + Comma;
                    foreach (var item in o.Quality)
                    {
                        s += item + Comma;
                    }
                }
                return s.Substring(0, s.Length - 1);
            }

            public static CraftingChances Deserialize(string[] words, ref int i)
            {
                if (words[i++] == "x")
                {
                    return null;
                }
                CraftingChances o = new CraftingChances();
                o.Value = int.Parse(words[i++]);
                int length = int.Parse(words[i++]);
                if (length >= 0)
                {
                    o.Chances = new int[length];
                    for (int j = 0; j < length; j++)
                    {
                        o.Chances[j] = int.Parse(words[i++]);
                    }
                }
                length = int.Parse(words[i++]);
                if (length >= 0)
                {
                    o.Quality = new int[length];
                    for (int j = 0; j < length; j++)
                    {
                        o.Quality[j] = int.Parse(words[i++]);
                    }
                }
                return o;
            }
        }

        /// <summary>
        /// A crafting quality result and the value that bounds it.
        /// </summary>
        [Serializable]
        public class ResultBoundaries
        {
            public CraftingQualityType ResultType;
            public int Value;

            public ResultBoundaries()
            {
            }

            public static string Serialize(ResultBoundaries o)
            {
                if (o == null)
                {
                    return "x";
                }
                string s = "v,";
                s += o.ResultType + Comma;
                s += o.Value + Comma;
                return s.Substring(0, s.Length - 1);
            }

            public static ResultBoundaries Deserialize(string[] words, ref int i)
            {
                if (words[i++] == "x")
                {
                    return null;
                }
                ResultBoundaries o = new ResultBoundaries();
                o.ResultType = (CraftingQualityType)Enum.Parse(typeof(CraftingQualityType), words[i++]);
                o.Value = int.Parse(words[i++]);
                return o;
            }
        }
    }

    /// <summary>
    /// A daily reward entry: weighted resources plus a MinID to MaxID pair written after the
    /// resource list.
    /// </summary>
    [Serializable]
    public class DailyRewardSetup
    {
        public Resource[] Resources;
        public int MinID;
        public int MaxID;

        public DailyRewardSetup()
        {
        }

        public static string Serialize(DailyRewardSetup o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            if (o.Resources == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.Resources.GetLength(0) + Comma;
                foreach (var item in o.Resources)
                {
                    s += Resource.Serialize(item) + Comma;
                }
            }
            s += o.MinID + Comma;
            s += o.MaxID + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static DailyRewardSetup Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            DailyRewardSetup o = new DailyRewardSetup();
            int length = int.Parse(words[i++]);
            if (length >= 0)
            {
                o.Resources = new Resource[length];
                for (int j = 0; j < length; j++)
                {
                    o.Resources[j] = Resource.Deserialize(words, ref i);
                }
            }
            // The two ids follow the resource list in the stream, so the list's count prefix must
            // be right for these to parse.
            o.MinID = int.Parse(words[i++]);
            o.MaxID = int.Parse(words[i++]);
            return o;
        }

        /// <summary>
        /// One possible daily resource: its type name, a chance, and three amounts by default.
        /// </summary>
        [Serializable]
        public class Resource
        {
            public string TypeName;
            public int Chance;
            public int[] Amounts = new int[3];

            public Resource()
            {
            }

            /// <summary>
            /// Amounts are written before TypeName and Chance, the reverse of their declaration
            /// order, and Deserialize mirrors that.
            /// </summary>
            public static string Serialize(Resource o)
            {
                if (o == null)
                {
                    return "x";
                }
                string s = "v,";
                if (o.Amounts == null)
                {
                    s += "-1" + Comma;
                }
                else
                {
                    s += o.Amounts.GetLength(0) + Comma;
                    foreach (var item in o.Amounts)
                    {
                        s += item + Comma;
                    }
                }
                s += EncodeString(o.TypeName) + Comma;
                s += o.Chance + Comma;
                return s.Substring(0, s.Length - 1);
            }

            public static Resource Deserialize(string[] words, ref int i)
            {
                if (words[i++] == "x")
                {
                    return null;
                }
                Resource o = new Resource();
                int length = int.Parse(words[i++]);
                if (length >= 0)
                {
                    o.Amounts = new int[length];
                    for (int j = 0; j < length; j++)
                    {
                        o.Amounts[j] = int.Parse(words[i++]);
                    }
                }
                o.TypeName = DecodeString(words[i++]);
                o.Chance = int.Parse(words[i++]);
                return o;
            }
        }
    }

    /// <summary>
    /// One honor rule: which game action it rewards and how much. The amount is either a flat value
    /// or a per-item rate.
    /// </summary>
    [Serializable]
    public class HonorObjective
    {
        public HonorObjectiveType   ObjectiveType;
        public int                  BaseHonorValue;
        public bool                 HonorValueIsPercentage;

        public HonorObjective()
        {
            
        }

        public HonorObjective(HonorObjectiveType objectiveType, int honorValue, bool honorValueIsPercentage)
        {
            ObjectiveType          = objectiveType;
            BaseHonorValue         = honorValue;
            HonorValueIsPercentage = honorValueIsPercentage;
        }

        /// <summary>
        /// With the percentage flag set, the base is a per-item rate (50 becomes 0.5). Otherwise it
        /// is used as is. Only the per-item objectives below use this rate.
        /// </summary>
        public float GetHonorValue()
        {
            return HonorValueIsPercentage ? BaseHonorValue / 100.0f : BaseHonorValue;
        }

        /// <summary>
        /// Returns the honor this objective grants for one action, or 0 when the action does not
        /// match. Flat objectives pay BaseHonorValue directly and ignore the percentage flag.
        /// </summary>
        public int HandleGameAction(GameAction action)
        {
            switch (ObjectiveType)
            {
                case HonorObjectiveType.ConstructBuilding:
                    var pAction = action as GameActionConstructionComplete;
                    // Pays for a finished construction unless the cell is a clear type or one of
                    // Path, Tree, Raising, Lowering, TownWall or Dam.
                    return pAction != null && !GridCellTypeInfo.IsClearType(action.CellType) && pAction.CellType != GridCellType.Path && pAction.CellType != GridCellType.Tree && pAction.CellType != GridCellType.Raising && pAction.CellType != GridCellType.Lowering && pAction.CellType != GridCellType.TownWall && pAction.CellType != GridCellType.Dam ? BaseHonorValue : 0;
                
                case HonorObjectiveType.CollectResource:
                    if (action is GameActionPickupsTaken)
                    {
                        int foodGained  = (action as GameActionPickupsTaken).ResourceCount(ResourceType.Food);
                        int stoneGained = (action as GameActionPickupsTaken).ResourceCount(ResourceType.Stone);
                        int woodGained  = (action as GameActionPickupsTaken).ResourceCount(ResourceType.Wood);
                        int silverGained= (action as GameActionPickupsTaken).ResourceCount(ResourceType.Silver);

                        // Sums food, stone, wood and silver picked up, multiplies by the rate and
                        // rounds up. Three items at a 50 percent rate give 1.5, paid as 2; with
                        // the flag off and a base of 2, three items pay 6.
                        int honorGained = (int) Math.Ceiling((double) ((foodGained + stoneGained + woodGained + silverGained) * GetHonorValue()));
                        
                        return honorGained;
                    }
                    return 0;

                // Region indices are zero-based here: OpenRegion2 matches index 1, and each later
                // objective matches one index higher.
                case HonorObjectiveType.OpenRegion2:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 1 ? BaseHonorValue : 0;

                case HonorObjectiveType.OpenRegion3:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 2 ? BaseHonorValue : 0;

                case HonorObjectiveType.OpenRegion4:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 3 ? BaseHonorValue : 0;

                case HonorObjectiveType.OpenRegion5:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 4 ? BaseHonorValue : 0;

                // NewRank is zero-based, so tier 2 is rank 1 and tier 3 is rank 2.
                case HonorObjectiveType.UpgradeBuildingToTier2:
                    return action is GameActionBuildingUpgraded && (action as GameActionBuildingUpgraded).NewRank == 1 ? BaseHonorValue : 0;

                case HonorObjectiveType.UpgradeBuildingToTier3:
                    return action is GameActionBuildingUpgraded && (action as GameActionBuildingUpgraded).NewRank == 2  ? BaseHonorValue : 0;

                // Peasants, craftsmen and gold are each priced per item at the objective's rate
                // and rounded up, as with the other resources.
                case HonorObjectiveType.CollectPeasant:
                    return action is GameActionPickupsTaken ? (int)Math.Ceiling((double)((action as GameActionPickupsTaken).ResourceCount(ResourceType.Worker) * GetHonorValue())) : 0;

                case HonorObjectiveType.CollectCraftsman:
                    return action is GameActionPickupsTaken ? (int)Math.Ceiling((double)((action as GameActionPickupsTaken).ResourceCount(ResourceType.SkilledWorker) * GetHonorValue())) : 0;

                case HonorObjectiveType.CollectGold:
                    return action is GameActionPickupsTaken ? (int)Math.Ceiling((double)((action as GameActionPickupsTaken).ResourceCount(ResourceType.Gold) * GetHonorValue())) : 0;

                // The Conquer objectives react to the same region-opening action and indices as
                // the Open objectives, with ConquerRegion6 adding index 5.
                case HonorObjectiveType.ConquerRegion2:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 1  ? BaseHonorValue : 0;

                case HonorObjectiveType.ConquerRegion3:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 2 ? BaseHonorValue : 0;

                case HonorObjectiveType.ConquerRegion4:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 3 ? BaseHonorValue : 0;

                case HonorObjectiveType.ConquerRegion5:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 4 ? BaseHonorValue : 0;

                case HonorObjectiveType.ConquerRegion6:
                    return action is GameActionOpenRegion && (action as GameActionOpenRegion).RegionIndex == 5 ? BaseHonorValue : 0;

                // Any objective type not listed throws, which makes the generic branch of
                // CalcHonorRewardForGameAction throw as well.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static string Serialize(HonorObjective o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.ObjectiveType + Comma;
            s += o.BaseHonorValue + Comma;
            // The flag is written as True or False for bool.Parse to read back.
            s += o.HonorValueIsPercentage + Comma;
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Parses the objective type by member name, then the base value and the flag.
        /// </summary>
        public static HonorObjective Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            HonorObjective o = new HonorObjective();
            o.ObjectiveType          = (HonorObjectiveType)Enum.Parse(typeof(HonorObjectiveType), words[i++]);
            o.BaseHonorValue         = int.Parse(words[i++]);
            o.HonorValueIsPercentage = bool.Parse(words[i++]);
            return o;
        }
    }

    /// <summary>
    /// Results of the upgrade checks. CanUnitUpgradeStat and CanUnitUpgradeSkill here return
    /// Possible, InsufficientExperience, NeedToUpgradeRank, MaxedOut, CantUpgrade and
    /// AlreadySpentPointsOnAnotherSkill.
    /// </summary>
    public enum CanUpgradeMessageType
    {
        Possible,
        InsufficientExperience,
        NeedToUpgradeRank,
        MaxedOut,
        Detached,
        NeedToCompleteUpgradesBeforeUpgradingDifferentSKill,
        NeedToReachMinimumStatUpgrades,
        NeedToLevelUpBuilding,
        CantUpgrade,
        AlreadySpentPointsOnAnotherSkill
    }

    public enum PlayerGoldRewardTypes
    {
        StartingGold,
        RegistrationGold,
        CrossPlatformGold,
        RealmResetCompensation,
        Count,
        /// <summary>
        /// None is defined as Count, so both share the value one past the last real reward type.
        /// </summary>
        None = Count
    }

    /// <summary>
    /// How a unit is obtained; stored on UnitSetup.Source and written by member name.
    /// </summary>
    public enum SourceType
    {
        Free,
        Consumable,
        Building,
        NPC
    }
}
