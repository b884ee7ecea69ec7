/*
 * Tracks in-progress crafting items keyed by grid cell and works out their costs, quality grades,
 * sell values and bonuses from a BattleSystemSetup. SetBattleSystemSettings must be called before
 * any of the cost, quality or bonus methods. Subclasses start stages, register loaded items in the
 * game and clear in-progress work. Saving writes an item count followed by cell coordinates and
 * item words. Loading first clears through the subclass hook, then re-registers only the items
 * whose cell exists and is a blacksmith.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace KingdomsRealm
{
	public abstract class CraftingManager
	{
		protected readonly RealmState m_realmState;
		public abstract bool StartCraftStage(CraftingType craftingType, GridCell gridCell, CraftingItemType craftingItemType, int itemIndex);
		protected abstract void RegisterCraftingItemInGame(GridCell gridCell, CraftingItem craftingItem);
		protected abstract void ClearAllCraftingItemsInProgress(RealmState realmState);
		/// <summary>
		/// Holds one item per cell; SetCraftingItemToCell removes any existing entry before adding.
		/// </summary>
		protected readonly Dictionary<GridCell, CraftingItem> ActiveCraftingItems = new Dictionary<GridCell, CraftingItem>();

		protected CraftingManager(RealmState realmState)
		{
			m_realmState = realmState;
		}
		/// <summary>
		/// Both conditions must hold: an item is recorded here, and the realm state reports an
		/// active Crafting action on the cell.
		/// </summary>
		public bool IsCellCurrentlyCrafting(GridCell cell)
		{
			return ActiveCraftingItems.ContainsKey(cell) && m_realmState.CellHasActiveAction(cell, CellActionType.Crafting);
		}
		public void SetBattleSystemSettings(BattleSystemSetup battleSystemSettings)
		{
			m_battleSystemSettings = battleSystemSettings;
		}
		public GridCell ActiveCraftingCell
		{
			// Returns the key of the first entry enumerated, or null when nothing is crafting.
			// With several entries, Dictionary order decides which one comes back.
			get { foreach (KeyValuePair<GridCell, CraftingItem> craftingItem in ActiveCraftingItems) return craftingItem.Key; return null; }
		}

		public CraftingItem GetCraftingItem(GridCell cell)
		{
			return ActiveCraftingItems.ContainsKey(cell) ? ActiveCraftingItems[cell] : null;
		}

		/// <summary>
		/// Gold = base cost × GoldCostMulitplier × chance percent, truncated. Base 200, multiplier
		/// 1.5, chance 50 gives 200 × 1.5 × 0.5 = 150. Stages above 4 reuse the stage-4 resources.
		/// Crafts is indexed by the item type's integer value, so its order must match that enum.
		/// </summary>
		public ConstructionCost GetCraftingCost(CraftingType craftingType, CraftingItemType craftingItemType, int itemIdex, int stage)
		{
			int goldCost = GetCraftingItemGoldCost(craftingItemType, itemIdex);
			BattleSystemSetup.CraftingSetup.Craft currentCraftSetting = m_battleSystemSettings.CraftingSettings.Crafts[(int)craftingItemType];
		    return new ConstructionCost(m_battleSystemSettings.CraftingSettings.StageResources[Math.Min(stage, 4)], (int)(goldCost * currentCraftSetting.GoldCostMulitplier * (m_battleSystemSettings.CraftingSettings.CraftingChanceValues[(int)craftingType].Value / 100f)), ResourceType.CraftingMaterial, GetCraftingMaterialCostValue(craftingType, craftingItemType));
		}

		public void ClearCraftingItemFromCell(GridCell gridCell)
		{
			ActiveCraftingItems.Remove(gridCell);
		}

		public void SetCraftingItemToCell(GridCell gridCell, CraftingItemType craftingItemType, int itemIndex)
		{
			ActiveCraftingItems.Remove(gridCell);
			// Starts at stage 0 with zeroed results, false flags and no bonus.
			var craftingItem = new CraftingItem {Type = craftingItemType, ItemIndex = itemIndex, CurrentStageIndex = 0};
		    ActiveCraftingItems.Add(gridCell, craftingItem);
		}

		public bool IsCraftingItem()
		{
			return ActiveCraftingItems.Count > 0;
		}

		public bool IsCraftingUnit(UnitType unitType)
		{
			foreach (KeyValuePair<GridCell, CraftingItem> keyValuePair in ActiveCraftingItems)
			{
				// A unit counts only when its enum value equals the ItemIndex of a MilitaryUnit
				// entry.
				if (keyValuePair.Value.Type == CraftingItemType.MilitaryUnit && keyValuePair.Value.ItemIndex == (int)unitType) return true;
			}
			return false;
		}

		/// <summary>
		/// Sums all five stage results and returns the first band whose boundary the total falls
		/// below. With boundaries 1, 2, 3, a total of 2.5 is Good, and 3 or more is Perfect. The
		/// boundaries must ascend for every band to be reachable.
		/// </summary>
		public CraftingQualityType GetCraftingQuality(CraftingItem item)
		{
			float totalResult = 0;
			foreach (float result in item.StageResults)
			{
				totalResult += result;
			}
			if (totalResult < m_battleSystemSettings.CraftingSettings.CraftResultBoundaries[0].Value) return (CraftingQualityType.Failed);
			if (totalResult < m_battleSystemSettings.CraftingSettings.CraftResultBoundaries[1].Value) return (CraftingQualityType.Normal);
			if (totalResult < m_battleSystemSettings.CraftingSettings.CraftResultBoundaries[2].Value) return (CraftingQualityType.Good);
			return (CraftingQualityType.Perfect);
		}

		/// <summary>
		/// Returns the base gold times 1, 2 or 3. Failed throws, so callers must screen out failed
		/// items first.
		/// </summary>
		public int GetGoldSellingValue(CraftingQualityType resultType)
		{
			switch (resultType)
			{
				case CraftingQualityType.Normal:
					return m_battleSystemSettings.CraftingSettings.Gold;
				case CraftingQualityType.Good:
					return m_battleSystemSettings.CraftingSettings.Gold * 2;
				case CraftingQualityType.Perfect:
					return m_battleSystemSettings.CraftingSettings.Gold * 3;
				default:
					throw new ArgumentOutOfRangeException("resultType");
			}
		}

		public int GetCraftingQualityBonus(CraftingItem item)
		{
			CraftingQualityType quality = GetCraftingQuality(item);
			return GetCraftingQualityBonus(item.Type, item.ItemIndex, quality);
		}

		/// <summary>
		/// Failed always gives 0. Troop equipment takes its value from the superior item picked by
		/// slot and the quality's integer value. Other types take Quality1 to Quality3 from the
		/// craft settings entry at the item type's index.
		/// </summary>
		public int GetCraftingQualityBonus(CraftingItemType itemType, int itemIndex, CraftingQualityType quality)
		{
			if(quality == CraftingQualityType.Failed)
				return 0;
			if (itemType == CraftingItemType.Troopsequipments)
			{
				EquipmentType equipmentType = CraftingItem.GetEquipmentTypeFromIndex(itemIndex);
				EquipmentItemType equipmentItemType = BattleSystemSetup.GetEquipmentItemType(equipmentType, (int)quality);
				return m_battleSystemSettings.GetEquipmentValue(equipmentItemType);
			}
			BattleSystemSetup.CraftingSetup.Craft craft = m_battleSystemSettings.CraftingSettings.Crafts[(int)itemType];
			switch (quality)
			{
				case CraftingQualityType.Normal:
					return craft.Quality1;
				case CraftingQualityType.Good:
					return craft.Quality2;
				case CraftingQualityType.Perfect:
					return craft.Quality3;
				default:
					throw new ArgumentOutOfRangeException("unknown craft result type: " + quality);
			}
		}

		/// <summary>
		/// Only Normal, Good and Perfect map to an item; Failed, or an unlisted equipment type,
		/// reaches the throw.
		/// </summary>
		public static EquipmentItemType GetCraftedEquipmentItemTypeForQuality(EquipmentType equipmentType, CraftingQualityType quality)
		{
			switch (equipmentType)
			{
				case EquipmentType.Armour:
					if (quality == CraftingQualityType.Normal) return (EquipmentItemType.T1SuperiorArmour);
					if (quality == CraftingQualityType.Good) return (EquipmentItemType.T2SuperiorArmour);
					if (quality == CraftingQualityType.Perfect) return (EquipmentItemType.T3SuperiorArmour);
					break;
				case EquipmentType.Shield:
					if (quality == CraftingQualityType.Normal) return (EquipmentItemType.T1SuperiorShield);
					if (quality == CraftingQualityType.Good) return (EquipmentItemType.T2SuperiorShield);
					if (quality == CraftingQualityType.Perfect) return (EquipmentItemType.T3SuperiorShield);
					break;
				case EquipmentType.RangeWeapon:
					if (quality == CraftingQualityType.Normal) return (EquipmentItemType.T1SuperiorRangeWeapon);
					if (quality == CraftingQualityType.Good) return (EquipmentItemType.T2SuperiorRangeWeapon);
					if (quality == CraftingQualityType.Perfect) return (EquipmentItemType.T3SuperiorRangeWeapon);
					break;
				case EquipmentType.Weapon:
					if (quality == CraftingQualityType.Normal) return (EquipmentItemType.T1SuperiorWeapon);
					if (quality == CraftingQualityType.Good) return (EquipmentItemType.T2SuperiorWeapon);
					if (quality == CraftingQualityType.Perfect) return (EquipmentItemType.T3SuperiorWeapon);
					break;
			}
			throw new ArgumentOutOfRangeException("equipmentType");
		}
		

		/// <summary>
		/// Base gold cost before the multiplier and chance scaling in GetCraftingCost; unlisted
		/// item types cost 0.
		/// </summary>
		private int GetCraftingItemGoldCost(CraftingItemType craftingItemType, int itemIndex)
		{
			switch (craftingItemType)
			{
				case CraftingItemType.Troopsequipments:
					EquipmentType equipmentType = CraftingItem.GetEquipmentTypeFromIndex(itemIndex);
					// Equipment is priced at its tier-1 superior item; see GetEquipmentTypeCost.
					return GetEquipmentTypeCost(equipmentType);
				case CraftingItemType.Medals:
					EquipmentItemType medalEquipmentType = CraftingItem.GetMedalType(itemIndex);
					return m_battleSystemSettings.GetEquipmentCost(medalEquipmentType);
				case CraftingItemType.MilitaryUnit:
					UnitType unitType = (UnitType) itemIndex;
					return m_battleSystemSettings.GetUnitSetup(unitType, 0).PurchaseCost;
                case CraftingItemType.BattleConsumable:
                    return m_battleSystemSettings.GetConsumableCost(ConsumableType.FieldBlacksmith);
                  
			}
			return 0;
		}

		public string SerializeCraftingManager()
		{
			StringBuilder data = new StringBuilder();

			// The leading count tells DeserializeCraftingManager how many cell-and-item records
			// follow.
			data.Append(ActiveCraftingItems.Count + " ");

			foreach (KeyValuePair<GridCell, CraftingItem> kvp in ActiveCraftingItems)
			{
				data.Append(kvp.Key.X + " " + kvp.Key.Y + " " + kvp.Value.Serialize());
			}
			return data.ToString();
		}

		/// <summary>
		/// Each item is read from the reader even when its cell is missing or not a blacksmith.
		/// This keeps the reader lined up with the next record; such items are simply dropped.
		/// </summary>
		public void DeserializeCraftingManager(RealmState realmState, TextReader reader)
		{
			// Clearing goes through the subclass hook before anything is read.
			ClearAllCraftingItemsInProgress(realmState);

			// read num in list
			int num = int.Parse(ParsingHelpers.ReadWord(reader));
			for (int i = 0; i < num; i++)
			{
				int gridCellX = int.Parse(ParsingHelpers.ReadWord(reader));
				int gridCellY = int.Parse(ParsingHelpers.ReadWord(reader));

				// A null result means the saved coordinates match no cell in the current grid.
				GridCell cell = realmState.HexGrid.GetCell(gridCellX, gridCellY);

				CraftingItem sqct = new CraftingItem();
				sqct.Initialise(reader);

				if (cell != null && cell.IsBlacksmith)
                {
					RegisterCraftingItemInGame(cell, sqct);
                }
			}
		}

		public bool HasCraftingItemOnCell(GridCell cell)
		{
			return GetCraftingItem(cell) != null;
		}

		/// <summary>
		/// Looks for the matching type among the first four Crafts entries and scales its material
		/// count by the chance percent, truncated: 10 materials at 150 gives 15. Returns 0 if
		/// nothing matches or the chance values are null.
		/// </summary>
		private int GetCraftingMaterialCostValue(CraftingType craftingType, CraftingItemType craftingItemType)
		{
			for (int i = 0; i < 4; i++)
			{
				if (craftingItemType == m_battleSystemSettings.CraftingSettings.Crafts[i].Type && m_battleSystemSettings.CraftingSettings.CraftingChanceValues != null)
				{
					float chanceMultiplier = m_battleSystemSettings.CraftingSettings.CraftingChanceValues[(int)craftingType].Value / 100f;
					return (int)(m_battleSystemSettings.CraftingSettings.Crafts[i].CraftingMaterialCount * chanceMultiplier);
				}
			}
			return 0;
		}

		private int GetEquipmentTypeCost(EquipmentType equipmentType)
		{
			// An unlisted equipment type leaves None, so None's cost is looked up.
			EquipmentItemType equipmentItemType = EquipmentItemType.None;
			switch (equipmentType)
			{
				case EquipmentType.Weapon:
					equipmentItemType = EquipmentItemType.T1SuperiorWeapon;
					break;
				case EquipmentType.Armour:
					equipmentItemType = EquipmentItemType.T1SuperiorArmour;
					break;
				case EquipmentType.Shield:
					equipmentItemType = EquipmentItemType.T1SuperiorShield;
					break;
				case EquipmentType.RangeWeapon:
					equipmentItemType = EquipmentItemType.T1SuperiorRangeWeapon;
					break;
			}
			return m_battleSystemSettings.GetEquipmentCost(equipmentItemType);
		}
		/// <summary>
		/// The integer value indexes CraftingChanceValues: Craft is 0 and MasterCraft is 1.
		/// </summary>
		public enum CraftingType
		{
			Craft,
			MasterCraft
		}

		/// <summary>
		/// Null until SetBattleSystemSettings is called.
		/// </summary>
		private BattleSystemSetup m_battleSystemSettings;
	}
}
