/*
 * Keeps the client's per-cell crafting items and turns crafting quality and bonuses into
 * colour-tagged strings, localized title IDs and sprite names. The inherited ActiveCraftingItems
 * dictionary, keyed by GridCell, is the shared state. RegisterCraftingItemInGame overwrites a
 * cell's entry, UnlockCraftingItem drops one only while it is at stage zero and idle, and
 * ClearAllCraftingItemsInProgress empties the dictionary unless a craft is being started from the
 * open panel. The formatting methods start from GetCraftingQualityColor, whose colours come from
 * ClientRealm.RealmUISettings, and wrap text between a "[RRGGBB]" tag from StartUIColor and the
 * "[-]" from EndUIColor.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCraftingManager : CraftingManager
    {
        /// <summary>
        /// Adds no state of its own and passes realmState straight to the base constructor.
        /// </summary>
        public ClientCraftingManager(RealmState realmState)
            : base (realmState)
        {
        }

        /// <summary>
        /// Reports success for every input without reading its arguments or changing
        /// ActiveCraftingItems.
        /// </summary>
        public override bool StartCraftStage(CraftingType craftingType, GridCell gridCell, CraftingItemType craftingItemType, int itemIndex)
        {
            return true;
        }

        /// <summary>
        /// Gives true only when the cell has an entry, GetCraftingItem returns a non-null item and
        /// that item reports IsDoneCrafting. A missing key, a null item and an unfinished item all
        /// give false.
        /// </summary>
        public bool IsCellDoneCrafting(GridCell cell)
        {
            if (!ActiveCraftingItems.ContainsKey(cell))
            {
                return false;
            }

            CraftingItem item = GetCraftingItem(cell);

            if (item != null && item.IsDoneCrafting())
                return true;

            return false;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so the existing entry is
        /// removed first. The pair acts as an overwrite, and registering a cell again replaces its
        /// item instead of failing.
        /// </summary>
        protected override void RegisterCraftingItemInGame(GridCell gridCell, CraftingItem craftingItem)
        {
            if (ActiveCraftingItems.ContainsKey(gridCell))
            {
                ActiveCraftingItems.Remove(gridCell);
            }

            ActiveCraftingItems.Add(gridCell, craftingItem);
        }

        /// <summary>
        /// A cell with no entry is ignored.
        /// </summary>
        public void UnlockCraftingItem(GridCell gridCell)
        {
            if (ActiveCraftingItems.ContainsKey(gridCell))
            {
                CraftingItem item = ActiveCraftingItems[gridCell];

                // The entry is dropped only while the item is still at stage index 0 and
                // IsCellCurrentlyCrafting is false. An item past its first stage, or one still
                // crafting, stays registered.
                if (item.CurrentStageIndex == 0 && !IsCellCurrentlyCrafting(gridCell))
                {
                    ActiveCraftingItems.Remove(gridCell);
                }
            }
        }

        protected override void ClearAllCraftingItemsInProgress(RealmState realmState)
        {
            // The direct cast throws InvalidCastException if another RealmState type is passed in.
            // The "as" gives null when the active panel is not a CraftingItemPanel, and that case
            // falls through to clearing.
            CraftingItemPanel craftingItemPanel = ((ClientRealmState)realmState).UIManager.GamePanelManager.ActivePanel as CraftingItemPanel;

            // if we are currently starting a craft, keep the items in progress
            if ((craftingItemPanel == null) || (craftingItemPanel.IsStartingCraft == false))
            {
                // Removes the items of every cell at once, not only the cells that are still
                // crafting.
                ActiveCraftingItems.Clear();
            }
        }

        /// <summary>
        /// Failed, Normal, Good and Perfect each map to their configured colour. Any other enum
        /// value falls through to magenta.
        /// </summary>
        public Color GetCraftingQualityColor(CraftingQualityType qualityType)
        {
            ClientRealmUISetup craftingUISetup = ClientRealm.RealmUISettings;

            switch (qualityType)
            {
                case CraftingQualityType.Failed:
                {
                    return craftingUISetup.CraftingFailedColor;
                }

                case CraftingQualityType.Normal:
                {
                    return craftingUISetup.CraftingNormalColor;
                }

                case CraftingQualityType.Good:
                {
                    return craftingUISetup.CraftingGoodColor;
                }

                case CraftingQualityType.Perfect:
                {
                    return craftingUISetup.CraftingPerfectColor;
                }
            }

            return Color.magenta;
        }

        /// <summary>
        /// Only Troopsequipments and Medals add text between the tags. Every other type returns an
        /// opening tag followed directly by the closing one. Example with colour (1, 0.5, 0), a
        /// weapon index and bonus 3: "[FF7F00]+3[-] &lt;Attack&gt;[FF7F00][-]".
        /// </summary>
        private string GetEquipmentBonusStringForQuality(CraftingItemType craftingItemType, int itemIndex, CraftingQualityType quality, int bonus)
        {
            Color craftingQualityColour = GetCraftingQualityColor(quality);

            string colourHex = StartUIColor(craftingQualityColour);

            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                {
                    // The stat label sits between a close and a re-open, so it is shown outside
                    // the quality colour. The trailing EndUIColor then closes the re-opened tag.
                    colourHex += "+" + bonus + EndUIColor() + GetWeaponString(itemIndex) + StartUIColor(craftingQualityColour);
                    
                    break;
                }

                case CraftingItemType.Medals:
                {
                    colourHex += bonus + EndUIColor();
                    break;
                }
            }

            colourHex += EndUIColor();

            return colourHex;
        }

        /// <summary>
        /// Looks the type up with GetEquipmentTypeFromIndex, while the title helpers further down
        /// use GetEquipmentType. The result is a space followed by the stat name in angle brackets.
        /// Any unlisted equipment type gives an empty string.
        /// </summary>
        private static string GetWeaponString(int itemIndex)
        {
            EquipmentType equipmentType = CraftingItem.GetEquipmentTypeFromIndex(itemIndex);

            string strText = string.Empty;

            switch (equipmentType)
            {
                case EquipmentType.Weapon:
                    strText = " <Attack>";
                    break;

                case EquipmentType.Armour:
                case EquipmentType.Shield:
                    strText = " <Defence>";
                    break;

                case EquipmentType.RangeWeapon:
                    strText = " <Ranged>";
                    break;
            }

            return strText;
        }

        /// <summary>
        /// This public variant also handles BattleConsumable, which puts the bare bonus inside the
        /// colour with no inner close. It also handles MilitaryUnit, which appends the localized
        /// ArmySetup_Header_EXP text. Unlike the private variant, troop equipment here does not
        /// re-open the colour after the stat label.
        /// </summary>
        public string GetEquipmentBonusStringForQualityItem(CraftingItemType craftingItemType, int itemIndex, CraftingQualityType quality, int bonus, LanguageManager languageManager)
        {
            Color craftingQualityColour = GetCraftingQualityColor(quality);

            string colourHex = StartUIColor(craftingQualityColour);

            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                {
                    colourHex += "+" + bonus + EndUIColor() + GetWeaponString(itemIndex);
                    
                    break;
                }

                case CraftingItemType.Medals:
                {
                    colourHex += bonus + EndUIColor();
                    
                    break;
                }

                case CraftingItemType.BattleConsumable:
                    colourHex += bonus;
                    break;

                case CraftingItemType.MilitaryUnit:
                {
                    // With a white colour and bonus 20 the result is "[FFFFFF]20 " plus the
                    // localized text, then "[-]" twice after the final append.
                    colourHex += bonus + " " + languageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Header_EXP) + EndUIColor();
                    break;
                }
            }

            // Appended for every type, including unmatched ones, which end up as an opening tag
            // directly followed by "[-]".
            colourHex += EndUIColor();

            return colourHex;
        }

        /// <summary>
        /// Normal, Good and Perfect choose the T1, T2 or T3 superior item of the matching equipment
        /// type. Failed, or any unlisted type or quality, leaves EquipmentItemType.None. None is
        /// still passed to EquipmentItemTypeInfo.GetEquipmentItemSpriteName.
        /// </summary>
        public static string GetEquipmentItemSpriteName(EquipmentType type, CraftingQualityType quality)
        {
            EquipmentItemType equipmentItemType = EquipmentItemType.None;
            switch (type)
            {
                case EquipmentType.Weapon:
                    switch (quality)
                    {
                        case CraftingQualityType.Normal:
                            equipmentItemType = EquipmentItemType.T1SuperiorWeapon;
                            break;
                        case CraftingQualityType.Good:
                            equipmentItemType = EquipmentItemType.T2SuperiorWeapon;
                            break;
                        case CraftingQualityType.Perfect:
                            equipmentItemType = EquipmentItemType.T3SuperiorWeapon;
                            break;
                    }
                    break;
                case EquipmentType.Armour:
                    switch (quality)
                    {
                        case CraftingQualityType.Normal:
                            equipmentItemType = EquipmentItemType.T1SuperiorArmour;
                            break;
                        case CraftingQualityType.Good:
                            equipmentItemType = EquipmentItemType.T2SuperiorArmour;
                            break;
                        case CraftingQualityType.Perfect:
                            equipmentItemType = EquipmentItemType.T3SuperiorArmour;
                            break;
                    }
                    break;
                case EquipmentType.Shield:
                    switch (quality)
                    {
                        case CraftingQualityType.Normal:
                            equipmentItemType = EquipmentItemType.T1SuperiorShield;
                            break;
                        case CraftingQualityType.Good:
                            equipmentItemType = EquipmentItemType.T2SuperiorShield;
                            break;
                        case CraftingQualityType.Perfect:
                            equipmentItemType = EquipmentItemType.T3SuperiorShield;
                            break;
                    }
                    break;
                case EquipmentType.RangeWeapon:
                    switch (quality)
                    {
                        case CraftingQualityType.Normal:
                            equipmentItemType = EquipmentItemType.T1SuperiorRangeWeapon;
                            break;
                        case CraftingQualityType.Good:
                            equipmentItemType = EquipmentItemType.T2SuperiorRangeWeapon;
                            break;
                        case CraftingQualityType.Perfect:
                            equipmentItemType = EquipmentItemType.T3SuperiorRangeWeapon;
                            break;
                    }
                    break;
            }

            return EquipmentItemTypeInfo.GetEquipmentItemSpriteName(equipmentItemType);
        }

        /// <summary>
        /// Medals show their BonusLeft. Other types show the bonus from GetCraftingQualityBonus.
        /// Both go through the private formatter, so only troop equipment and medals produce
        /// visible text here.
        /// </summary>
        public string GetBonusStringForQuality(CraftingItem craftingItem)
        {
            CraftingQualityType qualityType = GetCraftingQuality(craftingItem);

            if (craftingItem.Type == CraftingItemType.Medals)
            {
                return GetEquipmentBonusStringForQuality(craftingItem.Type, craftingItem.ItemIndex, qualityType, craftingItem.BonusLeft);
            }

            return GetEquipmentBonusStringForQuality(craftingItem.Type, craftingItem.ItemIndex, qualityType, GetCraftingQualityBonus(craftingItem));
        }

        /// <summary>
        /// Troop equipment titles depend on the equipment type derived from itemIndex. The other
        /// three item types map to fixed IDs, and anything else returns LocalizedStringID.None.
        /// </summary>
        public static LocalizedStringID GetCraftedHeaderTitle(CraftingItemType craftingItemType, int itemIndex)
        {
            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                    return GetCraftedTroopsEquipmentHeaderTitle(itemIndex);

                case CraftingItemType.Medals:
                    return LocalizedStringID.Crafting_Title_MedalCrafted;

                case CraftingItemType.MilitaryUnit:
                    return LocalizedStringID.Crafting_Title_UnitBannerCrafted;

                case CraftingItemType.BattleConsumable:
                    return LocalizedStringID.Crafting_Title_AmuletCrafted;
            }

            return LocalizedStringID.None;
        }

        /// <summary>
        /// An equipment type outside the four listed returns LocalizedStringID.None.
        /// </summary>
        private static LocalizedStringID GetCraftedTroopsEquipmentHeaderTitle(int itemIndex)
        {
            EquipmentType equipmentType = CraftingItem.GetEquipmentType(itemIndex);

            switch (equipmentType)
            {
                case EquipmentType.Weapon:
                    return LocalizedStringID.Crafting_Title_WeaponCrafted;

                case EquipmentType.Armour:
                    return LocalizedStringID.Crafting_Title_ArmourCrafted;

                case EquipmentType.Shield:
                    return LocalizedStringID.Crafting_Title_ShieldCrafted;

                case EquipmentType.RangeWeapon:
                    return LocalizedStringID.Crafting_Title_RangedWeaponCrafted;
            }

            return LocalizedStringID.None;
        }

        /// <summary>
        /// Follows the same pattern as GetCraftedHeaderTitle, but returns the label IDs for the
        /// quality line. Unknown item types give LocalizedStringID.None.
        /// </summary>
        public static LocalizedStringID GetQualityTitle(CraftingItemType craftingItemType, int itemIndex)
        {
            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                {
                    return GetTroopsEquipmentQualityTitle(itemIndex);
                }

                case CraftingItemType.Medals:
                {
                    return LocalizedStringID.Crafting_MedalQuantity;
                }

                case CraftingItemType.MilitaryUnit:
                {
                    return LocalizedStringID.Crafting_UnitBannerQuality;
                }

                case CraftingItemType.BattleConsumable:
                {
                    return LocalizedStringID.Crafting_AmuletQuality;
                }
            }

            return LocalizedStringID.None;
        }

        /// <summary>
        /// An equipment type outside the four listed returns LocalizedStringID.None.
        /// </summary>
        private static LocalizedStringID GetTroopsEquipmentQualityTitle(int itemIndex)
        {
            EquipmentType equipmentType = CraftingItem.GetEquipmentType(itemIndex);

            switch (equipmentType)
            {
                case EquipmentType.Weapon:
                    return LocalizedStringID.Crafting_WeaponQuality;

                case EquipmentType.Armour:
                    return LocalizedStringID.Crafting_ArmourQuality;

                case EquipmentType.Shield:
                    return LocalizedStringID.Crafting_ShieldQuality;

                case EquipmentType.RangeWeapon:
                    return LocalizedStringID.Crafting_RangedWeaponQuality;
            }

            return LocalizedStringID.None;
        }

        /// <summary>
        /// Each channel is scaled from 0–1 to 0–255, truncated by the int cast and written as two
        /// uppercase hex digits. For example, 0.5 becomes 127.5, then 127, then "7F", so (1, 0.5,
        /// 0) yields "[FF7F00]". Alpha is not used.
        /// </summary>
        private static string StartUIColor(Color color)
        {
            string hex = "[" +
                ((int) (color.r*255)).ToString("X2") +
                ((int) (color.g*255)).ToString("X2") +
                ((int) (color.b*255)).ToString("X2") + "]";

            return hex;
        }

        /// <summary>
        /// This is the closing counterpart written after text opened with StartUIColor.
        /// </summary>
        private static string EndUIColor()            
        {
            return "[-]";
        }
    }
}
