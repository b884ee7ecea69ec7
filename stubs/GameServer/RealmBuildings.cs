// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the town buildings the realm box
// stand-in's new realm holds past the realm tutorial, so that the panels they open open the way the game opens them
// (StructureOptionsPanel's Exchange, Pledge and Craft buttons). A second castle's town, away from the first town and
// the cells the other flows tap: a market with its five workers (ActiveMarkets), a church at the tier that pledges,
// and four blacksmiths, each holding an item in one of the states the crafting panels show (CraftingManager's items,
// which the client reads as a list, one a cell): a weapon, an amulet and a medal made (the medal came out as scrap)
// and not yet seen, and a weapon chosen and not yet begun, its blacksmith staffed (five workers) for its stages. Crafting is open. The realm's crafting cell is the first
// item's (the game crafts one at a time), so an item the player gives up, sells, picks up or gives to a unit is gone
// from the realm: the realm box keeps that per player and tells the client with a realm state. Written in the formats
// ClientRealmState's readers take, the items with CraftingItem.Serialize; the numbers (settings, costs, results) are
// the stand-in's own.
using System.Collections.Generic;
using System.Text;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmBuildings
	{
		/// <summary>The second castle, at the highest tier (its town may hold eight buildings), and its town around it.</summary>
		public const int CastleX = 5, CastleY = 12;
		public const int MarketX = 4, MarketY = 12;
		public const int ChurchX = 5, ChurchY = 11;
		/// <summary>The blacksmiths: a weapon made, an amulet made, a medal made that came out as scrap, and a weapon
		/// chosen and not yet begun.</summary>
		public const int WeaponSmithX = 6, WeaponSmithY = 12;
		public const int AmuletSmithX = 6, AmuletSmithY = 13;
		public const int ScrapSmithX = 5, ScrapSmithY = 13;
		public const int ChosenSmithX = 6, ChosenSmithY = 11;
		const int CastleTier = 2, ChurchTier = 2, MarketWorkers = 5, WorkerSeconds = 30 * 24 * 3600;

		static readonly int[][] ms_buildings =
		{
			new[] { (int)GridCellType.Market, MarketX, MarketY },
			new[] { (int)GridCellType.Church, ChurchX, ChurchY },
			new[] { (int)GridCellType.Blacksmith, WeaponSmithX, WeaponSmithY },
			new[] { (int)GridCellType.Blacksmith, AmuletSmithX, AmuletSmithY },
			new[] { (int)GridCellType.Blacksmith, ScrapSmithX, ScrapSmithY },
			new[] { (int)GridCellType.Blacksmith, ChosenSmithX, ChosenSmithY },
		};

		/// <summary>The crafting's settings: each item's crafting material and gold, the resources of its five stages,
		/// the master craft's cost half as much again, the results' bounds (of 150), a made item's gold; and the
		/// weapons' and the first medal's costs and values; the units' prices.</summary>
		public static void CraftingSettings(BattleSystemSetup setup)
		{
			BattleSystemSetup.CraftingSetup crafting = new BattleSystemSetup.CraftingSetup { ProductionTime = 3600, CraftsmanSpeedup = 10, Gold = 10 };
			for (int i = 0; i < crafting.Crafts.Length; i++)
				crafting.Crafts[i] = new BattleSystemSetup.CraftingSetup.Craft { Type = (CraftingItemType)i, CraftingMaterialCount = 10, GoldCostMulitplier = 1, Quality1 = 1, Quality2 = 2, Quality3 = 3 };
			crafting.StageResources = new[] { ResourceType.Silver, ResourceType.Food, ResourceType.Stone, ResourceType.Wood, ResourceType.Silver };
			crafting.CraftingChanceValues = new[] { new BattleSystemSetup.CraftingSetup.CraftingChances { Value = 100 }, new BattleSystemSetup.CraftingSetup.CraftingChances { Value = 150 } };
			crafting.CraftResultBoundaries = new[] { new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 30 }, new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 60 },
				new BattleSystemSetup.CraftingSetup.ResultBoundaries { Value = 90 } };
			setup.CraftingSettings = crafting;
			EquipmentItemType[] weapons = { EquipmentItemType.T1SuperiorWeapon, EquipmentItemType.T2SuperiorWeapon, EquipmentItemType.T3SuperiorWeapon };
			for (int tier = 0; tier < weapons.Length; tier++)
				setup.Equipments[(int)weapons[tier]] = new BattleSystemSetup.EquipmentSetup { Cost = 20 * (tier + 1), Value = 2 * (tier + 1) };
			setup.Equipments[(int)EquipmentItemType.StAndrewMedal] = new BattleSystemSetup.EquipmentSetup { Cost = 30, Value = 2 };
			// The crafting menu reads every user unit's gold price: those the battle setup lacks cost no gold (none is a
			// unit to craft).
			for (int unit = 0; unit < (int)UnitType.Count; unit++)
				if (UnitTypeInfo.IsUserUnit((UnitType)unit) && setup.Units[unit, 0] == null)
					for (int tier = 0; tier < setup.Units.GetLength(1); tier++)
						setup.Units[unit, tier] = new BattleSystemSetup.UnitSetup { Type = (UnitType)unit, Skills = new BattleSystemSetup.UnitSetup.SkillSetup[0] };
		}

		/// <summary>The tuning's pledge cost (ClientRealm.DeserializeChurchPledgeValues): silver, food, stone, wood.</summary>
		public const string ChurchPledgeValues = "ChurchPledgeValues\n4 100 50 0 0\n";

		/// <summary>The castles: the first one's words, then the second's.</summary>
		public static string Castles(string first, bool tutorial)
		{
			return tutorial ? "1 " + first : "2 " + first + " " + CastleX + " " + CastleY;
		}

		/// <summary>The castles' connections: the first one's words, then the second's, connected to none.</summary>
		public static string Connections(string first, bool tutorial)
		{
			return tutorial ? "1 " + first : "2 " + first + " " + CastleX + " " + CastleY + " 0";
		}

		/// <summary>What is unlocked: the honour levels' content, and crafting past the tutorial.</summary>
		public static List<GatedContentType> Unlocked(List<GatedContentType> levels, bool tutorial)
		{
			if (!tutorial && !levels.Contains(GatedContentType.Crafting)) levels.Add(GatedContentType.Crafting);
			return levels;
		}

		/// <summary>The cell type of the second town at the cell, None elsewhere.</summary>
		public static GridCellType At(int x, int y)
		{
			if (x == CastleX && y == CastleY) return GridCellType.Base;
			foreach (int[] building in ms_buildings)
				if (building[1] == x && building[2] == y) return (GridCellType)building[0];
			return GridCellType.None;
		}

		/// <summary>The states of the second town's structure at the cell (ClientStructure.InitialiseStates): all face
		/// side 0, no tower or camp, not inspected, whole, no pledges. The castle collects in range 2, at its tier,
		/// with its peasants (RealmServices) and the town's six buildings; the town buildings belong to it (no power, no walls)
		/// and need no skilled workers, the market and the blacksmiths producing at rank 0 of 1, the church at its tier.</summary>
		public static string States(int x, int y)
		{
			GridCellType type = At(x, y);
			string common = " " + Token(ClientHexGridSerializationToken.Common) + " 0 -1 -1 False ";
			string end = Token(ClientHexGridSerializationToken.StatesEnd).ToString();
			if (type == GridCellType.Base)
				return common + Token(ClientHexGridSerializationToken.Collector) + " 2 False " + Token(ClientHexGridSerializationToken.Constructable) + " " +
					CastleTier + " False 0 " + Token(ClientHexGridSerializationToken.TownCastle) + " " + RealmServices.Peasants + " 0 0 " + ms_buildings.Length + " 0 0 " + end;
			string town = Token(ClientHexGridSerializationToken.TownBuilding) + " " + PowerType.None + " " + CastleX + " " + CastleY + " False 0 0 0 ";
			string constructable = Token(ClientHexGridSerializationToken.Constructable) + " " + (type == GridCellType.Church ? ChurchTier : 0) + " False 0 ";
			string producer = type == GridCellType.Church ? "" : Token(ClientHexGridSerializationToken.Producer) + " 0 1 ";
			return common + constructable + producer + town + end;
		}

		/// <summary>The blacksmiths' items, none seen yet (cell, type, stages done, each stage's result): the made ones
		/// first, then the weapon not yet begun. The first the player still has is the realm's crafting cell
		/// (CraftingManager.ActiveCraftingCell), whose Craft button shows it.</summary>
		static readonly object[][] ms_items =
		{
			new object[] { WeaponSmithX, WeaponSmithY, CraftingItemType.Troopsequipments, 5, 15f },
			new object[] { AmuletSmithX, AmuletSmithY, CraftingItemType.BattleConsumable, 5, 15f },
			new object[] { ScrapSmithX, ScrapSmithY, CraftingItemType.Medals, 5, 2f },
			new object[] { ChosenSmithX, ChosenSmithY, CraftingItemType.Troopsequipments, 0, 0f },
		};

		/// <summary>The tokens that follow the grid: the market, its workers and the chosen weapon's blacksmith's (five
		/// each, which its crafting stages need; a worker's life a cell action, in CellAction's client words: type, layer,
		/// not paused, the building, no source, not rushed, direction, the worker's index, a single timer, no child
		/// action), then the blacksmiths' items.</summary>
		public static string State(Account account)
		{
			StringBuilder text = new StringBuilder();
			text.Append((char)ClientRealmStateSerializationToken.ConstructedMarkets).Append("1 ").Append(MarketX).Append(' ').Append(MarketY).Append('\n');
			text.Append((char)ClientRealmStateSerializationToken.NonExclusiveCellActions).Append("2");
			foreach (int[] cell in new[] { new[] { MarketX, MarketY }, new[] { ChosenSmithX, ChosenSmithY } })
			{
				text.Append(' ').Append(MarketWorkers);
				for (int worker = 0; worker < MarketWorkers; worker++)
					text.Append(' ').Append((int)CellActionType.WorkerLifetime).Append(' ').Append((int)CellActionLayer.None).Append(" 0 ").Append(cell[0]).Append(' ')
						.Append(cell[1]).Append(" -1 -1 0 0 ").Append(worker).Append(' ').Append((int)TimerType.Single).Append(' ')
						.Append(EventTimer.Serialize(new EventTimer(WorkerSeconds), false)).Append((int)CellActionType.None);
			}
			return text.Append('\n').Append(Crafting(account)).ToString();
		}

		/// <summary>The items the player hasn't disposed of (CraftingManager's items: each its cell and CraftingItem's
		/// words); none while the tutorial runs.</summary>
		static string Crafting(Account account)
		{
			List<string> items = new List<string>();
			foreach (object[] entry in ms_items)
			{
				int x = (int)entry[0], y = (int)entry[1], stages = (int)entry[3];
				if (account.CraftingItemsGone.Contains(x + "," + y) || RealmTutorial.Running(account)) continue;
				CraftingItem item = new CraftingItem { Type = (CraftingItemType)entry[2], CurrentStageIndex = stages };
				for (int stage = 0; stage < stages; stage++) item.StageResults[stage] = (float)entry[4];
				items.Add(x + " " + y + " " + item.Serialize());
			}
			return (char)ClientRealmStateSerializationToken.CraftingDetails + "" + items.Count + " " + string.Concat(items) + "\n";
		}

		/// <summary>The answer to an order that disposes of a blacksmith's item (given up, sold, picked up or given to
		/// a unit): the item is gone from the realm, which a realm state tells the client.</summary>
		public static string Disposed(Account account, int x, int y)
		{
			account.CraftingItemsGone.Add(x + "," + y);
			return RealmServerMessageType.ClientRealmState + "\n" + Crafting(account) + (char)ClientRealmStateSerializationToken.ClientRealmStateEnd + "\n";
		}

		static char Token(ClientHexGridSerializationToken token)
		{
			return (char)token;
		}
	}
}
