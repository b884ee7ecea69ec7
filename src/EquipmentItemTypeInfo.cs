/// <summary>
/// Classifies crafting equipment items by their crafting category, their section index inside that
/// category, their medal name and effect strings, and whether they are medals. It also supplies
/// sprite names for items, for broad equipment kinds and for the bracelet. The methods are
/// independent switches with no shared state. The category and section lookups work as a pair: the
/// category picks Troopsequipments or Medals, and the section index places the item within it. For
/// example, T2SuperiorShield gives Troopsequipments and section 1, while StEustaceMedal gives
/// Medals and section 2.
/// </summary>
public static class EquipmentItemTypeInfo
{
	/// <summary>
	/// All four tiers, T0 to T3, of armour, shield, weapon and range weapon share one category, so
	/// the tier never affects the result. The four medals go to Medals, and anything else gets
	/// None.
	/// </summary>
	public static CraftingItemType GetEquipmentCraftItemType (this EquipmentItemType equipmentType)
	{
		switch (equipmentType)
		{
			case EquipmentItemType.T0SuperiorArmour:
			case EquipmentItemType.T1SuperiorArmour:
			case EquipmentItemType.T2SuperiorArmour:
			case EquipmentItemType.T3SuperiorArmour:
				// Drop through
			case EquipmentItemType.T0SuperiorShield:
			case EquipmentItemType.T1SuperiorShield:
			case EquipmentItemType.T2SuperiorShield:
			case EquipmentItemType.T3SuperiorShield:
				// Drop through
			case EquipmentItemType.T0SuperiorWeapon:
			case EquipmentItemType.T1SuperiorWeapon:
			case EquipmentItemType.T2SuperiorWeapon:
			case EquipmentItemType.T3SuperiorWeapon:
			case EquipmentItemType.T0SuperiorRangeWeapon:
			case EquipmentItemType.T1SuperiorRangeWeapon:
			case EquipmentItemType.T2SuperiorRangeWeapon:
			case EquipmentItemType.T3SuperiorRangeWeapon:
				return CraftingItemType.Troopsequipments;
			case EquipmentItemType.StDavidMedal:
			case EquipmentItemType.StGeorgeMedal:
			case EquipmentItemType.StAndrewMedal:
			case EquipmentItemType.StEustaceMedal:
				return CraftingItemType.Medals;
		}

		return CraftingItemType.None;
	}

	/// <summary>
	/// Troop equipment sections are weapon 0, shield 1, armour 2 and range weapon 3, whatever the
	/// tier. Medal sections follow alphabetical saint order: Andrew 0, David 1, Eustace 2, George
	/// 3. Indices repeat across the two categories, so the result only means something together
	/// with GetEquipmentCraftItemType.
	/// </summary>
	public static int GetEquipmentCraftSectionIndex (this EquipmentItemType equipmentType)
	{
		switch (equipmentType)
		{
			case EquipmentItemType.T0SuperiorWeapon:
			case EquipmentItemType.T1SuperiorWeapon:
			case EquipmentItemType.T2SuperiorWeapon:
			case EquipmentItemType.T3SuperiorWeapon:
				return 0;
			case EquipmentItemType.T0SuperiorShield:
			case EquipmentItemType.T1SuperiorShield:
			case EquipmentItemType.T2SuperiorShield:
			case EquipmentItemType.T3SuperiorShield:
				return 1;
			case EquipmentItemType.T0SuperiorArmour:
			case EquipmentItemType.T1SuperiorArmour:
			case EquipmentItemType.T2SuperiorArmour:
			case EquipmentItemType.T3SuperiorArmour:
				return 2;
			case EquipmentItemType.T0SuperiorRangeWeapon:
			case EquipmentItemType.T1SuperiorRangeWeapon:
			case EquipmentItemType.T2SuperiorRangeWeapon:
			case EquipmentItemType.T3SuperiorRangeWeapon:
				return 3;
			case EquipmentItemType.StAndrewMedal:
				return 0;
			case EquipmentItemType.StDavidMedal:
				return 1;
			case EquipmentItemType.StEustaceMedal:
				return 2;
			case EquipmentItemType.StGeorgeMedal:
				return 3;
		}

		// Unlisted types also give 0, the same as weapons and StAndrewMedal, so a 0 alone doesn't
		// show that the type was recognised.
		return 0;
	}

    /// <summary>
    /// Covers only the four medals; any other item, troop equipment included, gets
    /// LocalizedStringID.None.
    /// </summary>
    public static LocalizedStringID GetMedalNameID(this EquipmentItemType medalType)
    {
        switch (medalType)
        {
            case EquipmentItemType.StAndrewMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StAndrewMedal;
            case EquipmentItemType.StGeorgeMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StGeorgeMedal;
            case EquipmentItemType.StDavidMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StDavidMedal;
            case EquipmentItemType.StEustaceMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StEustaceMedal;
        }
        return LocalizedStringID.None;
    }

    /// <summary>
    /// Maps the same four medals as GetMedalNameID, this time to their effect strings; non-medals
    /// give LocalizedStringID.None.
    /// </summary>
    public static LocalizedStringID GetMedalDescriptionID(this EquipmentItemType medalType)
    {
        switch (medalType)
        {
            case EquipmentItemType.StAndrewMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StAndrewMedal_Effect;
            case EquipmentItemType.StGeorgeMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StGeorgeMedal_Effect;
            case EquipmentItemType.StDavidMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StDavidMedal_Effect;
            case EquipmentItemType.StEustaceMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StEustaceMedal_Effect;
        }
        return LocalizedStringID.None;
    }
    
    /// <summary>
    /// Tests the same four medals that GetEquipmentCraftItemType maps to Medals, so the two methods
    /// agree on which items are medals.
    /// </summary>
    public static bool IsMedal (this EquipmentItemType itemType)
    {
        switch (itemType)
        {
            case EquipmentItemType.StDavidMedal:
            case EquipmentItemType.StGeorgeMedal:
            case EquipmentItemType.StAndrewMedal:
            case EquipmentItemType.StEustaceMedal:
                return true;
        }
        return false;
    }

	/// <summary>
	/// Takes the broad EquipmentType rather than an item and answers with the silver sprite for
	/// each kind. These are the same names the tier-3 items get in GetEquipmentItemSpriteName.
	/// Medal and any other kind give null.
	/// </summary>
	public static string GetEquipmentSpriteName (this EquipmentType equipmentType)
	{
		switch (equipmentType)
		{
			case EquipmentType.Weapon:
				return "RE_crafting_sword_silver";
			case EquipmentType.Armour:
				return "RE_crafting_breastplate_silver";
			case EquipmentType.Shield:
				return "RE_crafting_kiteshield_silver";
			case EquipmentType.RangeWeapon:
				return "RE_crafting_arrows_silver";
			default: return null;
		}
	}

	/// <summary>
	/// This is not an extension method, so it is called on the class. Tiers map to materials as T1
	/// iron, T2 steel and T3 silver. T0 items have no case and, like any unlisted type, give null.
	/// </summary>
	public static string GetEquipmentItemSpriteName (EquipmentItemType type)
	{
		switch (type)
		{
			case EquipmentItemType.T1SuperiorArmour: return "RE_crafting_breastplate_iron";
			case EquipmentItemType.T2SuperiorArmour: return "RE_crafting_breastplate_steel";
			case EquipmentItemType.T3SuperiorArmour: return "RE_crafting_breastplate_silver";

			case EquipmentItemType.T1SuperiorShield: return "RE_crafting_kiteshield_iron";
			case EquipmentItemType.T2SuperiorShield: return "RE_crafting_kiteshield_steel";
			case EquipmentItemType.T3SuperiorShield: return "RE_crafting_kiteshield_silver";

			case EquipmentItemType.T1SuperiorWeapon: return "RE_crafting_sword_iron";
			case EquipmentItemType.T2SuperiorWeapon: return "RE_crafting_sword_steel";
			case EquipmentItemType.T3SuperiorWeapon: return "RE_crafting_sword_silver";

			case EquipmentItemType.T1SuperiorRangeWeapon: return "RE_crafting_arrows_iron";
			case EquipmentItemType.T2SuperiorRangeWeapon: return "RE_crafting_arrows_steel";
			case EquipmentItemType.T3SuperiorRangeWeapon: return "RE_crafting_arrows_silver";

			case EquipmentItemType.StDavidMedal: return "RE_crafting_medal_david";
			case EquipmentItemType.StGeorgeMedal: return "RE_crafting_medal_george";
			case EquipmentItemType.StAndrewMedal: return "RE_crafting_medal_andrew";
			case EquipmentItemType.StEustaceMedal: return "RE_crafting_medal_eustace";
			default: return null;
		}
	}

    /// <summary>
    /// Returns a fixed sprite name and takes no input. The portrait variant below differs only by
    /// its "_portrait" suffix.
    /// </summary>
    public static string GetCraftingBraceletSpriteName()
    {
        return "RE_crafting_bracelet";
    }

    public static string GetCraftingBraceletPortraitSpriteName()
    {
        return "RE_crafting_bracelet_portrait";
    }
}
