/*
 * Computes post-battle results from an army and its military config: a reward bonus from medal
 * equipment, PvE difficulty from army ranks, and experience. CalculateExperience fills per-type
 * counts and points and adjusts victory points after a won tutorial. It then adds the total to
 * each eligible unit's Experience in the config, scaled by medal and master bonuses and capped.
 */
using System;

namespace KingdomsBattle
{
    public static class BattleStats
    {
        /// <summary>
        /// Sums each counted unit's StAndrewMedal value as a fraction; for example, two units at 5
        /// give 0.10. Artillery and units missing from the config add nothing.
        /// </summary>
        public static double RewardBonusChance(ArmyModel clientArmy, MilitaryConfig militaryConfig)
        {
            Double rewardBonusPercentage = 0.0f;
            foreach (UnitModel unitModel in clientArmy.Units)
            {
                MilitaryConfig.Unit configUnit = militaryConfig.GetUnit(unitModel.MilitaryConfigID);
                if (configUnit == null || unitModel.IsArtillery)
                    continue;

                rewardBonusPercentage += (float)((Fixed32)unitModel.GetEquipmentValue(EquipmentItemType.StAndrewMedal) / Fixed32.OneHundred);
            }

            return rewardBonusPercentage;
        }

        public static DifficultyType PvEBattleDifficulty(int yourArmyRank, string missionName, BattleSystemSetup battleSystemSettings)
        {
            BattleSystemSetup.MissionSetup missionSettings = battleSystemSettings.GetMission(missionName);

            // A mission not found in the settings is treated as an opponent two ranks below the
            // player.
            int opponentArmyRank = missionSettings == null ? yourArmyRank - 2 : missionSettings.ArmyRank;

            return battleSystemSettings.GetMissionDifficulty(yourArmyRank, opponentArmyRank);
        }

        public static ArmyExperience CalculateExperience(bool clientWon, bool clientSurrendered, bool opponentSurrendered,
                                                         DifficultyType difficulty, 
                                                         MilitaryConfig militaryConfig, ArmyModel clientArmy, int clientDeadUnitCount, int enemyDeadUnitCount,
                                                         bool isDuelBattle, bool isTutorialBattle, bool initialFirstBlood, int unitXPMultiplier, bool hasAdvisor,
                                                         BattleSystemSetup battleSystemSettings)
        {
            ArmyExperience exp = new ArmyExperience
                                 {
                                    Won = clientWon,
                                    Surrendered = clientSurrendered,
                                    MilitaryAdvisorBonusPercent = battleSystemSettings.GetAdvisorEffectPercent(AdvisorEffectType.Military),
                                    InitialFirstBlood = initialFirstBlood,
                                    FirstBloodBonusPercent = 100 * (unitXPMultiplier - 1),
                                    HasAssociatedMilitaryAdvisor = hasAdvisor,
                                    Difficulty = difficulty
                                 };

            // Counts and points are filled only above TutorialWin difficulty and when the client
            // did not surrender. Normal, Challenging, and Hard-or-above wins each set a different
            // victory count.
            if (difficulty > DifficultyType.TutorialWin && !clientSurrendered)
            {               
                 exp.ExperienceCounts[(int)ExperienceType.EasyVictory]           = (clientWon && difficulty == DifficultyType.Normal) ? 1 : 0;
                 exp.ExperienceCounts[(int)ExperienceType.MediumVictory]       = (clientWon && difficulty == DifficultyType.Challenging) ? 1 : 0;
                 exp.ExperienceCounts[(int)ExperienceType.HardVictory]           = (clientWon && difficulty >= DifficultyType.Hard) ? 1 : 0;
                 exp.ExperienceCounts[(int)ExperienceType.Defeat]      = (clientWon ? 0 : 1);
                 exp.ExperienceCounts[(int)ExperienceType.EnemyUnitKilled]   = enemyDeadUnitCount;
                 exp.ExperienceCounts[(int)ExperienceType.NoUnitsLost] = (clientDeadUnitCount == 0) ? 1 : 0;
                 exp.ExperienceCounts[(int)ExperienceType.HumanOpponent]    = isDuelBattle ? 1 : 0;
                 exp.ExperienceCounts[(int)ExperienceType.EnemyFled] = opponentSurrendered ? 1 : 0;
                
                for (int i = 0; i < exp.ExperienceCounts.Length; i++)
                {
                    // Each type's points are the settings' value for that type times its count, so
                    // EnemyUnitKilled points scale with kills.
                    exp.ExperiencePoints[i] = battleSystemSettings.ExperiencePoints[i] * exp.ExperienceCounts[i];
                }
            }

            // After a won tutorial, victory points are repriced at the cost of upgrading the first
            // Swordsmen unit's Attack. Only victory types whose count is already set receive
            // points.
            if (isTutorialBattle && clientWon)
            {
                MilitaryConfig.Unit swordUnit = null;
                foreach (UnitModel unitModel in clientArmy.Units)
                {          
                    var configUnit = militaryConfig.GetUnit(unitModel.MilitaryConfigID);
                    if (configUnit != null)
                        if (configUnit.Type == UnitType.Swordsmen)
                        {
                            swordUnit = configUnit;
                            break;
                        }
                }

                if(swordUnit != null)
                {
                    int tutorialBonusPoints = battleSystemSettings.GetUpgradeStatExperienceCost(swordUnit, StatType.Attack);
                    exp.ExperiencePoints[(int)ExperienceType.EasyVictory] = exp.ExperienceCounts[(int)ExperienceType.EasyVictory] * tutorialBonusPoints;
                    exp.ExperiencePoints[(int)ExperienceType.MediumVictory] = exp.ExperienceCounts[(int)ExperienceType.MediumVictory] * tutorialBonusPoints;
                    exp.ExperiencePoints[(int)ExperienceType.HardVictory] = exp.ExperienceCounts[(int)ExperienceType.HardVictory] * tutorialBonusPoints;
                }               
            }

            // Each non-reserve unit found in the config gains the same total, scaled and rounded
            // up. For example, 200 points with a StGeorgeMedal value of 50 and no master effect
            // give ceil(200 * 1.5) = 300.
            foreach (UnitModel unitModel in clientArmy.Units)
            {
                MilitaryConfig.Unit configUnit = militaryConfig.GetUnit(unitModel.MilitaryConfigID);
                if (!unitModel.IsReserve && configUnit != null)
                {
                    float stGeorgeExperienceBonus = 1 + (unitModel.GetEquipmentValue(EquipmentItemType.StGeorgeMedal) / 100.0f);
                    float masterXPBonus = 1 + ((configUnit.MasterEffectType == MasterEffectType.IncreaseUnitXPFromBattles) ? battleSystemSettings.GetMasterDetailsByEffect(configUnit.MasterEffectType).EffectValue / 100.0f : 0);
                    configUnit.Experience += (int)Math.Ceiling(exp.TotalExperiencePoints * stGeorgeExperienceBonus * masterXPBonus);
                    // Experience is written straight into the config's unit entry and capped at
                    // ExperienceCap.
                    configUnit.Experience = Math.Min(configUnit.Experience, battleSystemSettings.ExperienceCap);
                }
            }

            return exp;
        }
    }
}
