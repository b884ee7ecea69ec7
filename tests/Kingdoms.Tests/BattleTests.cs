/*
 * Runs the battle simulation and its server-side bookkeeping through the game's own types and
 * checks what they produce. Shared builders make a system setup in which each unit type has one
 * record on all four tiers, a uniform animation setup and a seven-unit army. Battle passes every
 * setup and army through its Serialize/Deserialize pair before building a BattleSimulation, so
 * each fact also covers the text form. Update always takes an absolute target step: RunToWinner
 * strides 50 steps at a time, RunUntil goes one step at a time, and Digest renders the whole
 * battlefield as a string so two runs can be compared.
 */
using System;
using System.Collections.Generic;
using KingdomsBattle;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The battle simulation and its server-side maths, driven through the game's own classes.
    /// Setup records and armies are built with the project's types and passed as their text form.
    /// </summary>
    public class BattleTests
    {
        // ---- test data -------------------------------------------------------------------------

        static BattleSystemSetup.UnitSetup Unit(UnitType type, MeleeType melee, ContactWeaponType weapon, RangeWeaponType range, ShieldType shield, ArmourType armour, int attack, int defence, int rangeAttack = 0)
        {
            // Every unit gets a 4 by 2 block of soldiers, the same charge, discipline and
            // artillery numbers, and one rank-1 Enrage skill, so callers only vary type, fighting
            // style, gear and attack values.
            return new BattleSystemSetup.UnitSetup
            {
                Type = type, MeleeType = melee, SoldierCountX = 4, SoldierCountY = 2, Attack = attack, Defence = defence, RangeAttack = rangeAttack,
                Charge = 20, DisciplinePercent = 70, ContactWeapon = weapon, RangeWeapon = range, Shield = shield, Armour = armour,
                Skills = new[] { new BattleSystemSetup.UnitSetup.SkillSetup { Type = SkillType.Enrage, Rank = 1 } },
                ArtilleryProjectileCount = 3, ArtilleryImpactRadius = 3, ArtilleryDamageRadius = 2, ArtilleryReloadTime = 8,
            };
        }

        /// <summary>
        /// Fills a rows-by-columns table with one value, for rule tables that only need to exist
        /// and be uniform.
        /// </summary>
        static int[,] Table(int rows, int columns, int value)
        {
            var table = new int[rows, columns];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    table[r, c] = value;
            return table;
        }

        /// <summary>
        /// Each listed type's single UnitSetup object is stored in all four tier columns, so the
        /// tier never changes a unit's stats; types not in the list stay null.
        /// </summary>
        static BattleSystemSetup SystemSetup()
        {
            // The experience fact relies on the 1000 cap here: a second award must stop at it.
            var s = new BattleSystemSetup { KillChanceMinPercent = 5, KillChanceMaxPercent = 95, CavalryDeflectRangeAttackChancePercent = 20, ExperienceCap = 1000 };
            s.Units = new BattleSystemSetup.UnitSetup[(int)UnitType.Count, 4];
            foreach (var u in new[]
            {
                Unit(UnitType.Swordsmen, MeleeType.Melee, ContactWeaponType.ShortSword, RangeWeaponType.None, ShieldType.Medium, ArmourType.ChainMail, 40, 30),
                Unit(UnitType.Spearmen, MeleeType.Spear, ContactWeaponType.Spear, RangeWeaponType.None, ShieldType.Large, ArmourType.SoftLeather, 30, 40),
                Unit(UnitType.LongbowArchers, MeleeType.Melee, ContactWeaponType.Dagger, RangeWeaponType.LongBow, ShieldType.None, ArmourType.Cloth, 20, 10, 50),
                Unit(UnitType.LightCavalry, MeleeType.Cavalry, ContactWeaponType.LongSword, RangeWeaponType.None, ShieldType.Small, ArmourType.HardLeather, 45, 25),
                Unit(UnitType.Ballista, MeleeType.None, ContactWeaponType.None, RangeWeaponType.None, ShieldType.None, ArmourType.None, 0, 0),
                Unit(UnitType.SaxonMercenaries, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.SoftLeather, 35, 20),
                Unit(UnitType.PictMercenaries, MeleeType.Melee, ContactWeaponType.Axe, RangeWeaponType.None, ShieldType.Small, ArmourType.SoftLeather, 35, 20),
            })
                for (int tier = 0; tier < 4; tier++)
                    s.Units[(int)u.Type, tier] = u;
            // SetRules runs first because it replaces Equipments with a fresh 21-element array;
            // writing the medal before it would lose the medal.
            SetRules(s);
            s.StatExperienceCost = 20;
            // The experience fact expects this medal's value of 15, on one equipped unit, to come
            // back from RewardBonusChance as 0.15.
            s.Equipments[(int)EquipmentItemType.StAndrewMedal] = new BattleSystemSetup.EquipmentSetup { Value = 15, Cost = 3 };
            s.RewardTable.ArmyVsMissionRanks[10, 0] = 8;
            return s;
        }

        /// <summary>The battle rules of the test setups, the same for every unit set.</summary>
        internal static void SetRules(BattleSystemSetup s)
        {
            // Every melee pairing gets the same modifier, 100, so no fighting style has an edge
            // over another.
            s.MeleeDefenceMods = Table((int)MeleeType.Count, (int)MeleeType.Count, 100);
            // An 11 by 7 table of zeros, filled with Table like the other uniform rule tables.
            s.ContactWeaponAtttackMods = Table(11, 7, 0);
            s.RangeWeaponAtttackArmourMods = Table((int)RangeWeaponType.Count, 7, 10);
            s.RangeWeaponAtttackShieldMods = Table((int)RangeWeaponType.Count, (int)ShieldType.Count, 10);
            s.AttackMissChances = new[] { 20, 20, 20, 20, 20, 20 };
            s.Powers = new BattleSystemSetup.PowerSetup[(int)PowerType.Count];
            // Index 0 is left null; every other power gets the same three rank values and
            // durations, so which power is used never changes timing.
            for (int p = 1; p < s.Powers.Length; p++)
                s.Powers[p] = new BattleSystemSetup.PowerSetup { Index = p, RankValues = new[] { 10, 20, 30 }, ActiveDuration = 10, RefreshDuration = 20 };
            s.Consumables = new BattleSystemSetup.ConsumableSetup[7];
            for (int c = 0; c < s.Consumables.Length; c++)
                s.Consumables[c] = new BattleSystemSetup.ConsumableSetup { Value = 10, Cost = 5 };
            // All four unit actions share one recharge time, 5.
            s.UnitActionRechargeTimes = new[] { 5, 5, 5, 5 };
            s.SkillValues = Table((int)SkillType.Count, 3, 10);
            s.SkillDurations = Table((int)SkillType.Count, 3, 10);
            // The experience fact reads these by ExperienceType index: its expected counts
            // 0,1,0,0,3,1,0,0 give 150 + 3 × 10 + 50 = 230 from entries 1, 4 and 5.
            s.ExperiencePoints = new[] { 100, 150, 200, 20, 10, 50, 30, 40 };
            // Only the first advisor effect has a value: the 23 advisor points the experience fact
            // expects are 10% of 230, and that fact later sets the Military entry to 7.
            s.AdvisorEffectPercentages = new[] { 10, 0, 0, 0 };
            s.MasterTypeDetails = new BattleSystemSetup.MasterDetails[0];
            // Twenty-one empty entries indexed by EquipmentItemType; SystemSetup adds the medal
            // after this.
            s.Equipments = new BattleSystemSetup.EquipmentSetup[21];
            // Both mission lists share one empty array, so the difficulty fact's "NoSuchMission"
            // matches no mission.
            s.Missions = s.SpecialMissions = new BattleSystemSetup.MissionSetup[0];
        }

        /// <summary>
        /// Every category of one shared group has a single 800 ms variation synced at 400 ms, and
        /// every group slot points at that same group.
        /// </summary>
        internal static BattleAnimSetup AnimSetup()
        {
            var group = new BattleAnimGroup();
            for (int c = 0; c < (int)BattleAnimCategoryType.Count; c++)
                group.Categories[c] = new BattleAnimCategory { Variations = new[] { new BattleAnimInfo { Name = "a" + c, Index = c, LengthInMs = 800, SyncTimeInMs = 400 } } };
            var setup = new BattleAnimSetup();
            for (int g = 0; g < setup.Groups.Length; g++)
                setup.Groups[g] = group;
            return setup;
        }

        /// <summary>
        /// A full army: front line swordsmen, spearmen and cavalry, archers behind, a ballista at
        /// the back, with two powers.
        /// </summary>
        static MilitaryConfig Army(int aiTier = 0)
        {
            // AITier chooses which AI player drives this army when it is placed on the right.
            var config = new MilitaryConfig { AITier = aiTier };
            // IDs follow this order, 1 to 7: swordsmen 1, spearmen 2, cavalry 3, archers 4 and 5,
            // swordsmen 6, ballista 7; the facts address units by these IDs.
            UnitType[] types = { UnitType.Swordsmen, UnitType.Spearmen, UnitType.LightCavalry, UnitType.LongbowArchers, UnitType.LongbowArchers, UnitType.Swordsmen, UnitType.Ballista };
            // Each pair is (x, y): x 0 is the front row and 2 the back, y the lane 0 to 2.
            int[,] slots = { { 0, 0 }, { 0, 1 }, { 0, 2 }, { 1, 0 }, { 1, 1 }, { 1, 2 }, { 2, 1 } };
            var assigned = new List<MilitaryConfig.ArmyUnitConfig>();
            for (int i = 0; i < types.Length; i++)
            {
                // Every unit is at rank index 1; GetArmyRank later adds these up to 7.
                config.AddUnitToAvailableUnits(new MilitaryConfig.Unit { ID = i + 1, Type = types[i], RankIndex = 1 });
                assigned.Add(new MilitaryConfig.ArmyUnitConfig { ID = i + 1, SlotX = slots[i, 0], SlotY = slots[i, 1] });
            }
            config.SetAssignedUnits(assigned);
            // Only War Cry (rank 1) and Scout (rank 2) are assigned, so orders for any other power
            // are refused.
            config.SetAssignedPowers(new List<MilitaryConfig.PowerConfig>
            {
                new MilitaryConfig.PowerConfig { Type = PowerType.WarCry, Rank = 1 },
                new MilitaryConfig.PowerConfig { Type = PowerType.Scout, Rank = 2 },
            });
            return config;
        }

        /// <summary>
        /// Absent armies default to Army(), the right one with rightAITier. Each record and army
        /// goes through its text form first, so the simulation sees only what survives Serialize
        /// and Deserialize.
        /// </summary>
        static BattleSimulation Battle(int seed, int rightAITier = 0, bool isPVP = false, MilitaryConfig left = null, MilitaryConfig right = null)
        {
            return new BattleSimulation(false, seed,
                BattleSimulationGlobalSetup.Deserialize(BattleSimulationGlobalSetup.Serialize(new BattleSimulationGlobalSetup())),
                BattleSimulationChargeSetup.Deserialize(BattleSimulationChargeSetup.Serialize(new BattleSimulationChargeSetup())),
                BattleSimulationRangeSetup.Deserialize(BattleSimulationRangeSetup.Serialize(new BattleSimulationRangeSetup())),
                BattleSimulationAISetup.Deserialize(BattleSimulationAISetup.Serialize(new BattleSimulationAISetup())),
                BattleSystemSetup.Deserialize(BattleSystemSetup.Serialize(SystemSetup())),
                BattleAnimSetup.Deserialize(BattleAnimSetup.Serialize(AnimSetup())),
                MilitaryConfig.Serialize(left ?? Army()), MilitaryConfig.Serialize(right ?? Army(rightAITier)),
                null, false, 7, "Tester", isPVP);
        }

        /// <summary>
        /// Checks for a winner once per 50-step stride, so the run may stop up to 49 steps past the
        /// deciding moment; 30000 steps allows 600 strides. leftWon is set by each winner check.
        /// </summary>
        static bool RunToWinner(BattleSimulation sim, int maxSteps, out bool leftWon)
        {
            leftWon = false;
            for (int step = 0; step < maxSteps; step += 50)
            {
                // Update takes a target step, not a count, hence the current index plus 50.
                sim.Update(sim.TimestepIndex + 50);
                if (sim.Battlefield.DoWeHaveAWinner(out leftWon))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Steps one at a time until the condition holds; false if it never does.
        /// </summary>
        static bool RunUntil(BattleSimulation sim, Func<bool> condition, int maxSteps = 6000)
        {
            // The condition is checked before each step and once more at the end, so a condition
            // that already holds returns true without stepping.
            for (int step = 0; step < maxSteps && !condition(); step++)
                sim.Update(sim.TimestepIndex + 1);
            return condition();
        }

        /// <summary>
        /// Every soldier's position and state, the step and the random position.
        /// </summary>
        static string Digest(BattleSimulation sim)
        {
            // Starts with the step and the random generator's position, so two runs match only if
            // they also drew the same number of random values.
            var text = new System.Text.StringBuilder(sim.TimestepIndex + "/" + sim.Random.NextIndex);
            // Armies, units and soldiers are visited in a fixed order, so equal strings mean equal
            // positions and states soldier by soldier.
            foreach (var army in new[] { sim.Battlefield.LeftArmy, sim.Battlefield.RightArmy })
                foreach (var unit in army.Units)
                    foreach (var soldier in unit.Soldiers)
                        text.Append(' ').Append(soldier.Position.Serialize()).Append(soldier.CurrentState.State);
            return text.ToString();
        }

        /// <summary>
        /// An order's text is its type name followed by its arguments separated by spaces:
        /// ChangeSlot with 1, 0, 1 gives "ChangeSlot 1 0 1".
        /// </summary>
        static string Order(BattleOrderType type, params object[] args)
        {
            return type + " " + string.Join(" ", args);
        }

        // ---- main behaviour --------------------------------------------------------------------

        [Fact]
        public void SeededBattleRunsToAWinnerTheSameTwice()
        {
            var first = Battle(12345);
            var second = Battle(12345);
            // The same seed twice must give the same winner and the same final state.
            Assert.True(RunToWinner(first, 30000, out bool firstLeftWon));
            Assert.True(RunToWinner(second, 30000, out bool secondLeftWon));
            Assert.Equal(firstLeftWon, secondLeftWon);
            Assert.Equal(Digest(first), Digest(second));
            // A different seed, brought to the step where the first battle stopped, must differ
            // somewhere.
            var otherSeed = Battle(54321);
            otherSeed.Update(first.TimestepIndex);
            Assert.NotEqual(Digest(first), Digest(otherSeed));
        }

        [Fact]
        public void PlayerOrdersChangeTheirUnits()
        {
            // Right army: one lane-1 swordsmen unit, so the left cavalry in lane 2 has no enemy in
            // front and may taunt it. The left swordsmen (ID 1) have a point in their Enrage skill.
            var right = new MilitaryConfig();
            // The right army has a single unit, in lane 1, as the comment above needs.
            right.AddUnitToAvailableUnits(new MilitaryConfig.Unit { ID = 1, Type = UnitType.Swordsmen });
            right.SetAssignedUnits(new List<MilitaryConfig.ArmyUnitConfig> { new MilitaryConfig.ArmyUnitConfig { ID = 1, SlotX = 0, SlotY = 1 } });
            // Edits only the first match (count 1) in the left army's text, the change the comment
            // above calls the point in Enrage.
            var leftText = new System.Text.RegularExpressions.Regex(",3,0,0,0,").Replace(MilitaryConfig.Serialize(Army()), ",3,1,0,0,", 1);
            var sim = Battle(99, left: MilitaryConfig.Deserialize(leftText), right: right);
            var left = sim.Battlefield.LeftArmy;
            var enemy = sim.Battlefield.RightArmy.Units[0];
            // Fetched by the IDs Army assigns: 1 swordsmen, 4 archers, 3 cavalry.
            UnitModel swordsmen = sim.Battlefield.GetUnit(1), archers = sim.Battlefield.GetUnit(4), cavalry = sim.Battlefield.GetUnit(3);
            var ballista = left.Artilleries[0];

            // ChangeSlot takes the unit ID then x and y; the true argument puts the order on the
            // left side, the same field the input recording later writes as True.
            sim.ExecuteOrder(Order(BattleOrderType.ChangeSlot, 1, 0, 1), true);
            Assert.Equal(1, swordsmen.CurrentState.Y);
            // Power takes the power type then the unit ID; using War Cry restarts its recharge
            // below One.
            sim.ExecuteOrder(Order(BattleOrderType.Power, (int)PowerType.WarCry, 1), true);
            Assert.Equal(PowerType.WarCry, swordsmen.ActivePowerType);
            Assert.True(left.GetPower(PowerType.WarCry).RechargeProgress < Fixed32.One);
            sim.ExecuteOrder(Order(BattleOrderType.StartActiveSkill, 1), true);
            Assert.True(swordsmen.HasActiveActiveSkill);

            // Each later order waits with RunUntil until the unit reports it can act, so the order
            // is not refused for its timing.
            Assert.True(RunUntil(sim, () => swordsmen.CanChargeBoost));
            sim.ExecuteOrder(Order(BattleOrderType.ChargeBoost, 1), true);
            Assert.Equal(UnitModel.ChargePhase.Faster, swordsmen.CurrentState.ChargePhase);

            Assert.True(RunUntil(sim, () => archers.CanRangeAttackNow && archers.CanRangeTarget(enemy)));
            sim.ExecuteOrder(Order(BattleOrderType.RangeAttack, 4, enemy.UniqueID), true);
            Assert.Same(enemy, archers.CurrentState.RangeEnemy);

            // The enemy's front must have crossed the left army's front line; multiplying both by
            // ForwardX makes the comparison hold whichever way the army faces.
            Assert.True(RunUntil(sim, () => ballista.CanFireNow && left.ForwardX * enemy.CurrentState.FrontPosition.x > left.ForwardX * left.CurrentState.FrontLinePositionX));
            // FireArtillery takes the artillery's ID and a serialized target point; a shot clears
            // CanFireNow.
            sim.ExecuteOrder(Order(BattleOrderType.FireArtillery, ballista.ID, enemy.CurrentState.FrontPosition.Serialize()), true);
            Assert.False(ballista.CanFireNow);

            Assert.True(RunUntil(sim, () => cavalry.CanTaunt(enemy)));
            sim.ExecuteOrder(Order(BattleOrderType.Taunt, 3, enemy.UniqueID), true);
            Assert.Same(enemy, cavalry.CurrentState.Enemy);
        }

        [Fact]
        public void AIPlayerTiersDriveTheRightArmy()
        {
            // Tiers 0 to 3, each in a fresh battle with the same seed.
            for (int tier = 0; tier <= 3; tier++)
            {
                var sim = Battle(2024, rightAITier: tier);
                // The AI class name is built from the tier: tier 2 expects Tier2AIPlayer.
                Assert.Equal("Tier" + tier + "AIPlayer", sim.GetAIPlayer(SideType.Right).GetType().Name);
                Assert.False(sim.IsSideAIControlled(SideType.Left));
                Assert.True(RunToWinner(sim, 30000, out _));
                var right = sim.Battlefield.RightArmy;
                // Tier 0 stands idle; every higher tier uses its powers in the course of a battle.
                Assert.Equal(tier > 0, right.UsedPowers);
            }
        }

        [Fact]
        public void PvPPastOrderRewindsAndReplaysToTheStateOfPlayingItInTime()
        {
            // Unit 101 is in the right army, so this is the right side's War Cry.
            string order = Order(BattleOrderType.Power, (int)PowerType.WarCry, 101);
            // The reference run executes the order at step 1300 as it happens.
            var inTime = Battle(77, isPVP: true);
            inTime.Update(1300);
            inTime.ExecuteOrder(order, false);
            inTime.Update(2500);

            var late = Battle(77, isPVP: true);
            // In PvP no AI player drives the right side, so only the order changes its play.
            Assert.Null(late.GetAIPlayer(SideType.Right));
            late.Update(1000);
            // The state saved at 1000 is the point the late order rewinds to; without it
            // ProcessPastOrder throws, as the last fact shows.
            late.SaveState();
            late.Update(2500);
            // The order stamped 1300 arrives at 2500; the battle must rewind, replay with it and
            // come back to 2500 matching the reference run exactly.
            late.ProcessPastOrder(new BattleOrder { TimeStamp = 1300, LeftSide = false, Description = order });

            Assert.Equal(2500, late.TimestepIndex);
            Assert.True(late.Battlefield.RightArmy.UsedPowers);
            Assert.Equal(Digest(inTime), Digest(late));
        }

        [Fact]
        public void ASoldierSnapshotKeepsItsMeleeSlotsAfterItIsRestored()
        {
            var sim = Battle(12345);
            // The first soldier of unit 1, the left swordsmen.
            var soldier = sim.Battlefield.GetUnit(1).Soldiers[0];
            // Taken before the fight, with every slot empty; restored, then filled by the fight.
            var info = soldier.GetTimelineInfo();
            soldier.SetTimelineInfo(info);
            // Runs until the fight fills at least one melee slot of this soldier.
            Assert.True(RunUntil(sim, () => Array.Exists(soldier.CurrentState.MeleeFightSlots, s => s != null)));
            // Restoring the earlier snapshot must empty the slots the fight filled, not keep them.
            soldier.SetTimelineInfo(info);
            Assert.All(soldier.CurrentState.MeleeFightSlots, Assert.Null);
        }

        [Fact]
        public void OverwhelmKeepsTheRechargeProgressOfPowersAndUnitActions()
        {
            var config = Army();
            // Appended to the assigned list, so the left army holds three powers.
            config.GetAssignedPowers().Add(new MilitaryConfig.PowerConfig { Type = PowerType.Overwhelm, Rank = 1 });
            var sim = Battle(8, left: config);
            var left = sim.Battlefield.LeftArmy;
            // Overwhelm must be ready before it can be used.
            Assert.True(RunUntil(sim, () => !left.IsPowerRecharging(PowerType.Overwhelm)));
            // War Cry and a move start their recharges in the same step as Overwhelm.
            sim.ExecuteOrder(Order(BattleOrderType.Power, (int)PowerType.WarCry, 1), true);
            sim.ExecuteOrder(Order(BattleOrderType.ChangeSlot, 4, 1, 1), true);
            sim.ExecuteOrder(Order(BattleOrderType.Power, (int)PowerType.Overwhelm), true);
            // Both recharges had just started, so they stay at zero and now take one second.
            Assert.True(left.IsPowerRecharging(PowerType.Overwhelm));
            Assert.Equal(Fixed32.Zero, left.GetPower(PowerType.WarCry).RechargeProgress);
            Assert.Equal(Fixed32.Zero, left.UnitActions[(int)UnitActionType.Move].RechargeProgress);
        }

        [Fact]
        public void InputRecordingReplaysToTheSameBattle()
        {
            var sim = Battle(5);
            // Recorded as the "Consumable;None;None" line expected below.
            sim.OnConsumablesChosen();
            sim.Update(300);
            sim.ExecuteOrder(Order(BattleOrderType.Power, (int)PowerType.Scout, 101), true);
            sim.Update(2000);

            // One entry per line: the seed, both armies, the consumables, then step;side;order for
            // each order.
            string[] lines = sim.GetInputRecording().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "Seed;5", "Left;" + MilitaryConfig.Serialize(Army()), "Right;" + MilitaryConfig.Serialize(Army()), "Consumable;None;None", "300;True;Power 4 101" }, lines);

            // Substring(5) and Substring(6) drop the "Left;" and "Right;" prefixes.
            var replay = Battle(int.Parse(lines[0].Split(';')[1]), left: MilitaryConfig.Deserialize(lines[1].Substring(5)), right: MilitaryConfig.Deserialize(lines[2].Substring(6)));
            foreach (string line in lines)
            {
                string[] words = line.Split(';');
                // Only order lines start with a number; the header lines fail TryParse and are
                // skipped.
                if (int.TryParse(words[0], out int step))
                {
                    // Each order is replayed at its recorded step and side.
                    replay.Update(step);
                    replay.ExecuteOrder(words[2], bool.Parse(words[1]));
                }
            }
            // Then runs to the same end step as the recorded battle.
            replay.Update(2000);
            Assert.Equal(Digest(sim), Digest(replay));
        }

        [Fact]
        public void BattleExperienceAndRewardBonusFollowTheSettings()
        {
            var config = Army();
            config.GetUnit(1).EquipItemInSlot(0, EquipmentItemType.StAndrewMedal);
            var sim = Battle(3, left: config);
            var settings = sim.BattleSystemSettings;

            // Compared to three decimal places.
            Assert.Equal(0.15, BattleStats.RewardBonusChance(sim.Battlefield.LeftArmy, config), 3);
            // A mission name that matches nothing gives Easy.
            Assert.Equal(DifficultyType.Easy, BattleStats.PvEBattleDifficulty(10, "NoSuchMission", settings));

            // A won Challenging battle, 3 enemy units killed, none lost, an advisor (10%) and a
            // doubling first blood: 150 + 3 * 10 + 50 = 230 base, +23 advisor, +253 first blood.
            var exp = BattleStats.CalculateExperience(true, false, false, DifficultyType.Challenging, config, sim.Battlefield.LeftArmy, 0, 3, false, false, false, 2, true, settings);
            Assert.Equal(new[] { 0, 1, 0, 0, 3, 1, 0, 0 }, exp.ExperienceCounts);
            Assert.Equal(23, exp.AdvisorBonusExperiencePoints);
            Assert.Equal(506, exp.TotalExperiencePoints);
            // The total is added to unit 1's experience as well.
            Assert.Equal(506, config.GetUnit(1).Experience);
            Assert.Equal(0, config.GetUnit(7).Experience); // the ballista is not a unit model

            // The cap holds, and the record survives its text form.
            BattleStats.CalculateExperience(true, false, false, DifficultyType.Challenging, config, sim.Battlefield.LeftArmy, 0, 3, false, false, false, 2, true, settings);
            Assert.Equal(settings.ExperienceCap, config.GetUnit(1).Experience);
            // Re-serializing the copy must give the same text.
            var copy = ArmyExperience.Deserialize(ArmyExperience.Serialize(exp));
            Assert.Equal(ArmyExperience.Serialize(exp), ArmyExperience.Serialize(copy));
            Assert.Equal(506, copy.TotalExperiencePoints);

            // A surrender earns nothing; a loss counts as a defeat.
            Assert.Equal(0, BattleStats.CalculateExperience(false, true, false, DifficultyType.Brutal, config, sim.Battlefield.LeftArmy, 2, 0, false, false, false, 1, false, settings).TotalExperiencePoints);
            Assert.Equal(1, BattleStats.CalculateExperience(false, false, false, DifficultyType.Brutal, config, sim.Battlefield.LeftArmy, 2, 0, false, false, false, 1, false, settings).ExperienceCounts[(int)ExperienceType.Defeat]);

            // A won Normal battle with a unit lost is 100 base; a 7% advisor adds exactly 7.
            settings.AdvisorEffectPercentages[(int)AdvisorEffectType.Military] = 7;
            Assert.Equal(7, BattleStats.CalculateExperience(true, false, false, DifficultyType.Normal, config, sim.Battlefield.LeftArmy, 1, 0, false, false, false, 1, true, settings).AdvisorBonusExperiencePoints);
        }

        [Fact]
        public void SetupRecordsAndArmiesSurviveTheirTextForm()
        {
            // 1250 cm must read back as a scout radius of 12.5, and 7500 ms as a maximum volley
            // delay of 7.5.
            var range = new BattleSimulationRangeSetup { ScoutRadiusCm = 1250 };
            range.RangeTypes[(int)RangeWeaponType.Crossbow].VolleyDelayMaxMs = 7500;
            var army = Army();
            army.AddMastery(MasterType.PictWarchief);
            army.GetUnit(2).EquipItemInSlot(5, EquipmentItemType.T2SuperiorShield);
            army.GetUnit(2).SetMedalEquippedState(3, true);
            army.GetAssignedPowers()[0].MasterEffects.Add(MasterEffectType.PowerCooldownReduction);

            var rangeCopy = BattleSimulationRangeSetup.Deserialize(BattleSimulationRangeSetup.Serialize(range));
            Assert.Equal((Fixed32)7.5, rangeCopy.GetRangeSettings(RangeWeaponType.Crossbow).VolleyDelayMax);
            Assert.Equal((Fixed32)12.5, rangeCopy.ScoutRadius);
            // Serialize, Deserialize, Serialize must give back the same text, and the mastery,
            // shield and medal must survive.
            string record = MilitaryConfig.Serialize(army);
            var armyCopy = MilitaryConfig.Deserialize(record);
            Assert.Equal(record, MilitaryConfig.Serialize(armyCopy));
            Assert.True(armyCopy.HasMastery(MasterType.PictWarchief));
            Assert.Equal(EquipmentItemType.T2SuperiorShield, armyCopy.GetUnit(2).GetEquipmentItemTypeForSlot(5));
            Assert.True(armyCopy.GetUnit(2).IsMedalEquipped(3));
            // A null army must come back from its text form as null.
            Assert.Null(MilitaryConfig.Deserialize(MilitaryConfig.Serialize(null)));
        }

        [Fact]
        public void BattleStatsTrackerCountsDuelsAndKeepsItsLine()
        {
            var tracker = new BattleStatsTracker();
            tracker.ResetCurrentHeroesStats();
            // The rank record read from text; the comment below treats it as rank 15 or above.
            var rank = PVPRank.Deserialize("v,16,0");
            var duel = new CompletedBattleInfo { OpponentName = "Rival", PlayerWon = true, KilledEnemyUnitCount = 4, KilledEnemyPictsCount = 1 };
            tracker.UpdateCompletedBattleDetails(null, duel, rank, Army());
            // After one won duel with four kills, the tracker's line is compared field for field.
            Assert.Equal("0 1 0 1 0 1 0 4 16 1 16 1 ", tracker.Serialize());

            // A lost duel at rank 15 or above breaks the streak.
            tracker.UpdateCompletedBattleDetails(null, new CompletedBattleInfo { OpponentName = "Rival" }, rank, Army());
            Assert.Equal("0 0 0 1 0 1 1 4 16 1 16 1 ", tracker.Serialize());
            // Reading the line back through a StringReader must reproduce it.
            Assert.Equal(tracker.Serialize(), new BattleStatsTracker(new System.IO.StringReader(tracker.Serialize())).Serialize());

            // Gold 5 and Gold 3 add up to 8; the Count resource and the zero Wood reward leave no
            // entry.
            tracker.OnRewardsObtained(ResourceType.Gold, 5, ResourceType.Gold, 3);
            tracker.OnRewardsObtained(ResourceType.Count, 9, ResourceType.Wood, 0);
            Assert.Equal(new Dictionary<ResourceType, int> { { ResourceType.Gold, 8 } }, tracker.TotalRewardsObtained);
        }

        [Fact]
        public void ServerMilitaryAddsUnitsAndValidatesPowers()
        {
            var config = Army();
            var military = new ServerMilitary(SystemSetup(), config);
            // The new unit takes ID 8, one past the seven units of Army, and starts disconnected.
            var unit = military.AddUnit(UnitType.Spearmen, 1, -1, 4, 30);
            Assert.Equal(8, unit.ID);
            Assert.True(unit.IsDisconnected);
            Assert.Equal(UnitType.Spearmen, military.GetUnitType(8));
            // An unknown ID gives None.
            Assert.Equal(UnitType.None, military.GetUnitType(99));
            Assert.Equal(EquipmentItemType.None, config.GetUnit(8).GetEquipmentItemTypeForSlot(5));

            // Two adds and one remove leave no mastery, so adding the same master twice is not
            // counted twice.
            military.AddMaster(MasterType.PictWarchief);
            military.AddMaster(MasterType.PictWarchief);
            military.RemoveMaster(MasterType.PictWarchief);
            Assert.False(config.HasMastery(MasterType.PictWarchief));

            // War Cry rank 2 and Swarm rank 1 become available; Reinforce is not, so it counts as
            // locked below.
            config.GetAvailablePowers().Add(new MilitaryConfig.PowerConfig { Type = PowerType.WarCry, Rank = 2 });
            config.GetAvailablePowers().Add(new MilitaryConfig.PowerConfig { Type = PowerType.Swarm, Rank = 1 });
            var swarm = new MilitaryConfig.PowerConfig { Type = PowerType.Swarm, Rank = 1 };
            var none = new MilitaryConfig.PowerConfig { Type = PowerType.None };
            Assert.False(military.TrySetPowerConfig(new List<MilitaryConfig.PowerConfig> { swarm, swarm }, out _)); // the same entry twice
            Assert.False(military.TrySetPowerConfig(new List<MilitaryConfig.PowerConfig> { swarm, new MilitaryConfig.PowerConfig { Type = PowerType.Swarm, Rank = 1 } }, out _)); // the same power twice
            Assert.False(military.TrySetPowerConfig(new List<MilitaryConfig.PowerConfig> { new MilitaryConfig.PowerConfig { Type = PowerType.Reinforce, Rank = 1 } }, out _)); // locked
            // The refused attempts leave the assigned powers untouched, War Cry still first.
            Assert.Equal(PowerType.WarCry, military.PowersConfig[0].Type);
            // A None entry is allowed; added lists only powers not assigned before, so Swarm is in
            // it and War Cry is not.
            Assert.True(military.TrySetPowerConfig(new List<MilitaryConfig.PowerConfig> { new MilitaryConfig.PowerConfig { Type = PowerType.WarCry, Rank = 2 }, swarm, none }, out List<PowerType> added));
            Assert.Contains(PowerType.Swarm, added);
            Assert.DoesNotContain(PowerType.WarCry, added);
            // All three entries, None included, become the assigned list.
            Assert.Equal(3, config.GetAssignedPowers().Count);
        }

        // ---- rules and error paths -------------------------------------------------------------

        [Fact]
        public void Fixed32AnglesWrapAndStepsStopAtTheirTarget()
        {
            Assert.Equal(Math.Atan2(-3, -4), (double)Fixed32.Atan2(-3, -4), 1e-4);
            Assert.Equal((double)Fixed32.OneEighty, (double)(Fixed32.Atan2(0, -1) * Fixed32.Rad2Deg), 1e-2);
            // The square root of a negative number gives zero.
            Assert.Equal(Fixed32.Zero, Fixed32.Sqrt(-4));
            // -180 maps to +180, so rotations fall in the range above -180 up to 180.
            Assert.Equal(Fixed32.OneEighty, Fixed32.ClampRotation(-180));
            // 550 - 720 = -170.
            Assert.Equal((Fixed32)(-170), Fixed32.ClampRotation(550));
            // From 170 to -170 is +20 across the wrap, not -340.
            Assert.Equal((Fixed32)20, Fixed32.DeltaAngle(170, -170));
            Fixed32 value = 1;
            // UpdateValue moves toward the target by at most the step: 1 toward 2 by 0.5 gives
            // 1.5, then 1.5 toward 0 by 10 stops at 0.
            Fixed32.UpdateValue(ref value, 2, Fixed32.Half);
            Assert.Equal((Fixed32)1.5, value);
            Fixed32.UpdateValue(ref value, 0, Fixed32.Ten);
            Assert.Equal(Fixed32.Zero, value);

            var v = new Vector2D((Fixed32)(-1.25), (Fixed32)3.5);
            Assert.Equal(v.Serialize(), Vector2D.Deserialize(v.Serialize()).Serialize());
            // Even the largest value survives its text form.
            Assert.Equal(Fixed32.MaxValue, Fixed32.Deserialize(Fixed32.MaxValue.Serialize()));
        }

        [Fact]
        public void ArmyConfigValidationAndSlotGates()
        {
            var config = Army();
            Func<int, int, int, MilitaryConfig.ArmyUnitConfig> slot = (id, x, y) => new MilitaryConfig.ArmyUnitConfig { ID = id, SlotX = x, SlotY = y };
            // Only (2,2) is locked in these checks.
            var locked = new[] { new IntVector2(2, 2) };
            // The army as Army builds it is valid.
            Assert.True(config.IsValidArmyConfig(config.GetAssignedUnits().ToArray(), locked));
            Assert.True(config.IsValidArmyConfig(new[] { slot(7, 2, 0) }, locked)); // artillery may stand behind a gap
            Assert.False(config.IsValidArmyConfig(new[] { slot(1, 1, 0) }, locked)); // a soldier may not
            // Two units in one slot.
            Assert.False(config.IsValidArmyConfig(new[] { slot(1, 0, 0), slot(2, 0, 0) }, locked));
            // One unit in two slots.
            Assert.False(config.IsValidArmyConfig(new[] { slot(1, 0, 0), slot(1, 0, 1) }, locked));
            // An ID that is not in the army.
            Assert.False(config.IsValidArmyConfig(new[] { slot(99, 0, 0) }, locked));
            // Lane 3 is off the board; lanes run 0 to 2.
            Assert.False(config.IsValidArmyConfig(new[] { slot(1, 0, 3) }, locked));
            // The ballista on the locked slot (2,2).
            Assert.False(config.IsValidArmyConfig(new[] { slot(1, 0, 2), slot(6, 1, 2), slot(7, 2, 2) }, locked));

            // (1,1) has no gate and gives Count; (1,2) and (2,2) give their own gate types.
            Assert.Equal(GatedContentType.Count, MilitaryConfig.GetGatedContentTypeForSlot(new Vector2D(1, 1)));
            Assert.Equal(GatedContentType.ArmySlot6, MilitaryConfig.GetGatedContentTypeForSlot(new Vector2D(1, 2)));
            Assert.Equal(GatedContentType.ArmySlot9, MilitaryConfig.GetGatedContentTypeForSlot(new Vector2D(2, 2)));
            Assert.Equal(7, config.GetArmyRank(SystemSetup())); // rank index 1 on all seven units
        }

        [Fact]
        public void OrdersThatBreakTheRulesChangeNothing()
        {
            var sim = Battle(11);
            // Each refused order below must leave this digest, the powers and the move recharge as
            // they are.
            string before = Digest(sim);
            sim.ExecuteOrder("Power", true);                                        // end-of-frame marker
            sim.ExecuteOrder("Charge 1", true);                                     // no such order
            sim.ExecuteOrder(Order(BattleOrderType.ChangeSlot, 1, "x", 1), true);   // not a number
            sim.ExecuteOrder(Order(BattleOrderType.ChangeSlot, 101, 0, 0), true);   // the enemy's unit
            sim.ExecuteOrder(Order(BattleOrderType.ChangeSlot, 1, 2, 2), true);     // not a neighbouring slot
            sim.ExecuteOrder(Order(BattleOrderType.Power, (int)PowerType.Swarm, 1), true); // not an assigned power
            sim.ExecuteOrder(Order(BattleOrderType.ArmiesWaitTime, Fixed32.MaxValue.Serialize()), true); // tutorial only
            Assert.Equal(before, Digest(sim));
            Assert.False(sim.Battlefield.LeftArmy.UsedPowers);
            // The move action stays fully charged, so no ChangeSlot took effect.
            Assert.Equal(Fixed32.One, sim.Battlefield.LeftArmy.UnitActions[(int)UnitActionType.Move].RechargeProgress);

            // A past order needs a saved state at or before its step.
            sim.Update(100);
            Assert.Throws<InvalidOperationException>(() => sim.ProcessPastOrder(new BattleOrder { TimeStamp = 50, LeftSide = true, Description = "Power 9 1" }));
        }
    }
}
