 /*
  * Client-side copy of a player's realm: it holds the state the server sends, advances it every
  * frame, and turns player input into text orders for the server. DeserializeState reads a token
  * stream into grids, timers, masters, quests and UI data. It then rebuilds the displays of
  * changed structures and mobiles and flags panels whose content grew or unlocked. FramestepUpdate
  * advances timers, cells, structures, mobiles, pickups and the camera. Finger handlers select
  * cells, collect pickups and drag the camera, and the Issue methods send semicolon-separated
  * orders through ClientRealm.SendClientMessage. Quest, mission, crafting and advisor systems are
  * created only outside Outpost mode, so their users check for null.
  */
 using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using KingdomsClient;
using KingdomsRealm;

namespace KingdomsClient
{
	public class ClientRealmState : KingdomsRealm.RealmState
	{
		/// <summary>
		/// Raised near the end of DeserializeState, and only when that update carried a Friends
		/// token.
		/// </summary>
		public delegate void FriendsChangedCallback ();
		public event FriendsChangedCallback FriendsChangedEvent;

		/// <summary>
		/// Length of one framerate sample window, measured as summed frame time;
		/// UpdateAndroidFrameRate judges the average once the sum reaches this.
		/// </summary>
		const float AndroidFramerateSampleSeconds = 30f;
		/// <summary>
		/// An average below this many frames per second, with a quality index above zero, makes the
		/// advisor suggest lower quality.
		/// </summary>
		const int AndroidFramerateMinThresholdFPS = 20;
		/// <summary>
		/// Frames whose Time.deltaTime exceeds this value are left out of the sample.
		/// </summary>
		const int AndroidFramerateMaxFrameMS = 500; //fps = 1/t; so 500 = 2FPS AT LEAST

		/// <summary>
		/// A negative value means no sample window is running, so UpdateAndroidFrameRate starts a
		/// new one on its next call; ResetAndroidFramerateTimer sets it back to -1.
		/// </summary>
		float m_androidFramerateLastTime = -1.0f;
		/// <summary>
		/// Sum of Time.deltaTime over the sampled frames of the current window; divided by
		/// m_androidFramerateTestTicks it gives the average frame time.
		/// </summary>
		float m_androidFramerateTotal;
		int m_androidFramerateTestTicks;

		/// <summary>
		/// Backs RealmMode; set by the constructor and replaced whenever DeserializeState reads a
		/// RealmMode token.
		/// </summary>
		RealmModeType m_realmMode;

		/// <summary>
		/// Water sources keyed by their cell. DeserializeWaterSources rebuilds the map wholesale,
		/// and WaterSourcesUpdate drives the entries only in Outpost mode.
		/// </summary>
		readonly Dictionary<GridCell, ClientWaterSource> m_waterSources = new Dictionary<GridCell, ClientWaterSource>();

		// Dragging
		Vector2 m_startDrag2D;
		/// <summary>
		/// World point under the finger at drag start, found by a ray cast onto m_planeDrag;
		/// FingerDrag measures movement from it, while m_startDrag2D accumulates the screen
		/// position.
		/// </summary>
		Vector3 m_startDrag3D;
		/// <summary>
		/// Plane through the point given to StartDrag, facing back along the camera's view; every
		/// drag ray is cast against it rather than against terrain.
		/// </summary>
		Plane m_planeDrag;

		/// <summary>
		/// Set when DeserializeState shows the outpost entry panel; SetInitialCamera then centres
		/// the camera on the first Viking outpost cell.
		/// </summary>
		bool m_isNewlyCreatedOutpost = false;
		/// <summary>
		/// True until the first DeserializeState finishes. That first pass skips change detection
		/// for the setups, battle and quest panels and pushes the avatar portrait to the UI.
		/// </summary>
		bool m_isFirstRealmState = true;

		UIManager m_uiManager;
		CompletedBattleInfo m_lastBattleResults;
		/// <summary>
		/// Friend targeted by the current matchmaking request; values above zero mark a friendly
		/// duel. OnMatchmakingEnded sets it back to -1.
		/// </summary>
		int m_matchmakingFriendID;
		readonly HashSet<int> m_pendingPledgeUpdatePlayerIDs = new HashSet<int>();
		/// <summary>
		/// Index of the current login reward in m_loginDailyRewards, read from the DailyRewards
		/// token; ShouldShowLoginDailyRewards range-checks it before use.
		/// </summary>
		int m_loginDayRewardIndex;
		int m_highestLoginDayRewardIndex;

		/// <summary>
		/// Builds every subsystem against this state. UIManager is created before the pickups,
		/// which take it, and m_languageManager is later taken from it. Outside Outpost mode the
		/// quests, battle quests, missions, crafting and contextual advisor are created too; in
		/// Outpost mode these fields stay null. ActiveUnlockContentType starts at
		/// GatedContentType.Count, the same value IssueUnlockRewardsAcceptedOrder restores when no
		/// unlock is pending.
		/// </summary>
		public ClientRealmState (ClientRealm realm, RealmModeType realmMode, ClientHexGrid hexGrid, ClientRegionGrid clientRegionGrid) : base (hexGrid)
		{
			m_realmMode = realmMode;
			this.ActiveUnlockContentType = GatedContentType.Count;

			m_realm = realm;
			m_gatedContent = new ClientGatedContent (this);
			m_battleStatsTracker = new BattleStatsTracker ();
			m_avatarSettings = new AvatarSettings (this);
			this.m_hexGrid = hexGrid;
			this.m_regionGrid = clientRegionGrid;
			m_uiManager = new UIManager (this, Client.Instance.LanguageManager);
			m_pickups = new ClientGridCellPickups (this, this.UIManager);
			m_realmCamera = new RealmCamera (this, Camera.main, new RealmCamera.OnCameraMoved (this.OnCameraMoved), realm, this.ClientRegionGrid);
			if (realmMode != RealmModeType.Outpost)
			{
				m_realmQuestsSystem = new ClientRealmQuests (this);
				m_battleQuestsSystem = new ClientBattleQuests(this);
				m_missionSystem = new ClientRealmMissions(realm);
				m_craftingManager = new ClientCraftingManager(this);
				m_contextualAdvisor = new ClientContextualAdvisor (this);
			}

			// Season starts at None, so the first Season token naming any other season passes the
			// change test in DeserializeState and calls ClientRealm.SetSeason.
			Season = SeasonType.None;

			m_languageManager = this.UIManager.LanguageManager;

			CameraInstructor = new CameraInstructor(this);
			m_bridsMigratoryManager = new BridMigratoryManager(this, m_realmCamera);
			m_cartsManager = new CartsManager();
		}

		public Dictionary<GridCell, ClientWaterSource> WaterSources { get { return m_waterSources; } }
		
		public override RealmModeType RealmMode { get { return m_realmMode; } }

		public List<DailyRewards> LoginDailyRewards { get { return m_loginDailyRewards; } }
		public int LoginDayRewardIndex { get { return m_loginDayRewardIndex; } }
		public int HighestLoginDayRewardIndex { get { return m_highestLoginDayRewardIndex; } }
		
		public ClientContextualAdvisor ContextualAdvisor { get { return m_contextualAdvisor; } }

		public bool ShowRegistration { get; set; }
		
		public HeroesCategoriesDetails HeroesCategoriesDetails { get { return m_heroesCategoriesDetails; } }
		
		public List<RaiderInvaderEvent> RaiderInvaderEvents { get { return m_raiderInvaderEvents; } }
		/// <summary>
		/// False when no realm is attached, otherwise mirrors the realm's blocking-message flag.
		/// </summary>
		public bool HasBlockingPendingOrder { get { return m_realm != null && m_realm.HasBlockingPendingMessage; } }

		public bool ShowRegistrationGoldReward { get; set; }

		public bool ShowCrossPlatformGoldReward { get; set; }

		public int RealmResetCompensationGoldReward { get; set; }


		public ShopTransactionResult LastShopTransactionResult { get; set; }
		public Gift LastGiftResult { get; set; }
		
		public bool ShowLevelUpPending { get; set; }
		
		/// <summary>
		/// Remember that the realmState is recreated when there is new animation etc so don't rely on this reflecting the current state of animation
		/// </summary>
		public bool IsCrossFading { get { return m_realm.ScreenTexture != null; } }

		public CameraInstructor CameraInstructor { get; private set; }

		
		/// <summary>
		/// Fraction of the season already elapsed: with 1200 initial seconds and 300 left it gives
		/// 1 - 300/1200 = 0.75. It reads m_seasonTimer, which a Season token sets.
		/// </summary>
		public float SeasonProgress { get { return (1f - (m_seasonTimer.Seconds / m_seasonTimer.InitialSeconds)); } }
		public float SeasonDuration { get { return m_seasonTimer.InitialSeconds; } }
		
		public ClientLordDetails LordDetails { get; private set; }
		
		public string ActiveRewardsQuestNameLabel { get; set; }
		
		public MasterType ActiveCompleteMasterType { get; set; }
		
		public GatedContentType ActiveUnlockContentType { get; set; }
		
		public bool HasActiveOpponentSearch { get; set; }
		
		readonly LanguageManager m_languageManager;
		
		/// <summary>
		/// Casts the base tutorial field; when no tutorial object exists the result is null.
		/// </summary>
		public ClientRealmTutorial ClientRealmTutorial { get { return (ClientRealmTutorial)m_tutorial; } }
		public ClientRealm ClientRealm { get { return m_realm; } }

		public override bool UnlockContent { get { return this.ClientRealm.UnlockContent; } }
		/// <summary>
		/// Game time here is the client's time since connecting, not Unity's scene time.
		/// </summary>
		public override float GameTime { get { return ClientComponent.TimeSinceConnect; } }

		readonly ClientRealmMissions m_missionSystem;
		readonly ClientRealmQuests m_realmQuestsSystem;
		readonly ClientBattleQuests m_battleQuestsSystem;
		readonly ClientHexGrid m_hexGrid;
		ClientRealm m_realm;
		readonly RealmCamera m_realmCamera;
		readonly ClientGridCellPickups m_pickups;

		readonly Dictionary<GridCell, EventTimer> m_regrowGrassTimers = new Dictionary<GridCell, EventTimer>();

		/// <summary>
		/// Null until a GlobalCitySettings token is read; every city limit property and method of
		/// this class reads through it.
		/// </summary>
		CityTuningValues m_cityTuningValues = null;
		
		/// <summary>
		/// Per-tier city limits sent by the server. Each getter clamps the tier to the last array
		/// entry, so tiers past the table reuse the top value: with TierMaxCityWalls = {1, 2, 4},
		/// tier 5 gives index Math.Min(2, 5) = 2 and returns 4.
		/// </summary>
		class CityTuningValues
		{
			public int MinCitySpacing { get; set; }
			public int MaxCityMarkets { get; set; }
			public int[] TierMaxCityRanges { get; set; }
			public int[] TierMaxCityBuildings { get; set; }
			public int[] TierMaxCityWalls { get; set; }
			public int[] TierMaxCityWorkers { get; set; }
			
			public int GetMaxCityWalls (int tier)
			{
				return this.TierMaxCityWalls[Math.Min (this.TierMaxCityWalls.Length - 1, tier)];
			}
			
			public int GetMaxCitySize (int tier)
			{
				return this.TierMaxCityBuildings[Math.Min (this.TierMaxCityBuildings.Length - 1, tier)];
			}
			
			public int GetMaxCityRange (int tier)
			{
				return this.TierMaxCityRanges[Math.Min (this.TierMaxCityRanges.Length - 1, tier)];
			}
			
			public int GetMaxCityWorkers (int tier)
			{
				return this.TierMaxCityWorkers[Math.Min (this.TierMaxCityWorkers.Length - 1, tier)];
			}
		}

		/// <summary>
		/// Like the four MaxCity methods below, valid only after DeserializeGlobalCitySettings has
		/// filled m_cityTuningValues.
		/// </summary>
		public override int MinCitySpacing { get { return this.m_cityTuningValues.MinCitySpacing; } }
		public override int MaxCityMarkets { get { return this.m_cityTuningValues.MaxCityMarkets; } }
		public override HexGrid HexGrid { get { return this.m_hexGrid; } }
		public ClientHexGrid ClientHexGrid { get { return this.m_hexGrid; } }

		public ClientRegionGrid ClientRegionGrid { get { return (ClientRegionGrid)this.m_regionGrid; } }

		public SelectionItem CurrentSelection { get; private set; }
		
		/// <summary>
		/// Null when nothing is selected.
		/// </summary>
		public ClientGridCell SelectedCell { get { return this.CurrentSelection != null ? this.CurrentSelection.Cell : null; } }

		readonly ClientContextualAdvisor m_contextualAdvisor;
		
		readonly List<ClientMobile> m_mobiles = new List<ClientMobile> ();
		readonly List<ClientStructure> m_structures = new List<ClientStructure> ();
		readonly Dictionary<GridCell, List<AnimatedIcon2D>> m_extinguishedIconLists = new Dictionary<GridCell, List<AnimatedIcon2D>> ();
		readonly Dictionary<int, GameObject> m_bridgeTowers = new Dictionary<int, GameObject> ();
		readonly Dictionary<CellAction, UISlider> m_cellProgressDisplays = new Dictionary<CellAction, UISlider> ();
		readonly List<ClientHuntingPrey> m_huntingPreySpawns = new List<ClientHuntingPrey> ();
		readonly Dictionary<GridCellType, int[]> m_structureCollectionRanges = new Dictionary<GridCellType, int[]> ();
		readonly List<RaiderInvaderEvent> m_raiderInvaderEvents = new List<RaiderInvaderEvent>();
		readonly Dictionary<uint, EventTimer> m_treeTimers = new Dictionary<uint, EventTimer> ();
		readonly BridMigratoryManager m_bridsMigratoryManager;
		readonly CartsManager m_cartsManager;
		readonly List<DailyRewards> m_loginDailyRewards = new List<DailyRewards>();
		
		public UIManager UIManager { get { return m_uiManager; } }
		public float CameraNormalisedZoom { get { return m_realmCamera.NormalisedZoom; } }

		public CompletedBattleInfo BattleResults { get { return m_lastBattleResults; } }

		public ClientRealmMissions Missions { get { return this.m_missionSystem; } }
		public override BattleSystemSetup.QuestSetup[] BattleQuestsSetup { get { return this.ClientRealm.BattleSystemSettings.Quests; } }

		public ClientRealmQuests RealmQuests { get { return this.m_realmQuestsSystem; } }
		public ClientBattleQuests BattleQuests { get { return this.m_battleQuestsSystem; } }
		/// <summary>
		/// Null in Outpost mode, where the constructor creates no quest system.
		/// </summary>
		public List<ActiveQuestObjectivesSet> ActiveRealmQuests { get { return this.m_realmQuestsSystem != null ? this.m_realmQuestsSystem.ActiveQuests : null; } }

		public ActiveQuestObjectivesSet ActiveBattleQuest { get { return this.m_battleQuestsSystem != null ? this.m_battleQuestsSystem.ActiveBattleQuest : null; } }
		/// <summary>
		/// Counts as 0 in Outpost mode, where no battle quest system exists.
		/// </summary>
		public override int CompletedBattleQuestsCount { get { return this.m_battleQuestsSystem != null ? this.m_battleQuestsSystem.CompletedQuestCount : 0; } }

		public ClientGatedContent ClientGatedContent { get { return (ClientGatedContent)this.m_gatedContent; } }
		public override BattleSystemSetup BattleSystemSettings { get { return this.ClientRealm.BattleSystemSettings; } }
		public ClientCraftingManager ClientCraftingManager { get { return (ClientCraftingManager)this.m_craftingManager; } }

		public ClientGridCellPickups ClientGridCellPickups { get { return this.m_pickups; } }
		public int BattleXPMultiplier { get; private set; }
		public CartsManager CartsManager { get { return this.m_cartsManager; } }


		/// <summary>
		/// Refreshes the top panel after each change so the shown amounts follow the stored ones;
		/// SetPlayerResource does the same.
		/// </summary>
		public override void AddPlayerResource (ResourceType resourceType, int value)
		{
			base.AddPlayerResource(resourceType, value);
			this.SetTopPanelResourcesText();
		}

		/// <summary>
		/// Scans the grid with x in the outer loop and y in the inner one and returns the first
		/// unlocked church whose Tier value is 2, or null when there is none.
		/// </summary>
		public GridCell FindTier3Church()
		{
			GridCell[,] cells = this.ClientHexGrid.Cells;
			int x_length = cells.GetLength(0);
			int y_length = cells.GetLength(1);
			for(int x = 0; x < x_length; x++)
			{
				for(int y = 0; y < y_length; y++)
				{
					GridCell cell = cells[x,y];
					if(cell.IsUnlocked && cell.IsChurch && cell.Tier == 2)
					{
						return cell;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Game actions reach only the contextual advisor, which does not exist in Outpost mode.
		/// </summary>
		public void HandleGameAction(ClientGameAction action)
		{
			if(m_contextualAdvisor != null)
			{
				m_contextualAdvisor.HandleGameAction(action);
			}
		}

		public override SystemManagerSetup GetSystemManagerSetup (SystemManagerType managerType)
		{
			return ClientSystemManagersSetup.GetSystemManagerSetup (managerType);
		}

		public override StructureSetup GetStructureSetup(GridCellType cellType)
		{
			return ClientStructuresSetup.GetStructureSetup(cellType);
		}

		public override MobileSetup GetMobileSetup(MobileType mobileType)
		{
			return ClientMobilesSetup.GetMobileSetup(mobileType);
		}

		/// <summary>
		/// Runs each structure's post-deserialize step once the cross-dissolve ends;
		/// DeserializeState makes the same call at its end.
		/// </summary>
		public void OnCrossDissolveComplete()
		{
			foreach(ClientStructure structure in m_structures)
			{
				structure.OnPostRealmDeserialize();
			}
		}
		
		public void OnProspectingFailed()
		{
			ShowMessage (m_languageManager.GetLocalizedString(LocalizedStringID.Quarry_Message_CantProspect), false, 0f, true);

		}
		
		/// <summary>
		/// Returns BattleXPMultiplier, read from the Miscellaneous token, only when first blood can
		/// apply to this battle type, difficulty and friendliness; otherwise 1.
		/// </summary>
		public int GetBattleXPMultiplier(BattleType battleType, DifficultyType difficulty, bool friendly = false)
		{
			return (BattleSystemSetup.CanApplyFirstBloodToBattle(battleType, difficulty, friendly))? this.BattleXPMultiplier : 1;
		}
		
		/// <summary>
		/// True only while a tutorial is active and it has not enabled this button's GameObject; a
		/// null button is never blocked.
		/// </summary>
		public bool TutorialBlocksButton(UIButton button)
		{
			return button != null && this.TutorialActive && !this.ClientRealmTutorial.IsButtonEnabled(button.gameObject);
		}
		
		/// <summary>
		/// Runs after a realm update has been applied: the UI goes first, then on the first update
		/// in Normal mode a friends refresh is requested. Clearing MilitaryConfig.Dirty here closes
		/// the dirty window that the MilitaryConfig token opens in DeserializeState.
		/// </summary>
		public void PostRealmDeserialization (int ackID, bool first)
		{			
			this.UIManager.PostRealmDeserialization (ackID, first);

			if (first && this.RealmMode == RealmModeType.Normal)
			{
				this.IssueUpdateFriendsOrder();			
			}

			this.MilitaryConfig.Dirty = false;
		}

		public bool HeroesDetailsAvailable { get { return ! (m_heroesCategoriesDetails == null); } }

		public FriendsDetails FriendsDetails { get { return m_friendsDetails;} }
		public bool FriendsDetailsAvailable {  get { return ! (m_friendsDetails == null); } }

		
		/// <summary>
		/// Drops the cached details so HeroesDetailsAvailable reads false until a Heroes token
		/// brings the reply. The order is the type name and the decade offset, such as
		/// UpdateHeroesDetails;-1.
		/// </summary>
		public void UpdateHeroes(int decadeDelta)
		{			
			m_heroesCategoriesDetails = null;

			m_realm.SendClientMessage(RealmClientOrderType.UpdateHeroesDetails + ";" + decadeDelta);
		}
		
		public void UpdateVikingOutpost(int weekDelta)
		{						
			m_realm.SendClientMessage(RealmClientOrderType.UpdateVikingOutpostDetails + ";" + weekDelta);
		}

		/// <summary>
		/// Picks the seasonal variant of the label for the evaluator's cell. string.Format runs
		/// only when arguments are given, so with no data a template is returned with its
		/// placeholders untouched.
		/// </summary>
		public override string FormatPlayerActionError (PlayerActionEvaluator actionEvaluator, LocalizedStringID label, params object[] data)
		{
			if(data.Length > 0)
			{
				return string.Format(m_languageManager.GetLocalizedString(LocalizationHelpers.SeasonalTranslation(label, actionEvaluator.Cell)), data);
			}
			else
			{
				return m_languageManager.GetLocalizedString(LocalizationHelpers.SeasonalTranslation(label, actionEvaluator.Cell));
			}
		}

		/// <summary>
		/// Only the first spawn is exposed; null when there is none.
		/// </summary>
		public override SharedHuntingPrey HuntingPrey
		{
			get
			{
				return m_huntingPreySpawns.Count > 0? m_huntingPreySpawns[0] : null;
			}
		}

		public void ShowConfirmResolutionPanel()
		{
			this.UIManager.GamePanelManager.TryShowConfirmResolutionPanel ();
		}
		
		/// <summary>
		/// Linear search over the current spawns, comparing cells by reference.
		/// </summary>
		public override bool CellHasHuntingPrey (GridCell cell)
		{
			foreach (ClientHuntingPrey prey in m_huntingPreySpawns)
			{
				if (prey.GridCell == cell)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Builds a new list on every read by testing each MasterType value from 0 up to
		/// MasterType.Count against the gated content.
		/// </summary>
		public List<MasterType> UnlockedMasters 
		{
			get 
			{
				List<MasterType> unlockedMasters = new List<MasterType>();
				for (int i=0;i<((int)MasterType.Count);++i)
				{
					if (GatedContent.IsUnlocked((MasterType)i))
					{
						unlockedMasters.Add ((MasterType)i);
					}
				}
				
				return unlockedMasters;
			}
		}

		public bool IsMasterAssigned(MasterType masterType)
		{
			return MastersAssignedCell(masterType) != null;
		}

		/// <summary>
		/// True as soon as one assignable master is off cooldown and its battle settings allow it
		/// to occupy a building of this type.
		/// </summary>
		public bool IsMasterAvailableForBuilding(GridCellType cellType)
		{			
			foreach (KeyValuePair<MasterType, AssignableMasterDetails> kvp in AssignableMasters)
			{
				MasterType masterType = kvp.Key;
				if(IsMasterOnCooldown(masterType) == false)
				{
					if(BattleSystemSettings.GetMasterDetailsByType(masterType).CanOccupyBuilding(cellType))
					{
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// With includeCooldown true, a master on cooldown still counts as available; either way it
		/// must be in AssignableMasters.
		/// </summary>
		public bool IsMasterAvailable(MasterType masterType, bool includeCooldown)
		{
			return AssignableMasters.ContainsKey(masterType) && (includeCooldown || !AssignableMasters[masterType].OnCooldown);
		}

		/// <summary>
		/// Remaining cooldown truncated to whole seconds, so 12.8 becomes 12; 0 for masters that
		/// are not assignable or not cooling down.
		/// </summary>
		public int MasterCooldownSeconds(MasterType masterType)
		{
			return (AssignableMasters.ContainsKey(masterType) && AssignableMasters[masterType].OnCooldown ? (int)AssignableMasters[masterType].EventTimer.Seconds : 0);
		}
		
		public override BattleSystemSetup.MasterDetails MasterTypeDetails(MasterType type)
		{
			return this.ClientRealm.BattleSystemSettings.GetMasterDetailsByType(type);
		}
		
		public bool HasPendingUnlockedContent { get {return GatedContent.LastUnlocked.Count > 0; } }
		
		/// <summary>
		/// A complete battle quest with rewards pending is checked first, then each active realm
		/// quest; both sources are null in Outpost mode and are then skipped.
		/// </summary>
		public bool HasPendingQuestRewards 
		{ 
			get
			{
				if(this.ActiveBattleQuest != null && this.ActiveBattleQuest.Complete && this.ActiveBattleQuest.RewardsPending)
				{
					return true;
				}
				
				if(this.ActiveRealmQuests != null)
				{
					foreach(ActiveQuestObjectivesSet set in this.ActiveRealmQuests)
					{
						if(set.Complete && set.RewardsPending)
						{
							return true;
						}
					}
				}
				
				return false;
			}
		}
		
		public override BattleSystemSetup.SeasonModifiersSetup SeasonModifiersSetup { get { return this.ClientRealm.BattleSystemSettings.SeasonModifiers; } }
		
		/// <summary>
		/// 0 when no CourtAdvisor token has set the timer.
		/// </summary>
		public float AdvisorTimeRemaining { get { return this.m_advisorTimer != null ? this.m_advisorTimer.Seconds : 0f; } }
		
		public override int GetGoldCost (GoldCostType costType)
		{
			return this.ClientRealm.BattleSystemSettings.GetGoldCost(costType);
		}

		/// <summary>
		/// Chooses the colour by remaining time in hours, testing the upper bounds in order: 5400
		/// seconds is 1.5 hours, fails the 1-hour test and passes the 8-hour one. Beyond 24 hours
		/// the infinite colour stays. A frozen bar ignores the time altogether.
		/// </summary>
		public static Color ProgressBarColor(ClientRealmUISetup uiSettings, float secondsRemaining, bool frozen = false)
		{
			if (frozen)
			{
				return uiSettings.FrozenProgressBarColour;
			}

			float hours = secondsRemaining / 3600f;

			Color color = uiSettings.UIConstructionProgressBarColourInfinite;
			if (hours <= 1)
			{
				color = uiSettings.UIConstructionProgressBarColourUpto1Hour;
			}
			else if (hours <= 8)
			{
				color = uiSettings.UIConstructionProgressBarColourUpto8Hours;
			}
			else if (hours <= 24)
			{
				color = uiSettings.UIConstructionProgressBarColourUpto1Day;
			}

			return color;
		}

		/// <summary>
		/// The four city limit methods delegate to the clamped getters of CityTuningValues, so any
		/// tier of 0 or more maps to an entry.
		/// </summary>
		public override int MaxCityRange(int tier)
		{
			return this.m_cityTuningValues.GetMaxCityRange(tier);
		}
		
		public override int MaxCitySize(int tier)
		{
			return this.m_cityTuningValues.GetMaxCitySize(tier);
		}
		
		public override int MaxCityWalls(int tier)
		{
			return this.m_cityTuningValues.GetMaxCityWalls(tier);
		}
		public override int MaxCityWorkers(int tier)
		{
			return this.m_cityTuningValues.GetMaxCityWorkers(tier);
		}

		/// <summary>
		/// Bonus percent from the realm's table, or 0 for building types without an entry.
		/// </summary>
		public int PotentialFullSkilledWorkersBonusPercent(GridCellType cellType)
		{
			return (this.ClientRealm.FullSkilledWorkersBonusPercent.ContainsKey(cellType))? this.ClientRealm.FullSkilledWorkersBonusPercent[cellType] : 0;
		}

		/// <summary>
		/// Same lookup as PotentialFullSkilledWorkersBonusPercent, exposed as the base class
		/// override.
		/// </summary>
		public override int FullSkilledWorkersBonusPercent(GridCellType cellType)
		{
			int bonus = this.ClientRealm.FullSkilledWorkersBonusPercent.ContainsKey(cellType) ? this.ClientRealm.FullSkilledWorkersBonusPercent[cellType]: 0;
			
			return bonus;
		}

		/// <summary>
		/// Tree timers are keyed by GridCell.Key, not by the cell; null when the cell has none.
		/// </summary>
		public EventTimer GetTreeTimer (GridCell cell)
		{
			if(m_treeTimers.ContainsKey(cell.Key))
			{
				return m_treeTimers[cell.Key];
			}
			return null;
		}

		public override BattleSystemSetup.MissionSetup GetMissionSetup(string name)
		{
			return m_missionSystem.GetMission(name);
		}
		
		/// <summary>
		/// The cell is cast to ClientGridCell, so it must come from this client's grid.
		/// </summary>
		public override bool CellHasCollectablePickups(GridCell cell)
		{
			ClientGridCell clientCell = (ClientGridCell)cell;
			return m_pickups.HasActivePickups(clientCell);
		}

		/// <summary>
		/// Only compares the pickup type with the requested one; it does not test whether those
		/// pickups are active.
		/// </summary>
		public bool CellHasCollectablePickups(GridCell cell, ResourceType resourceType)
		{
			ClientGridCell clientCell = (ClientGridCell)cell;
			return m_pickups.PickupResourceType(clientCell) == resourceType;
		}
		
		/// <summary>
		/// Leaves cells unknown to the pickup system alone.
		/// </summary>
		public void ShowPickup(ClientGridCell cell, bool value)
		{
			if(m_pickups.Contains(cell))
			{
				m_pickups.Show(cell, value);
			}
		}

		public override ResourceType CollectablePickupsType(GridCell cell)
		{
			ClientGridCell clientCell = (ClientGridCell)cell;
			return m_pickups.PickupResourceType(clientCell);
		}
		
		/// <summary>
		/// The empty-army message is formatted with the minimum soldier count. Otherwise the first
		/// matching reason wins, in the order artillery-only, disconnected, wounded, unsupported,
		/// battle in progress; if none matches, the ID stays LocalizedStringID.None.
		/// </summary>
		public void ShowCannotGoToBattleMessage()
		{
			LocalizedStringID problemStringID = this.GetArmyCannotGotoBattleProblem();
			if (problemStringID == LocalizedStringID.ArmySetup_Message_EmptyArmy)
			{
				string template = m_languageManager.GetLocalizedString(problemStringID);
				ShowMessage(string.Format(template, BattleSystemSetup.MinimumSoldierUnitCountForBattle));
			}
			else
			{
				LocalizedStringID messageStringID = LocalizedStringID.None;
				if (this.MilitaryConfig.IsArtilleryAssignedOnly())
				{
					messageStringID = LocalizedStringID.ArmySetup_Message_ArtilleryOnlyArmy;
				}
				else if (this.MilitaryConfig.IsAnyAssignedUnitDisconnected())
				{
					messageStringID = LocalizedStringID.ArmySetup_Message_DisconnectedUnits;
				}
				else if (this.IsArmyWounded())
				{
					messageStringID = LocalizedStringID.ArmySetup_Message_WoundedUnits;
				}
				else if (this.IsAnyAssignedUnitUnsupported)
				{
					messageStringID = LocalizedStringID.ArmySetup_Message_UnsupportedArmy;
				}
				else if (this.BattleInProgress)
				{
					messageStringID = LocalizedStringID.Battle_Message_ArmyOccupied;
				}
				
				ShowMessage(messageStringID);
			}
		}

		/// <summary>
		/// The broadcast text is first tried as the name of a LocalizedStringID, ignoring case, and
		/// localized; any failure in parsing or lookup falls back to the text as sent. Live-ops
		/// messages go to their own bar with 10 passed as extra time. Other types become a
		/// message-of-the-day panel, and only when no tutorial object exists.
		/// </summary>
		public void OnIncomingOperationsMessage(string broadcastMessage, RealmServerMessageType type)
		{
			string broadcastMessageString = string.Empty;
			try
			{
				LocalizedStringID messageStringID = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), broadcastMessage, true);
				broadcastMessageString = m_languageManager.GetLocalizedString(messageStringID);
			}
			catch(Exception)
			{
				broadcastMessageString = broadcastMessage;
			}

			if(type == RealmServerMessageType.LiveOpsMessage)
			{
				this.ClientRealm.LiveOpsMessageBar.ShowMessage(broadcastMessageString, false, 10f);
			}
			else
			{
				if(m_tutorial == null)
				{
					m_uiManager.GamePanelManager.TryShowMotdMessage(broadcastMessageString, OnIncomingMotdMessageConfirmed);
				}
			}
		}

		public void OnIncomingMotdMessageConfirmed(GameObject sender)
		{

		}

		/// <summary>
		/// Skips saving the camera while an enabled tutorial runs.
		/// </summary>
		public void ApplicationQuit()
		{
			if(m_tutorial != null && m_tutorial.Enabled) return;
			this.SaveRealmCamera();
		}

		/// <summary>
		/// Null unless a tutorial exists and is enabled.
		/// </summary>
		public GridCell TutorialFocusCell
		{ 
			get { return (m_tutorial != null && m_tutorial.Enabled)? this.ClientRealmTutorial.FocusCell : null; }
		}
			
		/// <summary>
		/// Any one of the three named warning icons counts as important.
		/// </summary>
		public bool CellHasImportantIcon(GridCell cell)
		{
			return this.CellHasActionIcon(cell, "DisabledWarning") ||
				   this.CellHasActionIcon(cell, "WorkerWarning") ||
				   this.CellHasActionIcon(cell, "QuarryFullWarning");
		}

		public bool CellHasActionIcon(GridCell cell, string iconName = "")
		{
			return this.m_uiManager.CellHasActionIcon (cell, iconName);
		}
		
		public void OnRegistrationPanelClosed()
		{
			if(m_tutorial != null) this.ClientRealmTutorial.OnRegistrationPanelClosed();
		}

		public void OnAvatarNameAccepted()
		{
			if(m_tutorial != null) this.ClientRealmTutorial.OnAvatarNameAccepted();
		}

		/// <summary>
		/// The UI handles the icon click first, then the tutorial is told.
		/// </summary>
		public void OnGridCellIconClicked(ClientGridCell cell, string typeName)
		{
			this.UIManager.OnGridCellIconClicked(cell, typeName);
			if(m_tutorial != null)
			{
				this.ClientRealmTutorial.OnGridCellIconClicked(cell, typeName);
			}
		}
		
		/// <summary>
		/// The tutorial sees the click before the UI handles it.
		/// </summary>
		public void GlobalOnButtonClicked(UIButton button)
		{
			if(m_tutorial != null) this.ClientRealmTutorial.OnButtonClicked(button);
			this.UIManager.GlobalOnButtonClicked(button);
		}
		
		/// <summary>
		/// Tutorial dismissal takes precedence; the contextual advisor is told only when no
		/// tutorial is active.
		/// </summary>
		public void OnAdvicePanelDismissed() 
		{
			if(this.TutorialActive)
			{
				this.ClientRealmTutorial.OnAdvicePanelDismissed();	
			}
			else if(m_contextualAdvisor != null)
			{
				m_contextualAdvisor.OnAdvisorDismissed();
			}
		}
				
		/// <summary>
		/// Unlike advice dismissal, the tutorial and both quest systems are each notified when
		/// present.
		/// </summary>
		public void OnCelebrationPanelDismissed()
		{
			if(this.TutorialActive)
			{
				this.ClientRealmTutorial.OnCelebrationPanelDismissed();	
			}

			if(this.m_realmQuestsSystem != null)
			{
				m_realmQuestsSystem.OnCelebrationPanelDismissed();
			}
			
			if(this.m_battleQuestsSystem != null)
			{
				m_battleQuestsSystem.OnCelebrationPanelDismissed();
			}
		}
		
		public void ShowAdvisor(string message, AdvisorPanelMode mode)
		{
			this.UIManager.GamePanelManager.TryShowTutorialAdvisor(mode, message, false);
		}
		
		public void HideAdvisor(AdvisorPanelMode mode)
		{
			this.UIManager.GamePanelManager.HideAdvisor(mode);
		}
		
		/// <summary>
		/// Returns whether RealmCamera accepted the pan; the default zoom of -1 and the callback
		/// are passed through unchanged.
		/// </summary>
		public bool TryPanCamera (Vector3 target, float time, float zoom = -1f, RealmCamera.OnCameraPanComplete onPanComplete = null)
		{
			return m_realmCamera.TryBeginPan (target, time, zoom, onPanComplete);
		}
		
		/// <summary>
		/// Places the camera at once at zoom 1, without a pan.
		/// </summary>
		public void MoveCamera (Vector3 target)
		{
			m_realmCamera.Set (target, 1f);
		}
		
		public RealmCamera RealmCamera { get { return m_realmCamera; } }
		
		public bool CameraControllable { get { return m_realmCamera.Controllable; } }
		
		public void LockCameraInput (bool lockInput)
		{
			m_realmCamera.IsInputLocked = lockInput;
		}
		
		/// <summary>
		/// Null when the cell has no regrowth timer.
		/// </summary>
		public EventTimer GrassRankRegrowthTimer (GridCell cell)
		{
			if(m_regrowGrassTimers.ContainsKey(cell))
			{
				return m_regrowGrassTimers[cell];
			}
			
			return null;
		}

		/// <summary>
		/// Localizes the ID, then follows the string overload's rules.
		/// </summary>
		public void ShowMessage(LocalizedStringID stringID, bool showInTutorial = false, float extraTime = 0, bool truncateNumbers = true)
		{
			ShowMessage (m_languageManager.GetLocalizedString(stringID), showInTutorial, extraTime, truncateNumbers);
		}

		/// <summary>
		/// Null or empty text is dropped, and while a tutorial is active only messages flagged
		/// showInTutorial get through. Whether the active panel is an overlay is handed to the
		/// message bar.
		/// </summary>
		public void ShowMessage(string message, bool showInTutorial = false, float extraTime = 0, bool truncateNumbers = true)
		{
			if (string.IsNullOrEmpty (message))
				return;

			if (!TutorialActive || showInTutorial)
			{
				this.ClientRealm.MessageBar.ShowMessage (message, this.UIManager.GamePanelManager.ActivePanelIsOverlay, extraTime, truncateNumbers);
			}
		}

		public override bool IsWaterSource(GridCell cell)
		{
			return m_waterSources.ContainsKey(cell);
		}

		/// <summary>
		/// A source counts as temporary when its DeactivatingRegionIndex is 0 or more; a cell
		/// without a source is never temporary.
		/// </summary>
		public override bool IsTemporaryWaterSource(GridCell cell)
		{
			if(!IsWaterSource(cell))
			{
				return false;
			}

			return m_waterSources[cell].DeactivatingRegionIndex >= 0;
		}

		public bool IsSeaCell(GridCell cell)
		{
			return m_realm.RealmRenderer.WaterRenderer.IsSeaWater((ClientGridCell)cell);
		}

		public bool DismissNextFingerUp { get;set; }

		/// <summary>
		/// Destroys each water source object, empties the map, then destroys the carts.
		/// </summary>
		public void Destroy()
		{
			WaterSourcesDestroy ();
			m_cartsManager.Destroy();
		}

		/// <summary>
		/// Copies matches into a new list, so later changes to m_structures do not alter the
		/// result.
		/// </summary>
		public IEnumerable<ClientStructure> BurnableStructures()
		{
			List<ClientStructure> structures = new List<ClientStructure>();
			foreach(ClientStructure structure in m_structures)
			{
				if(structure.GridCell.CanBeginBurning)
				{
					structures.Add(structure);
				}
			}

			return structures;
		}

		#region Public methods

		/// <summary>
		/// Sets the bounds, then places the camera by priority: a new outpost centres on its first
		/// VikingOutpost cell, a starting tutorial uses the tutorial's first position with its y as
		/// zoom, else a saved profile gives position and zoom. With none of these,
		/// UpdateCameraBoundariesAndPosition is asked to pan into the new area. If the region grid
		/// has expanded, a 2-second pan to the region centre at zoom 1 follows and the flag is
		/// cleared so it runs once.
		/// </summary>
		public void SetInitialCamera()
		{
			string userName = Client.Instance.UserName;
			bool hasProfile = ClientProfile.HasRealmCameraInfo(RealmMode, userName);
			bool isTutorial = m_tutorial != null && m_tutorial.Enabled && this.ClientRealmTutorial.IsBeginning;
			bool isOutpostEntry = RealmMode == RealmModeType.Outpost && m_isNewlyCreatedOutpost;
			
			this.m_realmCamera.SetBoundaries(this.ClientRegionGrid);

			// Enable autopan if there isn't a set camera position and this isn't the outpost or
			// a tutorial, if so an empty vector is passed back from the function
			Vector3 lastOpenedRegionCenter = this.UpdateCameraBoundariesAndPosition(this.ClientRegionGrid, !hasProfile && !isTutorial && !isOutpostEntry);

			if(isOutpostEntry)
			{
				if(RealmMode == RealmModeType.Outpost)
				{
					// try to position the camera over the Viking outpost if it's a new outpost
					List<GridCell> cells = HexGrid.GetAllCellsOfType(GridCellType.VikingOutpost);
					if(cells.Count > 0)
					{
						ClientGridCell cell = (ClientGridCell)cells[0];
						m_realmCamera.Set(cell.Position2D, 1f);
					}
				}
			}
			else if(isTutorial)
			{
				m_realmCamera.Set(this.ClientRealmTutorial.FirstCameraPosition, this.ClientRealmTutorial.FirstCameraPosition.y);
			}
			else if(hasProfile) 
			{
				Vector3 position;
				float zoom;
				
				// set the camera to where it was when the game exited if there is a saved profile
				ClientProfile.GetRealmCameraInfo(this.RealmMode, userName, out position, out zoom);						
				m_realmCamera.Set(position, zoom);
			}

			if(this.m_regionGrid.HasExpanded)
			{
				// pan the camera to the centre of the last opened region if the discovery has been perfomed
				this.TryPanCamera(lastOpenedRegionCenter, 2f, 1f);
				this.m_regionGrid.HasExpanded = false;
			}
		}

		/// <summary>
		/// Centre of the current region in world units at y = 0: region (2, 1) with RegionWorldSize
		/// (100, 80) gives (250, 0, 120). Returns Vector3.zero when there is no current region.
		/// </summary>
		private static Vector3 LastOpenedRegionCenter(ClientRegionGrid regionGrid)
		{
			Region region = regionGrid.GetCurrentRegion();
			if(region == null)
			{
				return Vector3.zero;
			}
			Vector2 size = regionGrid.RegionWorldSize;
			return new Vector3((0.5f + (float)region.X) * size.x,  
			                   0,
			                   (0.5f + (float)region.Y) * size.y);
		}
		
		/// <summary>
		/// For a bridge cell with a structure, removes the tower models linking it to each
		/// neighbouring bridge that has a path structure and faces the same or the opposite
		/// direction; other cells return at once.
		/// </summary>
		public void RemoveAllBridgeConnection(ClientGridCell path)
		{
			if (path.IsBridge == false || !path.HasStructure)
			return;
			
			foreach(ClientGridCell cell in path.Neighbours)
			{
				ClientGridCell oCell = cell;
				if(oCell != null)
				{
					bool isBridge = oCell.CellType == GridCellType.Bridge;
					bool isConnected = isBridge && oCell.Structure != null && oCell.Structure.Path != null;
					bool faceSame = oCell.PathDirection == path.PathDirection;
					bool faceOpposite = oCell.PathDirection == HexDirection.Opposite(path.PathDirection);
					
					if (isBridge && isConnected && (faceSame || faceOpposite))
					{
						RemoveBridgeConnection(path, oCell);
					}
				}
			}
		}

		/// <summary>
		/// Checks the neighbour on each side along the path direction. A side qualifies when it is
		/// a bridge with a path structure aligned the same or the opposite way. Links without a
		/// model get a tower parented to the given model, then TowersBridgeConnection re-chooses
		/// arches and towers along the whole run.
		/// </summary>
		public void UpdateBridgeTowers(ClientGridCell path, GameObject model)
		{
			if (path.IsBridge == false || !path.HasStructure)
			return;

							
			GridCell neighbourPos = path.Neighbours[path.PathDirection];
			GridCell neighbourNeg = path.Neighbours[HexDirection.Opposite(path.PathDirection)];
			
			bool canDoBridgeTowers = neighbourPos != null && neighbourPos.CellType == GridCellType.Bridge;
			canDoBridgeTowers &= neighbourPos != null && neighbourPos.Structure != null && neighbourPos.Structure.Path != null;
			canDoBridgeTowers &= neighbourPos != null && (neighbourPos.PathDirection == path.PathDirection || neighbourPos.PathDirection == HexDirection.Opposite(path.PathDirection));

			bool canDoBridgeTowersNeg = neighbourNeg != null && neighbourNeg.CellType == GridCellType.Bridge;
			canDoBridgeTowersNeg &= neighbourNeg != null && neighbourNeg.Structure != null && neighbourNeg.Structure.Path != null;
			canDoBridgeTowersNeg &= neighbourNeg != null && (neighbourNeg.PathDirection == path.PathDirection || neighbourNeg.PathDirection == HexDirection.Opposite(path.PathDirection));
			
			if(canDoBridgeTowers && !BridgeTowerConnectionAlreadyExists(path, (ClientGridCell)neighbourPos))
			{
				CreateBridgeConnection (path, (ClientGridCell)neighbourPos, ClientRealm.PathSettingsQuality.BridgeTower, model.transform);
			}

			if(canDoBridgeTowersNeg && !BridgeTowerConnectionAlreadyExists(path, (ClientGridCell)neighbourNeg))
			{	
				CreateBridgeConnection (path, (ClientGridCell)neighbourNeg, ClientRealm.PathSettingsQuality.BridgeTower, model.transform);
			}
            TowersBridgeConnection(path,model);
		}

		/// <summary>
		/// Packs both cells' coordinates, each cast to a byte, into one int per direction; a link
		/// is stored under both, so either order finds it. Keys stay distinct only while
		/// coordinates fit 0 to 255.
		/// </summary>
		bool BridgeTowerConnectionAlreadyExists(ClientGridCell cellA, ClientGridCell cellB)
		{
			byte[] keyABytes = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
			byte[] keyBABytes = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
										
			int keyAB = BitConverter.ToInt32(keyABytes, 0);
			int keyBA = BitConverter.ToInt32(keyBABytes, 0);

			return m_bridgeTowers.ContainsKey(keyAB) || m_bridgeTowers.ContainsKey(keyBA);
		}

		/// <summary>
		/// Like BridgeTowerConnectionAlreadyExists, but also requires a non-null model under the
		/// key that matched.
		/// </summary>
		bool BridgeTowerConnectionAlreadyExistsModel(ClientGridCell cellA, ClientGridCell cellB)
		{
			byte[] keyABytes = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
			byte[] keyBABytes = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
			
			int keyAB = BitConverter.ToInt32(keyABytes, 0);
			int keyBA = BitConverter.ToInt32(keyBABytes, 0);

			return (m_bridgeTowers.ContainsKey(keyAB) && m_bridgeTowers[keyAB] != null) || 
				(m_bridgeTowers.ContainsKey(keyBA) && m_bridgeTowers[keyBA] != null);
		}

		/// <summary>
		/// Walks from path along PathDirection while linked models exist to reach one end of the
		/// bridge run, then walks back the other way collecting each linked pair. Runs of fewer
		/// than three links are all arches. Longer runs alternate arch and tower from the ends
		/// inward, and with an even count the two middle links share a part: four links give arch,
		/// tower, tower, arch; five give arch, tower, arch, tower, arch.
		/// </summary>
		void TowersBridgeConnection(ClientGridCell path, GameObject model)
		{
			List<Pair<ClientGridCell, ClientGridCell>> pairs = new List<Pair<ClientGridCell, ClientGridCell>>();
			ClientGridCell outerMostPathTilePositive = path;
			// The loop body is empty; the header only advances outerMostPathTilePositive to the
			// last cell of the linked run.
			for(ClientGridCell positiveNeighbour = outerMostPathTilePositive.Neighbours[path.PathDirection] as ClientGridCell; 
			    positiveNeighbour != null &&
				BridgeTowerConnectionAlreadyExistsModel(outerMostPathTilePositive, positiveNeighbour);
			    outerMostPathTilePositive = outerMostPathTilePositive.Neighbours[path.PathDirection] as ClientGridCell, positiveNeighbour = outerMostPathTilePositive.Neighbours[path.PathDirection] as ClientGridCell)
			{}
			
			ClientGridCell outerMostPathTileNegative = outerMostPathTilePositive;
			// The second walk starts at that end and records each linked pair while heading the
			// opposite way.
			for(ClientGridCell negativeNeighbour = outerMostPathTileNegative.Neighbours[HexDirection.Opposite(path.PathDirection)] as ClientGridCell; 
			    negativeNeighbour != null &&
				BridgeTowerConnectionAlreadyExistsModel(outerMostPathTileNegative, negativeNeighbour);
			    outerMostPathTileNegative = outerMostPathTileNegative.Neighbours[HexDirection.Opposite(path.PathDirection)] as ClientGridCell, negativeNeighbour = outerMostPathTileNegative.Neighbours[HexDirection.Opposite(path.PathDirection)] as ClientGridCell)
			{
				pairs.Add(new Pair<ClientGridCell, ClientGridCell>(outerMostPathTileNegative, negativeNeighbour));
			}
			
			// With one or two links every part is an arch, and the alternating layout below is
			// skipped.
			if(pairs.Count < 3)
			{
				foreach(Pair<ClientGridCell, ClientGridCell> pair in pairs)
				{
					ReplaceBridgeConnection(pair.First, pair.Second, ClientRealm.PathSettingsQuality.BridgeTowerArch);
				}
				return;
			}
			
			// partIndex counts from 1, so odd parts are arches and even parts are towers.
			int partIndex = 1;
			bool isOdd = (pairs.Count & 1) == 1;
			for(int index = 0; index < pairs.Count; ++index)
			{
				Pair<ClientGridCell, ClientGridCell> pair = pairs[index];
				ReplaceBridgeConnection(pair.First, pair.Second, partIndex % 2 == 1 ? ClientRealm.PathSettingsQuality.BridgeTowerArch : ClientRealm.PathSettingsQuality.BridgeTower);
				
				//With an even count the two middle parts are the same.
				if(isOdd || pairs.Count/2 != index+1)
				{
					partIndex++;
				}
			}

		}
		#endregion

		/// <summary>
		/// Called from UpdateBridgeTowers only after BridgeTowerConnectionAlreadyExists found
		/// neither key. The tower sits at the midpoint of the two cells at CellLevelHeight, on the
		/// reflection layer, with shadows off below high quality. The same object goes under both
		/// keys.
		/// </summary>
		void CreateBridgeConnection(ClientGridCell cellA, ClientGridCell cellB, GameObject model, Transform parent)
		{
			byte[] keyABytes = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
			byte[] keyBABytes = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
			
			int keyAB = BitConverter.ToInt32(keyABytes, 0);
			int keyBA = BitConverter.ToInt32(keyBABytes, 0);

			if(!m_bridgeTowers.ContainsKey(keyAB ) || !m_bridgeTowers.ContainsKey(keyBA) )
			{
				GameObject towerModel = UnityEngine.Object.Instantiate(model);
				if(towerModel != null)
				{
					if(!Client.PlatformQualitySettings.HighQuality)
					{
						towerModel.RecursiveShadowsOff();
					}
					towerModel.SetLayerRecursively(RealmRendering.ReflectionLayer);
					towerModel.transform.parent = parent;
					Vector3 position = (cellA.Position + cellB.Position) * 0.5f;
					position.y = ClientRealm.TerrainSettings.CellLevelHeight * 1f;
					towerModel.transform.position = position;
					// Yaw is the Unity angle of the A-to-B direction minus 90; C#'s % keeps the
					// sign, so a direction of 0 degrees gives -90, which Unity treats as 270.
					int angle = (HexDirection.ToUnityDegrees(cellA.DirectionTo(cellB, false)) - 90) % 360;
										
					towerModel.transform.rotation = new Quaternion(){
						eulerAngles = new Vector3(0, angle % 360, 0)
					};
					m_bridgeTowers.Add (keyAB, towerModel );
					m_bridgeTowers.Add(keyBA, towerModel);
				}
			}			
		}
		
		/// <summary>
		/// Swaps the model of an existing link for a new instance of the given prefab, keeping
		/// parent, position and rotation, then destroys the old one and stores the new one under
		/// both keys.
		/// </summary>
		void ReplaceBridgeConnection(ClientGridCell cellA, ClientGridCell cellB, GameObject model)
		{
			byte[] keyABytes = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
			byte[] keyBABytes = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
			
			int keyAB = BitConverter.ToInt32(keyABytes, 0);
			int keyBA = BitConverter.ToInt32(keyBABytes, 0);

			int[] keys = new []{keyAB, keyBA};
			foreach(int key in keys)
			{
				if(m_bridgeTowers.ContainsKey(key))
				{
					GameObject originalModel = m_bridgeTowers[key];
					if(originalModel != null)
					{
						GameObject towerModel = UnityEngine.Object.Instantiate(model);
						if(!Client.PlatformQualitySettings.HighQuality)
						{
							towerModel.RecursiveShadowsOff();
						}
						towerModel.SetLayerRecursively(RealmRendering.ReflectionLayer);
						
						// When the old model hangs under the model of a structure still being
						// built, the replacement gets the same construction darkening.
						if(	(cellA.IsBeingConstructed && (((ClientStructure)cellA.Structure).Model.transform == originalModel.transform.parent)) ||
							(cellB.IsBeingConstructed && (((ClientStructure)cellB.Structure).Model.transform == originalModel.transform.parent)))
						{
							towerModel.transform.MultiplyMeshMaterialMainColour(ClientStructure.ConstructionDarkenFactor);
						}
						towerModel.transform.parent = originalModel.transform.parent;
	
						towerModel.transform.position = originalModel.transform.position;
						towerModel.transform.rotation = originalModel.transform.rotation;
						UnityEngine.Object.Destroy(originalModel);
						
						m_bridgeTowers[keyAB] = towerModel;
						m_bridgeTowers[keyBA] = towerModel;
					}
					// The first key found ends the loop, even when its stored model is null; in
					// that case nothing is replaced.
					break;
				}
			}			
		}
		
		/// <summary>
		/// Destroys and forgets the link under both keys; keys that are absent are skipped.
		/// </summary>
		void RemoveBridgeConnection(ClientGridCell cellA, ClientGridCell cellB)
		{
			byte[] keyABytes = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
			byte[] keyBABytes = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
			
			int keyAB = BitConverter.ToInt32(keyABytes, 0);
			int keyBA = BitConverter.ToInt32(keyBABytes, 0);
			
			if(m_bridgeTowers.ContainsKey(keyAB))
			{
				if(m_bridgeTowers[keyAB] != null)
				{
					UnityEngine.Object.Destroy(m_bridgeTowers[keyAB]);
				}
				m_bridgeTowers.Remove(keyAB);
			}
			
			if(m_bridgeTowers.ContainsKey(keyBA))
			{
				if(m_bridgeTowers[keyBA] != null)
				{
					UnityEngine.Object.Destroy(m_bridgeTowers[keyBA]);
				}
				m_bridgeTowers.Remove(keyBA);
			}
		}
		
		/// <summary>
		/// Makes the next framerate check start a fresh sample window.
		/// </summary>
		public void ResetAndroidFramerateTimer ()
		{
			m_androidFramerateLastTime = -1f;
		}
		
		/// <summary>
		/// The order matters. Ambient managers, water and the camera instructor run every frame,
		/// while timers, tutorial, quests and camera need a positive Time.timeScale. UI and advisor
		/// always run, then the framerate check and held-finger pickups, then, unpaused, progress
		/// bars, cells, structures, mobiles, pickups, selection and region changes. deltaGameTime
		/// drives timers and mobiles; deltaRealtime drives only the duel countdown, which therefore
		/// keeps running while paused.
		/// </summary>
		public void FramestepUpdate (float deltaRealtime, float deltaGameTime, float addedTime)
		{	
			m_bridsMigratoryManager.Update();
			m_cartsManager.Update();

			WaterSourcesUpdate();
			this.CameraInstructor.FrameStepUpdate();
			// A timeScale of 0 freezes all timers and game logic, but the UI below still updates.
			if(UnityEngine.Time.timeScale > 0)
			{
				UpdateTimers(deltaGameTime, addedTime);

				if (TutorialActive) 
				{
					this.ClientRealmTutorial.FrameStepUpdate();
				}
				
				if(m_realmQuestsSystem != null)
				{
					this.m_realmQuestsSystem.FrameStepUpdate();
				}
				
				if(m_battleQuestsSystem != null)
				{
					this.m_battleQuestsSystem.FrameStepUpdate();
				}
				// Only update the camera when there is no screen texture 
				// otherwise it is not initialised properly for the texture we 
				// want to display
				if(this.ClientRealm.ScreenTexture == null && Client.TextureReconnect == null)
				{
					m_realmCamera.Update ();
				}
			}
			UIManager.FrameStepUpdate (deltaGameTime, m_realm.HasBlockingPendingMessage);
			
			if(m_contextualAdvisor != null)
			{
				m_contextualAdvisor.FrameStepUpdate();
			}	

			// The framerate check waits 10 seconds after level load and needs the advisor, through
			// which the lower-quality suggestion is delivered.
			if(m_contextualAdvisor != null && Time.timeSinceLevelLoad > 10f)
			{
				bool downgrade = this.UpdateAndroidFrameRate();
				if(downgrade)
				{
					m_contextualAdvisor.HandleGameAction(new ClientGameActionLowerQuality());
				}
			}

			HandleMagneticPickups();

			if(UnityEngine.Time.timeScale > 0)
			{
				ShowCellsActionProgress ();
				// Update cells
				ClientGridCell clientCell;
				GridCell[,] cells = HexGrid.Cells;
				int x, xl = cells.GetLength (0);
				int y, yl = cells.GetLength (1);
				for (x = 0; x < xl; ++x)
				{
					for (y = 0; y < yl; ++y)
					{
						clientCell = (ClientGridCell)cells [x, y];
						clientCell.FrameStepUpdate ();
					}
				}
				
				// Update structures
				foreach (ClientStructure structure in m_structures)
				{
					structure.FrameStepUpdate ();
				}
				
				// Update mobiles
				foreach (ClientMobile mobile in m_mobiles)
				{
					mobile.FrameStepUpdate (deltaGameTime);
				}
				
				m_pickups.Update();
				
				// Update UI selection
				if (CurrentSelection != null)
				{
					CurrentSelection.FrameStepUpdate (deltaGameTime);
				}
				
				// When region discovery changed the grid, camera bounds are updated, panning if it
				// expanded, both flags are cleared so this runs once, clouds are regenerated and
				// the selection is dropped.
				if (this.ClientRegionGrid.Dirty)
				{
					UpdateCameraBoundariesAndPosition (this.ClientRegionGrid, this.ClientRegionGrid.HasExpanded);
					this.ClientRegionGrid.Dirty = false;
					this.m_regionGrid.HasExpanded = false;
					RegenerateClouds ();
					ClearSelection ();
				}

			}

			if(m_realm.RealmRenderer != null)
			{
				m_realm.RealmRenderer.UpdateDirtyBatches();
			}

			CheckDuelTimerAndStartBattleIfNecessary (deltaRealtime);
		}

		/// <summary>
		/// A timeout above zero means a duel countdown is running.
		/// </summary>
		public bool HasPendingDuel ()
		{
			return ClientComponent.DuelDisplayTimeout > 0;
		}

		public void StartDuelTimer (float timeLeft)
		{
			ClientComponent.DuelDisplayTimeout = timeLeft;
		}

		/// <summary>
		/// Cell under the last touch position, found through NGUI's screen ray; null when the ray
		/// hits no cell.
		/// </summary>
		public ClientGridCell GetFingerCell ()
		{
			return m_hexGrid.GetCell (NGUIHelpers.ScreenPointToRay ((Vector3)UICamera.lastTouchPosition));
		}

		/// <summary>
		/// Two-dimensional cross product in the x-z plane, a.z·b.x − a.x·b.z; its sign tells on
		/// which side of b the vector a lies, and it is 0 when they are parallel.
		/// </summary>
		float AngleDir2D (Vector3 vectorA, Vector3 vectorB)
		{
			return (-vectorA.x * vectorB.z + vectorA.z * vectorB.x);
		}

		/// <summary>
		/// Counts the duel timeout down in real time. On crossing zero it is set to -1 before the
		/// PvP battle loads, so the load fires once: with 0.3 left and a 0.5 step the value reaches
		/// -0.2 and the battle loads.
		/// </summary>
		void CheckDuelTimerAndStartBattleIfNecessary (float deltaRealTime)
		{
			if (ClientComponent.DuelDisplayTimeout > 0.0f)
			{
				ClientComponent.DuelDisplayTimeout -= deltaRealTime;
				if (ClientComponent.DuelDisplayTimeout <= 0.0f)
				{
					ClientComponent.DuelDisplayTimeout = -1.0f;
					this.ClientRealm.LoadPvPBattleLevel();
				}
			}
		}

		/// <summary>
		/// Keeps one progress bar for each exclusive clearing or ice-breaking action whose target
		/// cell has no structure. It copies the bar map, removes the actions still wanted, destroys
		/// the bars left in the copy, then creates any missing bars and updates each bar's
		/// position, value and colour.
		/// </summary>
		void ShowCellsActionProgress ()
		{
			List<CellAction> newCellActionsForTransform = new List<CellAction> ();
			Dictionary<CellAction, UISlider> existingCellActionProgresses = new Dictionary<CellAction, UISlider> (m_cellProgressDisplays);
			List<CellAction> clearingActions = GetExclusiveCellActionsOfType (CellActionType.Clearing);
			List<CellAction> breakingIceActions = GetExclusiveCellActionsOfType (CellActionType.BreakingIce);
			
			foreach (CellAction clearAction in clearingActions)
			{
				if (!clearAction.TargetCell.HasStructure)
				{
					newCellActionsForTransform.Add (clearAction);
				}
			}
			
			foreach (CellAction breakingIceAction in breakingIceActions)
			{
				if (!breakingIceAction.TargetCell.HasStructure)
				{
					newCellActionsForTransform.Add (breakingIceAction);
				}
			}
			
			foreach (CellAction cellAction in newCellActionsForTransform)
			{
				if (existingCellActionProgresses.ContainsKey (cellAction))
				existingCellActionProgresses.Remove (cellAction);
			}
			
			foreach (KeyValuePair<CellAction, UISlider> kvp in existingCellActionProgresses)
			{
				UnityEngine.Object.Destroy (m_cellProgressDisplays [kvp.Key].gameObject);
				m_cellProgressDisplays.Remove (kvp.Key);
			}
			
			foreach (CellAction cellAction in newCellActionsForTransform)
			{
				if (!m_cellProgressDisplays.ContainsKey (cellAction))
				{
					m_cellProgressDisplays.Add (cellAction, CreateCellProgressDisplay ());
				}
				
				UISlider cellProgressDisplay = m_cellProgressDisplays [cellAction];
				
				Vector3 anchoredPosition = ((ClientGridCell)cellAction.TargetCell).NGUIPosition (UIAnchor.Side.Center);
				cellProgressDisplay.transform.localPosition = anchoredPosition;
				// The value has a floor of 4 / bar width, the fill bar's 4-pixel inset, so a
				// just-started action still shows a sliver: a width of 100 gives at least 0.04.
				cellProgressDisplay.value = Mathf.Max(4f / ClientRealm.RealmUISettings.UIConstructionProgressBarWidth ,cellAction.Progress);
				UIFilledSprite fillSprite = cellProgressDisplay.transform.FindIncludingInactive ("Foreground").GetComponent<UIFilledSprite> ();
				fillSprite.color = ProgressBarColor(ClientRealm.RealmUISettings, cellAction.EventTimer.Seconds, false);
			}
		}
		
		UISlider CreateCellProgressDisplay ()
		{
			// The template is looked up by name under the UI root, inactive objects included, and
			// cloned for every new bar.
			GameObject constructionProgressTemplate = ClientComponent.UIRoot.FindIncludingInactive ("StructureConstructionProgress").gameObject;
			
			GameObject instance = UnityEngine.Object.Instantiate (constructionProgressTemplate);
			
			Vector3 originalScale = instance.transform.localScale;
			// Reparenting keeps world scale and so changes the local scale; the clone's original
			// local scale is restored on the next line.
			instance.transform.parent = constructionProgressTemplate.transform.parent;
			instance.transform.localScale = originalScale;
			
			UISlider instanceSlider = instance.GetComponent<UISlider> ();
			
			instanceSlider.backgroundWidget.width = ClientRealm.RealmUISettings.UIConstructionProgressBarWidth;
			instanceSlider.foregroundWidget.width = (ClientRealm.RealmUISettings.UIConstructionProgressBarWidth - 4); // the +4 width is down to the background bar having a little outline relative to the fill bar
			
			instance.SetActive (true);
			
			return instance.GetComponent<UISlider> ();
		}
		
		/// <summary>
		/// Only pickups of no type or of the listed resource types are taken here; any other type
		/// returns false without touching the pickups.
		/// </summary>
		public bool TryTakeResourcePickups(GridCell cell)
		{
			if(cell.PickupsResourceType == ResourceType.None || cell.PickupsResourceType == ResourceType.Silver || cell.PickupsResourceType == ResourceType.Food || cell.PickupsResourceType == ResourceType.Wood || cell.PickupsResourceType == ResourceType.Stone || cell.PickupsResourceType == ResourceType.Worker || cell.PickupsResourceType == ResourceType.CraftingMaterial || cell.PickupsResourceType == ResourceType.SkilledWorker)
			{
				return TryTakePickups(cell);
			}

			return false;
		}

		/// <summary>
		/// Cells under invader lock refuse pickups. ResourceType.Count from the pickup system means
		/// nothing to take, and a positive amount taken is shown as a floating value.
		/// </summary>
		public bool TryTakePickups(GridCell cell)
		{
			if(cell.HasInvaderLock)
			{
				return false;
			}

			ResourceType resourceType = m_pickups.PickupResourceType((ClientGridCell)cell);
			if(resourceType != ResourceType.Count)
			{
				int value = m_pickups.TryTakePickups((ClientGridCell)cell, null);
				if(value > 0)
				{
					ShowPickupValue(resourceType, cell, value);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Chooses the post-crafting panel: nothing without an item, the failure panel for a failed
		/// result, the item menu when the result has not been seen, else a result panel by item
		/// type. Item types other than the four listed show nothing.
		/// </summary>
		public void TryShowPostCraftingPanel(GridCell cell)
		{
			CraftingItem craftingItem = this.ClientCraftingManager != null ? this.ClientCraftingManager.GetCraftingItem(cell) : null;
			if(craftingItem == null)
			{
				return;
			}

			if(this.ClientCraftingManager.GetCraftingQuality(craftingItem) == CraftingQualityType.Failed)
			{
				m_uiManager.GamePanelManager.TryShowCraftingFailedPanel(cell);
				return;
			}

			if(!craftingItem.HasSeenResult)
			{
				m_uiManager.GamePanelManager.TryShowCraftingItemMenuPanel(cell, false, CraftingItemType.None, 0, null, null);
				return;
			}

			switch(craftingItem.Type)
			{
			case CraftingItemType.Troopsequipments:
			case CraftingItemType.Medals:
				m_uiManager.GamePanelManager.TryShowEquipmentCraftingResultPanel(cell);
				break;

			case CraftingItemType.MilitaryUnit:
			case CraftingItemType.BattleConsumable:
				m_uiManager.GamePanelManager.TryShowCraftingResultPanel(cell);
				break;
			}
		}

		/// <summary>
		/// Floating worker icon placed 10 units above the cell.
		/// </summary>
		public void ShowWorkerAdjustment(ClientGridCell cell, bool skilled, int value = 1, float delay = 0)
		{
			WorkerAdjustmentAnimatedIcon icon = new WorkerAdjustmentAnimatedIcon(value, skilled, cell.Position + Vector3.up * 10f, delay);
			m_uiManager.ShowAnimatedIcon(icon);
		}

		/// <summary>
		/// Removes each icon shown for the cell and forgets the list, so a later
		/// ShowExtinguishedStructureIcons can show them again.
		/// </summary>
		public void HideExtinguishedStructureIcons(GridCell cell)
		{
			if(m_extinguishedIconLists.ContainsKey(cell))
			{
				foreach(AnimatedIcon2D icon in m_extinguishedIconLists[cell])
				{
					m_uiManager.RemoveAnimatedIcon(icon);
				}
				m_extinguishedIconLists.Remove(cell);
			}
		}

		/// <summary>
		/// One icon list per cell; a cell that already has one is left alone, so icons are never
		/// doubled.
		/// </summary>
		public void ShowExtinguishedStructureIcons(GridCell cell, GridCell castle, GridCell water)
		{
			if(!m_extinguishedIconLists.ContainsKey(cell))
			{
				List<AnimatedIcon2D> icons = new List<AnimatedIcon2D>
				{
					new ExtinguishedStructureAnimatedIcon((ClientGridCell)cell, (ClientGridCell)water)
				};
				foreach(AnimatedIcon2D icon in icons)
				{
					m_uiManager.ShowAnimatedIcon(icon);
				}
				m_extinguishedIconLists.Add(cell, icons);
			}
		}

		/// <summary>
		/// Sends SendMetrics;id;entry1;entry2 and so on, entries joined by ';'.
		/// </summary>
		public void SendMetrics(string id, string[] entries)
		{
			m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.SendMetrics, id, string.Join(";", entries)));
		}

		/// <summary>
		/// Stored per realm mode and user name; SetInitialCamera reads it back on the next start.
		/// </summary>
		public void SaveRealmCamera()
		{
			ClientProfile.SetRealmCameraInfo(RealmMode, Client.Instance.UserName, m_realmCamera.LookAtPos, m_realmCamera.NormalisedZoom);
		}

		void ClearFingerHeldCell()
		{
			this.ClientRealm.ClearFingerHeldCell ();
		}

		void HandleMagneticPickups()
		{
			float timeHeld;
			ClientGridCell pickupCell = this.ClientRealm.FingerHeldCell(out timeHeld);
			// A hold of 0.5 seconds or more counts as complete; clearing the held cell right after
			// keeps it from firing again on following frames.
			if(pickupCell != null && timeHeld >= 0.5f)
			{
				CellHeldCompleted(pickupCell);
				ClearFingerHeldCell();
			}
		}

		void DeserializeGatedContent(TextReader reader)
		{
			m_gatedContent = new ClientGatedContent(reader, this);
		}
		
		/// <summary>
		/// The tutorial hears every finger down, even ones then ignored. Pickups are handled only
		/// with no construction popup or modal panel, on a cell with pickups or a crafting
		/// reminder, and when the options panel is not showing action icons. Military buildings and
		/// churches open their panel; a blacksmith opens a post-crafting panel only for a crafted
		/// or failed item pickup.
		/// </summary>
		public void HandleFingerDownOnCell(ClientGridCell cell)
		{
			if(TutorialActive)
			{
				this.ClientRealmTutorial.OnFingerDownOnCell(cell);
			}

			if(cell.HasInvaderLock || this.RealmCamera.PanIsBlocking || (this.TutorialActive && !this.ClientRealmTutorial.IsSelectionAllowed(cell)))
			{
				return;
			}

			if(!m_uiManager.GamePanelManager.IsPanelVisible(GamePanelType.ConstructionPopupPanel) && !m_uiManager.GamePanelManager.HasActiveModalPanel)
			{
				if(this.CellHasCollectablePickups(cell) || this.UIManager.CellHasActionIcon(cell, "CraftingReminder"))
				{
					if(UIManager.GamePanelManager.ActiveOptionsPanel == null || !UIManager.GamePanelManager.ActiveOptionsPanel.IsShowingActionIcons)
					{
						bool showingCellOptionsPanel = false;

						switch(cell.CellType)
						{
						case GridCellType.Barracks:
						case GridCellType.ArcheryRange:
						case GridCellType.Stables:
						case GridCellType.KnightsQuarters:
						case GridCellType.Workshop:
						case GridCellType.VikingBarracks:
								if (TryChangeSelection(new CellSelection(cell, this)))
								{
									this.UIManager.GamePanelManager.TryShowUnitSelectionPanel(cell);
									showingCellOptionsPanel = true;
								}
							break;
						
						case GridCellType.Church:
							if (TryChangeSelection(new CellSelection(cell, this)))
							{
								this.UIManager.GamePanelManager.TryShowChurchPanel(cell);
								showingCellOptionsPanel = true;
							}
							break;
						
						case GridCellType.Blacksmith:
							// Only shows a crafting result panel when opening a Blacksmith which holds a crafted item with a collectable pickup
							if (TryChangeSelection(new CellSelection(cell, this)))
							{
								if(this.ClientCraftingManager != null && this.ClientCraftingManager.HasCraftingItemOnCell(cell))
								{
									if (this.CollectablePickupsType(cell) == ResourceType.CraftedItem ||
									    this.CollectablePickupsType(cell) == ResourceType.FailedCraftedItem)
									{
										this.ForceChangeSelection(new CellSelection(cell, this));
										showingCellOptionsPanel = true;
										ClientBlacksmithStructure blacksmith = cell.Structure as ClientBlacksmithStructure;
										if(blacksmith != null)
										{
											this.TryShowPostCraftingPanel(cell);
										}
									}
								}
							}
							break;								
						}
						bool pickupCollected = showingCellOptionsPanel;				
						// When a panel opened, the || short-circuit skips TryTakePickups; either
						// way the tutorial learns of a collection.
						pickupCollected = pickupCollected || this.TryTakePickups(cell);
						if(pickupCollected && this.TutorialActive)
						{
							this.ClientRealmTutorial.OnPickupCollected(cell);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Takes pickups from each cell within the castle's city range that is a non-base town
		/// cell, not invader-locked, with active pickups of no type, silver, workers or skilled
		/// workers, with the castle passed as the source; then clears the held cell.
		/// </summary>
		void TakeAllTownPickups(ClientGridCell castleCell)
		{
			Dictionary<GridCell, int> cellsInRange = castleCell.GetCellsInRange(castleCell.CityRange);
			foreach(GridCell cell in cellsInRange.Keys)
			{
				if(!cell.HasInvaderLock && cell.IsNonBaseTown && cell.HasActivePickups)
				{
					if(	cell.PickupsResourceType == ResourceType.None ||
						cell.PickupsResourceType == ResourceType.Silver ||
						cell.PickupsResourceType == ResourceType.Worker ||
						cell.PickupsResourceType == ResourceType.SkilledWorker)
					{
						m_pickups.TryTakePickups((ClientGridCell)cell, castleCell);
					}
				}
			}
			this.ClearFingerHeldCell();
		}

		/// <summary>
		/// The resource list starts with the collector's own resource. Sheep and cattle farms add
		/// honour, gold and crafting material; quarries add stone, crafting material, silver and
		/// gold; woodcutters and harbours add silver.
		/// </summary>
		void TakeAllCollectorsPickups (ClientGridCell collectorCell)
		{
			List<ResourceType> resourceTypes = new List<ResourceType>{collectorCell.CollectedResource};
			if(collectorCell.IsSheepFarm || collectorCell.IsCattleFarm)
			{
				resourceTypes.Add(ResourceType.Honour);
				resourceTypes.Add(ResourceType.Gold);
				resourceTypes.Add(ResourceType.CraftingMaterial);
			}
			else if(collectorCell.IsQuarry)
			{
				resourceTypes.Add(ResourceType.Stone);
				resourceTypes.Add(ResourceType.CraftingMaterial);
				resourceTypes.Add(ResourceType.Silver);
				resourceTypes.Add(ResourceType.Gold);
			}
			else if(collectorCell.IsWoodCutter || collectorCell.IsHarbour)
			{
				resourceTypes.Add(ResourceType.Silver);
			}

			// Harbours search a fixed range of 5, other collectors their CollectionRange; town and
			// invader-locked cells are skipped.
			Dictionary<GridCell, int> cellsInRange = collectorCell.GetCellsInRange(collectorCell.IsHarbour? 5 : collectorCell.CollectionRange);
			foreach(GridCell cell in cellsInRange.Keys)
			{
				if(cell.IsTown || cell.HasInvaderLock)
				{
					continue;
				}

				foreach(ResourceType type in resourceTypes)
				{
					if(cell.PickupsResourceType == type)
					{
						m_pickups.TryTakePickups(cell, collectorCell);
					}
				}
			}
			this.ClearFingerHeldCell();
		}

		/// <summary>
		/// Updates the camera bounds only when a last open region exists and returns the current
		/// region's centre; otherwise returns Vector3.zero and leaves the bounds alone.
		/// </summary>
		Vector3 UpdateCameraBoundariesAndPosition(ClientRegionGrid regionGrid, bool panIntoNewArea)
		{
			ClientRegion lastOpenRegion = regionGrid.GetLastOpenRegion();
			Vector3 center = Vector3.zero;
			if(lastOpenRegion != null)
			{
				center = LastOpenedRegionCenter(regionGrid);
				m_realmCamera.UpdateCameraBoundariesWhenRegionGridChanged(regionGrid, center, panIntoNewArea);
			}
			return center;
		}
		

		/// <summary>
		/// The shown amount is multiplied by 10 for silver, food, stone, wood and honour, so taking
		/// 3 silver shows 30. Gold and crafting material show as taken, and other types show
		/// nothing.
		/// </summary>
		void ShowPickupValue(ResourceType resource, GridCell cell, int value)
		{
			int factor = 1;
			switch(resource)
			{
			case ResourceType.Gold:
			case ResourceType.CraftingMaterial:
				break;
				
			case ResourceType.Silver:
			case ResourceType.Food:			
			case ResourceType.Stone:
			case ResourceType.Wood:
			case ResourceType.Honour:
				factor = 10;
				break;
				
			default:
				return;
			}
			
			PickupResourceValueAnimatedIcon icon = new PickupResourceValueAnimatedIcon(value * factor, ((ClientGridCell)cell).Position + Vector3.up * 10f);
			m_uiManager.ShowAnimatedIcon(icon);
		}		
		
		/// <summary>
		/// Bulk collection runs only when the held cell has no active pickups of its own: a
		/// collector gathers around itself, a castle gathers its town.
		/// </summary>
		public void CellHeldCompleted(ClientGridCell cell)
		{
			if(cell.HasActivePickups == false)
			{
				if(cell.IsCollector)
				{
					TakeAllCollectorsPickups(cell);
				}
				else if(cell.IsCastle)
				{
					TakeAllTownPickups(cell);
				}
			}
			if(TutorialActive) this.ClientRealmTutorial.OnCellHeld (cell);

		}
		
		/// <summary>
		/// Advances every timer this state holds by one step: advisor, mission timers, master
		/// cooldowns, season, exclusive and non-exclusive cell actions, trees, grass and unit
		/// healing. FramestepUpdate passes deltaGameTime as the deltaRealtime argument.
		/// </summary>
		void UpdateTimers(float deltaRealtime, float addedTime)
		{
			if(m_advisorTimer != null)
			{
				TryUpdateEventTimer(m_advisorTimer, deltaRealtime, addedTime);
			}

			if(this.Missions != null)
			{
				foreach(EventTimer timer in this.Missions.Timers)
				{
					TryUpdateEventTimer(timer, deltaRealtime, addedTime);
				}
			}

			// master cooldowns
			foreach(AssignableMasterDetails details in this.AssignableMasters.Values)
			{
				if(details.OnCooldown)
				{
					TryUpdateEventTimer(details.EventTimer, deltaRealtime, addedTime);
				}
			}

			TryUpdateEventTimer(m_seasonTimer, deltaRealtime, addedTime);

			// exclusive actions
			foreach(CellAction cellAction in m_exclusiveCellActions.Values)
			{
				TryUpdateEventTimer(cellAction.EventTimer, deltaRealtime, addedTime);
			}
			
			// non-exclusive actions
			foreach(List<CellAction> cellActions in m_nonExclusiveCellActions.Values)
			{
				foreach(CellAction cellAction in cellActions)
				{
					TryUpdateEventTimer(cellAction.EventTimer, deltaRealtime, addedTime);
				}
			}
					
						
			// trees
			foreach(KeyValuePair<uint, EventTimer> kvp in m_treeTimers)
			{
				TryUpdateEventTimer(kvp.Value, deltaRealtime, addedTime);
			}
			
			// grass regrowth
			foreach(KeyValuePair<GridCell, EventTimer> kvp in m_regrowGrassTimers)
			{
				TryUpdateEventTimer(kvp.Value, deltaRealtime, addedTime);
			}
			
			// healing units regeneration timers
			foreach(KeyValuePair<int, EventTimer> kvp in this.UnitsHealingTimers)
			{
				TryUpdateEventTimer(kvp.Value, deltaRealtime, addedTime);
			}
		}
		
		/// <summary>
		/// Null and paused timers are skipped.
		/// </summary>
		static void TryUpdateEventTimer(EventTimer timer, float timePassed, float addedTime)
		{
			if(timer != null && !timer.IsPaused)
			{
				// If the server advanced this timer and time was added this frame, the added time
				// is taken out of the step; the advance total is then reset either way.
				if(addedTime > 0 && timer.ServerTimeAdvanceTotal > 0f)
				{
					timePassed -= addedTime;
				}
				timer.ServerTimeAdvanceTotal = 0f;
				// Seconds never drops below PausedTime: 100 with a step of 1.5 and 1 added gives
				// 99.5, while 0.2 with a step of 1.5 and PausedTime 0 gives 0.
				timer.Seconds = System.Math.Max(timer.PausedTime, timer.Seconds - timePassed);
			}
		}
		
		/// <summary>
		/// Returns true at most once per sample window, and only when that window's average
		/// framerate is too low.
		/// </summary>
		bool UpdateAndroidFrameRate()
		{
			// Starting fresh, and restarting while the lower-quality confirmation panel is open,
			// means that panel's own frames never count.
			if(m_androidFramerateLastTime < 0 || this.UIManager.GamePanelManager.ActivePanelType == GamePanelType.ConfirmLowerQualityPanel)
			{
				m_androidFramerateLastTime = Time.realtimeSinceStartup;
				m_androidFramerateTestTicks = 0;
				m_androidFramerateTotal = 0;
				return false;
			}
			
			if(Time.deltaTime <= AndroidFramerateMaxFrameMS)
			{
				m_androidFramerateTotal += Time.deltaTime;
				++m_androidFramerateTestTicks;			
				if(m_androidFramerateTotal >= AndroidFramerateSampleSeconds)
				{
					// Setting -1 makes the next call open a new window, whatever this window's
					// result.
					m_androidFramerateLastTime = -1;
					// Average frame time, then frames per second: 30 seconds over 500 frames is
					// 0.06 s a frame, about 16.7 FPS, below the threshold of 20; over 1200 frames
					// it is 40 FPS.
					float averageFramerateMS = m_androidFramerateTotal / m_androidFramerateTestTicks;
					
					float averageFramerateFPS = 1.0f / averageFramerateMS;
					Debug.Log ("Time passed: " + m_androidFramerateTotal + ". Average FPS: " + averageFramerateFPS);
					// A quality index of 0 never triggers, so the lowest setting is not downgraded
					// further.
					if(Client.Instance.OptionsSettings.QualityIndex > 0 && averageFramerateFPS < AndroidFramerateMinThresholdFPS)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		void RegenerateClouds()
		{
			m_realm.RealmRenderer.CloudRenderer.GenerateCloudGeometry();
		}

		//Camera Callback Methods
		void OnCameraMoved()
		{	
			// Runs on every camera move through the callback given to RealmCamera in the
			// constructor; each structure and mobile repositions its progress bar.
			foreach(ClientStructure structure in m_structures)
			{
				structure.UpdateProgressBarPosition();
			}
			foreach(ClientMobile mobile in m_mobiles)
			{
				mobile.UpdateProgressBarPosition();
			}
			
		}


		/// <summary>
		/// Registers the structure for per-frame updates and adds its cell to the castle, market or
		/// cattle farm list by cell type; null is ignored.
		/// </summary>
		public void OnStructureCreated (ClientStructure structure)
		{
			if(structure != null)
			{
				m_structures.Add (structure);
				
				if(structure.GridCell.CellType == GridCellType.Base)
				{
					m_constructedCastles.Add (structure.GridCell);
				}
				else if(structure.GridCell.CellType == GridCellType.Market)
				{
					m_constructedMarkets.Add (structure.GridCell);
				}					
				else if(structure.GridCell.CellType == GridCellType.CattleFarm)
				{
					m_constructedCattleFarms.Add (structure.GridCell);
				}
			}
		}
		
		/// <summary>
		/// Removes the structure from the update list and from the castle or market list.
		/// </summary>
		public void OnStructureDestroyed (ClientStructure structure)
		{
			if(structure != null)
			{
				m_structures.Remove (structure);
				
				if(structure.GridCell.IsCastle)
				{
					m_constructedCastles.Remove (structure.GridCell);
				}
				else if(structure.GridCell.IsMarket)
				{
					m_constructedMarkets.Remove (structure.GridCell);
				}

				// If a church goes while the power tab of the setups group is open, the panel is
				// hidden and reopened on the same tab so it rebuilds.
				if(structure.GridCell.IsChurch)
				{
					// church may has been deleted add basic power setting panel.
					if(UIManager.GamePanelManager.ActivePanelType == GamePanelType.SetupsPanelGroupPanel && UIManager.GamePanelManager.CurrentSetupsPanelGroupTab == SetupsPanelGroupTabType.Power)
					{
						UIManager.GamePanelManager.HideCurrentPanel();
						
						UIManager.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Power);
					}
				}				
			}
		}
		public void OnMobileCreated (ClientMobile mobile)
		{
			m_mobiles.Add (mobile);
		}
		
		public void OnMobileDestroyed (ClientMobile mobile)
		{
			m_mobiles.Remove (mobile);
		}
		
		/// <summary>
		/// Zoom is applied only when the camera is controllable and no modal panel is open.
		/// </summary>
		public void Zoom (float delta)
		{
			if (m_realmCamera.Controllable)
			{
				if (!m_uiManager.GamePanelManager.HasActiveModalPanel)
				{
					m_realmCamera.Zoom (delta);
				}
			}
		}

		bool IsOverPickup
		{
			get
			{ 
				ClientGridCell cell = GetFingerCell();
				return cell != null && m_pickups.Contains(cell, true);
			}
		}

		/// <summary>
		/// Dragging needs a controllable camera, no modal or overlay panel, no pickup under the
		/// finger and no cross-fade texture; StartDrag, FingerDrag and EndDrag each re-check it.
		/// </summary>
		public bool CanDragCamera 
		{
			get 
			{
				return 	m_realmCamera.Controllable && 
						!m_uiManager.GamePanelManager.HasActiveModalPanel && 
						!m_uiManager.GamePanelManager.ActivePanelIsOverlay && 
						!this.IsOverPickup &&
						this.ClientRealm.ScreenTexture == null;
			} 
		}
				
		/// <summary>
		/// Records the touch point in screen and world terms so FingerDrag can measure from it.
		/// </summary>
		public void StartDrag (Vector3 position)
		{
			if (CanDragCamera)
			{
				m_startDrag2D = (Vector2)UICamera.lastTouchPosition;
				m_planeDrag = new Plane (-Camera.main.transform.forward, position);
				float rayDist;
				Ray ray = Camera.main.ScreenPointToRay ((Vector3)m_startDrag2D);
				m_planeDrag.Raycast (ray, out rayDist);
				m_startDrag3D = ray.GetPoint (rayDist);
				m_realmCamera.StartDrag ();
			}
		}
		
		/// <summary>
		/// Accumulates the screen delta, casts onto the drag plane again and takes the world offset
		/// from the current hit back to the start point. Adding it to the camera position gives a
		/// target whose z is pushed by forward.z × height / |forward.y|; the flattened x and z go
		/// to RealmCamera.Drag with the raw screen delta.
		/// </summary>
		public void FingerDrag (Vector2 delta)
		{		
			if (CanDragCamera)
			{	
				m_startDrag2D += delta;
				
				// Calculating apparent world-space delta and checking the plane in front of the camera, not the point on the geometry behind the screen location
				
				float rayDist;
				Ray ray = Camera.main.ScreenPointToRay ((Vector3)m_startDrag2D);
				m_planeDrag.Raycast (ray, out rayDist);
				Vector3 endPoint1 = ray.GetPoint (rayDist);
				Vector3 delta1 = m_startDrag3D - endPoint1;
				Vector3 endPoint2 = Camera.main.transform.position + delta1;
				Vector3 delta2ToFlattenVector = new Vector3 (endPoint2.x, 0, endPoint2.z + Camera.main.transform.forward.z * Camera.main.transform.position.y / Mathf.Abs (Camera.main.transform.forward.y));
								
				m_realmCamera.Drag (delta, new Vector3 (delta2ToFlattenVector.x, 0, delta2ToFlattenVector.z));
			}
		}
		
		public void EndDrag ()
		{
			if (CanDragCamera)
			{		
				m_realmCamera.EndDrag ();
			}
		}

		
		/// <summary>
		/// Ignored while a pan blocks, when the tutorial disallows the cell, and for a null cell.
		/// The UI gets the first claim on the click and locked cells do nothing. A mobile on the
		/// cell is selected in preference to the cell, while sea cells and cells not unlocked clear
		/// the selection.
		/// </summary>
		public void FingerUp (ClientGridCell newCell, GameObject button = null)
		{
			if(this.RealmCamera.PanIsBlocking || (this.ClientRealmTutorial != null && !this.ClientRealmTutorial.IsSelectionAllowed(newCell))) return;
				
			if (newCell == null)
			{
				return;		
			} 
			
			if (this.UIManager.OnGridCellClicked (newCell, button))
			{
				return;
			}
			
			if (! newCell.IsUnlocked)
			{
				return;
			}
			
			ClientMobile mobile = newCell.ClientMobile;
			if (mobile != null)
			{
				TryChangeSelection (new MobileSelection (mobile, this));
			}
			else
			{
				if (newCell.IsSea || newCell.LockType != GridCellLockingType.Unlocked)
				{
					ClearSelection ();
				}
				else
				{
					TryChangeSelection (new CellSelection (newCell, this));
				}
			}
		}
		
		/// <summary>
		/// Clears both the local selection and the UI's.
		/// </summary>
		public void ClearSelection ()
		{
			CurrentSelection = null;
			UIManager.TryChangeSelection (null);
		}
		
		/// <summary>
		/// Rebuilds a selection item for the current cell, a mobile one if the cell has a mobile,
		/// and hands it to the UI without changing CurrentSelection.
		/// </summary>
		public void RefreshSelection ()
		{
			if (CurrentSelection != null)
			{
				SelectionItem reselectionItem;
				if (CurrentSelection.Cell.Mobile != null)
				{
					reselectionItem = new MobileSelection (CurrentSelection.Cell.ClientMobile, this);
				}
				else
				{
					reselectionItem = new CellSelection (CurrentSelection.Cell, this);
				}
				UIManager.OnItemReselected (reselectionItem);
			}
		}

		/// <summary>
		/// Skips TryChangeSelection's checks and its advisor, tutorial and OnSelection
		/// notifications; the UI is updated before CurrentSelection.
		/// </summary>
		public void ForceChangeSelection(SelectionItem newSelection)
		{
			this.UIManager.ChangeSelectionActual(newSelection, true);
			CurrentSelection = newSelection;
		}
		
		/// <summary>
		/// Refused while a modal or overlay panel is up or the cell's region is closed. Once the UI
		/// accepts, the advisor and tutorial are told, and the structure's OnSelection runs only
		/// when the cell differs from the previous selection, so reselecting the same cell does not
		/// repeat it.
		/// </summary>
		public bool TryChangeSelection (SelectionItem newSelection)
		{
			if (UIManager.GamePanelManager.HasActiveModalPanel || UIManager.GamePanelManager.ActivePanelIsOverlay || !newSelection.Cell.Region.IsOpen)
			{
				return false;
			}
			
			var selectionChanged = false;
			if (UIManager.TryChangeSelection (newSelection))
			{
				bool newCell = ((CurrentSelection != null ? CurrentSelection.Cell : null) != newSelection.Cell);
				CurrentSelection = newSelection;
				if(this.m_contextualAdvisor != null)
				{
					m_contextualAdvisor.HandleGameAction(new ClientGameActionSelectCell(CurrentSelection.Cell));
				}
				if (TutorialActive) 
				{
					this.ClientRealmTutorial.OnItemSelected (newSelection);
				}
				
				if (CurrentSelection.Cell.Structure != null && newCell)
					((ClientStructure)CurrentSelection.Cell.Structure).OnSelection ();
				
				selectionChanged = true;
			}
			
			return selectionChanged;
		}
		
		public override int GetSpeedupCost(int remainingSeconds)
		{
			return m_realm.GetSpeedupCost(remainingSeconds);
		}
		
		public override ConstructionCost GetUpgradeCost (GridCellType cellType, int tier)
		{
			return m_realm.GetUpgradeCost (cellType, tier);
		}

		public int GetConstructionSeconds(GridCellType cellType, int tier)
		{
			return m_realm.GetConstructionSeconds(cellType, tier);
		}
		
		public override ConstructionCost GetConstructionCost (GridCellType cellType)
		{
			return m_realm.GetConstructionCost (cellType);
		}
		
		public override ConstructionCost GetConstructionCost (MobileType mobileType)
		{
			return m_realm.GetConstructionCost (mobileType);
		}
		
		public override float GetDemolishTimeFactor (bool ruined)
		{
			return m_realm.GetDemolishTimeFactor (ruined);
		}	
		
		public string GetUnitNameString (UnitType unitType)
		{
			return m_languageManager.GetLocalizedString (UnitTypeInfo.GetNameLocalizedStringID (unitType));
		}
		
		/// <summary>
		/// Sums attack, defence and charge, each with its buffs, plus ranged attack for ranged
		/// units, using the setup fetched with 0: 6 + 4 + 5 + 2 = 17.
		/// </summary>
		public int GetUnitStatsValue (MilitaryConfig.Unit unit)
		{
			BattleSystemSetup.UnitSetup unitSetup = this.BattleSystemSettings.GetUnitSetup (unit.Type, 0);
			
			return (unitSetup.Attack + unit.AttackBuffTotal + unitSetup.Defence + unit.DefenceBuffTotal +  + unitSetup.Charge + unit.ChargeBuffTotal) +
				(UnitTypeInfo.IsRangedUnit (unit.Type) ? (unitSetup.RangeAttack + unit.RangeAttackBuffTotal) : 0);
		}

		/// <summary>
		/// Same values as GetUnitStatsValue but as tagged text, such as
		/// &lt;Attack&gt;6&lt;Defence&gt;4&lt;Charge&gt;5, with &lt;Ranged&gt; only for ranged
		/// units.
		/// </summary>
		public string GetUnitStatsString (MilitaryConfig.Unit unit)
		{
			BattleSystemSetup.UnitSetup unitSetup = this.BattleSystemSettings.GetUnitSetup (unit.Type, 0);
			string unitStatsString = string.Empty;
			
			unitStatsString += "<Attack>" + (unitSetup.Attack + unit.AttackBuffTotal);
			unitStatsString += "<Defence>" + (unitSetup.Defence + unit.DefenceBuffTotal);
			unitStatsString += "<Charge>" + (unitSetup.Charge + unit.ChargeBuffTotal);
			if (UnitTypeInfo.IsRangedUnit (unit.Type))
			{
				unitStatsString += "<Ranged>" + (unitSetup.RangeAttack + unit.RangeAttackBuffTotal);
			}
			return unitStatsString;
		}
		
		/// <summary>
		/// The star count is the home building's tier + 1 for connected regular units, 0 for
		/// disconnected ones, and the highest castle tier + 1 for militia. It is then raised to at
		/// least RankIndex + 1.
		/// </summary>
		public string GetUnitRankString (MilitaryConfig.Unit unit)
		{
			int rankCount = 0;
			if (!unit.IsMilitia)
			{
				if (!unit.IsDisconnected)
				{
					GridCell homeCell = this.HexGrid.GetCell (unit.GridCellX, unit.GridCellY);
					if(homeCell != null)
					{
						rankCount = homeCell.Tier + 1;
					}
				}
			}
			else
			{
				foreach (GridCell cell in this.CastleCells)
				{
					if (cell.Tier > rankCount)
					{
						rankCount = cell.Tier;
					}
				}
				rankCount++;
			}
			rankCount = Mathf.Max (rankCount, unit.RankIndex + 1);
			
			if (rankCount > 0)
			{
				string rankString = string.Empty;
				// Stars up to RankIndex are lit: a count of 3 with RankIndex 0 gives
				// <Star><StarDisabled><StarDisabled>.
				for (int i = 0; i < rankCount; i++)
				{
					rankString += unit.RankIndex >= i ? "<Star>" : "<StarDisabled>";
				}

				return rankString;
			}
			else
			{
				// Reached only when the count is still 0, which needs a RankIndex below 0 and no
				// tier.
				return UIArmyLayout.GetRankString (unit.Type, unit.RankIndex, "<Star>");
			}
		}
		
		public string GetUnitDescriptionString (UnitType unitType)
		{
			return m_languageManager.GetLocalizedString (UnitTypeInfo.GetDescriptionLocalizedStringID (unitType));
		}
		
		/// <summary>
		/// Checks in order: wounded, detached, unsupported; a healthy unit gets the Ready text only
		/// when showReady is set, else an empty string.
		/// </summary>
		public string GetUnitStatusString (MilitaryConfig.Unit unit, bool showReady = false)
		{
			if (IsUnitWounded (unit.ID))
				return m_languageManager.GetLocalizedString (LocalizedStringID.ArmySetup_Status_Depleted);
			
			if (unit.IsDisconnected)
				return m_languageManager.GetLocalizedString (LocalizedStringID.ArmySetup_Status_Detached);
			
			if (! IsUnitSupported (unit))
				return m_languageManager.GetLocalizedString (LocalizedStringID.ArmySetup_Status_Unsupported);
			
			return showReady ?  m_languageManager.GetLocalizedString (LocalizedStringID.ArmySetup_Status_Ready) : string.Empty;
		}
		
		/// <summary>
		/// Searches regular missions, then special ones, for a Name match and returns that entry's
		/// NameStringID; null when neither list has it.
		/// </summary>
		public string GetMissionIDFromName(string nameStringID)
		{
			foreach(BattleSystemSetup.MissionSetup set in this.ClientRealm.BattleSystemSettings.Missions)
			{
				if(set.Name == nameStringID)
				{
					return set.NameStringID;
				}
			}
			foreach(BattleSystemSetup.MissionSetup set in this.ClientRealm.BattleSystemSettings.SpecialMissions)
			{
				if(set.Name == nameStringID)
				{
					return set.NameStringID;
				}
			}
			return null;
		}
		
		public void OnPickedUp (ClientGridCell cell, UnitType unitSelection)
		{
			m_pickups.OnPickedUp(cell, unitSelection);
		}
		
		/// <summary>
		/// The acknowledgement reads m_lastBattleResults, so it is sent before the field is
		/// cleared; duel results also update the PvP rank.
		/// </summary>
		public void OnUserConfirmedBattleResults ()
		{
			if (m_lastBattleResults == null)
				return;			
			
			IssueAcknowledgeBattleResult ();
			
			if (m_lastBattleResults.WasDuelBattle)
			{	
				this.PVPRank.Modify (m_lastBattleResults.PlayerWon, m_lastBattleResults.Friendly);
			}

			m_lastBattleResults = null;
		}				
		
		/// <summary>
		/// Projects both cells to screen space, flips y to a top-down origin and takes the unsigned
		/// angle between the from-minus-to vector and (-1, 0, 0); AngleDir2D supplies the sign. The
		/// arrow is drawn on the target cell with that rotation.
		/// </summary>
		public void ShowArrowIcon (GridCell cellFrom, GridCell cellTo, string name)
		{
			Vector3 anchoredPositionFrom = ((ClientGridCell)cellFrom).Position2D;
			anchoredPositionFrom = Camera.main.WorldToScreenPoint (anchoredPositionFrom);
			anchoredPositionFrom.y = Screen.height - anchoredPositionFrom.y;
			
			Vector3 anchoredPositionTo = ((ClientGridCell)cellTo).Position2D;
			anchoredPositionTo = Camera.main.WorldToScreenPoint (anchoredPositionTo);
			anchoredPositionTo.y = Screen.height - anchoredPositionTo.y;
			
			Vector3 dirVector2D = anchoredPositionFrom - anchoredPositionTo;
			Vector3 aboveVector2D = new Vector3 (-1.0f, 0, 0);
			
			float angle= Vector3.Angle (dirVector2D, aboveVector2D);
			float dir = AngleDir2D (dirVector2D, aboveVector2D);
			
			if (dir < 0)
				angle = -angle;
			
			this.UIManager.ShowGridCellIcon((ClientGridCell)cellTo, Vector3.zero, name, IconType.Arrow, Color.white, Vector3.one, true, angle, true);	
		}
		
		/// <summary>
		/// A friendly-duel search closes an open overlay panel. If no opponent was found, a message
		/// chosen by the response is shown with the friend's name, when the name is known. All
		/// other outcomes go to the panel manager. The friend ID is reset to -1 in every case.
		/// </summary>
		public void OnMatchmakingEnded (bool opponentFound, bool failed, FriendlyDuelResponseType friendlyDuelResponse, string opponentName, PortraitConfig opponentPortraitConfig, MilitaryConfig opponentMilitaryConfig)
		{
			this.HasActiveOpponentSearch = false;
			
			if (m_matchmakingFriendID > 0 && this.UIManager.GamePanelManager.ActivePanelIsOverlay)
			{
				this.UIManager.GamePanelManager.HideCurrentPanel();
			}
			
			if (m_matchmakingFriendID > 0 && !opponentFound)
			{				
				LocalizedStringID stringID = LocalizedStringID.None;
				switch (friendlyDuelResponse)
				{
				case FriendlyDuelResponseType.None:
				case FriendlyDuelResponseType.Timedout:
					stringID = LocalizedStringID.FriendlyDuel_Message_NoResponse;
					break;
					
				case FriendlyDuelResponseType.Decline:
					stringID = LocalizedStringID.FriendlyDuel_Message_Declined;
					break;
					
				case FriendlyDuelResponseType.Postpone:
					stringID = LocalizedStringID.FriendlyDuel_Message_NotReady;
					break;
				
				case FriendlyDuelResponseType.Error:
					stringID = LocalizedStringID.FriendlyDuel_Message_Error;
					break;
				}
				
				if (stringID != LocalizedStringID.None)
				{
					string name = m_friendsDetails.GetFriendName(m_matchmakingFriendID);
					if(name != null)
					{
						ShowMessage(string.Format (m_languageManager.GetLocalizedString (stringID), name));
					}
				}
			}
			else
			{
				this.UIManager.GamePanelManager.OnMatchmakingEnded (opponentFound, failed, opponentName, opponentPortraitConfig, opponentMilitaryConfig);
			}
			
			m_matchmakingFriendID = -1;
		}
		
		/// <summary>
		/// Applies the portrait locally and to the avatar display, then sends its serialized form.
		/// </summary>
		public void SetPortraitSetup (PortraitConfig settings)
		{
			ClientRealm.AvatarPortraitConfig = settings;
			this.UIManager.GamePanelManager.UpdateUserAvatar(settings);
			
			this.IssueApplyAvatarPortraitSettings (PortraitConfig.Serialize (settings));
		}
		
		public void SetCrestSetup (CrestConfig settings)
		{
			// we should update the local data as soon as possible.
			// because it can be used in list build, like VikingOutpost panel.
			// and the server update may happen late.
			ClientRealm.AvatarCrestConfig = settings;
			Client.Instance.CreateClientCrestTexture (settings);
			
			this.IssueApplyAvatarCrestSettings (CrestConfig.Serialize (settings));

			// this method only convert crest colours to vikingsBoats equivalents.
			// carried on settings from outpost.
			// doesn't affect data stored in server side.
			ClientRealm.VikingsBoatsSettings.ActualizeColors();
		}

		public override void SetPlayerResource (ResourceType resourceType, int value)
		{
			base.SetPlayerResource(resourceType, value);
			this.SetTopPanelResourcesText();
		}

		/// <summary>
		/// Clamped like the city limits, so a tier past the end uses the last range; 0 for building
		/// types without an entry.
		/// </summary>
		public int StructureCollectionRange(GridCellType cellType, int tier)
		{
			int range = 0;
			if(m_structureCollectionRanges.ContainsKey (cellType))
			{
				int[] ranges = m_structureCollectionRanges[cellType];
				
				range = ranges[Math.Min (ranges.Length - 1, tier)];
			}
			return range;
		}

		/// <summary>
		/// Reads tokens until ClientRealmStateEnd, each case consuming its own payload. An
		/// exception in a case is logged and the loop goes on from wherever the reader stopped.
		/// Panel snapshots taken before reading are compared with fresh ones afterwards. Structures
		/// and mobiles that are dirty or sit on updated cells rebuild their displays, and the
		/// returned set holds the grid's updated cells plus those of rebuilt structures.
		/// </summary>
		public HashSet<ClientGridCell> DeserializeState (TextReader reader)
		{
			// Battle results survive only if this update carries a BattleResults token; the
			// advisor timer below is reset the same way.
			m_lastBattleResults = null;

			SetupsPanelsGroupStateData setupsPanelsGroupStateData = new SetupsPanelsGroupStateData(this);
			RecordsPanelGroupStateData recordsPanelGroupStateData = new RecordsPanelGroupStateData(this);
			BattlePanelsStateData battlePanelsStateData = new BattlePanelsStateData(this);
			QuestInfoPanelStateData questInfoPanelStateData = new QuestInfoPanelStateData(this);

			FriendsDetails newFriendsDetails = null;

			bool tutorialActive = false;
			
			m_advisorTimer = null;
			HashSet<ClientGridCell> updatedCells = new HashSet<ClientGridCell> ();
			bool exitLoop = false;
			while (!exitLoop)
			{
				try
				{
					var token = ParsingHelpers.ReadTokenChar<ClientRealmStateSerializationToken> (reader);
					
					switch (token)
					{
					// Debug tokens carry one line of payload, skipped unread.
					case ClientRealmStateSerializationToken.DebugFishManager:
					case ClientRealmStateSerializationToken.DebugForestManager:
					case ClientRealmStateSerializationToken.DebugNaturalResourceManager:
					case ClientRealmStateSerializationToken.DebugGoldEventControllers:
						reader.ReadLine ();
						break;

					case ClientRealmStateSerializationToken.RealmMode:
                        // A new mode can change the camera boundaries, so they are reset at once.
                        this.m_realmMode = (RealmModeType)System.Enum.Parse(typeof(RealmModeType), ParsingHelpers.ReadWord(reader));
						this.m_realmCamera.SetBoundaries(this.ClientRegionGrid);
						break;
					case ClientRealmStateSerializationToken.ClientRealmStateEnd:
						exitLoop = true;
						break;
						
					// Four words in fixed order: registered flag, battle XP multiplier, pending
					// gold reward type, reset compensation gold. Only the registration and
					// cross-platform rewards set a show flag, and flags already set are not
					// cleared here.
					case ClientRealmStateSerializationToken.Miscellaneous:
						KingdomsClient.ClientRealm.IsRegistered = bool.Parse (ParsingHelpers.ReadWord (reader));
						this.BattleXPMultiplier = int.Parse (ParsingHelpers.ReadWord (reader));
                        BattleSystemSetup.PlayerGoldRewardTypes pendingGoldReward = (BattleSystemSetup.PlayerGoldRewardTypes)System.Enum.Parse(typeof(BattleSystemSetup.PlayerGoldRewardTypes), ParsingHelpers.ReadWord(reader));
			            this.RealmResetCompensationGoldReward = int.Parse(ParsingHelpers.ReadWord(reader));

						if(pendingGoldReward == BattleSystemSetup.PlayerGoldRewardTypes.RegistrationGold)
						{
							ShowRegistrationGoldReward = true;
						}
						else if (pendingGoldReward == BattleSystemSetup.PlayerGoldRewardTypes.CrossPlatformGold)
						{
							ShowCrossPlatformGoldReward = true;
						}
						break;

					case ClientRealmStateSerializationToken.ContextualAdvisorEvents:
						m_contextualAdvisor.Deserialize(reader);
						break;
						
					case ClientRealmStateSerializationToken.PVPRank:
						this.PVPRank = global::PVPRank.Deserialize (reader.ReadLine ());
						break;
					case ClientRealmStateSerializationToken.MostPledgesMade:
						this.MostPledgesMadeEver = int.Parse (ParsingHelpers.ReadWord (reader));
						break;

					case ClientRealmStateSerializationToken.RaiderInvaderEvents:
						m_raiderInvaderEvents.AddRange(RaiderInvaderEvent.DeserializeEvents(this, reader));
						break;
						
					// Rebuilt from scratch: a castle count, then for each castle its x, y, a cell
					// count and that many x, y pairs. "1 3 4 2 5 4 6 4" gives castle (3, 4) linked
					// to (5, 4) and (6, 4).
					case ClientRealmStateSerializationToken.CastleConnections:
						m_castleConnectionLists.Clear ();
						int l1 = int.Parse (ParsingHelpers.ReadWord (reader));
						for (int i = 0; i < l1; ++i)
						{
							int cellX = int.Parse (ParsingHelpers.ReadWord (reader));
							int cellY = int.Parse (ParsingHelpers.ReadWord (reader));
							GridCell baseCell = this.HexGrid.GetCell (cellX, cellY);
							List<GridCell> cells = new List<GridCell> ();
							m_castleConnectionLists.Add (baseCell, cells);
							int l2 = int.Parse (ParsingHelpers.ReadWord (reader));
							for (int j = 0; j < l2; ++j)
							{
								cellX = int.Parse (ParsingHelpers.ReadWord (reader));
								cellY = int.Parse (ParsingHelpers.ReadWord (reader));
								GridCell cell = this.HexGrid.GetCell (cellX, cellY);
								cells.Add (cell);
							}
						}
						break;

					// Old spawns are destroyed before the count and the new spawns are read, so no
					// old spawn object is left behind.
					case ClientRealmStateSerializationToken.HuntingPrey:
						foreach(ClientHuntingPrey spawn in m_huntingPreySpawns)
						{
							spawn.Destroy();
						}
						m_huntingPreySpawns.Clear();
						int l3 = int.Parse(ParsingHelpers.ReadWord(reader));
						for(int i = 0; i < l3; ++i)
						{
							ClientHuntingPrey spawn = new ClientHuntingPrey (reader, this);
							m_huntingPreySpawns.Add(spawn);
						}
						break;

					case ClientRealmStateSerializationToken.ShopTransactionState:
						ClientRealm.Shop.Currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), ParsingHelpers.ReadWord(reader), true);
						bool transactionComplete = bool.Parse (ParsingHelpers.ReadWord (reader));
						bool transactionSuccess = bool.Parse (ParsingHelpers.ReadWord (reader));
						bool transactionFinished = bool.Parse (ParsingHelpers.ReadWord (reader));
						ClientRealm.Shop.UpdateTransactionState (transactionComplete, transactionSuccess, transactionFinished);
						break;

					case ClientRealmStateSerializationToken.Heroes:
						m_heroesCategoriesDetails = new HeroesCategoriesDetails (reader);
						break;
						
					case ClientRealmStateSerializationToken.VikingOutposts:
						m_vikingOutpostDetails = new VikingOutpostDetails (reader);
						break;

					case ClientRealmStateSerializationToken.Friends:
						// Also kept in newFriendsDetails so that FriendsChangedEvent fires only
						// when this token arrived.
						newFriendsDetails = FriendsDetails.Deserialize (reader.ReadLine ());
						m_friendsDetails = newFriendsDetails;
						break;

					case ClientRealmStateSerializationToken.MasterTypeObjective:
						this.ActiveMasterObjective = MasterObjectiveDetails.Deserialize(reader.ReadLine ());
						break;
						
					case ClientRealmStateSerializationToken.LastCompletedMasters:
						this.LastCompletedMasters.Clear();
						int completedMasterCount = int.Parse(ParsingHelpers.ReadWord(reader));
						for(int i=0;i<completedMasterCount;++i)
						{
							MasterType masterType = (MasterType)Enum.Parse(typeof(MasterType), ParsingHelpers.ReadWord(reader));
							this.LastCompletedMasters.Add (masterType);
						}
						break;
						
					case ClientRealmStateSerializationToken.AssignableMasters:
						this.AssignableMasters.Clear();
						int masterCount = int.Parse(ParsingHelpers.ReadWord(reader));
						for(int i=0;i<masterCount;++i)
						{								
							AssignableMasterDetails details = new AssignableMasterDetails(reader);
							this.AssignableMasters.Add (details.MasterType, details);
						}
						break;
					
					case ClientRealmStateSerializationToken.AssignedMasters:
						// A copy of the previous map lets the loop below find masters that were
						// dropped; structures of both new and dropped masters are marked dirty so
						// their displays rebuild after the loop.
						Dictionary<MasterType, AssignedMasterDetails> oldAssignedMasters = new Dictionary<MasterType, AssignedMasterDetails>(AssignedMasters);
						AssignedMasters.Clear();
						masterCount = int.Parse(ParsingHelpers.ReadWord(reader));
						for(int i=0;i<masterCount;++i)
						{
							AssignedMasterDetails details = new AssignedMasterDetails(reader);
							this.AssignedMasters.Add (details.MasterType, details);
							
							// if structure is new add to update the kingdom icon.
							ClientGridCell cell = (ClientGridCell)HexGrid.GetCell(details.CellX, details.CellY);
							if(cell != null && cell.Structure != null)
							{
								cell.ClientStructure.Dirty = true;
							}
						}
						
						foreach(KeyValuePair<MasterType, AssignedMasterDetails> kvp in oldAssignedMasters)
						{
							if(AssignedMasters.ContainsKey(kvp.Key) == false)
							{
								ClientGridCell cell = (ClientGridCell)HexGrid.GetCell(kvp.Value.CellX, kvp.Value.CellY);
								if(cell != null && cell.Structure != null)
								{
									cell.ClientStructure.Dirty = true;
								}
							}
						}
						break;
						
					case ClientRealmStateSerializationToken.CourtAdvisor:
						m_advisorTimer = EventTimer.Initialise (reader);
						break;

					case ClientRealmStateSerializationToken.ConstructedCastles:
						DeserializeConstructedCastles (reader);
						break;
					case ClientRealmStateSerializationToken.ConstructedMarkets:
						DeserializeConstructedMarkets (reader);
						break;				
					case ClientRealmStateSerializationToken.ConstructedCattleFarms:
						DeserializeConstructedCattleFarms (reader);
						break;

					case ClientRealmStateSerializationToken.AvatarSettings:
						DeserializeAvatarSettings (reader);
						break;

						
					case ClientRealmStateSerializationToken.GatedContent:
						DeserializeGatedContent (reader);
						break;
						
					case ClientRealmStateSerializationToken.BattleStatsTracker:
						DeserializeBattleStatsTracker (reader);
						break;

					case ClientRealmStateSerializationToken.Missions:						
						m_missionSystem.Initialise(reader);
						break;

					case ClientRealmStateSerializationToken.NonExclusiveCellActions:
						InitialiseNonExclusiveCellActions (reader, false);
						break;

					case ClientRealmStateSerializationToken.ExclusiveCellActions:
						InitialiseExclusiveCellActions(reader, false);
						break;

					case ClientRealmStateSerializationToken.UnitsHealingTimers:
						InitialiseUnitsHealingTimers(reader);
						break;

					case ClientRealmStateSerializationToken.BattleInProgress:
						this.BattleInProgress = bool.Parse (reader.ReadLine ());
						break;

					case ClientRealmStateSerializationToken.RealmQuestSystem:
						this.m_realmQuestsSystem.Initialise(reader);
						break;
						
					case ClientRealmStateSerializationToken.BattleQuestSystem:
						this.m_battleQuestsSystem.Initialise(reader);
						break;
						
					case ClientRealmStateSerializationToken.Tutorial:
						// The token's presence keeps the tutorial; a state of End drops it here,
						// and without the token it is removed after the loop.
						tutorialActive = true;
						if (m_tutorial == null)
						{
							m_tutorial = new ClientRealmTutorial (this);
						}
						if (m_tutorial.Initialise (reader) == TutorialState.End)
						{
							this.m_tutorial = null;
						}
						break;
						
					case ClientRealmStateSerializationToken.BattleResults:
						m_lastBattleResults = CompletedBattleInfo.DeserializeForClient (reader);
						// Pledge updates are queued for the left player of both friendly duel
						// types and for the right player of shared-pledge ones.
						if(m_lastBattleResults.BattleType == BattleType.FriendlyDuel || m_lastBattleResults.BattleType == BattleType.SharedPledgeFriendlyDuel)
							this.AddPendingPledgeUpdatePlayerID(m_lastBattleResults.LeftPlayer.AvatarID);
						
						if(m_lastBattleResults.BattleType == BattleType.SharedPledgeFriendlyDuel)
							this.AddPendingPledgeUpdatePlayerID(m_lastBattleResults.RightPlayer.AvatarID);
						
						break;
						
					case ClientRealmStateSerializationToken.RegionDiscovery:
						this.ClientRegionGrid.Deserialize (reader);
						// Cell locks and their rendering are refreshed only when the region data
						// changed.
						if (this.ClientRegionGrid.Dirty)
						{
							m_hexGrid.UpdateCellLocks();
							this.ClientRealm.RealmRenderer.OnCellLocksUpdated();
						}
						break;
						
					case ClientRealmStateSerializationToken.HexGrid:
						// Replaces the set, so this token should come before anything that adds to
						// it.
						updatedCells = m_hexGrid.Deserialize (reader, this);
						break;

					case ClientRealmStateSerializationToken.Pledging:
						this.DeserializePledging (reader);
						break;

					case ClientRealmStateSerializationToken.Resources:
						DeserializeResources (reader, true);
						break;

					case ClientRealmStateSerializationToken.Season:
                        SeasonType newSeason = (SeasonType)Enum.Parse(typeof(SeasonType), ParsingHelpers.ReadWord(reader));
						// The timer is read on every Season token; the realm's season switches
						// only when the type changed.
						m_seasonTimer = EventTimer.Initialise (reader);
						if(newSeason != this.Season)
						{
							this.ClientRealm.SetSeason(newSeason);
						}
						break;

					case ClientRealmStateSerializationToken.GlobalCitySettings:
						DeserializeGlobalCitySettings (reader);
						break;
						
					case ClientRealmStateSerializationToken.TreeTimers:
						DeserializeTreeTimers (reader);
						break;
						
					case ClientRealmStateSerializationToken.GrassTimers:
						DeserializeGrassTimers (reader);
						break;

					case ClientRealmStateSerializationToken.Pickups:
						m_pickups.Deserialize (reader);
						break;
						
					case ClientRealmStateSerializationToken.WaterSources:
						DeserializeWaterSources (reader);
						break;
						
					case ClientRealmStateSerializationToken.MilitaryConfig:						
						this.MilitaryConfig = global::MilitaryConfig.Deserialize (reader.ReadLine ());
						// Marked dirty so readers see a new config; PostRealmDeserialization
						// clears the flag.
						this.MilitaryConfig.Dirty = true;
						break;

					case ClientRealmStateSerializationToken.LordHonorDetails:
						// The previous details are passed in, and m_lordHonor follows the new
						// honour value.
						this.LordDetails = new ClientLordDetails (reader, LordDetails);
						m_lordHonor = LordDetails.Honor;
						break;
					
					case ClientRealmStateSerializationToken.CattleSystemDetails:
						DeserializeCattleSystemDetails (reader);
						break;
						
					case ClientRealmStateSerializationToken.CraftingDetails:
						m_craftingManager.DeserializeCraftingManager(this, reader);
						break;
						
					case ClientRealmStateSerializationToken.FishingHuts:
						DeserializeFishingHuts (reader);
						break;

					case ClientRealmStateSerializationToken.CappedResources:
						DeserializeCappedResources (reader);
						break;

					case ClientRealmStateSerializationToken.DailyRewards:
						DeserializeDailyRewards (reader);
						break;
					}
				}
				catch (Exception ex)
				{
					// Only the message is logged, and the loop continues with the next token.
					Debug.LogWarning (ex.Message);
				}
			}
			
			// recreate the displays of changed structures and mobiles
			foreach (ClientStructure structure in this.m_structures)
			{
				if (structure.Dirty || updatedCells.Contains ((ClientGridCell)structure.GridCell))
				{
					structure.CreateDisplay ();
					
					// The rebuilt structure's cell joins updatedCells so the mobile pass, the
					// selection refresh and creature init below cover it too.
					updatedCells.Add (structure.ClientGridCell);
				}
			}
			foreach (ClientMobile mob in this.m_mobiles)
			{
				if (mob.Dirty || updatedCells.Contains ((ClientGridCell)mob.GridCell))
				{
					mob.CreateDisplay ();
				}
			}
			// The selection is refreshed here and forced again further down when its cell changed.
			if (this.CurrentSelection != null && updatedCells.Contains (this.CurrentSelection.Cell))
				this.RefreshSelection ();
			
			// remove tutorial if it was there before, but not now
			if (tutorialActive == false && this.m_tutorial != null)
			{
				this.m_tutorial = null;
			}
			
			// The first state has no earlier UI to compare against, so only the records panels are
			// compared then.
			if(!m_isFirstRealmState) 
			{
				setupsPanelsGroupStateData.IdentifyChangedPanels(new SetupsPanelsGroupStateData(this));
				battlePanelsStateData.IdentifyChangedPanels(new BattlePanelsStateData(this));
				questInfoPanelStateData.IdentifyChangedPanels(new QuestInfoPanelStateData(this));
			}
			recordsPanelGroupStateData.IdentifyChangedPanels(new RecordsPanelGroupStateData(this));
							
			if (m_isFirstRealmState)
			{
				m_isFirstRealmState = false;
				
				if(!AvatarSettings.InitialPortraitSelection)
				{
					this.UIManager.GamePanelManager.UpdateUserAvatar(ClientRealm.AvatarPortraitConfig);
				}
			}
			
			// Flags a level-up when the lord's last and current levels differ; a flag already set
			// is left as it is.
			if (! this.ShowLevelUpPending && this.LordDetails.LastLevel != this.LordDetails.Level)
			{
				this.ShowLevelUpPending = true;
			}
			
			// Disconnected army units cancel a running opponent search.
			if (this.MilitaryConfig.IsAnyAssignedUnitDisconnected() && HasActiveOpponentSearch)
			{
				IssueOrderDuelRequestCancel ();
				HasActiveOpponentSearch = false;
			}

			this.UIManager.UpdateStructureIcons();
			this.SetTopPanelResourcesText();

			if(newFriendsDetails != null && this.FriendsChangedEvent != null)
				this.FriendsChangedEvent();

			foreach(ClientStructure structure in this.m_structures)
			{
				structure.OnPostRealmDeserialize();
			}

			// display decay capped resources
			if(m_cappedResources.Count > 0)
			{
				// Each capped resource becomes an icon tag ahead of the warning, such as "<Wood>
				// <Stone> " followed by the text; the list is emptied afterwards so the warning
				// shows once.
				string message = string.Empty;
				foreach(ResourceType resource in m_cappedResources)
				{
					message += "<" + resource + "> ";
				}
				ShowMessage(message + m_languageManager.GetLocalizedString(LocalizedStringID.SC_Cap_Warning));
				m_cappedResources.Clear();
			}

			// refresh the current selection
			if(SelectedCell != null && updatedCells.Contains(SelectedCell))
			{
				// The selection is forced again so its panels rebuild on the changed cell, as a
				// mobile selection when the cell now holds a mobile.
				if(SelectedCell.HasMobile)
				{
					this.ForceChangeSelection(new MobileSelection(SelectedCell.ClientMobile, this));
				}
				else
				{
					this.ForceChangeSelection(new CellSelection(SelectedCell, this));
				}
			}

			// Creatures are set up again on every updated cell.
			foreach(ClientGridCell cell in updatedCells)
			{
				cell.CreatureInit(false);
			}

			this.UIManager.GamePanelManager.CellInfoPanel.RealmChanged();
			this.UIManager.Dirty = true;

			// In Outpost mode the entry panel, or else the completion panel, is shown from the
			// outpost details; the entry case also marks the outpost as new for SetInitialCamera.
			if(RealmMode == RealmModeType.Outpost && m_vikingOutpostDetails != null)
			{
				if(m_vikingOutpostDetails.ShowEntryPanel)
				{
					m_isNewlyCreatedOutpost = true;
					this.UIManager.GamePanelManager.TryShowPanel(GamePanelType.OutpostDiscoveredPanel);
				}
				else if(m_vikingOutpostDetails.HasEnded)
				{
					this.UIManager.GamePanelManager.TryShowPanel(GamePanelType.OutpostCompletePanel);
				}
			}
			return updatedCells;
		}

		/// <summary>
		/// Appends without clearing; DeserializeState empties the list after showing its warning.
		/// </summary>
		void DeserializeCappedResources(TextReader reader)
		{
			int count = int.Parse(ParsingHelpers.ReadWord(reader));
			for(int i = 0; i < count; ++i)
			{
				m_cappedResources.Add((ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader)));
			}
		}

		/// <summary>
		/// True when the current index lies in range and the highest index is below the reward
		/// count: with 7 rewards, index 3 and highest 5 give true, and a highest of 7 gives false.
		/// </summary>
		public bool ShouldShowLoginDailyRewards(out int dayRewardsIndex)
		{
			dayRewardsIndex = m_loginDayRewardIndex;
			if(dayRewardsIndex < 0 || dayRewardsIndex >= m_loginDailyRewards.Count || m_highestLoginDayRewardIndex >= m_loginDailyRewards.Count)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Payload: current index, highest index, reward count, then for each reward a free flag, a
		/// sub-reward count and that many resource and quantity pairs. Each DailyRewards gets its
		/// position in the list as its index.
		/// </summary>
		void DeserializeDailyRewards(TextReader reader)
		{
			m_loginDayRewardIndex = int.Parse(ParsingHelpers.ReadWord(reader));
			m_highestLoginDayRewardIndex = int.Parse(ParsingHelpers.ReadWord(reader));
			m_loginDailyRewards.Clear();
			int count = int.Parse(ParsingHelpers.ReadWord(reader));
			for(int i = 0; i < count; ++i)
			{
				bool isFreeReward = bool.Parse(ParsingHelpers.ReadWord(reader));
				int subRewardCount = int.Parse(ParsingHelpers.ReadWord(reader));
				List<DailyReward> subRewards = new List<DailyReward>();
				for(int j = 0; j < subRewardCount; ++j)
				{
					ResourceType resource = (ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader));
					int quantity = int.Parse(ParsingHelpers.ReadWord(reader));
					subRewards.Add(new DailyReward(resource, quantity));
				}
				m_loginDailyRewards.Add(new DailyRewards(i, subRewards, isFreeReward));
			}
		}

		/// <summary>
		/// Rebuilt from a count and that many x, y pairs.
		/// </summary>
		void DeserializeFishingHuts (TextReader reader)
		{
			m_fishingHuts.Clear();
			
			// Fishing Huts
			int numHuts = int.Parse (ParsingHelpers.ReadWord (reader));
			for (int i = 0; i < numHuts; ++i)
			{
				int x = int.Parse (ParsingHelpers.ReadWord (reader));
				int y = int.Parse (ParsingHelpers.ReadWord (reader));
				m_fishingHuts.Add (this.HexGrid.GetCell (x, y));
			}
		}
		
		/// <summary>
		/// Line-based format: the first line's first value is the structure count, then one line
		/// per structure holding its type, a length and that many ranges, such as "&lt;type&gt; 3 2
		/// 3 4".
		/// </summary>
		public void DeserializeCollectionRanges (TextReader reader)
		{
			m_structureCollectionRanges.Clear();
			int structureCount = int.Parse (ParsingHelpers.ReadLine (reader) [0]);
			for (int i = 0; i < structureCount; ++i)
			{
				int j = 0;
				string[] values = ParsingHelpers.ReadLine (reader);
				GridCellType structureType = (GridCellType)Enum.Parse (typeof(GridCellType), values [j++]);
				int length = int.Parse (values [j++]);
				int[] ranges = new int[length];
				for (int t = 0; t < length; t++)
				{
					ranges[t] = int.Parse(values[j++]);
				}
				m_structureCollectionRanges.Add (structureType, ranges);
			}
		}

		/// <summary>
		/// Gold, silver, food, stone and wood are always pushed to the top panel; crafting material
		/// only in Outpost mode.
		/// </summary>
		void SetTopPanelResourcesText()
		{
			for(int i = 0; i < (int)ResourceType.Count; ++i)
			{
				ResourceType resourceType = (ResourceType)i;
				switch(resourceType)
				{
				case ResourceType.Gold:
				case ResourceType.Silver:
				case ResourceType.Food:
				case ResourceType.Stone:
				case ResourceType.Wood:
				case ResourceType.CraftingMaterial:
					if(resourceType != ResourceType.CraftingMaterial || RealmMode == RealmModeType.Outpost)
					{
						int amount = GetResourceAmount(resourceType);
						this.UIManager.GamePanelManager.TopPanel.SetResourceAmount(resourceType, amount);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Reads a count followed by that many integers, in tier order.
		/// </summary>
		static int[] ReadTierValues(TextReader reader)
		{
			int count = int.Parse(ParsingHelpers.ReadWord(reader));
			int[] values = new int[count];
			for(int i = 0; i < count; ++i)
			{
				values[i] = int.Parse(ParsingHelpers.ReadWord(reader));
			}
			return values;
		}

		/// <summary>
		/// Order is fixed: minimum spacing, maximum markets, then tier tables for ranges,
		/// buildings, walls and workers.
		/// </summary>
		void DeserializeGlobalCitySettings(TextReader reader)
		{
			m_cityTuningValues = new CityTuningValues
			{
				MinCitySpacing = int.Parse(ParsingHelpers.ReadWord(reader)),
				MaxCityMarkets = int.Parse(ParsingHelpers.ReadWord(reader))
			};
			m_cityTuningValues.TierMaxCityRanges = ReadTierValues(reader);
			m_cityTuningValues.TierMaxCityBuildings = ReadTierValues(reader);
			m_cityTuningValues.TierMaxCityWalls = ReadTierValues(reader);
			m_cityTuningValues.TierMaxCityWorkers = ReadTierValues(reader);
		}

		/// <summary>
		/// Rebuilt from a count and entries of x, y and a timer, keyed by the cell's Key.
		/// </summary>
		void DeserializeTreeTimers(TextReader reader)
		{
			m_treeTimers.Clear();
			int count = int.Parse(ParsingHelpers.ReadWord(reader));
			for(int i = 0; i < count; ++i)
			{
				int x = int.Parse(ParsingHelpers.ReadWord(reader));
				int y = int.Parse(ParsingHelpers.ReadWord(reader));
				GridCell cell = this.HexGrid.GetCell(x, y);
				EventTimer timer = EventTimer.Initialise(reader);
				m_treeTimers.Add(cell.Key, timer);
			}
		}

		/// <summary>
		/// The timer is read before the null check, so the reader stays aligned even when the cell
		/// is missing.
		/// </summary>
		void DeserializeGrassTimers(TextReader reader)
		{
			m_regrowGrassTimers.Clear();
			int count = int.Parse(ParsingHelpers.ReadWord(reader));
			for(int i = 0; i < count; ++i)
			{
				int x = int.Parse(ParsingHelpers.ReadWord(reader));
				int y = int.Parse(ParsingHelpers.ReadWord(reader));
				EventTimer timer = EventTimer.Initialise(reader);
				GridCell cell = this.HexGrid.GetCell(x, y);
				if(cell != null)
				{
					m_regrowGrassTimers.Add(cell, timer);
				}
			}
		}

		void DeserializeWaterSources(TextReader reader)
		{
			// The old cells are kept so their locks can be re-evaluated after the sources are
			// replaced.
			List<GridCell> previousCells = new List<GridCell>(m_waterSources.Keys);
			WaterSourcesBlocked = bool.Parse(ParsingHelpers.ReadWord(reader));
			WaterSourcesDestroy();
			int count = int.Parse(ParsingHelpers.ReadWord(reader));
			for(int i = 0; i < count; ++i)
			{
				int x = int.Parse(ParsingHelpers.ReadWord(reader));
				int y = int.Parse(ParsingHelpers.ReadWord(reader));
				GridCell cell = m_hexGrid.GetCell(x, y);
				ClientWaterSource waterSource = new ClientWaterSource(cell);
				waterSource.Initialise(reader);
				m_waterSources.Add(cell, waterSource);
				// Each new source cell re-evaluates its lock right after registration.
				cell.UpdateLock();
			}

			foreach(GridCell cell in previousCells)
			{
				cell.UpdateLock();
			}
		}

		/// <summary>
		/// Reads the active market count, then the cattle bought.
		/// </summary>
		void DeserializeCattleSystemDetails(TextReader reader)
		{
			m_activeMarkets = int.Parse(ParsingHelpers.ReadWord(reader));
			m_cattleBought = int.Parse(ParsingHelpers.ReadWord(reader));
		}

		/// <summary>
		/// Water sources are updated per frame only in Outpost mode.
		/// </summary>
		void WaterSourcesUpdate()
		{
			if(RealmMode == RealmModeType.Outpost)
			{
				foreach(KeyValuePair<GridCell, ClientWaterSource> kvp in m_waterSources)
				{
					kvp.Value.Update();
				}
			}
		}

		void WaterSourcesDestroy()
		{
			foreach(KeyValuePair<GridCell, ClientWaterSource> kvp in m_waterSources)
			{
				kvp.Value.Destroy();
			}
			m_waterSources.Clear();
		}

		/// <summary>
		/// Counts unlocked variations of the first eight portrait attribute types for the current
		/// gender. With onlyCountGatedContentUnlocks, only variations whose unlock reports a gate
		/// other than GatedContentType.Count are counted. Returns 0 without avatar settings.
		/// </summary>
		int TotalUnlockedPortraitAttributesCount(bool onlyCountGatedContentUnlocks)
		{
			const int portraitAttributeTypeCount = 8;
			int count = 0;
			if(AvatarSettings != null)
			{
				GenderType gender = ClientRealm.AvatarPortraitConfig.Gender;
				for(int i = 0; i < portraitAttributeTypeCount; ++i)
				{
					PortraitAttributeType attribute = (PortraitAttributeType)i;
					for(int index = 0; index < PortraitGenerator.AttributeVariationCount(gender, attribute); ++index)
					{
						int cost;
						GatedContentType gatedContent;
						if(AvatarSettings.IsPortraitAttributeUnlocked(this, gender, attribute, index, out cost, out gatedContent))
						{
							if(!onlyCountGatedContentUnlocks || gatedContent != GatedContentType.Count)
							{
								count++;
							}
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Same count as TotalUnlockedPortraitAttributesCount for the first six crest attribute
		/// types, with no gender involved.
		/// </summary>
		int TotalUnlockedCrestAttributesCount(bool onlyCountGatedContentUnlocks)
		{
			const int crestAttributeTypeCount = 6;
			int count = 0;
			if(AvatarSettings != null)
			{
				for(int i = 0; i < crestAttributeTypeCount; ++i)
				{
					CrestAttributeType attribute = (CrestAttributeType)i;
					for(int index = 0; index < CrestGenerator.AttributeVariationCount(attribute); ++index)
					{
						int cost;
						GatedContentType gatedContent;
						if(AvatarSettings.IsCrestAttributeUnlocked(this, attribute, index, out cost, out gatedContent))
						{
							if(!onlyCountGatedContentUnlocks || gatedContent != GatedContentType.Count)
							{
								count++;
							}
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Only when an alternative session named "Normal" exists: all web requests are dropped,
		/// that session ID goes to the profile and client settings, and the realm is flagged to
		/// reload.
		/// </summary>
		public void ReturnToBritain()
		{
			if(ClientComponent.AlternativeSessions.ContainsKey("Normal"))
			{
				WebRequest.DisconnectAll();
				string sessionID = ClientComponent.AlternativeSessions["Normal"];
				ClientProfile.LastSession = sessionID;
				Client.ClientSettings.SessionID = sessionID;
				this.ClientRealm.ReloadRealm = true;
			}
		}

		#region Notifying of changes for display
		/// <summary>
		/// These flags are filled by the PanelsStateData subclasses during DeserializeState and
		/// cleared per panel through ClearPanelChanges.
		/// </summary>
		public bool HaveSetupsGroupPanelsChanged
		{
			get { return m_changedSetupsGroupPanels.Count > 0; }
		}
		
		public bool HaveRecordsGroupPanelsChanged
		{
			get { return m_changedRecordsGroupPanels.Count > 0; }
		}

		public bool HaveBattlePanelsChanged
		{
			get { return m_changedBattlePanels.Count > 0; }
		}

		public bool HaveQuestPagesChanged
		{
			get { return m_changedQuestPages.Count > 0; }
		}
		
		public bool HasQuestPageChanged(QuestPageType pageType)
		{
			return m_changedQuestPages.Contains (pageType);
		}
		
		/// <summary>
		/// A panel type counts as changed if any of the three panel sets holds it.
		/// </summary>
		public bool HasPanelChanged(GamePanelType panelType)
		{
			return m_changedSetupsGroupPanels.Contains(panelType) || m_changedRecordsGroupPanels.Contains(panelType) || m_changedBattlePanels.Contains(panelType);
		}
		
		public void ClearQuestPageChanges(QuestPageType pageType)
		{
			if (m_changedQuestPages.Contains (pageType))
				m_changedQuestPages.Remove (pageType);
		}
		
		/// <summary>
		/// Removes the type from all three panel sets.
		/// </summary>
		public void ClearPanelChanges(GamePanelType panelType)
		{
			if (m_changedSetupsGroupPanels.Contains (panelType))
				m_changedSetupsGroupPanels.Remove (panelType);
			if (m_changedRecordsGroupPanels.Contains (panelType))
				m_changedRecordsGroupPanels.Remove (panelType);
			if (m_changedBattlePanels.Contains (panelType))
				m_changedBattlePanels.Remove (panelType);
		}
		
		readonly HashSet<GamePanelType> m_changedSetupsGroupPanels = new HashSet<GamePanelType>();
		readonly HashSet<GamePanelType> m_changedRecordsGroupPanels = new HashSet<GamePanelType>();
		readonly HashSet<GamePanelType> m_changedBattlePanels = new HashSet<GamePanelType>();
		readonly HashSet<QuestPageType> m_changedQuestPages = new HashSet<QuestPageType>();
		
		/// <summary>
		/// Snapshot of the values behind a panel notification. DeserializeState calls
		/// IdentifyChangedPanels on the snapshot taken before reading and passes one taken after,
		/// so inside the overrides the receiver holds the earlier values and the argument, named
		/// oldData there, holds the later ones.
		/// </summary>
		abstract class PanelsStateData
		{
			public abstract void IdentifyChangedPanels (PanelsStateData newData);
			protected PanelsStateData (ClientRealmState realmState)
			{
				ClientRealmState = realmState;
			}
			protected ClientRealmState ClientRealmState { get; private set;}
		}
		
		/// <summary>
		/// Flags the army panel for more unlocked army slots, or more available units when there
		/// were some before; crest, portrait and power panels also need a nonzero earlier count
		/// before a rise counts. The masters panel is flagged for more unlocked or more assignable
		/// masters.
		/// </summary>
		class SetupsPanelsGroupStateData : PanelsStateData
		{
			public SetupsPanelsGroupStateData (ClientRealmState realmState) : base (realmState)
			{
				UnlockedMastersCount = realmState.UnlockedMasters.Count;
				AssignableMasterCount = realmState.AssignableMasters.Count;
				AvailablePowersCount = realmState.MilitaryConfig != null && realmState.MilitaryConfig.GetAvailablePowers() != null ? realmState.MilitaryConfig.GetAvailablePowers().Count : 0;
				AvailableUnitsCount = realmState.MilitaryConfig != null && realmState.MilitaryConfig.GetAvailableUnits() != null? realmState.MilitaryConfig.GetAvailableUnits().Count : 0;
				
				UnlockedCrestAttributeCount = realmState.TotalUnlockedCrestAttributesCount (true);
				UnlockedPortraitAttributeCount = realmState.TotalUnlockedPortraitAttributesCount (true);
				
				// Counts unlocked gates from ArmySlot6 to ArmySlot9 by enum value, so those values
				// must stay contiguous.
				for (int i = (int)GatedContentType.ArmySlot6; i <= (int)GatedContentType.ArmySlot9; ++i)
				{
					if (realmState.GatedContent.IsUnlocked ((GatedContentType)i))
					{
						AvailableArmySlotCount++;
					}
				}
			}
			public override void IdentifyChangedPanels (PanelsStateData data)
			{
				SetupsPanelsGroupStateData oldData = (SetupsPanelsGroupStateData)data;
				var panels = ClientRealmState.m_changedSetupsGroupPanels;
				
				if (oldData.AvailableArmySlotCount > AvailableArmySlotCount ||
				    (AvailableUnitsCount > 0 && oldData.AvailableUnitsCount > AvailableUnitsCount))
				{
					panels.Add(GamePanelType.ArmySetupPanel);
				}

				if (UnlockedCrestAttributeCount > 0 && oldData.UnlockedCrestAttributeCount > UnlockedCrestAttributeCount)
				{
					panels.Add(GamePanelType.CrestSetupPanel);
				}
				if (UnlockedPortraitAttributeCount > 0 && oldData.UnlockedPortraitAttributeCount > UnlockedPortraitAttributeCount)
				{
					panels.Add(GamePanelType.PortraitSetupPanel);
				}
				
				if (AvailablePowersCount > 0 && oldData.AvailablePowersCount > AvailablePowersCount)
				{
					panels.Add(GamePanelType.PowerSetupPanel);
				}
				
				if (oldData.UnlockedMastersCount > UnlockedMastersCount ||
				    oldData.AssignableMasterCount > AssignableMasterCount)
				{
					panels.Add(GamePanelType.MastersSetupPanel);
				}
			}
			int UnlockedMastersCount { get; set; }
			int AssignableMasterCount { get; set; }
			int AvailablePowersCount { get; set; }
			int AvailableUnitsCount { get; set; }
			int UnlockedCrestAttributeCount { get; set; }
			int UnlockedPortraitAttributeCount { get; set; }
			int AvailableArmySlotCount { get; set; }
		}
		
		/// <summary>
		/// Tracks whether any friend entry has status RequestSource or RequestTarget. The friends
		/// panel is flagged when RequestSource entries appear where there were none, or when
		/// RequestTarget entries go away, unless the friends tab of the records group is already
		/// open.
		/// </summary>
		class RecordsPanelGroupStateData : PanelsStateData
		{
			public RecordsPanelGroupStateData (ClientRealmState realmState) : base (realmState)
			{
				if (realmState.FriendsDetails != null)
				{
					foreach (FriendDetails details in realmState.FriendsDetails.Friends)
					{
						if (details.Status == FriendStatus.RequestSource)
						{
							HasPendingInvites = true;
						}
						
						if (details.Status == FriendStatus.RequestTarget)
						{
							WaitingInviteResponse = true;
						}
					}
				}
			}
			public override void IdentifyChangedPanels (PanelsStateData data)
			{
				RecordsPanelGroupStateData oldData = (RecordsPanelGroupStateData)data;
				var panels = ClientRealmState.m_changedRecordsGroupPanels;
				GamePanelManager panelManager = ClientRealmState.UIManager.GamePanelManager;
				
				if (panelManager.IsRecordsPanelGroupVisible && panelManager.CurrentRecordsPanelGroupTab == RecordsPanelGroupTabType.Friends)
				{
					// don't show a blink, because the panel is already open
				}
				else
				{
					if ((! HasPendingInvites && oldData.HasPendingInvites) ||
					    (WaitingInviteResponse && ! oldData.WaitingInviteResponse))
					{
						panels.Add(GamePanelType.FriendsSetupPanel);
					}
				}
			}
			bool HasPendingInvites { get; set; }
			bool WaitingInviteResponse { get; set; }
		}
		
		/// <summary>
		/// Flags a battle panel when its gate was locked in the earlier snapshot and is unlocked in
		/// the later one.
		/// </summary>
		class BattlePanelsStateData : PanelsStateData
		{
			public BattlePanelsStateData (ClientRealmState realmState) : base (realmState)
			{
				DuelingAvailable = realmState.GatedContent.IsUnlocked (GatedContentType.Dueling);
				MissionsAvailable = realmState.GatedContent.IsUnlocked (GatedContentType.Missions);
				BattleQuestsAvailable = realmState.GatedContent.IsUnlocked (GatedContentType.BattleQuests);
				VikingOutpostsAvailable = realmState.GatedContent.IsUnlocked (GatedContentType.VikingOutpost);
			}
			public override void IdentifyChangedPanels (PanelsStateData data)
			{
				BattlePanelsStateData oldData = (BattlePanelsStateData)data;
				var panels = ClientRealmState.m_changedBattlePanels;
				
				if (! DuelingAvailable && oldData.DuelingAvailable)
				{
					panels.Add(GamePanelType.DuelBattlePanel);
				}
				
				if (! MissionsAvailable && oldData.MissionsAvailable)
				{
					panels.Add(GamePanelType.MissionsBattlePanel);
				}
				
				if (! BattleQuestsAvailable && oldData.BattleQuestsAvailable)
				{
					panels.Add(GamePanelType.QuestBattlePanel);
				}
				
				if (! VikingOutpostsAvailable && oldData.VikingOutpostsAvailable)
				{
					panels.Add(GamePanelType.VikingOutpostsPanel);
				}
			}
			bool DuelingAvailable { get; set; }
			bool MissionsAvailable { get; set; }
			bool BattleQuestsAvailable { get; set; }
			bool VikingOutpostsAvailable { get; set; }
		}
		
		/// <summary>
		/// Any change in a system's StateValue flags its quest page; a missing system counts as 0.
		/// </summary>
		class QuestInfoPanelStateData : PanelsStateData
		{
			public QuestInfoPanelStateData (ClientRealmState realmState) : base (realmState)
			{
				RealmQuestsState = realmState.RealmQuests == null ? 0 : realmState.RealmQuests.StateValue;
				BattleQuestsState = realmState.BattleQuests == null ? 0 : realmState.BattleQuests.StateValue;
				MasterObjectiveState = realmState.ActiveMasterObjective == null ? 0 : realmState.ActiveMasterObjective.StateValue;
			}
			public override void IdentifyChangedPanels (PanelsStateData data)
			{
				QuestInfoPanelStateData oldData = (QuestInfoPanelStateData)data;
				
				if (RealmQuestsState != oldData.RealmQuestsState)
				{
					ClientRealmState.m_changedQuestPages.Add(QuestPageType.Realm);
				}
				
				if (BattleQuestsState != oldData.BattleQuestsState)
				{
					ClientRealmState.m_changedQuestPages.Add(QuestPageType.Battle);
				}
				
				if (MasterObjectiveState != oldData.MasterObjectiveState)
				{
					ClientRealmState.m_changedQuestPages.Add(QuestPageType.Master);
				}
			}
			ulong RealmQuestsState { get; set; }
			ulong BattleQuestsState { get; set; }
			ulong MasterObjectiveState { get; set; }
		}
		#endregion
		
		public void ShowMarketExchangePanel ()
		{
			this.UIManager.GamePanelManager.TryShowMarketExchangePanel (SelectedCell);
		}
		
		public void ShowChurchPledgePanel ()
		{
			this.UIManager.GamePanelManager.TryShowChurchPledgePanel (SelectedCell);
		}
		
		/// <summary>
		/// A missing name is looked up in the friends details; the friends list is refreshed
		/// afterwards.
		/// </summary>
		public void OnAddFriendStatusChanged (int playerID, string playerName, AddFriendStatus status)
		{
			if (playerName == null && this.FriendsDetails != null)
			{
				playerName = this.FriendsDetails.GetFriendName (playerID);
			}
			
			this.UIManager.GamePanelManager.OnAddFriendStatusChanged (playerName, status);
			
			this.IssueUpdateFriendsOrder ();
		}
		
		public void OnRemoveFriendCompleted (int friendID, bool success)
		{
			this.IssueUpdateFriendsOrder ();
		}
		
		public void OnFriendConnectionStatusChanged ()
		{
			this.IssueUpdateFriendsOrder ();
		}
		
		public void OnRemovedAsFriend (int removerID)
		{
			this.IssueUpdateFriendsOrder ();
		}
		
		public void OnConfirmFriendCompleted (int friendID)
		{
			this.IssueUpdateFriendsOrder ();
		}

		/// <summary>
		/// Sends the request first, then records the friend and marks the search active; a friend
		/// ID above 0 also opens the outgoing friendly-duel panel with the realm's timeout.
		/// </summary>
		public void StartMatchmaking (int friendID = -1)
		{
			this.IssueOrderDuelRequest (friendID);
			
			m_matchmakingFriendID = friendID;
			
			this.HasActiveOpponentSearch = true;
			
			if (friendID > 0)
			{
				this.UIManager.GamePanelManager.TryShowFriendlyDuelRequest (friendID, this.ClientRealm.FriendlyDuelRequestTimeout);
			}
		}
		
		public void OnIncomingFriendlyDuelRequest (int friendID, int duration)
		{
			this.UIManager.GamePanelManager.TryShowFriendlyDuelConfirm (friendID, duration);
		}
		
		/// <summary>
		/// Army problems take priority. An honour requirement shows the dueling unlock text, and
		/// other messages are formatted with the friend's name only when they contain a brace.
		/// </summary>
		public void ShowFriendlyDuelRequestProblemMessage (FriendDetails friend)
		{
			if (! this.ArmyCanGoToBattle)
			{
				this.ShowCannotGoToBattleMessage ();
				return;
			}
			
			string message;
			
			LocalizedStringID messageStringID = this.GetFriendlyDuelRequestProblem (friend);
			
			if (messageStringID == LocalizedStringID.Unlock_Requirement_Honour)
			{
				message = this.GatedContent.UnlockRequirementsText (GatedContentType.Dueling);
			}
			else
			{
				message = m_languageManager.GetLocalizedString (messageStringID);
				
				if (message.Contains ("{"))
				{
					message = string.Format (message, friend.Name);
				}
			}
			
			ShowMessage(message);
		}
		
		/// <summary>
		/// Marks the cell's structure and mobile dirty so the next DeserializeState rebuilds their
		/// displays.
		/// </summary>
		protected override void OnCellActionsChanged (GridCell cell)
		{
			if (cell.Structure != null)
			{
				((ClientStructure)cell.Structure).Dirty = true;
			}
			if (cell.Mobile != null)
			{
				((ClientMobile)cell.Mobile).Dirty = true;
			}
		}
		
		protected override int[] MarketCountExchangeRates { get { return this.ClientRealm.MarketCountExchangeRates; } }
		protected override int[] MarketCountGoldExchangeRates { get { return this.ClientRealm.MarketCountGoldExchangeRates; } }

		#region Orders
		/// <summary>
		/// Each order is a single string for SendClientMessage: the RealmClientOrderType name, then
		/// arguments joined by ';', such as SaveOutpostOptin;2.
		/// </summary>
		public void IssueVikingOutpostBuyInOrder (int buyInIndex)
		{
			m_realm.SendClientMessage(RealmClientOrderType.SaveOutpostOptin + ";" + buyInIndex);
		}

		/// <summary>
		/// Keeps the players whose pledges changed in a friendly duel, each once.
		/// </summary>
		public void AddPendingPledgeUpdatePlayerID (int playerID)
		{
			m_pendingPledgeUpdatePlayerIDs.Add (playerID);
		}

		public void IssueUpdateFriendsOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.UpdateFriendsDetails.ToString());
		}
		
		public void IssueAddFriendOrder (string playerName)
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.AddFriend + ";" + playerName);
		}
		
		public void IssueRemoveFriendOrder (int friendID)
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.RemoveFriend + ";" + friendID);
		}
		
		public void IssueConfirmFriendOrder (int friendID, AddFriendStatus status)
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.ConfirmFriend + ";" + friendID + ";" + status);
		}
		
		public void IssueRedeemVoucherCodeOrder (string voucherCode)
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.RedeemVoucherCode + ";" + voucherCode);
		}
		
		public void IssueTutorialAdvanceOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.TutorialAdvance.ToString ());
		}
		
		public void IssueTransactionFinishedOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.TransactionFinished.ToString ());
		}
		
		public void IssueEndOfDecadeAcceptedOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.EndOfDecadeAccepted.ToString ());
		}
		
		public void IssueKingsPathChoiceOfferedOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.KingsPathChoiceOffered.ToString ());
		}
		
		/// <summary>
		/// With the castle at (4, 7) and 2 workers the message is TrainWorkers;4;7;2.
		/// </summary>
		public void IssueTrainWorkersOrder (GridCell castleCell, int amount)
		{
			this.m_realm.SendClientMessage (string.Concat (RealmClientOrderType.TrainWorkers, ";", castleCell.X, ";", castleCell.Y, ";", amount));
		}
		
		public void IssueClientTutorialCompleteOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.ClientTutorialComplete.ToString ());
		}
		
		public void IssueStartMasterObjectiveOrder (MasterType masterType)
		{
			this.m_realm.SendClientMessage (string.Concat (RealmClientOrderType.StartMasterObjective, ";", masterType));
		}
		
		public void IssueAssignMasterOrder (GridCell cell, MasterType masterType)
		{
			this.m_realm.SendClientMessage (string.Concat (RealmClientOrderType.AssignMaster, ";", cell.X, ";", cell.Y, ";", masterType));
		}
		
		public void IssueEnemyTowerInspectedOrder (ClientEnemyTowerStructure tower)
		{
			this.m_realm.SendClientMessage (string.Concat (RealmClientOrderType.EnemyTowerInspected, ";", tower.GridCell.X, ";", tower.GridCell.Y));
		}

		/// <summary>
		/// Clears ActiveCompleteMasterType and drops the master from LastCompletedMasters locally
		/// before sending.
		/// </summary>
		public void IssueCompleteMasterAcceptedOrder (MasterType masterType)
		{
			this.ActiveCompleteMasterType = MasterType.None;
			
			if (this.LastCompletedMasters.Contains (masterType))
			{
				this.LastCompletedMasters.Remove (masterType);
			}
			
			this.m_realm.SendClientMessage (RealmClientOrderType.CompleteMasterAccepted + ";" + masterType);
		}

		public void IssuePurchaseAcknowledgedOrder()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.AcknowledgeShopPurchase.ToString ());
		}

		public void IssueGiftAcknowledgedOrder()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.AcknowledgeGift.ToString ());
		}

		public void IssueCompleteMasterOfferedOrder (MasterType masterType)
		{
			this.ActiveCompleteMasterType = masterType;
			
			this.m_realm.SendClientMessage (RealmClientOrderType.CompleteMasterOffered + ";" + masterType);
		}
		
		/// <summary>
		/// Resets ActiveUnlockContentType to Count and drops the content from LastUnlocked locally
		/// before sending.
		/// </summary>
		public void IssueUnlockRewardsAcceptedOrder (GatedContentType contentType)
		{
			this.ActiveUnlockContentType = GatedContentType.Count;
			
			if (GatedContent.LastUnlocked.Contains (contentType))
			{
				GatedContent.LastUnlocked.Remove (contentType);
			}
			
			m_realm.SendClientMessage(RealmClientOrderType.UnlockRewardsAccepted + ";" + contentType);
		}
		
		public void IssueUnlockRewardsOfferedOrder (GatedContentType contentType)
		{
			this.ActiveUnlockContentType = contentType;
			
			m_realm.SendClientMessage (RealmClientOrderType.UnlockRewardsOffered + ";" + contentType);
		}
		
		public void IssueQuestRewardsOfferedOrder (string questNameStringID)
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.QuestRewardOffered + ";" + questNameStringID);
		}
		
		public void IssueQuestRewardsCollectedOrder (string questNameStringID)
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.QuestRewardAccepted + ";" + questNameStringID);
		}
		
		public void IssueUnblockWaterSourcesOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.UnblockWaterSources.ToString ());
		}
		
		public void IssueAccountRegisteredOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.AccountRegistered + ";" + ClientComponent.TWASID);
		}
		
		public void IssueVisitOutpostOrder ()
		{
			this.m_realm.SendClientMessage (RealmClientOrderType.VisitOutpost.ToString ());
		}
		
		/// <summary>
		/// friendID defaults to -1, the value the rest of this class treats as no friend.
		/// </summary>
		void IssueOrderDuelRequest (int friendID = -1)
		{
			m_realm.SendClientMessage (RealmClientOrderType.DuelRequest + ";" + friendID);
		}

		public void IssueOrderDuelRequestCancel ()
		{
			m_realm.SendClientMessage (RealmClientOrderType.DuelRequestCancel + "");
		}
		
		public void IssueOrderDuelRequestConfirm (FriendlyDuelResponseType response)
		{
			m_realm.SendClientMessage (RealmClientOrderType.DuelRequestConfirm + ";" + response);
		}

		/// <summary>
		/// Uses the current selection's coordinates, so a selection must exist.
		/// </summary>
		public void IssueBattleOrder ()
		{
			m_realm.SendClientMessage (RealmClientOrderType.Battle + ";" + this.CurrentSelection.X + ";" + this.CurrentSelection.Y);
		}
		
		public void IssueApplyAvatarPortraitSettings (string serializedPortraitSetup)
		{
			m_realm.SendClientMessage (RealmClientOrderType.ApplyPortraitSettings + ";" + serializedPortraitSetup);
		}
		public void IssueApplyAvatarCrestSettings (string serializedCrestSetup)
		{
			m_realm.SendClientMessage (RealmClientOrderType.ApplyCrestSettings + ";" + serializedCrestSetup);
		}
		
		public void IssuePortraitAttributeUnlock (GenderType gender, PortraitAttributeType attribute, int index)
		{
			m_realm.SendClientMessage (RealmClientOrderType.UnlockPortraitAttribute + ";" + gender + ";" + attribute + ";" + index);
		}
		
		public void IssueCrestAttributeUnlock (CrestAttributeType attribute, int index)
		{
			m_realm.SendClientMessage (RealmClientOrderType.UnlockCrestAttribute + ";" + attribute + ";" + index);
		}
		public void IssueSellCraftedItemOrder()
		{
			if (CurrentSelection != null)
			{
				m_realm.SendClientMessage (RealmClientOrderType.SellCraftedItem + ";" + CurrentSelection.X + ";" + CurrentSelection.Y);
			}
		}
		public void IssuePickupCraftedUnitOrder()
		{
			if (CurrentSelection != null)
			{
				m_realm.SendClientMessage (string.Concat (RealmClientOrderType.PickupCraftedUnit, ";", CurrentSelection.X, ";", CurrentSelection.Y));
			}
		}
		/// <summary>
		/// Sends the given cell's coordinates, yet only while some selection exists;
		/// IssueCraftingSeenRewardOrder follows the same rule.
		/// </summary>
		public void IssueCraftingSeenResultOrder(GridCell cell)
		{
			if(CurrentSelection != null)
			{
				m_realm.SendClientMessage(string.Concat(RealmClientOrderType.CraftingSeenResult, ";", cell.X, ";", cell.Y));
			}
		}
		public void IssueCraftingSeenRewardOrder(GridCell cell)
		{
			if(CurrentSelection != null)
			{
				m_realm.SendClientMessage(string.Concat(RealmClientOrderType.CraftingSeenReward, ";", cell.X, ";", cell.Y));
			}
		}
		/// <summary>
		/// The message carries the selected cell, then the ID count and the IDs: [5, 9] ends in
		/// ;2;5;9.
		/// </summary>
		public void IssueEquipCraftedItemOrder(List<int> idList)
		{
			if (CurrentSelection != null)
			{
				string idListString = idList.Count.ToString();
				foreach(int id in idList)
				{
					idListString += ";" +  id;
				}
				m_realm.SendClientMessage (RealmClientOrderType.EquipCraftedItem + ";" + CurrentSelection.X + ";" + CurrentSelection.Y + ";" + idListString);
			}
		}
		/// <summary>
		/// Appends one x, y pair per cell; with no cells only the order name is sent.
		/// </summary>
		public void IssuePickupOrder (IEnumerable<GridCell> gridCells)
		{
			string order = RealmClientOrderType.Pickup.ToString ();
			foreach (GridCell gridCell in gridCells)
			{
				order += ";" + gridCell.X + ";" +  gridCell.Y;
			}
			
			m_realm.SendClientMessage (order);
		}
		
		public void IssueMilitaryPickupOrder (GridCell gridCell, UnitType unit)
		{
			m_realm.SendClientMessage (RealmClientOrderType.PickupMilitaryUnit + ";" + gridCell.X + ";" +  gridCell.Y + ";" + unit);
		}

		public void IssueUnlockPowerType (GridCell cell, PowerType powerType)
		{
			m_realm.SendClientMessage (string.Concat (RealmClientOrderType.UnlockPowerType, ";", cell.X, ";", cell.Y, ";", powerType));
		}
		
		/// <summary>
		/// The count of assigned units comes first, then an ID, slot x and slot y for each.
		/// </summary>
		public void IssueArmyConfigOrder ()
		{
			List<global::MilitaryConfig.ArmyUnitConfig> updatedUnits = this.MilitaryConfig.GetAssignedUnits ();

			string order = updatedUnits.Count.ToString ();
			foreach (global::MilitaryConfig.ArmyUnitConfig config in updatedUnits)
			{
				order += ";" + config.ID + ";" + config.SlotX + ";" + config.SlotY;
			}
			
			m_realm.SendClientMessage (RealmClientOrderType.ArmyConfig + ";" + order);
		}
		
		/// <summary>
		/// The count of assigned powers, then each power type by name.
		/// </summary>
		public void IssuePowerConfigOrder ()
		{
			string order = this.MilitaryConfig.GetAssignedPowers ().Count.ToString ();
			foreach (global::MilitaryConfig.PowerConfig config in this.MilitaryConfig.GetAssignedPowers ())
			{
				order += ";" + config.Type;
			}
			
			m_realm.SendClientMessage (RealmClientOrderType.PowerConfig + ";" + order);
		}
		
		public void IssueDisbandUnitFromBuilding (global::MilitaryConfig.Unit unit)
		{
			if (unit != null)
			{
				m_realm.SendClientMessage (RealmClientOrderType.DisbandUnitFromBuilding + ";" + unit.GridCellX + ";" +  unit.GridCellY + ";"  + unit.ID);
			}
		}
		
		public void IssueHealUnit (global::MilitaryConfig.Unit unit)
		{
			if (unit != null)
			{
				m_realm.SendClientMessage (RealmClientOrderType.HealUnit + ";" + unit.ID);
			}
		}
		
		public void IssueHealAllUnits ()
		{
			m_realm.SendClientMessage (RealmClientOrderType.HealAllUnits + "");
		}
		
		public void IssueHealAssignedUnits ()
		{
			m_realm.SendClientMessage (RealmClientOrderType.HealAssignedUnits + "");
		}
		
		public void IssueUpgradeRank (int unitID)
		{
			m_realm.SendClientMessage (RealmClientOrderType.UpgradeUnitRank + ";" + unitID);
		}
		
		public void IssueUpgradeStat (int unitID, StatType statType)
		{
			m_realm.SendClientMessage (RealmClientOrderType.UpgradeUnitStat + ";" + unitID + ";" + statType);
		}
		
		public void IssueUpgradeSkill (int unitID, int skillIndex, SkillType skillType)
		{
			m_realm.SendClientMessage (RealmClientOrderType.UpgradeUnitSkill + ";" + unitID + ";" + skillIndex + ";" + skillType);
		}
		
		public void IssueResetSkills (int unitID)
		{
			m_realm.SendClientMessage (RealmClientOrderType.ResetUnitSkills + ";" + unitID);
		}
		
		public void IssueBuyEquipment (int unitID, int tabIndex, EquipmentItemType equipmentItem)
		{
			m_realm.SendClientMessage (RealmClientOrderType.BuyUnitEquipment + ";" + unitID + ";" + tabIndex + ";" + equipmentItem);
		}
		
		/// <summary>
		/// Builds at gridCell, or at the selected cell when none is given; the ';' chars
		/// concatenate the same as strings.
		/// </summary>
		public void IssueConstructStartOrder (GridCellType cellType, int direction = 0, ClientGridCell gridCell = null)
		{
			ClientGridCell oCell = (gridCell != null) ? gridCell : this.SelectedCell;
			m_realm.SendClientMessage (RealmClientOrderType.StartConstruction + ";" + oCell.X + ";" +  oCell.Y + ';' + direction + ';' + cellType);
		}
		
		public void IssueUpgradeStructureOrder (ClientGridCell cell)
		{
			if (cell != null)
			{
				m_realm.SendClientMessage (RealmClientOrderType.UpgradeStructure + ";" + cell.X + ";" +  cell.Y);
			}
		}
		
		public void IssueSetCraftingItemToCellRequest(GridCell cell, CraftingItemType craftingItemType, int itemIndex)
		{
			m_realm.SendClientMessage (RealmClientOrderType.SetCraftingItemToCell + ";" + cell.X + ";" +  cell.Y + ";" + craftingItemType + ";" + itemIndex);
		}
		
		public void IssueClearCraftingItemFromCellRequest(GridCell cell)
		{
			m_realm.SendClientMessage(RealmClientOrderType.ClearCraftingItemFromCell + ";" + cell.X + ";" +  cell.Y);
		}

		public void IssueCraftRequest(GridCell cell, CraftingItemType craftingItemType, int itemIndex)
		{
			m_realm.SendClientMessage (RealmClientOrderType.StartCraftStage + ";" + cell.X + ";" +  cell.Y + ";" + craftingItemType + ";" + itemIndex);
		}

		public void IssueMasterCraftRequest(GridCell cell, CraftingItemType craftingItemType, int itemIndex)
		{
			m_realm.SendClientMessage (RealmClientOrderType.StartMasterCraftStage + ";" + cell.X + ";" +  cell.Y + ";" + craftingItemType + ";" + itemIndex);
		}

		/// <summary>
		/// Only with a crafting manager; the item is unlocked locally before the destroy order goes
		/// out.
		/// </summary>
		public void IssueCraftDestroyRequest(GridCell cell)
		{
			if (m_craftingManager != null)
			{
				ClientCraftingManager.UnlockCraftingItem(cell);
				m_realm.SendClientMessage(RealmClientOrderType.CraftingDestroy + ";" + cell.X + ";" + cell.Y);
			}
		}		
		
		public void IssueStartKingsPathQuest (int objectivesSetIndex, int objectiveIndex)
		{
			m_realm.SendClientMessage(RealmClientOrderType.StartKingsPathQuest + ";" + objectivesSetIndex + ";" + objectiveIndex);
		}
		
		public void IssueCurrencyExchange(ResourceType source, ResourceType target, int amount)
		{
			m_realm.SendClientMessage (RealmClientOrderType.CurrencyExchange + ";" + source + ";" + target + ";" + amount);
		}

		public void IssueChurchPledgeOrder (GridCell churchCell)
		{
			m_realm.SendClientMessage(RealmClientOrderType.ChurchPledge + ";" + churchCell.X + ";" + churchCell.Y);
		}

		public void IssueCancelChurchPledgeOrder (GridCell churchCell)
		{
			m_realm.SendClientMessage(RealmClientOrderType.CancelChurchPledge + ";" + churchCell.X + ";" + churchCell.Y);
		}

		public void IssueBuyAdvisorOrder (int durationIndex)
		{
			m_realm.SendClientMessage(RealmClientOrderType.BuyAdvisor + ";" + durationIndex);
		}

		/// <summary>
		/// The season goes out as its integer value, not its name, as do the mission types below.
		/// </summary>
		public void IssueSetSeasonOrder (SeasonType newSeason)
		{
			m_realm.SendClientMessage(RealmClientOrderType.SetSeason + ";" + ((int)newSeason));
		}

		/// <summary>
		/// Uses the current selection's cell, so a selection must exist; the tribute flag is sent
		/// as True or False.
		/// </summary>
		public void IssueTryOpenRegion(bool tribute)
		{
			GridCell cell = this.CurrentSelection.Cell;
			m_realm.SendClientMessage(RealmClientOrderType.OpenNextRegion + ";" + cell.X + ";" + cell.Y + ";" + tribute);
		}

		public void IssueTryTributeInvader(ClientGridCell cell)
		{
			m_realm.SendClientMessage(RealmClientOrderType.TributeInvader + ";" + cell.X + ";" + cell.Y);
		}

		public void IssueChangeMission(MissionType missionType)
		{
			m_realm.SendClientMessage(RealmClientOrderType.ChangeMission + ";" + ((int)missionType));
		}

		public void IssueStartMission(MissionType missionType)
		{
			m_realm.SendClientMessage(RealmClientOrderType.StartMission + ";" + ((int)missionType));
		}
		
		public void IssueStartNextBattleQuestMission()
		{
			m_realm.SendClientMessage(RealmClientOrderType.StartNextBattleQuestMission.ToString());
		}


		/// <summary>
		/// Nothing is sent when no battle results are stored.
		/// </summary>
		void IssueAcknowledgeBattleResult ()
		{
			if(m_lastBattleResults != null)
			{
				m_realm.SendClientMessage(RealmClientOrderType.AcknowledgeBattleResult + ";" + m_lastBattleResults.BattleID);
			}
		}

		public void IssuePlayerNameRequest(string name)
		{
			m_realm.SendClientMessage(RealmClientOrderType.RequestName + ";" + name);
		}


		public void IssueMakeShipmentOrder()
		{
			m_realm.SendClientMessage(RealmClientOrderType.MakeShipment.ToString());
		}
		#endregion
	}
}
