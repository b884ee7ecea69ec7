// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: what the realm box stand-in
// gives for the buildings' services (the castle's workers and advisors, the church's pledge). A lord back in his
// realm (from the second honour level, GAMESERVER_LORDLEVEL, NewRealm) has peasants at the second town's castle
// (RealmBuildings) to train into workers; a new lord has the three a castle starts with. The church's pledge and its
// cancel are answered with the realm state the pledge panel reads (the church's Pledging cell action and the
// realm's pledging church, ClientRealmStateSerializationToken.ExclusiveCellActions and Pledging): a pledge under
// way, then none. Written in the formats ClientRealmState's readers take; the numbers are the stand-in's own.
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmServices
	{
		const int NewLordPeasants = 3, ReturningLordPeasants = 25, PledgeSeconds = 24 * 3600;

		/// <summary>The second town's castle's peasants (TownCastleState.WorkerPool).</summary>
		public static int Peasants { get { return NewRealm.LordLevel > 1 ? ReturningLordPeasants : NewLordPeasants; } }

		/// <summary>The answer to ChurchPledge (a pledge under way at the church: CellAction's client words, as the
		/// raider camp's raid in NewRealm; the pledging church and no pledges made) or to CancelChurchPledge (the
		/// church's action cleared, no pledging church).</summary>
		public static string Pledge(int x, int y, bool pledging)
		{
			string action = pledging
				? (int)CellActionType.Pledging + " " + (int)CellActionLayer.Structure + " 0 " + x + " " + y + " -1 -1 0 0 0 " + (int)TimerType.Single + " " +
					EventTimer.Serialize(new EventTimer(PledgeSeconds), false) + (int)CellActionType.None
				: (int)CellActionType.None + " " + x + " " + y;
			return RealmServerMessageType.ClientRealmState + "\n" + (char)ClientRealmStateSerializationToken.ExclusiveCellActions + "1 " + action + "\n" +
				(char)ClientRealmStateSerializationToken.Pledging + (pledging ? x + " " + y : "-1 -1") + " 0\n" +
				(char)ClientRealmStateSerializationToken.ClientRealmStateEnd + "\n";
		}
	}
}
