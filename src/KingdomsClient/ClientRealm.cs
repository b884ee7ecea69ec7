/*
 * Runs the client side of the realm scene: it loads the shared and per-season setup assets,
 * connects to the realm server and turns the server's line-based text messages into tuning tables,
 * realm grid data and realm state updates. FrameStepUpdate is the per-frame driver. It polls login
 * results, sends throttled keepalive pings, checks the connection after focus returns, and
 * switches scenes through the loading panel. It also processes queued server messages and then
 * updates the realm state, renderer, sprites and sound. A season change is split across frames.
 * SetSeason captures a screenshot and queues the season, ChangeSeason rebuilds the season setup on
 * the next frame, and CrossDissolve fades the screenshot out. The tuning tables filled while
 * parsing, such as costs, times and tier values, are the data behind the public lookup methods.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using KingdomsRealm;


namespace KingdomsClient
{
    /// <summary>
    /// Many setup references are static, so they outlive a single realm instance. CreateSetup loads
    /// the realm-wide ones only while RealmSettings is null, but reloads the creature setups on
    /// every call. Destroy releases the creature setups and sets them to null so the next
    /// CreateSetup can load them again.
    /// </summary>
    public class ClientRealm : ClientComponent
    {               
        /// <summary>
        /// Measured in seconds and compared with a difference of Unix times in SendKeepalive. With
        /// 300, a keepalive ping goes out at most once every five minutes, and only when a UI
        /// button click triggers the check.
        /// </summary>
        private const int PingInterval               = 300; 
        /// <summary>
        /// Seconds added to the Unix time when the application regains focus. A server message
        /// error inside that window leads to a connection check instead of an immediate return to
        /// login.
        /// </summary>
        private const int IgnoreServerConnectionErrorTimeout = 2;
        /// <summary>
        /// Caps m_pingTimeHistory, so AveragePingTime averages over at most this many round trips.
        /// </summary>
        private const int MaxPingHistoryLength       = 10; 
        /// <summary>
        /// One point of a piecewise-linear cost curve. GetGeneralSpeedCost walks the arrays in
        /// server order and expects Seconds to rise from one pair to the next.
        /// </summary>
        private class SpeedupCostPair
        {
            public int Seconds;
            public int Cost;
        }
               
        /// <summary>
        /// Effect descriptions keyed by effect name. CreateSetup rebuilds this map only when the
        /// particle quality resource name changes, and a later entry with the same name replaces an
        /// earlier one.
        /// </summary>
        public static Dictionary<string, ParticleEffectInfo> ParticleEffectsInfo;
        /// <summary>
        /// Sprite manager per creature model set. Initialise fills it for people and animals,
        /// FrameStepUpdate updates every value each frame, and Destroy clears it.
        /// </summary>
        public Dictionary<CreatureModels, ClientCreatureSprites> ClientSpritesMap = new Dictionary<CreatureModels, ClientCreatureSprites>();
        
        
        /// <summary>
        /// Round-trip times in seconds, holding at most MaxPingHistoryLength samples.
        /// </summary>
        private List<double> m_pingTimeHistory = new List<double>();        
        /// <summary>
        /// Set by LoadBattleLevel from the client settings. While it is not None, FrameStepUpdate
        /// shows the loading panel and then switches to the battle scene.
        /// </summary>
        private BattlefieldType m_battlefieldToLoad = BattlefieldType.None;
        /// <summary>
        /// CrossDissolve does not start fading until this is true. CreateSetupSeason sets it once
        /// the season setup has been rebuilt.
        /// </summary>
        private bool m_borderLoaded  = false;
        private SpeedupCostPair[] m_speedupCosts;
        private SpeedupCostPair[] m_healingSpeedupCosts;
        /// <summary>
        /// Message ID returned by SendClientMessage for the most recent ping order.
        /// </summary>
        private int m_lastPingID     = int.MaxValue;
        /// <summary>
        /// Passed to PostRealmDeserialization so the realm state can tell its first post-message
        /// setup apart from later ones. It is cleared right after that first call.
        /// </summary>
        private bool m_firstPanelSetup = true;
        private DynamicTexture m_flagRenderTexture;
        /// <summary>
        /// Season queued by SetSeason while a renderer already exists, and applied by ChangeSeason
        /// on the next frame. While it is set, IsChangingSeason is true and
        /// DeserializeClientRealmState leaves the renderer alone.
        /// </summary>
        private SeasonType m_pendientChangeSeason = SeasonType.None;
        private Transform m_mobilesGroupNode;
        private Transform m_effectsGroupNode;
        /// <summary>
        /// Region layout built in DeserializeClientRealm. It is shared with the hex grid and realm
        /// state created in CreateRealm, and its presence is one of CrossDissolve's preconditions.
        /// </summary>
        private ClientRegionGrid m_regionGrid;
        /// <summary>
        /// The demolish factors are read as the first two lines of the ConstructionCosts tuning
        /// section, using invariant culture.
        /// </summary>
        private float m_demolishNormalTimeFactor;
        private float m_demolishRuinedTimeFactor;
        /// <summary>
        /// Set by StartPvEBattle. A BATTLE_BOX line is acted on only while this is true, and
        /// handling it clears the flag, so the battle level is queued once per request.
        /// </summary>
        private bool m_requestingBattleServerAddress = false;
        /// <summary>
        /// Once OnProcessServerMessageError sets this flag, both the base frame update and further
        /// server message processing are skipped for this component.
        /// </summary>
        private bool m_serverMessageError            = false;
        /// <summary>
        /// Chooses the loading panel icon for a battle transition. LoadPvPBattleLevel sets it and
        /// StartPvEBattle clears it.
        /// </summary>
        private bool m_battleIsPVP                   = false;
        /// <summary>
        /// Two upgrade costs per cell type, indexed 0 and 1 in the order the server sends them.
        /// GetUpgradeCost therefore accepts tier 0 or 1 only.
        /// </summary>
        private readonly Dictionary<GridCellType, ConstructionCost[]> m_upgradeCosts = new Dictionary<GridCellType, ConstructionCost[]>();
        private readonly Dictionary<GridCellType, ConstructionCost> m_constructionCosts = new Dictionary<GridCellType, ConstructionCost>();
        /// <summary>
        /// One table per cell type, indexed [tier 0..2, season 0..3], holding construction seconds.
        /// </summary>
        private readonly Dictionary<GridCellType, int[,]> m_constructionTimes = new Dictionary<GridCellType, int[,]>();
        private readonly Dictionary<MobileType, ConstructionCost> m_mobileCosts = new Dictionary<MobileType, ConstructionCost>();
        /// <summary>
        /// For each producer cell type, three values indexed by extractor tier 0..2.
        /// </summary>
        private readonly Dictionary<GridCellType, int[]> m_producersExtractableTierValues = new Dictionary<GridCellType, int[]>();
        private readonly Dictionary<GridCellType, int[]> m_producersCollectableTierValues = new Dictionary<GridCellType, int[]>();
        /// <summary>
        /// For each mobile producer, a map from grazer action to three values indexed by collector
        /// tier 0..2.
        /// </summary>
        private readonly Dictionary<MobileType, Dictionary<GrazerActionType,int[]>> m_mobileProducersCollectableTierValues = new Dictionary<MobileType, Dictionary<GrazerActionType,int[]>>();

        public CameraBorders CameraBorders { get; private set; }        
        public bool ReloadRealm { get; set; }
        public bool Logout { get; set; }
        public ClientShop Shop { get; private set; }
        public static UnityMessageInterface UnityMessageInterface { get { return ms_unityMessageInterface; } }
        public static PortraitConfig AvatarPortraitConfig { get; set; }
        public static CrestConfig AvatarCrestConfig { get; set; }
        public static bool IsRegistered { get; set; }
        public bool IsChangingSeason { get { return m_pendientChangeSeason != SeasonType.None; } }
        public bool UnlockContent { get; private set; }
        public static ClientRealmSetup RealmSettings { get; private set; }
        public BattleSystemSetup BattleSystemSettings { get; private set; }
        public static ClientRenderSetup RealmRenderSettings { get; private set; }
        public static ClientRealmUISetup RealmUISettings { get; private set; }
        public static ClientVegetationSetup VegetationSettings { get; private set; }
        public static ClientVegetationSetupQuality VegetationSettingsQuality { get; private set; }
        public static ClientFireSetup FireSettings { get; private set; }
        public static ClientParticleSetup ParticleSettings { get; private set; }
        public static ClientTerrainSetup TerrainSettings { get; private set; }
        public static ClientTerrainMaterialSetup TerrainMaterialSettings { get; private set; }
        public static ClientWaterSetup WaterSettings { get; private set; }
        public static ClientWaterSetupQuality WaterSettingsQuality { get; private set; }
        public static ClientCameraSetup CameraSettings { get; private set; }        
        public static ClientCloudSetup CloudSettings { get; private set; }
        public static ClientMobilesSetup MobileSettings { get; private set; }
        public static ClientHuntingSetup HuntingSettings { get; private set; }
        public static ClientTownLoad TownSettings { get; private set; }
        public static ClientTownLoad TownSettingsRuined { get; private set; }
        public static ClientStructuresLoad StructureSettings { get; private set; }
        public static ClientStructuresLoad RuinedStructureSettings { get; private set; }
        public static ClientPerimetersLoad PerimeterSettings { get; private set; }
        public static ClientPathSetup PathSettings { get; private set; }
        public static ClientPathSetupQuality PathSettingsQuality { get; private set; }        
        public static ClientBoatsSetup BoatsSettings { get; private set; }     
        public static ClientBankContourSetup BankContourSettings { get; private set; }
        public static ClientBankContourSetupQuality BankContourSettingsQuality { get; private set; }
        public static ClientCelebrationSetup CelebrationSettings { get; private set; }                        
        public static ClientGrassSetup GrassSettings { get; private set; }
        public static ClientNaturalFoodSetup ClientNaturalFoodSettings { get; private set; }
        public static ClientWindSetup WindSettings { get; private set; }
        public static ClientProgressBarSetup ProgressBarSettings { get; private set; }
        public static ClientCellLevelColorsSetup CellLevelColorsSettings { get; private set; }
        public static ClientMasterBannerSetup MasterBannerSettings { get; private set; }
        public static ClientBurningSetup BurningSettings { get; private set; }
        public static ClientWaterfallParticlesSetup WaterfallParticlesSettings { get; private set; }
        public static ClientCloudShadowSetup ClientCloudShadowSettings { get; private set; }
        public static ClientPositionSetup PositionSettings { get; private set; }
        public static ClientVikingsBoatsSetup VikingsBoatsSettings { get; private set; }
        public static ClientCreaturesSetup ClientCreatureAnimalsSettings { get; private set; }
        public static ClientCreaturesSetup ClientCreaturePeopleSettings { get; private set; }
        public static ClientCreaturesMiscSetup ClientCreaturesMiscSettings { get; private set; }
        public Dictionary<GridCellType, int> FullSkilledWorkersBonusPercent { get; private set; }
        /// <summary>
        /// Both market arrays have the same length, which is the count read in
        /// DeserializeMarketExchangeRates.
        /// </summary>
        public int[] MarketCountExchangeRates { get; private set; }
        public int[] MarketCountGoldExchangeRates { get; private set; }
        public ClientRealmState ClientRealmState { get; private set; }
        public RealmRendering RealmRenderer { get; private set; }
        public ClientHexGrid ClientHexGrid { get; private set; }
        /// <summary>
        /// Only other classes can set this. On the next frame FrameStepUpdate asks the login client
        /// to refresh the session, clears the flag and skips the rest of that frame.
        /// </summary>
        public bool TryReconnectRealm { private get; set; }
        public bool PendingRegistrationWindowPopup { get; set; }
        public ConstructionCost ChurchPledgeCost { get; private set; }
        public int FriendlyDuelRequestTimeout { get; private set; }
        public RealmSound RealmSound { get; private set; }
        public static string UserDeviceIdentifier { get; private set; }
        public RenderTexture ScreenTexture { get; private set; }
        /// <summary>
        /// True from TakeScreenShot, or from a reconnect texture in InitialiseUI, until
        /// CrossDissolve finishes the fade and resets the blend to 0.
        /// </summary>
        public bool IsFadingSeason { get { return m_screenTextureBlend > 0; } }
        public ClientCreatureSprites ClientSpritesPeople { get; private set; }
        public ClientCreatureSprites ClientSpritesAnimals { get; private set; }
        public float LastPingTime { get; private set; }
        /// <summary>
        /// Unix time in seconds of the last ping sent. InitialiseUI also sets it, so no keepalive
        /// fires in the first PingInterval seconds.
        /// </summary>
        public double LastPingSendTime { get; private set; }
        /// <summary>
        /// Mean of the stored round trips. Max(1, count) keeps an empty history from dividing by
        /// zero, so the result is 0 before any response arrives. For example, samples 0.2 and 0.4
        /// give 0.6 / 2 = 0.3 seconds.
        /// </summary>
        public float AveragePingTime
        {
            get
            {
                double total = 0;

                foreach(double pingTime in m_pingTimeHistory)
                {
                    total += pingTime;
                }

                return (float)(total / Mathf.Max(1, m_pingTimeHistory.Count));
            }
        }
        /// <summary>
        /// Asks WebRequest about the realm address on every read, so this reflects the transport
        /// state rather than whether realm data has arrived.
        /// </summary>
        public bool ConnectedToServer { get { return WebRequest.IsConnected("http://" + AckSendReceiveAddress); } }

        /// <summary>
        /// Empty identifiers are ignored. The order carries the identifier and a True/False flag
        /// that is True when it differs from the stored one, so the first call after start sends
        /// True because the stored value is still null.
        /// </summary>
        public void SetUserDeviceIdentifier(string userDeviceIdentifier)
        {
            if(string.IsNullOrEmpty(userDeviceIdentifier)) return;
            SendClientMessage(RealmClientOrderType.AppsFlyerDeviceID + ";" + userDeviceIdentifier + ";" + (userDeviceIdentifier != UserDeviceIdentifier), null);
            UserDeviceIdentifier = userDeviceIdentifier;
        }

        /// <summary>
        /// Chained Dictionary indexers throw KeyNotFoundException for a producer or action missing
        /// from the tuning data. collectorTier must be 0..2 because each entry has three values.
        /// </summary>
        public int TierCollectionValue(MobileType producerType, GrazerActionType actionType, int collectorTier)
        {
            return m_mobileProducersCollectableTierValues[producerType][actionType][collectorTier];
        }

        /// <summary>
        /// A rushed collection returns 1 without reading the table. Otherwise the value for the
        /// given tier, 0..2, comes from the CollectableTypesTierValues section.
        /// </summary>
        public int TierCollectionValue(GridCellType producerType, int collectorTier,  bool rushed)
        {
            if(rushed) return 1;

            return m_producersCollectableTierValues[producerType][collectorTier];
        }

        /// <summary>
        /// Reads the ExtractableTypesTierValues table by producer type and tier 0..2. A missing
        /// type throws KeyNotFoundException.
        /// </summary>
        public int TierExtractionValue(GridCellType producerType, int extractorTier, ResourceType resource = ResourceType.Count)
        {
            return m_producersExtractableTierValues[producerType][extractorTier];
        }
           
        /// <summary>
        /// Also done in OnFingerUp, which drops the held cell but keeps the time.
        /// </summary>
        public void ClearFingerHeldCell()
        {
            m_fingerHeldCell = null;
            m_fingerHeldTime = 0;
        }
        
        /// <summary>
        /// Reports how long, in seconds of game time, the finger has stayed on the cell picked at
        /// finger down. While a tutorial is active and not waiting for a hold, the held cell is
        /// hidden and the reported time is zero.
        /// </summary>
        public ClientGridCell FingerHeldCell(out float timeHeld)
        {
            timeHeld = m_fingerHeldCell != null ? Time.time - m_fingerHeldTime : 0;
            if(ClientRealmState.TutorialActive && !ClientRealmState.ClientRealmTutorial.IsWaitingFingerHeld)
            {
                timeHeld = 0;
                return null;
            }
            
            return m_fingerHeldCell;
        }
          
        /// <summary>
        /// Created on first use. Unity's overloaded null check also treats a destroyed transform as
        /// null, so the node is recreated after a scene change destroys it.
        /// </summary>
        public Transform MobilesGroupNode
        {
            get
            {
                if(m_mobilesGroupNode == null)
                {
                    m_mobilesGroupNode = new GameObject("Mobiles").transform;                   
                }    
                                
                return m_mobilesGroupNode;
            }            
        }

        /// <summary>
        /// Also lazily created. SetSeason passes it to the renderer, so it exists before any effect
        /// is parented.
        /// </summary>
        public Transform EffectsGroupNode
        {
            get
            {
                if(m_effectsGroupNode == null)
                {
                    m_effectsGroupNode = new GameObject("Effects").transform;
                }
                
                return m_effectsGroupNode;
            }            
        }
        
        public string CurrentSeasonName { get { return SeasonTypeInfo.SeasonName(ClientRealmState.Season); } }
            
        /// <summary>
        /// The first call, made while no renderer exists, applies the season immediately and builds
        /// the renderer around the season's light. Later calls capture the screen for a cross-fade
        /// and queue the season, so the scene is rebuilt on the next frame behind the captured
        /// image.
        /// </summary>
        public void SetSeason(SeasonType season)
        {
            ClientRealmState.ClearSelection();
                               
            if(RealmRenderer == null)
            {
                // The season must be stored before CreateSetupSeason runs, because
                // CurrentSeasonName and SeasonLightEnable read it from the realm state.
                ClientRealmState.Season = season;
                Light mainLight = CreateSetupSeason(season);
                RealmRenderer = new RealmRendering(mainLight, ClientHexGrid, EffectsGroupNode);            
            }
            else
            {   
                TakeScreenShot();                
                m_pendientChangeSeason = season;
            }
        }
        
        /// <summary>
        /// Returns null for a cell type with no upgrade entry. A tier outside 0..1 throws, because
        /// each entry holds exactly two costs.
        /// </summary>
        public ConstructionCost GetUpgradeCost(GridCellType cellType, int tier)
        {
            if(!m_upgradeCosts.ContainsKey(cellType)) return null;            
                        
            return m_upgradeCosts[cellType][tier];              
        }
        
        public int GetSpeedupCost(int remainingSeconds)
        {
            return GetGeneralSpeedCost(false, remainingSeconds);
        }

        public int GetHealingSpeedupCost(int remainingSeconds)
        {
            return GetGeneralSpeedCost(true, remainingSeconds);
        }

        /// <summary>
        /// Finds the first pair whose Seconds reaches the remaining time, steps back one pair and
        /// interpolates between that pair and the next. For example, with pairs (60 s, 10) and
        /// (3600 s, 100) and 1830 s remaining, the match is index 1 and the step back gives index
        /// 0. The fraction is (1830-60)/3540 = 0.5, so the cost is 10 + (int)(90 × 0.5) = 55. A
        /// remaining time above every pair falls through to the last cost.
        /// </summary>
        private int GetGeneralSpeedCost(bool forHealing, int remainingSeconds)
        {
            SpeedupCostPair[] sourcePair = forHealing ? m_healingSpeedupCosts : m_speedupCosts;

            for(int i = 0; i < sourcePair.Length; ++i)
            {
                if(sourcePair[i].Seconds >= remainingSeconds)
                {
                    // Previous SpeedupCostPair
                    i = System.Math.Max(0, i - 1);
                    // After the step back, i is below the last index whenever there are at least
                    // two pairs, so the else branch is reached only with a single pair.
                    if(i < sourcePair.Length - 1)
                    {
                        // Calculate the exact cost by lineal regression
                        int priceLowerBound = sourcePair[i].Cost;
                        int secondsLowerBound = sourcePair[i].Seconds;
                        int priceHigherBound = sourcePair[i + 1].Cost;
                        int secondsHigherBound = sourcePair[i + 1].Seconds;

                        // When the remaining time is at or below the first pair's Seconds, i stays
                        // 0 and the fraction is zero or negative, so the same formula runs below
                        // the first pair.
                        float fraction    = (float)(remainingSeconds - secondsLowerBound) / (float)(secondsHigherBound - secondsLowerBound);
                        return priceLowerBound + (int)((priceHigherBound - priceLowerBound) * fraction);
                    }
                    else
                    {
                        return sourcePair[i].Cost;
                    }
                }
            }

            // Reached when every pair's Seconds is below the remaining time. An empty array makes
            // this index -1.
            return sourcePair[sourcePair.Length - 1].Cost;
        }
        
        /// <summary>
        /// Returns 0 for cell types with no time table. Otherwise it indexes by tier 0..2 and by
        /// the current season's enum value, which must fall in 0..3.
        /// </summary>
        public int GetConstructionSeconds(GridCellType cellType, int tier)
        {   
            if(!m_constructionTimes.ContainsKey(cellType)) 
            {
                return 0;
            }
                        
            int tierSeconds = m_constructionTimes[cellType][tier, (int)ClientRealmState.Season];
            
            return tierSeconds;        
        }
        
        /// <summary>
        /// Both construction cost lookups return null rather than throw when the type was not in
        /// the last ConstructionCosts section.
        /// </summary>
        public ConstructionCost GetConstructionCost(GridCellType cellType)
        {
            if(!m_constructionCosts.ContainsKey(cellType)) return null;                       
            return m_constructionCosts[cellType];
        }       
        
        public ConstructionCost GetConstructionCost(MobileType mobileType)
        {
            if(!m_mobileCosts.ContainsKey(mobileType)) return null; 
            return m_mobileCosts[mobileType];
        }

        /// <summary>
        /// Multipliers read from the ConstructionCosts tuning section: one for ruined structures
        /// and one for everything else.
        /// </summary>
        public float GetDemolishTimeFactor(bool ruined)
        {
            return ruined ? m_demolishRuinedTimeFactor : m_demolishNormalTimeFactor;
        }
        
        public override void GlobalOnButtonClicked(UIButton button )
        {
            if(ClientRealmState != null) ClientRealmState.GlobalOnButtonClicked(button);
        }
        
        /// <summary>
        /// Teardown runs in a fixed order. It cancels any open duel search on the server, removes
        /// the camera and season objects, and detaches the flag texture from the shared material
        /// before releasing it. After that it destroys the grids, renderer, highlights, state,
        /// sound and sprites. It finishes with the static creature setups, which it destroys and
        /// sets to null so CreateSetup reloads them for the next realm.
        /// </summary>
        public override void Destroy()
        {
            if(ClientRealmState != null)
            {
                if(ClientRealmState.HasActiveOpponentSearch)
                {
                    ClientRealmState.HasActiveOpponentSearch = false;
                    ClientRealmState.IssueOrderDuelRequestCancel();
                }
                
                ClientRealmState.RealmCamera.Destroy();
            }
                        
            // The bool cast uses Unity's object truthiness, so a destroyed object counts as
            // absent.
            GameObject season = GameObject.Find("Season");
            
            if((bool)season) 
            {
                GameObject.Destroy(season);  
            }
            
            // The crest material is a static setup asset that outlives this component. Clearing
            // its texture first keeps it from pointing at the render texture released just below.
            RealmSettings.CrestFlagsMaterial.SetTexture("_MainTex", null);           
            
            if(m_flagRenderTexture != null)
            {               
                CrestGenerator.Destroy(null);
                DynamicTextureManager.DestroyTexture(m_flagRenderTexture);
                m_flagRenderTexture = null;
            }
            
            HighlightRenderer.Destroy();

            if(ClientHexGrid != null)
            {                   
                ClientHexGrid.Destroy();
                ClientHexGrid = null;                
            }
            
            if(RealmRenderer != null)
            {
                RealmRenderer.Destroy();
                RealmRenderer = null;            
            }
            
            if(m_regionGrid != null)
            {
                m_regionGrid.Destroy();
                m_regionGrid = null;
            }
            
            if(ClientRealmState != null)
            {
                ClientRealmState.UIManager.SelectionHighlight.Destroy();
            }
            
            if(ClientRealmState != null) ClientRealmState.Destroy();            
            if(RealmSound != null) RealmSound.Release();
                        
            if(ClientSpritesPeople != null) ClientSpritesPeople.Destroy();
            if(ClientSpritesPeople != null) ClientSpritesAnimals.Destroy();            
                        
            // Dictionary holding the sprite managers that were destroyed above. Initialise fills
            // it again for a new realm.
            ClientSpritesMap.Clear();

            // Pairs with InitMaps in CreateSetup, which runs for both creature model sets each
            // time the setups are created.
            ClientCreaturePeopleSettings.CreatureModels.ReleaseMaps();
            ClientCreatureAnimalsSettings.CreatureModels.ReleaseMaps();

            //Entity Libraries
            GameObject.Destroy(ClientCreaturePeopleSettings);
            GameObject.Destroy(ClientCreatureAnimalsSettings);
            GameObject.Destroy(ClientCreaturesMiscSettings);
            ClientCreaturePeopleSettings = null;
            ClientCreatureAnimalsSettings = null;
            ClientCreaturesMiscSettings = null;
            
            base.Destroy();
        }
        
        /// <summary>
        /// Drops every open connection and resets the acknowledgement channel before queuing the
        /// battle. The scene change itself happens later in FrameStepUpdate, once the loading panel
        /// is fully visible.
        /// </summary>
        public void LoadPvPBattleLevel()
        {
            m_battleIsPVP = true;
            WebRequest.DisconnectAll();
            ResetAcksendReceive();
            LoadBattleLevel();
        }

        /// <summary>
        /// When connected, the result goes to the server now and the queued slot is reset to None.
        /// Otherwise the result is queued, and StartConnectToRealmServer reads it back through
        /// GetPendingQueuedAuthorizationMessage into the Connect order.
        /// </summary>
        public void QueueTransactionAuthorizationResultMessage(bool authorized)
        {
            if(ConnectedToServer)
            {
                SendClientMessage(RealmClientOrderType.ShopTransactionAuthorizationResult + ";" + authorized, null);
                Client.Instance.QueueTransactionAuthorizationMessage(TransactionAuthorizationType.None);
            }
            else
            {
                Client.Instance.QueueTransactionAuthorizationMessage(authorized ? TransactionAuthorizationType.UserValidated : TransactionAuthorizationType.UserDeclined);
            }
        }
        
        #region Private Methods
        
        /// <summary>
        /// Here "connected" means the realm state has been built from a ClientRealm packet, not
        /// that the network link is up.
        /// </summary>
        protected override bool IsConnectedToServer { get { return ClientRealmState != null; } }
        
        /// <summary>
        /// A one-shot request, consumed by FrameStepUpdate, to test the connection and fall back to
        /// the disconnect panel or login.
        /// </summary>
        private bool m_checkConnectionStatus = false;
        /// <summary>
        /// Unix time in seconds until which one server message error is treated as a possible side
        /// effect of regaining focus.
        /// </summary>
        private int m_ignoreServerConnectionErrorTimestamp = 0;
        
        /// <summary>
        /// The static setups are created before the base UI initialisation. The cross-dissolve
        /// overlay is looked up by its path under the UI root. If a texture from a reconnect is
        /// available, it is shown fully opaque and faded out later by CrossDissolve.
        /// </summary>
        protected override void InitialiseUI()
        {  
            CreateSetup();

            //initialie ping to now, so we don't try to ping shortly after the app starts
            LastPingSendTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            
            base.InitialiseUI();
            
            GameObject crossDissolve = GameObject.Find("UIRoot/UICamera/CrossDissolve/Texture");
            crossDissolve.SetActive(false);
            m_UITextureScreenBlend = crossDissolve.GetComponent<UITexture>();
            
            if(Client.TextureReconnect)
            {               
                ScreenTexture = Client.TextureReconnect;
                // A blend of 2 keeps the image fully visible. CrossDissolve clamps it to 1 on its
                // first active frame and only then starts lowering the alpha.
                m_screenTextureBlend = 2;
                m_UITextureScreenBlend.mainTexture = ScreenTexture;
                m_UITextureScreenBlend.color = Color.white;
                m_UITextureScreenBlend.alpha = 1;
                m_UITextureScreenBlend.gameObject.SetActive(true);
            }
                        
            DestroyStepPanel();
        }

        /// <summary>
        /// On regaining focus, the code opens a grace window of IgnoreServerConnectionErrorTimeout
        /// seconds and requests a connection check on the next frame.
        /// </summary>
        public override void OnApplicationFocus(bool focus)
        {
            base.OnApplicationFocus(focus);

            if(focus)
            {
                m_ignoreServerConnectionErrorTimestamp = TimeHelpers.GetUnixTime() + IgnoreServerConnectionErrorTimeout;
                m_checkConnectionStatus = true;
            }
        }

        /// <summary>
        /// Countdown in real seconds. It starts at 0, so the first frame unloads unused assets and
        /// later unloads happen about every 900 seconds.
        /// </summary>
        private float m_time2UnloadUnusedAssets = 0;

        private LoginClient m_loginClient;
        /// <summary>
        /// Creates the login client and shop, then points the base component at the realm server
        /// address and sends the Connect order. It also creates the persistent message listener and
        /// the people and animal sprite managers. The sprite managers are registered in
        /// ClientSpritesMap under their model sets so the frame loop updates them.
        /// </summary>
        protected override void Initialise()
        {                        
            m_loginClient = LoginClient.Create();
            
            Shop = ClientShop.Create(this, Client.Instance.LanguageManager.LanguageCode);
                                   
            m_resendMessageSeconds = ClientRealm.RealmSettings.ResendMessageSeconds;
            CameraBorders = new CameraBorders();

            Initialise(Client.ClientSettings.RealmBoxAddress);
            StartConnectToRealmServer();

            CreateUnityMessageListener();

            ClientSpritesPeople = new ClientCreatureSprites(ClientRealm.ClientCreaturePeopleSettings.CreatureModels, "TWD_Battle/UnlitSpriteColour");
            ClientSpritesMap[ClientRealm.ClientCreaturePeopleSettings.CreatureModels] = ClientSpritesPeople;

            ClientSpritesAnimals = new ClientCreatureSprites(ClientRealm.ClientCreatureAnimalsSettings.CreatureModels, "TWD_Battle/UnlitSpriteColorize");
            ClientSpritesMap[ClientRealm.ClientCreatureAnimalsSettings.CreatureModels] = ClientSpritesAnimals;
        }
        
        protected override void ApplicationQuit()
        {
            if(ClientRealmState != null) ClientRealmState.ApplicationQuit();
        }

        /// <summary>
        /// The order within a frame matters. Visual fades and queued season work run first, then
        /// login results, shop, platform messages, keepalive and connection checks. Next come scene
        /// transitions and reconnects, each of which ends the frame early. Server messages follow,
        /// and the realm state and renderer update only after all of these.
        /// </summary>
        protected override void FrameStepUpdate(float deltaRealtime, float debugBigStepTime)
        {
            CrossDissolve();
            ChangeSeason();
            m_time2UnloadUnusedAssets -= deltaRealtime;

            //every so many seconds, unload unused assets.
            if(m_time2UnloadUnusedAssets < 0)
            {
                //15 min per unload
                m_time2UnloadUnusedAssets = 60 * 15;
                Resources.UnloadUnusedAssets();
            }

            if(m_loginClient != null)
            {
                // Returns null while no login operation has finished. A non-null result is handled
                // once here.
                var result = m_loginClient.Update();
                if (result != null)
                {
                    if (result.Result == LoginClient.ReturnCode.Success)
                    {
                        ParseLoginClientResult(result);
                    }
                    else
                    {
                        // When a tutorial is running, or a session refresh failed, the player is
                        // sent back to login with the error text. Any other login failure only
                        // shows a warning panel.
                        if (ClientRealmState.TutorialActive || result.LastOperation == LoginClient.OperationType.RefreshSession)
                        {
                            // No error panel for this case
                            ReturnToLogin(result.GetErrorMessage(Client.Instance.LanguageManager));
                        }
                        else
                        {
                            TryShowErrorPanel(result.GetFirstError());
                        }
                    }
                }
            }

            if(Shop != null)
                Shop.Update(deltaRealtime);

            if(UnityMessageInterface != null)
            {
                UnityMessageInterface.ProcessMessages(true);
            }

            // Button clicks are the only trigger for keepalive pings, and SendKeepalive throttles
            // them to one per PingInterval.
            if(UIButtonClick.WasAnyButtonClicked)
            {
                SendKeepalive();
                UIButtonClick.WasAnyButtonClicked = false;
            }

            // KeepMobileConnectionsAlive runs every frame while the realm address reports a
            // connection.
            if(ConnectedToServer)
            {
                KeepMobileConnectionsAlive();
            }

            // Runs once after focus returns, or after an error inside the grace window. If the
            // link is gone, every connection is dropped and the disconnect panel is shown, or the
            // player returns to login when no panel manager exists yet.
            if(m_checkConnectionStatus)
            {
                if(!ConnectedToServer)
                {
                    WebRequest.DisconnectAll();

                    if(!TryShowDisconnectPanel())
                        ReturnToLogin(null);
                }

                m_checkConnectionStatus = false;
            }
                       
            // Base frame processing stops for good once a server message error has been flagged.
            if(!m_serverMessageError)
            {
                base.FrameStepUpdate(deltaRealtime, 0);
            }
            
            if(ms_loadingPanel != null)
            {
                ms_loadingPanel.FramestepUpdate(deltaRealtime);
            }
            
            // Two-phase transition. The first frame that sees the request shows the loading panel.
            // A later frame, once the panel is fully visible, saves the camera and changes scene.
            // Without a loading panel the switch happens immediately, and either way the rest of
            // the frame is skipped.
            if(m_battlefieldToLoad != BattlefieldType.None || ReloadRealm)
            {
                if(ms_loadingPanel != null && ms_loadingPanel.IsHidden)
                {
                    ms_loadingPanel.Show(m_battleIsPVP ? LoadingPanel.IconType.KiteShield : LoadingPanel.IconType.RoundShield);
                }
                else if(ms_loadingPanel == null || ms_loadingPanel.IsFullyVisible)
                {
                    ClientRealmState.SaveRealmCamera();
                    
                    if(ReloadRealm)
                    {
                        Client.Instance.GotoRealm();
                    } else
                    {
                        Client.Instance.GotoBattle(m_battlefieldToLoad, ClientRealmState.Season);
                    }
                    
                    return;
                }
            }
            
            // Same two-phase pattern for a scene reload or logout. Logout also clears the stored
            // last session before returning to login, and the flag is reset so the request is
            // handled once.
            if(ReloadScene || Logout)
            {
                if(ms_loadingPanel.IsHidden)
                {
                    ms_loadingPanel.Show(LoadingPanel.IconType.Banner);
                }
                else if(ms_loadingPanel.IsFullyVisible)
                {
                    ClientRealmState.SaveRealmCamera();
                    
                    if(ReloadScene) 
                    {
                        Client.Instance.GotoRealm(Application.loadedLevelName);  
                    }
                    else
                    {
                        ClientProfile.LastSession = string.Empty;
                        ReturnToLogin(null);
                    }
                    
                    Logout = false;
                    
                    return;
                }
            }

            // A reconnect request refreshes the session through the login client with the stored
            // session ID and ends this frame.
            if(TryReconnectRealm)
            {
                if(m_loginClient != null)
                    m_loginClient.RefreshSession(Client.ClientSettings.SessionID);

                TryReconnectRealm = false;
                return;
            }
            
            //Process pending server messages            
            bool fullRefreshData = true;
            // fullRefreshData takes the value returned by ProcessServerMessages. When processing
            // is skipped because of an earlier error, it keeps its default of true.
            if(!m_serverMessageError)
            {
                fullRefreshData = ProcessServerMessages(OnProcessServerMessageError);

                // An error raised while processing shows the loading panel with the banner icon
                // and stops this frame before the realm update.
                if(m_serverMessageError)
                {
                    ms_loadingPanel.Show(LoadingPanel.IconType.Banner, false);
                    return;
                }
            }
            
            if(ClientRealmState != null && RealmRenderer != null)
            {
                // After a full ClientRealm packet the initial camera is placed and the server is
                // told the connection is complete. The push notification token goes out only then,
                // and the external interface is initialised only in normal realm mode.
                if(fullRefreshData)
                {
                    if(ClientRealmState.RealmMode == RealmModeType.Normal)
                    {
                        AppsFlyerInterface.Initialise();
                    }

                    ClientRealmState.SetInitialCamera();
                    SendClientMessage(RealmClientOrderType.ConnectCompleted.ToString(), null);
                    SendPushNotificationToken();
                }
                
                // The real delta and the game delta passed to the realm state are the same value
                // here.
                float realDeltaTime = deltaRealtime;

                ClientRealmState.FramestepUpdate(deltaRealtime, realDeltaTime, 0);
                RealmRenderer.FrameStep();

                // Every registered sprite manager is updated once per frame after the renderer
                // step.
                foreach(KeyValuePair<CreatureModels, ClientCreatureSprites> pair in ClientSpritesMap)
                {
                    pair.Value.Update();
                }

                RealmSound.Update(deltaRealtime);                              
            }
        }
        
        /// <summary>
        /// Reads the message line by line. Header lines such as BATTLE_BOX, SESSION, REALM_BOX and
        /// GUID carry key=value data. Any other non-empty line must be a RealmServerMessageType
        /// name, and Enum.Parse throws on anything else. Each realm packet handler reads its own
        /// payload lines from the same reader before the loop reads the next header. The return
        /// value is true only when a ClientRealm packet was handled.
        /// </summary>
        protected override bool ProcessServerMessage(string message)
        {
            bool fullRefreshData = false;
            string line;
            StringReader sr = new StringReader(message);
            
            try
            {
                while(true)
                {
                    line = sr.ReadLine();
                    if(line == null) break;
                    if(line.Length == 0) continue;

                    // A battle server address is used only when this client asked for one. It is
                    // stored, the acknowledgement channel is reset and the battle is queued for
                    // the frame loop.
                    if(line.StartsWith("BATTLE_BOX"))
                    {
                        if(m_requestingBattleServerAddress)
                        {
                            m_requestingBattleServerAddress = false;
                            // Only the text between the first and second '=' is kept as the value.
                            string[] parts = line.Split('=');
                            Client.ClientSettings.BattleBoxAddress = parts[1];

                            ResetAcksendReceive();
                            LoadBattleLevel();
                        }
                    } else if(line.StartsWith("SESSION"))
                    {
                        string[] parts = line.Split('=');
                        Client.ClientSettings.SessionID = parts[1];
                    } else if(line.Contains("_SESSION="))
                    {
                    } else if(line.StartsWith("REALM_BOX"))
                    {
                        // A new realm server address replaces the stored one and the client moves
                        // straight to the realm.
                        string[] parts = line.Split('=');
                        Client.ClientSettings.RealmBoxAddress = parts[1];
                        Client.Instance.GotoRealm();
                    } else if(line.StartsWith("GUID"))
                    {
                        //Save in order to manually use TWAS
                        string[] parts = line.Split('=');
                        ClientComponent.TWASID = parts[1].Trim();
                    } else if(line.StartsWith("REALMID"))
                    {
                        //do nothing
                    }  
                    else
                    {
                        //---- Realm packets ----
                        
                        RealmServerMessageType messageType = (RealmServerMessageType)Enum.Parse(typeof(RealmServerMessageType), line);
                        // Until the ClientRealm packet has built the realm grid, any packet but ClientTuning and that
                        // realm packet stops processing. The rest of this message is left unread
                        // and false is returned.
                        if(ClientHexGrid == null && messageType != RealmServerMessageType.ClientTuning && messageType != RealmServerMessageType.ClientRealm)
                        {
                            //Message receieved before the client was ready.
                            return false;
                        }

                        // The handlers below dereference ClientRealmState or Shop, so they rely on
                        // the realm grid check above.
                        switch(messageType)
                        {
                            // The payload is the new session on the next line. Connections are
                            // dropped, the session is stored as both the last and the current
                            // session, and ReloadRealm makes the frame loop reload the realm.
                            case RealmServerMessageType.AlternativeRealmCreated:
                            {
                                WebRequest.DisconnectAll();

                                string newSession = sr.ReadLine().Trim();
                                ClientProfile.LastSession = newSession;
                                Client.ClientSettings.SessionID = newSession;
                                ReloadRealm = true;
                                break;
                            }
                            case RealmServerMessageType.ShowRegistration:
                                ClientRealmState.ShowRegistration = true;
                            break;
                            case RealmServerMessageType.ProspectingFailed:
                                ClientRealmState.OnProspectingFailed();
                                break;
                            case RealmServerMessageType.ClientTuning:
                                DeserializeTuningParameters(sr);
                                break;

                            // The only packet that reports a full refresh. DeserializeClientRealm
                            // builds the grid and the realm state, so the packets that need
                            // ClientHexGrid become acceptable after it.
                            case RealmServerMessageType.ClientRealm:
                                fullRefreshData = true;
                                DeserializeClientRealm (sr);
                                break;
                        
                            case RealmServerMessageType.ClientRealmState:
                                DeserializeClientRealmState (sr);
                                break;
                        
                            // Payload line "mission;encryptedRealmInfo", split on ';' with both
                            // fields trimmed.
                            case RealmServerMessageType.StartPvEBattle:
                            {
                                string[] split = sr.ReadLine().Split(';');
                                string missionName = split[0].Trim();
                                string encryptedRealmInfo = split[1].Trim();

                                StartPvEBattle(missionName, encryptedRealmInfo);
                            }
                            break;

                            // Payload line of six ';' fields in a fixed order: battle server
                            // address, opponent name, portrait config, military config, encrypted
                            // realm info and map number. Only the address, realm info and map
                            // number are trimmed.
                            case RealmServerMessageType.StartDuelBattle:	       
                            {
                                string[] split = sr.ReadLine().Split(';');
                                int index = 0;

                                string battleServerAddress = split[index++].Trim();
                                string opponentName = split[index++];
                                PortraitConfig opponentPortraitConfig = PortraitConfig.Deserialize(split[index++]);
                                MilitaryConfig opponentMilitaryConfig = MilitaryConfig.Deserialize(split[index++]);
                                string encryptedRealmInfo = split[index++].Trim();
                                int randomMap = int.Parse(split[index++].Trim());
                                
                                StartPvPBattle(battleServerAddress, opponentName, opponentPortraitConfig, encryptedRealmInfo, randomMap, opponentMilitaryConfig);
                            }
                            break;

                            // Two payload lines: a bool telling whether matchmaking was running,
                            // and the name of a FriendlyDuelResponseType value.
                            case RealmServerMessageType.MatchmakingCancelled:
                            {
                                bool wasMatchmaking = bool.Parse(sr.ReadLine());
                                FriendlyDuelResponseType friendlyDuelResponse = (FriendlyDuelResponseType)Enum.Parse(typeof(FriendlyDuelResponseType), sr.ReadLine());
                                
                                ClientRealmState.OnMatchmakingEnded(false, wasMatchmaking, friendlyDuelResponse, null, null, null);
                            }
                            break;

                            // Three payload lines: user id, short name and the new AddFriendStatus
                            // name.
                            case RealmServerMessageType.AddFriendStatusChanged:
                            {
                                int userId = int.Parse(sr.ReadLine());
                                string shortName = sr.ReadLine();
                                AddFriendStatus newStatus = (AddFriendStatus)Enum.Parse(typeof(AddFriendStatus), sr.ReadLine());
                                
                                ClientRealmState.OnAddFriendStatusChanged(userId, shortName, newStatus);
                            }
                            break;
                            
                            case RealmServerMessageType.RemoveFriendCompleted:
                            {
                                int userId = int.Parse(sr.ReadLine());
                                bool succeeded = bool.Parse(sr.ReadLine());

                                ClientRealmState.OnRemoveFriendCompleted(userId, succeeded);
                            }
                            break;

                            case RealmServerMessageType.FriendOnlineStatusChanged:
                            {
                                ClientRealmState.OnFriendConnectionStatusChanged();
                            }
                            break;

                            case RealmServerMessageType.RemovedAsFriend:
                            {
                                int userId = int.Parse(sr.ReadLine());
                                ClientRealmState.OnRemovedAsFriend(userId);
                            }
                            break;
                        
                            case RealmServerMessageType.ConfirmFriendCompleted:
                            {
                                int userId = int.Parse(sr.ReadLine());
                                ClientRealmState.OnConfirmFriendCompleted(userId);
                            }
                            break;
                            
                            // Two integer payload lines, the requesting user and the next-sent
                            // time in seconds, passed straight to the realm state.
                            case RealmServerMessageType.FriendlyDuelRequest:
                            {
                                int userId = int.Parse(sr.ReadLine());
                                int nextSentAtSeconds = int.Parse(sr.ReadLine());
                                ClientRealmState.OnIncomingFriendlyDuelRequest(userId, nextSentAtSeconds);
                            }
                            break;
                            
                            case RealmServerMessageType.MotdMessage: 
                            {
                                string message2 = sr.ReadLine();
                                //used to contain a new line from the server (in a human readable format), replace it to our text format
                                message2 = message2.Replace("[ENDLINE]", "\n");
                                ClientRealmState.OnIncomingOperationsMessage(message2, messageType);
                            }
                            break;

                            case RealmServerMessageType.LiveOpsMessage: 
                            {
                                string message2 = sr.ReadLine();
                                ClientRealmState.OnIncomingOperationsMessage(message2, messageType);
                            }
                            break;

                            // The registration panel opens now if the current panel can be
                            // dismissed automatically. Otherwise PendingRegistrationWindowPopup
                            // records it for later.
                            case RealmServerMessageType.OpenRegistrationWindow:
                            {
                                if(ClientRealmState.UIManager.GamePanelManager.CanAutoDismissPanel)
                                    ClientRealmState.UIManager.GamePanelManager.TryShowRegistrationPanel();
                                else
                                    PendingRegistrationWindowPopup = true;

                            }
                            break;

                            // The parsed result is stored on the realm state before the shop is
                            // notified, so the shop sees the same result object.
                            case RealmServerMessageType.ShopTransactionCompleted:
                            {
                                ClientRealmState.LastShopTransactionResult = ShopTransactionResult.Deserialize(sr.ReadLine());
                                Shop.OnServerCompletedTransaction(ClientRealmState, ClientRealmState.LastShopTransactionResult);
                            }
                            break;
                            
                            case RealmServerMessageType.FinalizeTransaction:
                            {
                                Shop.FinalizeTransaction();
                            }
                            break;
                        
                            case RealmServerMessageType.GiftReceived:
                            {
                                ClientRealmState.LastGiftResult = Gift.Deserialize(sr.ReadLine());
                            }
                            break;
                        
                            // Statuses other than the three listed map to LocalizedStringID.None
                            // before the message is shown.
                            case RealmServerMessageType.RedeemVoucherError:
                            {
                                RedeemVoucherStatus status = (RedeemVoucherStatus) Enum.Parse(typeof(RedeemVoucherStatus), sr.ReadLine());
                                LocalizedStringID friendlyErrorMessage = LocalizedStringID.None;

                                switch (status)
                                {
                                    case RedeemVoucherStatus.ErrorExpired:
                                        friendlyErrorMessage = LocalizedStringID.RedeemCode_Message_CodeExpired;
                                        break;

                                    case RedeemVoucherStatus.ErrorInvalid:
                                        friendlyErrorMessage = LocalizedStringID.RedeemCode_Message_InvalidCode;
                                        break;

                                    case RedeemVoucherStatus.ErrorUsed:
                                        friendlyErrorMessage = LocalizedStringID.RedeemCode_Message_AlreadyRedeemed;
                                        break;
                                }

                                ClientRealmState.ShowMessage(friendlyErrorMessage, false, 0, true);
                            }
                            break;
                        
                            case RealmServerMessageType.DeveloperPayload:
                            {
                                Shop.OnPayloadReceived(sr.ReadLine());
                            }
                            break;
                                            
                            // Acknowledgement with no payload.
                            case RealmServerMessageType.OK:
                                break;
                        }
                        
                        //---- END: Realm packets ----
                    }
                }
            }
            catch(Exception e)
            {
                throw e;
            }

            // After every processed message, once the realm state exists, the battle settings are
            // pushed to the crafting manager and the state runs its post-deserialization step.
            // m_firstPanelSetup is true only for the first call.
            if(!Destroyed && ClientRealmState != null)
            {
                // The crafting manager, when present, gets the battle settings from the most
                // recent BattleSystemSettings tuning section.
                if(ClientRealmState.ClientCraftingManager != null)
                {
                    ClientRealmState.ClientCraftingManager.SetBattleSystemSettings(BattleSystemSettings);
                }

                ClientRealmState.PostRealmDeserialization(m_ackSendReceive.LastMessageID, m_firstPanelSetup);
                m_firstPanelSetup = false;
            }
            
            return fullRefreshData;
        }
        
        /// <summary>
        /// Records the touch time for FingerHeldCell. A touch whose y lies outside the screen
        /// height is recorded but starts no drag.
        /// </summary>
        public override void OnFingerDown(Vector2 position, int touchID)
        {
            if(ClientRealmState == null || ClientRealmState.RealmCamera == null) return;
            ClientRealmState.UIManager.OnFingerDown();

            ClientRealmState.RealmCamera.ZoomUsed = false;
            m_fingerHeldTime = Time.time;
            
            ClientRealmState.DismissNextFingerUp = false;

            if(position.y > Screen.height || position.y < 0)
                return;

            StartDrag();
        }

        /// <summary>
        /// Scroll input becomes a zoom on the realm state once it exists.
        /// </summary>
        protected override void OnFingerScroll(Vector2 position, float delta)
        {
            if(ClientRealmState != null) ClientRealmState.Zoom(delta);
        }
        
        /// <summary>
        /// After a zoom gesture, the next drag restarts from the cell under the finger, so the
        /// camera does not jump from the old drag origin.
        /// </summary>
        protected override void OnFingerDragged(Vector2 v, int touchID)
        {
            if(ClientRealmState != null && ClientRealmState.RealmCamera.ZoomUsed)
            {               
                ClientRealmState.RealmCamera.ZoomUsed = false;
                StartDrag();
            }
            
            if(ClientRealmState != null && !m_blockDrag)
            {
                ClientRealmState.FingerDrag(v);
            }
        }
        
        /// <summary>
        /// Ignored while the last gesture was a zoom. Otherwise the drag block is lifted and the
        /// held cell cleared. A release without dragging counts as a tap on the cell under the
        /// finger, and a release after dragging ends the drag.
        /// </summary>
        protected override void OnFingerUp(Vector2 v, int touchID, bool drag)
        {
            if(ClientRealmState == null || ClientRealmState.RealmCamera == null) return;
            
            if(!ClientRealmState.RealmCamera.ZoomUsed)
            {
                m_blockDrag = false;
                m_fingerHeldCell = null;
                
                if(v.y > Screen.height || v.y < 0)
                    return;

                if(!drag)
                {
                    ClientRealmState.FingerUp(ClientRealmState.GetFingerCell());
                }
                else
                {
                    ClientRealmState.EndDrag();
                }
            }
        }

        /// <summary>
        /// Walks the object and all its children depth first and converts each renderer's material
        /// to the current alpha mode. Renderer.material returns a per-renderer material instance. A
        /// material whose name contains RE_flags is then replaced by the shared crest flags
        /// material, which shows the rendered flag texture.
        /// </summary>
        public void MaterialSetAlphaMode(GameObject go)
        {
            if(go)
            {
                if(go.GetComponent<Renderer>() != null)
                {
                    MaterialSetAlphaMode(go.GetComponent<Renderer>().material);

                    //Flags require the flags material
                    if(go.GetComponent<Renderer>().material.name.Contains("RE_flags"))
                    {
                        go.GetComponent<Renderer>().material = RealmSettings.CrestFlagsMaterial;
                    }
                }

                for(int i = 0; i < go.transform.childCount; ++i)
                {
                    MaterialSetAlphaMode(go.transform.GetChild(i).gameObject);
                }
            }
        }
        
        /// <summary>
        /// The send time is updated even when no ping is sent, which also restarts the keepalive
        /// interval.
        /// </summary>
        public void SendServerPing()
        {
            LastPingSendTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            if(ConnectedToServer)
            {
                m_lastPingID = SendClientMessage(RealmClientOrderType.Ping.ToString(), OnPingResponseReceived);
            }
        }

        /// <summary>
        /// The current Unix time is truncated to whole seconds before the difference is taken. A
        /// ping goes out once more than PingInterval seconds have passed since the last send.
        /// </summary>
        private void SendKeepalive()
        {
            double pingTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            
            if((int)pingTime - LastPingSendTime > PingInterval)
            {
                SendServerPing();
            }            
        }
        
        private float m_fingerHeldTime;
        private ClientGridCell m_fingerHeldCell;
        private bool m_blockDrag;
        
        /// <summary>
        /// Picks the cell under the finger. The drag and the cell's finger-down handling start only
        /// when a cell was hit.
        /// </summary>
        private void StartDrag()
        {
            if(ClientRealmState != null)
            {                
                m_fingerHeldCell = ClientRealmState.GetFingerCell();
               
                if(m_fingerHeldCell != null)
                {
                    ClientRealmState.StartDrag(m_fingerHeldCell.Position);
                    ClientRealmState.HandleFingerDownOnCell(m_fingerHeldCell);
                }
            }
        }      
             
        #region Networking Messages
        
        /// <summary>
        /// The listener object is created once, found by its name, and kept across scene loads. The
        /// static interface field is therefore shared by later realm instances.
        /// </summary>
        private static void CreateUnityMessageListener()
        {
            if(GameObject.Find("UnityMessageListener") == null)
            {
                GameObject go = new GameObject("UnityMessageListener");
                ms_unityMessageInterface = go.AddComponent<UnityMessageInterface>();
                    
                DontDestroyOnLoad(go); 
            }
        }
        
        /// <summary>
        /// The login client's return value is in the same text format as a server message, so it
        /// goes through ProcessServerMessage. That is how BATTLE_BOX, SESSION and REALM_BOX lines
        /// reach the client.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result)
        {
            ProcessServerMessage(result.ReturnValue);
        }

        /// <summary>
        /// The round trip is measured from LastPingSendTime, so a newer ping sent before this reply
        /// shortens the measured time. Samples are appended until the history holds ten. After that
        /// each new sample is inserted at the front and the last entry removed, so the count stays
        /// at ten.
        /// </summary>
        private void OnPingResponseReceived()
        {
            double pingTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            LastPingTime = (float)(pingTime - LastPingSendTime);

            if(m_pingTimeHistory.Count < MaxPingHistoryLength)
            {
                m_pingTimeHistory.Add(LastPingTime);
            }
            else
            {
                m_pingTimeHistory.Insert(0, LastPingTime);
                m_pingTimeHistory.RemoveAt(m_pingTimeHistory.Count - 1);
            }
        }
        
        #endregion
                
        #region Server message deserializing
        
        /// <summary>
        /// Returns the cells changed by the state update. The renderer and burnable structure
        /// displays are refreshed here only when no season change is queued, because ChangeSeason
        /// rebuilds them fully once the season is applied.
        /// </summary>
        private void DeserializeClientRealmState(StringReader reader)
        {   
            HashSet<ClientGridCell> changedCells = ClientRealmState.DeserializeState(reader);
            
            if(m_pendientChangeSeason == SeasonType.None)
            {
                RealmRenderer.Update(changedCells);

                foreach(ClientStructure structure in ClientRealmState.BurnableStructures())
                {
                    structure.CreateDisplay();
                }
            }
        }
        
        /// <summary>
        /// The payload starts with words for the realm mode and the unlock flag, then full lines
        /// for the portrait and crest configs. Next comes one line "width height regionSize
        /// regionCount currency", followed by the mobile, structure and system manager setups. The
        /// region grid comes last, after one line that is read and skipped. The realm is created
        /// only after all of this, so ClientHexGrid becomes non-null at the end.
        /// </summary>
        private void DeserializeClientRealm(StringReader reader)
        {
            RealmModeType realmMode      = (RealmModeType)Enum.Parse(typeof(RealmModeType), ParsingHelpers.ReadWord(reader));           
                        
            UnlockContent                = bool.Parse(ParsingHelpers.ReadWord(reader));
            AvatarPortraitConfig         = PortraitConfig.Deserialize(reader.ReadLine());
            AvatarCrestConfig            = CrestConfig.Deserialize(reader.ReadLine());
            // Sets the crest config and renders the flag before any structure that uses the crest
            // material is built.
            CreateFlagTexture(AvatarCrestConfig);
            
            int i = 0;
            string[] words = ParsingHelpers.ReadLine(reader);
            int width = int.Parse(words[i++]);
            int height = int.Parse(words[i++]);
            int regionSize = int.Parse(words[i++]);
            int regionCount = int.Parse(words[i++]);
            CurrencyType currency = (CurrencyType) Enum.Parse(typeof(CurrencyType), words[i]);

            if(Shop != null)
            {
                Shop.Currency = currency;
            }

            DeserializeMobileSetups(reader);
            DeserializeStructureSetups(reader);
            DeserializeSystemManagerSetups(reader);
            
            // The last two arguments are width / regionSize and height / regionCount. For example,
            // width 60 with regionSize 10 gives 6.
            m_regionGrid = new ClientRegionGrid(TerrainSettings.CellTotalWidth, regionSize, regionCount,  width / regionSize, height / regionCount);
            reader.ReadLine();
            m_regionGrid.Deserialize(reader);
            
            CreateRealm(realmMode, width, height);
            
            ResetTimeSinceConnect();
            // Hides the loading panel shown during connection once the realm is built.
            if(ms_loadingPanel != null)
                ms_loadingPanel.Hide(0.1f);
        }
        
        private void DeserializeMobileSetups(StringReader reader)
        {
            ClientMobilesSetup.DeserializeMobileSetups(reader);
        }
        
        private void DeserializeStructureSetups(StringReader reader)
        {            
            ClientStructuresSetup.DeserializeStructureSetups(reader);
        }
        
        private void DeserializeSystemManagerSetups(StringReader reader)
        {     
            ClientSystemManagersSetup.DeserializeSystemManagerSetups(reader);
        }

        #endregion
        
        #region Flag Renderering
        
        /// <summary>
        /// Factory handed to DynamicTextureManager. It creates a 256×256 ARGB render texture with
        /// mipmaps, binds it to the crest flags material and renders the flag from
        /// AvatarCrestConfig. The config must therefore be set before the manager calls it.
        /// </summary>
        private RenderTexture CreateFlagTexture()
        {
            RenderTexture flagRenderTexture = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32) { name = "RT Flag", useMipMap = true };            
            RealmSettings.CrestFlagsMaterial.SetTexture("_MainTex", flagRenderTexture);
            CrestGenerator.RenderFlag(AvatarCrestConfig.AttributeValues);
            return flagRenderTexture;
        }
        
        /// <summary>
        /// The config is stored before the texture is created because the factory reads the static
        /// property. Boat colours are refreshed afterwards so they match the new crest.
        /// </summary>
        private void CreateFlagTexture(CrestConfig avatarCrestConfig)
        {              
            AvatarCrestConfig = avatarCrestConfig;
            m_flagRenderTexture = DynamicTextureManager.CreateTexture(CreateFlagTexture);
            VikingsBoatsSettings.ActualizeColors();
        }
        
        #endregion
        
        private void LoadBattleLevel()
        {
            m_battlefieldToLoad = Client.ClientSettings.Battlefield;
        }

        /// <summary>
        /// The battlefield comes from the named mission. The realm info and battlefield are stored
        /// in the client settings, and the battle server address is requested through the login
        /// client. Its BATTLE_BOX reply then queues the level in ProcessServerMessage.
        /// </summary>
        private void StartPvEBattle(string missionName, string encryptedRealmInfo)
        {                                           
            m_battleIsPVP = false;

            var mission = BattleSystemSettings.GetMission(missionName);
            BattlefieldType battlefieldToLoad = mission.Battlefield;
            
            Client.ClientSettings.Battlefield = battlefieldToLoad;
            Client.ClientSettings.EncryptedRealmInfo = encryptedRealmInfo;
            
            m_requestingBattleServerAddress = true;
            m_loginClient.GetBattleServerAddress(Client.ClientSettings.SessionID);
        }

        /// <summary>
        /// The map number picks the battlefield by remainder, so 7 gives BattlefieldType value 3.
        /// The realm state is told matchmaking succeeded, and the server address is stored for the
        /// battle scene.
        /// </summary>
        private void StartPvPBattle(string battleServerAddress, string opponentName, PortraitConfig opponentPortraitConfig, string encryptedRealmInfo, int randomMap, MilitaryConfig opponentMilitaryConfig)
        {
            BattlefieldType battlefieldToLoad = (BattlefieldType)(randomMap % 4);

            Client.ClientSettings.Battlefield = battlefieldToLoad;
            Client.ClientSettings.EncryptedRealmInfo = encryptedRealmInfo;
            Client.ClientSettings.BattleBoxAddress = battleServerAddress;
                
            ClientRealmState.OnMatchmakingEnded(true, false, FriendlyDuelResponseType.None, opponentName, opponentPortraitConfig, opponentMilitaryConfig);
        }
        
        /// <summary>
        /// Reads named sections until a line equal to "ClientTuningEnd" or the end of the message.
        /// Each section reader consumes its own data, so the section order is free and unknown
        /// lines are skipped. A section sent again replaces the earlier values.
        /// </summary>
        private void DeserializeTuningParameters(StringReader reader)
        {            
            while(true)
            {
                string line = reader.ReadLine();

                if(line == null) break;
                if(line.Length == 0) continue;
                               
                if(line == "CameraBorders")
                {                   
                    CameraBorders = CameraBorders.Deserialize(reader);
                } else if(line == "BattleSystemSettings")
                {
                    DeserializeBattleSystemSettings(reader);
                } else if(line == "CollectionRanges")
                {
                    // Collection ranges are stored on the realm state rather than here.
                    ClientRealmState.DeserializeCollectionRanges(reader);
                }
                else if(line == "ConstructionCosts")
                {                    
                    DeserializeConstructionCosts(reader);
                }
                else if(line == "ConstructionTimes")
                {                    
                    DeserializeConstructionTimes(reader);
                }
                else if(line == "MarketExchangeRates")
                {                    
                    DeserializeMarketExchangeRates(reader);
                }
                else if(line == "FullSkilledWorkerBonuses")
                {                    
                    DeserializeSkilledWorkerBonuses(reader);
                }
                else if(line == "SpeedupCosts")
                {
                    DeserializeSpeedupCosts(reader);
                }
                else if(line == "ChurchPledgeValues")
                {
                    DeserializeChurchPledgeValues(reader);
                }
                else if(line == "HealingSpeedupCosts")
                {
                    DeserializeHealingSpeedupCosts(reader);
                }
                else if(line == "CollectableTypesTierValues")
                {                    
                    DeserializeTierCollectionValues(reader);
                }
                else if(line == "ExtractableTypesTierValues")
                {
                    DeserializeExtractableTypesTierValues(reader);
                }
                else if(line == "DuelValues")
                {
                    DeserializeDuelValues(reader);
                }
                else if(line == RealmServerMessageType.ClientTuning + "End")
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Two blocks. The first is a count, then for each count a cell type name followed by three
        /// tier values. The second is a count of mobile types, then for each a type name, an action
        /// count, and per action an action name with three tier values. Both tables are cleared
        /// first, so a duplicate key within one section makes Dictionary.Add throw.
        /// </summary>
        private void DeserializeTierCollectionValues(TextReader reader)
        {
            m_producersCollectableTierValues.Clear();

            int resourcesCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for(int r = 0; r < resourcesCount; r++)
            {
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                int[] tierValues = new int[3];
                for(int i = 0; i < 3; i++)
                {
                    tierValues[i] = int.Parse(ParsingHelpers.ReadWord(reader));
                }
                m_producersCollectableTierValues.Add(cellType, tierValues);
            }

            m_mobileProducersCollectableTierValues.Clear();

            int mobilesCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for(int m = 0; m < mobilesCount; m++)
            {
                MobileType mobileType = (MobileType)Enum.Parse(typeof(MobileType), ParsingHelpers.ReadWord(reader));
                int actionsCount = int.Parse(ParsingHelpers.ReadWord(reader));

                var dictActionItems = new Dictionary<GrazerActionType, int[]>();

                for(int i = 0; i < actionsCount; i++)
                {
                    GrazerActionType actionType = (GrazerActionType)Enum.Parse(typeof(GrazerActionType), ParsingHelpers.ReadWord(reader));

                    int[] tierValues = new int[3];
                    for(int t = 0; t < 3; t++)
                    {
                        tierValues[t] = int.Parse(ParsingHelpers.ReadWord(reader));
                    }
                    dictActionItems.Add(actionType, tierValues);
                }

                m_mobileProducersCollectableTierValues.Add(mobileType, dictActionItems);
            }
        }
        
        /// <summary>
        /// Same layout as the first block of the collection tiers: a count, then for each count a
        /// cell type name and three extractor tier values.
        /// </summary>
        private void DeserializeExtractableTypesTierValues(TextReader reader)
        {
            m_producersExtractableTierValues.Clear();

            int resourcesCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for(int r = 0; r < resourcesCount; r++)
            {
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                int[] tierValues = new int[3];
                for(int i = 0; i < 3; i++)
                {
                    tierValues[i] = int.Parse(ParsingHelpers.ReadWord(reader));
                }
                m_producersExtractableTierValues.Add(cellType, tierValues);
            }
        }

        /// <summary>
        /// A single word giving the friendly duel request timeout.
        /// </summary>
        private void DeserializeDuelValues(TextReader reader)
        {
            FriendlyDuelRequestTimeout = int.Parse(ParsingHelpers.ReadWord(reader));
        }

        /// <summary>
        /// The whole battle system setup is serialised on the next single line.
        /// </summary>
        private void DeserializeBattleSystemSettings(TextReader reader)
        {
            BattleSystemSettings = BattleSystemSetup.Deserialize(reader.ReadLine());
        }
        
        /// <summary>
        /// A new dictionary is built each time from a count and then pairs of cell type name and
        /// percent. A repeated type within one section throws.
        /// </summary>
        private void DeserializeSkilledWorkerBonuses(TextReader reader)
        {
            FullSkilledWorkersBonusPercent = new Dictionary<GridCellType, int>();
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            
            for(int i = 0; i < count; i++)
            {
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                int value             = int.Parse(ParsingHelpers.ReadWord(reader));
                FullSkilledWorkersBonusPercent.Add(cellType, value);
            }
        }
        
        /// <summary>
        /// The first word is read and discarded. It is followed by a count, that many plain rates
        /// and then that many gold rates, which fill two arrays of the same length.
        /// </summary>
        private void DeserializeMarketExchangeRates(TextReader reader)
        {        
            ParsingHelpers.ReadWord(reader);
            int count        = int.Parse(ParsingHelpers.ReadWord(reader));
            MarketCountExchangeRates = new int[count];
            MarketCountGoldExchangeRates = new int[count];
            
            for(int i = 0; i < count; i++)
            {
                MarketCountExchangeRates[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }
            for(int i = 0; i < count; i++)
            {
                MarketCountGoldExchangeRates[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }
        }

        /// <summary>
        /// A count followed by pairs of seconds and cost. Initialisers run in source order, so
        /// Seconds takes the first word of each pair. The pairs keep the server's order, which
        /// GetGeneralSpeedCost expects to rise in seconds.
        /// </summary>
        private void DeserializeSpeedupCosts(TextReader reader)
        {
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            m_speedupCosts = new SpeedupCostPair[count];
            for(int i = 0; i < count; ++i)
            {
                SpeedupCostPair pair = new SpeedupCostPair() { Seconds = int.Parse(ParsingHelpers.ReadWord(reader)), Cost = int.Parse(ParsingHelpers.ReadWord(reader)) };
                m_speedupCosts[i] = pair;
            }
        }

        /// <summary>
        /// After the count word, four values fill the cost's second to fifth fields, which
        /// DeserializeConstructionCost names food, iron, stone and coins, with wood and the last
        /// two fields left at 0.
        /// </summary>
        private void DeserializeChurchPledgeValues(TextReader reader)
        {
            int costsCount = int.Parse(ParsingHelpers.ReadWord(reader));
            ChurchPledgeCost = new ConstructionCost(0, int.Parse(ParsingHelpers.ReadWord(reader)), int.Parse(ParsingHelpers.ReadWord(reader)), int.Parse(ParsingHelpers.ReadWord(reader)), int.Parse(ParsingHelpers.ReadWord(reader)), 0, 0);
        }

        /// <summary>
        /// Same layout as DeserializeSpeedupCosts, feeding the healing curve used by
        /// GetHealingSpeedupCost.
        /// </summary>
        private void DeserializeHealingSpeedupCosts(TextReader reader)
        {
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            m_healingSpeedupCosts = new SpeedupCostPair[count];
            for(int i = 0; i < count; ++i)
            {
                SpeedupCostPair pair = new SpeedupCostPair() { Seconds = int.Parse(ParsingHelpers.ReadWord(reader)), Cost = int.Parse(ParsingHelpers.ReadWord(reader)) };
                m_healingSpeedupCosts[i] = pair;
            }
        }
        
        /// <summary>
        /// A count, then for each cell type its name followed by twelve numbers in tier-major
        /// order: tier 0 for seasons 0 to 3, then tier 1, then tier 2. For example, tier 1 in
        /// season 2 is the seventh number, at index 1×4+2 = 6.
        /// </summary>
        private void DeserializeConstructionTimes(TextReader reader)
        {
            m_constructionTimes.Clear();
            
            int costsCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for(int i = 0; i < costsCount; i++)
            {
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                               
                m_constructionTimes.Add(cellType, new int[3, 4]);
                
                for(int t = 0; t < 3; t++)
                {
                    for(int s = 0; s < 4; s++)
                    {
                        int tierSeconds = int.Parse(ParsingHelpers.ReadWord(reader));
                        m_constructionTimes[cellType][t, s] = tierSeconds;
                    }
                }
            }
        }
        
        /// <summary>
        /// Line-based, unlike the word-based sections. It holds two lines of demolish factors, a
        /// counted block of construction costs and a counted block of upgrade entries. Each upgrade
        /// entry spans two lines, for steps 0 and 1. A counted block of mobile costs comes last.
        /// Repeated cell or mobile types overwrite the earlier value instead of throwing.
        /// </summary>
        private void DeserializeConstructionCosts(TextReader reader)
        {
            m_demolishNormalTimeFactor = float.Parse(ParsingHelpers.ReadLine(reader)[0], System.Globalization.CultureInfo.InvariantCulture);
            m_demolishRuinedTimeFactor = float.Parse(ParsingHelpers.ReadLine(reader)[0], System.Globalization.CultureInfo.InvariantCulture);
            m_constructionCosts.Clear();
            m_mobileCosts.Clear();
            m_upgradeCosts.Clear();
               
            // Each count sits alone on its own line, and only the first word of that line is read.
            int costsCount = int.Parse(ParsingHelpers.ReadLine(reader)[0]);
            for(int i = 0; i < costsCount; i++)
            {
                string[] words = ParsingHelpers.ReadLine(reader);
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), words[0]);
                
                ConstructionCost constructionCost = DeserializeConstructionCost(words, 1);
                
                if(!m_constructionCosts.ContainsKey(cellType))
                {
                    m_constructionCosts.Add(cellType, constructionCost);
                }
                else
                {
                    m_constructionCosts[cellType] = constructionCost;
                }
            }
            
            costsCount = int.Parse(ParsingHelpers.ReadLine(reader)[0]);
            for(int i = 0; i < costsCount; i++)
            {
                for(int t = 0; t < 2; t++)
                {
                    string[] words = ParsingHelpers.ReadLine(reader);
                    GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), words[0]);
                    
                    ConstructionCost upgradeCost = DeserializeConstructionCost(words, 1);
                    
                    if(!m_upgradeCosts.ContainsKey(cellType))
                    {
                        m_upgradeCosts.Add(cellType, new ConstructionCost[2]);
                    }
                    
                    m_upgradeCosts[cellType][t] = upgradeCost;                     
                }
            }
                        
            costsCount = int.Parse(ParsingHelpers.ReadLine(reader)[0]);
            for(int i = 0; i < costsCount; i++)
            {
                string[] words = ParsingHelpers.ReadLine(reader);
                MobileType mobileType = (MobileType)Enum.Parse(typeof(MobileType), words[0]);
                
                ConstructionCost constructionCost = DeserializeConstructionCost(words, 1);
                
                if(!m_mobileCosts.ContainsKey(mobileType))
                {
                    m_mobileCosts.Add(mobileType, constructionCost);
                }
                else
                {
                    m_mobileCosts[mobileType] = constructionCost;
                }
            }
        }
        
        /// <summary>
        /// Reads five integers starting at index i, in the order wood, food, iron, stone, coins.
        /// For example, words {type, "10", "5", "0", "0", "20"} with i = 1 give wood 10, food 5 and
        /// coins 20, and the last two constructor values are always 0.
        /// </summary>
        private static ConstructionCost DeserializeConstructionCost(string[] words, int i)
        {
            int wood  = int.Parse(words[i++]);
            int food  = int.Parse(words[i++]);
            int iron  = int.Parse(words[i++]);
            int stone = int.Parse(words[i++]);
            int coins = int.Parse(words[i]);
            return new ConstructionCost(wood, food, iron, stone, coins, 0, 0);
        }
        
        /// <summary>
        /// Inside the focus grace window, an error uses up the window and schedules a connection
        /// check instead of failing. A session timeout shows the disconnect panel when the UI can.
        /// Any other error flags the component, which stops message processing, and returns the
        /// player to login with the message.
        /// </summary>
        private void OnProcessServerMessageError(string message)
        {
            Debug.LogWarning("Server message error : " + message);

            if(m_ignoreServerConnectionErrorTimestamp > TimeHelpers.GetUnixTime())
            {
                m_ignoreServerConnectionErrorTimestamp = 0;
                m_checkConnectionStatus = true;
                return;
            }
            
            if(message.Contains("SESSION_TIMEOUT") && TryShowDisconnectPanel())
            {
                return;
            }

            m_serverMessageError = true;
            ReturnToLogin(message);
        }

        /// <summary>
        /// Both panel helpers return false when the realm UI does not exist yet, so callers can
        /// choose another way to report the problem.
        /// </summary>
        private bool TryShowErrorPanel(LocalizedStringID errorMessage)
        {
            if(ClientRealmState != null && ClientRealmState.UIManager != null && ClientRealmState.UIManager.GamePanelManager != null)
            {
                ClientRealmState.UIManager.GamePanelManager.TryShowWarningPanel(errorMessage);
                return true;
            }
            
            return false;
        }

        private bool TryShowDisconnectPanel()
        {
            if(ClientRealmState != null && ClientRealmState.UIManager != null && ClientRealmState.UIManager.GamePanelManager != null)
            {
                ClientRealmState.UIManager.GamePanelManager.ShowDisconnectPanel();
                return true;
            }
            
            return false;
        }
        
        #region CreateSetupSeason
        /// <summary>
        /// Returns null for SeasonType.None. Otherwise it rebuilds every season-dependent setup
        /// from "Realm/Seasons/&lt;season name&gt;" with quality suffixes and applies the season's
        /// cliff texture, waterfalls and particles. It returns the enabled season light. The season
        /// name and light both come from ClientRealmState.Season, so the caller must store the new
        /// season first.
        /// </summary>
        private Light CreateSetupSeason(SeasonType newSeasonType)
        {
            if (newSeasonType == SeasonType.None)
            {
                return null;
            }

            //Si existia, lo DESTRUIMOS!!!
            GameObject seasonRenderSetups = GameObject.Find("Season");
            if (seasonRenderSetups != null)
                GameObject.Destroy(seasonRenderSetups);

            // Setting this here is what lets CrossDissolve start its fade.
            m_borderLoaded = true;
            
            //Set components to be updated
            if (ClientRealmState != null)
                ClientRealmState.RealmCamera.ParticlesDirty = true;

            // The suffixes select quality variants of the same resource, for example "<season
            // path>/ClientTerrainMaterial HQ" when high-quality terrain is on.
            string assetBundlePostfix = " " + Client.QualityPostfixString;
            string terrainPosfix = Client.PlatformQualitySettings.RealmTerrainHighQuality ? " HQ" : " LQ";
            string settingsSubPath = "Realm/Seasons/" + CurrentSeasonName;
            
            // The previous season's setup objects are destroyed before their replacements are
            // created. Unused assets are then unloaded so textures from the old season can be
            // freed.
            if (RealmRenderSettings != null)
            {
                //Destruyendo componentes anteriores
                GameObject.Destroy(RealmRenderSettings.gameObject);
                GameObject.Destroy(BankContourSettings.gameObject);
                GameObject.Destroy(BankContourSettingsQuality.gameObject);
                GameObject.Destroy(TerrainMaterialSettings.gameObject);
                GameObject.Destroy(VegetationSettings.gameObject);
                GameObject.Destroy(VegetationSettingsQuality.gameObject);
                GameObject.Destroy(ClientCloudShadowSettings.gameObject);
                GameObject.Destroy(WaterSettings.gameObject);
                GameObject.Destroy(WaterSettingsQuality.gameObject);
                GameObject.Destroy(PathSettingsQuality.gameObject);
                
                Resources.UnloadUnusedAssets();
            }
            
            //Settings
            RealmRenderSettings = CreateSetup<ClientRenderSetup>(settingsSubPath + "/ClientRenderSettings");
            // These are only the season-dependent setups. The realm-wide ones come from the static
            // CreateSetup.
            BankContourSettings = CreateSetup<ClientBankContourSetup>(settingsSubPath + "/ClientBankContourSettings");
            BankContourSettingsQuality = CreateSetup<ClientBankContourSetupQuality>(settingsSubPath + "/ClientBankContourSettings" + assetBundlePostfix);
            TerrainMaterialSettings = CreateSetup<ClientTerrainMaterialSetup>(settingsSubPath + "/ClientTerrainMaterial" + terrainPosfix);
            VegetationSettings = CreateSetup<ClientVegetationSetup>(settingsSubPath + "/ClientVegetationSettings");
            VegetationSettingsQuality = CreateSetup<ClientVegetationSetupQuality>(settingsSubPath + "/ClientVegetationSettings" + assetBundlePostfix);
            ClientCloudShadowSettings = CreateSetup<ClientCloudShadowSetup>(settingsSubPath + "/ClientCloudShadowSettings");
            PathSettingsQuality = CreateSetup<ClientPathSetupQuality>(settingsSubPath + "/ClientPathSettings" + assetBundlePostfix);
            TownSettings = new ClientTownLoad(newSeasonType, Client.QualityPostfixString);
            PerimeterSettings = new ClientPerimetersLoad(newSeasonType, Client.QualityPostfixString);
            StructureSettings = new ClientStructuresLoad(newSeasonType, Client.QualityPostfixString);
            
            // The terrain material is copied before its shader is changed, so the loaded setup
            // asset keeps its original shader.
            if(Client.PlatformQualitySettings.GrassTab)
            {
                TerrainMaterialSettings.TerrainMaterial = GameObject.Instantiate(TerrainMaterialSettings.TerrainMaterial);
                TerrainMaterialSettings.TerrainMaterial.shader = Shader.Find("TWD/TerrainMultiTexGrass");
            }
            
            WaterSettings = CreateSetup<ClientWaterSetup>(settingsSubPath + "/ClientWaterSettings");
            // For water qualities other than Low or High, waterQuality stays null, which
            // concatenates as empty text after the space.
            string waterQuality = null;
            switch (Client.PlatformQualitySettings.WaterQuality)
            {
                case PlatformQualitySettings.WaterQualityType.Low:
                    waterQuality = "LQ Batch";
                    break;
                case PlatformQualitySettings.WaterQualityType.High:
                    waterQuality = Client.PlatformQualitySettings.WaterReflection && Client.PlatformQualitySettings.WaterEdge ? "HQ" : "MQ";
                    break;
                default:
                    break;
            }
            
            WaterSettingsQuality = CreateSetup<ClientWaterSetupQuality>(settingsSubPath + "/ClientWaterSettings " + waterQuality);

            //Al querer recuperar los recursos en runtime nos devuelve "Prefab Object" por el nombre
            //Para recuperarlos sin tener que hardcodear, le ponemos el nombre que sabemos

            RealmRenderSettings.name += newSeasonType;
            BankContourSettings.name += newSeasonType;
            BankContourSettingsQuality.name += newSeasonType;
            TerrainMaterialSettings.name += newSeasonType;
            VegetationSettings.name += newSeasonType;
            VegetationSettingsQuality.name += newSeasonType;
            ClientCloudShadowSettings.name += newSeasonType;
            PathSettingsQuality.name += newSeasonType;
            WaterSettings.name += newSeasonType;
            WaterSettingsQuality.name += newSeasonType;

            //Assign border material to some gameobjects.
            Transform cliff = TransformHelpers.FindIncludingInactive(GameObject.Find("XSeason").transform, "RE_cliff_large_top_02_LQ");
                
            if(cliff == null)
            {
                Debug.LogError("Cannot find Season setup. Are you using scene 'Realm' instead of 'RealmAndroid'?");
            }

            // In normal mode the cliff gets the season's border texture and the three waterfalls
            // are hidden in winter. In other modes the whole cliff group is deactivated.
            if(ClientRealmState.RealmMode == RealmModeType.Normal)
            {
                cliff.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", TerrainMaterialSettings.BorderTexture);
                
                string[] waterfallPaths = new string[]{ "XSeason/Cliffs/Cliffs_top_01/Waterfall_Particles", "XSeason/Cliffs/Cliffs_top_02/Waterfall_Particles", "XSeason/Cliffs/Cliffs_top_03/Waterfall_Particles" };
                foreach(string path in waterfallPaths)
                {
                    GameObject waterfallGo = GameObject.Find(path);
                    waterfallGo.SetActive(newSeasonType != SeasonType.Winter);
                }
            }
            else
            {
                GameObject xSeasonCliffsGO = GameObject.Find("XSeason/Cliffs");
                
                if(xSeasonCliffsGO != null)
                {
                    xSeasonCliffsGO.SetActive(false);
                }
            }

            ParticleSystem autumnParticles = GameObject.Find("XSeason/Particles Autumn").GetComponent<ParticleSystem>();
            ParticleSystem winterParticles = GameObject.Find("XSeason/Particles Winter").GetComponent<ParticleSystem>();

            // Only autumn and winter play their own particles. Winter also sets the snow particle
            // name on the camera, and spring and summer stop and clear both systems.
            switch (newSeasonType)
            {
                case SeasonType.Autumn:
                    winterParticles.Stop();
                    winterParticles.Clear();
                    autumnParticles.Play();
                    ClientRealmState.RealmCamera.NameCameraParticle = autumnParticles.gameObject.name;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = string.Empty;
                    break;

                case SeasonType.Spring:
                    winterParticles.Stop();
                    winterParticles.Clear();
                    autumnParticles.Stop();
                    autumnParticles.Clear();
                    ClientRealmState.RealmCamera.NameCameraParticle = string.Empty;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = string.Empty;
                    break;

                case SeasonType.Summer:
                    winterParticles.Stop();
                    winterParticles.Clear();
                    autumnParticles.Stop();
                    autumnParticles.Clear();
                    ClientRealmState.RealmCamera.NameCameraParticle = string.Empty;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = string.Empty;
                    break;

                case SeasonType.Winter:
                    autumnParticles.Stop();
                    autumnParticles.Clear();
                    winterParticles.Play();
                    ClientRealmState.RealmCamera.NameCameraParticle = winterParticles.gameObject.name;
                    ClientRealmState.RealmCamera.NameCameraParticleSnow = winterParticles.gameObject.name;
                    break;
            }

            // The returned light is also handed to the camera along with its CameraInfo component,
            // and SetSeason and ChangeSeason pass it on to the renderer.
            Light mainLight = SeasonLightEnable();
            ClientRealmState.RealmCamera.SetSeason(newSeasonType, mainLight.GetComponent<CameraInfo>());
			return mainLight;
        }
        #endregion
        
        /// <summary>
        /// Particle settings reload only when the quality-dependent resource name changes. The
        /// realm-wide settings load once, while RealmSettings is still null. The three creature
        /// setups load on every call and their model maps are initialised, which pairs with the
        /// release and nulling in Destroy.
        /// </summary>
        public static void CreateSetup()
        {
            string particleSettingsResourceName = "Realm/ClientParticleSettings " + (Client.PlatformQualitySettings.RealmHighQualityParticles ? "HQ" : "LQ");
            if (m_particleSettingsResourceName != particleSettingsResourceName)
            {
                m_particleSettingsResourceName = particleSettingsResourceName;
                ParticleSettings = CreateSetup<ClientParticleSetup>(m_particleSettingsResourceName);
                
                ParticleEffectsInfo = new Dictionary<string, ParticleEffectInfo>();

                foreach(var i in ParticleSettings.ParticleEffectsInfo)
                {
                    ParticleEffectsInfo[i.Name] = i;
                }
            }

            if(RealmSettings == null)
            {
                RealmSettings = CreateSetup<ClientRealmSetup>("Realm/ClientRealmSettings");
                RealmUISettings = CreateSetup<ClientRealmUISetup>("Realm/ClientRealmUISettings");
                FireSettings = CreateSetup<ClientFireSetup>("Realm/ClientFireSettings");
                CameraSettings = CreateSetup<ClientCameraSetup>("Realm/ClientCameraSettings");
                CelebrationSettings = CreateSetup<ClientCelebrationSetup>("Realm/ClientCelebrationSettings");
                TerrainSettings = CreateSetup<ClientTerrainSetup>("Realm/ClientTerrainSettings");
                CloudSettings = CreateSetup<ClientCloudSetup>("Realm/ClientCloudSettings");
                GrassSettings = CreateSetup<ClientGrassSetup>("Realm/ClientGrassSettings");
                ClientNaturalFoodSettings = CreateSetup<ClientNaturalFoodSetup>("Realm/ClientNaturalFoodSettings");
                MobileSettings = CreateSetup<ClientMobilesSetup>("Realm/ClientMobilesSettings");
                HuntingSettings = CreateSetup<ClientHuntingSetup>("Realm/ClientHuntingSettings");
                PathSettings = CreateSetup<ClientPathSetup>("Realm/ClientPathSettings");
                BoatsSettings = CreateSetup<ClientBoatsSetup>("Realm/ClientBoatsSettings");
                WindSettings = CreateSetup<ClientWindSetup>("Realm/ClientWindSettings");
                ProgressBarSettings = CreateSetup<ClientProgressBarSetup>("Realm/ClientProgressBarSettings");
                CellLevelColorsSettings = CreateSetup<ClientCellLevelColorsSetup>("Realm/ClientCellLevelColorsSettings");
                MasterBannerSettings = CreateSetup<ClientMasterBannerSetup>("Realm/ClientMasterBannerSettings");
                BurningSettings = CreateSetup<ClientBurningSetup>("Realm/ClientBurningSettings");
                WaterfallParticlesSettings = CreateSetup<ClientWaterfallParticlesSetup>("Realm/ClientWaterfallParticlesSettings");
                PositionSettings = CreateSetup<ClientPositionSetup>("Realm/ClientPositionSettings");
                VikingsBoatsSettings = CreateSetup<ClientVikingsBoatsSetup>("Realm/ClientVikingsBoatsSettings " + (Client.PlatformQualitySettings.RealmHighQualityParticles ? "HQ" : "LQ"));
                
                // Position settings are initialised and the ruined town and structure loads are
                // created once, alongside the other realm-wide settings.
                PositionSettings.Initialise();            
                TownSettingsRuined = new ClientTownLoad("Ruined");
                RuinedStructureSettings = new ClientStructuresLoad("Ruined");
                TerrainSettings.CellBorderSubdivisions = Client.PlatformQualitySettings.RealmTerrainSegments;
            }
            
            ClientCreatureAnimalsSettings = CreateSetup<ClientCreaturesSetup>("Realm/ClientCreatureAnimalsSettings");
            ClientCreaturePeopleSettings = CreateSetup<ClientCreaturesSetup>("Realm/ClientCreaturePeopleSettings");
            ClientCreaturesMiscSettings = CreateSetup<ClientCreaturesMiscSetup>("Realm/ClientCreaturesMiscSettings");

            ClientCreaturePeopleSettings.CreatureModels.InitMaps();
            ClientCreatureAnimalsSettings.CreatureModels.InitMaps();
        }
        
        /// <summary>
        /// Finds the four directional lights by season name and caches them. Each is scaled by its
        /// quality multiplier and disabled. Only uncached slots are searched, so a light is scaled
        /// at most once while cached. The multiplier order summer, autumn, winter, spring must
        /// match SeasonTypeInfo.SeasonNames and the enum values used by SeasonLightEnable.
        /// </summary>
        private void CreateSeasonLights()
        {
            var multipliers = new float[] { Client.PlatformQualitySettings.RealmSummerLightIntensity
                                          , Client.PlatformQualitySettings.RealmAutumnLightIntensity
                                          , Client.PlatformQualitySettings.RealmWinterLightIntensity
                                          , Client.PlatformQualitySettings.RealmSpringLightIntensity
                                          };
            
            for(int i = 0; i < 4; i++)
            {
                if(m_seasonLights[i] == null)
                {                 
                    string directionalLightName = "Directional light " + SeasonTypeInfo.SeasonNames[i];
                    GameObject directionalLightGO = GameObject.Find(directionalLightName);

                    if(directionalLightGO != null)
                    {
                        Light mainLight = directionalLightGO.GetComponent<Light>();
                        mainLight.intensity *= multipliers[i];
                        mainLight.enabled = false;
                        m_seasonLights[i] = directionalLightGO;
                    }
                }
            }
        }

        /// <summary>
        /// Indexed by the season enum value. CreateSeasonLights fills it and SeasonLightEnable
        /// reads it.
        /// </summary>
        private readonly GameObject[] m_seasonLights = new GameObject[4];  
        
        /// <summary>
        /// Disables all four cached lights, then enables the current season's light with the
        /// platform shadow setting. The light's own render setup, if it has one, supplies the fog
        /// settings, and the global season render setup is the fallback.
        /// </summary>
        private Light SeasonLightEnable()
        {       
            for(int i = 0; i < 4; i++)
            {
                Light light = m_seasonLights[i].GetComponent<Light>();
                light.enabled = false;
            }
            
            GameObject seasonLightGO = m_seasonLights[(int)ClientRealmState.Season];        
            Light mainLight = seasonLightGO.GetComponent<Light>();   
            mainLight.enabled = true;
            mainLight.shadows = Client.PlatformQualitySettings.RealmShadows;
            
            ClientRenderSetup mainLightSetup = mainLight.GetComponent<ClientRenderSetup>();
            
            if(mainLightSetup != null)
            {
                mainLightSetup.ApplySettings(Client.PlatformQualitySettings.RealmFog);
            }
            else
            {
                RealmRenderSettings.ApplySettings(Client.PlatformQualitySettings.RealmFog);
            }
            
            return mainLight;
        }

        /// <summary>
        /// Static and initially empty, so the first CreateSetup call always loads particle
        /// settings.
        /// </summary>
        private static string m_particleSettingsResourceName = string.Empty;

        /// <summary>
        /// The lights are cached before the grid and state are built, since the state's season
        /// setup later enables one of them. The resolution panel and benchmark metrics are each
        /// handled once, because their client flags are cleared right after.
        /// </summary>
        private void CreateRealm(RealmModeType realmMode, int cellCountX, int cellCountY)
        {
            CreateSeasonLights();

            ClientHexGrid = new ClientHexGrid(cellCountX, cellCountY, m_regionGrid);
            
            ClientRealmState = new ClientRealmState(this, realmMode, ClientHexGrid, m_regionGrid);
            ClientRealmState.RealmCamera.ParticlesDirty = true;
            
            RealmSound = new RealmSound(gameObject, this);

            if(Client.ResolutionConfirmRequired)
            {
                ClientRealmState.ShowConfirmResolutionPanel();
                Client.ResolutionConfirmRequired = false;                
            }

            if(Client.MetricsBenchmarkFPS > 0)
            {
                string[] parameters = new string[]
                    {
                        "FullDeviceID", ClientFullDeviceInfo,
                        "BenchmarkFPS", Client.MetricsBenchmarkFPS.ToString(),
                    };
                ClientRealmState.SendMetrics("Benchmark_Pass", parameters);
                Client.MetricsBenchmarkFPS = 0;
            }
        }

        #region Semi-transparent related methods

        /// <summary>
        /// Works only on high-quality platforms. With two-pass alpha enabled, a shader ending in
        /// "Cutout" is swapped for "Hidden/&lt;prefix&gt;2Pass" when such a shader exists. For
        /// example, "Foo/LeafCutout" becomes "Hidden/Foo/Leaf2Pass". Without two-pass alpha, a name
        /// ending in "2Pass" is swapped for "&lt;prefix&gt;Cutout". In each case the alpha cutoff
        /// is set to 0.5.
        /// </summary>
        private void MaterialSetAlphaMode(Material material)
        {
            if(Client.PlatformQualitySettings.HighQuality)
            {
                if(Client.PlatformQualitySettings.Alpha2Passes)
                {
                    //Coger el shader
                    string shaderName = material.shader.name;

                    if(shaderName.Length >= 6 && shaderName.Substring(shaderName.Length - 6, 6) == "Cutout")
                    {
                        //Prefijo
                        shaderName = shaderName.Substring(0, shaderName.Length - 6);
                            
                        //Buscar 2pass
                        Shader twoPassShader = Shader.Find("Hidden/" + shaderName + "2Pass");

                        if(twoPassShader != null)
                        {
                            material.shader = twoPassShader;
                            material.SetFloat("_Cutoff", 0.5f);
                        }
                    } else if(shaderName.Length >= 5 && shaderName.Substring(shaderName.Length - 5, 5) == "2Pass")
                    {
                        material.SetFloat("_Cutoff", 0.5f);
                    }
                }
                else
                {
                    //Coger el shader
                    string shaderName = material.shader.name;

                    if(shaderName.Length >= 5 && shaderName.Substring(shaderName.Length - 5, 5) == "2Pass")
                    {
                        //Prefijo
                        shaderName = shaderName.Substring(0, shaderName.Length - 5);
                            
                        //Buscar cutout
                        Shader cutoutShader = Shader.Find(shaderName + "Cutout");

                        if(cutoutShader != null)
                        {
                            material.shader = cutoutShader;
                            material.SetFloat("_Cutoff", 0.5f);
                        }
                    } else if(shaderName.Length >= 6 && shaderName.Substring(shaderName.Length - 6, 6) == "Cutout")
                    {
                        material.SetFloat("_Cutoff", 0.5f);
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects, depth first in pre-order, the object and every descendant whose name contains
        /// the given text.
        /// </summary>
        private static void GetObjectsContainsName(GameObject go, string name, ref List<GameObject> objects)
        {
            if(go.name.Contains(name))
            {
                objects.Add(go);
            }
            
            foreach(Transform child in go.transform)
            {
                GetObjectsContainsName(child.gameObject, name, ref objects);
            }
        }
        
        private void BorderSetQualityMaterials()
        {
        }
        
        #endregion        
        
        #region Other
        
        /// <summary>
        /// Removes the step panel from the UI root, including an inactive one.
        /// </summary>
        void DestroyStepPanel()
        {
            Transform stepPanel = TransformHelpers.FindIncludingInactive(UIRoot, "StepPanel");
            if(stepPanel != null)
            {
                Destroy(stepPanel.gameObject);
            }
        }

        #endregion

        /// <summary>
        /// Drops any open realm connection and sends the Connect order with nine ';' fields. The
        /// fields are order type, OS, shop type, shop info, a fixed 0, the pending authorization
        /// result, the registration id or "UNREGISTERED", device type and device name. The device
        /// name has ';' and '.' replaced by '_' so it cannot add fields.
        /// </summary>
        private void StartConnectToRealmServer()
        {
            WebRequest.Disconnect(AckSendReceiveAddress);
                
            string twasid = string.IsNullOrEmpty(ClientComponent.TWASID) ? "UNREGISTERED" : ClientComponent.TWASID;
            string clientDevice = ClientComponent.ClientDevice.Replace(';', '_').Replace('.', '_');

            string comm = RealmClientOrderType.Connect + ";" +
                          Client.OSType.ToString() +";"+
                          Client.ShopType + ";" + 
                          (Shop != null ? Shop.ClientShopInfo : "None") + ";" +
                          "0;" +
                          Client.Instance.GetPendingQueuedAuthorizationMessage() + ";" +
                          twasid + ";" +
                          Client.DeviceType + ";" +
                          clientDevice;
            
            SendClientMessage(comm, null);
        }
        
        private static UnityMessageInterface ms_unityMessageInterface;  
        private UITexture m_UITextureScreenBlend;
        private float m_screenTextureBlend = 0;
        
        private void OnCrossDissolveComplete()
        {
            ClientRealmState.OnCrossDissolveComplete();
        }
        
        /// <summary>
        /// Runs only once the screenshot, the region grid and the season borders all exist. For
        /// example, the blend starts at 2, is clamped to 1 on the first active frame and then falls
        /// by 0.33 per second, so the fade takes about three seconds, or about one second after a
        /// reconnect. Below 0, the texture is released and the overlay hidden before the realm
        /// state is told the fade is complete.
        /// </summary>
        private void CrossDissolve()
        {
            if(ScreenTexture != null && m_regionGrid != null && m_borderLoaded)
            {
                m_screenTextureBlend -= Time.deltaTime * (Client.TextureReconnect ? 1f : 0.33f);
                
                if(m_screenTextureBlend < 0)
                {
                    ScreenTexture.Release();
                    Destroy(ScreenTexture);
                    m_screenTextureBlend = 0;
                    ScreenTexture = null;
                    Client.TextureReconnect = null;
                    m_UITextureScreenBlend.mainTexture = null;
                    m_UITextureScreenBlend.gameObject.SetActive(false);

                    OnCrossDissolveComplete();
                }
                else
                {   
                    if(m_screenTextureBlend < 1)
                    {
                        m_UITextureScreenBlend.alpha = m_screenTextureBlend;
                    }
                    else
                    {
                        m_screenTextureBlend = 1; 
                    }
                }
            }
        }

        private bool m_pendientShowSeasonPanel = false;
        /// <summary>
        /// Applies a queued season in one frame. It stores the season, clears creatures on every
        /// cell, clears the selection and old season render data, and rebuilds the setup and
        /// renderer season. The queued value is cleared before the full renderer update so
        /// IsChangingSeason is already false. Creatures are restored on every cell afterwards. The
        /// season panel is flagged unless the disconnect panel is open, and it appears on a later
        /// frame once the cross-dissolve has removed the screenshot.
        /// </summary>
        private void ChangeSeason()
        {
            if(m_pendientChangeSeason != SeasonType.None)
            {
                //Actualizamos el estado del juego
                ClientRealmState.Season = m_pendientChangeSeason;

                //frozen, clean summoned
                ClientGridCell cell;
                GridCell[,] grid = ClientRealmState.HexGrid.Cells;

                for (int iX = 0; iX < grid.GetLength(0); iX++)
                {
                    for (int iY = 0; iY < grid.GetLength(1); iY++)
                    {
                        cell = (ClientGridCell)grid[iX, iY];
                        cell.ClearCreatures();
                    }
                }


                ClientRealmState.ClearSelection();
                RealmRenderer.ClearSeason();

                Light mainLight = CreateSetupSeason(m_pendientChangeSeason);
                
                RealmRenderer.ChangeSeason(mainLight);
                m_pendientChangeSeason = SeasonType.None;

                RealmRenderer.Update(null);
                foreach(ClientStructure structure in ClientRealmState.BurnableStructures())
                {
                    structure.CreateDisplay();
                }

                //Termina proceso de creacion

                //unfroze
                ClientGridCell cell2;
                GridCell[,] grid2 = ClientRealmState.HexGrid.Cells;

                for (int iX = 0; iX < grid2.GetLength(0); iX++)
                {
                    for (int iY = 0; iY < grid2.GetLength(1); iY++)
                    {
                        cell2 = (ClientGridCell)grid2[iX, iY];
                        cell2.CreatureInit();
                    }
                }

                if(ClientRealmState.UIManager.GamePanelManager.ActivePanelType != GamePanelType.DisconnectPanel)
                {
                    m_pendientShowSeasonPanel = true;
                }
            }
            else if (m_pendientShowSeasonPanel && ScreenTexture == null)
            {
                m_pendientShowSeasonPanel = false;

                // A season panel already on screen is hidden first so the new season's panel
                // replaces it.
                if(ClientRealmState.UIManager.GamePanelManager.IsSeasonPanelVisible)
                  ClientRealmState.UIManager.GamePanelManager.HideCurrentPanel(false);

                ClientRealmState.UIManager.GamePanelManager.TryShowSeasonChangePanel(ClientRealmState.Season);
            }
        }

        public RenderTexture TakeScreenShot(bool renderGUI = false)
        {
            // Backup the current camera target then issue the render
            RenderTexture backup = Camera.main.targetTexture;
            // Renders the main camera into a new screen-sized texture with a 32-bit depth buffer.
            // The previous target is restored afterwards.
            ScreenTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32);
            Camera.main.targetTexture = ScreenTexture;
            Camera.main.Render();            
            Camera.main.targetTexture = null;
            
            if(renderGUI)
            {                
                for(int i = 0; i < Camera.allCameras.Length; i++)
                {
                    if(Camera.allCameras[i].name == "UICamera")
                    {
                        Camera.allCameras[i].targetTexture = ScreenTexture;
                        Camera.allCameras[i].Render();
                        Camera.allCameras[i].targetTexture = null;
                        break;
                    }
                }
            }
                        
            //Restore
            Camera.main.targetTexture = backup;
            
            // When the UI camera renders only the overlay layer, the cross-dissolve object is
            // moved to that layer so the captured image stays visible.
            Transform ui = m_UITextureScreenBlend.gameObject.transform.parent;
            GameObject uiRoot = GameObject.Find("UIRoot/UICamera");
            int cullingMask = uiRoot.GetComponent<Camera>().cullingMask;
            if(cullingMask == (1 << UIManager.UIOverlayLayer))
            {
                GameObjectHelpers.SetLayerRecursively(ui.gameObject, UIManager.UIOverlayLayer);
            }
            
            //Show
            m_screenTextureBlend = 2;
            // The blend starts at 2, so CrossDissolve holds the full image until its preconditions
            // are met.
            m_UITextureScreenBlend.mainTexture = ScreenTexture;
            m_UITextureScreenBlend.color = Color.white;
            m_UITextureScreenBlend.alpha = 1;
            m_UITextureScreenBlend.gameObject.SetActive(true);
            
            return ScreenTexture;
        }

        /// <summary>
        /// Sent only when both the token and the device type are known. The fields are joined with
        /// ';' and followed by the short client language.
        /// </summary>
        private void SendPushNotificationToken()
        {                     
            string pushNotificationToken = ClientComponent.PushNotificationToken;
            string pushNotificationClientDevice = ClientComponent.PushNotificationClientDeviceType;

            if(string.IsNullOrEmpty(pushNotificationToken) || string.IsNullOrEmpty(pushNotificationClientDevice)) return;
            
            SendClientMessage(RealmClientOrderType.PushNotificationToken 
                + ";" + pushNotificationToken
                + ";" + pushNotificationClientDevice
                + ";" + LocalizationHelpers.GetShortClientLanguage(), null);
        }
        
        /// <summary>
        /// Additively loads the scene named from the season and quality suffix, then marks the
        /// borders loaded once the load completes.
        /// </summary>
        private IEnumerator LoadBorders()
        {
            AsyncOperation async = Application.LoadLevelAdditiveAsync("RE_" + CurrentSeasonName + "_" + Client.QualityPostfixString);
            yield return async;
            m_borderLoaded = true;
            BorderSetQualityMaterials();    
        }

        #endregion
    }
}
