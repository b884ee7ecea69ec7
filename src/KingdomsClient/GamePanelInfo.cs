/*
 * Sorts panel types into groups for the panel manager. Five getters return membership sets that
 * decide which group node or overlay node a loaded panel is placed under. Three switch predicates
 * say whether a panel is modal, a cell options panel or a big panel. Each set getter builds a new
 * HashSet on every read, so a caller may change its copy without affecting anyone else, but each
 * lookup pays for the allocation.
 */
using System.Collections.Generic;

namespace KingdomsClient
{
	public static class GamePanelInfo
	{
		/// <summary>
		/// Each read allocates a new set. Placement checks these types only after the four group
		/// sets, so a type listed in a group set as well would be placed under that group instead.
		/// </summary>
		public static HashSet<GamePanelType> OverlayPanelTypes
		{
			get
			{
				HashSet<GamePanelType> types = new HashSet<GamePanelType>();
				types.Add(GamePanelType.FriendlyDuelRequestPanel);
				types.Add(GamePanelType.FriendlyDuelConfirmPanel);
				types.Add(GamePanelType.RegistrationPanel);
				types.Add(GamePanelType.GameOptionsPanel);
				types.Add(GamePanelType.DisconnectPanel);
				types.Add(GamePanelType.TermsOfServicePanel);
				types.Add(GamePanelType.GameMenuPanel);
				types.Add(GamePanelType.AcceptConditionsPanel);
				return types;
			}
		}

		/// <summary>
		/// Types here are parented under the setups group panel's node. Placement checks this set
		/// first, so it wins over the records, finances, seasons and overlay sets.
		/// </summary>
		public static HashSet<GamePanelType> SetupsGroupPanelTypes
		{
			get
			{
				HashSet<GamePanelType> types = new HashSet<GamePanelType>();
				types.Add(GamePanelType.ArmySetupPanel);
				types.Add(GamePanelType.PortraitSetupPanel);
				types.Add(GamePanelType.CrestSetupPanel);
				types.Add(GamePanelType.PowerSetupPanel);
				types.Add(GamePanelType.MastersSetupPanel);
				return types;
			}
		}

		public static HashSet<GamePanelType> RecordsGroupPanelTypes
		{
			get
			{
				HashSet<GamePanelType> types = new HashSet<GamePanelType>();
				types.Add(GamePanelType.HeroesPanel);
				types.Add(GamePanelType.FriendsSetupPanel);
				return types;
			}
		}

		public static HashSet<GamePanelType> FinancesGroupPanelTypes
		{
			get
			{
				HashSet<GamePanelType> types = new HashSet<GamePanelType>();
				types.Add(GamePanelType.ShopPanel);
				types.Add(GamePanelType.ShopVoucherPanel);
				types.Add(GamePanelType.GoldExchangePanel);
				return types;
			}
		}

		public static HashSet<GamePanelType> SeasonsGroupPanelTypes
		{
			get
			{
				HashSet<GamePanelType> types = new HashSet<GamePanelType>();
				types.Add(GamePanelType.SeasonInfoPanel);
				types.Add(GamePanelType.SetSeasonPanel);
				return types;
			}
		}

		/// <summary>
		/// Works as an opt-out list: only the listed types return false. Any other type, including
		/// newly added ones, counts as modal. The result picks both the prefab resource folder and
		/// the root node the panel goes under.
		/// </summary>
		public static bool IsModal(GamePanelType panelType)
		{
			switch (panelType)
			{
				case GamePanelType.UserInfoPanel:
				case GamePanelType.AdvisorSmallPanel:
				case GamePanelType.AdvisorVerySmallPanel:
				case GamePanelType.TopPanel:
				case GamePanelType.SplashScreenPanel:
				case GamePanelType.StructureOptionsPanel:
				case GamePanelType.GrazerOptionsPanel:
				case GamePanelType.RealmMenuPanel:
				case GamePanelType.CellInfoPanel:
				case GamePanelType.ConstructionOptionsPanel:
				case GamePanelType.ConstructionPopupPanel:
				case GamePanelType.QuestsInfoPanel:
				case GamePanelType.OutpostUserInfoPanel: return false;
				default: return true;
			}
		}

		/// <summary>
		/// Every type listed here is also in IsModal's non-modal list, so cell options panels load
		/// from the non-modal folder.
		/// </summary>
		public static bool IsCellOptionsPanel(GamePanelType panelType)
		{
			switch (panelType)
			{
				case GamePanelType.StructureOptionsPanel:
				case GamePanelType.GrazerOptionsPanel:
				case GamePanelType.ConstructionOptionsPanel: return true;
				default: return false;
			}
		}

		/// <summary>
		/// Works as an opt-in list: any type not named here returns false.
		/// </summary>
		public static bool IsBigPanel(GamePanelType panelType)
		{
			switch (panelType)
			{
				case GamePanelType.MastersAssignmentPanel:
				case GamePanelType.CraftingMenuPanel:
				case GamePanelType.CraftingItemPanel:
				case GamePanelType.CraftingResultPanel:
				case GamePanelType.EquipmentCraftingResultPanel:
				case GamePanelType.SellCraftingItemPanel:
				case GamePanelType.CraftingFailedPanel:
				case GamePanelType.UpgradeBuildingPanel:
				case GamePanelType.DailyRewardPanel:
				case GamePanelType.OutpostDiscoveredPanel:
				case GamePanelType.VikingOutpostsPanel:
				case GamePanelType.JoinOutpostPanel:
				case GamePanelType.OutpostCargoPanel:
				case GamePanelType.OutpostLeaderboardPanel:
				case GamePanelType.OutpostCompletePanel:
				case GamePanelType.UnitCustomizationPanel:
				case GamePanelType.EnemyTowerPanel:
				case GamePanelType.EnemyInvaderPanel:
				case GamePanelType.PostBattlePanel:
				case GamePanelType.ChurchPledgePanel:
				case GamePanelType.BattleTypePanel:
				case GamePanelType.GameOptionsPanel:
				case GamePanelType.GameCreditsPanel:
				case GamePanelType.MissionsBattlePanel:
				case GamePanelType.QuestBattlePanel:
				case GamePanelType.DuelBattlePanel:
				case GamePanelType.CelebrationPanel:
				case GamePanelType.AcceptConditionsPanel:
				case GamePanelType.RegistrationPanel:
				case GamePanelType.SetupsPanelGroupPanel:
				case GamePanelType.RecordsPanelGroupPanel:
				case GamePanelType.FinancesPanelGroupPanel:
				case GamePanelType.HeroesPanel: return true;
				default: return false;
			}
		}
	}
}
