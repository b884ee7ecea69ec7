// The tapper's friends flow (--new-user friends): two trial players in one run, on the one set of server
// stand-ins in this process. The player on screen starts a trial and reaches the realm; a second player, on
// another device (SecondPlayer: a trial at the login box and a realm session at the realm box, through the
// client's own network classes), names their lord Bertha. On the name panel the player on screen asks for
// Bertha and is refused, then takes Alfred. On the records' friends panel the player asks for a lord no one
// has (not found); the second player asks Alfred to be a friend, and the player sees the request, accepts
// it, sees Bertha among the friends and removes her (confirmed), then asks Bertha and sees the request
// pending. Logged out, the start panel shows the lord's name. Names are typed into the inputs as the
// keyboard does (the input's value).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		/// <summary>A second trial player, as the stand-ins see one on another device: it sends realm orders
		/// and keeps the messages it gets (logged); it has no realm of its own.</summary>
		partial class SecondPlayer
		{
			readonly List<string> m_messages = new List<string>();
			HTTPRequest m_request;
			AckSendReceive m_orders;
			string m_session;

			/// <summary>Starts a trial at the login box (the process's proxy leads there) and connects its
			/// session to the realm box.</summary>
			public static SecondPlayer Start(string realmBox)
			{
				SecondPlayer player = new SecondPlayer();
				Task.Run(() =>
				{
					string reply;
					using (HttpClient http = new HttpClient())
						reply = http.PostAsync("http://login.standin/StartTrial", new StringContent("")).Result.Content.ReadAsStringAsync().Result;
					foreach (string line in reply.Split('\n'))
						if (line.StartsWith("SESSION=")) player.m_session = line.Substring(8).Trim();
					string[] address = realmBox.Split(':');
					lock (player.m_messages)
					{
						player.m_request = HTTPRequest.Create();
						player.m_request.OnReceive = player.OnReceive;
						player.m_request.Connect(address[0], int.Parse(address[1]));
						player.m_orders = new AckSendReceive(0, 10f, 0, 0, (id, package) =>
							player.m_request.SendQuery("/?send.c&compression=0&session=" + player.m_session + "&order=" + WWW.EscapeURL(package)));
					}
					player.Send(RealmClientOrderType.Connect + ";Android");
				});
				return player;
			}

			public void Send(string order)
			{
				int id;
				lock (m_messages) m_orders.SendMessage(order, out id);
			}

			/// <summary>The number of messages received that start with this text.</summary>
			public int Got(string start)
			{
				lock (m_messages) return m_messages.FindAll(message => message.StartsWith(start)).Count;
			}

			void OnReceive(string status, HTTPResponse response)
			{
				lock (m_messages)
				{
					string message = m_orders.ReceiveMessage(Encoding.ASCII.GetString(response.Bytes, 0, response.BytesRead));
					if (message == null) return;
					m_messages.Add(message);
					Debug.Log("[NewUser] the second player gets " + (message.StartsWith("ClientRealmState") || message.StartsWith("ClientTuning")
						? message.Substring(0, message.IndexOf('\n')) : message.Trim().Replace('\n', ' ')));
				}
			}
		}

		SecondPlayer m_second;

		void AddFriendsTaps()
		{
			AddTrialTaps();
			Add("a second player starts a trial on another device", () => Realm == null ? null : () => m_second = SecondPlayer.Start(Client.ClientSettings.RealmBoxAddress));
			Add("the second player names their lord Bertha", () => m_second.Got("ClientTuning") == 0 ? null : () => m_second.Send("RequestName;Bertha"));

			// The name panel is the tutorial's step after the portrait: the portrait is confirmed on its panel (the
			// setups button opens the army's tab first, then the portrait tab), then the step is what its Confirm
			// does in the tutorial.
			Add("tap the realm menu's setups button", () => m_second.Got("ClientRealmState") == 0 || Realm == null ? null : Click("RealmMenuNode", "SetupsButton"));
			Add("tap the setups' portrait tab", () => IsOpen(GamePanelType.ArmySetupPanel) ? Click("Tab2", "Icon") : null);
			Add("confirm the portrait", () => Click("PortraitSetupNode", "Confirm"));
			Add("open the name panel (what the portrait's Confirm does in the tutorial)", () =>
				IsShown("PortraitSetupNode") || Panels == null ? null : () => Panels.TryShowNameSetupPanel());
			Add("type Bertha", () => Typing("NameSetupNode", "NamePlate", "Bertha"));
			Add("tap Confirm", () => Click("NameSetupNode", "Confirm"));
			Add("read the refusal", ReadMessage);
			Add("type Alfred", () => Typing("NameSetupNode", "NamePlate", "Alfred"));
			Add("tap Confirm", () => Click("NameSetupNode", "Confirm"));
			Add("see the name panel close", () => IsShown("NameSetupNode") || Realm == null ? null : () =>
				Debug.Log("[NewUser] the lord's name: " + Realm.ClientRealmState.AvatarSettings.Name + " (" + Realm.ClientRealmState.AvatarSettings.NameState + ")"));

			Add("tap the realm menu's records button", () => Realm == null ? null : Click("RealmMenuNode", "RecordsButton"));
			Add("tap the records' friends tab", () => Click("Tab1", "Icon"));
			Add("read the friends", () => Friends(0, null));
			Add("tap Add", () => Click("FriendsSetupNode", "AddButton"));
			Add("type Nobody", () => Typing("FriendsNameSetupNode", "NamePlate", "Nobody"));
			Add("tap Confirm", () => Click("FriendsNameSetupNode", "Confirm"));
			Add("read the answer", ReadMessage);
			Add("the second player asks Alfred to be a friend", () => (Action)(() => m_second.Send("AddFriend;Alfred")));
			Add("see Bertha's request", () => Friends(1, LocalizedStringID.FriendsList_FriendRequest));
			Add("tap Bertha's row", () => Click("Grid", "0"));
			Add("tap Accept", () => Click("FriendsSetupNode", "AcceptButton"));
			Add("see Bertha among the friends", () => Friends(1, LocalizedStringID.FriendsList_Online));
			Add("tap Remove", () => Click("FriendsSetupNode", "RemoveButton"));
			Add("confirm the removal", () => Click("ConfirmCancelNode", "Confirm"));
			Add("see the friends list empty", () => Friends(0, null));
			Add("the second player sees they were removed", () => m_second.Got("RemovedAsFriend") == 0 ? null : () => { });
			Add("tap Add", () => Click("FriendsSetupNode", "AddButton"));
			Add("type Bertha", () => Typing("FriendsNameSetupNode", "NamePlate", "Bertha"));
			Add("tap Confirm", () => Click("FriendsNameSetupNode", "Confirm"));
			Add("see the request to Bertha pending", () => Friends(1, LocalizedStringID.FriendsList_Pending));
			Add("the second player hears of it", () => m_second.Got("FriendOnlineStatusChanged") == 0 ? null : () => { });
			Add("close the friends", () => Click("FriendsSetupNode", "Exit"));

			// The returning trial's start panel shows the lord's name.
			Add("open the game menu", OpenGameMenu);
			Add("log out", () => Click("GameMenuNode", "5LogOut"));
			Add("read the start panel", () => Click("StartGameNode", "StartGameButton") == null ? null : Read("StartGameNode", "StartGameTitleLabel"));
		}

		/// <summary>The friends panel's list once it shows this many rows (the first with this status): logs
		/// each row's name and status, and the selected friend's name.</summary>
		static Action Friends(int count, LocalizedStringID? status)
		{
			GameObject panel = GameObject.Find("FriendsSetupNode/MainSection");
			if (panel == null || !panel.activeInHierarchy) return null;
			StringBuilder text = new StringBuilder("[NewUser] friends:");
			int rows = 0;
			string firstStatus = null;
			foreach (Transform row in panel.transform.FindIncludingInactive("Grid"))
			{
				if (!row.gameObject.activeSelf) continue;
				rows++;
				string rowStatus = Label(row.gameObject, "Status").text;
				firstStatus = firstStatus ?? rowStatus;
				text.Append(' ').Append(Label(row.gameObject, "Name").text).Append(" (").Append(rowStatus).Append("),");
			}
			if (rows != count || (status != null && firstStatus != Client.Instance.LanguageManager.GetLocalizedString(status.Value))) return null;
			text.Append(" selected: ").Append(Label(panel, "RightSection/Name").text);
			return () => Debug.Log(text.ToString());
		}
	}
}
