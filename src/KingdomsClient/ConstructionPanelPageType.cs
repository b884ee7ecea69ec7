namespace KingdomsClient
{
	/// <summary>
	/// The tabs of the construction menu. The first four are the pages ConstructionOptionsPanel
	/// builds in this order, and the page snapshots are indexed by the value cast to int.
	/// </summary>
	public enum ConstructionPanelPageType
	{
		CityTab,
		RuralTab,
		MilitaryTab,
		ConstructionTab,
		DebugEditTabLeft,
		DebugEditTabRight,
		None
	}
}
