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

/// <summary>The realm scene reads the realm box's messages into a realm: ClientRealm builds the
/// grid, ClientRealmState fills it, and the frames after run without a screen.</summary>
[Collection("Engine")]
public class ClientRealmTests
{
	static string T(ClientRealmStateSerializationToken token) { return ((char)token).ToString(); }

	const string Tuning = "ClientTuning\nBattleSystemSettings\n{0}\nClientTuningEnd\n";
	// Normal realm, 8x8 cells in regions of 4, GBP; no mobile, structure or system setups; four
	// regions, the first four owned.
	const string Realm = "ClientRealm\nNormal True {0}\n{1}\n8 8 4 4 GBP\n0\n0\n0\n\n4 0 1 2 3 -1 0\n";
	static readonly string State = "ClientRealmState\n" +
		T(ClientRealmStateSerializationToken.Resources) + " Gold 100 Silver 20 Food 30 Stone 40 Wood 50 CraftingMaterial 0 SilverBracelets 0\n" +
		T(ClientRealmStateSerializationToken.MilitaryConfig) + " " + MilitaryConfig.Serialize(new MilitaryConfig()) + "\n" +
		T(ClientRealmStateSerializationToken.LordHonorDetails) + " 3 3 250 200 400 0\n" +
		T(ClientRealmStateSerializationToken.Season) + " Winter 0.5 86400 0 0\n";
	static readonly string StateEnd = T(ClientRealmStateSerializationToken.ClientRealmStateEnd) + "\n";

	/// <summary>The realm box's reply to the client's Connect order. There is no realm box here:
	/// the connection fails at once, and its error is replaced by the reply, handed over as the
	/// network layer does.</summary>
	class RealmBoxReply : MonoBehaviour
	{
		public static string Reply;

		void Start()
		{
			ClientRealm realm = Camera.main.GetComponent<ClientRealm>();
			((Queue<HTTPResponse>)typeof(ClientComponent).GetField("m_pendingServerMessages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(realm)).Clear();
			byte[] bytes = Encoding.ASCII.GetBytes(Reply);
			HTTPResponse response = HTTPResponse.CreateResponse(200, "OK", bytes.Length);
			Array.Copy(bytes, response.Bytes, bytes.Length);
			response.BytesRead = bytes.Length;
			typeof(ClientComponent).GetMethod("OnReceive", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(realm, new object[] { Reply, response });
			// Read now, without an error callback: the orders the realm sends while reading fail
			// for want of a box, and those failures are not the realm's reading.
			typeof(ClientComponent).GetMethod("ProcessServerMessages", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(realm, new object[] { null });
		}
	}

	/// <summary>The realm scene after the realm box's reply (tuning, realm and realm state) and 30
	/// frames; a reply without its own tuning gets tuning with an empty battle setup.</summary>
	internal static ClientRealm Run(string reply)
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "ClientRealmTests-" + Guid.NewGuid() + ".txt"));
		Host.Reset();
		SceneTable.Install();
		ClientProfile.QualityIndex = 1;
		// After a reset the client's settings object is gone; asking for it makes a fresh client,
		// before the scene so that the realm finds it.
		Client.ClientSettings.RealmBoxAddress = "realm.invalid:-1";
		Host.LoadFirstScene("RealmAndroid");
		BattleSystemSetup battle = new BattleSystemSetup { HonorLevelRewards = new BattleSystemSetup.HonorLevelReward[0], Quests = new BattleSystemSetup.QuestSetup[0], Missions = new BattleSystemSetup.MissionSetup[0], SpecialMissions = new BattleSystemSetup.MissionSetup[0] };
		RealmBoxReply.Reply = (reply.StartsWith("ClientTuning") ? "" : string.Format(Tuning, BattleSystemSetup.Serialize(battle))) + reply;
		new GameObject("RealmBox").AddComponent<RealmBoxReply>();
		List<string> errors = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text + "\n" + stack); };
		Application.logMessageReceived += onLog;
		try { for (int i = 0; i < 30; i++) Host.Step(); }
		finally { Application.logMessageReceived -= onLog; }
		Assert.Empty(Host.Exceptions);
		Assert.Empty(errors);
		return Camera.main.GetComponent<ClientRealm>();
	}

	static string RealmBlock { get { return string.Format(Realm, PortraitConfig.DefaultSerializedPortraitMale, CrestConfig.Serialize(CrestConfig.CreateDefaultSetup())); } }

	[Fact]
	public void RealmMessagesReadIntoARealm()
	{
		ClientRealm realm = Run(RealmBlock + State + StateEnd);
		ClientRealmState state = realm.ClientRealmState;
		Assert.Equal(RealmModeType.Normal, state.RealmMode);
		Assert.Equal(8, realm.ClientHexGrid.CellCountX);
		Assert.Equal(8, realm.ClientHexGrid.CellCountY);
		Assert.Equal(100, state.GetResourceAmount(ResourceType.Gold));
		Assert.Equal(50, state.GetResourceAmount(ResourceType.Wood));
		Assert.Equal(SeasonType.Winter, state.Season);
	}

	[Fact]
	public void RealmStateNeedsTheRealmFirst()
	{
		// Before ClientRealm has built the grid, a realm state is not read.
		Assert.Null(Run(State + StateEnd).ClientRealmState);
		// A message of tuning and session lines alone is read before there is a realm state.
		Assert.Null(Run("SESSION=s1\n").ClientRealmState);
	}

	[Fact]
	public void AFlungCameraGlidesAsFarAtAnyFrameRate()
	{
		ClientRealm realm = Run(RealmBlock + State + StateEnd);
		RealmCamera camera = realm.ClientRealmState.RealmCamera;
		// A fast fling glides undamped at its capped velocity of 1; zoomed in, the view keeps clear
		// of the realm's edges.
		ClientRealm.CameraSettings.CameraVelocityScale = 1f;
		ClientRealm.CameraSettings.MaxVelocity = 2f;
		ClientRealm.CameraSettings.DampScale = 0f;
		camera.Set(camera.LookAtPos, 0f);
		Vector3 start = camera.LookAtPos;
		float frameTime = Host.FrameTime;
		float[] glides = new float[2];
		try
		{
			// Half a second of glide at 30 and at 60 frames a second.
			for (int k = 0; k < 2; k++)
			{
				Host.FrameTime = frameTime / (k + 1);
				camera.StartDrag();
				camera.Drag(new Vector2(-1000f, 0f), start);
				camera.EndDrag();
				for (int i = 0; i < 15 * (k + 1); i++) Host.Step();
				glides[k] = camera.LookAtPos.x - start.x;
			}
		}
		finally { Host.FrameTime = frameTime; }
		Assert.True(glides[0] > 0f);
		Assert.Equal(glides[0], glides[1], 2);
	}
}
