// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the realm box stand-in's
// answers to the orders whose screens wait for a reply, in the formats the client's readers take
// (ClientRealm.ProcessServerMessage, ClientRealmState.DeserializeState): a realm state holding only the
// friends list, the heroes tables, the outposts data (the outpost realm's too) or the avatar settings; the battle result that every
// realm state carries until the client acknowledges it; a voucher's gift; a purchase's completion. Written
// with the project's own writers where it has them (FriendsDetails, VikingOutpostDetails, AvatarSettings,
// CompletedBattleInfo, Gift, ShopTransactionResult); the heroes tables in the form HeroesCategoriesDetails
// reads. The data is the stand-in's own: its players, a small outposts table, a gold gift.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmAnswers
	{
		/// <summary>The store's product ids in ShopItemType order (as GooglePlayInterface lists them); each
		/// gives its gold pack's gold (NewRealm.PackGold).</summary>
		static readonly string[] ms_products = { "com.dorbetor.twbk.starterpack", "com.dorbetor.twbk.450g", "com.dorbetor.twbk.950g", "com.dorbetor.twbk.2000g", "com.dorbetor.twbk.5500g", "com.dorbetor.twbk.12000g" };

		/// <summary>The lord's name: the one the player chose, or the trial's own.</summary>
		public static string LordName(Account account)
		{
			return account.LordName ?? "Lord_" + account.TrialName.Replace(' ', '_');
		}

		/// <summary>A realm state holding the player's friends list; friends are InRealm while their
		/// realm session is open (online), Offline otherwise, each with the honour of the lords' level.</summary>
		public static string FriendsState(Account account, Func<Account, bool> online)
		{
			List<FriendDetails> friends = new List<FriendDetails>();
			lock (account.Friends)
			{
				foreach (KeyValuePair<Account, FriendStatus> friend in account.Friends)
				{
					FriendStatus status = friend.Value != FriendStatus.InRealm ? friend.Value : online(friend.Key) ? FriendStatus.InRealm : FriendStatus.Offline;
					friends.Add(new FriendDetails
					{
						ID = friend.Key.UserId, Name = LordName(friend.Key), PortraitSerialized = PortraitConfig.DefaultSerializedPortraitMale,
						CrestSerialized = CrestConfig.Serialize(NewRealm.Crest), Honour = NewRealm.LordHonour, PVPRankSerialized = PVPRank.Serialize(friend.Key.PVPRank), Status = status,
					});
				}
			}
			return State(account, ClientRealmStateSerializationToken.Friends, FriendsDetails.Serialize(new FriendsDetails { Friends = friends.ToArray() }));
		}

		/// <summary>A realm state holding the heroes tables of this decade (it ends in a week), and whether the last
		/// one has ended unseen: each lists the stand-in's players, the greatest duellists ranked by duels won, the
		/// saint protectors by the pledges made, which the stand-in counts none of.</summary>
		public static string HeroesState(Account account, List<Account> players)
		{
			players.Sort((a, b) => string.CompareOrdinal(LordName(a), LordName(b)));
			StringBuilder text = new StringBuilder();
			text.Append(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7 * 24 * 3600).Append(' ').Append(account.DecadeEnded).Append('\n');
			for (int heroType = 0; heroType < (int)HeroType.Count; heroType++)
			{
				bool duels = heroType == (int)HeroType.GreatestDuelist;
				text.Append(players.Count).Append('\n');
				foreach (Account player in players.OrderByDescending(hero => duels ? hero.DuelsWon : 0))
				{
					// HeroDetails' layout: v,Name,Portrait,Crest,ActionCount,PVPRank, commas inside a field as ';'.
					text.Append("v,").Append(LordName(player)).Append(',').Append(PortraitConfig.DefaultSerializedPortraitMale.Replace(',', ';'))
						.Append(',').Append(CrestConfig.Serialize(NewRealm.Crest).Replace(',', ';')).Append(',').Append(duels ? player.DuelsWon : 0)
						.Append(',').Append(PVPRank.Serialize(player.PVPRank).Replace(',', ';')).Append('\n');
				}
			}
			return State(account, ClientRealmStateSerializationToken.Heroes, text.ToString().TrimEnd('\n'));
		}

		/// <summary>A realm state holding the outposts data (Outpost).</summary>
		public static string OutpostsState(Account account)
		{
			return State(account, ClientRealmStateSerializationToken.VikingOutposts, Outpost(account).Serialize());
		}

		/// <summary>The stand-in's one outpost, open for a week (by the setting GAMESERVER_OUTPOSTENDED, ended an hour
		/// ago: OutpostRealm.Ended), its ticket bought once the player has bought it, with its shipment and two
		/// pathfinders of its own, and last week's, which Ragnar won.</summary>
		public static VikingOutpostDetails Outpost(Account account)
		{
			int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			ConstructionCost shipment = new ConstructionCost(0, 0, 100, 50, 50);
			VikingOutpostDetails lastWeek = new VikingOutpostDetails(0, new List<VikingOutpostPlayerDetails> { Pathfinder("Ragnar", 5), Pathfinder("Sigrid", 2) },
				shipment, false, false, now - 24 * 3600);
			return new VikingOutpostDetails(0, new List<VikingOutpostPlayerDetails> { Pathfinder("Sigrid", 3), Pathfinder("Ragnar", 1) },
				shipment, account.OutpostTicket, true, OutpostRealm.Ended ? now - 3600 : now + 7 * 24 * 3600, lastWeek);
		}

		static VikingOutpostPlayerDetails Pathfinder(string name, int shipments)
		{
			return new VikingOutpostPlayerDetails(new PlayerProfile { Name = name, CrestSettingsSerialized = CrestConfig.Serialize(NewRealm.Crest),
				PortraitSettingsSerialized = PortraitConfig.DefaultSerializedPortraitMale }, shipments);
		}

		/// <summary>A realm state holding the avatar settings: the lord's name and its state (Valid
		/// when taken, Invalid when refused).</summary>
		public static string AvatarState(Account account, NameState nameState)
		{
			return State(account, ClientRealmStateSerializationToken.AvatarSettings, Avatar(account, nameState));
		}

		public static string Avatar(Account account, NameState nameState)
		{
			return new AvatarSettings(null) { Name = LordName(account), NameState = nameState }.Serialize(false);
		}

		/// <summary>The BattleResults token and the last battle's result while the client hasn't
		/// acknowledged it (AcknowledgeBattleResult); nothing otherwise.</summary>
		public static string BattleResult(Account account)
		{
			CompletedBattleInfo result = account.LastResult;
			if (result == null) return "";
			return (char)ClientRealmStateSerializationToken.BattleResults + result.SerializeForClient() + "\n";
		}

		/// <summary>The voucher's gift, or the error (ErrorInvalid) for a code not listed.</summary>
		public static string Voucher(Dictionary<string, Gift> vouchers, string code)
		{
			Gift gift;
			if (code != null && vouchers.TryGetValue(code.Trim().ToUpperInvariant(), out gift))
				return RealmServerMessageType.GiftReceived + "\n" + Gift.Serialize(gift) + "\n";
			return RealmServerMessageType.RedeemVoucherError + "\n" + RedeemVoucherStatus.ErrorInvalid + "\n";
		}

		/// <summary>A purchase the store reported (its data: the purchase's JSON, in base64) completed:
		/// its gold pack and gold, then the client's finalizing. The signature isn't checked.</summary>
		public static string ShopTransactionCompleted(string purchaseData)
		{
			string json = Encoding.UTF8.GetString(Convert.FromBase64String(purchaseData.Trim()));
			int item = Array.IndexOf(ms_products, Regex.Match(json, "\"productId\"\\s*:\\s*\"([^\"]*)\"").Groups[1].Value);
			ShopTransactionResult result = item < 0
				? new ShopTransactionResult(false, 0, 0, ShopType.GooglePlay, LocalizedStringID.Shop_Message_TransactionFailed)
				: new ShopTransactionResult(true, NewRealm.PackGold[item], item, ShopType.GooglePlay);
			return RealmServerMessageType.ShopTransactionCompleted + "\n" + ShopTransactionResult.Serialize(result) + "\n" +
				RealmServerMessageType.FinalizeTransaction + "\n";
		}

		/// <summary>A realm state with one token and its data, the pending battle result and the tutorial's place
		/// (the client ends a tutorial a realm state leaves out).</summary>
		internal static string State(Account account, ClientRealmStateSerializationToken token, string data)
		{
			return RealmServerMessageType.ClientRealmState + "\n" + (char)token + data + "\n" + BattleResult(account) + RealmTutorial.Token(account) +
				(char)ClientRealmStateSerializationToken.ClientRealmStateEnd + "\n";
		}
	}
}
