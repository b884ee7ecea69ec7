/*
 * Builds the player-facing text for gated content on the client: a title, header, description and
 * bullet-point keys for an unlock, plus the text telling the player how to unlock something still
 * locked. GetUnlockDetails bundles four private lookups into one GatedContentUnlockDetails, while
 * UnlockRequirementsText and FirstMasterUnlock walk the honor level reward table in the realm's
 * battle system settings. All localized text comes from the language manager, reached through the
 * base's realm state cast to ClientRealmState, so every member needs a client realm state. At
 * construction, the realm state's active unlock content type is removed from the base's
 * last-unlocked collection.
 */
using System;
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// Client-side subclass of GatedContent that adds localized unlock text. Nearly all members
    /// read realm data through the ClientRealmState cast, so the realm state given to either
    /// constructor must be a ClientRealmState or the first access throws InvalidCastException.
    /// </summary>
    public class ClientGatedContent : GatedContent
    {
        /// <summary>
        /// Builds from a realm state alone, then runs Initialise after the base constructor has
        /// finished, so Initialise sees whatever the base left in m_lastUnlocked.
        /// </summary>
        public ClientGatedContent(RealmState realmState) : base(realmState)
        {
            Initialise();
        }

        /// <summary>
        /// Builds from a reader and a realm state. Initialise runs only after the base constructor
        /// has used the reader, so anything the base set up from it is already in m_lastUnlocked
        /// when the active unlock type is removed.
        /// </summary>
        public ClientGatedContent(TextReader reader, RealmState realmState) : base(reader, realmState)
        {
            Initialise();
        }

        /// <summary>
        /// Finds the first content reward whose enum name begins with "Master". Reward levels are
        /// scanned in array order, then rewards within each level, so the lowest honor level
        /// holding such a reward wins. If none is found, or the table is empty, the result is
        /// Slums.
        /// </summary>
        public GatedContentType FirstMasterUnlock
        {
            get
            {
                // HonorLevelRewards is indexed by position, and position is what
                // UnlockRequirementsText turns into a displayed level. The same ordering makes the
                // earliest match here the first master unlock.
                foreach (var rewardLevel in ClientRealmState.BattleSystemSettings.HonorLevelRewards)
                {
                    // Null levels and levels with no reward list are skipped rather than treated
                    // as an end marker, so gaps in the table do not stop the search.
                    if (rewardLevel == null || rewardLevel.ContentRewards == null)
                    {
                        continue;
                    }

                    foreach (var reward in rewardLevel.ContentRewards)
                    {
                        // This is a text test on the enum member name. It matches every
                        // Master-prefixed member, including Masters itself. A value with no named
                        // member formats as digits and never matches.
                        if (reward.ToString().StartsWith("Master"))
                        {
                            return reward;
                        }
                    }
                }

                // Slums is the fallback when no level lists a master reward. Callers cannot tell
                // this case apart from a real Slums reward.
                return GatedContentType.Slums;
            }
        }

        /// <summary>
        /// Gathers everything an unlock popup needs for one content type. Each part is looked up
        /// separately, and any of them may come back as an empty string or empty array for types
        /// that have no text of that kind.
        /// </summary>
        public GatedContentUnlockDetails GetUnlockDetails(GatedContentType contentType)
        {
            // Arguments run left to right: title, header, description, bullet points. Only the
            // description can read live lord data, namely the last honor level gold award for
            // GoldReward.
            return new GatedContentUnlockDetails(UnlockedTitle(contentType), UnlockedHeader(contentType), UnlockedDescription(contentType), UnlockedBulletPoints(contentType));  
        }

        /// <summary>
        /// Returns the localized sentence telling the player how to unlock a content type. A few
        /// types have fixed wording. The rest are looked up in the honor reward table and report
        /// their one-based honor level. An empty string is returned when neither path applies.
        /// </summary>
        public override string UnlockRequirementsText(GatedContentType contentType)
        {
            // These cases return before the table scan, so their text never depends on where, or
            // whether, they appear in HonorLevelRewards.
            switch (contentType)
            {
                case GatedContentType.Masters:
                    // FirstMasterUnlockLevel is zero-based like the array index used below, so one
                    // is added. For example, a stored level of 4 is shown as honor level 5.
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Requirement_Honour), FirstMasterUnlockLevel + 1);

                case GatedContentType.Region2Renown:
                    // This objective text takes no format argument and is returned as localized.
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Watchtower_Objective_WinMission);

                case GatedContentType.Region3Renown:
                    // Region3Renown and Region6Renown share the same localized format and differ
                    // only in the fixed value formatted into it: 18 here and 12 below.
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Watchtower_Objective_DuelRank), 18);

                case GatedContentType.Region4Renown:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Watchtower_Objective_BattleQuest);

                case GatedContentType.Region5Renown:
                    // The fixed value 7 is formatted into the masters objective text.
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Watchtower_Objective_Masters), 7);

                case GatedContentType.Region6Renown:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Watchtower_Objective_DuelRank), 12);
            }

            // Fallback for every other content type: scan each honor level's rewards for an exact
            // match with the requested type.
            foreach (var rewardLevel in ClientRealmState.BattleSystemSettings.HonorLevelRewards)
            {
                // Null entries are skipped here just as in FirstMasterUnlock, so both scans agree
                // on which levels count.
                if (rewardLevel == null || rewardLevel.ContentRewards == null)
                {
                    continue;
                }

                foreach (var reward in rewardLevel.ContentRewards)
                {
                    if (reward == contentType)
                    {
                        // Array.IndexOf finds the position of the matching level object, and
                        // adding one turns it into the displayed level. For example, a match in
                        // the element at index 2 formats as "3". If the same level object appears
                        // at more than one position, IndexOf returns its first position.
                        return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Requirement_Honour), Array.IndexOf(ClientRealmState.BattleSystemSettings.HonorLevelRewards, rewardLevel) + 1);
                    }
                }
            }

            // Reached when the type is neither special-cased nor listed in any honor level.
            // Callers get an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// Returns localization key names, not localized text, unlike the title, header and
        /// description built alongside it. Only the buildings and regions listed here have bullets.
        /// Every other type gets a new empty array, never null.
        /// </summary>
        private static string[] UnlockedBulletPoints(GatedContentType contentType)
        {
            switch (contentType)
            {
                // Buildings
                case GatedContentType.ArcheryRange:
                    // The number of keys is the number of bullet points: four for this building,
                    // three or five for others, and as few as one for the later regions.
                    return new[] { "Unlock_Description_ArcheryRange_Unit1", "Unlock_Description_ArcheryRange_Unit2", "Unlock_Description_ArcheryRange_Unit3", "Unlock_Description_ArcheryRange_Unit4", };

                case GatedContentType.Stable:
                    return new[] { "Unlock_Description_Stable_Unit1", "Unlock_Description_Stable_Unit2", "Unlock_Description_Stable_Unit3"};

                case GatedContentType.Workshop:
                    return new[] { "Unlock_Description_Workshop_Unit1", "Unlock_Description_Workshop_Unit2", "Unlock_Description_Workshop_Unit3" };

                case GatedContentType.KnightsManor:
                    return new[] { "Unlock_Description_KnightsManor_Unit1", "Unlock_Description_KnightsManor_Unit2", "Unlock_Description_KnightsManor_Unit3" };

                case GatedContentType.VikingBarracks:
                    return new[] { "Unlock_Description_VikingBarracks_Unit1", "Unlock_Description_VikingBarracks_Unit2", "Unlock_Description_VikingBarracks_Unit3", "Unlock_Description_VikingBarracks_Unit4", "Unlock_Description_VikingBarracks_Unit5"};

                case GatedContentType.RegionUnlock2:
                    return new[] { "Unlock_Description_Region2_Benefit1", "Unlock_Description_Region2_Benefit2", "Unlock_Description_Region2_Benefit3" };

                case GatedContentType.RegionUnlock3:
                    return new[] { "Unlock_Description_Region3_Benefit1", "Unlock_Description_Region3_Benefit2" };

                case GatedContentType.RegionUnlock4:
                    return new[] { "Unlock_Description_Region4_Benefit1" };

                case GatedContentType.RegionUnlock5:
                    return new[] { "Unlock_Description_Region5_Benefit1" };

                // The empty array lets callers loop over the result without a null check.
                default:
                    return new string[] { };

            }
        }

        /// <summary>
        /// Thin wrapper kept in line with UnlockedTitle and UnlockedDescription so that
        /// GetUnlockDetails reads uniformly. All the logic is in GetHeaderLabel.
        /// </summary>
        private string UnlockedHeader(GatedContentType contentType)
        {
            return GetHeaderLabel(contentType);
        }

        /// <summary>
        /// Thin wrapper over GetDescriptionLabel, which holds the switch and the special formatting
        /// for gold and masters.
        /// </summary>
        private string UnlockedDescription(GatedContentType contentType)
        {
            return GetDescriptionLabel(contentType);
        }

        /// <summary>
        /// Picks a category title for the unlock, such as new building, new region, unit slot,
        /// portrait item, coat-of-arms item or master. Many content types share one title, and the
        /// specific name comes from the header instead.
        /// </summary>
        private string UnlockedTitle(GatedContentType contentType)
        {
            // Stays None for any type not matched below, including the renown, KingsPath and
            // RateUs group, and None is then passed to the language manager unchanged.
            LocalizedStringID labelID = LocalizedStringID.None;

            switch (contentType)
            {
                case GatedContentType.Slums:
                case GatedContentType.Mansions:
                case GatedContentType.Tavern:
                case GatedContentType.ArcheryRange:
                case GatedContentType.Market:
                case GatedContentType.Stable:
                case GatedContentType.Harbour:
                case GatedContentType.Workshop:
                case GatedContentType.SheepFarm:
                case GatedContentType.KnightsManor:
                case GatedContentType.CattleFarm:
                case GatedContentType.VikingBarracks:
                case GatedContentType.Castle:
                    // All building-type unlocks share this one title. Their individual names come
                    // from GetHeaderLabel.
                    labelID = LocalizedStringID.Unlock_Title_NewBuilding;
                    break;
                case GatedContentType.Missions:
                case GatedContentType.BattleQuests:
                case GatedContentType.Dueling:
                case GatedContentType.VikingOutpost:
                    // Missions, battle quests, dueling and outposts share the army setup title.
                    // Crafting, CrestSetup and Masters further down reuse the same ID.
                    labelID = LocalizedStringID.Unlock_Title_ArmySetup;
                    break;
                case GatedContentType.RegionUnlock2:
                case GatedContentType.RegionUnlock3:
                case GatedContentType.RegionUnlock4:
                case GatedContentType.RegionUnlock5:
                case GatedContentType.RegionUnlock6:
                    labelID = LocalizedStringID.Unlock_Title_NewRegion;
                    break;
                case GatedContentType.ArmySlot6:
                case GatedContentType.ArmySlot7:
                case GatedContentType.ArmySlot8:
                case GatedContentType.ArmySlot9:
                    labelID = LocalizedStringID.Unlock_Title_UnitSlot;
                    break;
                case GatedContentType.SkullCap:
                case GatedContentType.PortraitFaceMale08:
                case GatedContentType.PortraitFaceMale09:
                case GatedContentType.PortraitFaceFemale12:
                case GatedContentType.PortraitFaceFemale13:
                case GatedContentType.PortraitHelmetMale04:
                case GatedContentType.PortraitHelmetMale05:
                case GatedContentType.PortraitHelmetMale07:
                case GatedContentType.PortraitClothesMale03:
                case GatedContentType.PortraitClothesMale06:
                case GatedContentType.PortraitClothesMale12:
                case GatedContentType.PortraitHatFemale01:
                case GatedContentType.PortraitHatFemale05:
                case GatedContentType.PortraitHatFemale07:
                case GatedContentType.PortraitClothesFemale11:
                case GatedContentType.PortraitClothesFemale12:
                case GatedContentType.PortraitClothesFemale18:
                    labelID = LocalizedStringID.Unlock_Title_PortraitItem;
                    break;
                case GatedContentType.AcornCrest01:
                case GatedContentType.KeysCrest25:
                case GatedContentType.ArrowsCrest03:
                case GatedContentType.SwanCrest34:
                case GatedContentType.CrowCrest18:
                case GatedContentType.MacesCrest28:
                case GatedContentType.StagCrest31:
                case GatedContentType.AxesCrest04:
                case GatedContentType.CrestColor04:
                case GatedContentType.CrestColor07:
                case GatedContentType.CrestColor08:
                case GatedContentType.BearStandingCrest06:
                case GatedContentType.BeaverCrest08:
                case GatedContentType.CastleCrest11:
                case GatedContentType.CrossedSwordsCrest17:
                case GatedContentType.KeyCrest24:
                case GatedContentType.RoseCrest29:
                case GatedContentType.WolfStandingCrest36:
                case GatedContentType.DragonStandingCrest20:
                case GatedContentType.WolfhoundCrest38:
                case GatedContentType.HedgehogCrest39:
                case GatedContentType.HelmetCrest40:
                case GatedContentType.FoxCrest41:
                case GatedContentType.SpiderCrest42:
                case GatedContentType.OwlCrest43:
                case GatedContentType.GauntletCrest44:
                case GatedContentType.ChaliceCrest45:
                case GatedContentType.TowerCrest46:
                case GatedContentType.ScorpionCrest47:
                case GatedContentType.SkullCrest48:
                case GatedContentType.BoatCrest49:
                case GatedContentType.OctopusCrest50:
                case GatedContentType.BatCrest51:
                case GatedContentType.UnicornCrest52:
                case GatedContentType.GriffinCrest53:
                case GatedContentType.LightningCrest54:
                case GatedContentType.BeeCrest55:
                case GatedContentType.CurseCrest56:
                case GatedContentType.OverwolfCrest57:
                case GatedContentType.BrileDexCrest58:
                    labelID = LocalizedStringID.Unlock_Title_CoatOfArmsItem;
                    break;
                case GatedContentType.MasterOverseer:
                case GatedContentType.MasterPriest:
                case GatedContentType.MasterSeaCaptain:
                case GatedContentType.MasterRecruitingSergeant:
                case GatedContentType.MasterSurveyor:
                case GatedContentType.MasterFrenchCarpenter:
                case GatedContentType.MasterFerryman:
                case GatedContentType.MasterBrewer:
                case GatedContentType.MasterPictWarchief:
                case GatedContentType.MasterGambler:
                case GatedContentType.MasterKnightInstructor:
                case GatedContentType.MasterIrrigator:
                case GatedContentType.MasterBishop:
                case GatedContentType.MasterHunter:
                case GatedContentType.MasterShepherd:
                    labelID = LocalizedStringID.Unlock_Title_MasterUnlocked;
                    break;
                case GatedContentType.Crafting:
                    labelID = LocalizedStringID.Unlock_Title_ArmySetup;
                    break;
                case GatedContentType.CrestSetup:
                    labelID = LocalizedStringID.Unlock_Title_ArmySetup;
                    break;
                case GatedContentType.Cathedral:
                    // Cathedral takes its title from the saint protector prize text rather than
                    // from an Unlock_Title ID.
                    labelID = LocalizedStringID.SaintProtectorPrize_Title;
                    break;
                case GatedContentType.Tracking:
                    // Tracking uses its header ID as its title, so the title and header lookups
                    // pass the same ID to the language manager.
                    labelID = LocalizedStringID.Unlock_Header_Tracking;
                    break;
                case GatedContentType.GoldReward:
                    labelID = LocalizedStringID.Unlock_Title_Gold;
                    break;
                case GatedContentType.Masters:
                    labelID = LocalizedStringID.Unlock_Title_ArmySetup;
                    break;
                case GatedContentType.Region2Renown:
                case GatedContentType.Region3Renown:
                case GatedContentType.Region4Renown:
                case GatedContentType.Region5Renown:
                case GatedContentType.Region6Renown:
                // This group deliberately assigns nothing, leaving labelID as None, matching how
                // GetHeaderLabel and GetDescriptionLabel treat the same types.
                case GatedContentType.KingsPath:
                case GatedContentType.RateUs:
                    break;
            }

            // A single exit point: every branch only chooses an ID, and the lookup happens once
            // here.
            return LanguageManager.GetLocalizedString(labelID);
        }

        /// <summary>
        /// Returns the specific name shown under the title. Most types map to a LocalizedStringID,
        /// some are looked up by a raw key string, and masters are named through MasterHelpers.
        /// Types without a header return an empty string without calling the language manager.
        /// </summary>
        private string GetHeaderLabel(GatedContentType contentType)
        {
            switch (contentType)
            {
                case GatedContentType.Slums:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Slums);

                case GatedContentType.Mansions:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Mansions);

                case GatedContentType.Tavern:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Tavern);

                case GatedContentType.ArcheryRange:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_ArcheryRange);

                case GatedContentType.Market:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Market);

                case GatedContentType.Stable:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Stable);

                case GatedContentType.Harbour:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Harbour);

                case GatedContentType.Workshop:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Workshop);

                case GatedContentType.SheepFarm:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_SheepFarm);
                
                case GatedContentType.KnightsManor:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_KnightsManor);

                case GatedContentType.VikingBarracks:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_VikingBarracks);

                case GatedContentType.CattleFarm:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_CattleFarm);

                case GatedContentType.BattleQuests:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_BattleQuests);

                case GatedContentType.Missions:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Missions);

                case GatedContentType.RegionUnlock2:
                    // Region unlocks reuse the region name strings rather than separate unlock
                    // headers, so renaming a region changes this header as well.
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Region2_Name);

                case GatedContentType.RegionUnlock3:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Region3_Name);

                case GatedContentType.RegionUnlock4:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Region4_Name);

                case GatedContentType.RegionUnlock5:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Region5_Name);

                case GatedContentType.RegionUnlock6:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Region6_Name);

                case GatedContentType.Dueling:
                    // Dueling's header comes from a raid string ID, and its description below does
                    // too.
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Raid);

                case GatedContentType.VikingOutpost:
                    // The outpost header reuses the outpost screen title rather than an
                    // Unlock_Header ID.
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Title);
                    
                case GatedContentType.Castle:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Castle);

                case GatedContentType.ArmySlot6:
                case GatedContentType.ArmySlot7:
                case GatedContentType.ArmySlot8:
                case GatedContentType.ArmySlot9:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_UnitSlot);

                case GatedContentType.PortraitFaceMale08:
                    // The portrait items and most crests below look up a raw key string through
                    // the string overload of GetLocalizedString instead of a LocalizedStringID.
                    // These key texts must match entries in the language data exactly.
                    return LanguageManager.GetLocalizedString("Portrait_Face_Male_08");

                case GatedContentType.PortraitFaceMale09:
                    return LanguageManager.GetLocalizedString("Portrait_Face_Male_09");

                case GatedContentType.PortraitFaceFemale12:
                    return LanguageManager.GetLocalizedString("Portrait_Face_Female_12");

                case GatedContentType.PortraitFaceFemale13:
                    return LanguageManager.GetLocalizedString("Portrait_Face_Female_13");

                case GatedContentType.PortraitHelmetMale04:
                    return LanguageManager.GetLocalizedString("Portrait_Helmet_Male_04");

                case GatedContentType.PortraitHelmetMale05:
                    return LanguageManager.GetLocalizedString("Portrait_Helmet_Male_05");

                case GatedContentType.PortraitHelmetMale07:
                    return LanguageManager.GetLocalizedString("Portrait_Helmet_Male_07");

                case GatedContentType.PortraitHatFemale01:
                    return LanguageManager.GetLocalizedString("Portrait_Hat_Female_01");

                case GatedContentType.PortraitHatFemale05:
                    return LanguageManager.GetLocalizedString("Portrait_Hat_Female_05");

                case GatedContentType.PortraitHatFemale07:
                    return LanguageManager.GetLocalizedString("Portrait_Hat_Female_07");

                case GatedContentType.PortraitClothesMale03:
                    return LanguageManager.GetLocalizedString("Portrait_Clothes_Male_03");

                case GatedContentType.PortraitClothesMale06:
                    return LanguageManager.GetLocalizedString("Portrait_Clothes_Male_06");

                case GatedContentType.PortraitClothesMale12:
                    return LanguageManager.GetLocalizedString("Portrait_Clothes_Male_12");

                case GatedContentType.PortraitClothesFemale11:
                    return LanguageManager.GetLocalizedString("Portrait_Clothes_Female_11");

                case GatedContentType.PortraitClothesFemale12:
                    return LanguageManager.GetLocalizedString("Portrait_Clothes_Female_12");

                case GatedContentType.PortraitClothesFemale18:
                    return LanguageManager.GetLocalizedString("Portrait_Clothes_Female_18");

                case GatedContentType.SkullCap:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_HeadWear_SkullCapHood);

                case GatedContentType.AcornCrest01:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Acorn);

                case GatedContentType.KeysCrest25:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Keys);

                case GatedContentType.ArrowsCrest03:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Arrows);

                case GatedContentType.SwanCrest34:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Swan);

                case GatedContentType.CrowCrest18:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Crow);

                case GatedContentType.MacesCrest28:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Maces);

                case GatedContentType.StagCrest31:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Stag);

                case GatedContentType.AxesCrest04:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crest_Axes);

                case GatedContentType.BearStandingCrest06:
                    // From here on, crests use CR_Crest_ keys that carry their two-digit number.
                    // The first eight crests above use Unlock_Header_Crest IDs instead.
                    return LanguageManager.GetLocalizedString("CR_Crest_06");

                case GatedContentType.BeaverCrest08:
                    return LanguageManager.GetLocalizedString("CR_Crest_08");

                case GatedContentType.CastleCrest11:
                    return LanguageManager.GetLocalizedString("CR_Crest_11");

                case GatedContentType.CrossedSwordsCrest17:
                    return LanguageManager.GetLocalizedString("CR_Crest_17");

                case GatedContentType.DragonStandingCrest20:
                    return LanguageManager.GetLocalizedString("CR_Crest_20");

                case GatedContentType.KeyCrest24:
                    return LanguageManager.GetLocalizedString("CR_Crest_24");

                case GatedContentType.RoseCrest29:
                    return LanguageManager.GetLocalizedString("CR_Crest_29");

                case GatedContentType.WolfStandingCrest36:
                    return LanguageManager.GetLocalizedString("CR_Crest_36");

                case GatedContentType.WolfhoundCrest38:
                    return LanguageManager.GetLocalizedString("CR_Crest_38");

                case GatedContentType.HedgehogCrest39:
                    return LanguageManager.GetLocalizedString("CR_Crest_39");

                case GatedContentType.HelmetCrest40:
                    return LanguageManager.GetLocalizedString("CR_Crest_40");

                case GatedContentType.FoxCrest41:
                    return LanguageManager.GetLocalizedString("CR_Crest_41");

                case GatedContentType.SpiderCrest42:
                    return LanguageManager.GetLocalizedString("CR_Crest_42");

                case GatedContentType.OwlCrest43:
                    return LanguageManager.GetLocalizedString("CR_Crest_43");

                case GatedContentType.GauntletCrest44:
                    return LanguageManager.GetLocalizedString("CR_Crest_44");

                case GatedContentType.ChaliceCrest45:
                    return LanguageManager.GetLocalizedString("CR_Crest_45");

                case GatedContentType.TowerCrest46:
                    return LanguageManager.GetLocalizedString("CR_Crest_46");

                case GatedContentType.ScorpionCrest47:
                    return LanguageManager.GetLocalizedString("CR_Crest_47");

                case GatedContentType.SkullCrest48:
                    return LanguageManager.GetLocalizedString("CR_Crest_48");

                case GatedContentType.BoatCrest49:
                    return LanguageManager.GetLocalizedString("CR_Crest_49");

                case GatedContentType.OctopusCrest50:
                    return LanguageManager.GetLocalizedString("CR_Crest_50");

                case GatedContentType.BatCrest51:
                    return LanguageManager.GetLocalizedString("CR_Crest_51");

                case GatedContentType.UnicornCrest52:
                    return LanguageManager.GetLocalizedString("CR_Crest_52");

                case GatedContentType.GriffinCrest53:
                    return LanguageManager.GetLocalizedString("CR_Crest_53");

                case GatedContentType.LightningCrest54:
                    return LanguageManager.GetLocalizedString("CR_Crest_54");

                case GatedContentType.BeeCrest55:
                    return LanguageManager.GetLocalizedString("CR_Crest_55");

                case GatedContentType.CurseCrest56:
                    return LanguageManager.GetLocalizedString("CR_Crest_56");

                case GatedContentType.OverwolfCrest57:
                    return LanguageManager.GetLocalizedString("CR_Crest_57");

                case GatedContentType.BrileDexCrest58:
                    return LanguageManager.GetLocalizedString("CR_Crest_58");

                case GatedContentType.CrestColor04:
                    // Crest colours use Unlock_Header_Colour IDs, so the header names the colour,
                    // not the numbered enum member.
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Colour_Black);

                case GatedContentType.CrestColor07:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Colour_Orange);

                case GatedContentType.CrestColor08:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Colour_Scarlet);

                case GatedContentType.CrestSetup:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_CoatOfArms);

                case GatedContentType.GoldReward:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Gold);

                case GatedContentType.Masters:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Masters);

                case GatedContentType.MasterOverseer:
                case GatedContentType.MasterPriest:
                case GatedContentType.MasterSeaCaptain:
                case GatedContentType.MasterRecruitingSergeant:
                case GatedContentType.MasterSurveyor:
                case GatedContentType.MasterFrenchCarpenter:
                case GatedContentType.MasterFerryman:
                case GatedContentType.MasterBrewer:
                case GatedContentType.MasterPictWarchief:
                case GatedContentType.MasterGambler:
                case GatedContentType.MasterKnightInstructor:
                case GatedContentType.MasterIrrigator:
                case GatedContentType.MasterBishop:
                case GatedContentType.MasterHunter:
                case GatedContentType.MasterShepherd:
                    // Every individual master takes its name from MasterHelpers, after
                    // ContentToMasterType converts the content type into the matching master type.
                    // This keeps unlock headers in step with master names shown elsewhere.
                    return MasterHelpers.GetMasterNameString(ContentToMasterType(contentType), LanguageManager);

                case GatedContentType.Crafting:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Crafting);
                    
                case GatedContentType.Cathedral:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Cathedral_Header);

                case GatedContentType.Tracking:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_Tracking);

                case GatedContentType.Region2Renown:
                case GatedContentType.Region3Renown:
                case GatedContentType.Region4Renown:
                case GatedContentType.Region5Renown:
                case GatedContentType.Region6Renown:
                case GatedContentType.KingsPath:
                case GatedContentType.RateUs:
                    // Listed explicitly even though the default does the same, so that these types
                    // are visibly meant to have no header.
                    return string.Empty;

                default:
                    // Any type not named above, including ones added later, silently gets an empty
                    // header.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the body text for the unlock. Gold rewards are formatted with live lord data,
        /// masters use their flavour text from MasterHelpers, and all other types go through one
        /// LocalizedStringID looked up at the end.
        /// </summary>
        private string GetDescriptionLabel(GatedContentType contentType)
        {
            // Starts as None, which is what unlisted types and the renown, KingsPath and RateUs
            // group pass on to the final lookup.
            var languageLabel = LocalizedStringID.None;

            switch (contentType)
            {
                case GatedContentType.GoldReward:
                    // The amount comes from LordDetails.LastHonorLevelGoldAward at call time, so
                    // the text shows whatever award was last stored. If the details are read
                    // before that value is updated, the popup shows the previous amount.
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Description_Gold), ClientRealmState.LordDetails.LastHonorLevelGoldAward);

                case GatedContentType.MasterOverseer:
                case GatedContentType.MasterPriest:
                case GatedContentType.MasterSeaCaptain:
                case GatedContentType.MasterRecruitingSergeant:
                case GatedContentType.MasterSurveyor:
                case GatedContentType.MasterFrenchCarpenter:
                case GatedContentType.MasterFerryman:
                case GatedContentType.MasterBrewer:
                case GatedContentType.MasterPictWarchief:
                case GatedContentType.MasterGambler:
                case GatedContentType.MasterKnightInstructor:
                case GatedContentType.MasterIrrigator:
                case GatedContentType.MasterBishop:
                case GatedContentType.MasterHunter:
                case GatedContentType.MasterShepherd:
                    // Masters return early with flavour text, skipping the shared lookup at the
                    // end, just as GetHeaderLabel names them through MasterHelpers.
                    return MasterHelpers.GetMasterFlavourText(ContentToMasterType(contentType), LanguageManager);

                case GatedContentType.Slums:
                    languageLabel = LocalizedStringID.Unlock_Description_Slums;
                    break;

                case GatedContentType.Mansions:
                    languageLabel = LocalizedStringID.Unlock_Description_Mansions;
                    break;
                    
                case GatedContentType.Tavern:
                    languageLabel = LocalizedStringID.Unlock_Description_Tavern;
                    break;

                case GatedContentType.ArcheryRange:
                    languageLabel = LocalizedStringID.Unlock_Description_ArcheryRange;
                    break;

                case GatedContentType.Market:
                    languageLabel = LocalizedStringID.Unlock_Description_Market;
                    break;

                case GatedContentType.Stable:
                    languageLabel = LocalizedStringID.Unlock_Description_Stable;
                    break;

                case GatedContentType.Harbour:
                    languageLabel = LocalizedStringID.Unlock_Description_Harbour;
                    break;

                case GatedContentType.Workshop:
                    languageLabel = LocalizedStringID.Unlock_Description_Workshop;
                    break;

                case GatedContentType.SheepFarm:
                    languageLabel = LocalizedStringID.Unlock_Description_SheepFarm;
                    break;

                case GatedContentType.KnightsManor:
                    languageLabel = LocalizedStringID.Unlock_Description_KnightsManor;
                    break;

                case GatedContentType.VikingBarracks:
                    languageLabel = LocalizedStringID.Unlock_Description_VikingBarracks;
                    break;

                case GatedContentType.CattleFarm:
                    languageLabel = LocalizedStringID.Unlock_Description_CattleFarm;
                    break;

                case GatedContentType.BattleQuests:
                    languageLabel = LocalizedStringID.Unlock_Description_BattleQuests;
                    break;

                case GatedContentType.Missions:
                    languageLabel = LocalizedStringID.Unlock_Description_Missions;
                    break;

                case GatedContentType.RegionUnlock2:
                    languageLabel = LocalizedStringID.Unlock_Description_Region2;
                    break;

                case GatedContentType.RegionUnlock3:
                    languageLabel = LocalizedStringID.Unlock_Description_Region3;
                    break;

                case GatedContentType.RegionUnlock4:
                    languageLabel = LocalizedStringID.Unlock_Description_Region4;
                    break;

                case GatedContentType.RegionUnlock5:
                    languageLabel = LocalizedStringID.Unlock_Description_Region5;
                    break;

                case GatedContentType.RegionUnlock6:
                    languageLabel = LocalizedStringID.Unlock_Description_Region6;
                    break;

                case GatedContentType.Dueling:
                    languageLabel = LocalizedStringID.Unlock_Description_Raid;
                    break;
                    
                case GatedContentType.Crafting:
                    languageLabel = LocalizedStringID.Unlock_Description_Crafting;
                    break;
                    
                case GatedContentType.Cathedral:
                    languageLabel = LocalizedStringID.Cathedral_Description;
                    break;

                case GatedContentType.Tracking:
                    languageLabel = LocalizedStringID.Unlock_Description_Tracking;
                    break;

                case GatedContentType.Castle:
                    languageLabel = LocalizedStringID.Unlock_Description_Castle;
                    break;

                case GatedContentType.SkullCap:
                    // SkullCap gets a general headwear description, while the portrait items below
                    // share a different portrait unlock ID.
                    languageLabel = LocalizedStringID.Unlock_Description_HeadWear;
                    break;

                case GatedContentType.CrestSetup:
                    languageLabel = LocalizedStringID.Unlock_Description_CoatOfArms;
                    break;

                case GatedContentType.Masters:
                    languageLabel = LocalizedStringID.Unlock_Description_Masters;
                    break;

                case GatedContentType.ArmySlot6:
                case GatedContentType.ArmySlot7:
                case GatedContentType.ArmySlot8:
                case GatedContentType.ArmySlot9:
                    languageLabel = LocalizedStringID.Unlock_Description_UnitSlot;
                    break;

                case GatedContentType.PortraitFaceMale08:
                case GatedContentType.PortraitFaceMale09:
                case GatedContentType.PortraitFaceFemale12:
                case GatedContentType.PortraitFaceFemale13:
                case GatedContentType.PortraitHelmetMale04:
                case GatedContentType.PortraitHelmetMale05:
                case GatedContentType.PortraitHelmetMale07:
                case GatedContentType.PortraitClothesMale03:
                case GatedContentType.PortraitClothesMale06:
                case GatedContentType.PortraitClothesMale12:
                case GatedContentType.PortraitHatFemale01:
                case GatedContentType.PortraitHatFemale05:
                case GatedContentType.PortraitHatFemale07:
                case GatedContentType.PortraitClothesFemale11:
                case GatedContentType.PortraitClothesFemale12:
                case GatedContentType.PortraitClothesFemale18:
                    // Every portrait item shares one description. Only the header tells them
                    // apart.
                    languageLabel = LocalizedStringID.Unlock_Core_PortraitItemUnlock;
                    break;

                case GatedContentType.AcornCrest01:
                case GatedContentType.KeysCrest25:
                case GatedContentType.ArrowsCrest03:
                case GatedContentType.SwanCrest34:
                case GatedContentType.CrowCrest18:
                case GatedContentType.MacesCrest28:
                case GatedContentType.StagCrest31:
                case GatedContentType.AxesCrest04:
                case GatedContentType.BearStandingCrest06:
                case GatedContentType.BeaverCrest08:
                case GatedContentType.CastleCrest11:
                case GatedContentType.CrossedSwordsCrest17:
                case GatedContentType.KeyCrest24:
                case GatedContentType.RoseCrest29:
                case GatedContentType.WolfStandingCrest36:
                case GatedContentType.DragonStandingCrest20:
                case GatedContentType.WolfhoundCrest38:
                case GatedContentType.HedgehogCrest39:
                case GatedContentType.HelmetCrest40:
                case GatedContentType.FoxCrest41:
                case GatedContentType.SpiderCrest42:
                case GatedContentType.OwlCrest43:
                case GatedContentType.GauntletCrest44:
                case GatedContentType.ChaliceCrest45:
                case GatedContentType.TowerCrest46:
                case GatedContentType.ScorpionCrest47:
                case GatedContentType.SkullCrest48:
                case GatedContentType.BoatCrest49:
                case GatedContentType.OctopusCrest50:
                case GatedContentType.BatCrest51:
                case GatedContentType.UnicornCrest52:
                case GatedContentType.GriffinCrest53:
                case GatedContentType.LightningCrest54:
                case GatedContentType.BeeCrest55:
                case GatedContentType.CurseCrest56:
                case GatedContentType.OverwolfCrest57:
                case GatedContentType.BrileDexCrest58:
                    // Every crest shares one description, whichever header style it uses.
                    languageLabel = LocalizedStringID.Unlock_Description_Crest;
                    break;

                case GatedContentType.CrestColor04:
                case GatedContentType.CrestColor07:
                case GatedContentType.CrestColor08:
                    languageLabel = LocalizedStringID.Unlock_Description_Colour;
                    break;

                case GatedContentType.Region2Renown:
                case GatedContentType.Region3Renown:
                case GatedContentType.Region4Renown:
                case GatedContentType.Region5Renown:
                case GatedContentType.Region6Renown:
                case GatedContentType.KingsPath:
                case GatedContentType.RateUs:
                    // Breaks with languageLabel still None, so this group's description is
                    // whatever the language manager returns for None.
                    break;

                case GatedContentType.VikingOutpost:
                    // VikingOutpost is handled after the empty group. Case order in a switch does
                    // not affect matching, so it still gets its own description.
                    languageLabel = LocalizedStringID.Unlock_Description_VikingOutposts;
                    break;
            }

            // Shared lookup for every branch that only set an ID. The early returns for gold and
            // masters never reach it.
            return LanguageManager.GetLocalizedString(languageLabel);
        }

        /// <summary>
        /// Typed view of the base's m_realmState. Every realm-dependent member goes through this
        /// cast, so a realm state of any other type makes the first use throw InvalidCastException,
        /// and because Initialise uses it, that first use is inside the constructor.
        /// </summary>
        private ClientRealmState ClientRealmState
        {
            get { return (ClientRealmState)m_realmState; }
        }

        private LanguageManager LanguageManager
        {
            // Resolved through the UI manager on every access rather than cached, so text lookups
            // always use the language manager current at that moment.
            get { return ClientRealmState.UIManager.LanguageManager; }
        }

        /// <summary>
        /// Removes the realm's current active unlock type from m_lastUnlocked so it is not also
        /// kept as a last-unlocked entry.
        /// </summary>
        private void Initialise()
        {
            // The Contains check makes this a no-op when the type is absent. When it is present, a
            // single Remove call takes one occurrence out.
            if (m_lastUnlocked.Contains(ClientRealmState.ActiveUnlockContentType))
            {
                m_lastUnlocked.Remove(ClientRealmState.ActiveUnlockContentType);
            }
        }
    }
}
