using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using KingdomsBattle;
using KingdomsClient;
using KingdomsPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The battle scene as the player runs it (Player scene table, engine loop), with the battle box
    /// played by the test: its lines reach ClientBattle through the client's own receive path and the
    /// client's lines are recorded instead of going out over the network.
    /// </summary>
    [Collection("Engine")]
    public class ClientBattleTests : IDisposable
    {
        // The game's log goes to the test's output.
        private readonly ITestOutputHelper m_output;
        private readonly List<string> m_log = new List<string>();
        public ClientBattleTests(ITestOutputHelper output) { m_output = output; Application.logMessageReceived += OnLog; }
        private void OnLog(string text, string stackTrace, LogType type) { m_log.Add(type + ": " + text + "\n" + stackTrace); }
        public void Dispose() { Application.logMessageReceived -= OnLog; foreach (string line in m_log) m_output.WriteLine(line); }

        // ---- the battle box --------------------------------------------------------------------

        /// <summary>
        /// Put on the scene after ClientBattle, so its Start runs after ClientBattle's: the client's
        /// sender is swapped for one that records each "Msg" and acks it, and the keep-alive ping is
        /// put off.
        /// </summary>
        internal sealed class BattleBox : MonoBehaviour
        {
            private static readonly BindingFlags Member = BindingFlags.Instance | BindingFlags.NonPublic;
            public readonly List<string> Sent = new List<string>();
            private ClientBattle m_battle;
            private int m_nextMessageID;

            public void Start()
            {
                m_battle = ClientBattle.Instance;
                typeof(ClientComponent).GetField("m_lastMobileConnectionKeepAlive", Member).SetValue(m_battle, int.MaxValue - 10);
                typeof(ClientComponent).GetField("m_ackSendReceive", Member).SetValue(m_battle, new AckSendReceive(0, 5, 0, 0, Record));
            }

            private void Record(int id, string package)
            {
                if (!package.StartsWith("Msg "))
                    return;
                string[] lines = package.Split('\n');
                for (int i = 1; i < lines.Length; i++)
                    Sent.Add(lines[i].Substring(lines[i].IndexOf(',') + 1));
                Deliver(package.Substring(0, package.IndexOf('\n')).Replace("Msg", "Ack"));
            }

            /// <summary>
            /// One server message, as the network thread hands it to the client.
            /// </summary>
            public void Send(string message)
            {
                Deliver("Msg " + m_nextMessageID++ + "\n" + message);
            }

            private void Deliver(string text)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                var response = new HTTPResponse(bytes.Length) { Bytes = bytes, BytesRead = bytes.Length, Code = 200 };
                typeof(ClientComponent).GetMethod("OnReceive", Member).Invoke(m_battle, new object[] { text, response });
            }
        }

        // ---- test data -------------------------------------------------------------------------

        private static BattleSystemSetup.UnitSetup Unit(UnitType type, int attack, int defence)
        {
            return new BattleSystemSetup.UnitSetup
            {
                Type = type, MeleeType = MeleeType.Melee, SoldierCountX = 4, SoldierCountY = 2, Attack = attack, Defence = defence,
                Charge = 20, DisciplinePercent = 70, ContactWeapon = ContactWeaponType.ShortSword, RangeWeapon = RangeWeaponType.None,
                Shield = ShieldType.Medium, Armour = ArmourType.ChainMail, Skills = new BattleSystemSetup.UnitSetup.SkillSetup[0],
            };
        }

        private static BattleSystemSetup SystemSetup()
        {
            var s = new BattleSystemSetup { KillChanceMinPercent = 5, KillChanceMaxPercent = 95, ExperienceCap = 1000 };
            s.Units = new BattleSystemSetup.UnitSetup[(int)UnitType.Count, 4];
            for (int tier = 0; tier < 4; tier++)
            {
                s.Units[(int)UnitType.Swordsmen, tier] = Unit(UnitType.Swordsmen, 60, 40);
                s.Units[(int)UnitType.Levies, tier] = Unit(UnitType.Levies, 10, 5);
                // Every army has a mercenary unit in reserve.
                foreach (UnitType mercenaries in new[] { UnitType.SaxonMercenaries, UnitType.PictMercenaries, UnitType.VikingMercenaries })
                    s.Units[(int)mercenaries, tier] = Unit(mercenaries, 30, 20);
            }
            BattleTests.SetRules(s);
            return s;
        }

        /// <summary>
        /// One line for each slot given: (unit type, slot x, slot y).
        /// </summary>
        private static string Army(params (UnitType Type, int X, int Y)[] units)
        {
            var config = new MilitaryConfig();
            var assigned = new List<MilitaryConfig.ArmyUnitConfig>();
            for (int i = 0; i < units.Length; i++)
            {
                config.AddUnitToAvailableUnits(new MilitaryConfig.Unit { ID = i + 1, Type = units[i].Type, RankIndex = 1 });
                assigned.Add(new MilitaryConfig.ArmyUnitConfig { ID = i + 1, SlotX = units[i].X, SlotY = units[i].Y });
            }
            config.SetAssignedUnits(assigned);
            config.SetAssignedPowers(new List<MilitaryConfig.PowerConfig> { new MilitaryConfig.PowerConfig { Type = PowerType.WarCry, Rank = 1 } });
            return MilitaryConfig.Serialize(config);
        }

        /// <summary>
        /// SetupBattle: flags and the server step, the six setup records, then each side's name, rank,
        /// crest, portrait and army ("x" for the ones it has none of).
        /// </summary>
        private static string SetupBattle(bool tutorial, int clients, int localClientID)
        {
            return string.Join("\n",
                "SetupBattle",
                tutorial + " " + clients + " " + localClientID + " 100 0 7",
                BattleSimulationGlobalSetup.Serialize(new BattleSimulationGlobalSetup()),
                BattleSimulationChargeSetup.Serialize(new BattleSimulationChargeSetup()),
                BattleSimulationRangeSetup.Serialize(new BattleSimulationRangeSetup()),
                BattleSimulationAISetup.Serialize(new BattleSimulationAISetup()),
                BattleSystemSetup.Serialize(SystemSetup()),
                BattleAnimSetup.Serialize(BattleTests.AnimSetup()),
                "Tester", "x", "x", "x", Army((UnitType.Swordsmen, 0, 0), (UnitType.Swordsmen, 0, 1), (UnitType.Swordsmen, 0, 2)),
                "AI_Raiders", "x", "x", "x", Army((UnitType.Levies, 0, 1)));
        }

        /// <summary>
        /// Loads the battle scene with the box in place and runs the first frame (ClientBattle
        /// connects).
        /// </summary>
        internal static (ClientBattle Battle, BattleBox Box) OpenBattleScene(List<string> scenesAsked = null)
        {
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "ClientBattleTests-" + Guid.NewGuid() + ".txt"));
            Host.Reset();
            // The quality level the login's benchmark saves.
            ClientProfile.QualityIndex = 2;
            SceneTable.Install();
            Func<string, Host.SceneObject[]> table = Host.SceneSource;
            // A scene the battle leaves for is only noted: the run stops there.
            Host.SceneSource = name =>
            {
                if (name.StartsWith("BA_") || name == "Loading")
                    return table(name);
                scenesAsked?.Add(name);
                return null;
            };
            // The client's settings, as the realm leaves them when it loads the battle (a fresh
            // client when an earlier test's settings objects are gone).
            Client.ClientSettings.EncryptedRealmInfo = "REALMINFO";
            Host.LoadFirstScene("BA_grassland_Summer_HQ");
            BattleBox box = new GameObject("BattleBox").AddComponent<BattleBox>();
            Host.Step();
            return (ClientBattle.Instance, box);
        }

        internal static void Steps(int frames)
        {
            for (int i = 0; i < frames; i++)
                Host.Step();
        }

        internal static Transform UI(string name)
        {
            return TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, name);
        }

        internal static void Click(Transform button)
        {
            button.GetComponent<UIButtonClick>().OnClick();
            Host.Step();
        }

        // ---- main behaviour --------------------------------------------------------------------

        /// <summary>
        /// A PvE battle from the server's lines: the setup builds the field, the consumables choice
        /// times out, StartBattle starts the simulation, the server's time syncs run it until a side
        /// is beaten; the client reports the outcome and shows the experience the server sends back.
        /// </summary>
        [Fact]
        public void PvEBattleFromServerLinesRunsToItsOutcomeAndShowsTheExperience()
        {
            var (battle, box) = OpenBattleScene();
            Assert.Equal(new[] { "Connect,REALMINFO" }, box.Sent);

            box.Send(SetupBattle(false, 1, 0));
            Host.Step();
            Assert.False(battle.IsPvP);
            Assert.Equal(0, battle.LocalClientID);
            Assert.Equal(SideType.Left, battle.BattlefieldView.PlayerSide);
            Assert.Contains("SetupBattleDone", box.Sent);

            box.Send("StartConsumables\n0.5");
            Steps(30);
            Assert.Contains("ConsumablesEnd", box.Sent);
            Assert.Equal(0, battle.Simulation.TimestepIndex);

            box.Send("StartBattle\nNone\nNone");
            Host.Step();
            for (int step = 100; step <= 30000 && !box.Sent.Exists(line => line.StartsWith("BattleEnd")); step += 100)
            {
                box.Send("TimeSync\n" + step);
                Host.Step();
            }
            // The outcome shows after the five seconds of the victory scene, then the client reports it.
            Steps(200);
            string outcome = box.Sent.Find(line => line.StartsWith("BattleEnd"));
            Assert.NotNull(outcome);
            Assert.StartsWith("BattleEnd,0,-1,", outcome);
            Assert.True(battle.ClientArmyModel.AliveUnits.Count > 0);
            Assert.Empty(battle.EnemyArmyModel.AliveUnits);

            var experience = new ArmyExperience { Difficulty = DifficultyType.Normal, Won = true };
            experience.ExperienceCounts[(int)ExperienceType.EnemyUnitKilled] = 1;
            experience.ExperiencePoints[(int)ExperienceType.EnemyUnitKilled] = 10;
            experience.ExperiencePoints[(int)ExperienceType.EasyVictory] = 100;
            box.Send("StartVictory\n0\n-1\n" + ArmyExperience.Serialize(experience));
            Host.Step();
            Assert.True(UI("StatisticsPanel").gameObject.activeSelf);
            Assert.StartsWith("110 ", UI("TotalRightLabel").GetComponent<UILabel>().text);
            Assert.Empty(Host.Exceptions);
        }

        // ---- rules -----------------------------------------------------------------------------

        /// <summary>
        /// Before the setup a line that names no server message, or StartConsumables, is passed
        /// over; with no setup by the connect timeout the client goes back to login, and the
        /// battle scene's buttons, still updating in that frame, throw nothing.
        /// </summary>
        [Fact]
        public void WithoutASetupNothingStartsAndTheConnectTimeoutLeadsBackToLogin()
        {
            var scenes = new List<string>();
            var (battle, box) = OpenBattleScene(scenes);

            box.Send("Welcome\nStartConsumables\n30");
            Host.Step();
            Assert.Null(battle.Simulation);
            Assert.False(UI("ConsumablesPanel").gameObject.activeSelf);
            Assert.Empty(scenes);

            int frames = 1;
            for (; scenes.Count == 0 && frames < 1000; frames++)
                Host.Step();
            Assert.Equal(new[] { "Transition" }, scenes);
            Assert.InRange(frames * Host.FrameTime, Client.ClientSettings.ServerConnectTimeout, Client.ClientSettings.ServerConnectTimeout + 0.1f);
            Assert.Null(battle.Simulation);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>
        /// A consumable bought goes to the server at once, before the time is up; StartBattle gives
        /// the enemy's consumable, then the player's. A PvE surrender ends the battle at once as a
        /// loss the client reports, and a surrendered battle's statistics say it earned nothing.
        /// </summary>
        [Fact]
        public void BoughtConsumableIsSentAndSurrenderIsReportedAsALoss()
        {
            var (battle, box) = OpenBattleScene();
            box.Send(SetupBattle(false, 1, 0));
            Host.Step();
            box.Send("StartConsumables\n30");
            Host.Step();
            Assert.True(UI("ConsumablesPanel").gameObject.activeSelf);

            Click(UI("Consumable 0"));
            Click(UI("BuyButton"));
            Host.Step();
            Assert.Equal(new[] { "ConsumableChosen,FlamingArrows", "ConsumablesEnd" }, box.Sent.GetRange(box.Sent.Count - 2, 2));

            box.Send("StartBattle\nSaxonMercenaries\nFlamingArrows");
            Host.Step();
            Assert.Equal(ConsumableType.FlamingArrows, battle.ClientArmyModel.Consumable);
            Assert.Equal(ConsumableType.SaxonMercenaries, battle.EnemyArmyModel.Consumable);

            box.Send("TimeSync\n100");
            Host.Step();
            Click(UI("SurrenderButton"));
            Assert.True(battle.IsSurrenderPanelVisible);
            Click(UI("Surrender"));
            Steps(200);
            // The player (client 0) gave up: client 1 won, at the step the battle had reached.
            string outcome = box.Sent.Find(line => line.StartsWith("BattleEnd"));
            Assert.StartsWith("BattleEnd,1,0,", outcome);
            Assert.True(int.Parse(outcome.Substring("BattleEnd,1,0,".Length)) >= 100);

            var experience = new ArmyExperience { Difficulty = DifficultyType.Normal, Surrendered = true };
            box.Send("StartVictory\n1\n0\n" + ArmyExperience.Serialize(experience));
            Host.Step();
            Assert.Equal(Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Experience_NoEXP_Surrendered),
                UI("CenterLabel").GetComponent<UILabel>().text);
            Assert.Empty(Host.Exceptions);
        }
    }
}
