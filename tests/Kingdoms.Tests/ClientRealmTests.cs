using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using KingdomsClient;
using KingdomsPlayer;
using KingdomsRealm;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class ClientRealmTests
{
	readonly ITestOutputHelper m_out;
	public ClientRealmTests(ITestOutputHelper o) { m_out = o; }

	static string T(ClientRealmStateSerializationToken token) { return ((char)token).ToString(); }

	/// <summary>The realm box's reply to the client's Connect order. There is no realm box here, so
	/// the failed connection's error is replaced by the reply, as the network layer hands it over.</summary>
	class RealmBoxReply : MonoBehaviour
	{
		public static string Reply;

		void Start()
		{
			ClientRealm realm = Camera.main.GetComponent<ClientRealm>();
			Queue<HTTPResponse> pending = (Queue<HTTPResponse>)typeof(ClientComponent).GetField("m_pendingServerMessages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(realm);
			pending.Clear();
			byte[] bytes = Encoding.ASCII.GetBytes(Reply);
			HTTPResponse response = HTTPResponse.CreateResponse(200, "OK", bytes.Length);
			Array.Copy(bytes, response.Bytes, bytes.Length);
			response.BytesRead = bytes.Length;
			typeof(ClientComponent).GetMethod("OnReceive", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(realm, new object[] { Reply, response });
			typeof(ClientComponent).GetMethod("ProcessServerMessages", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(realm, new object[] { null });
		}
	}

	[Fact]
	public void Explore()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "ClientRealmTests-" + Guid.NewGuid() + ".txt"));
		Host.Reset();
		SceneTable.Install();
		ClientProfile.QualityIndex = 1;
		Host.LoadFirstScene("RealmAndroid");
		Client.ClientSettings.RealmBoxAddress = "realm.invalid:-1";
		ClientRealm realm = Camera.main.GetComponent<ClientRealm>();

		RealmBoxReply.Reply =
			"ClientTuning\nBattleSystemSettings\n" + BattleSystemSetup.Serialize(new BattleSystemSetup { HonorLevelRewards = new BattleSystemSetup.HonorLevelReward[0], Quests = new BattleSystemSetup.QuestSetup[0], Missions = new BattleSystemSetup.MissionSetup[0], SpecialMissions = new BattleSystemSetup.MissionSetup[0] }) + "\nClientTuningEnd\n" +
			"ClientRealm\nNormal True " + PortraitConfig.DefaultSerializedPortraitMale + "\n" + CrestConfig.Serialize(CrestConfig.CreateDefaultSetup()) + "\n" +
			"8 8 4 4 GBP\n0\n0\n0\n\n4 0 1 2 3 -1 0\n" +
			"ClientRealmState\n" +
			T(ClientRealmStateSerializationToken.Resources) + " Gold 100 Silver 20 Food 30 Stone 40 Wood 50 CraftingMaterial 0 SilverBracelets 0\n" +
			T(ClientRealmStateSerializationToken.MilitaryConfig) + " " + MilitaryConfig.Serialize(new MilitaryConfig()) + "\n" +
			T(ClientRealmStateSerializationToken.LordHonorDetails) + " 3 3 250 200 400 0\n" +
			T(ClientRealmStateSerializationToken.Season) + " Summer 0.5 86400 0 0\n" +
			T(ClientRealmStateSerializationToken.ClientRealmStateEnd) + "\n";
		new GameObject("RealmBox").AddComponent<RealmBoxReply>();
		for (int i = 0; i < 30; i++) Host.Step();

		foreach (var e in Host.Exceptions) m_out.WriteLine(e.ToString());
		m_out.WriteLine("state " + (realm.ClientRealmState != null) + " active " + Client.Instance.ActiveComponent);
		if (realm.ClientRealmState != null) m_out.WriteLine("gold " + realm.ClientRealmState.GetResourceAmount(ResourceType.Gold) + " cells " + realm.ClientRealmState.HexGrid.CellCountX);
	}
}
