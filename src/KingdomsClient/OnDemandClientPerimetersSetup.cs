/*
 * Four fixed slot sets of wall, slope and barricade asset names, for winter or other seasons at HQ
 * or LQ, and the struct that holds them. The struct derives three names from fixed indices of
 * SlopeVariationsE, so each set needs at least five slope variations. The sets are static,
 * writable fields, and because the struct holds arrays, any copy of a set still shares those
 * arrays with the static field.
 */
namespace KingdomsClient
{
	public static class OnDemandClientPerimetersSetup
	{
		/// <summary>
		/// Base names with no suffix; the other three sets add suffixes to these.
		/// </summary>
		public static OnDemandClientPerimetersSetupSlots OtherHQ = new OnDemandClientPerimetersSetupSlots()
		{
			SlopeVariationsE = new[] { "RE_wall_elevation_01", "RE_wall_elevation_02", "RE_wall_elevation_03", "RE_wall_elevation_04", "RE_wall_elevation_05", "RE_wall_elevation_06" },
			SlopeJoinTier1NW = "RE_wall_elevation_hexjoin_out",
			SlopeJoinTier1NWInverted = "RE_wall_elevation_hexjoin_in",
			InnerWallVariationsE = new[] { "RE_walls_inner_01", "RE_walls_inner_02" },
			InnerWallJoinTier1NW = "RE_walls_inner_tower",
			OuterWallVariationsE = new[] { "RE_wall_outer_01", "RE_wall_outer_02", "RE_wall_outer_03", "RE_wall_outer_04" },
			OuterWallJoinTier1NW = "RE_wall_outer_tower",
			GatehouseWall = "RE_wall_gatehouse",
			SlopeWallBridge = "RE_wall_elevation_bridge",
			BarricadeVariationsE = new[] { "RE_bandit_camp_wall_01", "RE_bandit_camp_wall_02" },
			BarricadeJoins = new[] { "RE_bandit_camp_flag_01", "RE_bandit_camp_flag_02", "RE_bandit_camp_flag_03", null, null, null, null, null, null }
		};

		/// <summary>
		/// OtherHQ with _winter appended to every slope and wall name; the barricade names are
		/// shared unchanged.
		/// </summary>
		public static OnDemandClientPerimetersSetupSlots WinterHQ = new OnDemandClientPerimetersSetupSlots()
		{
			SlopeVariationsE = new[] { "RE_wall_elevation_01_winter", "RE_wall_elevation_02_winter", "RE_wall_elevation_03_winter", "RE_wall_elevation_04_winter", "RE_wall_elevation_05_winter", "RE_wall_elevation_06_winter" },
			SlopeJoinTier1NW = "RE_wall_elevation_hexjoin_out_winter",
			SlopeJoinTier1NWInverted = "RE_wall_elevation_hexjoin_in_winter",
			InnerWallVariationsE = new[] { "RE_walls_inner_01_winter", "RE_walls_inner_02_winter" },
			InnerWallJoinTier1NW = "RE_walls_inner_tower_winter",
			OuterWallVariationsE = new[] { "RE_wall_outer_01_winter", "RE_wall_outer_02_winter", "RE_wall_outer_03_winter", "RE_wall_outer_04_winter" },
			OuterWallJoinTier1NW = "RE_wall_outer_tower_winter",
			GatehouseWall = "RE_wall_gatehouse_winter",
			SlopeWallBridge = "RE_wall_elevation_bridge_winter",
			BarricadeVariationsE = new[] { "RE_bandit_camp_wall_01", "RE_bandit_camp_wall_02" },
			BarricadeJoins = new[] { "RE_bandit_camp_flag_01", "RE_bandit_camp_flag_02", "RE_bandit_camp_flag_03", null, null, null, null, null, null }
		};

		/// <summary>
		/// Appends _LQ_R2T to slope and wall names and _R2T to barricade walls; the flag joins keep
		/// their plain names.
		/// </summary>
		public static OnDemandClientPerimetersSetupSlots OtherLQ = new OnDemandClientPerimetersSetupSlots
		{
			SlopeVariationsE = new[] { "RE_wall_elevation_01_LQ_R2T", "RE_wall_elevation_02_LQ_R2T", "RE_wall_elevation_03_LQ_R2T", "RE_wall_elevation_04_LQ_R2T", "RE_wall_elevation_05_LQ_R2T", "RE_wall_elevation_06_LQ_R2T" },
			SlopeJoinTier1NW = "RE_wall_elevation_hexjoin_out_LQ_R2T",
			SlopeJoinTier1NWInverted = "RE_wall_elevation_hexjoin_in_LQ_R2T",
			InnerWallVariationsE = new[] { "RE_walls_inner_01_LQ_R2T", "RE_walls_inner_02_LQ_R2T" },
			InnerWallJoinTier1NW = "RE_walls_inner_tower_LQ_R2T",
			OuterWallVariationsE = new[] { "RE_wall_outer_01_LQ_R2T", "RE_wall_outer_02_LQ_R2T", "RE_wall_outer_03_LQ_R2T", "RE_wall_outer_04_LQ_R2T" },
			OuterWallJoinTier1NW = "RE_wall_outer_tower_LQ_R2T",
			GatehouseWall = "RE_wall_gatehouse_LQ_R2T",
			SlopeWallBridge = "RE_wall_elevation_bridge_LQ_R2T",
			BarricadeVariationsE = new[] { "RE_bandit_camp_wall_01_R2T", "RE_bandit_camp_wall_02_R2T" },
			BarricadeJoins = new[] { "RE_bandit_camp_flag_01", "RE_bandit_camp_flag_02", "RE_bandit_camp_flag_03", null, null, null, null, null, null }
		};

		/// <summary>
		/// Combines both suffixes as _winter_LQ_R2T; the barricades match OtherLQ.
		/// </summary>
		public static OnDemandClientPerimetersSetupSlots WinterLQ = new OnDemandClientPerimetersSetupSlots
		{
			SlopeVariationsE = new[] { "RE_wall_elevation_01_winter_LQ_R2T", "RE_wall_elevation_02_winter_LQ_R2T", "RE_wall_elevation_03_winter_LQ_R2T", "RE_wall_elevation_04_winter_LQ_R2T", "RE_wall_elevation_05_winter_LQ_R2T", "RE_wall_elevation_06_winter_LQ_R2T" },
			SlopeJoinTier1NW = "RE_wall_elevation_hexjoin_out_winter_LQ_R2T",
			SlopeJoinTier1NWInverted = "RE_wall_elevation_hexjoin_in_winter_LQ_R2T",
			InnerWallVariationsE = new[] { "RE_walls_inner_01_winter_LQ_R2T", "RE_walls_inner_02_winter_LQ_R2T" },
			InnerWallJoinTier1NW = "RE_walls_inner_tower_winter_LQ_R2T",
			OuterWallVariationsE = new[] { "RE_wall_outer_01_winter_LQ_R2T", "RE_wall_outer_02_winter_LQ_R2T", "RE_wall_outer_03_winter_LQ_R2T", "RE_wall_outer_04_winter_LQ_R2T" },
			OuterWallJoinTier1NW = "RE_wall_outer_tower_winter_LQ_R2T",
			GatehouseWall = "RE_wall_gatehouse_winter_LQ_R2T",
			SlopeWallBridge = "RE_wall_elevation_bridge_winter_LQ_R2T",
			BarricadeVariationsE = new[] { "RE_bandit_camp_wall_01_R2T", "RE_bandit_camp_wall_02_R2T" },
			BarricadeJoins = new[] { "RE_bandit_camp_flag_01", "RE_bandit_camp_flag_02", "RE_bandit_camp_flag_03", null, null, null, null, null, null }
		};
	}

	public struct OnDemandClientPerimetersSetupSlots
	{
		/// <summary>
		/// Every set shown has six entries; the properties below read indices 0 and 4, so a shorter
		/// array makes them throw.
		/// </summary>
		public string[] SlopeVariationsE;
		/// <summary>
		/// Castle and river both return the first variant, so they share one asset name.
		/// </summary>
		public string SlopeWallCastle { get { return SlopeVariationsE[0]; } }
		public string SlopeWallRiver { get { return SlopeVariationsE[0]; } }
		/// <summary>
		/// The fifth variant, e.g. RE_wall_elevation_05 in OtherHQ.
		/// </summary>
		public string SlopeWallHarbour { get { return SlopeVariationsE[4]; } }
		/// <summary>
		/// In every set the inverted join swaps "out" for "in" in the name.
		/// </summary>
		public string SlopeJoinTier1NW;
		public string SlopeJoinTier1NWInverted;
		/// <summary>
		/// Inner walls have two variants and outer walls have four in every set.
		/// </summary>
		public string[] InnerWallVariationsE;
		public string InnerWallJoinTier1NW;
		public string[] OuterWallVariationsE;
		public string OuterWallJoinTier1NW;
		public string GatehouseWall;
		public string SlopeWallBridge;
		public string[] BarricadeVariationsE;
		/// <summary>
		/// Nine entries in every set, with only the first three non-null, so indices 3 to 8 yield
		/// null.
		/// </summary>
		public string[] BarricadeJoins;
	}
}
