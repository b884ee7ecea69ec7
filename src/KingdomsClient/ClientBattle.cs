/*
 * Runs the client side of one battle. It connects to the battle server and reads the battle setup,
 * which it uses to build the simulation, battlefield view, crests, portraits, sound and camera. It
 * then moves through the phases Connecting, Consumables, Battle and Victory, and the current phase
 * object gets server messages, taps and per-frame updates. Player actions become space-separated
 * order strings: in PvE they also run at once on the local simulation, and they are queued with
 * the current timestep and sent as one batch when no earlier message is pending. After the battle
 * or some server errors, it asks the login service for the realm address and switches to the realm
 * once the loading panel is fully shown.
 */
namespace KingdomsClient
{
    using System.Collections.Generic;

    using System.IO;

    using KingdomsBattle;

    public class ClientBattle : ClientComponent
    {
        /// <summary>
        /// Button IDs that TutorialGetButton and TutorialUpdateButtons compare against
        /// BattleButton.ID to decide which registered button flashes and which one accepts clicks.
        /// </summary>
        public const int UnitOptionsChangeSlotButtonID = 1;
        public const int UnitOptionsStartRangeButtonID = 2;
        public const int UnitOptionsTauntButtonID = 3;
        public const int TakeAimPowerButtonID = 4;
        public const int UnitOptionsActiveSkillButtonID = 5;

        /// <summary>
        /// Every button registered through AddButton, without duplicates. The tutorial highlighting
        /// code enables or disables clicks across this list, and Destroy clears it.
        /// </summary>
        private readonly List<BattleButton> m_battleButtons = new List<BattleButton>();
        /// <summary>
        /// OnPhaseDurationEnded moves through these phases in declaration order, and Victory ends
        /// by requesting the realm.
        /// </summary>
        private enum PhaseType
        {
            Connecting,
            Consumables,
            Battle,
            Victory
        }

        /// <summary>
        /// Outgoing text not yet sent. It holds newline-separated "timestep,message" lines, which
        /// FrameStepUpdate sends in one SendClientMessage call when nothing is pending and then
        /// resets to empty.
        /// </summary>
        private string m_waitingClientMessage = string.Empty;

        /// <summary>
        /// True while a realm address request is outstanding. It stops StartRealm from issuing a
        /// second request, and only while it is set are SESSION and REALM_BOX lines acted on.
        /// </summary>
        private bool m_requestingRealmServerAddress;
        /// <summary>
        /// Read from the battle setup and passed unchanged to the consumables phase.
        /// </summary>
        private int m_goldAmount;
        private int m_braceletAmount;

        private PhaseType m_currentPhaseType;

        private UnityEngine.GameObject m_nonModalUIRoot;

        private ClientBattlePhase m_currentPhase;
        private BattlePanelManager m_panelManager;
        private ZoomBattlePanel m_zoomPanel;
        private SurrenderBattlePanel m_surrenderPanel;
        private PlayersInfoPanel m_playersInfoPanel;
        private OutcomeBattlePanel m_outcomePanel;

        /// <summary>
        /// Set once a REALM_BOX line arrives. From then on FrameStepUpdate brings up the loading
        /// panel and leaves for the realm, and StartRealm does nothing.
        /// </summary>
        private bool m_mustExitToRealm;

        /// <summary>
        /// These outcome values are copied from the battle phase when its duration ends and are
        /// handed to the victory phase constructor.
        /// </summary>
        private int m_winningClientID;
        private bool m_sendPvEOutcomeMessage;
        private int m_pveVictoryTimestep;
        private int m_surrenderClientID;
        private KingdomsBattle.ArmyExperience m_experience;

        /// <summary>
        /// When set, FrameStepUpdate passes zero added time to the current phase.
        /// </summary>
        private bool m_paused;

        private BattleTutorial m_tutorial;
        /// <summary>
        /// The button ID that currently accepts clicks during tutorial highlighting. A value of -1
        /// matches none of the ID constants above.
        /// </summary>
        private int m_tutorialHighlightButtonID;
        private bool m_tutorialButtonHighlighting;

        public static UnityEngine.Vector3 ProjectorOffset = new UnityEngine.Vector3(0, 40, 0);

        public static SeasonType Season = SeasonType.None;
        public static ClientBattleSetup BattleSettings { get; private set; }
        public static ClientBattleCameraSetup CameraSettings { get; private set; }
        public static LanguageManager LanguageManager => Client.Instance.LanguageManager;
        public static UnityEngine.GameObject UI3DGroup { get; private set; }
        public static ClientBattleWindSetup BattleWindSettings { get; private set; }
        public static ClientWindSetup WindSettings { get; private set; }
        public static ClientSharedUISetup UISettings => Client.Instance.SharedUISettings;

        public bool ShowBanners { get; set; }

        public BattlefieldView BattlefieldView { get; private set; }

        /// <summary>
        /// Stays -1 until the battle setup sets it, and goes back to -1 on a server error. Client 0
        /// plays the left army and any other ID plays the right army.
        /// </summary>
        public int LocalClientID { get; private set; }

        public KingdomsBattle.BattleSimulation Simulation { get; private set; }

        public BattleCameraManager CameraManager { get; private set; }
        public BattlePanelManager BattlePanelManager => m_panelManager;
        public bool PlayerZoomEnabled { get; set; }
        public bool KeyboardEnabled { get; set; }
        public bool IsTutorial => (m_tutorial != null);
        public bool IsPvP { get; private set; }

        /// <summary>
        /// Set when a server error sends the player to login. While it is set, FrameStepUpdate
        /// stops after showing the loading panel.
        /// </summary>
        private bool m_serverMessageError;

        public BattleSound BattleSound { get; private set; }

        /// <summary>
        /// Maps a zero-based AI difficulty to a rank icon, and any value outside 0 to 3 gives null.
        /// ShowPortraits passes AITier minus one, clamped at zero: for example AITier 3 gives 2 and
        /// the third icon, while AITier 0 or 1 both give 0 and the first icon.
        /// </summary>
        public static string GetRankSpriteName(int rank)
        {
            switch (rank)
            {
                case 0: return "BA_panel_rank1_icon";
                case 1: return "BA_panel_rank2_icon";
                case 2: return "BA_panel_rank3_icon";
                case 3: return "BA_panel_rank3_icon";
                default: return null;
            }
        }

        public static ClientBattle Instance => Client.Instance.ActiveComponent as ClientBattle;

        public KingdomsBattle.ArmyModel ClientArmyModel => ClientArmyView.Model;

        public KingdomsBattle.ArmyModel EnemyArmyModel => EnemyArmyView.Model;

        /// <summary>
        /// The left army always belongs to client 0, so the local and enemy views swap sides
        /// depending on LocalClientID.
        /// </summary>
        public ArmyView ClientArmyView => (LocalClientID == 0) ? BattlefieldView.LeftArmy : BattlefieldView.RightArmy;

        public ArmyView EnemyArmyView => (LocalClientID == 0) ? BattlefieldView.RightArmy : BattlefieldView.LeftArmy;

        private string m_leftName;
        private PVPRank m_leftPvPRank;
        private UnityEngine.Color m_leftArmyColour;
        private UnityEngine.RenderTexture m_leftCrestRenderTexture;
        private UnityEngine.RenderTexture m_leftPortraitRenderTexture;

        private string m_rightName;
        private PVPRank m_rightPvPRank;
        private UnityEngine.Color m_rightArmyColour;
        private UnityEngine.RenderTexture m_rightCrestRenderTexture;
        private UnityEngine.RenderTexture m_rightPortraitRenderTexture;

        private CrestConfig m_leftCrestConfig;
        private PortraitConfig m_leftPortraitConfig;

        private CrestConfig m_rightCrestConfig;
        private PortraitConfig m_rightPortraitConfig;

        private UnityEngine.Color m_leftArmySoldierColour;
        private UnityEngine.Color m_rightArmySoldierColour;

        /// <summary>
        /// Resolves the string ID through the language manager. The private overload then skips a
        /// null result.
        /// </summary>
        public void ShowMessage(LocalizedStringID stringID, float extraTime = 0)
        {
            ShowMessage(LanguageManager.GetLocalizedString(stringID), extraTime);
        }

        /// <summary>
        /// A button that is already registered is ignored. While highlighting is active, the new
        /// button has its clicks switched on or off at once, to match the current highlight.
        /// </summary>
        public void AddButton(BattleButton button)
        {
            if (m_battleButtons.Contains(button) == false)
            {
                m_battleButtons.Add(button);
                if (m_tutorialButtonHighlighting)
                {
                    TutorialUpdateButtons();
                }
            }
        }

        /// <summary>
        /// Records that the players info panel shows portraits, so that portrait textures finishing
        /// later can redraw it.
        /// </summary>
        private bool m_showingPortraits;

        public void HidePortraits()
        {
            m_playersInfoPanel.Hide();
            m_showingPortraits = false;
        }

        /// <summary>
        /// Simulation is null before setup, so early messages such as the connect message use
        /// timestep 0. For example, at timestep 120 the order "ChargeBoost 7" is queued as
        /// "120,Order,ChargeBoost 7", with a newline before it if other text is already waiting.
        /// </summary>
        public void SendClientMessageASAP(string message)
        {
            int timeStepIndex = (Simulation != null) ? Simulation.TimestepIndex : 0;
            if (!string.IsNullOrEmpty(m_waitingClientMessage))
            {
                m_waitingClientMessage += "\n";
            }
            m_waitingClientMessage += timeStepIndex + "," + message;
        }

        /// <summary>
        /// Starts with ID -1, so no registered button accepts clicks until TutorialHighlightButton
        /// picks one.
        /// </summary>
        public void TutorialStartHighlighting()
        {
            m_tutorialButtonHighlighting = true;
            m_tutorialHighlightButtonID = -1;
            TutorialUpdateButtons();
        }

        /// <summary>
        /// The previous button stops flashing only if it is a different button, so highlighting the
        /// same ID twice keeps its flash running. After that, clicks are enabled on the new button
        /// alone.
        /// </summary>
        public void TutorialHighlightButton(int buttonID)
        {
            BattleButton currentButton = TutorialGetButton(m_tutorialHighlightButtonID);
            BattleButton newButton = TutorialGetButton(buttonID);
            if (currentButton != null && currentButton != newButton)
            {
                currentButton.StopTutorialFlash();
            }
            if (newButton != null)
            {
                newButton.StartTutorialFlash();
            }
            m_tutorialHighlightButtonID = buttonID;
            TutorialUpdateButtons();
        }

        /// <summary>
        /// Clicks come back on for every button, but no flash is stopped here.
        /// </summary>
        public void TutorialFinishHighlighting()
        {
            foreach (var button in m_battleButtons)
            {
                button.EnableClicks = true;
            }
            m_tutorialButtonHighlighting = false;
        }

        /// <summary>
        /// Runs as a DynamicTextureManager callback. The army and soldier colours come from the
        /// crest attributes with alpha forced to 1. The battlefield view gets both crest textures
        /// if it already exists, and the right one may still be null at that point.
        /// </summary>
        private UnityEngine.RenderTexture CreateLeftCrest()
        {
            m_leftArmySoldierColour = CrestGenerator.PrimarySoldierColour(m_leftCrestConfig.AttributeValues);
            m_leftArmySoldierColour.a = 1.0f;

            m_leftArmyColour = CrestGenerator.PrimaryColour(m_leftCrestConfig.AttributeValues);
            m_leftArmyColour.a = 1.0f;

            m_leftCrestRenderTexture = CrestGenerator.CreateRenderTexture(256, 256, true);
            CrestGenerator.RenderCrest(CrestPreviewType.Banner, m_leftCrestConfig.AttributeValues, m_leftCrestRenderTexture, false);

            if (this.BattlefieldView != null)
            {
                this.BattlefieldView.SetCrestTexture(m_leftCrestRenderTexture, m_rightCrestRenderTexture);
            }

            return m_leftCrestRenderTexture;
        }

        /// <summary>
        /// Mirrors CreateLeftCrest for the right army, except that this render texture also
        /// generates and uses mipmaps.
        /// </summary>
        private UnityEngine.RenderTexture CreateRightCrest()
        {
            m_rightArmySoldierColour = CrestGenerator.PrimarySoldierColour(m_rightCrestConfig.AttributeValues);
            m_rightArmySoldierColour.a = 1.0f;

            m_rightArmyColour = CrestGenerator.PrimaryColour(m_rightCrestConfig.AttributeValues);
            m_rightArmyColour.a = 1.0f;

            m_rightCrestRenderTexture = CrestGenerator.CreateRenderTexture(256, 256, true);
            m_rightCrestRenderTexture.generateMips = true;
            m_rightCrestRenderTexture.useMipMap = true;
            CrestGenerator.RenderCrest(CrestPreviewType.Banner, m_rightCrestConfig.AttributeValues, m_rightCrestRenderTexture, false);

            if (this.BattlefieldView != null)
            {
                this.BattlefieldView.SetCrestTexture(m_leftCrestRenderTexture, m_rightCrestRenderTexture);
            }

            return m_rightCrestRenderTexture;
        }

        /// <summary>
        /// Renders a 140x180 portrait. If portraits are already on screen, they are shown again so
        /// the new texture appears.
        /// </summary>
        private UnityEngine.RenderTexture CreateLeftPortrait()
        {
            m_leftPortraitRenderTexture = PortraitGenerator.CreateRenderTexture(140, 180, false);
            PortraitGenerator.RenderPortrait(m_leftPortraitConfig.AttributeValues, m_leftPortraitRenderTexture);

            if (m_showingPortraits)
            {
                ShowPortraits();
            }

            return m_leftCrestRenderTexture;
        }

        /// <summary>
        /// Mirrors CreateLeftPortrait for the right player.
        /// </summary>
        private UnityEngine.RenderTexture CreateRightPortrait()
        {
            m_rightPortraitRenderTexture = PortraitGenerator.CreateRenderTexture(140, 180, false);
            PortraitGenerator.RenderPortrait(m_rightPortraitConfig.AttributeValues, m_rightPortraitRenderTexture);

            if (m_showingPortraits)
            {
                ShowPortraits();
            }

            return m_rightCrestRenderTexture;
        }

        /// <summary>
        /// The soldier colours first take the army colours. If crest configs are missing, they keep
        /// the red and blue set during setup. Crests are queued only when both configs exist, and
        /// each portrait is queued only when its own config exists. The crest callbacks push their
        /// textures to BattlefieldView whenever it exists, so they also work if they run after the
        /// view is built.
        /// </summary>
        private void CrestCreate()
        {
            m_leftArmySoldierColour = m_leftArmyColour;
            m_rightArmySoldierColour = m_rightArmyColour;

            ClientBattle client = Client.Instance.ActiveComponent as ClientBattle;

            if (m_leftCrestConfig != null && m_rightCrestConfig != null)
            {
                client.DynamicTextureManager.CreateTexture(CreateLeftCrest);
                client.DynamicTextureManager.CreateTexture(CreateRightCrest);
            }

            if (m_leftPortraitConfig != null)
            {
                client.DynamicTextureManager.CreateTexture(CreateLeftPortrait);
            }

            if (m_rightPortraitConfig != null)
            {
                client.DynamicTextureManager.CreateTexture(CreateRightPortrait);
            }
        }

        /// <summary>
        /// Each texture is released through its generator and its field is set to null, so a second
        /// call skips what is already gone.
        /// </summary>
        private void CrestDestroy()
        {
            if (m_leftCrestRenderTexture != null)
            {
                CrestGenerator.Destroy(m_leftCrestRenderTexture);
                m_leftCrestRenderTexture = null;
            }

            if (m_rightCrestRenderTexture != null)
            {
                CrestGenerator.Destroy(m_rightCrestRenderTexture);
                m_rightCrestRenderTexture = null;
            }

            if (m_leftPortraitRenderTexture != null)
            {
                PortraitGenerator.Destroy(m_leftPortraitRenderTexture);
                m_leftPortraitRenderTexture = null;
            }

            if (m_rightPortraitRenderTexture != null)
            {
                PortraitGenerator.Destroy(m_rightPortraitRenderTexture);
                m_rightPortraitRenderTexture = null;
            }
        }

        /// <summary>
        /// The current phase is torn down first. The simulation, view and camera manager are
        /// created in the same setup call, so a non-null BattlefieldView is the check for all
        /// three.
        /// </summary>
        public override void Destroy()
        {
            if (m_currentPhase != null)
            {
                m_currentPhase.Destroy();
            }

            if (this.BattlefieldView != null)
            {
                this.BattlefieldView.Destroy();
                this.BattlefieldView = null;

                this.Simulation.Destroy();
                this.Simulation = null;

                this.CameraManager.Destroy();
                this.CameraManager = null;

                CrestDestroy();
                m_battleButtons.Clear();
            }

            if (this.BattleSound != null)
            {
                this.BattleSound.Release();
            }

            base.Destroy();
        }

        /// <summary>
        /// Only a PvP disconnect shows messages. The opponent's name is the side the local client
        /// does not play, and a second message follows it.
        /// </summary>
        public void OpponentConnected(bool connected)
        {
            if (IsPvP && !connected)
            {
                // One of four consecutive localized variants is picked at random. This relies on
                // the variants being contiguous from Battle_Message_PlayerDisconnect1.
                LocalizedStringID stringID = (LocalizedStringID)((int)LocalizedStringID.Battle_Message_PlayerDisconnect1 + UnityEngine.Random.Range(0, 4));
                string format = LanguageManager.GetLocalizedString(stringID);
                MessageBar.QueueMessage(string.Format(format, LocalClientID == 0 ? m_rightName : m_leftName));
                MessageBar.QueueMessage(LanguageManager.GetLocalizedString(LocalizedStringID.Battle_Message_PlayerDisconnectAI));
            }
        }

        /// <summary>
        /// Zoom and the buttons panel are exclusive: enabling zoom hides the buttons panel, and
        /// disabling zoom shows it.
        /// </summary>
        public void EnableZoom(bool enable)
        {
            if (enable)
            {
                m_panelManager.HidePanel<ButtonsBattlePanel>();
            }
            else
            {
                m_panelManager.ShowPanel<ButtonsBattlePanel>();
            }
        }

        /// <summary>
        /// Called when the current phase's time runs out, and chooses the next phase. A failed
        /// connection goes back to login instead of moving on.
        /// </summary>
        public void OnPhaseDurationEnded()
        {
            switch (m_currentPhaseType)
            {
                case PhaseType.Connecting:
                    {
                        ClientBattleConnectingPhase connectingPhase = m_currentPhase as ClientBattleConnectingPhase;
                        if (connectingPhase.Connected)
                        {
                            StartPhase(PhaseType.Consumables, connectingPhase.ConsumablesDuration);
                        }
                        else
                        {
                            Client.Instance.GotoLogin();
                        }
                    }
                    break;
                case PhaseType.Consumables:
                    {
                        // The battle phase gets a duration of 1E+08 seconds, which is about three
                        // years, so its timer is in practice never the thing that ends it.
                        StartPhase(PhaseType.Battle, 1E+08f);
                    }
                    break;
                case PhaseType.Battle:
                    {
                        // The outcome values are saved before StartPhase destroys the battle
                        // phase. The PvE outcome message flag is always forced to false in PvP.
                        ClientBattleBattlePhase battlePhase = m_currentPhase as ClientBattleBattlePhase;
                        m_pveVictoryTimestep = battlePhase.PvEVictoryTimestep;
                        m_surrenderClientID = battlePhase.SurrenderClientID;
                        m_winningClientID = battlePhase.WinningClientID;
                        m_sendPvEOutcomeMessage = (IsPvP == false) ? battlePhase.SendPvEOutcomeMessage : false;
                        m_experience = battlePhase.Experience;

                        StartPhase(PhaseType.Victory, 60.0f); // if we haven't received outcome from the server in 1m, we give-up !
                    }
                    break;
                case PhaseType.Victory:
                    {
                        StartRealm();
                    }
                    break;
            }
        }

        public void ShowSurrenderButton(bool show = true)
        {
            m_playersInfoPanel.ShowSurrenderButton(show);
        }

        public bool IsSurrenderButtonVisible => m_playersInfoPanel.IsSurrenderButtonVisible;

        public void FlashSurrenderButton(bool flash)
        {
            m_playersInfoPanel.FlashSurrenderButton(flash);
        }

        /// <summary>
        /// Compares army models by reference with the local player's army.
        /// </summary>
        public bool IsFriendlyTroop(TroopView troop)
        {
            return (troop.Army.Model == ClientArmyModel);
        }

        /// <summary>
        /// Builds a space-separated order. For example, unit 12 moved to slot (3,1) gives
        /// "ChangeSlot 12 3 1".
        /// </summary>
        public void IssueChangeSlotOrder(int uniqueUnitID, int slotX, int slotY)
        {
            IssueOrder(KingdomsBattle.BattleOrderType.ChangeSlot + " " + uniqueUnitID + " " + slotX + " " + slotY);
        }

        /// <summary>
        /// A null target is sent as -1.
        /// </summary>
        public void IssueRangeAttackOrder(UnitView sourceUnit, UnitView targetUnit)
        {
            IssueOrder(KingdomsBattle.BattleOrderType.RangeAttack + " " + sourceUnit.Model.UniqueID
                + " " + (targetUnit != null ? targetUnit.Model.UniqueID : -1));
        }

        public void IssueStartActiveSkillOrder(int unitID)
        {
            IssueOrder(KingdomsBattle.BattleOrderType.StartActiveSkill + " " + unitID);
        }

        public void IssueTauntOrder(UnitView sourceUnit, UnitView targetUnit)
        {
            IssueOrder(BattleOrderType.Taunt + " " + sourceUnit.Model.UniqueID + " " + targetUnit.Model.UniqueID);
        }

        public void IssueFireArtilleryOrder(int artilleryID, Vector2D globalTargetPosition)
        {
            IssueOrder(BattleOrderType.FireArtillery + " " + artilleryID + " " + globalTargetPosition.Serialize());
        }

        public void IssueChargeBoostOrder(int unitID)
        {
            IssueOrder(BattleOrderType.ChargeBoost + " " + unitID);
        }

        /// <summary>
        /// The power type goes out as its integer value. The overload below leaves out the target
        /// unit.
        /// </summary>
        public void IssueApplyPowerOrder(PowerType powerType, int targetUnitID)
        {
            IssueOrder(BattleOrderType.Power + " " + (int)powerType + " " + targetUnitID);
        }

        public void IssueApplyPowerOrder(PowerType powerType)
        {
            IssueOrder(BattleOrderType.Power + " " + (int)powerType);
        }

        /// <summary>
        /// Info messages skip IssueOrder, so they never run on the local simulation.
        /// </summary>
        public void IssueInfoMessage(string infoMessage)
        {
            SendClientMessageASAP(KingdomsBattle.BattleClientMessageType.Info + "," + infoMessage);
        }

        /// <summary>
        /// Sets Unity's global time scale as well as the simulation's pause flag, so everything
        /// scaled by Unity time stops too.
        /// </summary>
        public void Pause(bool pause)
        {
            Simulation.Paused = pause;
            UnityEngine.Time.timeScale = (pause ? 0 : 1);
            m_paused = pause;
            BattleSound.SetPauseState(pause);
        }

        /// <summary>
        /// Reads the server's setup in a fixed order. The first line holds five words (tutorial
        /// flag, client count, local ID, gold, bracelets), followed by the server timestep. Six
        /// setup lines follow, then five lines for each side: name, PvP rank, crest, portrait and
        /// army. Reading out of this order would mismatch every field after it. More than one
        /// client means PvP.
        /// </summary>
        public void ProcessServerBattleSetup(System.IO.TextReader reader)
        {
            bool isTutorial = System.Boolean.Parse(ParsingHelpers.ReadWord(reader));
            int nbClients = System.Int32.Parse(ParsingHelpers.ReadWord(reader));
            LocalClientID = System.Int32.Parse(ParsingHelpers.ReadWord(reader));
            m_goldAmount = System.Int32.Parse(ParsingHelpers.ReadWord(reader));
            m_braceletAmount = System.Int32.Parse(ParsingHelpers.ReadWord(reader));

            int serverTimeStepIndex = System.Int32.Parse(reader.ReadLine());

            IsPvP = (nbClients > 1);

            KingdomsBattle.BattleSimulationGlobalSetup globalSetup = KingdomsBattle.BattleSimulationGlobalSetup.Deserialize(reader.ReadLine());
            KingdomsBattle.BattleSimulationChargeSetup chargeSetup = KingdomsBattle.BattleSimulationChargeSetup.Deserialize(reader.ReadLine());
            KingdomsBattle.BattleSimulationRangeSetup rangeSetup = KingdomsBattle.BattleSimulationRangeSetup.Deserialize(reader.ReadLine());
            KingdomsBattle.BattleSimulationAISetup aiSetup = KingdomsBattle.BattleSimulationAISetup.Deserialize(reader.ReadLine());
            BattleSystemSetup systemSetup = BattleSystemSetup.Deserialize(reader.ReadLine());
            KingdomsBattle.BattleAnimSetup animSetup = KingdomsBattle.BattleAnimSetup.Deserialize(reader.ReadLine());

            m_leftName = reader.ReadLine();
            m_leftPvPRank = PVPRank.Deserialize(reader.ReadLine());
            m_leftCrestConfig = CrestConfig.Deserialize(reader.ReadLine());
            m_leftPortraitConfig = PortraitConfig.Deserialize(reader.ReadLine());
            string leftArmySerialized = reader.ReadLine();

            m_rightName = reader.ReadLine();
            m_rightPvPRank = PVPRank.Deserialize(reader.ReadLine());
            m_rightCrestConfig = CrestConfig.Deserialize(reader.ReadLine());
            m_rightPortraitConfig = PortraitConfig.Deserialize(reader.ReadLine());
            string rightArmySerialized = reader.ReadLine();

            Simulation = new KingdomsBattle.BattleSimulation(false, serverTimeStepIndex,
                globalSetup, chargeSetup, rangeSetup, aiSetup, systemSetup, animSetup, leftArmySerialized, rightArmySerialized, null, isTutorial, LocalClientID, LocalClientID == 0 ? m_leftName : m_rightName, IsPvP);
            // The season comes from the loaded level's name, and Summer is used when none matches.
            SeasonType currentSeason = SeasonTypeInfo.GetSeason(UnityEngine.Application.loadedLevelName);
            if (currentSeason == SeasonType.None)
            {
                currentSeason = SeasonType.Summer;
            }

            // Default army colours. The crest callbacks overwrite them when both crest configs
            // exist.
            m_leftArmyColour = UnityEngine.Color.red;
            m_rightArmyColour = UnityEngine.Color.blue;

            // Keeps the two armies' primary colours apart. If the enemy primary is not allowed
            // next to the local primary, the enemy secondary is tried. If that also fails, a
            // random allowed colour is picked. If no colour is allowed, the secondary is kept. The
            // chosen value replaces the enemy primary.
            if ((m_leftCrestConfig != null) && (m_rightCrestConfig != null))
            {
                CrestConfig localCrestConfig = (LocalClientID == 0) ? m_leftCrestConfig : m_rightCrestConfig;
                CrestConfig enemyCrestConfig = (LocalClientID == 0) ? m_rightCrestConfig : m_leftCrestConfig;

                int primaryColourIdx = localCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.PORTRAIT_PRIMARY_COLOUR];
                int enemyPrimaryColourIdx = enemyCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.PORTRAIT_PRIMARY_COLOUR];

                if (!CrestGenerator.IsallowedColourCombo(primaryColourIdx, enemyPrimaryColourIdx))
                {
                    enemyPrimaryColourIdx = enemyCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.PORTRAIT_SECONDARY_COLOUR];
                    if (!CrestGenerator.IsallowedColourCombo(primaryColourIdx, enemyPrimaryColourIdx))
                    {
                        System.Collections.Generic.List<int> validchoices = new System.Collections.Generic.List<int>();
                        for (int clr = 0; clr < CrestGenerator.CrestColourCount; clr++)
                        {
                            if (CrestGenerator.IsallowedColourCombo(primaryColourIdx, clr))
                            {
                                validchoices.Add(clr);
                            }
                        }

                        if (validchoices.Count > 0)
                        {
                            enemyPrimaryColourIdx = validchoices[UnityEngine.Random.Range(0, validchoices.Count)];
                        }
                    }

                    enemyCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.PORTRAIT_PRIMARY_COLOUR] = enemyPrimaryColourIdx;
                }
            }

            if (!IsPvP && m_rightCrestConfig != null)
            {
                // Kill new crest forms for AI
                if (m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.BACKGROUND_PATTERN] == 0)
                {
                    m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.BACKGROUND_PATTERN] = 1;
                }
                if (m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.FRAME] < 0)
                {
                    m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.FRAME] = 0;
                }

                if (m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.SYMBOL_PRIMARY] > 16)
                {
                    m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.SYMBOL_PRIMARY] = 16;
                }

                // The secondary and symbol background colours are derived from the primary, and
                // the timestep's parity decides which gets which. For example, timestep 7 is odd,
                // so the secondary takes colours.x and the background takes colours.y.
                int primaryColourIdx = m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.PORTRAIT_PRIMARY_COLOUR];
                UnityEngine.Vector2 colours = CrestGenerator.RandomIndexColorsBasedOn(primaryColourIdx);
                if ((serverTimeStepIndex & 1) == 1)
                {
                    m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.PORTRAIT_SECONDARY_COLOUR] = (int)colours.x;
                    m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.SYMBOL_BACKGROUND_COLOUR] = (int)colours.y;
                }
                else
                {
                    m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.PORTRAIT_SECONDARY_COLOUR] = (int)colours.y;
                    m_rightCrestConfig.AttributeValues[(int)CrestConfig.ConfigIndex.SYMBOL_BACKGROUND_COLOUR] = (int)colours.x;
                }
            }

            // Crest and portrait creation is queued before the battlefield view is built, so the
            // view receives whatever crest textures exist at this point.
            CrestCreate();

            // The first argument is true exactly when the local client is not 0, matching the side
            // passed after it.
            this.BattlefieldView = new BattlefieldView(LocalClientID == 0 ? false : true, currentSeason, Simulation.Battlefield,
                                                       LocalClientID == 0 ? SideType.Left : SideType.Right,
                                                       m_leftCrestRenderTexture, m_leftArmyColour, m_leftArmySoldierColour,
                                                       m_rightCrestRenderTexture, m_rightArmyColour, m_rightArmySoldierColour);

            UnityEngine.Transform sceneRoot = this.BattlefieldView.ArmiesRootNode;

            // Needs UI3DGroup from InitialiseUI. It is placed under the armies' root node with its
            // rotation reset so it moves with the battlefield.
            UI3DGroup.transform.parent = sceneRoot;
            UI3DGroup.transform.localRotation = UnityEngine.Quaternion.identity;

            this.BattleSound = new BattleSound(this.gameObject, this.BattlefieldView);

            this.BattlefieldView.TryPreloadAnimations();

            // The zoom panel is shown but its button stays inactive, and OnZoomButtonClicked and
            // the battle phase start also turn it off.
            m_zoomPanel.Show(true);
            m_zoomPanel.ZoomButton.SetActive(false);

            // The camera starts on the local army with path transitions turned off.
            this.CameraManager = new BattleCameraManager(this, this.BattlefieldView, m_zoomPanel.ZoomButton);
            this.CameraManager.State = BattleCameraManager.StateType.MyArmy;
            this.CameraManager.AllowPathTransitions = false;

            if (ClientComponent.ms_loadingPanel != null)
            {
                ClientComponent.ms_loadingPanel.Hide(0.5f);
            }

            if (isTutorial)
            {
                m_tutorial = new BattleTutorial(this, this.BattlefieldView, CameraManager);
            }

            // Tells the server that setup is complete. Like every queued message, it is sent on a
            // later frame.
            SendClientMessageASAP(KingdomsBattle.BattleClientMessageType.SetupBattleDone.ToString());
        }

        public void IssueOrder(string orderDescription)
        {
            IssueOrder(orderDescription, false);
        }

        /// <summary>
        /// In PvE the order runs on the local simulation at once, with the second argument true
        /// only for client 0. The order is still queued to the server in both modes.
        /// </summary>
        public void IssueOrder(string orderDescription, bool isReplayOrder)
        {
            // for PvE games, issue the order directly on the local Simulation without using the server to obtain a TimeStampIndex
            if (IsPvP == false)
            {
                Simulation.ExecuteOrder(orderDescription, LocalClientID == 0 ? true : false, false);
            }

            SendClientMessageASAP(KingdomsBattle.BattleClientMessageType.Order + "," + orderDescription);
        }

        /// <summary>
        /// Null or disabled buttons are ignored, and clicks reach only the battle phase.
        /// </summary>
        public override void GlobalOnButtonClicked(UIButton button)
        {
            if (button == null)
            {
                return;
            }

            if (button.isEnabled == false)
            {
                return;
            }

            if (m_currentPhase is ClientBattleBattlePhase)
            {
                (m_currentPhase as ClientBattleBattlePhase).OnButtonClicked(button);
            }
        }

        public void DeselectZoomButton()
        {
            m_zoomPanel.ZoomButton.StopFlash();
        }

        /// <summary>
        /// The wait time goes out in Fixed32's own serialized form.
        /// </summary>
        public void IssueSetArmiesWaitTimeOrder(Fixed32 waitTime)
        {
            IssueOrder(KingdomsBattle.BattleOrderType.ArmiesWaitTime + " " + waitTime.Serialize());
        }

        public void IssueEnableAIPlayersOrder(bool enable)
        {
            IssueOrder(KingdomsBattle.BattleOrderType.EnableAIPlayers + " " + enable);
        }

        public void ShowConsumable(ConsumableType consumable)
        {
            m_playersInfoPanel.ShowConsumable(consumable);
        }

        /// <summary>
        /// Reads two lines: the enemy's consumable, then the one given to the local army and shown
        /// in the info panel. A missing or empty line counts as None.
        /// </summary>
        public void ProcessStartBattleServerMessage(System.IO.StringReader reader)
        {
            ConsumableType enemyConsumable = ParseConsumable(reader);
            ClientArmyModel.EnemyArmy.Consumable = enemyConsumable;
            ConsumableType tutorialConsumable = ParseConsumable(reader);
            ClientArmyModel.Consumable = tutorialConsumable;

            ShowConsumable(tutorialConsumable);
        }

        public bool IsSurrenderPanelVisible => m_surrenderPanel.IsVisible;

        /// <summary>
        /// The surrender panel is modal. While it shows, the non-modal UI and the 3D UI group are
        /// deactivated, and hiding it turns them back on.
        /// </summary>
        public void ToggleSurrenderPanel()
        {
            if (m_surrenderPanel.IsVisible == true)
            {
                m_surrenderPanel.Hide();
                NGUITools.SetActive(m_nonModalUIRoot, true);
                UI3DGroup.SetActive(true);
            }
            else
            {
                NGUITools.SetActive(m_nonModalUIRoot, false);
                UI3DGroup.SetActive(false);
                m_surrenderPanel.Show(true);
            }
        }

        protected override void ApplicationQuit()
        {
        }

        /// <summary>
        /// Counts as connected only after setup has set a client ID. Errors reset it to -1.
        /// </summary>
        protected override bool IsConnectedToServer => LocalClientID >= 0;

        /// <summary>
        /// Order matters here. The static settings must load before ResendMessageSeconds is read,
        /// and the connect message is queued before the Connecting phase starts with the timeout
        /// from client settings.
        /// </summary>
        protected override void Initialise()
        {
            ShowBanners = true;
            PlayerZoomEnabled = true;
            KeyboardEnabled = true;

            LocalClientID = -1;
            CreateSetup();
            m_loginClient = LoginClient.Create();

            m_resendMessageSeconds = BattleSettings.ResendMessageSeconds;

            Initialise(Client.ClientSettings.BattleBoxAddress);
            StartConnectToBattleServer();

            StartPhase(PhaseType.Connecting, Client.ClientSettings.ServerConnectTimeout);
        }

        /// <summary>
        /// Closes the panel that produced the choice, then passes the choice to the current phase.
        /// </summary>
        private void OnSurrenderPanelAction(bool surrender)
        {
            ToggleSurrenderPanel();
            m_currentPhase.OnSurrenderPanelAction(surrender);
        }

        /// <summary>
        /// Returns the first registered button with the given ID, or null when none matches, for
        /// example for ID -1.
        /// </summary>
        private BattleButton TutorialGetButton(int buttonID)
        {
            foreach (var button in m_battleButtons)
            {
                if (button.ID == buttonID)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the button whose ID equals the highlighted ID accepts clicks, and every other
        /// button is blocked.
        /// </summary>
        private void TutorialUpdateButtons()
        {
            foreach (var button in m_battleButtons)
            {
                button.EnableClicks = (button.ID == m_tutorialHighlightButtonID);
            }
        }

        private void OnSurrenderButtonClicked(UnityEngine.GameObject button)
        {
            ToggleSurrenderPanel();
        }

        /// <summary>
        /// Destroys the old phase before building the new one. The phase type is recorded last,
        /// after any side effects below and after the tutorial has been told about the new phase.
        /// </summary>
        private void StartPhase(PhaseType newPhase, float duration)
        {
            if (m_currentPhase != null)
            {
                m_currentPhase.Destroy();
                m_currentPhase = null;
            }

            switch (newPhase)
            {
                case PhaseType.Connecting:
                    m_currentPhase = new ClientBattleConnectingPhase(this, m_panelManager, duration);
                    break;
                case PhaseType.Consumables:
                    // The connect timer restarts when the consumables phase begins.
                    ResetTimeSinceConnect();
                    m_currentPhase = new ClientBattleConsumablesPhase(this, m_panelManager, m_zoomPanel.ZoomButton, duration, m_goldAmount, m_braceletAmount, !IsTutorial);
                    break;
                case PhaseType.Battle:
                    m_currentPhase = new ClientBattleBattlePhase(this, m_panelManager, m_outcomePanel, duration);
                    // Portraits are shown only when setup supplied a left player name.
                    if (!string.IsNullOrEmpty(m_leftName))
                    {
                        ShowPortraits();
                    }
                    ShowConsumable(ClientArmyModel.Consumable);
                    m_zoomPanel.ZoomButton.SetActive(false);
                    break;
                case PhaseType.Victory:
                    m_currentPhase = new ClientBattleVictoryPhase(this, m_panelManager, m_outcomePanel,
                        m_pveVictoryTimestep, m_winningClientID, m_surrenderClientID, m_sendPvEOutcomeMessage, m_experience);
                    // The consumable display is cleared for the victory phase.
                    ShowConsumable(ConsumableType.None);
                    break;
            }

            if (m_tutorial != null)
            {
                m_tutorial.CurrentPhase = m_currentPhase;
            }

            m_currentPhaseType = newPhase;
        }

        /// <summary>
        /// In PvP the local player is always listed first, whichever side they play. In PvE the
        /// tutorial shows the advisor's name and no player portrait. The right-hand name is looked
        /// up as a localization key, and the enemy crest appears where its portrait would be. The
        /// flag set at the end lets portrait textures that finish later redraw the panel.
        /// </summary>
        private void ShowPortraits()
        {
            if (IsPvP)
            {
                if (LocalClientID == 0)
                {
                    m_playersInfoPanel.ShowPvPPortraits(
                        m_leftName,
                        m_rightName,
                        m_leftPortraitRenderTexture,
                        m_rightPortraitRenderTexture,
                        m_leftPvPRank.Rank,
                        m_rightPvPRank.Rank,
                        m_leftPvPRank.MedalIndex,
                        m_rightPvPRank.MedalIndex,
                        m_leftArmyColour,
                        m_rightArmyColour);
                }
                else
                {
                    m_playersInfoPanel.ShowPvPPortraits(
                        m_rightName,
                        m_leftName,
                        m_rightPortraitRenderTexture,
                        m_leftPortraitRenderTexture,
                        m_rightPvPRank.Rank,
                        m_leftPvPRank.Rank,
                        m_rightPvPRank.MedalIndex,
                        m_leftPvPRank.MedalIndex,
                        m_rightArmyColour,
                        m_leftArmyColour);
                }
            }
            else
            {
                int difficulty = System.Math.Max(0, this.BattlefieldView.RightArmy.Model.AITier - 1);
                string rankSpriteName = GetRankSpriteName(difficulty);
                string username = IsTutorial ? LanguageManager.GetLocalizedString(LocalizedStringID.Advisor_Name) : m_leftName;
                string enemyUsername = LanguageManager.GetLocalizedString(m_rightName);
                m_playersInfoPanel.ShowPvEPortrait(
                    username,
                    enemyUsername,
                    m_leftArmyColour,
                    m_rightArmyColour,
                    IsTutorial ? null : m_leftPortraitRenderTexture,
                    m_rightCrestRenderTexture,
                    rankSpriteName);
            }
            m_showingPortraits = true;
        }

        /// <summary>
        /// The phase is notified first. Then the camera zooms out with a large scroll delta and the
        /// zoom button is hidden.
        /// </summary>
        private void OnZoomButtonClicked(UnityEngine.GameObject button)
        {
            if (m_currentPhase != null)
            {
                m_currentPhase.OnZoomButtonClicked();
            }
            CameraManager.ZoomScroll(-1000.0f);
            m_zoomPanel.ZoomButton.SetActive(false);
        }

        /// <summary>
        /// Clears the client ID first. If a realm request is outstanding, or the battle is in
        /// Consumables or Battle, the error flag is set and the player returns to login. Otherwise
        /// (Connecting or Victory with no request pending) the realm is requested instead.
        /// </summary>
        public void OnProcessServerMessageError(string message)
        {
            LocalClientID = -1;
            if (m_requestingRealmServerAddress || (m_currentPhaseType != PhaseType.Victory && m_currentPhaseType != PhaseType.Connecting))
            {
                m_serverMessageError = true;
                ReturnToLogin(message);
            }
            else
            {
                m_serverMessageError = false;
                StartRealm();
            }
        }

        /// <summary>
        /// Sends at most one realm address request. It does nothing once the exit to the realm has
        /// been decided.
        /// </summary>
        private void StartRealm()
        {
            if (m_requestingRealmServerAddress == false && m_mustExitToRealm == false)
            {
                m_requestingRealmServerAddress = true;
                m_loginClient.GetRealmServerAddress(Client.ClientSettings.SessionID);
            }
        }

        /// <summary>
        /// Per-frame order: login replies, then server messages, then queued client messages,
        /// camera, phase, tutorial, sound and panels, and finally the exit to the realm.
        /// </summary>
        protected override void FrameStepUpdate(float deltaRealtime, float addedTime)
        {
            base.FrameStepUpdate(deltaRealtime, addedTime);

            KeepMobileConnectionsAlive();

            if (m_loginClient != null)
            {
                LoginClient.LoginCallResult result = m_loginClient.Update();
                if (result != null)
                {
                    // An empty result to the realm address request is taken as a lost response. The request
                    // is retried up to five times before it is treated as an error. A successful
                    // result resets the counter.
                    if (string.IsNullOrEmpty(result.ReturnValue) && result.LastOperation == LoginClient.OperationType.GetRealmServerAddress)
                    {
                        if (m_getRealmServerAddressRetries < 5)
                        {
                            //Send another GetRealmServerAddress since we never get a response
                            m_loginClient.GetRealmServerAddress(Client.ClientSettings.SessionID);
                            ++m_getRealmServerAddressRetries;
                        }
                        else
                        {
                            OnProcessServerMessageError(LanguageManager.GetLocalizedString(LocalizedStringID.UNABLE_TO_LOAD_REALM));
                        }
                    }
                    else
                    {
                        ParseLoginClientResult(result);
                        m_getRealmServerAddressRetries = 0;
                    }
                }
            }

            // Only the loading panel and the camera get the delta capped at 0.1 s. After a 0.25 s
            // hitch the camera advances 0.1 s, while the phase, tutorial and sound still get the
            // full 0.25 s.
            const float maxFramestepTime = 0.1f;
            float updateDeltaRealtime = UnityEngine.Mathf.Min(maxFramestepTime, deltaRealtime);

            if (ClientComponent.ms_loadingPanel != null)
            {
                ClientComponent.ms_loadingPanel.FramestepUpdate(updateDeltaRealtime);
            }

            // Server errors are routed to OnProcessServerMessageError, which may set the flag
            // checked below.
            ProcessServerMessages(OnProcessServerMessageError);

            // After a server error, every frame shows the loading panel and skips the rest of the
            // update.
            if (m_serverMessageError)
            {
                ClientComponent.ms_loadingPanel.Show(LoadingPanel.IconType.Banner, false);
                return;
            }

            // Queued text is held back while an earlier message is pending, and keeps growing
            // until it can go out in one send.
            if (m_waitingClientMessage != string.Empty && HasPendingMessage == false)
            {
                SendClientMessage(m_waitingClientMessage, null);
                m_waitingClientMessage = string.Empty;
            }

            if (CameraManager != null)
            {
                CameraManager.Update(updateDeltaRealtime);
            }

            // Pausing stops the phase's added time while real time keeps flowing to it.
            float updateAddedTime = m_paused ? 0.0f : deltaRealtime;
            m_currentPhase.Update(deltaRealtime, updateAddedTime);

            if (m_tutorial != null && (m_currentPhase is ClientBattleBattlePhase))
            {
                m_tutorial.Update(deltaRealtime);
            }

            // The battle sound is created together with BattlefieldView, so checking the view
            // covers the sound as well.
            if (this.BattlefieldView != null)
            {
                this.BattleSound.FramestepUpdate(deltaRealtime);
            }

            m_panelManager.FramestepUpdate(deltaRealtime);

            if (m_playersInfoPanel != null)
            {
                m_playersInfoPanel.FramestepUpdate(deltaRealtime);
            }

            // Leaving takes two steps: a hidden loading panel is shown first, and later frames
            // wait until it is fully visible before switching to the realm. With no loading panel,
            // the switch happens at once.
            if (m_mustExitToRealm)
            {
                if (ClientComponent.ms_loadingPanel != null && ClientComponent.ms_loadingPanel.IsHidden)
                {
                    ClientComponent.ms_loadingPanel.Show(LoadingPanel.IconType.Banner, true);
                }
                else if (ClientComponent.ms_loadingPanel == null || ClientComponent.ms_loadingPanel.IsFullyVisible)
                {
                    Client.Instance.GotoRealm(null);
                }
            }
        }

        protected override void FrameStepPostUpdate()
        {
            if (this.BattlefieldView != null)
            {
                this.BattlefieldView.FrameStepPostUpdate();
            }
        }

        /// <summary>
        /// Login service replies are parsed by the same line-based handler as battle server
        /// messages.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result)
        {
            ProcessServerMessage(result.ReturnValue);
        }

        /// <summary>
        /// Handles a message one line at a time and always returns false. SESSION and REALM_BOX
        /// lines are used only while a realm request is outstanding. Other lines must name a
        /// BattleServerMessageType, and unknown names are skipped through the catch. Non-live-ops
        /// types are handed to the current phase along with the reader, so it can consume the lines
        /// that follow, and a false result stops processing of the rest.
        /// </summary>
        protected override bool ProcessServerMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }

            StringReader reader = new StringReader(message);
            while (true)
            {
                string line = reader.ReadLine();
                if (line == null)
                    break;

                if (line.Length == 0)
                {
                    continue;
                }

                if (line.StartsWith("SESSION"))
                {
                    if (m_requestingRealmServerAddress == true)
                    {
                        // For example, "SESSION=abc" stores "abc" as the session ID.
                        string[] tokens = line.Split(new char[] { '=' });
                        Client.ClientSettings.SessionID = tokens[1];
                    }
                    continue;
                }

                // Other lines carrying a session assignment are skipped without being parsed as
                // message types.
                if (line.Contains("_SESSION="))
                {
                    continue;
                }

                if (line.StartsWith("REALM_BOX"))
                {
                    if (m_requestingRealmServerAddress == true)
                    {
                        m_requestingRealmServerAddress = false;

                        // Saves the realm address, disconnects from the battle box and resets the
                        // acknowledgement state before marking the exit.
                        string[] tokens = line.Split(new char[] { '=' });
                        Client.ClientSettings.RealmBoxAddress = tokens[1];

                        WebRequest.Disconnect(Client.ClientSettings.BattleBoxAddress);
                        ResetAcksendReceive();
                        m_mustExitToRealm = true;
                    }
                    continue;
                }

                try
                {
                    BattleServerMessageType lineType = (BattleServerMessageType)System.Enum.Parse(typeof(BattleServerMessageType), line);
                    if (lineType == BattleServerMessageType.LiveOpsMessage)
                    {
                        // The live-ops text is the next line, tried first as a localized string ID
                        // (case-insensitive) and otherwise shown as raw text.
                        string message2 = reader.ReadLine();
                        string messageText;
                        try
                        {
                            LocalizedStringID stringID = (LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), message2, true);
                            messageText = LanguageManager.GetLocalizedString(stringID);
                        }
                        catch (System.Exception)
                        {
                            messageText = message2;
                        }

                        if (!string.IsNullOrEmpty(messageText))
                        {
                            LiveOpsMessageBar.ShowMessage(messageText, false, 10, true);
                        }
                    }
                    else
                    {
                        if (!m_currentPhase.ProcessServerMessage(lineType, reader))
                        {
                            break;
                        }
                    }
                }
                catch (System.Exception)
                {
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Drags move the camera only after setup has created the camera manager.
        /// </summary>
        protected override void OnFingerDragged(UnityEngine.Vector2 v, int touchID)
        {
            if (this.CameraManager != null)
            {
                this.CameraManager.Drag(v);
            }
        }

        /// <summary>
        /// Any touch is forwarded to the current phase and dismisses the message bar.
        /// </summary>
        public override void OnFingerDown(UnityEngine.Vector2 v, int touchID)
        {
            m_currentPhase.OnFingerDown();
            MessageBar.Hide();
        }

        /// <summary>
        /// Only single-finger taps during the Battle phase reach the phase. Drags and multi-touch
        /// are ignored.
        /// </summary>
        protected override void OnFingerUp(UnityEngine.Vector2 v, int touchID, bool drag)
        {
            if (drag || UnityEngine.Input.touchCount >= 2)
            {
                return;
            }

            if (m_currentPhaseType != PhaseType.Battle)
            {
                return;
            }

            m_currentPhase.OnFingerUp(v);
        }

        /// <summary>
        /// Scroll zooming works only in the Battle phase and only while player zoom is enabled.
        /// </summary>
        protected override void OnFingerScroll(UnityEngine.Vector2 position, float delta)
        {
            if (m_currentPhaseType == ClientBattle.PhaseType.Battle && this.PlayerZoomEnabled == true)
            {
                this.CameraManager.ZoomScroll(delta);
            }
        }

        private LoginClient m_loginClient;

        /// <summary>
        /// Counts consecutive empty replies to the realm address request. It is reset by any other
        /// login result.
        /// </summary>
        private int m_getRealmServerAddressRetries;

        /// <summary>
        /// A missing or empty line becomes None, and other lines are trimmed. A name that is not a
        /// ConsumableType makes Enum.Parse throw.
        /// </summary>
        private static ConsumableType ParseConsumable(TextReader reader)
        {
            string str = reader.ReadLine();
            str = string.IsNullOrEmpty(str) ? ConsumableType.None.ToString() : str.Trim();
            return (ConsumableType)System.Enum.Parse(typeof(ConsumableType), str);
        }

        /// <summary>
        /// The static settings load once per process, guarded by BattleSettings, so calling this
        /// from both Initialise and InitialiseUI is harmless.
        /// </summary>
        private static void CreateSetup()
        {
            if (BattleSettings == null)
            {
                BattleSettings = CreateSetup<ClientBattleSetup>("Battle/ClientBattleSettings");
                BattleWindSettings = CreateSetup<ClientBattleWindSetup>("Battle/ClientBattleWindSettings");
                WindSettings = CreateSetup<ClientWindSetup>("Battle/ClientWindSettings");
                CameraSettings = CreateSetup<ClientBattleCameraSetup>("Battle/ClientBattleCameraSettings");
            }
        }

        /// <summary>
        /// The connect message carries the encrypted realm info. Simulation does not exist yet, so
        /// it is queued with timestep 0.
        /// </summary>
        private void StartConnectToBattleServer()
        {
            SendClientMessageASAP(BattleClientMessageType.Connect + "," + Client.ClientSettings.EncryptedRealmInfo);
        }

        /// <summary>
        /// Null messages, such as an unresolved localized string, are silently ignored.
        /// </summary>
        private void ShowMessage(string message, float extraTime = 0)
        {
            if (message != null)
            {
                MessageBar.ShowMessage(message, false, extraTime, true);
            }
        }

        /// <summary>
        /// Scales the modal and non-modal UI roots for small screens and finds each panel by name
        /// under the UI root. The players info panel is not registered with the panel manager and
        /// is hidden on its own. The final call hides every registered panel.
        /// </summary>
        protected override void InitialiseUI()
        {
            base.InitialiseUI();

            CreateSetup();

            m_panelManager = new BattlePanelManager();

            // The 3D UI group is created here without a parent and is later attached to the
            // battlefield during setup.
            UI3DGroup = new UnityEngine.GameObject("UI3D");
            bool smallScreen = Client.IsSmallScreen;
            UnityEngine.Vector3 scale = UnityEngine.Vector3.one * (smallScreen ? Client.DisplaySettings.SmallScreenSettings.BattleUIGlobalScale : 1.0f);

            UnityEngine.Transform ui = ClientComponent.UIRoot.FindIncludingInactive("GameUI");

            UnityEngine.Transform modal = ui.FindIncludingInactive("Modal");
            modal.localScale = scale;

            m_nonModalUIRoot = ui.FindIncludingInactive("NonModal").gameObject;
            m_nonModalUIRoot.transform.localScale = scale;

            // Zoom panel
            UnityEngine.GameObject zoomPanel = ClientComponent.UIRoot.FindIncludingInactive("ZoomPanel").gameObject;
            m_zoomPanel = new ZoomBattlePanel(zoomPanel, OnZoomButtonClicked);
            m_panelManager.AddPanel(m_zoomPanel);

            // Surrender panel
            UnityEngine.GameObject surrenderPopup = ClientComponent.UIRoot.FindIncludingInactive("SurrenderPanel").gameObject;
            m_surrenderPanel = new SurrenderBattlePanel(surrenderPopup);
            m_surrenderPanel.OnAction += OnSurrenderPanelAction;
            m_panelManager.AddPanel(m_surrenderPanel);

            // Players Info panel
            UnityEngine.GameObject playersInfoPanel = ClientComponent.UIRoot.FindIncludingInactive("PlayersInfoPanel").gameObject;
            m_playersInfoPanel = new PlayersInfoPanel(playersInfoPanel, OnSurrenderButtonClicked);
            m_playersInfoPanel.Hide();

            // Outcome panel
            UnityEngine.GameObject outcomePanel = ClientComponent.UIRoot.FindIncludingInactive("OutcomePanel").gameObject;
            m_outcomePanel = new OutcomeBattlePanel(outcomePanel);
            m_panelManager.AddPanel(m_outcomePanel);

            // Hide all
            m_panelManager.HideAllPanels(null);
        }
    }
}
