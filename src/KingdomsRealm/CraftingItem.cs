/*
 * Holds the saved state of one crafting job: the kind of item, an item index whose meaning depends
 * on that kind, the current stage, five per-stage results, seen flags and a bonus counter.
 * Serialize writes these fields as space-separated words, and Initialise reads them back in the
 * same order from a reader. The static helpers turn an item index into an equipment type, a medal
 * type or a localized name. The crafting manager uses them for costs and rewards.
 */
using System;
using System.IO;

namespace KingdomsRealm
{
    public class CraftingItem
    {
        public CraftingItemType Type;
        public int ItemIndex;
        public int CurrentStageIndex;
        /// <summary>
        /// One score per stage, five in all; the crafting manager adds them up to grade the
        /// finished item.
        /// </summary>
        public readonly float[] StageResults = new float[5];
        public bool HasSeenResult;
        public bool HasSeenReward;
        public int BonusLeft;
        public CraftingManager.CraftingType LastCraftingType;

        public CraftingItem()
        {
        }

        public string Serialize()
        {
            // Word order must match Initialise exactly. Each value ends with a space, so items
            // written one after another stay separated.
            string data = Type + " " + ItemIndex + " " + CurrentStageIndex + " " + HasSeenResult + " " + HasSeenReward + " " + LastCraftingType + " ";

            for (int i = 0; i < 5; i++)
                data = data + StageResults[i] + " ";

            data = data + BonusLeft + " ";

            return data;
        }

        /// <summary>
        /// Completed once the stage index reaches 5: index 4 gives 5 &gt; 5, false; index 5 gives 6
        /// &gt; 5, true.
        /// </summary>
        public bool IsCompleted { get { return CurrentStageIndex + 1 > 5; } }

        /// <summary>
        /// Bools and enums are parsed by name, so an unknown word throws and the reader is left
        /// partly consumed.
        /// </summary>
        public void Initialise(TextReader reader)
        {
            Type = (CraftingItemType)Enum.Parse(typeof(CraftingItemType), ParsingHelpers.ReadWord(reader));
            ItemIndex = int.Parse(ParsingHelpers.ReadWord(reader));
            CurrentStageIndex = int.Parse(ParsingHelpers.ReadWord(reader));
            HasSeenResult = bool.Parse(ParsingHelpers.ReadWord(reader));
            HasSeenReward = bool.Parse(ParsingHelpers.ReadWord(reader));
            LastCraftingType = (CraftingManager.CraftingType)Enum.Parse(typeof(CraftingManager.CraftingType), ParsingHelpers.ReadWord(reader));

            for (int i = 0; i < 5; i++)
                StageResults[i] = float.Parse(ParsingHelpers.ReadWord(reader));

            BonusLeft = int.Parse(ParsingHelpers.ReadWord(reader));
        }

        public bool IsDoneCrafting()
        {
            // Uses the same test as IsCompleted.
            return CurrentStageIndex + 1 > 5;
        }

        public static EquipmentType GetEquipmentType(int itemIndex)
        {
            return GetEquipmentTypeFromIndex(itemIndex);
        }

        /// <summary>
        /// For troop equipment the index selects a slot from 0 to 3; any other value throws.
        /// </summary>
        public static EquipmentType GetEquipmentTypeFromIndex(int i)
        {
            switch (i)
            {
                case 0:
                    return EquipmentType.Weapon;
                case 1:
                    return EquipmentType.Shield;
                case 2:
                    return EquipmentType.Armour;
                case 3:
                    return EquipmentType.RangeWeapon;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Unlike GetEquipmentTypeFromIndex, an index outside 0 to 3 returns None and does not
        /// throw.
        /// </summary>
        public static EquipmentItemType GetMedalType(int i)
        {
            switch (i)
            {
                case 0:
                    return EquipmentItemType.StAndrewMedal;
                case 1:
                    return EquipmentItemType.StDavidMedal;
                case 2:
                    return EquipmentItemType.StEustaceMedal;
                case 3:
                    return EquipmentItemType.StGeorgeMedal;
                default:
                    return EquipmentItemType.None;
            }
        }

        /// <summary>
        /// The index is read in a way that fits each type: an equipment slot, a medal slot or a
        /// UnitType value. BattleConsumable ignores it, and any other type returns None.
        /// </summary>
        public static LocalizedStringID GetNameID(CraftingItemType craftingItemType, int index)
        {
            switch (craftingItemType)
            {
                case CraftingItemType.Troopsequipments:
                    return EquipmentTypeInfo.GetEquipmentTypeNameID(GetEquipmentTypeFromIndex(index));
                case CraftingItemType.Medals:
                    return EquipmentItemTypeInfo.GetMedalNameID(GetMedalType(index));
                case CraftingItemType.MilitaryUnit:
                    return UnitTypeInfo.GetNameLocalizedStringID((UnitType) index);
                case CraftingItemType.BattleConsumable:
                    return LocalizedStringID.Crafting_ChooseItem_Amulet;
            }
            return LocalizedStringID.None;
        }
    }

}
