/*
 * Runs a full-screen celebration panel that shows one unlock, reward, purchase, gift, quest,
 * master, PVP rank or region result with a 3D model, plus an optional stained-glass level-up
 * intro. A Setup overload records what is being celebrated and usually calls Initialise.
 * Initialise hides earlier prizes, chooses and positions the scene model, fills labels and picks
 * the starting animation state, which PanelFrameStepUpdate then advances every frame. When a
 * level-up is pending, the panel waits in a pulsing glass state until the background is clicked or
 * a tutorial auto-click fires; it then runs the per-type text setup and breaks the glass outward.
 * OnConfirmClicked sends the acknowledgement orders that match what was shown, frees the building
 * model and rendered texture, hides the panel and resets the state to Init.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;
using Color = UnityEngine.Color;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
   
/// <summary>
/// Components are looked up by name through GetComponent, which also creates the stained-glass
/// model and prize prefabs on demand. m_time, m_sceneModel and m_animState are shared between
/// Initialise and the frame update, and each Initialise resets them.
/// </summary>
public class CelebrationPanel : GamePanel 
{
	/// <summary>
	/// Animation phases stepped by PanelFrameStepUpdate. StainedWait pulses the glass until a
	/// background click moves it to LoopInit. LoopInit does the per-type text setup once and moves
	/// to Loop. Initialise enters LoopMap and LoopPVP directly for region unlocks and PVP ranks.
	/// </summary>
	private enum State
	{
		/// <summary>
		/// Default value of m_animState and the value OnConfirmClicked restores. A Setup overload
		/// that does not call Initialise itself, such as the gift one, is therefore initialised on
		/// the next frame step.
		/// </summary>
		Init,
		StainedWait,
		LoopInit, 
		Loop,
		LoopMap,
		LoopPVP
	}
	
    /// <summary>
    /// Drives the model and mode choice in Initialise, the text setup in LoopInit, and which
    /// acknowledgement OnConfirmClicked sends.
    /// </summary>
    private CelebrationType m_celebrationType;
    /// <summary>
    /// Distance from the glass origin inside which shards move. It grows by StaindglassVel per
    /// second in Loop and Initialise resets it to zero.
    /// </summary>
    private float m_stainedRadius;
    /// <summary>
    /// Stained-glass model that GetComponent instantiates the first time it is asked for by name;
    /// its children are the shards.
    /// </summary>
    private Transform m_stained;
    /// <summary>
    /// Initialise shrinks this glow to 0.0001 scale, and only Loop restores it to m_glowScale, so
    /// it is effectively invisible in every other state.
    /// </summary>
    private readonly Transform m_glow;
    private readonly Transform m_button;
	/// <summary>
	/// One material assigned as sharedMaterial to every shard, so a single _GlowAmount write in
	/// StainedWait drives the whole window.
	/// </summary>
	private readonly Material m_stainedMaterial;
    /// <summary>
    /// Initialise sets its alpha to 0 for a level-up, and Loop fades it back in at one unit per
    /// second.
    /// </summary>
    private readonly UIPanel m_descPanel;
    /// <summary>
    /// Per-shard spin velocities, indexed in step with m_stained's children; every Initialise
    /// empties and refills them with random values.
    /// </summary>
    private List<Vector3> m_stainedVel;
	private Transform m_sceneModel;
	private Transform m_buildingScene;
	private GameObject m_sceneBuilding;
	/// <summary>
	/// Rest rotation of the scene model, taken from its recorded KeepLocation in Initialise and
	/// reapplied every loop frame together with m_modelScale.
	/// </summary>
	private Vector3 m_modelEuler;
	private Vector3 m_modelScale;
    /// <summary>
    /// Crest and blank overlay groups of the region map; child n belongs to the region at map index
    /// n + 1.
    /// </summary>
    private Transform m_modelMapCrest;
    private Transform m_modelMapBlank;
	private readonly Vector3 m_glowScale;
	/// <summary>
	/// Animation clock shared by all states. Each state advances it at its own rate, and Initialise
	/// and LoopInit reset it to zero.
	/// </summary>
	private float m_time;
	/// <summary>
	/// When true, Loop swings the model about its Y axis. Initialise sets it true, and the crest,
	/// portrait, frame and army-slot modes turn it off.
	/// </summary>
	private bool m_hasRotation;
	/// <summary>
	/// Every Setup overload except the gated one sets this to GatedContentType.Count, the marker
	/// OnConfirmClicked checks before accepting unlock rewards.
	/// </summary>
	private GatedContentType m_contentType = GatedContentType.AcornCrest01;
	/// <summary>
	/// Original local pose of each prize prefab, recorded when GetComponent first instantiates it,
	/// so Initialise can reset a reused model.
	/// </summary>
	private readonly Dictionary<string, KeepLocation> m_modelsLocation = new Dictionary<string, KeepLocation>();
	private readonly DynamicTextureManager m_textureManager;
	/// <summary>
	/// Crest or portrait texture requested from m_textureManager; OnConfirmClicked destroys it
	/// through the same manager.
	/// </summary>
	private DynamicTexture m_dynamicTexture;
	/// <summary>
	/// Attribute array read by the crest and portrait render callbacks; it is always a clone, so
	/// the avatar configuration is left unchanged.
	/// </summary>
	private int[] m_itemAttributes;
	/// <summary>
	/// Amount given to Setup, shown as the reward figure for daily rewards and gold purchases.
	/// </summary>
	private int m_goldOrHonourAmount;
	private ShopItemType m_purchaseType;
	/// <summary>
	/// Lit tint. Initialise uses it for medals already passed, and LoopPVP blends from it to the
	/// dimmed tint below for medals above the player's.
	/// </summary>
	private readonly Color m_pvpMedalColorOn = new Color(0.4f, 0.4f, 0.4f, 1f);
    private readonly Color m_pvpMedalColorOff = new Color(0.1f, 0.1f, 0.1f, 0.125f);
	/// <summary>
	/// Pickup that triggered this celebration; confirm removes it from the grid pickups and then
	/// clears it.
	/// </summary>
	private ClientGridCell m_cellPickup;
	private QuestReward[] m_questRewards;
	private string m_questNameLabel;
	private Gift m_gift;
	/// <summary>
	/// Set only by the master Setup overload. Any value other than None makes OnConfirmClicked
	/// issue the master-accepted order.
	/// </summary>
	private MasterType m_displayedMasterType = MasterType.None;
	/// <summary>
	/// Prize prefabs instantiated by GetComponent, keyed by resource name so each is loaded only
	/// once.
	/// </summary>
	private readonly Dictionary<String, GameObject> m_cachedPrizeComponents = new Dictionary<string, GameObject>();
	private int m_hotdPosition;
	/// <summary>
	/// Rest pose of each stained-glass shard by child index, used by Initialise to put broken
	/// shards back.
	/// </summary>
	private List<KeepLocation> m_stainedLocation;
	/// <summary>
	/// Colours read from the newest region's map pieces before animation, so LoopMap can change
	/// only their alpha.
	/// </summary>
	private Color m_colorMapBlank, m_colorMapCrest;
	/// <summary>
	/// Stops the tutorial auto-click from firing more than once per initialisation; m_timeShown
	/// below is the timestamp it counts from.
	/// </summary>
	private bool m_tutorialAutoClicked;
	private float m_timeShown;
	/// <summary>
	/// Set when Initialise takes the level-up branch. It makes Loop break the glass and makes
	/// confirm clear the pending level-up.
	/// </summary>
	private bool m_showLevelUp;
	private State m_animState;
	/// <summary>
	/// Builds and prepares the building model for building-unlock celebrations.
	/// </summary>
	private readonly UIBuildingLayout m_buildingLayout;
	private readonly UIWidget.Pivot m_defaultDescLabelPivot;
	/// <summary>
	/// 	Set to true as components are shown via ShowComponent().
	/// 	This is so we can always show a RewardSystems#1 component even if
	/// 	we haven't showed it earlier
	/// </summary>
	private readonly HashSet<Transform> m_wouldShowComponents = new HashSet<Transform>();
	
    /// <summary>
    /// Wires the confirm button and the full-panel background click. It caches the glow's authored
    /// scale so Loop can restore it after Initialise shrinks it, and loads the shared shard
    /// material once.
    /// </summary>
    public CelebrationPanel(PanelManager panelManager, DynamicTextureManager textureManager) : base(panelManager, GamePanelType.CelebrationPanel)
    {
		m_textureManager = textureManager;
	
		m_buildingLayout = new UIBuildingLayout(this);
		m_button = GetComponent("Confirm");
        m_button.GetComponent<UIButtonClick>().OnClicked = OnConfirmClicked;
        GetComponent("CelebrationPanel").GetComponent<UIButtonClick>().OnClicked = OnBackgroundClicked;
        m_defaultDescLabelPivot = GetComponent("Description").GetComponent<UILabel>().pivot;

		m_glow  = GetComponent("RE_celebration_glow");
		m_glowScale = m_glow.localScale;

	    m_stainedMaterial = Resources.Load<Material>("Realm/CelebrationComponents/RE_honour_stained_glass_mat");
	    m_descPanel = GetComponent("Desc").gameObject.GetComponent<UIPanel>();
    }

	/// <summary>
	/// The panel has to be dismissed by the user, which happens through OnConfirmClicked.
	/// </summary>
	public override bool UserMustClose
	{
		get { return true; }
	}

    /// <summary>
    /// Per-frame driver. It runs the tutorial auto-click first, then the base update, then one step
    /// of the state machine. Last, it enforces the visibility of the scene model and the reward
    /// block for the current state.
    /// </summary>
    public override void PanelFrameStepUpdate(float deltaTime)
    {
        if(ClientRealmState.TutorialActive && !m_tutorialAutoClicked)
        {
            // During the tutorial the intro is skipped two seconds after Initialise stamped
            // m_timeShown. OnBackgroundClicked acts only in StainedWait, so in other states this
            // only uses up the single auto-click.
            var timeSinceShown = Time.time - m_timeShown;

            if(timeSinceShown >= 2f)
            {
                m_tutorialAutoClicked = true;
                OnBackgroundClicked(null);
            }
        }
        base.PanelFrameStepUpdate(deltaTime);

		switch (m_animState)
		{
		case State.Init:
			// Reached after OnConfirmClicked reset the state, or when no Setup call initialised;
			// Initialise picks the real next state.
			Initialise();
			
			break;
		case State.StainedWait:
			// Two-phase glow. m_time climbs at 0.5 per second and is used directly until it passes
			// 0.4, about 0.8 s. After that the glow is 0.4 + 0.35·sin(m_time − 0.4), swinging
			// between 0.05 and 0.75 while m_time runs at 3 per second, a period of about 2.1 s.
			// Only a background click leaves this state.
			if (m_time > 0.4f) {
				m_stainedMaterial.SetFloat ("_GlowAmount",0.4f + Mathf.Sin (m_time - 0.4f) * 0.35f);
				m_time += deltaTime * 3f;
			} else {
				m_stainedMaterial.SetFloat ("_GlowAmount",m_time);
				m_time += deltaTime * 0.5f;
			}
			
			
			break;
		case State.LoopInit:
			{
				// Set first so this setup runs exactly once; the per-type methods below never
				// touch the state.
				m_animState = State.Loop;
				switch (m_celebrationType)
				{
					// Gated text comes from the unlock details. The construction panel hears about
					// the unlock only when Initialise built a building scene and the content can
					// be unlocked.
					case CelebrationType.Gated:
						SettingUpGated(m_contentType);
						if (m_buildingScene != null && GatedContentTypeInfo.CanBeUnlocked(m_contentType))
						{
							// Content types without a building mapping give GridCellType.None
							// here.
							var unlockTypes = new List<GridCellType> { GetContentPrimaryCellType(m_contentType)};
						    ClientRealmState.UIManager.ShowConstructionPanelUnlocks(unlockTypes);
						}
						SoundEngine.TriggerUISound("realm_ui_new_building_available_popup");
						break;
					case CelebrationType.GoldPurchased:
						SettingUpItemsPurchased();
						break;
					case CelebrationType.PlayerGift:
					case CelebrationType.RegistrationGift:
					case CelebrationType.CrossPlatformGift:
						SetupGoldGift(m_celebrationType);
						break;
					case CelebrationType.RealmResetCompensationGift:
						SettingRealmResetCompensationGoldGift();
						break;
                    case CelebrationType.VoucherGift:
						SettingUpVoucherGift();
						break;
					case CelebrationType.HOTDGift:
						SettingUpHOTDGift();
						break;
					case CelebrationType.OutpostResults:
						SettingUpOutpostResults();
						break;
					// Covers the daily reward types and any type not listed above.
					// SettingUpDailyReward fills the content title only for the four daily types.
					default:
						SettingUpDailyReward();
						break;
				}

				ShowComponent(m_button.name);
				// Zeroed so Loop starts its swing from the rest rotation.
				m_time = 0f;
				break;
			}
		case State.Loop:
			// Restores the glow that Initialise shrank.
			m_glow.localScale = m_glowScale; 
            if (m_showLevelUp)
			{
                // After the level-up intro the description fades in over one second.
                m_descPanel.alpha = Mathf.Min(1f, m_descPanel.alpha + deltaTime);
				m_stainedRadius += deltaTime * ClientRealm.CelebrationSettings.StaindglassVel;
				
				
				// A shard moves while its current local distance from the glass origin is inside
				// the growing radius, so the break spreads outward from the centre. Only shards
				// whose forward axis in world space has a negative Z component move. Scale and
				// position are multiplied once per frame, not per second: with StaindglassVel 1 at
				// 60 frames per second, positions grow by 1.0075^60, about 1.57 times, in one
				// second.
				for (int idx = 0; idx < m_stained.childCount; idx++) {
					var tr = m_stained.GetChild (idx).transform;
					if (tr.localPosition.magnitude < m_stainedRadius) {
						
						Vector4 v3 = m_stained.GetChild (idx).localToWorldMatrix.GetColumn (2);
						if (Vector3.Dot (new Vector3 (0f, 0f, -1f), new Vector3 (v3.x, v3.y, v3.z)) > 0f) {
							// Spin is the shard's random velocity times 12, StaindglassVel and the
							// frame time, in degrees.
							m_stained.GetChild (idx).transform.localEulerAngles += m_stainedVel [idx] * deltaTime * 12f * ClientRealm.CelebrationSettings.StaindglassVel;
							m_stained.GetChild (idx).transform.localScale *= 1f + 0.005f * ClientRealm.CelebrationSettings.StaindglassVel;
							m_stained.GetChild (idx).transform.localPosition *= 1f + 0.0075f * ClientRealm.CelebrationSettings.StaindglassVel;
						}
					}

				}
				
			}
			// The swing angle is sin(m_time) times 180/π times RotationVel degrees. With
			// RotationVel 1 the model sways ±57.3° about Y, and because m_time advances at
			// RotationVel per second the period is 2π/RotationVel seconds.
			if (m_hasRotation) {
				m_sceneModel.localRotation = Quaternion.Euler (m_modelEuler) * 
							Quaternion.Euler (new Vector3 (0f, Mathf.Sin (m_time) * (180f / Mathf.PI) * ClientRealm.CelebrationSettings.RotationVel, 0f));
			} else {
				m_sceneModel.localRotation = Quaternion.Euler (m_modelEuler);
			}
			// Rotation and scale are rewritten every frame, so the model always swings around its
			// recorded rest pose.
			m_sceneModel.localScale = m_modelScale;
			m_time += deltaTime * ClientRealm.CelebrationSettings.RotationVel;
			break;
		case State.LoopMap:
			m_sceneModel.localEulerAngles = m_modelEuler;
			m_sceneModel.localScale = m_modelScale;
            
            var regionGrid = ClientRealmState.ClientRealm.ClientHexGrid.RegionGrid;
            // OpenCount − 1 is the map index of the newest region. With OpenCount 4, child 2 of
            // each group animates, the same child Initialise sampled colours from. Nothing
            // animates when fewer than two regions are open.
            int mapIndex = regionGrid.OpenCount - 1;
            if (mapIndex >= 1)
            {
            
                // m_time runs at 0.5 per second. From m_time 2 (after 4 s) the blank overlay's
                // alpha falls from 1 and reaches 0 at m_time 3, about 6 s after opening.
                if (m_time > 2f)
                {
                    m_modelMapBlank.GetChild(mapIndex - 1).GetComponent<Renderer>().material.SetColor("_Color",
                        new Color(m_colorMapBlank.r, m_colorMapBlank.g, m_colorMapBlank.b, (1f - (m_time - 2f))));
                }
                
            
                if(m_time > 0.5f)
                {
                    // The crest highlight ramps from 0 at m_time 0.5 to 1 at m_time 2; for
                    // example, m_time 1.25 gives 0.5.
                    float crestGlow = Mathf.Min(1.5f, m_time - 0.5f) / 1.5f;
                    m_modelMapCrest.GetChild(mapIndex - 1).GetComponent<Renderer>().material.SetColor("_OverColor",
						new Color(crestGlow,crestGlow,crestGlow, crestGlow));
    
                    if (m_time > 2f)
                    {
                        // After m_time 2 the crest's own alpha falls three times faster than the
                        // blank's and reaches 0 at about m_time 2.33.
                        crestGlow = (m_time - 2f);
                        m_modelMapCrest.GetChild(mapIndex - 1).GetComponent<Renderer>().material.SetColor("_Color",
                            new Color(m_colorMapCrest.r, m_colorMapCrest.g, m_colorMapCrest.b,
                                (1f - (crestGlow * 3))));
                    }
                }
            }

		    m_time += deltaTime * 0.5f;
			break;
		case State.LoopPVP:
			m_sceneModel.localScale = m_modelScale;
			m_time += deltaTime * 1.5f;
			// Bronze, silver and gold medal objects, indexed by PVPRank.MedalIndex.
			string[] tx_name = new string[3] { "RE_pvp_bronze", "RE_pvp_silver", "RE_pvp_gold" };
			// m_time runs at 1.5 per second. Until m_time 2.45 the player's medal brightness
			// follows 0.1 + 0.5·sin(m_time), peaking at 0.6 around m_time 1.57.
			if (m_time < 2.45f)
			{
				Renderer rend = GetComponent(tx_name[ClientRealmState.PVPRank.MedalIndex]).gameObject.GetComponent<Renderer>();   
				float col = Mathf.Sin(m_time) * 0.5f;
				rend.material.SetColor("_Color",new Color(0.1f + col,0.1f + col,0.1f + col,1f));
			}
			// Extra sequence for unranked players (MedalIndex 0). An outer glow of |sin(m_time)|
			// pulses the number slots and the centre until m_time 3, about 2 s.
			if (ClientRealmState.PVPRank.MedalIndex==0 && m_time < 3f)
			{
				float col = Mathf.Abs(Mathf.Sin(m_time));
				Color outGlow = new Color(col,col,col, 1f);
				// Initialise showed rank + 1 for this case; after m_time 1.5 the slots switch to
				// the actual rank.
				if (m_time > 1.5f) 
				{
					SetStainedNumbers(ClientRealmState.PVPRank.Rank);
					
				}
				for (int i = 0; i < tx_name.Length; i++)
				{
					// Medals above the player's fade from the lit tint at m_time 1.5 to the dimmed
					// tint at m_time 2.5, as col2 goes from 0 to 1.
					if (ClientRealmState.PVPRank.MedalIndex < i)
					{
						float col2 = Mathf.Min(1f, m_time - 1.5f);
						GetComponent(tx_name[i]).gameObject.GetComponent<Renderer>().material.SetColor("_Color",m_pvpMedalColorOff * col2 + m_pvpMedalColorOn * (1f - col2));
					}
				}
				ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetColor("_OverColor",outGlow);
				ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetColor("_OverColor",outGlow);
				ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetColor("_OverColor",outGlow);
				Renderer rend2 = GetComponent("RE_pvp_center").gameObject.GetComponent<Renderer>();  
				rend2.material.SetColor("_Color",ClientRealm.RealmUISettings.CelebrationPVPCenterColor + outGlow);
				
			}
			else
			{
				// Otherwise the slot highlight and the centre tint are held at their resting
				// values every frame.
				ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetColor("_OverColor",Color.black);
				ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetColor("_OverColor",Color.black);
				ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetColor("_OverColor",Color.black);
				Renderer rend2 = GetComponent("RE_pvp_center").gameObject.GetComponent<Renderer>();  
				rend2.material.SetColor("_Color",ClientRealm.RealmUISettings.CelebrationPVPCenterColor);
			}
			break;
		}

        if (m_sceneModel != null)
        {
            // The model stays hidden behind the glass during the intro and is forced visible in
            // every other state.
            if (m_animState == State.StainedWait)
            {
                HideComponent(m_sceneModel.name);
            }
            else
            {
                ShowComponent(m_sceneModel.name);
            }
        }

        // The reward block is deactivated without leaving the tracking set. Once the intro ends it
        // comes back only if something had shown it.
        if (m_animState == State.StainedWait)
        {
            Transform rewardPanel = GetComponent("Reward");
            if (rewardPanel != null)
            {
                NGUITools.SetActive(rewardPanel.gameObject, false);
            }
        }
        else if (m_wouldShowComponents.Contains(GetComponent("Reward")))
        {
            ShowComponent("Reward");
        }
	}

	/// <summary>
	/// Quest completion entry. Initialise shows the first reward, or a computed honour reward when
	/// the array is null.
	/// </summary>
	public void Setup(string questNameLabel, QuestReward[] questRewards)
	{
		m_celebrationType = CelebrationType.QuestReward;
		m_contentType = GatedContentType.Count;
		m_questNameLabel = questNameLabel;
		m_questRewards = questRewards;
		Initialise();
	}
	
	/// <summary>
	/// Entry for celebrations keyed only by type, such as daily rewards. amount feeds the reward
	/// label, and cellPickup is removed on confirm.
	/// </summary>
	public void Setup(CelebrationType modePanel, int amount = 0, ClientGridCell cellPickup = null)
	{
		m_celebrationType = modePanel;
		m_contentType = GatedContentType.Count;
		m_goldOrHonourAmount = amount;
		m_cellPickup = cellPickup;
		Initialise();
	}
	
	/// <summary>
	/// Purchase entry. purchaseType selects the title, description and model, and amount feeds the
	/// gold label.
	/// </summary>
	public void Setup(CelebrationType modePanel, int amount, ShopItemType purchaseType)
	{
		m_celebrationType = modePanel;
		m_contentType = GatedContentType.Count;
		m_goldOrHonourAmount = amount;
		m_purchaseType = purchaseType;
		Initialise();
	}
	
	/// <summary>
	/// Gift entry. It only stores the gift and does not call Initialise; initialisation happens
	/// when the frame update next finds State.Init. The gift methods read m_gift.Elements[0], so
	/// the gift needs at least one element.
	/// </summary>
	public void Setup(CelebrationType modePanel, Gift gift)
	{
		m_celebrationType = modePanel;
		m_contentType = GatedContentType.Count;
		m_gift = gift;
	}

	/// <summary>
	/// The only overload that sets a real content type. That makes Initialise issue the
	/// unlock-offered order and confirm issue the accepted one.
	/// </summary>
	public void Setup(GatedContentType contentType, int amount = 0, ClientGridCell cellPickup = null)
	{
		m_celebrationType = CelebrationType.Gated;
		m_contentType = contentType;
		m_goldOrHonourAmount = amount;
		m_cellPickup = cellPickup;
		Initialise();
	}

    /// <summary>
    /// Issues the master-offered order and fills the labels before Initialise. MasterComplete goes
    /// straight to Loop and never reaches LoopInit's text setup. Confirm later issues the accepted
    /// order through m_displayedMasterType.
    /// </summary>
    public void Setup(MasterType masterType)
    {
		m_contentType = GatedContentType.Count;

		ClientRealmState.IssueCompleteMasterOfferedOrder(masterType);

		GetComponent("PanelTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Masters_Title_DemandFulfilled);
		GetComponent("ContentTitle").GetComponent<UILabel>().text = MasterHelpers.GetMasterNameString(masterType, LanguageManager);

		// The description is the <Tick> tag followed by the master's demand text.
		SetDescriptionText("<Tick> " + MasterHelpers.GetDemandsDescription(ClientRealmState.MasterTypeDetails(masterType), LanguageManager));
		ShowComponent("ContentTitleBackground");

		m_displayedMasterType = masterType;
		m_celebrationType = CelebrationType.MasterComplete;
		Initialise();
    }

	private void SetDescriptionText(string text)
	{
		UILabel descriptionLabel = GetComponent("Description").GetComponent<UILabel>();
		descriptionLabel.text = text;
	}

	/// <summary>
	/// Masters is reported under the realm's first master unlock, as OnConfirmClicked does when
	/// accepting. The original content type is then removed from LastUnlocked.
	/// </summary>
	private void IssueUnlocksOffered(GatedContentType contentType)
	{
		if (contentType == GatedContentType.Masters)
		{
			GatedContentType contentTypeMaster = ClientRealmState.ClientGatedContent.FirstMasterUnlock;
			ClientRealmState.IssueUnlockRewardsOfferedOrder(contentTypeMaster);
		}
		else
		{
			ClientRealmState.IssueUnlockRewardsOfferedOrder(contentType);
		}
		ClientRealmState.GatedContent.LastUnlocked.Remove(contentType);
	}

	/// <summary>
	/// Runs in LoopInit, after Initialise has chosen the model. It fills the title, header,
	/// description and bullets from the unlock details.
	/// </summary>
	private void SettingUpGated(GatedContentType contentType)
	{
		GatedContentUnlockDetails unlockDetails = ClientRealmState.ClientGatedContent.GetUnlockDetails(contentType);
		UILabel unlockTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
		unlockTitle.text = unlockDetails.Title;
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		UILabel unlockDescTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
		unlockDescTitle.text = unlockDetails.Header;
		SetDescriptionText(unlockDetails.Description);
		SetBulletPoints(unlockDetails);
	}
	
	/// <summary>
	/// Activates a named component if one exists and records it in m_wouldShowComponents. Returns
	/// the transform, or null when no component has that name.
	/// </summary>
	private Transform ShowComponent(string name)
	{
		Transform tr = GetComponent(name);
		if(tr != null)
		{
			NGUITools.SetActive(tr.gameObject, true);
            m_wouldShowComponents.Add(tr);
		}
		return tr;
	}
	
	/// <summary>
	/// Counterpart to ShowComponent: deactivates the component and drops it from the tracking set.
	/// </summary>
	private Transform HideComponent(string name)
	{
		Transform tr = GetComponent(name);
		if(tr != null)
		{
			NGUITools.SetActive(tr.gameObject, false);
            m_wouldShowComponents.Remove(tr);
		}
		return tr;
	}
	
	/// <summary>
	/// Looks a name up in three stages: a child anywhere under the panel, active or not; then the
	/// lazily created stained-glass model; then a prize prefab loaded from
	/// Resources/Realm/CelebrationComponents/Prizes and cached. Returns null when none applies. A
	/// missing prize resource is not cached, so the load is tried again on each call.
	/// </summary>
	private Transform GetComponent(string name)
	{
	    var tr = TransformHelpers.FindIncludingInactive(Transform, name);
		if(tr != null)
		{
			return tr;
		}

	    if (name == "RE_honour_stained_glass")
	    {
	        if (m_stained == null)
	        {
	            // Instantiated once; later calls reuse m_stained.
	            m_stained = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Realm/CelebrationComponents/" + name)).transform;
	            m_stained.name = name;
	            // Assigning transform.parent keeps the world pose, so the prefab's authored local
	            // position and scale are read first and written back after parenting.
	            Vector3 pos = m_stained.transform.localPosition;
	            Vector3 scale = m_stained.transform.localScale;
	            m_stained.transform.parent = GetComponent("CelebrationPanel");
	            m_stained.transform.localPosition = pos;
	            m_stained.transform.localScale = scale;
	            // Created empty here and filled by Initialise, which runs its refill loop only
	            // once this list exists.
	            m_stainedVel = new List<Vector3>(m_stained.childCount);
	            m_stainedLocation = new List<KeepLocation>(m_stained.childCount);
	            for (int idx = 0; idx < m_stained.childCount; idx++)
	            {
	                var child = m_stained.GetChild(idx).transform;
	                child.GetComponent<Renderer>().sharedMaterial = m_stainedMaterial;
	                // Rest poses are captured before any animation so Initialise can restore the
	                // shards.
	                m_stainedLocation.Add(new KeepLocation(child.localPosition, child.localRotation, child.localScale));
	            }
	        }
	        return m_stained.transform;
	    }

		if (!m_cachedPrizeComponents.ContainsKey(name))
		{
			GameObject prizeObj = null;
			var prizeResource = Resources.Load<GameObject>("Realm/CelebrationComponents/Prizes/" + name);
			if (prizeResource != null)
			{
				prizeObj = UnityEngine.Object.Instantiate(prizeResource);
				prizeObj.name = name;
				// Same read-reparent-restore order as the glass model, so the prefab keeps its
				// authored local placement under Prizes.
				Vector3 pos = prizeObj.transform.localPosition;
				Vector3 scale = prizeObj.transform.localScale;
				prizeObj.transform.parent = GetComponent("Prizes");
				prizeObj.transform.localPosition = pos;
				prizeObj.transform.localScale = scale;
				m_cachedPrizeComponents.Add(name, prizeObj);
				// Recorded once per prefab; Initialise reapplies it each time this prefab becomes
				// the scene model.
				m_modelsLocation.Add(name, new KeepLocation(prizeObj.transform.localPosition, prizeObj.transform.localRotation, prizeObj.transform.localScale));
			}
		}

		if(m_cachedPrizeComponents.ContainsKey(name))
		{
			return m_cachedPrizeComponents[name].transform;
		}

		return null;
	}

	private void SettingUpItemsPurchased()
	{
		InitialiseLabel("PanelTitle", m_purchaseType == ShopItemType.StarterPack ? 
            LocalizedStringID.PurchasedStarterPackTitle : 
            LocalizedStringID.PurchasedGoldTitle);
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		UILabel purchaseNameTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
		// The content title key is 'Shop_Item_' followed by the purchase type's enum name.
		purchaseNameTitle.text = LanguageManager.GetLocalizedString("Shop_Item_" + m_purchaseType);
		SetDescriptionText(LanguageManager.GetLocalizedString(m_purchaseType == ShopItemType.StarterPack ?
            LocalizedStringID.StarterPack_Purchased_Description : 
            LocalizedStringID.GoldPurchased_Description));
	}

	/// <summary>
	/// Picks title and body ids by gift type, and for cross-platform gifts by the running OS, with
	/// UWP using the PC strings. Ids left at None for an unlisted OS are still passed on. The body
	/// gets the gifter name as {0}, the gifter value as {1} and the first element's value as {2}.
	/// </summary>
	private void SetupGoldGift(CelebrationType giftType)
	{
		LocalizedStringID title = LocalizedStringID.None;
		LocalizedStringID text = LocalizedStringID.None;
		switch (giftType)
		{
			case CelebrationType.RegistrationGift:
				title = LocalizedStringID.Login_Message_GoldReward_Title;
				text = LocalizedStringID.Login_Message_GoldReward_Core;
				break;
			case CelebrationType.PlayerGift:
				title = LocalizedStringID.GoldGift_Title;
				text = LocalizedStringID.GoldGift_Description_GoldBonus;
				break;
            case CelebrationType.CrossPlatformGift:
				switch(Client.OSType)
				{
					case OSType.Windows:
						title = LocalizedStringID.Login_Message_CrossPlatformReward_Title_PC;
						text = LocalizedStringID.Login_Message_CrossPlatformReward_Core_PC;
						break;
					case OSType.OSX:
						title = LocalizedStringID.Login_Message_CrossPlatformReward_Title_Mac;
						text = LocalizedStringID.Login_Message_CrossPlatformReward_Core_Mac;
						break;
					case OSType.Android:
						title = LocalizedStringID.Login_Message_CrossPlatformReward_Title_Android;
						text = LocalizedStringID.Login_Message_CrossPlatformReward_Core_Android;
						break;
					case OSType.IOS:
						title = LocalizedStringID.Login_Message_CrossPlatformReward_Title_iOS;
						text = LocalizedStringID.Login_Message_CrossPlatformReward_Core_iOS;
						break;
                    case OSType.UWP:
						title = LocalizedStringID.Login_Message_CrossPlatformReward_Title_PC;
						text = LocalizedStringID.Login_Message_CrossPlatformReward_Core_PC;
						break;
				}
				break;
		}

		InitialiseLabel("PanelTitle", title);
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		UILabel refundTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
		refundTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.GoldGift_Header_GoldBonus);
        SetDescriptionText(String.Format(LanguageManager.GetLocalizedString(text), m_gift.GifterName, m_gift.GifterValue, m_gift.Elements[0].Value));
    }

	/// <summary>
	/// Same layout and format arguments as the gold gift, with the refund strings.
	/// </summary>
	private void SettingRealmResetCompensationGoldGift()
	{
		InitialiseLabel("PanelTitle", LocalizedStringID.GoldRefund_Title);
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		UILabel refundTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
		refundTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.GoldRefund_Header);
        SetDescriptionText(String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.GoldRefund_Description), m_gift.GifterName, m_gift.GifterValue, m_gift.Elements[0].Value));
	}

	/// <summary>
	/// Pledge prizes use the saint-protector strings and every other element type the champion
	/// strings. The placing text is looked up under 'Place_' plus the element value, e.g.
	/// 'Place_3', and inserted as {0}.
	/// </summary>
	private void SettingUpHOTDGift()
	{
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		UILabel giftTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
		giftTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.GoldGift_Header_GoldBonus);
		string desc = m_gift.Elements[0].Type == GiftElementType.HOTDPledgePrize ? 
						LanguageManager.GetLocalizedString(LocalizedStringID.SaintProtectorPrize_Description) :
						LanguageManager.GetLocalizedString(LocalizedStringID.ChampionPrize_Description);

        InitialiseLabel("PanelTitle", m_gift.Elements[0].Type == GiftElementType.HOTDPledgePrize ? LocalizedStringID.SaintProtectorPrize_Title : LocalizedStringID.ChampionPrize_Title);
		string leagePosition = LanguageManager.GetLocalizedString("Place_" + m_gift.Elements[0].Value);
        SetDescriptionText(String.Format(desc, leagePosition));
    }

	/// <summary>
	/// The prize element type selects the placing string (1st, 2nd, 3rd, top 10, top 35). It is
	/// used both as the content title and inside the description; other types leave it None.
	/// </summary>
	private void SettingUpOutpostResults()
	{
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		InitialiseLabel("PanelTitle", LocalizedStringID.Outpost_Title_Results);
		string desc = LanguageManager.GetLocalizedString(LocalizedStringID.Outpost_Description_Results);

		LocalizedStringID position = LocalizedStringID.None;
		switch (m_gift.Elements[0].Type)
		{
			case GiftElementType.VikingOutpostPrize1:
				position = LocalizedStringID.Outpost_Place_1st;
				break;
			case GiftElementType.VikingOutpostPrize2:
				position = LocalizedStringID.Outpost_Place_2nd;
				break;
			case GiftElementType.VikingOutpostPrize3:
				position = LocalizedStringID.Outpost_Place_3rd;
				break;
			case GiftElementType.VikingOutpostPrize4:
				position = LocalizedStringID.Outpost_Place_Top10;
				break;
			case GiftElementType.VikingOutpostPrize5:
				position = LocalizedStringID.Outpost_Place_Top35;
				break;
		}

		InitialiseLabel("ContentTitle", position);
		SetDescriptionText(String.Format(desc, LanguageManager.GetLocalizedString(position)));
	}

	/// <summary>
	/// Sets fixed redemption strings; SetVoucherGiftMode fills the reward lines during Initialise.
	/// </summary>
	private void SettingUpVoucherGift()
	{
		InitialiseLabel("PanelTitle", LocalizedStringID.Unlock_Title_CodeRedeemed);
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		UILabel giftTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
		giftTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_RedemptionRewards);
		SetDescriptionText(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Description_RedemptionReward));
	}

	/// <summary>
	/// Also reached as the LoopInit default for unlisted types. Only the four daily types set a
	/// header and description; others keep whatever was there.
	/// </summary>
	private void SettingUpDailyReward()
	{
		UILabel rewardTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
		rewardTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Title);
		HideComponent("ContentTitleBackgroundLevelUp");
		ShowComponent("ContentTitleBackground");
		UILabel rewardDescTitle = GetComponent("ContentTitle").GetComponent<UILabel>();
		switch (m_celebrationType)
		{
			case CelebrationType.RewardDailyGold:
				rewardDescTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_GoldTribute);
				SetDescriptionText(LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Gold));
				break;
			case CelebrationType.RewardDailyHonour:
				rewardDescTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_HonourTribute);
				SetDescriptionText(LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Honour));
				break;
			case CelebrationType.RewardDailySilver:
				rewardDescTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_Silver);
				SetDescriptionText(LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Silver));
				break;
			case CelebrationType.RewardDailySkilledWorker:
				rewardDescTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Header_Craftsmen);
				SetDescriptionText(LanguageManager.GetLocalizedString(LocalizedStringID.DailyTribute_Description_Craftsmen));
				break;
		}
	}

	/// <summary>
	/// Recursively destroys every child whose name contains 'smoke'. Object.Destroy is deferred to
	/// the end of the frame, so childCount stays the same while the loop iterates.
	/// </summary>
	private void RemoveSmoke(Transform tx)
	{
		for (int i = 0; i < tx.childCount; i++)
		{
			if (tx.GetChild(i).name.Contains("smoke"))
			{
				UnityEngine.Object.Destroy(tx.GetChild(i).gameObject);
			}
			else
			{
				RemoveSmoke(tx.GetChild(i));
			}
		}
	}
	
	/// <summary>
	/// Resets the panel for the stored celebration, in this order. Tracking and prize visibility
	/// are cleared first. The level-up decision sets the default state. The per-type switch may
	/// override that state and chooses m_sceneModel. Only then is any building parented under the
	/// model and the model restored to its recorded pose. Shards and their velocities are reset
	/// last.
	/// </summary>
	private void Initialise()
	{
        // Clearing first means only components shown during this initialisation count when the
        // reward block is restored.
        m_wouldShowComponents.Clear();
        if (ClientRealmState.TutorialActive)
        {
            m_timeShown = Time.time;
            m_tutorialAutoClicked = false;
        }
        GetComponent("Desc").localPosition = Vector3.zero;
		HideComponent("BulletPoints");

        var pvpDescriptionLabel = GetComponent("DescriptionPVP").GetComponent<UILabel>();
	    pvpDescriptionLabel.text = string.Empty;

	    m_hasRotation = true;
		Transform prizes = GetComponent("Prizes");

		// Every authored or cached prize is hidden, so only the one selected below is visible.
		for (int i = 0; i < prizes.childCount; i++)
		{
			HideComponent(prizes.GetChild(i).name);
		}

        // The level-up intro takes over the opening. The stored level is updated at once, the
        // description starts transparent, the titles switch to the honour strings, and the confirm
        // button stays hidden until the glass is broken.
        if(!IsRegionUnlock && ShowLevelUpPending)
        {
            m_showLevelUp = true;
            ClientRealmState.LordDetails.LastLevel = ClientRealmState.LordDetails.Level;

            m_descPanel.alpha = 0;
            m_animState = State.StainedWait;
            ShowComponent("RE_honour_stained_glass");
            UILabel honourTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
            honourTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Honour_Title);
            HideComponent("ContentTitleBackground");
            ShowComponent("ContentTitleBackgroundLevelUp");
            UILabel honourDescTitle = GetComponent("ContentTitleLevelUp").GetComponent<UILabel>();
            honourDescTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Honour_Description);
            SetDescriptionText(string.Empty);
            // The glass shows the new lord level in its number slots.
            SetStainedNumbers(ClientRealmState.LordDetails.Level);
            HideComponent(m_button.name);
        }
        else
        {
            m_descPanel.alpha = 1;
            HideComponent("RE_honour_stained_glass");
            ShowComponent(m_button.name);
            // Without a level-up the panel goes to LoopInit on the next frame.
            m_animState = State.LoopInit;
        }

	    // Offset and scale applied to a building model after the switch; Castle and Cathedral
	    // shrink it to 0.65.
	    Vector3 offsetTargetModel = Vector3.zero;
		
		float targetScale = 1f;
	
		switch(m_celebrationType)
		{
			case CelebrationType.RegistrationGift:
			case CelebrationType.CrossPlatformGift:
			case CelebrationType.PlayerGift:
			case CelebrationType.RealmResetCompensationGift:
				SetGoldGiftMode();
				break;
			case CelebrationType.VoucherGift:
				SetVoucherGiftMode();
				break;
			case CelebrationType.HOTDGift:
				SetHOTDGiftMode();
				break;
			case CelebrationType.OutpostResults:
				SetOutpostResultsMode();
				break;
			case CelebrationType.GoldPurchased:
				SetGoldPurchaseMode();
				break;
			case CelebrationType.RewardDailyGold:
				SetDailyRewardMode("RE_resource_gold");
				break;
			case CelebrationType.RewardDailyHonour:
				SetDailyRewardMode("RE_resource_honour");
				break;
			case CelebrationType.RewardDailySilver:
				SetDailyRewardMode("RE_resource_silver");
				break;
			case CelebrationType.RewardDailySkilledWorker:
				SetDailyRewardMode("RE_icon_worker_skilled");
				break;
            case CelebrationType.MasterComplete:
                {
					m_sceneModel = GetComponent("RE_celebration_banner");
					HideComponent("ContentTitleBackgroundLevelUp");
					var descLocation = GetComponent("Desc");
					// Moves the description 50 units down; the next Initialise puts it back at
					// zero.
					descLocation.localPosition = Vector3.up * -50f;

					// Assigning the state here overrides the StainedWait or LoopInit choice made
					// above, so this type skips LoopInit, as QuestReward and PVP do. Its labels
					// were already set by Setup(MasterType).
					m_animState = State.Loop;
                    break;
                }
			case CelebrationType.QuestReward:
			{
				var isKingsPathQuest = false;
				// A quest counts as a battle quest when its name matches the active battle quest.
				// Only otherwise are realm quests searched for the kings path flag, which wins in
				// the description choice.
				var isActiveBattleQuest = ClientRealmState.ActiveBattleQuest != null && ClientRealmState.ActiveBattleQuest.Name == m_questNameLabel;
				if (!isActiveBattleQuest && ClientRealmState.ActiveRealmQuests != null)
				{
					foreach (var quest in ClientRealmState.ActiveRealmQuests)
					{
						if (quest.Name == m_questNameLabel)
						{
							isKingsPathQuest = quest.IsKingsPathQuest;
							break;
						}
					}
				}

				LocalizedStringID desc = isKingsPathQuest ? LocalizedStringID.QuestReward_Description_KingsPath : 
					isActiveBattleQuest ? LocalizedStringID.QuestReward_Description_BattleQuest : LocalizedStringID.QuestReward_Description_RealmQuest;
				SetDescriptionText(LanguageManager.GetLocalizedString(desc));

				// Records which quest's rewards are on screen and issues the rewards-offered
				// order.
				ClientRealmState.ActiveRewardsQuestNameLabel = m_questNameLabel;
				ClientRealmState.IssueQuestRewardsOfferedOrder(m_questNameLabel);

				// Only the first reward is displayed. Without a reward list, an honour reward is
				// computed from the quest name.
				var reward = m_questRewards == null 
					? new QuestReward(QuestRewardType.Honor, ClientRealmState.BattleSystemSettings.CalcHonorRewardForRealmQuest(m_questNameLabel)) 
					: m_questRewards[0];
				InitialiseLabel("PanelTitle", LocalizedStringID.QuestComplete_Title);

				string questNameLocalString = ClientRealmState.UIManager.LanguageManager.GetLocalizedString(m_questNameLabel);
				HideComponent("ContentTitleBackgroundLevelUp");
				ShowComponent("ContentTitleBackground");
				GetComponent("ContentTitle").GetComponent<UILabel>().text = questNameLocalString;

				ShowComponent("Reward");
				HideComponent("StarterPackRewards");
				// Honour rewards show the crown model, and every other reward type the coin stack.
				if (reward.RewardType == QuestRewardType.Honor)
				{
					m_sceneModel = GetComponent("RE_celebration_crown");
				}
				else
				{
					m_sceneModel = GetComponent("RE_celebration_coins_stack");
				}
				GetComponent("RewardAmount").GetComponent<UILabel>().text = reward.Amount.ToString();
				GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = IconTypeInfo.GetIconSpriteName(reward.RewardType);

				m_animState = State.Loop;
			} break;
			case CelebrationType.PVP:
            {
	            m_sceneModel = GetComponent("RE_pvp_rank");
				int rank = ClientRealmState.PVPRank.Rank;
				// Unranked players (medal index 0) first see rank + 1 in the glass, and LoopPVP
				// switches to the real rank after m_time 1.5. For example, rank 7 unranked shows
				// 8, then 7.
				SetStainedNumbers(ClientRealmState.PVPRank.MedalIndex == 0 ? rank + 1 : rank);
				string[] tx_name = new string[3] { "RE_pvp_bronze", "RE_pvp_silver", "RE_pvp_gold" };
				for (int i = 0; i < tx_name.Length; i++)
				{
					Renderer rend = GetComponent(tx_name[i]).gameObject.GetComponent<Renderer>();   
					// Medals below the player's, and all three when unranked, start lit; the rest
					// start dimmed. With MedalIndex 2, bronze and silver are lit, and gold starts
					// dimmed and is pulsed by LoopPVP.
					if (ClientRealmState.PVPRank.MedalIndex > i || ClientRealmState.PVPRank.MedalIndex == 0)
					{
						rend.material.SetColor("_Color",new Color(0.4f, 0.4f, 0.4f,1f)); 
					}
					else
					{
						rend.material.SetColor("_Color",m_pvpMedalColorOff);
					}
				}
				
				HideComponent("ContentTitleBackground");
				ShowComponent("ContentTitleBackgroundLevelUp");
				var rankTitle = GetComponent("ContentTitleLevelUp").GetComponent<UILabel>();
                rankTitle.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_DuelRank), rank);
                SetDescriptionText(string.Empty);

				var pvpDescription = GetComponent("DescriptionPVP").GetComponent<UILabel>();
				pvpDescription.text = LanguageManager.GetLocalizedString(ClientRealmState.PVPRank.MedalIndex == 0 ? 
																			LocalizedStringID.PVP_Claim_Unranked : 
																			LocalizedStringID.PVP_Claim_Ranked);

				var pvptitle = GetComponent("PanelTitle").GetComponent<UILabel>();
                pvptitle.text = LanguageManager.GetLocalizedString(ClientRealmState.PVPRank.MedalIndex == 0 ?
																			LocalizedStringID.Unlock_Title_DuelNowRanked : 
																			LocalizedStringID.Unlock_Title_DuelRank);
				m_animState = State.LoopPVP;
			}
			break;
  			case CelebrationType.Gated:
			{
                // Issues the unlock-offered order; confirm sends the matching accepted order.
                IssueUnlocksOffered(m_contentType);
                // Cleared so LoopInit announces construction unlocks only for types that build a
                // scene below.
                m_buildingScene = null;
                switch (m_contentType)
				{
					case GatedContentType.MasterOverseer:
					case GatedContentType.MasterPriest:
					case GatedContentType.MasterSeaCaptain:
					case GatedContentType.MasterRecruitingSergeant:
					case GatedContentType.MasterSurveyor:
					case GatedContentType.MasterFrenchCarpenter:
					case GatedContentType.MasterFerryman:
					case GatedContentType.MasterBrewer:
					case GatedContentType.MasterPictWarchief:
					case GatedContentType.MasterGambler:
					case GatedContentType.MasterKnightInstructor:
					case GatedContentType.MasterIrrigator:
					case GatedContentType.MasterBishop:
					case GatedContentType.MasterHunter:
					case GatedContentType.MasterShepherd:
						// Master unlocks show the first sprite name for the type inside a frame
						// that does not swing.
						m_sceneModel = GetComponent("RE_celebration_masterframe");
						var masterframeSprite = GetComponent("masterframeSprite");
						masterframeSprite.GetComponent<UISprite>().spriteName = GetContentImageSpriteNames(m_contentType)[0];
						m_hasRotation = false;
						break;
					case GatedContentType.Masters:
						m_sceneModel = GetComponent("RE_celebration_banner");
						break;
					case GatedContentType.Missions:
					case GatedContentType.BattleQuests:
					case GatedContentType.Dueling:
					case GatedContentType.VikingOutpost:
						// Feature unlocks show their background sprite in the back frame, with the
						// texture slot used by crest and portrait items hidden.
						m_sceneModel = GetComponent("RE_celebration_backframe");
						HideComponent("backframeTexture");
						var backframeSprite = ShowComponent("backframeSprite");
						backframeSprite.GetComponent<UISprite>().spriteName = GetContentImageSpriteNames(m_contentType)[0];
						m_hasRotation = false;
						break;
					case GatedContentType.CrestSetup:
						// Renders the crest attributes of the mission looked up by this name.
						BattleSystemSetup.MissionSetup mission = ClientRealmState.BattleSystemSettings.GetMission("FTUEPlayerArmy");
						ShowCrestItem(mission.CrestConfig.AttributeValues);
						break;
					case GatedContentType.AcornCrest01:
						// In every crest case below, the emblem index passed is the number in the
						// content type's name minus one. The colour cases pass −1 as the emblem
						// and the colour index the same way.
						ShowCrestItem(0,0); 
						break;
					case GatedContentType.KeysCrest25:
						ShowCrestItem(24,0); 
						break;
					case GatedContentType.ArrowsCrest03:
						ShowCrestItem(2,0); 
						break;
					case GatedContentType.SwanCrest34:
						ShowCrestItem(33,0); 
						break;
					case GatedContentType.CrowCrest18:
						ShowCrestItem(17,0); 
						break;
					case GatedContentType.MacesCrest28:
						ShowCrestItem(27,0); 
						break;
					case GatedContentType.StagCrest31:
						ShowCrestItem(30,0); 
						break;	
					case GatedContentType.AxesCrest04:
						ShowCrestItem(3,0); 
						break;	
					case GatedContentType.BearStandingCrest06:
						ShowCrestItem(5,0); 
						break;	
					case GatedContentType.BeaverCrest08:
						ShowCrestItem(7,0); 
						break;	
					case GatedContentType.CastleCrest11:
						ShowCrestItem(10,0); 
						break;	
					case GatedContentType.CrossedSwordsCrest17:
						ShowCrestItem(16,0); 
						break;	
					case GatedContentType.DragonStandingCrest20:
						ShowCrestItem(19,0); 
						break;	
					case GatedContentType.KeyCrest24:
						ShowCrestItem(23,0); 
						break;	
					case GatedContentType.RoseCrest29:
						ShowCrestItem(28,0); 
						break;	
					case GatedContentType.WolfStandingCrest36:
						ShowCrestItem(35,0); 
						break;	
					case GatedContentType.WolfhoundCrest38:
						ShowCrestItem(37,0); 
						break;	
					case GatedContentType.HedgehogCrest39:
						ShowCrestItem(38,0); 
						break;	
					case GatedContentType.HelmetCrest40:
						ShowCrestItem(39,0); 
						break;	
					case GatedContentType.FoxCrest41:
						ShowCrestItem(40,0); 
						break;	
					case GatedContentType.SpiderCrest42:
						ShowCrestItem(41,0); 
						break;	
					case GatedContentType.OwlCrest43:
						ShowCrestItem(42,0); 
						break;	
					case GatedContentType.GauntletCrest44:
						ShowCrestItem(43,0); 
						break;	
					case GatedContentType.ChaliceCrest45:
						ShowCrestItem(44,0); 
						break;	
					case GatedContentType.TowerCrest46:
						ShowCrestItem(45,0); 
						break;	
					case GatedContentType.ScorpionCrest47:
						ShowCrestItem(46,0); 
						break;	
					case GatedContentType.SkullCrest48:
						ShowCrestItem(47,0); 
						break;	
					case GatedContentType.BoatCrest49:
						ShowCrestItem(48,0); 
						break;	
					case GatedContentType.OctopusCrest50:
						ShowCrestItem(49,0); 
						break;	
					case GatedContentType.BatCrest51:
						ShowCrestItem(50,0); 
						break;	
					case GatedContentType.UnicornCrest52:
						ShowCrestItem(51,0); 
						break;	
					case GatedContentType.GriffinCrest53:
						ShowCrestItem(52,0); 
						break;	
					case GatedContentType.LightningCrest54:
						ShowCrestItem(53,0); 
						break;	
					case GatedContentType.BeeCrest55:
						ShowCrestItem(54,0); 
						break;	
					case GatedContentType.CurseCrest56:
						ShowCrestItem(55,0); 
						break;	
					case GatedContentType.OverwolfCrest57:
						ShowCrestItem(56,0); 
						break;	
					case GatedContentType.BrileDexCrest58:
						ShowCrestItem(57,0); 
						break;	
					case GatedContentType.CrestColor04:
						ShowCrestItem(-1,3); 
						break;	
					case GatedContentType.CrestColor07:
						ShowCrestItem(-1,6); 
						break;	
					case GatedContentType.CrestColor08:
						ShowCrestItem(-1,7); 
						break;	
					case GatedContentType.PortraitHelmetMale04:
						// Portrait cases pass the number from the content name; ShowPortraitItem
						// subtracts one before storing it.
						ShowPortraitItem(PortraitAttributeType.Helmet,4);
						break;
					case GatedContentType.PortraitHelmetMale05:
						ShowPortraitItem(PortraitAttributeType.Helmet,5);
						break;
					case GatedContentType.PortraitHelmetMale07:
						ShowPortraitItem(PortraitAttributeType.Helmet,7);
						break;
					case GatedContentType.PortraitClothesMale03:
						ShowPortraitItem(PortraitAttributeType.Clothes,3);
						break;
					case GatedContentType.PortraitClothesMale06:
						ShowPortraitItem(PortraitAttributeType.Clothes,6);
						break;
					case GatedContentType.PortraitClothesMale12:
						ShowPortraitItem(PortraitAttributeType.Clothes,12);
						break;	
					case GatedContentType.PortraitHatFemale01:
						ShowPortraitItem(PortraitAttributeType.Helmet,1);
						break;
					case GatedContentType.PortraitHatFemale05:
						ShowPortraitItem(PortraitAttributeType.Helmet,5);
						break;
					case GatedContentType.PortraitHatFemale07:
						ShowPortraitItem(PortraitAttributeType.Helmet,7);
						break;	
					case GatedContentType.PortraitClothesFemale11:
						ShowPortraitItem(PortraitAttributeType.Clothes,11);
						break;
					case GatedContentType.PortraitClothesFemale12:
						ShowPortraitItem(PortraitAttributeType.Clothes,12);
						break;
					case GatedContentType.PortraitClothesFemale18:
						ShowPortraitItem(PortraitAttributeType.Clothes,18);
						break;
					case GatedContentType.PortraitFaceMale08:
						ShowPortraitItem(PortraitAttributeType.Face,8);
						break;
					case GatedContentType.PortraitFaceMale09:
						ShowPortraitItem(PortraitAttributeType.Face,9);
						break;
					case GatedContentType.PortraitFaceFemale12:
						ShowPortraitItem(PortraitAttributeType.Face,12);
						break;  
					case GatedContentType.PortraitFaceFemale13:
						ShowPortraitItem(PortraitAttributeType.Face,13);
						break;  
					case GatedContentType.SkullCap:
						ShowPortraitItem(PortraitAttributeType.Helmet,1);
						break;
					case GatedContentType.ArmySlot6:
						// Army slot content passes its slot number, 6 to 9.
						SetArmySlotMode(6);
						break;
					case GatedContentType.ArmySlot7:
						SetArmySlotMode(7);
						break;
					case GatedContentType.ArmySlot8:
						SetArmySlotMode(8);
						break;
					case GatedContentType.ArmySlot9:
						SetArmySlotMode(9);
						break;
					case GatedContentType.Slums:
					case GatedContentType.Mansions:
					case GatedContentType.Tavern:
					case GatedContentType.ArcheryRange:
					case GatedContentType.Market:
					case GatedContentType.Stable:
					case GatedContentType.Harbour:
					case GatedContentType.Workshop:
					case GatedContentType.SheepFarm:
					case GatedContentType.KnightsManor:
					case GatedContentType.CattleFarm:
					case GatedContentType.VikingBarracks:
						// Standard buildings map through GatedContent.ContentTypeToCell; Cathedral
						// and Castle build their own cell types at a smaller scale.
						m_buildingScene = CreateBuildingScene(GatedContent.ContentTypeToCell(m_contentType));
						break;
					case GatedContentType.Cathedral:
						targetScale *= 0.65f;
						m_buildingScene = CreateBuildingScene(GridCellType.Church, true);
						break;
					case GatedContentType.Castle:
						m_buildingScene = CreateBuildingScene(GridCellType.Base);
						targetScale *= 0.65f;
						// Initialise raises the building by this offset inside the model and
						// lowers the model by the same amount.
						offsetTargetModel = new Vector3(0f, 2.5f, 0f);
						break;
					case GatedContentType.Crafting:
						m_sceneModel = GetComponent("RE_celebration_crafting");
						break;
					case GatedContentType.GoldReward:
						m_sceneModel = GetComponent("RE_celebration_coins_stack");
						break;
					case GatedContentType.RegionUnlock2:
					case GatedContentType.RegionUnlock3:
					case GatedContentType.RegionUnlock4:
					case GatedContentType.RegionUnlock5:
					case GatedContentType.RegionUnlock6:
                        // Region unlocks never take the level-up branch, because
                        // ShowLevelUpPending excludes them, and they animate in LoopMap.
                        m_animState = State.LoopMap;
                        UILabel regionTitle = GetComponent("PanelTitle").GetComponent<UILabel>();
                        regionTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Title_NewRegion);
	                HideComponent("ContentTitleBackground");
	                ShowComponent("ContentTitleBackgroundLevelUp");
                        UILabel regionDescTitle = GetComponent("ContentTitleLevelUp").GetComponent<UILabel>();
                        regionDescTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Description_ConqueredRegion);
                        SetDescriptionText(string.Empty);
                        m_sceneModel = GetComponent("RE_celebration_map");

                        Transform mapTransform = GetComponent("RE_celebration_map");
                        m_modelMapBlank = mapTransform.FindChild("RE_region_map_blank");
                        m_modelMapCrest = mapTransform.FindChild("RE_region_map_crests");

                        RegionGrid reg = ClientRealmState.ClientRealm.ClientHexGrid.RegionGrid;
                        // OpenCount − 2 is the child of the newest region, the one LoopMap
                        // animates. Its colours are saved so only alpha changes later.
                        int numDeactivatedChildren = reg.OpenCount - 2;
                        m_colorMapBlank = m_modelMapBlank.GetChild(numDeactivatedChildren).GetComponent<Renderer>().material.GetColor("_Color");
                        m_colorMapCrest = m_modelMapCrest.GetChild(numDeactivatedChildren).GetComponent<Renderer>().material.GetColor("_Color");

						// Children of earlier regions, 0 through OpenCount − 3, are made fully
						// transparent. With OpenCount 4 this clears children 0 and 1, while child
						// 2 is animated.
						for (int i = 1; i < reg.OpenCount - 1; i++)
						{
                            m_modelMapBlank.GetChild(i - 1).GetComponent<Renderer>().material.SetColor("_Color",
                                new Color(m_colorMapBlank.r, m_colorMapBlank.g, m_colorMapBlank.b, 0f));
                            m_modelMapCrest.GetChild(i - 1).GetComponent<Renderer>().material.SetColor("_Color",
                                new Color(m_colorMapCrest.r, m_colorMapCrest.g, m_colorMapCrest.b, 0f));
                            m_modelMapCrest.GetChild(i-1).GetComponent<Renderer>().material.SetColor("_OverColor",
                                new Color(0f,0f,0f,0f));
                            m_modelMapCrest.GetChild(i-1).GetComponent<Renderer>().material.SetColor("_ColorSpecular",
                                new Color(0f,0f,0f,0f));
						}

						break;
					case GatedContentType.Tracking:
						m_sceneModel = GetComponent("RE_celebration_bow_and_arrow");
						break;
				}
			} break;
		}

		// Reveals the confirm button in every state except the glass intro, including types that
		// overrode the state above.
		if (m_animState != State.StainedWait)
		{
			ShowComponent(m_button.name);
		}
		m_stainedRadius = 0f;
		m_time = 0;
		// A building from CreateBuildingScene is stripped of smoke, moved to the UI layer and
		// parented under the scene model at the offset. Mathf.Max keeps its scale above zero.
		if (m_sceneBuilding != null)
		{
			RemoveSmoke(m_sceneBuilding.transform);
			GameObjectHelpers.SetLayerRecursively(m_sceneBuilding, UIManager.UIBaseLayer);
			m_sceneBuilding.transform.parent = m_sceneModel;
			m_sceneBuilding.transform.localPosition = Vector3.zero + offsetTargetModel;
			m_sceneBuilding.transform.localEulerAngles = Vector3.zero;
			m_sceneBuilding.transform.localScale = Vector3.one * Mathf.Max(0.0001f,targetScale);
		}
		if (m_sceneModel != null)
		{
			ShowComponent(m_sceneModel.name);
			// A model with a recorded pose is returned to it, lowered by the building offset;
			// otherwise the previous m_modelScale and m_modelEuler carry over.
			if (m_modelsLocation.ContainsKey(m_sceneModel.name))
			{
				KeepLocation kl = m_modelsLocation[m_sceneModel.name];
				m_sceneModel.localPosition = kl.m_position - offsetTargetModel;
				m_modelScale = kl.m_scale;
				m_modelEuler = kl.m_rotation.eulerAngles;
			}
			m_sceneModel.localScale = m_modelScale;
		}

		m_glow.localScale = Vector3.one * 0.0001f;
		// Shards return to their rest poses and get fresh random spins: X and Z in −1..1, and a Y
		// speed of 2..5 with a random sign, since Random.Range(0, 2) returns 0 or 1.
		if (m_stainedVel != null)
		{
			m_stainedVel.Clear();
			if (m_stained != null)
			{
				for (int idx = 0; idx < m_stained.childCount; idx++)
				{
					m_stained.GetChild(idx).transform.localPosition = m_stainedLocation[idx].m_position;
					m_stained.GetChild(idx).transform.localRotation = m_stainedLocation[idx].m_rotation;
					m_stained.GetChild(idx).transform.localScale = m_stainedLocation[idx].m_scale;
					m_stainedVel.Add(new Vector3(Random.Range(-1f,1f),Random.Range(2f,5f) * (Random.Range(0,2) == 0 ? 1f : -1f),Random.Range(-1f,1f)));
				}
			}
		}
		
	}

	public override bool HideOptionsPanel
	{
		// True while an options panel is active.
		get { return GamePanelManager.ActiveOptionsPanel != null; }
	}

	private bool IsRegionUnlock
    {
        // Relies on RegionUnlock2 through RegionUnlock6 being consecutive enum values.
        get { return m_contentType >= GatedContentType.RegionUnlock2 && m_contentType <= GatedContentType.RegionUnlock6; }
    }

    private bool ShowLevelUpPending
    {
        // The realm-wide level-up flag, suppressed for region unlocks.
        get { return !IsRegionUnlock && ClientRealmState.ShowLevelUpPending; }
    }

    /// <summary>
    /// Sends each acknowledgement that matches what was shown, frees the building model and
    /// rendered texture, and hides the panel. It then accepts any gated unlock and clears the
    /// pending level-up. The state goes back to Init so the next showing re-initialises.
    /// </summary>
    private void OnConfirmClicked(GameObject button)
	{
		if(m_cellPickup != null)
		{
			ClientRealmState.ClientGridCellPickups.RemovePickup(m_cellPickup);
			m_cellPickup = null;
		}

		if (m_displayedMasterType != MasterType.None)
		{
			ClientRealmState.IssueCompleteMasterAcceptedOrder(m_displayedMasterType);
			m_displayedMasterType = MasterType.None;
		}

		if(m_celebrationType == CelebrationType.GoldPurchased)
		{
			ClientRealmState.IssuePurchaseAcknowledgedOrder();
		}

		// A gift acknowledgement is sent only for player, voucher, outpost and HOTD gifts;
		// registration, cross-platform and reset-compensation gifts send none here.
		if (m_celebrationType == CelebrationType.PlayerGift || 
            m_celebrationType == CelebrationType.VoucherGift ||
            m_celebrationType == CelebrationType.OutpostResults || 
            m_celebrationType == CelebrationType.HOTDGift)
		{
			ClientRealmState.IssueGiftAcknowledgedOrder();
		}
		m_animState = State.Init;

		// UnityEngine.Object's bool conversion also treats an already destroyed building as
		// absent.
		if (m_sceneBuilding)
		{
			UnityEngine.Object.Destroy(m_sceneBuilding);
			m_sceneBuilding = null;
		}

		if (m_dynamicTexture != null)
		{
			m_textureManager.DestroyTexture(m_dynamicTexture);
			m_dynamicTexture = null;
		}
		
		GamePanelManager.HideCurrentPanel();

		// Count means nothing gated; Masters is accepted under the first master unlock, as it was
		// offered.
		if (m_contentType != GatedContentType.Count)
		{
			if (m_contentType == GatedContentType.Masters)
			{
				ClientRealmState.IssueUnlockRewardsAcceptedOrder(ClientRealmState.ClientGatedContent.FirstMasterUnlock);
			}
			else
			{
				ClientRealmState.IssueUnlockRewardsAcceptedOrder(m_contentType);
			}
		}
		// Clears both the panel flag and the realm-wide flag, so the next celebration does not
		// repeat the intro.
		if (m_showLevelUp)
		{
			m_showLevelUp = false;
			ClientRealmState.ShowLevelUpPending = false;
		}

        ClientRealmState.OnCelebrationPanelDismissed();
        m_uiManager.HideConstructionPanelUnlocks();

        // After crest setup is accepted, the setups panel group opens on the crest tab.
        if (m_contentType == GatedContentType.CrestSetup)
        {
			GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Crest);
        }
	}

	/// <summary>
	/// Only ends the glass intro: it moves StainedWait to LoopInit and plays the shatter sound.
	/// Clicks in any other state do nothing.
	/// </summary>
	void OnBackgroundClicked(GameObject button = null)
	{
        if (m_animState == State.StainedWait)
        {
			m_animState = State.LoopInit;
			SoundEngine.TriggerUISound("realm_ui_popup_glass_shatter");
        }
	}
	
	/// <summary>
	/// Builds crest attributes from a clone of the avatar's crest. It overrides the emblem in slot
	/// 3, both colour slots 1 and 2, and slots 4 and 5 with fixed values.
	/// </summary>
	private void ShowCrestItem(int emblem, int color)
	{
		var att = (int[])ClientRealm.AvatarCrestConfig.AttributeValues.Clone();
		att[3] = emblem;
		att[4] = 3;
		att[5] = 2;
		att[1] = color;
		att[2] = color;
		ShowCrestItem(att);
	}
	
	/// <summary>
	/// Switches the back frame to its texture slot and queues a crest render through the texture
	/// manager, with CreateRenderCrest as the callback.
	/// </summary>
	private void ShowCrestItem(int[] attributes)
	{
		HideComponent("backframeSprite");
		ShowComponent("backframeTexture");
		m_hasRotation = false;
		m_itemAttributes = attributes;
		m_hasRotation = false;
		m_dynamicTexture = m_textureManager.CreateTexture(CreateRenderCrest);
	}
	
	/// <summary>
	/// Render callback. It draws the stored attributes as a round shield into a 500×500 render
	/// texture and puts it on the shield model, which becomes m_sceneModel only when this callback
	/// runs.
	/// </summary>
	private RenderTexture CreateRenderCrest()
	{
		var crestRenderTexture = CrestGenerator.CreateRenderTexture(500, 500, false);
		CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, m_itemAttributes, crestRenderTexture, true);
		m_sceneModel = GetComponent("RE_celebration_shield");
		m_sceneModel.GetComponent<Renderer>().material.SetTexture("_ShieldDiffuseTex", crestRenderTexture);
		return crestRenderTexture;
	}
	
	/// <summary>
	/// Clones the avatar portrait attributes and replaces one, storing attributeValue − 1 at the
	/// attribute type's index; Helmet 5 stores 4.
	/// </summary>
	private void ShowPortraitItem(PortraitAttributeType attributeType, int attributeValue) 
	{
		m_itemAttributes = (int[])ClientRealm.AvatarPortraitConfig.AttributeValues.Clone();
		m_itemAttributes[(int)attributeType] = attributeValue - 1;
		HideComponent("backframeSprite");
		ShowComponent("backframeTexture");
		m_hasRotation = false;

		m_sceneModel = GetComponent("RE_celebration_backframe");
		m_dynamicTexture = m_textureManager.CreateTexture(CreatePortraitItem);
	}
	
	/// <summary>
	/// Render callback: draws the portrait into a 310×400 render texture and assigns it to the back
	/// frame's UITexture.
	/// </summary>
	private RenderTexture CreatePortraitItem()
	{
		var portraitRenderTexture = PortraitGenerator.CreateRenderTexture(310, 400, true);
		PortraitGenerator.RenderPortrait(m_itemAttributes, portraitRenderTexture);
		
		Transform backframe = GetComponent("backframeTexture");
		UITexture texBackframe = backframe.GetComponent<UITexture>();
		texBackframe.mainTexture = portraitRenderTexture;

		return portraitRenderTexture;
	}
	
	/// <summary>
	/// The layout returns the model's name and outputs the instantiated building into
	/// m_sceneBuilding, which Initialise parents and OnConfirmClicked destroys. m_sceneModel
	/// becomes the looked-up container.
	/// </summary>
	private Transform CreateBuildingScene(GridCellType cellType, bool isCathedral = false, int tier = 0)
	{
		string modelName = m_buildingLayout.CreateBuildingScene(cellType, tier, isCathedral, out m_sceneBuilding);
		m_sceneModel = GetComponent(modelName);
		m_buildingLayout.ProcessBuildingScene(m_sceneModel);
		return m_sceneModel;
	}
	
	/// <summary>
	/// Shows up to five bullet labels, BulletPoint1 to BulletPoint5, and ignores any extra bullets.
	/// The description is resized to height 100 with bullets or 75 without, and its position is
	/// saved and restored around the resize.
	/// </summary>
	private void SetBulletPoints(GatedContentUnlockDetails details)
	{
		string[] bullets = details.BulletPoints;
		
		ShowComponent("BulletPoints");
		var descLocation = GetComponent("Description").localPosition;
		var descLabel = GetComponent("Description").GetComponent<UIWidget>();
		NGUIMath.ResizeWidget(descLabel, descLabel.pivot, 0, 0, descLabel.minWidth, 
			bullets.Length > 0 ? 100 : 75);

		GetComponent("Description").localPosition = descLocation;

		for(int i = 0; i < 5; i++)
		{
			Transform trBullet = GetComponent("BulletPoint" + (i + 1));
			if(bullets.Length > i)
			{
				ShowComponent(trBullet.name);
			}
			else
			{
				HideComponent(trBullet.name);
			}

			UILabel bulletLabel = trBullet.GetComponent<UILabel>();
			if(bullets.Length > i)
			{
				// Each bullet is the <BULLET> tag followed by the localised text of its key.
				bulletLabel.text = "<BULLET> " + LanguageManager.GetLocalizedString(bullets[i]);
			}
		}
	}
	
	/// <summary>
	/// Writes a number into the three glass slots and clears their highlight. Index 10 of
	/// StainedNumbers fills each slot without a digit. One digit goes in slot 2, so 7 gives
	/// [10][10][7]; two digits go in slots 0 and 1, so 27 gives [2][7][10].
	/// </summary>
	private void SetStainedNumbers(int number)
	{
		ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetColor("_OverColor",Color.black);
		ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetColor("_OverColor",Color.black);
		ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetColor("_OverColor",Color.black);

		if (number < 10)
        {
			ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetTexture("_MainTex",ClientRealm.CelebrationSettings.StainedNumbers[10]);
			ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetTexture("_MainTex",ClientRealm.CelebrationSettings.StainedNumbers[10]);
			ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetTexture("_MainTex",ClientRealm.CelebrationSettings.StainedNumbers[number]);
		}
        else
        {
			ClientRealm.CelebrationSettings.StainedNumberSlots[2].SetTexture("_MainTex",ClientRealm.CelebrationSettings.StainedNumbers[10]);
			ClientRealm.CelebrationSettings.StainedNumberSlots[0].SetTexture("_MainTex",ClientRealm.CelebrationSettings.StainedNumbers[number / 10]);
			ClientRealm.CelebrationSettings.StainedNumberSlots[1].SetTexture("_MainTex",ClientRealm.CelebrationSettings.StainedNumbers[number % 10]);
		}
	}
	
	/// <summary>
	/// Shows the gift's first element value with the gold icon over the coin stack.
	/// </summary>
	private void SetGoldGiftMode()
	{
		ShowComponent("Reward");
		HideComponent("StarterPackRewards");
		GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = "RE_resource_gold";
		GetComponent("RewardAmount").GetComponent<UILabel>().text = m_gift.Elements[0].Value.ToString();
		m_sceneModel = GetComponent("RE_celebration_coins_stack");
	}

	private void SetHOTDGiftMode()
	{
		// The element value is a one-based placing, and the gold lookup gets it minus one, so
		// placing 1 looks up index 0. Element types other than pledge and duel prizes show 0 gold.
		Gift.GiftElement element = m_gift.Elements[0];
		m_hotdPosition = element.Value;

		int gold = 0;

		int hotdposition = m_hotdPosition - 1;
		if (element.Type == GiftElementType.HOTDPledgePrize)
		{
		    gold = HeroesOfTheDecade.GetPledgeGoldPrize(ClientRealmState.BattleSystemSettings, hotdposition);
		}
		else if (element.Type == GiftElementType.HOTDDuelPrize)
		{
			gold = HeroesOfTheDecade.GetDuelGoldPrize(ClientRealmState.BattleSystemSettings, hotdposition);
		}
		
		ShowComponent("Reward");
		HideComponent("StarterPackRewards");
        InitialiseSprite("SpriteResource", "RE_resource_gold");
        InitialiseLabel("RewardAmount", gold.ToString());
        m_sceneModel = GetComponent("RE_celebration_coins_stack");
    }

	private void SetOutpostResultsMode()
	{
		Gift.GiftElement element = m_gift.Elements[0];
		// The placing is the prize type's distance from VikingOutpostPrize1 and indexes
		// RewardPercentages. The gold is the element value times that percentage, truncated; prize
		// 2 with value 1000 and a 25 percent entry gives 250.
		int placing = (int)element.Type - (int)GiftElementType.VikingOutpostPrize1;

		BattleSystemSetup.OutpostSetup oSetup = ClientRealmState.BattleSystemSettings.OutpostSettings;
		float pcPlace = oSetup.RewardPercentages[placing] / 100f;
		int gold = (int)(element.Value * pcPlace);

		ShowComponent("Reward");
		HideComponent("StarterPackRewards");
        InitialiseSprite("SpriteResource", "RE_resource_gold");
        InitialiseLabel("RewardAmount", gold.ToString());
        m_sceneModel = GetComponent("RE_celebration_coins_stack");
	}

    /// <summary>
    /// Shows one VoucherRewards child per gift element, in order, and hides the rest; elements
    /// beyond the child count are not shown. Two or fewer rewards get wider labels (185 instead of
    /// 125) and a centred custom-width layout; more use a vertical layout.
    /// </summary>
    private void SetVoucherGiftMode()
    {
        m_sceneModel = GetComponent("RE_celebration_chest_closed");

        Transform rewardsHolder = ShowComponent("VoucherRewards");
	    bool onlyHasTwoRewards = m_gift.Elements.Length <= 2;
        for (int i = 0; i < rewardsHolder.childCount; ++i)
        {
            Transform child = rewardsHolder.GetChild(i);
			bool hasRewardItem = i < m_gift.Elements.Length;
	        if (hasRewardItem)
	        {
		        ShowComponent(child.name);
	        }
	        else
	        {
		        HideComponent(child.name);
	        }
			if (hasRewardItem)
			{
				var element = m_gift.Elements[i];
				var text = TransformHelpers.FindIncludingInactive(child, "Value").GetComponent<UILabel>();
				
				text.width = onlyHasTwoRewards ? 185 : 125;
				text.text = GetVoucherRewardString(element.Type, element.Value);
			}
        }

		// NOTE: if you ever make the label widths depend on the grid column widths in a scaling sense,
		// you should disable it here then re-enable it (due to temporarily large right label width 
		// before resizing)
		UIGridExtended rewardsGrid = rewardsHolder.GetComponent<UIGridExtended>();
		rewardsGrid.arrangement = onlyHasTwoRewards ? UIGridExtended.Arrangement.CellCustomWidthCentered : 
																UIGridExtended.Arrangement.Vertical;
		rewardsGrid.Reposition();
    }

	/// <summary>
	/// Builds one reward line. Crest emblems give a localised crest name, and resources give a
	/// value followed by a tag suffix. For example, Gold 500 gives '&lt;BULLET&gt;500&lt;Gold&gt;',
	/// while a type with no case and value 0 gives just '&lt;BULLET&gt;'.
	/// </summary>
	private string GetVoucherRewardString(GiftElementType rewardType, int value)
	{
		string format = string.Empty;
		string suffix = string.Empty;

	    switch (rewardType)
	    {
	        case GiftElementType.DragonCrestEmblem:
	            format = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_RedemptionReward_Crest), LanguageManager.GetLocalizedString(LocalizedStringID.CR_Crest_20));
	            break;
	        case GiftElementType.WolfhoundCrestEmblem:
	        case GiftElementType.HedgehogCrestEmblem:
	        case GiftElementType.HelmetCrestEmblem:
	        case GiftElementType.FoxCrestEmblem:
	        case GiftElementType.SpiderCrestEmblem:
	        case GiftElementType.OwlCrestEmblem:
	        case GiftElementType.GauntletCrestEmblem:
	        case GiftElementType.ChaliceCrestEmblem:
	        case GiftElementType.TowerCrestEmblem:
	        case GiftElementType.ScorpionCrestEmblem:
	        case GiftElementType.SkullCrestEmblem:
	        case GiftElementType.BoatCrestEmblem:
	        case GiftElementType.OctopusCrestEmblem:
	        case GiftElementType.BatCrestEmblem:
	        case GiftElementType.UnicornCrestEmblem:
	        case GiftElementType.GriffinCrestEmblem:
	        case GiftElementType.LightningCrestEmblem:
	        case GiftElementType.BeeCrestEmblem:
	        case GiftElementType.CurseCrestEmblem:
	        case GiftElementType.OverwolfCrestEmblem:
	        case GiftElementType.BrileDexCrestEmblem:
	            // The crest name is found by offset: the emblem's distance from
	            // WolfhoundCrestEmblem is added to CR_Crest_21. Both enums must therefore list
	            // these entries consecutively in the same order.
	            format = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_RedemptionReward_Crest), LanguageManager.GetLocalizedString((LocalizedStringID)((int)LocalizedStringID.CR_Crest_21 + ((int)rewardType - (int)GiftElementType.WolfhoundCrestEmblem))));
		        break;
			case GiftElementType.Food:
				suffix = "<Food>";
				break;
			case GiftElementType.Gold:
				suffix = "<Gold>";
				break;
			case GiftElementType.Silver:
				suffix = "<Silver>";
				break;
			case GiftElementType.Stone:
				suffix = "<Stone>";
				break;
			case GiftElementType.Wood:
				suffix = "<Wood>";
				break;
			case GiftElementType.CraftingMaterial:
				suffix = "<Craft>";
				break;
			case GiftElementType.SilverBracelets:
				suffix = "<Bracelet>";
				break;
	    }

		if (value > 0)
		{
			// A positive value either becomes the whole text or is inserted into the crest format;
			// zero or negative values leave the format unchanged.
			format = string.IsNullOrEmpty(format) ? value.ToString() : string.Format(format, value);
		}

		return "<BULLET>" + format + suffix;
	}
	
	/// <summary>
	/// Starter packs show a separate reward block with the amount as gold, a fixed silver figure
	/// and the second advisor duration. Other purchases show the amount with the gold icon. The
	/// model is chosen by pack type, and a type without a case keeps the previous model.
	/// </summary>
	private void SetGoldPurchaseMode()
	{
		bool isStarterPack = m_purchaseType == ShopItemType.StarterPack;
		if (isStarterPack)
		{
			ShowComponent("StarterPackRewards");
			HideComponent("Reward");
		}
		else
		{
			ShowComponent("Reward");
			HideComponent("StarterPackRewards");
		}

		if (isStarterPack)
		{
			int starterGoldAmount = m_goldOrHonourAmount;
			GetComponent("GoldAmount").GetComponent<UILabel>().text = starterGoldAmount.ToString();
			GetComponent("SilverAmount").GetComponent<UILabel>().text = 350.ToString();
			GetComponent("AdvisorDuration").GetComponent<UILabel>().text = 
				UIManager.FormatTimePartial(m_clientRealm.BattleSystemSettings.AdvisorDurations[1], TimeHelpers.TimeFormat.Dynamic);
		}
		else
		{
			GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = "RE_resource_gold";
			GetComponent("RewardAmount").GetComponent<UILabel>().text = m_goldOrHonourAmount.ToString();
		}

		switch (m_purchaseType)
		{
			case ShopItemType.StarterPack:
				m_sceneModel = GetComponent("RE_starter_pack");
				break;
			case ShopItemType.GoldPack0:
				m_sceneModel = GetComponent("RE_celebration_coins_stack");
				break;
			case ShopItemType.GoldPack1:
				m_sceneModel = GetComponent("RE_celebration_pouch");
				break;
			case ShopItemType.GoldPack2:
				m_sceneModel = GetComponent("RE_celebration_bag");
				break;
			case ShopItemType.GoldPack3:
				m_sceneModel = GetComponent("RE_celebration_box");
				break;
			case ShopItemType.GoldPack4:
				m_sceneModel = GetComponent("RE_celebration_chest_open");
				break;
		}
	}
	
	/// <summary>
	/// Daily rewards share the closed chest model and differ only by icon name.
	/// </summary>
	private void SetDailyRewardMode(string nameIcon)
	{
		ShowComponent("Reward");
		HideComponent("StarterPackRewards");
		GetComponent("SpriteResource").GetComponent<UISprite>().spriteName = nameIcon;
		GetComponent("RewardAmount").GetComponent<UILabel>().text = m_goldOrHonourAmount.ToString();
		m_sceneModel = GetComponent("RE_celebration_chest_closed");
	}
	
	/// <summary>
	/// Lights the slots from RE_slot_06 up to the new one in grey and darkens the others. The
	/// highest lit slot, the new one, gets the Fresnel effect and its glow; newSlot 8 lights 06, 07
	/// and 08, and 08 glows.
	/// </summary>
	private void SetArmySlotMode(int newSlot)
	{
		Transform armySlotHolder = ShowComponent("RE_slot_unlock");
		m_hasRotation = false;
		string[] units = new string[]{"RE_slot_06", "RE_slot_07", "RE_slot_08", "RE_slot_09"};

		UnityEngine.Transform skullCrestTransform = null;
		UnityEngine.Transform skullCrestGlow = null;

		for (int i = 0; i < units.Length; i++)
		{
			Transform tr = TransformHelpers.FindIncludingInactive(armySlotHolder, units[i]);
		    Transform trGlow = TransformHelpers.FindIncludingInactive(armySlotHolder, units[i] + "_glow");
		    HideComponent(trGlow.name);

			if (i < newSlot - 5) // Any grey slot
			{
				skullCrestTransform = tr;
				skullCrestGlow = trGlow;
				skullCrestTransform.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
				skullCrestTransform.GetComponent<Renderer>().material.SetFloat("_PowerFresnel", 0f);
			}
			else
			{
				tr.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.125f, 0.125f, 0.125f, 1f));
				tr.GetComponent<Renderer>().material.SetFloat("_PowerFresnel", 0f);
			}
			ShowComponent(tr.name);
		}

	    if (skullCrestTransform != null)
	    {
		    // Only skullCrestTransform is visible in this case. Show Fresnel effect over it.
		    skullCrestTransform.GetComponent<Renderer>().material.SetFloat("_PowerFresnel", 1f);
	    }

		if (skullCrestGlow != null)
		{
			ShowComponent(skullCrestGlow.name);
		}

		// set the scene model to be the one we've just enabled
		m_sceneModel = GetComponent("RE_slot_unlock");
	}
	
	/// <summary>
	/// Sprite names per content type; the code shown reads only element 0. Masters returns two
	/// names, and types not listed return null.
	/// </summary>
	private string[] GetContentImageSpriteNames(GatedContentType contentType)
	{
		switch (contentType)
		{
			case GatedContentType.Castle:
				return new string[] { "RE_building_castle" };
			case GatedContentType.Slums:
				return new string[] { "RE_building_slums" };
			case GatedContentType.Mansions:
				return new string[] { "RE_building_mansion" };
			case GatedContentType.Tavern:
				return new string[] { "RE_building_tavern" };
			case GatedContentType.ArcheryRange:
				return new string[] { "RE_building_archery_range" };
			case GatedContentType.Market:
				return new string[] { "RE_building_market" };
			case GatedContentType.Stable:
				return new string[] { "RE_building_stable" };
			case GatedContentType.Harbour:
				return new string[] { "RE_building_harbour" };
			case GatedContentType.Workshop:
				return new string[] { "RE_building_workshop" };
			case GatedContentType.SheepFarm:
				return new string[] { "RE_building_sheep" };
			case GatedContentType.KnightsManor:
				return new string[] { "RE_building_knights_manor" };
			case GatedContentType.CattleFarm:
				return new string[] { "RE_building_cattle" };
			case GatedContentType.BattleQuests:
				return new string[] { "RE_backgrounds_battle_quests" };
			case GatedContentType.Missions:
				return new string[] { "RE_backgrounds_singleplayer" };
			case GatedContentType.Dueling:
				return new string[] { "RE_backgrounds_pvp" };
			case GatedContentType.VikingBarracks:
				return new string[] { "RE_building_viking_barracks" };
			case GatedContentType.VikingOutpost:
				return new string[] { "RE_backgrounds_viking_outposts" };
			case GatedContentType.RegionUnlock2:
				return new string[] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateGrasswell) };
			case GatedContentType.RegionUnlock3:
				return new string[] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateWedgeford) };
			case GatedContentType.RegionUnlock4:
				return new string[] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateBrookshire) };
			case GatedContentType.RegionUnlock5:
				return new string[] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateCastamire) };
			case GatedContentType.RegionUnlock6:
				return new string[] { IconTypeInfo.GetIconSpriteName(IconType.RegionPlateAvamore) };
			case GatedContentType.PortraitFaceMale08:
			case GatedContentType.PortraitFaceMale09:
			case GatedContentType.PortraitFaceFemale12:
			case GatedContentType.PortraitFaceFemale13:
				return new string[] { "RE_pvp_portrait" };
			case GatedContentType.ArmySlot6:
			case GatedContentType.ArmySlot7:
			case GatedContentType.ArmySlot8:
			case GatedContentType.ArmySlot9:
            case GatedContentType.SkullCap:
			case GatedContentType.AcornCrest01:
			case GatedContentType.KeysCrest25:
			case GatedContentType.ArrowsCrest03:
			case GatedContentType.SwanCrest34:
			case GatedContentType.CrowCrest18:
			case GatedContentType.MacesCrest28:
			case GatedContentType.StagCrest31:
			case GatedContentType.AxesCrest04:
			case GatedContentType.PortraitHelmetMale04:
			case GatedContentType.PortraitHelmetMale05:
			case GatedContentType.PortraitHelmetMale07:
			case GatedContentType.PortraitClothesMale03:
			case GatedContentType.PortraitClothesMale06:
			case GatedContentType.PortraitClothesMale12:
			case GatedContentType.PortraitHatFemale01:
			case GatedContentType.PortraitHatFemale05:
			case GatedContentType.PortraitHatFemale07:
			case GatedContentType.PortraitClothesFemale11:
			case GatedContentType.PortraitClothesFemale12:
			case GatedContentType.PortraitClothesFemale18:
			case GatedContentType.CrestColor04:
			case GatedContentType.CrestColor07:
			case GatedContentType.CrestColor08:
			case GatedContentType.BearStandingCrest06:
			case GatedContentType.BeaverCrest08:
			case GatedContentType.CastleCrest11:
			case GatedContentType.CrossedSwordsCrest17:
			case GatedContentType.KeyCrest24:
			case GatedContentType.RoseCrest29:
			case GatedContentType.WolfStandingCrest36:
			case GatedContentType.DragonStandingCrest20:
			case GatedContentType.WolfhoundCrest38:
			case GatedContentType.HedgehogCrest39:
			case GatedContentType.HelmetCrest40:
			case GatedContentType.FoxCrest41:
			case GatedContentType.SpiderCrest42:
			case GatedContentType.OwlCrest43:
			case GatedContentType.GauntletCrest44:
			case GatedContentType.ChaliceCrest45:
			case GatedContentType.TowerCrest46:
			case GatedContentType.ScorpionCrest47:
			case GatedContentType.SkullCrest48:
			case GatedContentType.BoatCrest49:
			case GatedContentType.OctopusCrest50:
			case GatedContentType.BatCrest51:
			case GatedContentType.UnicornCrest52:
			case GatedContentType.GriffinCrest53:
			case GatedContentType.LightningCrest54:
			case GatedContentType.BeeCrest55:
			case GatedContentType.CurseCrest56:
			case GatedContentType.OverwolfCrest57:
			case GatedContentType.BrileDexCrest58:
			case GatedContentType.GoldReward:
			case GatedContentType.CrestSetup:
				return new string[] { IconTypeInfo.GetIconSpriteName(IconType.Gold) };
			case GatedContentType.Masters:
				return new string[] {
                    MasterHelpers.GetImageSpriteName(MasterType.Priest),
                    MasterHelpers.GetImageSpriteName(MasterType.Overseer)
                };
			case GatedContentType.MasterOverseer:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Overseer) };
			case GatedContentType.MasterPriest:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Priest) };
			case GatedContentType.MasterSeaCaptain:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.OldSeaCaptain) };
			case GatedContentType.MasterRecruitingSergeant:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.RecruitingSergeant) };
			case GatedContentType.MasterSurveyor:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Surveyor) };
			case GatedContentType.MasterFrenchCarpenter:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.FrenchCarpenter) };
			case GatedContentType.MasterFerryman:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Ferryman) };
			case GatedContentType.MasterBrewer:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.MasterBrewer) };
			case GatedContentType.MasterPictWarchief:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.PictWarchief) };
			case GatedContentType.MasterGambler:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Gambler) };
			case GatedContentType.MasterKnightInstructor:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.KnightInstructor) };
			case GatedContentType.MasterIrrigator:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.IrrigationMaster) };
			case GatedContentType.MasterBishop:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Bishop) };
			case GatedContentType.MasterHunter:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Hunter) };
			case GatedContentType.MasterShepherd:
				return new string[] {MasterHelpers.GetImageSpriteName(MasterType.Shepherd) };
			case GatedContentType.Crafting:
				return new string[] { IconTypeInfo.GetIconSpriteName(IconType.Gold) };
            case GatedContentType.KingsPath:
                return new string[] { IconTypeInfo.GetIconSpriteName(IconType.Path) };
            case GatedContentType.RateUs:
                return new string[] { IconTypeInfo.GetIconSpriteName(IconType.Arrow) };
		}
		return null;
	}
	
	/// <summary>
	/// Construction cell type that LoopInit announces for building unlocks; other types, Cathedral
	/// included, give None.
	/// </summary>
	private GridCellType GetContentPrimaryCellType(GatedContentType contentType)
	{
		switch (contentType)
		{
			case GatedContentType.Castle:
				return GridCellType.Base;
			case GatedContentType.Slums:
				return GridCellType.Slums;
			case GatedContentType.Mansions:
				return GridCellType.Mansions;
			case GatedContentType.Tavern:
				return GridCellType.Tavern;
			case GatedContentType.ArcheryRange:
				return GridCellType.ArcheryRange;
			case GatedContentType.Market:
				return GridCellType.Market;
			case GatedContentType.Stable:
				return GridCellType.Stables;
			case GatedContentType.Harbour:
				return GridCellType.Harbour;
			case GatedContentType.Workshop:
				return GridCellType.Workshop;
			case GatedContentType.SheepFarm:
				return GridCellType.SheepFarm;
			case GatedContentType.KnightsManor:
				return GridCellType.KnightsQuarters;
			case GatedContentType.CattleFarm:
				return GridCellType.CattleFarm;
			case GatedContentType.VikingBarracks:
				return GridCellType.VikingBarracks;
		}

		return GridCellType.None;
	}
	
	/// <summary>
	/// Snapshot of a transform's local position, rotation and scale, used to restore prize models
	/// and glass shards.
	/// </summary>
	class KeepLocation
	{
		public readonly Vector3 m_position;
		public readonly Quaternion m_rotation;
		public readonly Vector3 m_scale;

		public KeepLocation(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			m_position = position;
			m_rotation = rotation;
			m_scale = scale;
		}
	}

}
}
