// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: a player as the
// stand-ins know them, kept in memory for the run. The login box makes them; the realm and battle boxes find
// them by session.
using System;
using System.Collections.Generic;
using System.Threading;

namespace KingdomsGameServer
{
	public sealed class Account
	{
		/// <summary>The trial's name, saved by the client (SAVE_TRIAL_USERNAME) to continue the trial.</summary>
		public string TrialName;
		/// <summary>The TWAS id (GUID).</summary>
		public string Guid;
		/// <summary>The realm id (REALMID): the terms server's user id.</summary>
		public string RealmId;
		public string Session;
		/// <summary>The e-mail, password and login token once registered (or linked), else null.</summary>
		public string Email;
		public string Password;
		public string Token;
		/// <summary>The battle handed out and not finished yet: a PvE mission, or a duel (BattleType Duel or
		/// FriendlyDuel); null when none.</summary>
		public string MissionInProgress;
		/// <summary>The last battle's result, from the battle box, until the client acknowledges it
		/// (AcknowledgeBattleResult); null when none.</summary>
		public CompletedBattleInfo LastResult;
		/// <summary>The duelling rank, changed by a duel's result once the client acknowledges it.</summary>
		public PVPRank PVPRank = new PVPRank();
		/// <summary>The duels won (friendly ones aside), by which the heroes tables rank the greatest duellists.</summary>
		public int DuelsWon;
		/// <summary>The duel search waiting for the stand-in's opponent, or for a friend's answer (RealmBox.FriendlyDuel.cs), or null.</summary>
		public System.Threading.Timer DuelSearch;
		/// <summary>The user id the realm box's friends lists give this player.</summary>
		public readonly int UserId = Interlocked.Increment(ref ms_lastUserId);
		/// <summary>The lord's name the player chose (RequestName), or null for the trial's own.</summary>
		public string LordName;
		/// <summary>The players in this player's friends list: RequestSource for a request they sent,
		/// RequestTarget for one sent to them, InRealm once confirmed.</summary>
		public readonly Dictionary<Account, FriendStatus> Friends = new Dictionary<Account, FriendStatus>();
		/// <summary>Whether the realm box has sent this player the message of the day and the live-ops message.</summary>
		public bool MessagesSent;
		/// <summary>The realm tutorial's place (RealmTutorial): the script's step reached and its section; past
		/// the script's end when there is none. A new account starts it.</summary>
		public int TutorialStep = int.MaxValue;
		public int TutorialSection;
		/// <summary>The gated content the tutorial's honour level unlocked, for the next realm state; else null.</summary>
		public GatedContentType[] TutorialUnlocks;
		/// <summary>Whether the heroes tables tell this player the decade has ended, until accepted (EndOfDecadeAccepted):
		/// a new account's by the stand-in's setting GAMESERVER_DECADEEND (set: ended; unset: not).</summary>
		public bool DecadeEnded = Environment.GetEnvironmentVariable("GAMESERVER_DECADEEND") != null;
		/// <summary>Whether the player has bought a ticket to the Viking outpost (SaveOutpostOptin).</summary>
		public bool OutpostTicket;
		/// <summary>The cells ("x,y") of the blacksmiths whose item (RealmBuildings) the player has disposed of.</summary>
		public readonly HashSet<string> CraftingItemsGone = new HashSet<string>();
		/// <summary>The cells the tutorial's orders changed (RealmTutorial.Place), by y * NewRealm.Width + x.</summary>
		public readonly Dictionary<int, RealmTutorial.Place> TutorialPlaces = new Dictionary<int, RealmTutorial.Place>();

		static int ms_lastUserId;

		internal static Account Create(string trialName, string session)
		{
			string id = System.Guid.NewGuid().ToString("N");
			Account account = new Account
			{
				TrialName = trialName ?? "trial-" + id.Substring(0, 12),
				Guid = id,
				RealmId = "realm-" + id.Substring(12, 8),
				Session = session ?? "session-" + System.Guid.NewGuid().ToString("N"),
			};
			RealmTutorial.Start(account);
			return account;
		}
	}
}
