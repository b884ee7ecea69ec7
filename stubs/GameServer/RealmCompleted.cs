// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: what a lord back in his realm
// has completed, which a new realm can't have, for its rewards and a master's demands to be offered. With the
// setting GAMESERVER_COMPLETED (any value): the realm quests whose objectives his level meets (the King's Path's
// fifth level, at GAMESERVER_LORDLEVEL=5) complete with their rewards pending; the battle quest under way (from
// the third level) won to its end, its rewards pending; and the overseer's demands (from the fourth level) just
// met. From the fifth level a second master, the knight instructor, is unlocked with his demands not met: the
// objective the lord may start. The client's orders for them (QuestRewardOffered, QuestRewardAccepted,
// CompleteMasterOffered, CompleteMasterAccepted) are only acknowledged; StartMasterObjective gets a realm state
// with that master's objective under way, none of it done (RealmAnswers), as the masters panel waits for it. The
// stand-in runs none of the realm's rules. Written in the formats ClientRealmState's readers take.
using System;
using System.Collections.Generic;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmCompleted
	{
		/// <summary>Whether the lord comes back to completed quests and a master's demands met (GAMESERVER_COMPLETED).</summary>
		public static readonly bool Set = Environment.GetEnvironmentVariable("GAMESERVER_COMPLETED") != null;

		/// <summary>The master unlocked at the fifth level whose demands the lord has not met.</summary>
		public const MasterType DemandsNotMet = MasterType.KnightInstructor;

		/// <summary>What each master demands before he comes (the settings' master details): three active buildings.</summary>
		public static MasterObjective Demand()
		{
			return new MasterObjective { ObjectiveType = MasterObjectiveType.HaveActiveBuildings, ObjectiveValue = 3 };
		}

		/// <summary>With the setting, each objective met is complete; whether the quest's rewards are pending (all of
		/// it complete).</summary>
		public static bool RewardsPending(ActiveQuestObjectivesSet quest)
		{
			if (!Set) return false;
			foreach (ActiveQuestObjective objective in quest.Objectives)
				objective.Complete = objective.Counter >= objective.TargetCount;
			return quest.Complete;
		}

		/// <summary>A battle quest's objective: with the setting, its battles won.</summary>
		public static ActiveQuestObjective Won(ActiveQuestObjective objective)
		{
			if (Set)
			{
				objective.Counter = objective.TargetCount;
				objective.Complete = true;
			}
			return objective;
		}

		/// <summary>The LastCompletedMasters token: with the setting, the overseer, when he is among the assignable
		/// masters; nothing otherwise.</summary>
		public static string LastCompletedMasters(List<MasterType> assignable)
		{
			if (!Set || !assignable.Contains(MasterType.Overseer)) return "";
			return (char)ClientRealmStateSerializationToken.LastCompletedMasters + "1 " + MasterType.Overseer + "\n";
		}

		/// <summary>The answer to StartMasterObjective: the master's objective under way, none of it done.</summary>
		public static string ObjectiveStarted(Account account, MasterType master)
		{
			return RealmAnswers.State(account, ClientRealmStateSerializationToken.MasterTypeObjective,
				MasterObjectiveDetails.Serialize(new MasterObjectiveDetails(master, Demand())));
		}
	}
}
