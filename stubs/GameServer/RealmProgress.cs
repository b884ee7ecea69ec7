// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: what the realm box stand-in's
// realm holds for the progress and crafting actions to be offered, which a new realm can't have. The gold
// prices of one portrait background and one crest charge (each the next after the new lord's, so that a
// Next shows its Buy button), more than a new lord's gold; a lord back in his realm (GAMESERVER_LORDLEVEL above
// 1) has the gold they cost and the crafting material a blacksmith's stages take; with the setting
// GAMESERVER_WATERBLOCKED (any value), a water source, blocked. The client's orders for them (the unlocks, a
// crafting stage, the unblocking) are only acknowledged: the stand-in runs none of the realm's rules. Written
// in the formats ClientRealmState's readers take; the numbers are the stand-in's own.
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmProgress
	{
		/// <summary>Gold an unlock costs: more than a new lord has (NewRealm's resources), less than a lord back has.</summary>
		public const int UnlockGold = 100;
		/// <summary>The unlocks priced: the default male portrait's next background; the crest's first charge, the next
		/// after the crest's (its last).</summary>
		public const GoldCostType PortraitUnlock = GoldCostType.Portrait_Background_03, CrestUnlock = GoldCostType.CR_Charge_01;
		/// <summary>The blocked water source's cell, away from the cells the other flows tap.</summary>
		public const int WaterSourceX = 9, WaterSourceY = 4;
		static readonly bool ms_waterBlocked = System.Environment.GetEnvironmentVariable("GAMESERVER_WATERBLOCKED") != null;

		/// <summary>The unlocks' gold prices in the settings' gold costs.</summary>
		public static void UnlockCosts(BattleSystemSetup setup)
		{
			setup.GoldCosts[(int)PortraitUnlock] = UnlockGold;
			setup.GoldCosts[(int)CrestUnlock] = UnlockGold;
		}

		/// <summary>The lord's crafting material and gold: a new lord's none and 50, a lord back's 100 and 500.</summary>
		public static string Resources(int lordLevel)
		{
			return "CraftingMaterial " + (lordLevel > 1 ? 100 : 0) + " SilverBracelets 0 Gold " + (lordLevel > 1 ? 500 : 50);
		}

		/// <summary>The water sources token (blocked, the count, each cell and the region whose opening ends it:
		/// none), with the setting; nothing without it.</summary>
		public static string WaterSources()
		{
			return ms_waterBlocked ? (char)ClientRealmStateSerializationToken.WaterSources + "True 1 " + WaterSourceX + " " + WaterSourceY + " -1\n" : "";
		}
	}
}
