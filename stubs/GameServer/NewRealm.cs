// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the realm box stand-in's
// small new realm, as the three packets the client builds its realm from (ClientRealm.ProcessServerMessage):
// ClientTuning (the tuning sections, ended by ClientTuningEnd), ClientRealm (mode, crest, size, setups,
// regions) and ClientRealmState (one-character tokens, ClientRealmStateSerializationToken, each followed by
// its data, ended by ClientRealmStateEnd). Values are written with the project's own writers where it has
// them (CrestConfig, PortraitConfig, MilitaryConfig, PVPRank, EventTimer, AvatarSettings, BattleSystemSetup,
// CameraBorders) and in the formats its readers take where it doesn't. The realm is a 16 x 16 meadow in
// four regions, the first open, with the lord's army in it; nothing else happens there.
using System.Collections.Generic;
using System.Text;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class NewRealm
	{
		public const int Width = 16;
		public const int Height = 16;
		/// <summary>Cells across and down one region: 2 x 2 regions.</summary>
		public const int RegionCells = 8;
		public const SeasonType Season = SeasonType.Summer;
		const int SeasonSeconds = 3 * 24 * 3600;

		public static CrestConfig Crest { get { return CrestConfig.CreateDefaultSetup(); } }

		public static string ClientTuning()
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientTuning).Append('\n');
			text.Append("BattleSystemSettings\n").Append(BattleSystemSetup.Serialize(StandInBattle.SystemSetup())).Append('\n');
			text.Append(RealmServerMessageType.ClientTuning).Append("End\n");
			return text.ToString();
		}

		public static string ClientRealm(Account account)
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientRealm).Append('\n');
			// The mode, the unlock flag and the portrait share a line; the crest has its own.
			text.Append(RealmModeType.Normal).Append(' ').Append(false).Append(' ')
				.Append(PortraitConfig.Serialize(PortraitConfig.CreateDefaultSetup(true))).Append('\n');
			text.Append(CrestConfig.Serialize(Crest)).Append('\n');
			text.Append(Width).Append(' ').Append(Height).Append(' ').Append(RegionCells).Append(' ').Append(RegionCells).Append(' ')
				.Append(CurrencyType.None).Append('\n');
			// No mobile, structure or system manager setups: the meadow needs none.
			text.Append("0\n0\n0\n");
			text.Append(Regions()).Append('\n');
			return text.ToString();
		}

		/// <summary>The discovery order of the four regions, the previous progress (none) and the
		/// current one (the first region open).</summary>
		static string Regions()
		{
			int count = (Width / RegionCells) * (Height / RegionCells);
			StringBuilder text = new StringBuilder().Append(count);
			for (int i = 0; i < count; i++) text.Append(' ').Append(i);
			return text.Append(" -1 0").ToString();
		}

		public static string ClientRealmState(Account account)
		{
			StringBuilder text = new StringBuilder();
			text.Append(RealmServerMessageType.ClientRealmState).Append('\n');

			Token(text, ClientRealmStateSerializationToken.RealmMode).Append(RealmModeType.Normal).Append('\n');
			// Registered, battle XP multiplier, pending gold reward, reset compensation.
			Token(text, ClientRealmStateSerializationToken.Miscellaneous).Append(false).Append(" 1 ")
				.Append(BattleSystemSetup.PlayerGoldRewardTypes.Count).Append(" 0\n");
			Token(text, ClientRealmStateSerializationToken.PVPRank).Append(PVPRank.Serialize(new PVPRank())).Append('\n');
			Token(text, ClientRealmStateSerializationToken.Resources)
				.Append("Food 200 Stone 100 Silver 500 Wood 100 CraftingMaterial 0 SilverBracelets 0 Gold 50\n");
			Token(text, ClientRealmStateSerializationToken.Season).Append(Season).Append(' ')
				.Append(EventTimer.Serialize(new EventTimer(SeasonSeconds), false)).Append('\n');
			// Level, last level, honour, honour at this level and at the next, last gold award.
			Token(text, ClientRealmStateSerializationToken.LordHonorDetails).Append("1 1 0 0 100 0\n");
			Token(text, ClientRealmStateSerializationToken.MilitaryConfig).Append(MilitaryConfig.Serialize(StandInBattle.PlayerArmy())).Append('\n');
			Token(text, ClientRealmStateSerializationToken.AvatarSettings).Append(RealmAnswers.Avatar(account, NameState.Valid)).Append('\n');
			// The three mission slots: mission indices, cooldown timers (none) and the active slot.
			Token(text, ClientRealmStateSerializationToken.Missions).Append("0 1 2 ")
				.Append(EventTimer.Serialize(null, false)).Append(EventTimer.Serialize(null, false)).Append(EventTimer.Serialize(null, false))
				.Append((int)MissionType.Normal).Append('\n');
			Token(text, ClientRealmStateSerializationToken.BattleInProgress).Append(account.MissionInProgress != null).Append('\n');
			text.Append(RealmAnswers.BattleResult(account));
			Token(text, ClientRealmStateSerializationToken.RegionDiscovery).Append(Regions()).Append('\n');
			Token(text, ClientRealmStateSerializationToken.HexGrid).Append('\n');
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					text.Append(Cell(x, y)).Append('\n');
			text.Append((char)ClientHexGridSerializationToken.HexGridEnd).Append('\n');
			Token(text, ClientRealmStateSerializationToken.ClientRealmStateEnd).Append('\n');
			return text.ToString();
		}

		/// <summary>A meadow cell: type, level, grass level, water distance and count, wetted, no mobile,
		/// no invader, no master, no resident unit.</summary>
		static string Cell(int x, int y)
		{
			return (char)ClientHexGridSerializationToken.Cell + " " + x + " " + y + " " + (int)GridCellType.Grass + " 1 3 9 0 0 " +
				(int)MobileType.None + " 0 " + (int)MasterType.None + " " + (int)UnitType.None;
		}

		static StringBuilder Token(StringBuilder text, ClientRealmStateSerializationToken token)
		{
			return text.Append((char)token);
		}
	}
}
