// Stand-in for the game's realm box (the realm server RemoteHTTPRequest talks to), not its code. It answers
// the crest request of the login (getcrestsetup: CREST=<crest>), and the orders of a realm session
// (RealmClientOrderType, "<Order>;<arg>;..."): Connect gets the small new realm (NewRealm: ClientTuning,
// ClientRealm, ClientRealmState); StartMission gets a PvE battle (StartPvEBattle "<mission>;<realm info>",
// the realm info being this stand-in's own token for the battle box), and so does Battle (the attack on the
// new realm's raider camp, "Battle;x;y", or on the tutorial's bandit camp, its Battle action); StartShopTransaction gets a developer
// payload, and the purchase ends at the store, unpaid. DuelRequest (a search) finds the stand-in's opponent
// after a short wait and gets StartDuelBattle, unless DuelRequestCancel (answered MatchmakingCancelled) comes
// first; with a friend's id it asks the friend, whose answer starts a friendly duel or ends the search
// (RealmBox.FriendlyDuel.cs); a duel's result, from the battle box, changes the player's
// PvP rank by the game's rules (PVPRank) when the client acknowledges it, as the client changes its own then
// (so the realm state carries the rank from before the duel with its result). The orders whose screens wait for a reply get it
// (RealmAnswers): structure and grazer actions OK, and so the buildings' services (training workers, an advisor,
// an upgrade, a season, an exchange), whose panels wait for an answer; the church's pledge and its cancel, the realm
// state with and without the pledge (RealmServices); the friends list, friend requests between the login box's
// players, their confirming and removal; the heroes tables (with a decade's end until EndOfDecadeAccepted), the outposts data, a lord's name, a voucher's gift,
// a purchase the store reported; an order that disposes of a blacksmith's item gets the realm without it
// (RealmBuildings); a master's objective started, the objective under way (RealmCompleted). The player's place in the realm tutorial (RealmTutorial) goes in every realm
// state while it runs; TutorialAdvance and ClientTutorialComplete move it, and the tutorial's own orders (its
// constructions, structure actions and pickups) get the states its script waits for. The last battle's result goes in every realm state until acknowledged; the
// message of the day and the live-ops message (settings below) are sent at a player's first Connect. Every other order is
// acknowledged and changes nothing: the stand-in runs none of the realm's rules. A visit to the Viking outpost
// (VisitOutpost) gets AlternativeRealmCreated with the outpost's session, whose Connect gets the outpost realm
// (OutpostRealm); SaveOutpostOptin keeps the player's ticket for the outposts data.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public sealed partial class RealmBox : MessageBox
	{
		public RealmBox(X509Certificate2 certificate) : base("realm box", certificate)
		{
		}

		/// <summary>Seconds a duel search takes to find the stand-in's opponent.</summary>
		const int DuelSearchSeconds = 3;

		/// <summary>The battle box, where duels are fought.</summary>
		public BattleBox BattleBox { get; set; }

		/// <summary>The stand-in's settings: the message of the day and the live-ops message sent at a
		/// player's first Connect, none when null (GAMESERVER_MOTD, GAMESERVER_LIVEOPS); the voucher codes and their gifts.</summary>
		public string Motd = Environment.GetEnvironmentVariable("GAMESERVER_MOTD");
		public string LiveOpsMessage = Environment.GetEnvironmentVariable("GAMESERVER_LIVEOPS");
		public readonly Dictionary<string, Gift> Vouchers = new Dictionary<string, Gift>
		{
			{ "STAND-GOLD1", new Gift { Elements = new[] { new Gift.GiftElement { Type = GiftElementType.Gold, Value = 100 } } } },
		};

		protected override bool IsConnectMessage(string order)
		{
			return order.StartsWith("Msg 0\n" + RealmClientOrderType.Connect + ";");
		}

		protected override bool OnBareOrder(Session session, string order)
		{
			if (order == "getcrestsetup")
			{
				GameServer.Log("realm box: crest for the login");
				SendBare(session, "CREST=" + CrestConfig.Serialize(NewRealm.Crest));
				return true;
			}
			return base.OnBareOrder(session, order);
		}

		protected override void OnMessage(Session session, string message)
		{
			string[] parts = message.Split(';');
			RealmClientOrderType order;
			if (!Enum.TryParse(parts[0].Trim(), out order))
			{
				GameServer.Log("realm box: unknown order " + FirstLine(message));
				return;
			}
			Account account = session.Account ?? OutpostRealm.Visitor(Players(), session.Id) ?? Account.Create(null, session.Id);
			session.Account = account;
			bool outpost = session.Id == OutpostRealm.Session(account);
			// The tutorial's own orders get the states its script waits for.
			if (RealmTutorial.Answer(account, order, parts, session, reply => Send(session, reply))) return;
			switch (order)
			{
				case RealmClientOrderType.Connect:
					if (outpost)
					{
						GameServer.Log("realm box: " + account.TrialName + " connects to the outpost; sending the outpost realm");
						Send(session, OutpostRealm.Connect(account));
						break;
					}
					GameServer.Log("realm box: " + account.TrialName + " connects; sending the realm");
					// One message: the client finishes each message with the realm state it built.
					Send(session, NewRealm.ClientTuning() + NewRealm.ClientRealm(account) + NewRealm.ClientRealmState(account));
					if (account.MessagesSent) break;
					account.MessagesSent = true;
					if (Motd != null) Send(session, RealmServerMessageType.MotdMessage + "\n" + Motd.Replace("\n", "[ENDLINE]") + "\n");
					if (LiveOpsMessage != null) Send(session, RealmServerMessageType.LiveOpsMessage + "\n" + LiveOpsMessage + "\n");
					break;
				case RealmClientOrderType.ConnectCompleted:
					GameServer.Log("realm box: the client has built the " + (outpost ? "outpost" : "realm") + " (ConnectCompleted)");
					break;
				case RealmClientOrderType.StartMission:
				case RealmClientOrderType.StartNextBattleQuestMission:
					MissionType missionType = order == RealmClientOrderType.StartMission && parts.Length > 1 ? (MissionType)int.Parse(parts[1]) : MissionType.Normal;
					account.MissionInProgress = StandInBattle.MissionName(missionType);
					GameServer.Log("realm box: PvE battle " + account.MissionInProgress);
					Send(session, RealmServerMessageType.StartPvEBattle + "\n" + account.MissionInProgress + ";" + RealmInfo(account) + "\n");
					break;
				case RealmClientOrderType.Battle:
					// The tutorial's battle at the camp is the battle tutorial's.
					account.MissionInProgress = RealmTutorial.Running(account) ? StandInBattle.TutorialMission : NewRealm.RaidersMission;
					GameServer.Log("realm box: PvE battle " + account.MissionInProgress + " at the raider camp");
					Send(session, RealmServerMessageType.StartPvEBattle + "\n" + account.MissionInProgress + ";" + RealmInfo(account) + "\n");
					break;
				case RealmClientOrderType.StartShopTransaction:
					GameServer.Log("realm box: shop transaction started");
					Send(session, RealmServerMessageType.DeveloperPayload + "\n" + Guid.NewGuid().ToString("N") + "\n");
					break;
				case RealmClientOrderType.CancelShopTransaction:
					GameServer.Log("realm box: shop transaction cancelled (unpaid)");
					break;
				case RealmClientOrderType.DuelRequest:
					int friendId = parts.Length > 1 ? int.Parse(parts[1]) : -1;
					if (friendId > 0) AskFriendToDuel(session, account, friendId);
					else StartDuelSearch(session, account);
					break;
				case RealmClientOrderType.DuelRequestConfirm:
					AnswerFriendlyDuel(session, account, (FriendlyDuelResponseType)Enum.Parse(typeof(FriendlyDuelResponseType), parts[1].Trim()));
					break;
				case RealmClientOrderType.DuelRequestCancel:
					StopDuelSearch(account);
					GameServer.Log("realm box: duel search cancelled (MatchmakingCancelled)");
					// Not a failed search: the player cancelled it; no friend answered.
					Send(session, RealmServerMessageType.MatchmakingCancelled + "\n" + false + "\n" + FriendlyDuelResponseType.None + "\n");
					break;
				case RealmClientOrderType.ShopTransactionAuthorizationResult:
					GameServer.Log("realm box: the store reports a purchase; transaction completed");
					Send(session, RealmAnswers.ShopTransactionCompleted(parts[1]));
					break;
				case RealmClientOrderType.StructureAction:
					// A bandit camp's Battle is the attack on the camp.
					if (parts.Length > 1 && parts[1].Trim() == StructureCapability.Battle.ToString()) goto case RealmClientOrderType.Battle;
					goto case RealmClientOrderType.GrazerAction;
				case RealmClientOrderType.GrazerAction:
				case RealmClientOrderType.TrainWorkers:
				case RealmClientOrderType.BuyAdvisor:
				case RealmClientOrderType.UpgradeStructure:
				case RealmClientOrderType.SetSeason:
				case RealmClientOrderType.CurrencyExchange:
					GameServer.Log("realm box: " + order + " OK");
					Send(session, RealmServerMessageType.OK + "\n");
					break;
				case RealmClientOrderType.CraftingDestroy:
				case RealmClientOrderType.ClearCraftingItemFromCell:
				case RealmClientOrderType.SellCraftedItem:
				case RealmClientOrderType.PickupCraftedUnit:
				case RealmClientOrderType.EquipCraftedItem:
					GameServer.Log("realm box: " + order + " at " + parts[1] + "," + parts[2].Trim() + "; the item is gone");
					Send(session, RealmBuildings.Disposed(account, int.Parse(parts[1]), int.Parse(parts[2].Trim())));
					break;
				case RealmClientOrderType.ChurchPledge:
				case RealmClientOrderType.CancelChurchPledge:
					GameServer.Log("realm box: " + order + " at " + parts[1] + "," + parts[2].Trim());
					Send(session, RealmServices.Pledge(int.Parse(parts[1]), int.Parse(parts[2].Trim()), order == RealmClientOrderType.ChurchPledge));
					break;
				case RealmClientOrderType.UpdateFriendsDetails:
					Send(session, RealmAnswers.FriendsState(account, IsOnline));
					break;
				case RealmClientOrderType.AddFriend:
					AddFriend(session, account, parts[1].Trim());
					break;
				case RealmClientOrderType.ConfirmFriend:
					ConfirmFriend(session, account, int.Parse(parts[1]), (AddFriendStatus)Enum.Parse(typeof(AddFriendStatus), parts[2].Trim()));
					break;
				case RealmClientOrderType.RemoveFriend:
					RemoveFriend(session, account, int.Parse(parts[1]));
					break;
				case RealmClientOrderType.UpdateHeroesDetails:
					Send(session, RealmAnswers.HeroesState(account, Players()));
					break;
				case RealmClientOrderType.EndOfDecadeAccepted:
					account.DecadeEnded = false;
					GameServer.Log("realm box: the decade's end seen");
					break;
				case RealmClientOrderType.UpdateVikingOutpostDetails:
					Send(session, RealmAnswers.OutpostsState(account));
					break;
				case RealmClientOrderType.SaveOutpostOptin:
					account.OutpostTicket = true;
					GameServer.Log("realm box: outpost ticket bought (SaveOutpostOptin " + parts[1].Trim() + ")");
					break;
				case RealmClientOrderType.VisitOutpost:
					GameServer.Log("realm box: outpost visit; its session " + OutpostRealm.Session(account) + " (AlternativeRealmCreated)");
					Send(session, RealmServerMessageType.AlternativeRealmCreated + "\n" + OutpostRealm.Session(account) + "\n");
					break;
				case RealmClientOrderType.RequestName:
					string name = parts[1].Trim().Replace(' ', '_');
					bool taken = Players().Exists(player => player != account && string.Equals(RealmAnswers.LordName(player), name, StringComparison.OrdinalIgnoreCase));
					if (!taken) account.LordName = name;
					GameServer.Log("realm box: name " + name + (taken ? " refused (taken)" : " accepted"));
					Send(session, RealmAnswers.AvatarState(account, taken ? NameState.Invalid : NameState.Valid));
					break;
				case RealmClientOrderType.RedeemVoucherCode:
					string voucher = RealmAnswers.Voucher(Vouchers, parts[1]);
					GameServer.Log("realm box: voucher " + parts[1].Trim() + ": " + FirstLine(voucher));
					Send(session, voucher);
					break;
				case RealmClientOrderType.TutorialAdvance:
					RealmTutorial.Advance(account);
					GameServer.Log("realm box: TutorialAdvance to step " + account.TutorialStep + " (section " + account.TutorialSection + ")");
					Send(session, RealmTutorial.State(account));
					break;
				case RealmClientOrderType.ClientTutorialComplete:
					RealmTutorial.Complete(account);
					GameServer.Log("realm box: the tutorial is complete");
					Send(session, RealmTutorial.State(account));
					break;
				case RealmClientOrderType.StartMasterObjective:
					GameServer.Log("realm box: " + parts[1].Trim() + "'s objective under way");
					Send(session, RealmCompleted.ObjectiveStarted(account, (MasterType)Enum.Parse(typeof(MasterType), parts[1].Trim())));
					break;
				case RealmClientOrderType.AcknowledgeBattleResult:
					CompletedBattleInfo result = account.LastResult;
					account.LastResult = null;
					GameServer.Log("realm box: battle result acknowledged");
					if (result != null && result.WasDuelBattle) DuelEnded(account, result.PlayerWon, result.Friendly);
					break;
				default:
					GameServer.Log("realm box: " + order + " acknowledged");
					break;
			}
		}

		/// <summary>After the search's wait the stand-in's opponent is found (StartDuel).</summary>
		void StartDuelSearch(Session session, Account account)
		{
			GameServer.Log("realm box: duel search started");
			StopDuelSearch(account);
			account.DuelSearch = new Timer(state =>
			{
				lock (session)
				{
					if (account.DuelSearch == null) return;
					StopDuelSearch(account);
					StartDuel(session, account, BattleType.Duel);
				}
			}, null, DuelSearchSeconds * 1000, Timeout.Infinite);
		}

		/// <summary>StartDuelBattle against the stand-in's opponent: the battle box, the opponent's name, portrait
		/// and army, the realm info and a map.</summary>
		void StartDuel(Session session, Account account, BattleType duel)
		{
			account.MissionInProgress = duel.ToString();
			GameServer.Log("realm box: " + StandInBattle.OpponentName + " found for a " + duel + " of " + RealmAnswers.LordName(account));
			Send(session, RealmServerMessageType.StartDuelBattle + "\n" + BattleBox.Address + ";" + StandInBattle.OpponentName + ";" +
				PortraitConfig.Serialize(StandInBattle.OpponentPortrait()) + ";" + MilitaryConfig.Serialize(StandInBattle.OpponentArmy()) + ";" +
				RealmInfo(account) + ";" + new Random().Next(4) + "\n");
		}

		static void StopDuelSearch(Account account)
		{
			if (account.DuelSearch == null) return;
			account.DuelSearch.Dispose();
			account.DuelSearch = null;
		}

		/// <summary>A duel's result, acknowledged: the player's rank changes by the game's rules and a win is
		/// counted (a friendly duel changes nothing).</summary>
		static void DuelEnded(Account account, bool won, bool friendly)
		{
			string before = PVPRank.Serialize(account.PVPRank);
			account.PVPRank.Modify(won, friendly);
			if (won && !friendly) account.DuelsWon++;
			GameServer.Log("realm box: duel result, the lord " + (won ? "won" : "lost") + (friendly ? " (friendly)" : "") +
				"; PvP rank " + before + " -> " + PVPRank.Serialize(account.PVPRank));
		}

		/// <summary>The login box's players, or none without a login box.</summary>
		List<Account> Players()
		{
			return LoginBox != null ? LoginBox.Accounts() : new List<Account>();
		}

		bool IsOnline(Account account)
		{
			Session session = FindSession(account.Session);
			return session != null && session.Connection != null && !session.Connection.Closed;
		}

		/// <summary>Sends to another player's realm session, when it is open.</summary>
		void SendTo(Account account, string message)
		{
			Session session = FindSession(account.Session);
			if (session == null || !IsOnline(account)) return;
			lock (session) Send(session, message);
		}

		static void SetFriend(Account account, Account friend, FriendStatus? status)
		{
			lock (account.Friends)
			{
				if (status == null) account.Friends.Remove(friend);
				else account.Friends[friend] = status.Value;
			}
		}

		/// <summary>A friend request by lord name: pending when a player has that name (who then sees it
		/// in their list), not found otherwise.</summary>
		void AddFriend(Session session, Account account, string name)
		{
			Account friend = Players().Find(player => string.Equals(RealmAnswers.LordName(player), name, StringComparison.OrdinalIgnoreCase));
			AddFriendStatus status = friend == null ? AddFriendStatus.FailedNotFound : friend == account ? AddFriendStatus.FailedItsYou
				: account.Friends.ContainsKey(friend) ? AddFriendStatus.FailedInFriendsList : AddFriendStatus.SuccessPending;
			GameServer.Log("realm box: friend request to " + name + ": " + status);
			Send(session, RealmServerMessageType.AddFriendStatusChanged + "\n" + (friend != null ? friend.UserId : 0) + "\n" + name + "\n" + status + "\n");
			if (status != AddFriendStatus.SuccessPending) return;
			SetFriend(account, friend, FriendStatus.RequestTarget);
			SetFriend(friend, account, FriendStatus.RequestSource);
			SendTo(friend, RealmServerMessageType.FriendOnlineStatusChanged + "\n");
		}

		/// <summary>The answer to a request received: accepted (SuccessCompleted), or declined or blocked,
		/// which drops it. The requester is told the answer.</summary>
		void ConfirmFriend(Session session, Account account, int requesterId, AddFriendStatus answer)
		{
			Account requester = Players().Find(player => player.UserId == requesterId);
			if (requester != null && account.Friends.ContainsKey(requester))
			{
				FriendStatus? status = answer == AddFriendStatus.SuccessCompleted ? FriendStatus.InRealm : (FriendStatus?)null;
				SetFriend(account, requester, status);
				SetFriend(requester, account, status);
				GameServer.Log("realm box: friend request from " + RealmAnswers.LordName(requester) + ": " + answer);
				SendTo(requester, RealmServerMessageType.AddFriendStatusChanged + "\n" + account.UserId + "\n" + RealmAnswers.LordName(account) + "\n" + answer + "\n");
			}
			Send(session, RealmServerMessageType.ConfirmFriendCompleted + "\n" + requesterId + "\n");
		}

		void RemoveFriend(Session session, Account account, int friendId)
		{
			Account friend = Players().Find(player => player.UserId == friendId);
			bool removed = friend != null && account.Friends.ContainsKey(friend);
			if (removed)
			{
				SetFriend(account, friend, null);
				SetFriend(friend, account, null);
				GameServer.Log("realm box: " + RealmAnswers.LordName(friend) + " removed as a friend");
				SendTo(friend, RealmServerMessageType.RemovedAsFriend + "\n" + account.UserId + "\n");
			}
			Send(session, RealmServerMessageType.RemoveFriendCompleted + "\n" + friendId + "\n" + removed + "\n");
		}

		/// <summary>The realm info the battle box is given back: the session and the mission.</summary>
		static string RealmInfo(Account account)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(account.Session + "\n" + account.MissionInProgress));
		}

		/// <summary>The mission in a realm info, or null.</summary>
		internal static string MissionOf(string realmInfo)
		{
			try
			{
				string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(realmInfo.Trim())).Split('\n');
				return parts.Length == 2 ? parts[1] : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}
	}
}
