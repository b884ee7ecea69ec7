using System;
using System.Collections.Generic;
using KingdomsBattle;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;
using static Kingdoms.Tests.ClientBattleTests;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The battle's own controls in a PvE battle, driven as ClientBattleTests drives a battle: taps on
    /// the field and clicks on the battle UI's buttons.
    /// </summary>
    [Collection("Engine")]
    public class BattleUITests : IDisposable
    {
        private readonly ITestOutputHelper m_output;
        private readonly List<string> m_log = new List<string>();
        public BattleUITests(ITestOutputHelper output) { m_output = output; Application.logMessageReceived += OnLog; }
        private void OnLog(string text, string stackTrace, LogType type) { m_log.Add(type + ": " + text + "\n" + stackTrace); }
        public void Dispose() { Application.logMessageReceived -= OnLog; foreach (string line in m_log) m_output.WriteLine(line); }

        /// <summary>
        /// A finger down and up on a place of the field, at its point on the screen, as NGUI sends a
        /// press that no button takes.
        /// </summary>
        private static void Tap(Vector3 place)
        {
            UICamera.lastTouchPosition = Camera.main.WorldToScreenPoint(place);
            UICamera.fallThrough.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            UICamera.fallThrough.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
            Host.Step();
        }

        /// <summary>
        /// The battle box's lines for the stand-in's first mission (the lord's army has the War Cry, a
        /// ballista and swordsmen with a point in their skill): a tap on the swordsmen (a ray to the
        /// scene's ground) selects them and shows their actions and info; their skill button starts the
        /// skill; the loaded ballista's button and a tap on the enemy fire it; a power the army doesn't
        /// have changes nothing; the War Cry's button shows its info and a tap gives it to the
        /// swordsmen, which ends their skill, and the advisor tells of that.
        /// </summary>
        [Fact]
        public void TapsSelectAUnitAndTheButtonsUseItsSkillTheBallistaAndThePower()
        {
            var (battle, box) = OpenBattleScene();
            box.Send(StandInBattle.SetupBattle("Lord", StandInBattle.MissionName(MissionType.Normal), 7));
            Host.Step();
            box.Send("StartConsumables\n0.1");
            Steps(10);
            box.Send("StartBattle\nNone\nNone");
            // A finger taps the field once the loading screen is gone.
            for (int frames = 0; !ClientComponent.LoadingPanel.IsHidden && frames < 100; frames++)
                Host.Step();
            UnitView swordsmen = battle.ClientArmyView.Units[0];

            Tap(swordsmen.AliveCentrePositionGlobal);
            Assert.True(UI("UnitActionsPanel").gameObject.activeSelf);
            Assert.True(UI("UnitInfoPanel").gameObject.activeSelf);
            Click(UI("ActiveSkill"));
            Assert.True(swordsmen.Model.HasActiveActiveSkill);

            // The ballista is loaded four seconds (200 steps) into the battle; the box's time sync takes the
            // simulation there, and the next frame shows the button full.
            ArtilleryView ballista = battle.ClientArmyView.Artilleries[0];
            box.Send("TimeSync\n210");
            Steps(2);
            Click(UI("UnitButton Ballista " + ballista.ID));
            Tap(battle.EnemyArmyView.Units[0].AliveCentrePositionGlobal);
            Assert.NotEmpty(ballista.Model.CurrentState.ActiveProjectileIDs);
            Assert.True(ballista.Model.ReloadProgress < Fixed32.One);

            battle.IssueApplyPowerOrder(PowerType.ShieldWall, swordsmen.ID);
            Assert.Equal(PowerType.None, swordsmen.Model.ActivePowerType);
            Assert.False(battle.ClientArmyModel.UsedPowers);

            Click(UI("PowerButton WarCry"));
            Assert.True(UI("PowerInfoPanel").gameObject.activeSelf);
            Tap(swordsmen.AliveCentrePositionGlobal);
            Assert.Equal(PowerType.WarCry, swordsmen.Model.ActivePowerType);
            Assert.False(swordsmen.Model.HasActiveActiveSkill);
            Assert.True(battle.ClientArmyModel.GetPower(PowerType.WarCry).RechargeProgress < Fixed32.One);
            Assert.True(UI("TutorialAdvisorBig").gameObject.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>
        /// While the swordsmen's change of slot waits for a place, a tap on their own ballista is taken
        /// as a tap on the field and throws nothing.
        /// </summary>
        [Fact]
        public void ATapOnTheBallistaWhileChoosingASlotThrowsNothing()
        {
            var (battle, box) = OpenBattleScene();
            box.Send(StandInBattle.SetupBattle("Lord", StandInBattle.MissionName(MissionType.Normal), 7));
            Host.Step();
            box.Send("StartConsumables\n0.1");
            Steps(10);
            box.Send("StartBattle\nNone\nNone");
            Steps(10);
            UnitView swordsmen = battle.ClientArmyView.Units[0];

            Tap(swordsmen.AliveCentrePositionGlobal);
            Assert.True(UI("UnitActionsPanel").gameObject.activeSelf);
            Click(UI("ChangeSlot"));
            Tap(battle.BattlefieldView.GlobalPosition(battle.ClientArmyView.Artilleries[0].CentrePosition));
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>
        /// After a battle's statistics the client asks for the realm's address and, given it, leaves
        /// for the realm; the battle's scene updates on while the next loads, and nothing in it throws.
        /// </summary>
        [Fact]
        public void LeavingABattleForTheRealmThrowsNothing()
        {
            var scenes = new List<string>();
            var (_, box) = OpenBattleScene(scenes);
            box.Send(StandInBattle.SetupBattle("Lord", StandInBattle.MissionName(MissionType.Normal), 7));
            Host.Step();
            box.Send("StartConsumables\n0.1");
            Steps(10);
            box.Send("StartBattle\nNone\nNone");
            Steps(5);
            Click(UI("SurrenderButton"));
            Click(UI("Surrender"));
            Steps(200);
            box.Send("StartVictory\n1\n0\n" + ArmyExperience.Serialize(new ArmyExperience { Surrendered = true }));
            Host.Step();
            Click(TransformHelpers.FindIncludingInactive(UI("StatisticsPanel"), "Confirm"));
            box.Send("REALM_BOX=realm.test");
            for (int frames = 0; scenes.Count == 0 && frames < 100; frames++)
                Host.Step();
            Assert.Equal(new[] { "Transition" }, scenes);
            Assert.StartsWith("Realm", TransitionScene.NextSceneName);
            Steps(2);
            Assert.Empty(Host.Exceptions);
        }
    }
}
