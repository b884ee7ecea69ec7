/// <summary>
/// Lists master objective kinds, with None at zero so a default-initialised value holds None,
/// followed by 29 objectives numbered 1 through 29 in declaration order.
/// </summary>
public enum MasterObjectiveType
{
	None,
	HaveFullGrownWheatFields,
	HaveActiveBuildings,
	HaveSimutaneousRushActions,
	HaveActiveTownBuildings,
	HaveBridgeOfLength,
	HaveDeepWaters,
	HaveMilitaryWorkers,
	HaveVeryHighAndVeryLowCells,
	HaveMatureTrees,
	HaveWaterfrontBuildings,
	DefeatPictUnits,
	HaveConnectedCities,
	HaveWheatFieldsAdjacentToWater,
	ConvertWorkersToCraftsmen,
	HaveLivestock,
	WinBrutalMissionsWith6Level3Units,
	Have2Regions,
	UpgradeQuarrysToTier2,
	WinConsecutiveDuelsAtRank15,
	WinConsecutiveDuelsAtRank18,
	WinXMissionsChallengingOrHarder,
	HaveActiveMarketsMannedByCraftsmen,
	HaveActiveProducersAdjacentToMilitaryBuilding,
	HaveRank2Churches,
	TrackdownXbeasts,
	HaveXRocks,
	HaveSilverDeposits,
	HaveTownBuildingsWithNeighbourBonuses,
	HaveWetlands
}
