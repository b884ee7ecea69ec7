/// <summary>
/// Groupings of unit types and their names, portraits and training buildings.
/// </summary>
public static class UnitTypeInfo
{
    /// <summary>
    /// Artillery is exactly these three types; every other value, None and Count included, falls
    /// out of the switch to false. IsFootman and GetCellTypeFromUnitType both rely on this set, so
    /// a type added here also stops being a footman and is sent to the Workshop.
    /// </summary>
    public static bool IsArtillery(UnitType unitType)
    {
        switch (unitType)
        {
            case UnitType.Ballista:
            case UnitType.Mangonel:
            case UnitType.Trebuchet:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the three cavalry types return true. A type added here stops counting as a footman and,
    /// unless it is militia, is sent to the Stables by GetCellTypeFromUnitType before the switch
    /// there is reached.
    /// </summary>
    public static bool IsCavalry(UnitType unitType)
    {
        switch (unitType)
        {
            case UnitType.LightCavalry:
            case UnitType.MediumCavalry:
            case UnitType.KnightsCavalry:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Units that fight with missile weapons.
    /// </summary>
    public static bool IsRangedUnit(UnitType unitType)
    {
        switch (unitType)
        {
            // Hunters are both ranged and militia, so they are not footmen and still train at
            // Base. Poachers and PictHunters are ranged as well, though no building in
            // GetCellTypeFromUnitType trains them.
            case UnitType.Hunters:
            case UnitType.LongbowArchers:
            case UnitType.CompositeBowArchers:
            case UnitType.Crossbowmen:
            case UnitType.JavelinThrowers:
            case UnitType.Poachers:
            case UnitType.VikingArchers:
            case UnitType.VikingHunters:
            case UnitType.PictHunters:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Foot soldiers that fight in melee: neither cavalry, artillery nor ranged.
    /// </summary>
    public static bool IsFootman(UnitType unitType)
    {
        // Footman is the remainder: whatever is in none of the other three groups, less the None
        // and Count bounds. So Levies, the mercenaries, Marauders, Deserters, Plunderers,
        // VikingLords and the Pict lords and warriors all count, and a new type lands here unless
        // it is added to another group.
        return unitType != UnitType.None && unitType != UnitType.Count && !IsCavalry(unitType) && !IsArtillery(unitType) && !IsRangedUnit(unitType);
    }

    /// <summary>
    /// The castle's own troops, which gain no extra soldier row per rank.
    /// </summary>
    public static bool IsMilitia(UnitType unitType)
    {
        // GetCellTypeFromUnitType tests this before anything else, which is how Hunters resolve to
        // Base.
        return unitType == UnitType.Levies || unitType == UnitType.Hunters;
    }

    public static bool IsMercenaries(UnitType unitType)
    {
        // None of the three has a description, so IsUserUnit is false for them, and
        // GetNameLocalizedStringID gives them one shared name.
        return unitType == UnitType.SaxonMercenaries || unitType == UnitType.PictMercenaries || unitType == UnitType.VikingMercenaries;
    }

    public static bool IsVikings(UnitType unitType)
    {
        switch (unitType)
        {
            // VikingMercenaries counts as a Viking here, but GetCellTypeFromUnitType excludes it
            // through IsMercenaries, so only the other five reach the VikingBarracks.
            case UnitType.VikingMercenaries:
            case UnitType.VikingAxemen:
            case UnitType.VikingSwordsmen:
            case UnitType.VikingArchers:
            case UnitType.VikingHunters:
            case UnitType.VikingLords:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Types a player can own: not mercenaries, bandits or Picts.
    /// </summary>
    public static bool IsUserUnit(UnitType unitType)
    {
        // Ownership is read off the description table: a type is a user unit exactly when
        // GetDescriptionLocalizedStringID has a case for it, so adding or removing a description
        // there changes this answer too. None and Count give false.
        return GetDescriptionLocalizedStringID(unitType) != LocalizedStringID.None;
    }

    /// <summary>
    /// The realm building that trains the type; militia come from the castle (Base). Other types
    /// give GridCellType.None.
    /// </summary>
    public static GridCellType GetCellTypeFromUnitType(UnitType unitType)
    {
        if (IsMilitia(unitType))
            return GridCellType.Base;
        if (IsArtillery(unitType))
            return GridCellType.Workshop;
        if (IsCavalry(unitType))
            return GridCellType.Stables;
        // Types are listed by name here rather than by IsRangedUnit or IsFootman, since those
        // groups also hold types such as Poachers or Marauders that must fall through to None.
        switch (unitType)
        {
            case UnitType.Swordsmen:
            case UnitType.Macemen:
            case UnitType.Axemen:
            case UnitType.Spearmen:
                return GridCellType.Barracks;
            case UnitType.LongswordKnights:
            case UnitType.GreatswordKnights:
            case UnitType.GreataxeKnights:
                return GridCellType.KnightsQuarters;
            case UnitType.LongbowArchers:
            case UnitType.CompositeBowArchers:
            case UnitType.Crossbowmen:
            case UnitType.JavelinThrowers:
                return GridCellType.ArcheryRange;
        }
        // Only Vikings other than the mercenaries get the VikingBarracks. Example: VikingArchers
        // is ranged but is not among the ArcheryRange cases, so it arrives here and gets
        // VikingBarracks; Poachers, Marauders and PictWarriors arrive here too and get None.
        return IsVikings(unitType) && !IsMercenaries(unitType) ? GridCellType.VikingBarracks : GridCellType.None;
    }

    /// <summary>
    /// The three mercenary kinds share one name. None and Count give UnitNone_Name.
    /// </summary>
    public static LocalizedStringID GetNameLocalizedStringID(UnitType unitType)
    {
        switch (unitType)
        {
            case UnitType.Levies: return LocalizedStringID.PeasantLevies_Name;
            case UnitType.Hunters: return LocalizedStringID.Hunters_Name;
            case UnitType.SaxonMercenaries: return LocalizedStringID.Mercenaries_Name;
            case UnitType.PictMercenaries: return LocalizedStringID.Mercenaries_Name;
            case UnitType.VikingMercenaries: return LocalizedStringID.Mercenaries_Name;
            case UnitType.Swordsmen: return LocalizedStringID.Swordsmen_Name;
            case UnitType.Macemen: return LocalizedStringID.Macemen_Name;
            case UnitType.Axemen: return LocalizedStringID.Axemen_Name;
            case UnitType.Spearmen: return LocalizedStringID.Spearmen_Name;
            case UnitType.LongswordKnights: return LocalizedStringID.LongswordKnights_Name;
            case UnitType.GreatswordKnights: return LocalizedStringID.GreatswordKnights_Name;
            case UnitType.GreataxeKnights: return LocalizedStringID.GreataxeKnights_Name;
            case UnitType.LightCavalry: return LocalizedStringID.LightCavalry_Name;
            case UnitType.MediumCavalry: return LocalizedStringID.MediumCavalry_Name;
            // The case returns KnightCavalry_Name, without the s of the enum member's name.
            case UnitType.KnightsCavalry: return LocalizedStringID.KnightCavalry_Name;
            case UnitType.LongbowArchers: return LocalizedStringID.LongbowArchers_Name;
            case UnitType.CompositeBowArchers: return LocalizedStringID.CompositeBowArchers_Name;
            case UnitType.Crossbowmen: return LocalizedStringID.Crossbowmen_Name;
            case UnitType.JavelinThrowers: return LocalizedStringID.JavelinThrowers_Name;
            case UnitType.Ballista: return LocalizedStringID.Ballista_Name;
            case UnitType.Mangonel: return LocalizedStringID.Mangonel_Name;
            case UnitType.Trebuchet: return LocalizedStringID.Trebuchet_Name;
            case UnitType.Marauders: return LocalizedStringID.Marauders_Name;
            case UnitType.Poachers: return LocalizedStringID.Poachers_Name;
            case UnitType.Deserters: return LocalizedStringID.Deserters_Name;
            case UnitType.Plunderers: return LocalizedStringID.Plunderers_Name;
            case UnitType.VikingAxemen: return LocalizedStringID.VikingAxemen_Name;
            case UnitType.VikingSwordsmen: return LocalizedStringID.VikingSwordsmen_Name;
            case UnitType.VikingArchers: return LocalizedStringID.VikingArchers_Name;
            case UnitType.VikingHunters: return LocalizedStringID.VikingHunters_Name;
            case UnitType.VikingLords: return LocalizedStringID.VikingLords_Name;
            case UnitType.PictHunters: return LocalizedStringID.PictHunters_Name;
            case UnitType.PictLords: return LocalizedStringID.PictLords_Name;
            case UnitType.PictWarriors: return LocalizedStringID.PictWarriors_Name;
        }
        return LocalizedStringID.UnitNone_Name;
    }

    /// <summary>
    /// Only the types a player can own have a description; the rest give LocalizedStringID.None.
    /// </summary>
    public static LocalizedStringID GetDescriptionLocalizedStringID(UnitType unitType)
    {
        // Each case here also makes IsUserUnit true for its type; VikingMercenaries is the one
        // Viking without a case.
        switch (unitType)
        {
            case UnitType.Levies: return LocalizedStringID.UnitCustomise_Description_Levies;
            case UnitType.Hunters: return LocalizedStringID.UnitCustomise_Description_Hunter;
            case UnitType.Swordsmen: return LocalizedStringID.UnitCustomise_Description_Swordsmen;
            case UnitType.Axemen: return LocalizedStringID.UnitCustomise_Description_Axemen;
            case UnitType.Macemen: return LocalizedStringID.UnitCustomise_Description_Macemen;
            case UnitType.Spearmen: return LocalizedStringID.UnitCustomise_Description_Spearmen;
            case UnitType.LongswordKnights: return LocalizedStringID.UnitCustomise_Description_LongswordKnights;
            case UnitType.GreatswordKnights: return LocalizedStringID.UnitCustomise_Description_GreatswordKnights;
            case UnitType.GreataxeKnights: return LocalizedStringID.UnitCustomise_Description_GreataxeKnights;
            case UnitType.LightCavalry: return LocalizedStringID.UnitCustomise_Description_LightCavalry;
            case UnitType.MediumCavalry: return LocalizedStringID.UnitCustomise_Description_MediumCavalry;
            case UnitType.KnightsCavalry: return LocalizedStringID.UnitCustomise_Description_KnightsCavalry;
            case UnitType.LongbowArchers: return LocalizedStringID.UnitCustomise_Description_LongbowArchers;
            case UnitType.CompositeBowArchers: return LocalizedStringID.UnitCustomise_Description_CompositeBowArchers;
            case UnitType.Crossbowmen: return LocalizedStringID.UnitCustomise_Description_Crossbowmen;
            case UnitType.JavelinThrowers: return LocalizedStringID.UnitCustomise_Description_JavelinThrowers;
            case UnitType.Ballista: return LocalizedStringID.UnitCustomise_Description_Ballista;
            case UnitType.Mangonel: return LocalizedStringID.UnitCustomise_Description_Mangonel;
            case UnitType.Trebuchet: return LocalizedStringID.UnitCustomise_Description_Trebuchet;
            case UnitType.VikingAxemen: return LocalizedStringID.UnitCustomise_Description_VikingAxemen;
            case UnitType.VikingSwordsmen: return LocalizedStringID.UnitCustomise_Description_VikingSwordsmen;
            case UnitType.VikingArchers: return LocalizedStringID.UnitCustomise_Description_VikingArchers;
            case UnitType.VikingHunters: return LocalizedStringID.UnitCustomise_Description_VikingHunters;
            case UnitType.VikingLords: return LocalizedStringID.UnitCustomise_Description_VikingLords;
        }
        // Reached by the mercenaries, the bandit and Pict types, None and Count.
        return LocalizedStringID.None;
    }

    /// <summary>
    /// Realm portraits are named "RE_portrait_" and the type in lower case, with "_large" for the
    /// large version.
    /// </summary>
    public static string GetPortraitSpriteName(UnitType unitType, bool large = false)
    {
        // The enum member's name is used as written, lower-cased with the invariant culture.
        // Example: LightCavalry with large set gives "RE_portrait_lightcavalry_large". Renaming a
        // UnitType member therefore changes the sprite name looked up.
        return "RE_portrait_" + unitType.ToString().ToLowerInvariant() + (large ? "_large" : string.Empty);
    }

    public static string GetSmallPortraitSpriteName(UnitType unitType)
    {
        // Always built on the normal portrait, never the large one: Swordsmen gives
        // "RE_portrait_swordsmen_small".
        return GetPortraitSpriteName(unitType) + "_small";
    }

    public static string GetArtilleryButtonSpriteName(UnitType unitType)
    {
        // Nothing checks that the type is artillery, so any type yields a name; Trebuchet gives
        // "BA_button_trebuchet".
        return "BA_button_" + unitType.ToString().ToLowerInvariant();
    }
}
