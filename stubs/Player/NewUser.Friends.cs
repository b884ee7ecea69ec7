// The tapper's friends flow (--new-user friends): two trial players in one run, on the one set of server
// stand-ins in this process. The player on screen starts a trial and reaches the realm; a second player, on
// another device (SecondPlayer: a trial at the login box and a realm session at the realm box, through the
// client's own network classes), names their lord Bertha. The player on screen asks for that name and is
// refused, takes Alfred; the second player asks for a lord no one has (not found), then asks Alfred to be a
// friend; the player on screen sees the request, accepts it, sees Bertha among the friends and removes her.
// The name and friends panels' art is not in the tree, so the taps there do what their buttons do
// (NameSetupPanel's Confirm, FriendsSetupPanel's Accept and Remove), saying so.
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
		class SecondPlayer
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
			Add("start a trial", () => IsShown("WelcomeBoxNode") ? null : Click("StartGameButton"));
			Add("accept the terms", () => Click("AcceptButton"));
			Add("a second player starts a trial on another device", () => Realm == null ? null : (Action)(() => m_second = SecondPlayer.Start(Client.ClientSettings.RealmBoxAddress)));
			Add("the second player names their lord Bertha", () => m_second.Got("ClientTuning") == 0 ? null : (Action)(() => m_second.Send("RequestName;Bertha")));
			Add("ask for the name Bertha (the name panel's Confirm)", () => m_second.Got("ClientRealmState") == 0 ? null : RequestName("Bertha"));
			Add("see the name refused", () => NameIs(NameState.Invalid, null));
			Add("ask for the name Alfred (the name panel's Confirm)", () => RequestName("Alfred"));
			Add("see the name accepted", () => NameIs(NameState.Valid, "Alfred"));
			Add("the second player asks for a lord no one has", () => (Action)(() => m_second.Send("AddFriend;Nobody")));
			Add("the second player is told no one has that name", () => m_second.Got("AddFriendStatusChanged") < 1 ? null : (Action)(() => { }));
			Add("the second player asks Alfred to be a friend", () => (Action)(() => m_second.Send("AddFriend;Alfred")));
			Add("see Bertha's friend request", () => Friend(FriendStatus.RequestSource) == null ? null : (Action)(() => { }));
			Add("accept Bertha's request (the friends panel's Accept)", () =>
			{
				FriendDetails bertha = Friend(FriendStatus.RequestSource);
				return () => Realm.ClientRealmState.IssueConfirmFriendOrder(bertha.ID, AddFriendStatus.SuccessCompleted);
			});
			Add("see Bertha among the friends", () => Friend(FriendStatus.InRealm) == null ? null : (Action)(() => { }));
			Add("remove Bertha (the friends panel's Remove, confirmed)", () =>
			{
				FriendDetails bertha = Friend(FriendStatus.InRealm);
				return () => Realm.ClientRealmState.IssueRemoveFriendOrder(bertha.ID);
			});
			Add("see the friends list empty", () => Realm == null || Realm.ClientRealmState.FriendsDetails.Friends.Length > 0 ? null : (Action)(() => { }));
			Add("the second player sees they were removed", () => m_second.Got("RemovedAsFriend") == 0 ? null : (Action)(() => { }));
		}

		/// <summary>What the name panel's Confirm does (NameSetupPanel.OnConfirmClicked).</summary>
		static Action RequestName(string name)
		{
			ClientRealm realm = Realm;
			if (realm == null) return null;
			return () =>
			{
				realm.ClientRealmState.IssuePlayerNameRequest(name);
				realm.ClientRealmState.AvatarSettings.NameState = NameState.Unknown;
			};
		}

		static Action NameIs(NameState state, string name)
		{
			ClientRealm realm = Realm;
			if (realm == null || realm.ClientRealmState.AvatarSettings.NameState != state || (name != null && realm.ClientRealmState.AvatarSettings.Name != name)) return null;
			return () => Debug.Log("[NewUser] the lord's name: " + realm.ClientRealmState.AvatarSettings.Name + " (" + state + ")");
		}

		/// <summary>Bertha in the friends list with this status, or null.</summary>
		static FriendDetails Friend(FriendStatus status)
		{
			ClientRealm realm = Realm;
			if (realm == null || realm.ClientRealmState.FriendsDetails == null) return null;
			return Array.Find(realm.ClientRealmState.FriendsDetails.Friends, friend => friend.Name == "Bertha" && friend.Status == status);
		}
	}
}
