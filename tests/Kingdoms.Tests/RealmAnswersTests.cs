using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The realm box stand-in's answers read by the realm scene, in the process: the realm's orders are
/// taken from its own message sending (AckSendReceive) instead of the network, and the stand-in's realm and
/// answers are handed to the realm as its network layer hands over a reply (ClientRealm.ProcessServerMessage).</summary>
[Collection("Engine")]
public class RealmAnswersTests
{
	static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	/// <summary>Takes the realm's orders, from its first frame on: the failed connection's error is dropped,
	/// and each message the realm sends is kept (Orders) and acknowledged on the next frame.</summary>
	class RealmBoxInProcess : MonoBehaviour
	{
		public static readonly List<string> Orders = new List<string>();
		static readonly List<string> ms_acks = new List<string>();

		void Start()
		{
			ClientRealm realm = Camera.main.GetComponent<ClientRealm>();
			((Queue<HTTPResponse>)typeof(ClientComponent).GetField("m_pendingServerMessages", Private).GetValue(realm)).Clear();
			object messages = typeof(ClientComponent).GetField("m_ackSendReceive", Private).GetValue(realm);
			typeof(AckSendReceive).GetField("m_sendPackageFuction", Private).SetValue(messages, (AckSendReceive.SendPackageFuction)((id, package) =>
			{
				if (!package.StartsWith("Msg ")) return;
				Orders.Add(package.Substring(package.IndexOf('\n') + 1));
				ms_acks.Add("Ack " + package.Substring(4, package.IndexOf('\n') - 4));
			}));
		}

		void Update()
		{
			List<string> acks = new List<string>(ms_acks);
			ms_acks.Clear();
			foreach (string ack in acks) Deliver(Camera.main.GetComponent<ClientRealm>(), ack);
		}
	}

	/// <summary>Hands a reply to the realm as its network layer does, and has it read now.</summary>
	static void Deliver(ClientRealm realm, string reply)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(reply);
		HTTPResponse response = HTTPResponse.CreateResponse(200, "OK", bytes.Length);
		Array.Copy(bytes, response.Bytes, bytes.Length);
		response.BytesRead = bytes.Length;
		typeof(ClientComponent).GetMethod("OnReceive", Private).Invoke(realm, new object[] { reply, response });
		typeof(ClientComponent).GetMethod("ProcessServerMessages", Private).Invoke(realm, new object[] { null });
	}

	/// <summary>The realm scene, connected: the stand-in's new realm for the player, as its Connect gets it.</summary>
	static ClientRealm Connect(Account player)
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "RealmAnswersTests-" + Guid.NewGuid() + ".txt"));
		Host.Reset();
		SceneTable.Install();
		ClientProfile.QualityIndex = 1;
		Client.ClientSettings.RealmBoxAddress = "realm.invalid:-1";
		RealmBoxInProcess.Orders.Clear();
		Host.LoadFirstScene("RealmAndroid");
		new GameObject("RealmBox").AddComponent<RealmBoxInProcess>();
		Host.Step();
		ClientRealm realm = Camera.main.GetComponent<ClientRealm>();
		Deliver(realm, NewRealm.ClientTuning() + NewRealm.ClientRealm(player) + NewRealm.ClientRealmState(player));
		return realm;
	}

	/// <summary>Two trial players in one run, on the one set of stand-ins (the tapper's friends flow: the player
	/// on screen and a second player's realm session): on the name panel a lord name another player has is
	/// refused and a free one taken; on the friends panel a request to a name no one has is not found, the second
	/// player's request is seen, accepted and the friend removed, each side told; the start panel then shows the
	/// lord's name.</summary>
	[Fact]
	public void TwoPlayersNameTheirLordsAndBefriendThenRemove()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] StartGameNode StartGameTitleLabel", 150, "friends");

		FlowTests.AssertInOrder(log, "realm box: name Bertha accepted", "realm box: name Bertha refused (taken)", "the message bar says: This name has already been taken.",
			"realm box: name Alfred accepted", "the lord's name: Alfred (Valid)",
			"realm box: friend request to Nobody: FailedNotFound", "the message bar says: Nobody not found.",
			"realm box: friend request to Alfred: SuccessPending", "[NewUser] friends: Bertha (Friend Request)",
			"realm box: friend request from Bertha: SuccessCompleted", "the second player gets AddFriendStatusChanged 1 Alfred SuccessCompleted",
			"[NewUser] friends: Bertha (Online)", "realm box: Bertha removed as a friend", "the second player gets RemovedAsFriend",
			"[NewUser] see the friends list empty", "[NewUser] StartGameNode StartGameTitleLabel: Alfred");
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}

	/// <summary>From the start with the answers flow and the realm box's message of the day and live-ops message set:
	/// the message of the day's panel and the live-ops bar show them, a voucher code no one listed gets the game's
	/// error and the listed one its gift's celebration.</summary>
	[Fact]
	public void MessagesOfTheDayAndVoucherCodesAreAnswered()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] confirm the gift", 150, "answers", null, new Dictionary<string, string>
		{
			{ "GAMESERVER_MOTD", "Welcome to the realm" }, { "GAMESERVER_LIVEOPS", "Double silver this weekend" },
		});

		FlowTests.AssertInOrder(log, "[NewUser] MotdNode Info: Welcome to the realm", "[NewUser] LiveOpsMessageBarNode: Double silver this weekend",
			"realm box: voucher WRONG-CODE1: RedeemVoucherError", "[NewUser] the message bar says: That's not a valid redemption code.",
			"realm box: voucher STAND-GOLD1: GiftReceived", "[NewUser] CelebrationNode PanelTitle: Code Redeemed; ContentTitle: Redemption Rewards; VoucherReward1/Value: <BULLET>100<Gold>");
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}

	/// <summary>After a PvE battle (the battle box stand-in has its result), the realm state the player connects to
	/// carries it: the post-battle panel shows the victory and the mission's name, and its Confirm acknowledges
	/// the result, once.</summary>
	[Fact]
	public void PostBattlePanelShowsTheResultAndItsConfirmAcknowledgesIt()
	{
		Account player = new Account { TrialName = "trial-after-battle", Session = "session-after-battle",
			LastResult = new CompletedBattleInfo { BattleID = "StandInRaiders", PlayerWon = true, Experience = 120 } };
		ClientRealm realm = Connect(player);

		GamePanelManager panels = realm.ClientRealmState.UIManager.GamePanelManager;
		for (int frame = 0; frame < 100 && !panels.IsPanelVisible(GamePanelType.PostBattlePanel); frame++) Host.Step();
		Assert.True(panels.IsPanelVisible(GamePanelType.PostBattlePanel));
		GameObject panel = panels.GetPanel(GamePanelType.PostBattlePanel).Transform.gameObject;
		LanguageManager language = Client.Instance.LanguageManager;
		Assert.Equal(language.GetLocalizedString(LocalizedStringID.PostBattle_Title_Victory), Text(panel, "Header/Title"));
		Assert.Equal(language.GetLocalizedString(LocalizedStringID.MT10), Text(panel, "BattleName"));

		GameObject confirm = panel.transform.FindIncludingInactive("Confirm").gameObject;
		confirm.GetComponent<UIButtonClick>().OnClicked(confirm);
		Host.Step();

		Assert.False(panels.IsPanelVisible(GamePanelType.PostBattlePanel));
		Assert.Null(realm.ClientRealmState.BattleResults);
		Assert.Equal(new[] { "AcknowledgeBattleResult;StandInRaiders" }, RealmBoxInProcess.Orders.FindAll(order => order.StartsWith("AcknowledgeBattleResult")));
		Assert.Empty(Host.Exceptions);
	}

	static string Text(GameObject panel, string label)
	{
		return panel.transform.FindIncludingInactive(label).GetComponent<UILabel>().text;
	}

	/// <summary>The shop's paid path: a purchase the store holds (the test's own, as a paid one would be) is
	/// consumed and sent to the realm box for authorization; the box's completion gives the gold pack's result,
	/// the purchase is finalized and TransactionFinished goes back, and the gold celebration shows the pack.</summary>
	[Fact]
	public void PaidPurchaseIsAuthorizedCompletedAndFinished()
	{
		string json = "{\"orderId\":\"test-order\",\"productId\":\"com.dorbetor.twbk.450g\",\"purchaseState\":0}";
		GoogleIAB.AddPurchaseForTest(new GooglePurchase { productId = "com.dorbetor.twbk.450g", originalJson = json, signature = "test-signature", purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
		ClientRealm realm = Connect(new Account { TrialName = "trial-buyer", Session = "session-buyer" });

		string authorization = null;
		for (int frame = 0; frame < 60 && authorization == null; frame++)
		{
			Host.Step();
			authorization = RealmBoxInProcess.Orders.Find(order => order.StartsWith("ShopTransactionAuthorizationResult;"));
		}
		Assert.NotNull(authorization);
		string[] parts = authorization.Split(';');
		Assert.Equal(json, Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])));
		Assert.Equal("test-signature", parts[2]);
		Assert.True(GooglePlayInterface.HasPendingConsume);

		Deliver(realm, RealmAnswers.ShopTransactionCompleted(parts[1]));

		ShopTransactionResult result = realm.ClientRealmState.LastShopTransactionResult;
		Assert.True(result.Succeeded);
		Assert.Equal(450, result.Amount);
		Assert.Equal((int)ShopItemType.GoldPack0, result.ItemIndex);
		Assert.False(GooglePlayInterface.HasPendingTransaction);
		Assert.Equal(ShopState.Idle, realm.Shop.State);
		Assert.Contains("TransactionFinished", RealmBoxInProcess.Orders);

		// The gold celebration shows the pack bought.
		GamePanelManager panels = realm.ClientRealmState.UIManager.GamePanelManager;
		for (int frame = 0; frame < 60 && !panels.IsPanelVisible(GamePanelType.CelebrationPanel); frame++) Host.Step();
		GameObject panel = panels.GetPanel(GamePanelType.CelebrationPanel).Transform.gameObject;
		LanguageManager language = Client.Instance.LanguageManager;
		Assert.Equal(language.GetLocalizedString(LocalizedStringID.PurchasedGoldTitle), Text(panel, "PanelTitle"));
		Assert.Equal(language.GetLocalizedString("Shop_Item_" + ShopItemType.GoldPack0), Text(panel, "ContentTitle"));
		Assert.Null(realm.ClientRealmState.LastShopTransactionResult);
		Assert.Empty(Host.Exceptions);
	}
}
