/// <summary>
/// Gives the localized name and description string IDs shown for each broad equipment kind when
/// choosing an item to craft. Both methods are plain switches, and any kind outside the five listed
/// returns LocalizedStringID.None.
/// </summary>
public static class EquipmentTypeInfo
{
    /// <summary>
    /// Covers Weapon, Shield, Armour, RangeWeapon and Medal; the description lookup below lists the
    /// same five kinds.
    /// </summary>
    public static LocalizedStringID GetEquipmentTypeNameID(this EquipmentType equipmentType)
    {
        switch (equipmentType)
        {
            case EquipmentType.Weapon:
                return LocalizedStringID.Crafting_ChooseItem_Weapon;
            case EquipmentType.Shield:
                return LocalizedStringID.Crafting_ChooseItem_Shield;
            case EquipmentType.Armour:
                return LocalizedStringID.Crafting_ChooseItem_Armour;
            case EquipmentType.RangeWeapon:
                return LocalizedStringID.Crafting_ChooseItem_RangedWeapon;
            case EquipmentType.Medal:
                return LocalizedStringID.Crafting_ChooseItem_Medals;
        }

        return LocalizedStringID.None;
    }

    /// <summary>
    /// Medal has no separate description entry here and returns the same ID that
    /// GetEquipmentTypeNameID gives it.
    /// </summary>
    public static LocalizedStringID GetEquipmentTypeDescriptionID(this EquipmentType equipmentType)
    {
        switch (equipmentType)
        {
            case EquipmentType.Weapon:
                return LocalizedStringID.Crafting_ChooseItem_Weapon_Description;
            case EquipmentType.Shield:
                return LocalizedStringID.Crafting_ChooseItem_SheildWeapon_Description;
            case EquipmentType.Armour:
                return LocalizedStringID.Crafting_ChooseItem_ArmourWeapon_Description;
            case EquipmentType.RangeWeapon:
                return LocalizedStringID.Crafting_ChooseItem_RangedWeapon_Description;
            case EquipmentType.Medal:
                return LocalizedStringID.Crafting_ChooseItem_Medals;
        }

        return LocalizedStringID.None;
    }
}
