// The tapper's friendly duel flow (--new-user friendlyduel, with GAMESERVER_LORDLEVEL=5, the honour level that
// unlocks duels): two trial players who are friends, as in the friends flow (NewUser.Friends.cs): the player on
// screen and a second player's realm session. Which one is on screen: the friend asked sees the confirm panel,
// and the player who asks sees the friend's answer as a message, and one screen can't show both of one request.
// So the player on screen is the friend asked in the first and third requests (the confirm panel, its Accept and
// its Accept's harmless mistake, by taps) and the one who asks in the second (from the friends panel, by taps,
// to see the declining friend's message); the second player sends the orders the game sends for the other side
// (DuelRequest with the friend's id, DuelRequestConfirm with the answer) and fights its duel at the battle box
// as a client does without taps (Connect, the consumables' end; the box runs the battle to its result).
// The second player (Bertha) asks the player to be a friend, and the player accepts on the friends panel.
// 1. Bertha asks the player to a friendly duel: the confirm panel shows her name and the time left; Accept
//    takes both to the duel, which runs to its result, and the player back to the realm (no rank changes).
// 2. The player asks Bertha from the friends panel (Duel): Bertha declines, and the player's search ends with
//    the game's message.
// 3. The player takes a unit out of the army (the setups' army tab, a card's remove button): Bertha asks
//    again, the confirm panel's Accept is disabled and its tap shows the game's message (an army that can't
//    go to battle); the player answers Not ready.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using KingdomsBattle;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		partial class SecondPlayer
		{
			HTTPRequest m_battleRequest;
			AckSendReceive m_battleOrders;
			bool m_battleOver;

			/// <summary>The last message received that starts with this text, or null.</summary>
			public string Last(string start)
			{
				lock (m_messages) return m_messages.FindLast(message => message.StartsWith(start));
			}

			/// <summary>Whether the battle box has told the second player's duel's result (StartVictory).</summary>
			public bool BattleOver
			{
				get { lock (m_messages) return m_battleOver; }
			}

			/// <summary>Goes to the duel of the last StartDuelBattle: connects to its battle box with the realm
			/// info, and ends the consumables' choice once they start; the box runs the battle.</summary>
			public void Duel()
			{
				string[] duel = Last(RealmServerMessageType.StartDuelBattle.ToString()).Split('\n')[1].Split(';');
				string[] address = duel[0].Trim().Split(':');
				string realmInfo = duel[4].Trim();
				Task.Run(() =>
				{
					lock (m_messages)
					{
						m_battleRequest = HTTPRequest.Create();
						m_battleRequest.OnReceive = OnBattleReceive;
						m_battleRequest.Connect(address[0], int.Parse(address[1]));
						m_battleOrders = new AckSendReceive(0, 10f, 0, 0, (id, package) =>
							m_battleRequest.SendQuery("/?send.c&compression=0&session=" + m_session + "&order=" + WWW.EscapeURL(package)));
						int message;
						m_battleOrders.SendMessage("0," + BattleClientMessageType.Connect + "," + realmInfo, out message);
					}
				});
			}

			void OnBattleReceive(string status, HTTPResponse response)
			{
				lock (m_messages)
				{
					string message = m_battleOrders.ReceiveMessage(Encoding.ASCII.GetString(response.Bytes, 0, response.BytesRead));
					if (message == null) return;
					int id;
					if (message.Contains(BattleServerMessageType.StartConsumables + "\n"))
					{
						Debug.Log("[NewUser] the second player's duel is set up");
						m_battleOrders.SendMessage("0," + BattleClientMessageType.ConsumablesEnd, out id);
					}
					if (message.Contains(BattleServerMessageType.StartVictory + "\n"))
					{
						string[] lines = message.Substring(message.IndexOf(BattleServerMessageType.StartVictory + "\n")).Split('\n');
						Debug.Log("[NewUser] the second player's duel is over: the winner " + lines[1] + ", surrendered " + lines[2]);
						m_battleOver = true;
					}
				}
			}
		}

		void AddFriendlyDuelTaps()
		{
			AddTrialTaps();
			Add("a second player starts a trial on another device", () => Realm == null ? null : () => m_second = SecondPlayer.Start(Client.ClientSettings.RealmBoxAddress));
			Add("the second player names their lord Bertha", () => m_second.Got("ClientTuning") == 0 ? null : () => m_second.Send("RequestName;Bertha"));
			Add("the second player asks the player's lord to be a friend", () => m_second.Got("ClientRealmState") == 0 || Realm == null ? null
				: () => m_second.Send("AddFriend;" + Realm.ClientRealmState.AvatarSettings.Name));
			AddOpenFriends();
			Add("see Bertha's request", () => Friends(1, LocalizedStringID.FriendsList_FriendRequest));
			Add("tap Bertha's row", () => Click("Grid", "0"));
			Add("tap Accept", () => Click("FriendsSetupNode", "AcceptButton"));
			Add("see Bertha among the friends", () => Friends(1, LocalizedStringID.FriendsList_Online));

			// 1. Bertha asks; the player accepts, and both fight.
			Add("Bertha asks the player to a friendly duel", () => m_second.Last("AddFriendStatusChanged") == null ? null
				: () => m_second.Send(RealmClientOrderType.DuelRequest + ";" + PlayerId));
			Add("read the confirm panel", () => IsOpen(GamePanelType.FriendlyDuelConfirmPanel) ? Read("FriendlyDuelConfirmNode", "Message", "TimeTitle", "Time") : null);
			Add("tap Accept", () => Click("FriendlyDuelConfirmNode", "Accept"));
			Add("the second player goes to the duel", () => m_second.Got("StartDuelBattle") == 0 ? null : () => m_second.Duel());
			Add("see the duel start", SeeDuelStart);
			Add("read the battle's statistics", ReadStatistics);
			Add("close the battle's statistics", () => Click("StatisticsPanel", "Confirm"));
			Add("read the post-battle panel", ReadPostBattle);
			Add("confirm the post-battle panel", () => Click("PostBattleNode", "Confirm"));
			Add("the second player acknowledges their duel's result", () => !m_second.BattleOver ? null
				: () => m_second.Send(RealmClientOrderType.AcknowledgeBattleResult.ToString()));

			// 2. The player asks Bertha from the friends panel; she declines.
			AddOpenFriends();
			Add("see Bertha among the friends", () => Friends(1, LocalizedStringID.FriendsList_Online));
			Add("tap Bertha's row", () => Click("Grid", "0"));
			Add("tap Duel", () => Click("FriendsSetupNode", "DuelButton"));
			Add("read the request panel", () => IsOpen(GamePanelType.FriendlyDuelRequestPanel) ? Read("FriendlyDuelRequestNode", "Message", "TimeTitle", "Time") : null);
			Add("Bertha declines", () => m_second.Got("FriendlyDuelRequest") == 0 ? null
				: () => m_second.Send(RealmClientOrderType.DuelRequestConfirm + ";" + FriendlyDuelResponseType.Decline));
			Add("read the answer", ReadMessage);
			Add("close the friends", () => Click("FriendsSetupNode", "Exit"));

			// 3. A unit taken out of the army; Bertha asks again.
			Add("tap the realm menu's setups button", () => Realm == null ? null : Click("RealmMenuNode", "SetupsButton"));
			Add("take the swordsmen at (0,0) out of the army", () => IsOpen(GamePanelType.ArmySetupPanel) ? Click("card8", "remove8") : null);
			Add("close the army", () => Click("ArmySetupButtons", "Confirm"));
			Add("Bertha asks the player to a friendly duel again", () => IsOpen(GamePanelType.ArmySetupPanel) ? null
				: () => m_second.Send(RealmClientOrderType.DuelRequest + ";" + PlayerId));
			Add("read the confirm panel", () => IsOpen(GamePanelType.FriendlyDuelConfirmPanel) ? Read("FriendlyDuelConfirmNode", "Message", "Time") : null);
			Add("tap Accept, disabled", () => AcceptDisabled() ? Click("FriendlyDuelConfirmNode", "Accept") : null);
			Add("read the message", ReadMessage);
			Add("tap Not ready", () => Click("FriendlyDuelConfirmNode", "NotReady"));
			Add("Bertha hears the answer", () => m_second.Got("MatchmakingCancelled") == 0 ? null : () => { });
		}

		/// <summary>The player's user id, as the realm box told the second player when the player accepted them
		/// (AddFriendStatusChanged: the id, the name, the status).</summary>
		string PlayerId
		{
			get { return m_second.Last(RealmServerMessageType.AddFriendStatusChanged.ToString()).Split('\n')[1]; }
		}

		/// <summary>The records' friends tab, from the realm menu's records button.</summary>
		void AddOpenFriends()
		{
			Add("tap the realm menu's records button", () => Realm == null ? null : Click("RealmMenuNode", "RecordsButton"));
			Add("tap the records' friends tab", () => Click("Tab1", "Icon"));
		}

		/// <summary>Whether the confirm panel's Accept is disabled.</summary>
		static bool AcceptDisabled()
		{
			GameObject accept = IsShown("FriendlyDuelConfirmNode") ? GameObject.Find("FriendlyDuelConfirmNode").transform.FindIncludingInactive("Accept").gameObject : null;
			return accept != null && !accept.GetComponent<UIButton>().isEnabled;
		}
	}
}
