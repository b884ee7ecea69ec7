/*
 * Holds nine fixed tables of asset name strings, one for each season at two quality levels plus
 * one ruined set, and each table fills the same fifteen slots of an OnDemandClientTownSetupSlots
 * object. The slots cover the five pairings of the district kinds Slums, Houses and Mansions
 * (slums-slums, slums-houses, houses-houses, houses-mansions, mansions-mansions) in three
 * directions: NWSE, SWNE and WE. The class has no methods; callers read one of its fields and take
 * the name from the slot they need. All tables are built by static field initializers when the
 * class is first used, and none refers to another, so their order in the file carries no meaning.
 */
namespace KingdomsClient {

	/// <summary>
	/// Every name follows one pattern. The tier pair matches the slot's district pair, with Slums
	/// as tier01, Houses as tier02 and Mansions as tier03. The final number matches the direction,
	/// with SWNE as 01, WE as 02 and NWSE as 03. For example, SlumsHousesWE gives tier01-02_02.
	/// When adding a table, keep each slot pointed at the name for its own pairing and direction.
	/// Each field is one shared instance, so a change to its properties is seen by every reader.
	/// </summary>
	public static class OnDemandClientTownSetup {
		/// <summary>
		/// Seven of the fifteen slots take an _autumn suffix: HousesHousesWE, HousesMansionsNWSE,
		/// MansionsMansionsNWSE, MansionsMansionsWE, SlumsHousesNWSE, SlumsSlumsNWSE and
		/// SlumsSlumsSWNE. The other eight hold the same names as SpringHQ.
		/// </summary>
		public static OnDemandClientTownSetupSlots AutumnHQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01",
			HousesHousesWE = "RE_houses_trans_tier02-02_02_autumn",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03_autumn",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03_autumn",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02_autumn",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03_autumn",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03_autumn",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01_autumn",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02",
		};
		
		/// <summary>
		/// Base set with no suffix on any name. SummerHQ holds the same fifteen strings, and the
		/// other HQ tables are this set with a suffix added to some or all names.
		/// </summary>
		public static OnDemandClientTownSetupSlots SpringHQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01",
			HousesHousesWE = "RE_houses_trans_tier02-02_02",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02",
		};

		/// <summary>
		/// Same strings as SpringHQ, slot for slot, but a separate object, so a change to one of
		/// its properties does not reach SpringHQ.
		/// </summary>
		public static OnDemandClientTownSetupSlots SummerHQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01",
			HousesHousesWE = "RE_houses_trans_tier02-02_02",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02",
		};
		
		/// <summary>
		/// Unlike autumn, every slot takes the _winter suffix; for example, HousesHousesWE becomes
		/// RE_houses_trans_tier02-02_02_winter.
		/// </summary>
		public static OnDemandClientTownSetupSlots WinterHQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03_winter",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01_winter",
			HousesHousesWE = "RE_houses_trans_tier02-02_02_winter",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03_winter",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01_winter",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02_winter",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03_winter",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01_winter",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02_winter",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03_winter",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01_winter",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02_winter",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03_winter",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01_winter",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02_winter",
		};
		
		/// <summary>
		/// Each name is the AutumnHQ name for the same slot with _LQ_R2T appended, so
		/// tier02-02_02_autumn becomes tier02-02_02_autumn_LQ_R2T. The season suffix comes before
		/// _LQ_R2T, and the same seven slots carry _autumn.
		/// </summary>
		public static OnDemandClientTownSetupSlots AutumnLQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03_LQ_R2T",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01_LQ_R2T",
			HousesHousesWE = "RE_houses_trans_tier02-02_02_autumn_LQ_R2T",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03_autumn_LQ_R2T",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01_LQ_R2T",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02_LQ_R2T",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03_autumn_LQ_R2T",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01_LQ_R2T",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02_autumn_LQ_R2T",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03_autumn_LQ_R2T",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01_LQ_R2T",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02_LQ_R2T",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03_autumn_LQ_R2T",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01_autumn_LQ_R2T",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02_LQ_R2T",
		};
		
		/// <summary>
		/// Each name is the SpringHQ name for the same slot with _LQ_R2T appended; this table
		/// matches SummerLQ string for string.
		/// </summary>
		public static OnDemandClientTownSetupSlots SpringLQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03_LQ_R2T",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01_LQ_R2T",
			HousesHousesWE = "RE_houses_trans_tier02-02_02_LQ_R2T",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03_LQ_R2T",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01_LQ_R2T",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02_LQ_R2T",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03_LQ_R2T",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01_LQ_R2T",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02_LQ_R2T",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03_LQ_R2T",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01_LQ_R2T",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02_LQ_R2T",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03_LQ_R2T",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01_LQ_R2T",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02_LQ_R2T",
		};

		/// <summary>
		/// Same strings as SpringLQ, in the same way that SummerHQ matches SpringHQ, while still
		/// being a separate object.
		/// </summary>
		public static OnDemandClientTownSetupSlots SummerLQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03_LQ_R2T",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01_LQ_R2T",
			HousesHousesWE = "RE_houses_trans_tier02-02_02_LQ_R2T",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03_LQ_R2T",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01_LQ_R2T",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02_LQ_R2T",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03_LQ_R2T",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01_LQ_R2T",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02_LQ_R2T",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03_LQ_R2T",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01_LQ_R2T",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02_LQ_R2T",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03_LQ_R2T",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01_LQ_R2T",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02_LQ_R2T",
		};
		
		/// <summary>
		/// Every name carries both suffixes in the order _winter then _LQ_R2T, following the same
		/// order as AutumnLQ; a name built with the suffixes the other way round would not match
		/// this table.
		/// </summary>
		public static OnDemandClientTownSetupSlots WinterLQ = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03_winter_LQ_R2T",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01_winter_LQ_R2T",
			HousesHousesWE = "RE_houses_trans_tier02-02_02_winter_LQ_R2T",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03_winter_LQ_R2T",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01_winter_LQ_R2T",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02_winter_LQ_R2T",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03_winter_LQ_R2T",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01_winter_LQ_R2T",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02_winter_LQ_R2T",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03_winter_LQ_R2T",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01_winter_LQ_R2T",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02_winter_LQ_R2T",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03_winter_LQ_R2T",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01_winter_LQ_R2T",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02_winter_LQ_R2T",
		};
		
		/// <summary>
		/// The only table with a single variant instead of an HQ and LQ pair. Every slot takes
		/// _ruins, and none takes a season suffix or _LQ_R2T.
		/// </summary>
		public static OnDemandClientTownSetupSlots Ruined = new OnDemandClientTownSetupSlots {
			HousesHousesNWSE = "RE_houses_trans_tier02-02_03_ruins",
			HousesHousesSWNE = "RE_houses_trans_tier02-02_01_ruins",
			HousesHousesWE = "RE_houses_trans_tier02-02_02_ruins",
			HousesMansionsNWSE = "RE_houses_trans_tier02-03_03_ruins",
			HousesMansionsSWNE = "RE_houses_trans_tier02-03_01_ruins",
			HousesMansionsWE = "RE_houses_trans_tier02-03_02_ruins",
			MansionsMansionsNWSE = "RE_houses_trans_tier03-03_03_ruins",
			MansionsMansionsSWNE = "RE_houses_trans_tier03-03_01_ruins",
			MansionsMansionsWE = "RE_houses_trans_tier03-03_02_ruins",
			SlumsHousesNWSE = "RE_houses_trans_tier01-02_03_ruins",
			SlumsHousesSWNE = "RE_houses_trans_tier01-02_01_ruins",
			SlumsHousesWE = "RE_houses_trans_tier01-02_02_ruins",
			SlumsSlumsNWSE = "RE_houses_trans_tier01-01_03_ruins",
			SlumsSlumsSWNE = "RE_houses_trans_tier01-01_01_ruins",
			SlumsSlumsWE = "RE_houses_trans_tier01-01_02_ruins",
		};
	}
}
