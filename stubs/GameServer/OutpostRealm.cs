// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the Viking outpost the realm box
// stand-in's players visit (VisitOutpost), a second realm of its own. The realm box answers the visit with
// AlternativeRealmCreated and the outpost's session (Session), on which the client connects again; that Connect
// gets the outpost realm, as the three packets of the home realm (NewRealm): the same tuning; a ClientRealm in the
// Outpost mode, one region of 16 x 16 cells with the outpost's structure setup; a ClientRealmState in that mode
// with the cargo gathered for a shipment, a meadow with the VikingOutpost cell amid it, and the outposts data
// (RealmAnswers.Outpost) with the entry panel to show, or, when the outpost has ended (the setting
// GAMESERVER_OUTPOSTENDED, any value), without it. None of the home realm's quests, missions or tutorial come
// (the client has no systems for them in an outpost). The client goes home on its own, by the home session it
// keeps (ClientRealmState.ReturnToBritain), whose Connect gets the home realm again. Written with NewRealm's
// writers (structure setup, cell, token) and the project's own; the layout and numbers are the stand-in's own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class OutpostRealm
	{
		/// <summary>Cells across and down: one region.</summary>
		public const int Size = 16;
		/// <summary>The outpost's structure, amid the region's open cells.</summary>
		public const int OutpostX = 8, OutpostY = 8;

		/// <summary>The stand-in's setting GAMESERVER_OUTPOSTENDED: the outpost's week has ended.</summary>
		public static readonly bool Ended = Environment.GetEnvironmentVariable("GAMESERVER_OUTPOSTENDED") != null;

		/// <summary>The session of the player's outpost.</summary>
		public static string Session(Account account)
		{
			return account.Session + "-outpost";
		}

		/// <summary>The player whose outpost's session this is, or null.</summary>
		public static Account Visitor(List<Account> players, string session)
		{
			return players.Find(player => Session(player) == session);
		}

		/// <summary>The answer to the outpost session's Connect, in one message as the home realm's.</summary>
		public static string Connect(Account account)
		{
			return NewRealm.ClientTuning() + ClientRealm(account) + ClientRealmState(account);
		}

		/// <summary>The outpost realm: its mode, the lord's portrait and crest, the size, no mobile setups, the outpost's
		/// structure setup, the grass's system manager setup and the one region.</summary>
		static string ClientRealm(Account account)
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientRealm).Append('\n');
			text.Append(RealmModeType.Outpost).Append(' ').Append(false).Append(' ')
				.Append(PortraitConfig.Serialize(PortraitConfig.CreateDefaultSetup(true))).Append('\n');
			text.Append(CrestConfig.Serialize(NewRealm.Crest)).Append('\n');
			text.Append(Size).Append(' ').Append(Size).Append(' ').Append(Size).Append(' ').Append(Size).Append(' ').Append(CurrencyType.None).Append('\n');
			text.Append("0\n1\n").Append(GridCellType.VikingOutpost).Append(' ').Append(NewRealm.StructureSetup(0, ResourceType.None)).Append('\n');
			StringWriter grass = new StringWriter();
			new SystemManagerSetup().Serialize(grass);
			text.Append("1 ").Append(SystemManagerType.Grass).Append(' ').Append(grass).Append('\n');
			text.Append(Regions()).Append('\n');
			return text.ToString();
		}

		/// <summary>The one region, discovered first and open.</summary>
		static string Regions()
		{
			return "1 0 -1 0";
		}

		/// <summary>The outpost realm's state: the mode, the lord's (as at home) and the cargo gathered, one shipment's
		/// worth; the cells; the outposts data, the entry panel shown on a visit to an outpost under way.</summary>
		static string ClientRealmState(Account account)
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientRealmState).Append('\n');
			NewRealm.Token(text, ClientRealmStateSerializationToken.RealmMode).Append(RealmModeType.Outpost).Append('\n');
			NewRealm.Token(text, ClientRealmStateSerializationToken.Miscellaneous).Append(false).Append(" 1 ")
				.Append(BattleSystemSetup.PlayerGoldRewardTypes.Count).Append(" 0\n");
			NewRealm.Token(text, ClientRealmStateSerializationToken.Resources)
				.Append("Food 100 Stone 50 Silver 0 Wood 50 CraftingMaterial 0 SilverBracelets 0 Gold 50\n");
			NewRealm.Token(text, ClientRealmStateSerializationToken.Season).Append(NewRealm.Season).Append(' ')
				.Append(EventTimer.Serialize(new EventTimer(3 * 24 * 3600), false)).Append('\n');
			// The lord's honour as at home: level, last level, honour, honour at this level and at the next, last gold award.
			BattleSystemSetup.HonorLevelReward[] levels = StandInBattle.SystemSetup().HonorLevelRewards;
			int honour = levels[NewRealm.LordLevel - 1].RequiredHonor;
			NewRealm.Token(text, ClientRealmStateSerializationToken.LordHonorDetails).Append(NewRealm.LordLevel).Append(' ').Append(NewRealm.LordLevel).Append(' ')
				.Append(honour).Append(' ').Append(honour).Append(' ').Append(levels[Math.Min(NewRealm.LordLevel, levels.Length - 1)].RequiredHonor).Append(" 0\n");
			NewRealm.Token(text, ClientRealmStateSerializationToken.MilitaryConfig).Append(MilitaryConfig.Serialize(StandInBattle.PlayerArmy())).Append('\n');
			NewRealm.Token(text, ClientRealmStateSerializationToken.AvatarSettings).Append(RealmAnswers.Avatar(account, NameState.Valid)).Append('\n');
			NewRealm.Token(text, ClientRealmStateSerializationToken.RegionDiscovery).Append(Regions()).Append('\n');
			NewRealm.Token(text, ClientRealmStateSerializationToken.HexGrid).Append('\n');
			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++)
					text.Append(Cell(x, y)).Append('\n');
			text.Append((char)ClientHexGridSerializationToken.HexGridEnd).Append('\n');
			VikingOutpostDetails outpost = RealmAnswers.Outpost(account);
			outpost.ShowEntryPanel = !Ended;
			NewRealm.Token(text, ClientRealmStateSerializationToken.VikingOutposts).Append(outpost.Serialize()).Append('\n');
			NewRealm.Token(text, ClientRealmStateSerializationToken.ClientRealmStateEnd).Append('\n');
			return text.ToString();
		}

		/// <summary>A meadow cell, or the outpost: facing side 0, no tower or camp, inspected.</summary>
		static string Cell(int x, int y)
		{
			if (x != OutpostX || y != OutpostY) return NewRealm.Cell(x, y, GridCellType.Grass, MobileType.None, 0, "");
			return NewRealm.Cell(x, y, GridCellType.VikingOutpost, MobileType.None, 0, " " + (char)ClientHexGridSerializationToken.Common + " 0 -1 -1 True " +
				(char)ClientHexGridSerializationToken.StatesEnd);
		}
	}
}
