/*
 * Declares the plain enumerations the game uses for sequence transitions, gold events, error
 * levels, heroes, map cells, gold purchases, gated content, gender, gifts, prey and honor
 * objectives. None of them holds state or behaviour; every value comes from its position unless
 * assigned, so inserting or reordering members renumbers everything after that point. Several
 * enums end in a Count member that equals the number of real entries before it, and some alias
 * None to Count so a "no value" marker sits just past the valid range.
 */
using UnityEngine;

/// <summary>
/// Two members with implicit values 0 and 1.
/// </summary>
public enum DynamicSequenceType
{
	DynamicSequenceType_SampleAccurate,
	DynamicSequenceType_NormalTransition
}

/// <summary>
/// Count is 3, the number of event kinds above it, so it can size arrays or bound loops over the
/// real events.
/// </summary>
public enum GoldEventType
{
	FindGoldDeposit,
	TradingCattle,
	HuntingWolves,
	Count
}

/// <summary>
/// There is no member with value 0; Error takes 2 by following Message, and All is 3, which equals
/// Message | Error (1 | 2).
/// </summary>
public enum ErrorLevel
{
    ErrorLevel_Message = 1,
    ErrorLevel_Error,
    ErrorLevel_All = 3
}

/// <summary>
/// Count is 2, one past GreatestDuelist.
/// </summary>
public enum HeroType
{
    SaintProtector,
    GreatestDuelist,
    Count
};

/// <summary>
/// None follows the seven capabilities and takes 7, and Count is set equal to it, so both name the
/// same value and loops up to Count never reach None.
/// </summary>
public enum GrazerCapability
{
    Clear,
    Complete,
    CancelClear,
    CancelShearing,
    CancelButchering,
    CancelSkinning,
    CancelTrading,
    None,
    Count = None
}
/// <summary>
/// None is pinned to 0 and the rest count up from it; the hex notes on some members record the
/// values they get by position. For example, DecidStumps is the 18th member after None, giving 18 =
/// 0x12.
/// </summary>
public enum GridCellType
{
    None = 0,
    Clearing,
    Digsite,
    Tomb,
    StoneDeposit,
    CoalDeposit,	// 5
    SilverDeposit,
    GoldDeposit,
    Barren,
    Riverbed,
    Grass,
    PineForest,
    DecidForest,
    Crop,
    Base,
    Farm,
    WoodCutter,
    Quarry,
    DecidStumps,	//=0x12;  Deforested cells int the future						
    PineStumps,
    Ruins,   //Damaged buildings
    Tavern,
    Church,
    Market,
    Blacksmith,
    Slums,
    Houses,
    Mansions,
    SheepFarm,
    CattleFarm,
    FishingBoat,
    Barracks,
    ArcheryRange,
    Stables,
    KnightsQuarters,
    Workshop,
    Path,
    TownWall,
    Dam,
    Bridge,
    Harbour,
    Fish,
    EnemyTowerBase,
    EnemyTower,
    BanditCamp,
    InvaderCamp,
    RaiderCamp,	//=0x2e;
	/// <summary>
	/// Raising continues the numbering after RaiderCamp (46), so it takes 47.
	/// </summary>
	Raising,
	Lowering,
	Sand,
	Sea,
	Tree,
	NaturalFood,
	NaturalWood,
	NaturalStone,
	NaturalSilver,
	HuntingBears,
	HuntingBoars,
	HuntingWolves,
	VikingOutpost,
	VikingBarracks,
	/// <summary>
	/// Count takes 61, one past VikingBarracks at 60, and is not tied to any of the hex notes
	/// above.
	/// </summary>
	Count
};

/// <summary>
/// Values run by position from Speedup at 0 up to UnitSkillReset at 22; the hex notes that follow
/// mark where each portrait and crest group starts.
/// </summary>
public enum GoldCostType
{
    Speedup,
    GoldconvertiontoSC,
    Heal1Unit,
    Advisor1Day,
    Advisor7Day,
    Advisor30Day,
    Macemen,
    Axemen,
    GreatSwordKnights,
    GreatAxeKnights,
    KnightsCavalry,
    CompositeBowArchers,
    Crossbowmen,
    Mangonel,
    Trebuchet,
    FlamingArrows,
    FieldBlacksmith,
    SaxonMercenaries,
    ChallengeMapTicket,
    ThroneWarTicket,
    PerfectPoliticalAction,
    AstrologerCard,
    UnitSkillReset,
    Portrait_Face_Male_01,	//=0x17;
	Portrait_Face_Male_02,
	Portrait_Face_Male_03,
	Portrait_Face_Male_04,
	Portrait_Face_Male_05,
	Portrait_Face_Male_06,
	Portrait_Face_Male_07,
	Portrait_Face_Male_08,
	Portrait_Face_Male_09,
	Portrait_Face_Male_10,
	Portrait_Face_Male_11,
	Portrait_Face_Male_12,
	Portrait_Face_Male_13,
	Portrait_Face_Male_14,
	Portrait_Face_Male_15,
	Portrait_Face_Male_16,
	Portrait_Hair_Male_01,	//=0x27;
	Portrait_Hair_Male_02,
	Portrait_Hair_Male_03,
	Portrait_Hair_Male_04,
	Portrait_Hair_Male_05,
	Portrait_Hair_Male_06,
	Portrait_Hair_Male_07,
	Portrait_Hair_Male_08,
	Portrait_Hair_Male_09,
	Portrait_Hair_Male_10,
	Portrait_Hair_Male_11,
	Portrait_Hair_Male_12,
	Portrait_Hair_Male_13,
	Portrait_HairColour_Male_01,	//=0x34;
	Portrait_HairColour_Male_02,
	Portrait_HairColour_Male_03,
	Portrait_HairColour_Male_04,
	Portrait_HairColour_Male_05,
	Portrait_HairColour_Male_06,
	Portrait_HairColour_Male_07,
	Portrait_HairColour_Male_08,
	Portrait_Helmet_Male_01,	//=0x3C;
	Portrait_Helmet_Male_02,
	Portrait_Helmet_Male_03,
	Portrait_Helmet_Male_04,
	Portrait_Helmet_Male_05,
	Portrait_Helmet_Male_06,
	Portrait_Helmet_Male_07,
	Portrait_Helmet_Male_08,
	Portrait_FacialHair_Male_01,	//=0x44;
	Portrait_FacialHair_Male_02,
	Portrait_FacialHair_Male_03,
	Portrait_FacialHair_Male_04,
	Portrait_FacialHair_Male_05,
	Portrait_FacialHair_Male_06,
	Portrait_FacialHair_Male_07,
	Portrait_FacialHair_Male_08,
	Portrait_Clothes_Male_01,	//=0x4C;
	Portrait_Clothes_Male_02,
	Portrait_Clothes_Male_03,
	Portrait_Clothes_Male_04,
	Portrait_Clothes_Male_05,
	Portrait_Clothes_Male_06,
	Portrait_Clothes_Male_07,
	Portrait_Clothes_Male_08,
	Portrait_Clothes_Male_09,
	Portrait_Clothes_Male_10,
	Portrait_Clothes_Male_11,
	Portrait_Clothes_Male_12,
	Portrait_Clothes_Male_13,
	Portrait_Clothes_Male_14,
	Portrait_Clothes_Male_15,
	Portrait_Clothes_Male_16,
	Portrait_Clothes_Male_17,
	Portrait_Clothes_Male_18,
	Portrait_Clothes_Male_19,
	Portrait_Clothes_Male_20,
	Portrait_Clothes_Male_21,
	Portrait_Face_Female_01,	//=0x61;
	Portrait_Face_Female_02,
	Portrait_Face_Female_03,
	Portrait_Face_Female_04,
	Portrait_Face_Female_05,
	Portrait_Face_Female_06,
	Portrait_Face_Female_07,
	Portrait_Face_Female_08,
	Portrait_Face_Female_09,
	Portrait_Face_Female_10,
	Portrait_Face_Female_11,
	Portrait_Face_Female_12,
	Portrait_Face_Female_13,
	Portrait_Hair_Female_01,	//=0x6E;
	Portrait_Hair_Female_02,
	Portrait_Hair_Female_03,
	Portrait_Hair_Female_04,
	Portrait_Hair_Female_05,
	Portrait_Hair_Female_06,
	Portrait_HairColour_Female_01,	//=0x74;
	Portrait_HairColour_Female_02,
	Portrait_HairColour_Female_03,
	Portrait_HairColour_Female_04,
	Portrait_HairColour_Female_05,
	Portrait_HairColour_Female_06,
	Portrait_HairColour_Female_07,
	Portrait_HairColour_Female_08,
	Portrait_Hat_Female_01,	//=0x7C;
	Portrait_Hat_Female_02,
	Portrait_Hat_Female_03,
	Portrait_Hat_Female_04,
	Portrait_Hat_Female_05,
	Portrait_Hat_Female_06,
	Portrait_Hat_Female_07,
	Portrait_Hat_Female_08,
	Portrait_Clothes_Female_01,	//=0x84;
	Portrait_Clothes_Female_02,
	Portrait_Clothes_Female_03,
	Portrait_Clothes_Female_04,
	Portrait_Clothes_Female_05,
	Portrait_Clothes_Female_06,
	Portrait_Clothes_Female_07,
	Portrait_Clothes_Female_08,
	Portrait_Clothes_Female_09,
	Portrait_Clothes_Female_10,
	Portrait_Clothes_Female_11,
	Portrait_Clothes_Female_12,
	Portrait_Clothes_Female_13,
	Portrait_Clothes_Female_14,
	Portrait_Clothes_Female_15,
	Portrait_Clothes_Female_16,
	Portrait_Clothes_Female_17,
	Portrait_Clothes_Female_18,
	/// <summary>
	/// Backgrounds follow Portrait_Clothes_Female_18 (149), so Portrait_Background_01 is 150 and
	/// Portrait_Background_13 is 162.
	/// </summary>
	Portrait_Background_01,
	Portrait_Background_02,
	Portrait_Background_03,
	Portrait_Background_04,
	Portrait_Background_05,
	Portrait_Background_06,
	Portrait_Background_07,
	Portrait_Background_08,
	Portrait_Background_09,
	Portrait_Background_10,
	Portrait_Background_11,
	Portrait_Background_12,
	Portrait_Background_13,
	/// <summary>
	/// The charge group starts at 163 and runs through CR_Charge_31 at 193, which puts CR_Colour_01
	/// at 194 (0xC2).
	/// </summary>
	CR_Charge_01,
	CR_Charge_02,
	CR_Charge_03,
	CR_Charge_04,
	CR_Charge_05,
	CR_Charge_06,
	CR_Charge_07,
	CR_Charge_08,
	CR_Charge_09,
	CR_Charge_10,
	CR_Charge_11,
	CR_Charge_12,
	CR_Charge_13,
	CR_Charge_14,
	CR_Charge_15,
	CR_Charge_16,
	CR_Charge_17,
	CR_Charge_18,
	CR_Charge_19,
	CR_Charge_20,
	CR_Charge_21,
	CR_Charge_22,
	CR_Charge_23,
	CR_Charge_24,
	CR_Charge_25,
	CR_Charge_26,
	CR_Charge_27,
	CR_Charge_28,
	CR_Charge_29,
	CR_Charge_30,
	CR_Charge_31,
	CR_Colour_01,	//=0xC2;
	CR_Colour_02,
	CR_Colour_03,
	CR_Colour_04,
	CR_Colour_05,
	CR_Colour_06,
	CR_Colour_07,
	CR_Colour_08,
	CR_Colour_09,
	CR_Colour_10,
	CR_Colour_11,
	CR_Colour_12,
	CR_Colour_13,
	CR_Colour_14,
	CR_Colour_15,
	CR_Colour_16,
	CR_Colour_17,
	CR_Colour_18,
	/// <summary>
	/// Crests follow CR_Colour_18 (211), so CR_Crest_01 is 212 and CR_Crest_58 is 269, leaving
	/// CR_Position_01 at 270 (0x10E).
	/// </summary>
	CR_Crest_01,
	CR_Crest_02,
	CR_Crest_03,
	CR_Crest_04,
	CR_Crest_05,
	CR_Crest_06,
	CR_Crest_07,
	CR_Crest_08,
	CR_Crest_09,
	CR_Crest_10,
	CR_Crest_11,
	CR_Crest_12,
	CR_Crest_13,
	CR_Crest_14,
	CR_Crest_15,
	CR_Crest_16,
	CR_Crest_17,
	CR_Crest_18,
	CR_Crest_19,
	CR_Crest_20,
	CR_Crest_21,
	CR_Crest_22,
	CR_Crest_23,
	CR_Crest_24,
	CR_Crest_25,
	CR_Crest_26,
	CR_Crest_27,
	CR_Crest_28,
	CR_Crest_29,
	CR_Crest_30,
	CR_Crest_31,
	CR_Crest_32,
	CR_Crest_33,
	CR_Crest_34,
	CR_Crest_35,
	CR_Crest_36,
	CR_Crest_37,
	CR_Crest_38,
	CR_Crest_39,
	CR_Crest_40,
	CR_Crest_41,
	CR_Crest_42,
	CR_Crest_43,
	CR_Crest_44,
	CR_Crest_45,
	CR_Crest_46,
	CR_Crest_47,
	CR_Crest_48,
	CR_Crest_49,
	CR_Crest_50,
	CR_Crest_51,
	CR_Crest_52,
	CR_Crest_53,
	CR_Crest_54,
	CR_Crest_55,
	CR_Crest_56,
	CR_Crest_57,
	CR_Crest_58,
	CR_Position_01,	//=0x10E;
	CR_Position_02,
	CR_Position_03,
	CR_Position_04,
	CR_Position_05,
	CR_Position_06,
	CR_Position_07,
	CR_Position_08,
	CR_Position_09,
	CR_Position_10,
	CR_Position_11,
	CR_Position_12,
	CR_Position_13,
	CR_Position_14,
	CR_Position_15,
	CR_Position_16,
	CR_Position_17,
	CR_Position_18,
	CR_Position_19,
	CR_Position_20,
	CR_Position_21,
	CR_Position_22,
	CR_Position_23,
	CR_Position_24,
	CR_Position_25,
	CR_Position_26,
	CR_Position_27,
	CR_Position_28,
	CR_Position_29,
	CR_Position_30,
	CR_Position_31,
	CR_Position_32,
	CR_Position_33,
	CR_Position_34,
	/// <summary>
	/// Count is written out by hand rather than taken by position; it matches one past
	/// CR_Position_34 (303) only while no member is added, removed or moved above it.
	/// </summary>
	Count = 304
};

/// <summary>
/// Values are purely positional from Slums at 0; crest, portrait and master entries are mixed in
/// one list, so their numbers do not line up with the matching members of the other enums.
/// </summary>
public enum GatedContentType
{
	Slums,
	Mansions,
	Tavern,
	ArcheryRange,
	Market,
	Stable,
	Harbour,
	Workshop,
	SheepFarm,
	KnightsManor,
	CattleFarm,
	VikingBarracks,
	FellAll,
	HarvestAll,
	Missions,
	BattleQuests,
	Dueling,
	VikingOutpost,
	Region2Renown,
	Region3Renown,
	Region4Renown,
	Region5Renown,
	Region6Renown,
	RegionUnlock2,
	RegionUnlock3,
	RegionUnlock4,
	RegionUnlock5,
	RegionUnlock6,
	Castle,
	ArmySlot6,
	ArmySlot7,
	ArmySlot8,
	ArmySlot9,
	SkullCap,
	AcornCrest01,
	KeysCrest25,
	ArrowsCrest03,
	SwanCrest34,
	CrowCrest18,
	MacesCrest28,
	StagCrest31,
	AxesCrest04,
	PortraitFaceMale08,
	PortraitFaceMale09,
	PortraitFaceFemale12,
	PortraitFaceFemale13,
	PortraitHelmetMale04,
	PortraitHelmetMale05,
	PortraitHelmetMale07,
	PortraitClothesMale03,
	PortraitClothesMale06,
	PortraitClothesMale12,
	PortraitHatFemale01,
	PortraitHatFemale05,
	PortraitHatFemale07,
	PortraitClothesFemale11,
	PortraitClothesFemale12,
	PortraitClothesFemale18,
	CrestColor04,
	CrestColor07,
	CrestColor08,
	BearStandingCrest06,
	BeaverCrest08,
	CastleCrest11,
	CrossedSwordsCrest17,
	KeyCrest24,
	RoseCrest29,
	WolfStandingCrest36,
	DragonStandingCrest20,
	WolfhoundCrest38,
	HedgehogCrest39,
	HelmetCrest40,
	FoxCrest41,
	SpiderCrest42,
	OwlCrest43,
	GauntletCrest44,
	ChaliceCrest45,
	TowerCrest46,
	ScorpionCrest47,
	SkullCrest48,
	BoatCrest49,
	OctopusCrest50,
	BatCrest51,
	UnicornCrest52,
	GriffinCrest53,
	LightningCrest54,
	BeeCrest55,
	CurseCrest56,
	OverwolfCrest57,
	BrileDexCrest58,
	GoldReward,
	Cathedral,
	Masters,
	MasterOverseer,
	MasterPriest,
	MasterSeaCaptain,
	MasterRecruitingSergeant,
	MasterSurveyor,
	MasterFrenchCarpenter,
	MasterFerryman,
	MasterBrewer,
	MasterPictWarchief,
	MasterGambler,
	MasterKnightInstructor,
	MasterIrrigator,
	MasterBishop,
	MasterHunter,
	MasterShepherd,
	Crafting,
	KingsPath,
	RateUs,
	Tracking,
	CrestSetup,
	HeroOfTheDecadeMale,
	HeroOfTheDecadeFemale,
	HeroOfTheDecadeDuelMale,
	HeroOfTheDecadeDuelFemale,
	/// <summary>
	/// Count takes 117, the number of entries above it, and None is aliased to it so both share the
	/// value 117 just past the last real entry.
	/// </summary>
	Count,
	None = Count
}

/// <summary>
/// None comes last and takes 2, so Male and Female keep 0 and 1.
/// </summary>
public enum GenderType
{
	Male,
	Female,
	None,
};

/// <summary>
/// No Count or None member exists here; values are positional from DragonCrestEmblem at 0 to
/// VikingOutpostPrize5 at 35.
/// </summary>
public enum GiftElementType
{
	DragonCrestEmblem,
	WolfhoundCrestEmblem,
	HedgehogCrestEmblem,
	HelmetCrestEmblem,
	FoxCrestEmblem,
	SpiderCrestEmblem,
	OwlCrestEmblem,
	GauntletCrestEmblem,
	ChaliceCrestEmblem,
	TowerCrestEmblem,
	ScorpionCrestEmblem,
	SkullCrestEmblem,
	BoatCrestEmblem,
	OctopusCrestEmblem,
	BatCrestEmblem,
	UnicornCrestEmblem,
	GriffinCrestEmblem,
	LightningCrestEmblem,
	BeeCrestEmblem,
	CurseCrestEmblem,
	OverwolfCrestEmblem,
	BrileDexCrestEmblem,
	Food,
	Gold,
	Silver,
	Stone,
	Wood,
	CraftingMaterial,
	SilverBracelets,
	HOTDPledgePrize,
	HOTDDuelPrize,
	VikingOutpostPrize1,
	VikingOutpostPrize2,
	VikingOutpostPrize3,
	VikingOutpostPrize4,
	VikingOutpostPrize5	
}

/// <summary>
/// None takes 3 after the three prey kinds, and Count is aliased to it, so Count equals the number
/// of real prey types.
/// </summary>
public enum HuntingPreyType
{
	Bears,
	Boars,
	Wolves,
	None,
	Count = None
}

/// <summary>
/// Unlike the enums above, None is the first member here and so takes 0, the default for an unset
/// field of this type; the objectives count up from ConstructBuilding at 1 to ConquerRegion6 at 16.
/// </summary>
public enum HonorObjectiveType
{
	None,
	ConstructBuilding,
	CollectResource,
	OpenRegion2,
	OpenRegion3,
	OpenRegion4,
	OpenRegion5,
	UpgradeBuildingToTier2,
	UpgradeBuildingToTier3,
	CollectPeasant,
	CollectCraftsman,
	CollectGold,
	ConquerRegion2,
	ConquerRegion3,
	ConquerRegion4,
	ConquerRegion5,
	ConquerRegion6
}
