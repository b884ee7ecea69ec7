// Part of the stand-in for the game's realm box (RealmBox.cs), not its code: a friend asked to a friendly
// duel. DuelRequest with a friend's id sends that friend's realm session FriendlyDuelRequest (the requester's
// id, the seconds to answer, as ClientRealm reads it) when the two are friends and the friend is online, and
// the requester's search waits for the answer (DuelRequestConfirm): on Accept both get StartDuelBattle, a
// FriendlyDuel against the stand-in's opponent in the battle box, each on their own; on Decline, Postpone or
// None (the friend's panel timed out) the requester's search ends as a cancelled search does
// (MatchmakingCancelled with the answer). A friend offline or not a friend ends it at once (Error); no answer
// in time, Timedout. A friendly duel changes no rank (DuelEnded, by PVPRank's rule).
using System;
using System.Collections.Generic;
using System.Threading;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public sealed partial class RealmBox
	{
		/// <summary>The seconds a friend has to answer a duel request (the tuning's DuelValues, which the
		/// requester's panel counts down).</summary>
		public const int FriendlyDuelAnswerSeconds = 60;

		/// <summary>The requests waiting for an answer: the friend asked, and the requester.</summary>
		readonly Dictionary<Account, Account> m_friendlyDuelRequests = new Dictionary<Account, Account>();

		/// <summary>A friendly duel request: the friend is asked, and the requester's search (DuelSearch) waits
		/// for the answer until the seconds are up.</summary>
		void AskFriendToDuel(Session session, Account account, int friendId)
		{
			StopDuelSearch(account);
			Account friend = Players().Find(player => player.UserId == friendId);
			FriendStatus status;
			bool friends;
			lock (account.Friends) friends = friend != null && account.Friends.TryGetValue(friend, out status) && status == FriendStatus.InRealm;
			if (!friends || !IsOnline(friend))
			{
				GameServer.Log("realm box: friendly duel with " + friendId + ": no such friend online (MatchmakingCancelled)");
				Send(session, MatchmakingCancelled(FriendlyDuelResponseType.Error));
				return;
			}
			GameServer.Log("realm box: " + RealmAnswers.LordName(account) + " asks " + RealmAnswers.LordName(friend) + " to a friendly duel");
			lock (m_friendlyDuelRequests) m_friendlyDuelRequests[friend] = account;
			account.DuelSearch = new Timer(state =>
			{
				lock (session)
				{
					if (account.DuelSearch == null) return;
					StopDuelSearch(account);
					GameServer.Log("realm box: no answer from " + RealmAnswers.LordName(friend) + " (MatchmakingCancelled)");
					Send(session, MatchmakingCancelled(FriendlyDuelResponseType.Timedout));
				}
			}, null, (FriendlyDuelAnswerSeconds + 1) * 1000, Timeout.Infinite);
			SendTo(friend, RealmServerMessageType.FriendlyDuelRequest + "\n" + account.UserId + "\n" + FriendlyDuelAnswerSeconds + "\n");
		}

		/// <summary>A friend's answer to the request waiting for them, while the requester still waits:
		/// Accept starts the friendly duel for both; any other answer ends the requester's search.</summary>
		void AnswerFriendlyDuel(Session session, Account account, FriendlyDuelResponseType answer)
		{
			Account requester;
			lock (m_friendlyDuelRequests)
			{
				if (!m_friendlyDuelRequests.TryGetValue(account, out requester)) requester = null;
				m_friendlyDuelRequests.Remove(account);
			}
			Session requesterSession = requester != null ? FindSession(requester.Session) : null;
			if (requesterSession == null || requester.DuelSearch == null)
			{
				GameServer.Log("realm box: friendly duel answer " + answer + ", no request waiting");
				return;
			}
			GameServer.Log("realm box: " + RealmAnswers.LordName(account) + " answers " + RealmAnswers.LordName(requester) + "'s duel request: " + answer);
			lock (requesterSession)
			{
				StopDuelSearch(requester);
				if (answer != FriendlyDuelResponseType.Accept)
				{
					Send(requesterSession, MatchmakingCancelled(answer));
					return;
				}
				StartDuel(requesterSession, requester, BattleType.FriendlyDuel);
			}
			StartDuel(session, account, BattleType.FriendlyDuel);
		}

		/// <summary>A search ended without a duel (not failed: the client shows the friend's answer).</summary>
		static string MatchmakingCancelled(FriendlyDuelResponseType answer)
		{
			return RealmServerMessageType.MatchmakingCancelled + "\n" + false + "\n" + answer + "\n";
		}
	}
}
