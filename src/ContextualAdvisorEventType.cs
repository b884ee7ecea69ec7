/// <summary>
/// Events that make the contextual advisor speak. Saved and sent by name.
/// </summary>
public enum ContextualAdvisorEventType
{
	CollectAll,
	TrainPeasants,
	TownBuildingConstruct,
	TownWallBuilt,
	BuildingFlooded,
	TrackingAvailable,
	CraftingUnlocked,
	DuelsUnlocked,
	Pledges,
	Friends,
	ConquerRegions,
	MultiPartBattleQuests,
	SeasonPanelClosed,
	InitialAdvisorExpired,
	LowerQuality
}
