/*
 * Maps each battle consumable to its display data: a localized name, a localized description, and
 * large and small battle icon sprite names. It also tests for the three mercenary kinds. Every
 * method is a pure switch over the enum with no shared state, so the methods can be called in any
 * order. The description lookup reuses the mercenary test, so all mercenaries share one
 * description entry.
 */
using UnityEngine;

public static class ConsumableTypeInfo
{
    /// <summary>
    /// True only for SaxonMercenaries, PictMercenaries and VikingMercenaries.
    /// ConsumableDescriptionStringID relies on this to pick the shared mercenary description.
    /// </summary>
    public static bool IsMercenaries(this ConsumableType consumable)
    {
        return consumable == ConsumableType.SaxonMercenaries || consumable == ConsumableType.PictMercenaries || consumable == ConsumableType.VikingMercenaries;
    }

    /// <summary>
    /// None has a name string of its own, unlike in the description lookup. Only values outside the
    /// seven listed cases fall back to LocalizedStringID.None.
    /// </summary>
    public static LocalizedStringID ConsumableNameStringID(this ConsumableType consumable)
    {
        switch (consumable)
        {
            case ConsumableType.None: 
                return LocalizedStringID.Battle_Consumable_None_Name;
            case ConsumableType.FlamingArrows: 
                return LocalizedStringID.Battle_Consumable_FlamingArrows_Name;
            case ConsumableType.FieldBlacksmith: 
                return LocalizedStringID.Battle_Consumable_FieldBlacksmith_Name;
            case ConsumableType.SaxonMercenaries: 
                return LocalizedStringID.Battle_Consumable_SaxonMercs_Name;
            case ConsumableType.PictMercenaries: 
                return LocalizedStringID.Battle_Consumable_PictMercs_Name;
            case ConsumableType.VikingMercenaries: 
                return LocalizedStringID.Battle_Consumable_VikingMercs_Name;
            case ConsumableType.TacticalAdvisor: 
                return LocalizedStringID.Battle_Consumable_TacticalAdvisor_Name;
            default: 
                return LocalizedStringID.None;
        }
    }

    public static LocalizedStringID ConsumableDescriptionStringID(this ConsumableType consumable)
    {
        // The mercenary test runs before the switch, so PictMercenaries and VikingMercenaries both
        // get the Saxon mercenary description. None has no case and falls to the default, giving
        // LocalizedStringID.None.
        if (consumable.IsMercenaries())
            return LocalizedStringID.Battle_Consumable_SaxonMercs_Description;

        switch (consumable)
        {
            case ConsumableType.FlamingArrows: 
                return LocalizedStringID.Battle_Consumable_FlamingArrows_Description;
            case ConsumableType.FieldBlacksmith: 
                return LocalizedStringID.Battle_Consumable_FieldBlacksmith_Description;
            case ConsumableType.TacticalAdvisor: 
                return LocalizedStringID.Battle_Consumable_TacticalAdvisor_Description;
            default: 
                return LocalizedStringID.None;
        }
    }

    /// <summary>
    /// Returns null for None and any unlisted value, so callers must check the result before
    /// loading a sprite by this name.
    /// </summary>
    public static string ConsumableBattleIconName(this ConsumableType consumable)
    {
        switch (consumable)
        {
            case ConsumableType.FlamingArrows:
                return "BA_consumables_flamearrows";
            case ConsumableType.FieldBlacksmith:
                return "BA_consumables_blacksmith";
            case ConsumableType.SaxonMercenaries:
                return "BA_consumables_saxonmercenaries";
            case ConsumableType.PictMercenaries:
                return "BA_consumables_pictmercenaries";
            case ConsumableType.VikingMercenaries:
                return "BA_consumables_vikingmercenaries";
            case ConsumableType.TacticalAdvisor:
                return "BA_consumables_tactician";
            default: 
                return null;
        }
    }

    /// <summary>
    /// Each name is the large icon name from ConsumableBattleIconName with "_small" appended; for
    /// example, BA_consumables_tactician becomes BA_consumables_tactician_small. The two switches
    /// cover the same six types and must be kept in step when a type is added.
    /// </summary>
    public static string ConsumableBattleSmallIconName(this ConsumableType consumable)
    {
        switch (consumable)
        {
            case ConsumableType.FlamingArrows:
                return "BA_consumables_flamearrows_small";
            case ConsumableType.FieldBlacksmith:
                return "BA_consumables_blacksmith_small";
            case ConsumableType.SaxonMercenaries:
                return "BA_consumables_saxonmercenaries_small";
            case ConsumableType.PictMercenaries:
                return "BA_consumables_pictmercenaries_small";
            case ConsumableType.VikingMercenaries:
                return "BA_consumables_vikingmercenaries_small";
            case ConsumableType.TacticalAdvisor:
                return "BA_consumables_tactician_small";
            default: 
                return null;
        }
    }
}
