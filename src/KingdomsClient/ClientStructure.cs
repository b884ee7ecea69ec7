/*
 * Builds and maintains the client-side visuals for one hex-grid cell's structure. It picks and
 * instantiates the model prefab, adds scaffolding while the cell is being worked on, spawns
 * particle effects from marker nodes, attaches a master banner, drives a burn effect while the
 * cell is raided or looted, shows action progress bars and picks a status icon. Create maps a cell
 * type to the matching subclass. InitialiseStates reads the serialized states and sets Dirty.
 * CreateDisplay rebuilds the visuals and clears Dirty. FrameStepUpdate refreshes the progress bar
 * and flags each step, and DestroySelf tears everything down. ChangeModel is where the model is
 * swapped, and it resets the darkening and burning state tied to the old instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public abstract class ClientStructure : SharedStructure
    {
        /// <summary>
        /// Scales the main material colour while scaffolding is shown, and its reciprocal undoes
        /// it. For example, 0.33 darkens and 1/0.33 ≈ 3.03 restores. It must be non-zero, and
        /// changing it while a model is darkened makes the restore use a different factor from the
        /// darken.
        /// </summary>
        public static float ConstructionDarkenFactor = 0.33f;

        /// <summary>
        /// String IDs handed to the UI manager with each icon, so HideGridCellIconsExcept can
        /// single out the raided or invaded warning by ID.
        /// </summary>
        private const string DisabledWarningID = "DisabledWarningID";
        private const string RaidedOrInvadedWarningID = "RaidedOrInvadedWarningID";
        private const string WorkerWarningID = "WorkerWarning";
        private const string IdleWarningID = "IdleWarning";
        /// <summary>
        /// How far a model's flags node is lowered under scaffolding. UpdateFlagPosition raises it
        /// again after the scaffolding is removed.
        /// </summary>
        private const float FlagMoveDistance = 6f;
        /// <summary>
        /// Both casts use 'as', so they yield null if the base objects are not the client types.
        /// </summary>
        public ClientGridCell ClientGridCell => GridCell as ClientGridCell;
        public ClientRealmState ClientRealmState => RealmState as ClientRealmState;

        /// <summary>
        /// Returns the model GameObject for this structure.
        /// </summary>
        public GameObject Model { get; private set; }
        /// <summary>
        /// The burning reference layout chosen in SetProgressUnderAttack, whose children give
        /// particle positions. It is null when no burn is running.
        /// </summary>
        public GameObject BurningRef => m_burningRef;
        public Transform BurningTransform { get; private set; }
        /// <summary>
        /// Added to the cell position in PositionModel, letting subclasses shift the model off the
        /// cell centre.
        /// </summary>
        protected UnityEngine.Vector3 m_modelOffset = UnityEngine.Vector3.zero;

        /// <summary>
        /// Set by InitialiseStates and cleared at the end of CreateDisplay.
        /// </summary>
        public bool Dirty { get; set; } // Indicates that the model needs updating
        public GameObject Scaffolding => m_scaffolding;

        /// <summary>
        /// Non-null exactly while the construction display is up. CreateDisplay and
        /// UpdateFlagPosition use it as that flag.
        /// </summary>
        protected GameObject m_scaffolding;

        /// <summary>
        /// The action type of the bar currently shown, so RemoveProgressDisplay can tell a finished
        /// Construct bar from any other.
        /// </summary>
        private CellActionType m_progressAction;
        private Transform m_flags;
        private GridCellProgressBar m_progressDisplay;
        /// <summary>
        /// Burn state. The particle list doubles as the "burn already set up" flag, the keep-source
        /// material is the original restored on teardown, and the height is the average height of
        /// the reference children fed to the shader.
        /// </summary>
        private List<GameObject> m_burningParticles;
        private GameObject m_burningRef;
        private GameObject m_burningModel;
        private Material m_burningKeepSourceMaterial;
        private Material m_burningMaterial;
        private float m_burningHeight;
        /// <summary>
        /// One list per ShowCondition, indexed by its int value. With two slots, only conditions
        /// whose value is 0 or 1 fit. A null slot means no effects have been generated for that
        /// condition.
        /// </summary>
        private readonly List<GameObject>[] m_effectsLists = new List<GameObject>[2];
        /// <summary>
        /// Latches true the first time the cell shows idle and is not reset anywhere in this class.
        /// </summary>
        private bool HasBeenIdleBefore { get; set; }
        private GridCellIcon CellIcon { get; set; }

        /// <summary>
        /// Guards SetDarkenedLook so the darken factor is never applied twice to the same model.
        /// </summary>
        private bool Darkened { get; set; }

        protected ClientStructure(RealmState realmState, GridCell gridCell)
            : base(realmState, gridCell)
        {
        }

        /// <summary>
        /// Called whenever visual state for this structure needs updating.
        /// </summary>
        public virtual void UpdateIcons()
        {
            // The icon type comes from GetRequiredIconType. None means no icon is wanted, so any
            // current icon is removed.
            IconType iconType = GetRequiredIconType(out string typeID);
            if (iconType == IconType.None)
            {
                if (CellIcon != null)
                {
                    ClientRealmState.UIManager.TryRemoveGridCellIcon(CellIcon);
                }
                return;
            }

            // When the type changes, the old icon is removed before the new one is shown. When it
            // is the same, ShowGridCellIcon is still called and its result replaces CellIcon. The
            // icon sits 32 units above the cell.
            if (CellIcon != null && CellIcon.Type != iconType)
            {
                ClientRealmState.UIManager.TryRemoveGridCellIcon(CellIcon);
            }

            CellIcon = ClientRealmState.UIManager.ShowGridCellIcon(ClientGridCell, UnityEngine.Vector2.up * 32.0f, typeID, iconType, UnityEngine.Color.white, UnityEngine.Vector3.one);

            // A raided or invaded warning hides every other icon on the cell except its own type
            // ID.
            if (iconType == IconType.RaidedOrInvaded)
            {
                ClientRealmState.UIManager.HideGridCellIconsExcept(GridCell, typeID);
            }
        }

        /// <summary>
        /// Hook run after the realm has been deserialized. It is empty here for subclasses to
        /// override.
        /// </summary>
        public virtual void OnPostRealmDeserialize()
        {
        }

        /// <summary>
        /// Time for the next tier: asking about tier 2 returns the construction seconds for tier 3.
        /// </summary>
        public override int UpgradeSeconds(int tier)
        {
            return ClientRealmState.GetConstructionSeconds(GridCell.CellType, tier + 1);
        }

        /// <summary>
        /// The only place Model is assigned. Bridges drop their connections first. Then the old
        /// model and its effects are destroyed, the alpha mode is set on the new model, darkening
        /// is reset so it is tracked against the new instance, the layer is reapplied and burn
        /// state is dropped so nothing points at the destroyed model.
        /// </summary>
        protected void ChangeModel(GameObject newModel)
        {
            if (ClientGridCell.IsBridge)
            {
                // Bridge state may depend on the cell's model, so dump the
                // connection when switching models.
                ClientRealmState.RemoveAllBridgeConnection(ClientGridCell);
            }

            // Effects are parented to the old model, so they are removed together with it and
            // regenerated for the new model by CreateDisplay.
            if (Model != null)
            {
                UnityEngine.Object.Destroy(Model);
                RemoveEffects(ShowCondition.WhenBurning);
                RemoveEffects(ShowCondition.None);
            }

            Model = newModel;

            ClientRealmState.ClientRealm.MaterialSetAlphaMode(Model);

            Darkened = false;

            SetLayer();
            DestroyBurningUnderAttack();
        }

        /// <summary>
        /// Only acts when the water-reflection quality setting is on and a model exists. Castles on
        /// cells where CanReflection(1) holds, cells with water, and harbours go on the reflection
        /// layer, and everything else goes on the default layer. Particle objects keep their own
        /// layer.
        /// </summary>
        public void SetLayer()
        {
            if(Client.PlatformQualitySettings.WaterReflection && Model != null)
            {
                if ((ClientGridCell.CanReflection(1) && this is ClientCastleStructure) || ClientGridCell.HasWater || this is ClientHarbourStructure)
                    GameObjectHelpers.SetLayerRecursivelyExcludeParticles(Model, RealmRendering.ReflectionLayer);
                else
                    GameObjectHelpers.SetLayerRecursivelyExcludeParticles(Model, RealmRendering.DefaultLayer);
            }
        }

        /// <summary>
        /// Selecting a forest cell spawns flapping birds from its trees as creatures on the cell.
        /// </summary>
        public void OnSelection()
        {
            if (GridCell.IsForestType)
            {
                // Random.Range runs again on every loop check, so the bird count is not a single
                // draw. The loop stops the first time i reaches a freshly drawn value, which is at
                // least the minimum and below the maximum because the integer upper bound is
                // exclusive.
                for (var i = 0; i < UnityEngine.Random.Range((int)ClientRealm.ClientCreaturesMiscSettings.TreeBirdsMinMax.x, (int)ClientRealm.ClientCreaturesMiscSettings.TreeBirdsMinMax.y); i++)
                {
                    ClientCreatureBehaviourBirdFlapTree bird = new ClientCreatureBehaviourBirdFlapTree(ClientRealm.ClientCreatureAnimalsSettings.CreatureModels, ClientGridCell, "RE_bird_seagull");
                    ClientGridCell.AddCreature(bird);
                }
            }
        }

        /// <summary>
        /// Main rebuild, run when Dirty. It swaps the model if the prefab changed, positions the
        /// model, shows effects, toggles scaffolding, updates douse icons and adds or removes the
        /// master banner.
        /// </summary>
        public virtual void CreateDisplay()
        {
            // Ruined cells pick models and scaffolding from a separate settings set.
            var structSettings = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;
            var progressIndex = ProgressIndex;
            // The prefab depends on the progress index, cell type, tier, season, cell key and
            // whether the cell is a fishing hut. A change in any of these can yield a different
            // prefab name.
            var prefab = structSettings.GetStructureModel(progressIndex, GridCell.CellType, GridCell.Tier, ClientRealmState.Season, GridCell.Key, GridCell.IsFishingHut);

            if (prefab != null)
            {
                // The model is replaced only when the name differs. This relies on Model.name
                // being reset to the prefab name below. Otherwise the "(Clone)" suffix would never
                // match, and the model would be recreated on every call.
                if (Model == null || Model.name != prefab.name)
                {
                    ChangeModel(UnityEngine.Object.Instantiate(prefab));
                    if (Model != null)
                    {
                        // Instantiate appends "(Clone)" to the name; override this to the default
                        Model.name = prefab.name;
                        Model.transform.parent = ClientGridCell.GroupNode;
                    }
                }
                if (Model != null)
                {
                    // Dams under construction have their model hidden. Every other case keeps the
                    // model active.
                    Model.SetActive(!GridCell.IsDam || !GridCell.IsBeingConstructed);
                }
            }

            // Runs even when no prefab was found. PositionModel then only acts if an earlier model
            // still exists.
            PositionModel();

            ShowEffects(Model);

            bool upgrading;
            // Scaffolding is wanted during construction, upgrade, demolition, on any raise/lower
            // structure, and during an active or inactive pledge. Forest cells never get it.
            bool beingConstructed = (GridCell.IsBeingConstructed
                                || GridCell.IsBeingUpgraded(out upgrading)
                                || GridCell.IsBeingDemolished
                                || (this is ClientRaiseLowerStructure)
                                || RealmState.CellHasActionActiveOrInactive(GridCell, CellActionType.Pledging))
                                && !GridCell.IsForestType;
            // Scaffolding is only created or destroyed on a change of state, so repeated rebuilds
            // leave an existing one alone.
            if (beingConstructed && m_scaffolding == null)
            {
                CreateUnderConstructionDisplay();
            }
            else if (!beingConstructed && m_scaffolding != null)
            {
                DestroyUnderConstructionDisplay();
            }

            // While a douse action exists, the extinguish icons are shown from its source to its
            // target, with the closest water cell to the target. Otherwise they are hidden for
            // this cell.
            CellAction douseAction = ClientRealmState.GetCellAction(GridCell, CellActionType.Douse);
            if (douseAction != null)
            {
                int distance;
                GridCell firstWater = douseAction.TargetCell.FindClosestWater(out distance);
                ClientRealmState.ShowExtinguishedStructureIcons(douseAction.TargetCell, douseAction.SourceCell, firstWater);
            }
            else
            {
                ClientRealmState.HideExtinguishedStructureIcons(GridCell);
            }

            // Show banner, if needs be or hide it
            var bannerRef = Model != null ? Model.transform.FindIncludingInactive("MastersBanner") : null;
            if (GridCell.HasAssignedMaster)
            {
                if (bannerRef == null && Model != null)
                {
                    GameObject masterBannersRef = null;
                    GameObject bannerGO = UnityEngine.Object.Instantiate(ClientRealm.MasterBannerSettings.MasterBanner);
                    // Each reference name is assumed to start with the banner prefab's name plus
                    // one separator character. That many characters are cut off, and the rest is
                    // matched inside the model name. A reference name shorter than that makes
                    // Substring throw.
                    int ignoreName = ClientRealm.MasterBannerSettings.MasterBanner.name.Length + 1;
                    foreach (GameObject bannerRef2 in ClientRealm.MasterBannerSettings.MasterBannersRef)
                    {
                        //if its the same chop the RE_ and compare to the parent model name
                        string structureName = bannerRef2.name.Substring(ignoreName);
                        // The loop does not stop at a match, so the last matching reference wins.
                        if (Model.name.Contains(structureName))
                        {
                            masterBannersRef = bannerRef2;
                        }
                    }
                    bannerGO.name = "MastersBanner";
                    bannerGO.transform.parent = Model.transform;
                    // Set after parenting, so this is the banner's world rotation, reset to
                    // identity whatever the model's facing.
                    bannerGO.transform.rotation = UnityEngine.Quaternion.Euler(0.0f, 0.0f, 0.0f);

                    // With no matching reference, the banner keeps the position and scale it had
                    // on instantiation.
                    if (masterBannersRef != null)
                    {
                        bannerGO.transform.localPosition = masterBannersRef.transform.localPosition;
                        bannerGO.transform.localScale = masterBannersRef.transform.localScale;
                    }
                }
            }
            else
            {
                if (bannerRef != null)
                {
                    UnityEngine.Object.Destroy(bannerRef.gameObject);
                }
            }
            // Cleared last, after every visual step has run.
            Dirty = false;
        }

        /// <summary>
        /// Darken structure.
        /// </summary>
        protected void SetDarkenedLook(bool set)
        {
            if (Model == null) { return; }

            // Each call toggles at most once. Without the Darkened check, two darken calls would
            // compound, for example 0.33 × 0.33 ≈ 0.11 of the original colour.
            if (set && !Darkened)
            {
                TransformHelpers.MultiplyMeshMaterialMainColour(Model.transform, ConstructionDarkenFactor);
                Darkened = true;
            }
            else if (!set && Darkened)
            {
                TransformHelpers.MultiplyMeshMaterialMainColour(Model.transform, 1.0f / ConstructionDarkenFactor);
                Darkened = false;
            }
        }

        /// <summary>
        /// The burning effects list is always cleared. Marker-node effects are generated only when
        /// the cell is not under construction and is not a raise/lower structure. During
        /// construction the markers are only hidden. A raise/lower cell that is not under
        /// construction gets neither.
        /// </summary>
        private void ShowEffects(GameObject model)
        {
            if (model != null)
            {
                RemoveEffects(ShowCondition.WhenBurning);
                if (!GridCell.IsBeingConstructed && !(this is ClientRaiseLowerStructure))
                {
                    GenerateEffectsFromModelDesc(model);
                }
                else if (GridCell.IsBeingConstructed)
                {
                    RemoveEffectNodeRenderers(model);
                }
            }
        }

        private void RemoveEffects(ShowCondition showCondition)
        {
            // Destroys every effect in the slot and nulls it, so the next
            // GenerateEffectsFromModelDesc builds a fresh list instead of reactivating destroyed
            // objects.
            if (m_effectsLists[(int)showCondition] != null)
            {
                foreach (GameObject effectGO in m_effectsLists[(int)showCondition])
                {
                    UnityEngine.Object.Destroy(effectGO);
                }
                m_effectsLists[(int)showCondition] = null;
            }
        }

        /// <summary>
        /// Only direct children are checked. A child counts as a marker when its name is a key in
        /// ParticleEffectsInfo, and each marker is assumed to carry a Renderer.
        /// </summary>
        private void RemoveEffectNodeRenderers(GameObject model)
        {
            if (model != null)
            {
                foreach (Transform node in model.transform)
                {
                    if (ClientRealm.ParticleEffectsInfo.ContainsKey(node.name))
                    {
                        node.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Effects are built once per list. Later calls just reactivate the cached objects, because
        /// the marker nodes are destroyed after the first pass and would no longer be found.
        /// </summary>
        private void GenerateEffectsFromModelDesc(GameObject model)
        {
            var effects = m_effectsLists[(int)ShowCondition.None];
            if (effects != null)
            {
                foreach (GameObject effect in effects)
                {
                    effect.SetActive(true);
                }
                return;
            }
            m_effectsLists[(int)ShowCondition.None] = new List<GameObject>();
            // destroy the nodes afterwards
            List<GameObject> nodesToDestroy = new List<GameObject>();

            foreach (Transform node in model.transform)
            {
                if (ClientRealm.ParticleEffectsInfo.ContainsKey(node.name))
                {
                    ParticleEffectInfo effectInfo = ClientRealm.ParticleEffectsInfo[node.name];
                    // Picks one prefab at random. The integer upper bound is exclusive, so every
                    // index is reachable, and the list needs at least one prefab.
                    GameObject prefab = effectInfo.Prefabs[UnityEngine.Random.Range(0, effectInfo.Prefabs.Length)];
                    GameObject effectGO = UnityEngine.Object.Instantiate(prefab);

                    effectGO.layer = RealmRendering.ParticlesLayer;

                    // have to manually set the position, whereas the chimney smoke seems to work by having parent = model
                    effectGO.transform.parent = model.transform;
                    // World position is copied from the marker node after parenting, so the effect
                    // lands on the marker even though the marker itself is about to go.
                    effectGO.transform.position = node.transform.position;

                    m_effectsLists[(int)ShowCondition.None].Add(effectGO);

                    // mark it for destruction later
                    nodesToDestroy.Add(node.gameObject);
                }
            }

            // now destroy all the nodes
            foreach (GameObject nodeToDestroy in nodesToDestroy)
            {
                UnityEngine.Object.Destroy(nodeToDestroy);
            }
        }

        /// <summary>
        /// Factory method to create structures.
        /// </summary>
        public static ClientStructure Create(ClientGridCell cell, GridCellType type, ClientRealmState realmState)
        {
            // Factory from cell type to client structure. The four deposit types share one class,
            // both forest types share one, and Lowering and Raising share one class told apart by
            // a flag. Types not listed return null.
            ClientStructure structure = null;
            switch (type)
            {
                case GridCellType.StoneDeposit:
                case GridCellType.CoalDeposit:
                case GridCellType.SilverDeposit:
                case GridCellType.GoldDeposit:
                    structure = new ClientDepositStructure(realmState, cell);
                    break;
                case GridCellType.Tomb:
                    structure = new ClientTombStructure(realmState, cell);
                    break;
                case GridCellType.Base:
                    structure = new ClientCastleStructure(realmState, cell);
                    break;
                case GridCellType.EnemyTowerBase:
                    structure = new ClientIncompleteEnemyTowerStructure(realmState, cell);
                    break;
                case GridCellType.EnemyTower:
                    structure = new ClientEnemyTowerStructure(realmState, cell);
                    break;
                case GridCellType.BanditCamp:
                    structure = new ClientBanditCampStructure(realmState, cell);
                    break;
                case GridCellType.InvaderCamp:
                    structure = new ClientInvaderCampStructure(realmState, cell);
                    break;
                case GridCellType.RaiderCamp:
                    structure = new ClientRaiderCampStructure(realmState, cell);
                    break;
                case GridCellType.Slums:
                    structure = new ClientSlumsStructure(realmState, cell);
                    break;
                case GridCellType.Houses:
                    structure = new ClientHousesStructure(realmState, cell);
                    break;
                case GridCellType.Mansions:
                    structure = new ClientMansionStructure(realmState, cell);
                    break;
                case GridCellType.Market:
                    structure = new ClientMarketStructure(realmState, cell);
                    break;
                case GridCellType.Blacksmith:
                    structure = new ClientBlacksmithStructure(realmState, cell);
                    break;
                case GridCellType.Tavern:
                    structure = new ClientTavernStructure(realmState, cell);
                    break;
                case GridCellType.Crop:
                    structure = new ClientCropStructure(realmState, cell);
                    break;
                case GridCellType.Farm:
                    structure = new ClientFarmStructure(realmState, cell);
                    break;
                case GridCellType.SheepFarm:
                    structure = new ClientSheepFarmStructure(realmState, cell);
                    break;
                case GridCellType.CattleFarm:
                    structure = new ClientCattleFarmStructure(realmState, cell);
                    break;
                case GridCellType.PineForest:
                case GridCellType.DecidForest:
                    structure = new ClientForestStructure(realmState, cell);
                    break;
                case GridCellType.WoodCutter:
                    structure = new ClientWoodCutterStructure(realmState, cell);
                    break;
                case GridCellType.Digsite:
                    structure = new ClientDigsiteStructure(realmState, cell);
                    break;
                case GridCellType.Quarry:
                    structure = new ClientQuarryStructure(realmState, cell);
                    break;
                case GridCellType.Lowering:
                    structure = new ClientRaiseLowerStructure(realmState, cell, false);
                    break;
                case GridCellType.Raising:
                    structure = new ClientRaiseLowerStructure(realmState, cell, true);
                    break;
                case GridCellType.Dam:
                    structure = new ClientDamStructure(realmState, cell);
                    break;
                case GridCellType.Path:
                    structure = new ClientPathStructure(realmState, cell);
                    break;
                case GridCellType.Bridge:
                    structure = new ClientBridgeStructure(realmState, cell);
                    break;
                case GridCellType.Harbour:
                    structure = new ClientHarbourStructure(realmState, cell);
                    break;
                case GridCellType.Fish:
                    structure = new ClientFishStructure(realmState, cell);
                    break;
                case GridCellType.Barracks:
                    structure = new ClientBarrackStructure(realmState, cell);
                    break;
                case GridCellType.VikingBarracks:
                    structure = new ClientVikingBarrackStructure(realmState, cell);
                    break;
                case GridCellType.ArcheryRange:
                    structure = new ClientArcheryRangeStructure(realmState, cell);
                    break;
                case GridCellType.Stables:
                    structure = new ClientStableStructure(realmState, cell);
                    break;
                case GridCellType.KnightsQuarters:
                    structure = new ClientKnightsQuarterStructure(realmState, cell);
                    break;
                case GridCellType.Workshop:
                    structure = new ClientWorkshopStructure(realmState, cell);
                    break;
                case GridCellType.Church:
                    structure = new ClientChurchStructure(realmState, cell);
                    break;
                case GridCellType.NaturalFood:
                    structure = new ClientNaturalFoodStructure(realmState, cell);
                    break;
                case GridCellType.NaturalWood:
                    structure = new ClientNaturalWoodStructure(realmState, cell);
                    break;
                case GridCellType.NaturalStone:
                    structure = new ClientNaturalStoneStructure(realmState, cell);
                    break;
                case GridCellType.NaturalSilver:
                    structure = new ClientNaturalSilverStructure(realmState, cell);
                    break;
                case GridCellType.HuntingBears:
                    structure = new ClientHuntingBearsStructure(realmState, cell);
                    break;
                case GridCellType.HuntingBoars:
                    structure = new ClientHuntingBoarsStructure(realmState, cell);
                    break;
                case GridCellType.HuntingWolves:
                    structure = new ClientHuntingWolvesStructure(realmState, cell);
                    break;
                case GridCellType.VikingOutpost:
                    structure = new ClientVikingOutpostStructure(realmState,cell);
                    break;
            }
            return structure;
        }
        /// <summary>
        /// Places the model at the cell's position plus m_modelOffset. It does nothing when there
        /// is no model.
        /// </summary>
        public virtual void PositionModel()
        {
            if (Model != null)
            {
                Model.transform.position = (GridCell as ClientGridCell).Position + m_modelOffset;
            }
        }

        /// <summary>
        /// ChangeModel(null) already destroys the model, its effects and its burn. The bar is
        /// destroyed directly rather than through RemoveProgressDisplay, so OnConstructionComplete
        /// is not raised during teardown.
        /// </summary>
        public virtual void DestroySelf()
        {
            if (Model != null)
            {
                ChangeModel(null);
            }
            if (m_progressDisplay != null)
            {
                m_progressDisplay.Destroy();
                m_progressDisplay = null;
            }
            if (m_scaffolding != null)
            {
                DestroyUnderConstructionDisplay();
            }
            DestroyBurningUnderAttack();
            RemoveEffects(ShowCondition.WhenBurning);
            RemoveEffects(ShowCondition.None);

            if (CellIcon != null)
            {
                ClientRealmState.UIManager.TryRemoveGridCellIcon(CellIcon);
            }
        }

        /// <summary>
        /// The bar is centred on the cell in UI coordinates with depth zeroed. It drops 40 units
        /// when pickups, an action icon or an options icon would overlap it.
        /// </summary>
        public void UpdateProgressBarPosition()
        {
            if (m_progressDisplay != null)
            {
                Vector3 pos = ClientGridCell.NGUIPosition(UIAnchor.Side.Center);
                pos.z = 0.0f;
                if (ClientGridCell.HasActivePickups
                    || ClientRealmState.UIManager.CellHasActionIcon(ClientGridCell)
                    || ClientRealmState.UIManager.CellHasOptionsIcon(ClientGridCell))
                {
                    // Move the progress bar a little lower below the icons to tidy up the display
                    pos.y -= 40.0f;
                }
                m_progressDisplay.Position = pos;
            }
        }

        /// <summary>
        /// Per-step update: records idleness, then refreshes the progress bar and burn state before
        /// moving any flags.
        /// </summary>
        public virtual void FrameStepUpdate()
        {
            if (GridCell.ShowIdle)
            {
                HasBeenIdleBefore = true;
            }

            UpdateProgressDisplay();
            UpdateFlagPosition();
        }

        /// <summary>
        /// Reads token-tagged state blocks until StatesEnd. Each token replaces that state with a
        /// new instance. Common is instead re-initialised in place, so it must already exist.
        /// Collectable and Extractable both produce an ExtractableState.
        /// </summary>
        public override void InitialiseStates(RealmState realmState, GridCell cell, TextReader reader)
        {
            Dirty = true;

            while (true)
            {
                var tokenID = ParsingHelpers.ReadTokenChar<ClientHexGridSerializationToken>(reader);
                switch (tokenID)
                {
                    case ClientHexGridSerializationToken.Common:
                        {
                            m_commonState.Initialise(realmState, reader, null);
                            break;
                        }
                    case ClientHexGridSerializationToken.Collectable:
                    case ClientHexGridSerializationToken.Extractable:
                        {
                            m_extractableState = new ExtractableState();
                            m_extractableState.Initialise(reader, null, null);
                            break;
                        }
                    case ClientHexGridSerializationToken.Constructable:
                        {
                            m_constructableState = new ConstructableState();
                            m_constructableState.Initialise(realmState, reader, null);
                            break;
                        }
                    case ClientHexGridSerializationToken.Collector:
                        {
                            m_collectorState = new CollectorState();
                            m_collectorState.Initialise(realmState, cell, reader);
                            break;
                        }
                    case ClientHexGridSerializationToken.Producer:
                        {
                            m_producerState = new ProducerState();
                            m_producerState.Initialise(cell, reader);
                            break;
                        }
                    case ClientHexGridSerializationToken.Propagator:
                        {
                            m_propagatorState = new PropagatorState();
                            m_propagatorState.Initialise(reader);
                            break;
                        }
                    case ClientHexGridSerializationToken.TownCastle:
                        {
                            m_townCastleState = new TownCastleState();
                            m_townCastleState.Initialise(realmState, reader);
                            break;
                        }
                    case ClientHexGridSerializationToken.TownBuilding:
                        {
                            m_townBuildingState = new TownBuildingState();
                            m_townBuildingState.Initialise(realmState, cell, reader);
                            break;
                        }
                    case ClientHexGridSerializationToken.Path:
                        {
                            m_pathState = new PathState();
                            m_pathState.Initialise(reader);
                            break;
                        }
                    // Tokens not named in the switch are skipped and the next token is read.
                    case ClientHexGridSerializationToken.StatesEnd:
                        break;
                }
                // Needed because the break inside the switch only leaves the switch, not the loop.
                if (tokenID == ClientHexGridSerializationToken.StatesEnd) { break; }
            }
        }

        /// <summary>
        /// Passed to GetStructureModel, letting subclasses select a model stage. It is 0 here.
        /// </summary>
        protected virtual int ProgressIndex => 0;
        /// <summary>
        /// Raised by RemoveProgressDisplay when a Construct bar disappears.
        /// </summary>
        protected virtual void OnConstructionComplete()
        {
        }

        /// <summary>
        /// Shows the bar for the cell's current action. Cells with a grazing mobile on them never
        /// show one.
        /// </summary>
        protected virtual void UpdateProgressDisplay()
        {
            var grazer = GridCell.Mobile != null ? GridCell.Mobile.Grazer : null;
            if (grazer == null)
            {
                float timeRemaining;
                CellActionType actionType;
                GridCell actionsCell = GridCell;
                // When a raider camp holds the invader lock, progress is read from the camp's
                // action, so the locked cell shows the camp's raid.
                if (GridCell.HasInvaderLock)
                {
                    GridCell invaderCell = GridCell.HexGrid.GetCell((uint)GridCell.Invader);
                    if (invaderCell.IsRaiderCamp)
                    {
                        actionsCell = invaderCell;
                    }
                }

                float progress = ClientRealmState.CellActionProgress(actionsCell, out actionType, out timeRemaining);
                // A bar is shown for any action except on a raider camp reading its own action.
                // For example, cell A locked by camp B shows B's progress, but B itself shows no
                // bar for its own action.
                if (actionType != CellActionType.None && !(actionsCell.IsRaiderCamp && actionsCell == GridCell))
                {
                    CreateCellActionProgressBar(progress, timeRemaining, actionType);
                }
                else if (m_progressDisplay != null)
                {
                    RemoveProgressDisplay();
                }

                // Destroy model burning if no raiding is happening
                if (m_burningRef && actionType != CellActionType.Raiding && actionType != CellActionType.Looting)
                {
                    DestroyBurningUnderAttack();
                }

                // If engaged with an infidel or has an action icon on it, hide or show the progress bar
                if (m_progressDisplay != null)
                {
                    SelectionOptionsPanel selectionPanel = ClientRealmState.UIManager.GamePanelManager.ActiveOptionsPanel;
                    if (selectionPanel != null)
                    {
                        m_progressDisplay.Active = !selectionPanel.IsShowingActionIconOnCell(GridCell);
                    }
                }
            }
            else
            {
                RemoveProgressDisplay();
            }
        }

        /// <summary>
        /// Routes each action type to a bar, a bar plus burn, or removal. Action types not listed
        /// leave any current bar unchanged.
        /// </summary>
        private void CreateCellActionProgressBar(float progress, float timeRemaining, CellActionType cellActionType)
        {
            switch (cellActionType)
            {
                case CellActionType.Clearing:
                case CellActionType.BreakingIce:
                case CellActionType.Construct:
                case CellActionType.Demolish:
                case CellActionType.Collecting:
                case CellActionType.Digging:
                case CellActionType.Prospecting:
                case CellActionType.Decay:
                case CellActionType.Ruin:
                case CellActionType.Douse:
                case CellActionType.Extracting:
                case CellActionType.Pledging:
                case CellActionType.Upgrading:
                case CellActionType.FillDam:
                case CellActionType.BuyingSheep:
                case CellActionType.BuyingCattle:
                case CellActionType.Freezing:
                case CellActionType.Shearing:
                case CellActionType.Butchering:
                case CellActionType.Trading:
                case CellActionType.Skinning:
                case CellActionType.Grazing:
                case CellActionType.ClearingGrazers:
                case CellActionType.Tracking:
                case CellActionType.Crafting:
                    SetProgressDisplay(progress, timeRemaining, cellActionType);
                    break;

                case CellActionType.Burning:
                    // A burning bar is suppressed while the cell is being doused.
                    if (!GridCell.IsBeingDoused)
                    {
                        SetProgressDisplay(progress, timeRemaining, cellActionType);
                    }
                    break;

                case CellActionType.Looting:
                    // Looting drives the burn effect only on castles, and the bar always shows.
                    if (GridCell.IsCastle)
                    {
                        SetProgressUnderAttack(progress);
                    }
                    SetProgressDisplay(progress, timeRemaining, cellActionType);
                    break;

                case CellActionType.Raiding:
                    SetProgressUnderAttack(progress);
                    SetProgressDisplay(progress, timeRemaining, cellActionType);
                    break;

                case CellActionType.Propagate:
                case CellActionType.Producing:
                case CellActionType.CreatingWorker:
                case CellActionType.FireImmune:
                case CellActionType.WorkerLifetime:
                case CellActionType.SkilledWorkerLifetime:
                case CellActionType.Cursing:
                case CellActionType.BeingCursed:
                    // Server only types, do nothing.
                    RemoveProgressDisplay();
                    break;
            }
        }

        /// <summary>
        /// Only acts when a bar exists. Construction completion is signalled here, when a Construct
        /// bar goes away.
        /// </summary>
        private void RemoveProgressDisplay()
        {
            if (m_progressDisplay != null)
            {
                if (m_progressAction == CellActionType.Construct)
                {
                    OnConstructionComplete();
                }
                m_progressDisplay.Destroy();
                m_progressDisplay = null;
                m_progressAction = CellActionType.None;
            }
        }

        /// <summary>
        /// Rescales progress for the burn target. With a town wall model between this cell and the
        /// invader, progress is doubled, so 0.3 becomes 0.6 and the wall finishes burning halfway
        /// through. Otherwise, if the invader camp is a wall, progress becomes 2p − 1: 0.5 gives 0,
        /// 0.75 gives 0.5 and 1 gives 1, and values below 0.5 go negative. That branch casts the
        /// invader's structure to ClientRaiderCampStructure and throws if it is another type.
        /// </summary>
        private void SetProgressUnderAttack(float progress)
        {
            GameObject perimeterObject = null;

            GridCell invaderCell = GridCell.HexGrid.GetCell((uint)GridCell.Invader);
            if (GridCell.HasTownWall(invaderCell))
            {
                uint key = HexGrid.GetCellsKey(GridCell, invaderCell);
                perimeterObject = ClientRealmState.ClientRealm.RealmRenderer.PerimeterRenderer.GetWallModel(key);
            }

            if (perimeterObject)
            {
                progress *= 2;
            }
            else if (((ClientRaiderCampStructure)invaderCell.Structure).IsWall)
            {
                progress = (progress * 2) - 1;
            }

            //change the burning image if the object is different
            if (m_burningModel)
            {
                if (m_burningModel != (perimeterObject ?? Model))
                {
                    DestroyBurningUnderAttack();
                }
            }

            // Setup runs once per burn. It finds the reference layout whose name, after a fixed
            // prefix and one separator, appears in the target's name.
            if (m_burningParticles == null)
            {
                m_burningParticles = new List<GameObject>();

                //object name
                var perimeterName = perimeterObject ? perimeterObject.name : string.Empty;

                foreach (GameObject burningRef in ClientRealm.BurningSettings.BurningRef)
                {
                    string name = burningRef.name.Substring("RE_Burning".Length + 1);

                    if ((perimeterObject && perimeterName.Contains(name)) || (!perimeterObject && Model.name.Contains(name)))
                    {
                        m_burningRef = burningRef;
                        m_burningModel = perimeterObject ?? Model;
                        BurningTransform = m_burningModel.transform;

                        // Only non-castle structure models get the burn shader. The height is the
                        // mean local y of the reference's children, so children at 2, 4 and 6 give
                        // 4.
                        if (!GridCell.IsCastle && !perimeterObject)
                        {
                            m_burningHeight = 0.0f;

                            for (int i = 0; i < m_burningRef.transform.childCount; i++)
                            {
                                m_burningHeight += m_burningRef.transform.GetChild(i).localPosition.y;
                            }

                            m_burningHeight /= m_burningRef.transform.childCount;

                            //material
                            Transform modelTransform = Model.transform.FindChild(Model.name);

                            if (modelTransform)
                            {
                                m_burningMaterial = UnityEngine.Object.Instantiate(modelTransform.GetComponent<MeshRenderer>().material);
                                m_burningMaterial.shader = ClientRealm.BurningSettings.Shader;
                                m_burningMaterial.SetTexture("_NoiseFire", ClientRealm.BurningSettings.NoiseFire);
                                m_burningMaterial.SetTexture("_NoiseBlack", ClientRealm.BurningSettings.NoiseBlack);
                                m_burningMaterial.SetFloat("_Height", m_burningHeight);
                                m_burningMaterial.SetFloat("_Size", m_burningHeight * 0.5f * progress); //working couldnt use Width as this is used to in-game

                                m_burningKeepSourceMaterial = modelTransform.GetComponent<MeshRenderer>().material;
                                modelTransform.GetComponent<MeshRenderer>().material = m_burningMaterial;
                            }
                        }
                    }
                }
            }

            // The burn amount reaches 1 halfway through: progress 0.25 gives 0.5, and 0.5 or more
            // gives 1. Size grows as height × 0.5 × progress.
            if (m_burningMaterial)
            {
                const float amountToReachOne = 0.5f;
                float amount = Mathf.Min(1, progress * (1 / amountToReachOne));

                m_burningMaterial.SetFloat("_Size", m_burningHeight * 0.5f * progress);
                m_burningMaterial.SetFloat("_Amount", amount);
            }

            // Reference children are spawned in order, once each, when progress plus 0.25 (capped
            // at 1) reaches i / childCount. With 4 children at progress 0, children 0 and 1 spawn.
            // At 0.5, the ratio is 0.75, so all four spawn.
            if (m_burningRef)
            {
                const float progressFX = 0.25f;
                float ratio = Mathf.Min(1.0f, progress + progressFX);

                for (int i = 0; i < m_burningRef.transform.childCount; i++)
                {
                    if (ratio >= (1.0f / m_burningRef.transform.childCount * i) && i >= m_burningParticles.Count)
                    {
                        Transform transform = m_burningRef.transform.GetChild(i);
                        GameObject newParticle = UnityEngine.Object.Instantiate(ClientRealm.BurningSettings.Particles[UnityEngine.Random.Range(0, ClientRealm.BurningSettings.Particles.Length)]);
                        ParticleSystem particule = newParticle.GetComponentInChildren<ParticleSystem>();

                        // A particle is prewarmed 2 seconds and played while progress is just
                        // above 0 up to 0.25, or once progress passes (i + 0.025) / childCount.
                        // Otherwise it is cleared. With 4 children at 0.5, child 1 (threshold
                        // 0.256) plays but child 2 (threshold 0.506) is cleared.
                        if ((progress <= progressFX && progress >= 0.0001f) || (progress >= progressFX && progress >= (1.0f / m_burningRef.transform.childCount * (i + 0.025f))))
                        {
                            particule.Simulate(2.0f);
                            particule.Play();
                        }
                        else
                        {
                            particule.Clear();
                        }

                        newParticle.transform.parent = perimeterObject ? perimeterObject.transform : Model.transform;
                        newParticle.transform.localPosition = transform.localPosition;

                        m_burningParticles.Add(newParticle);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the original material only while the model and its named child are found. The
        /// particle objects and reference are cleared whenever a particle list exists, and the
        /// target model is always forgotten.
        /// </summary>
        private void DestroyBurningUnderAttack()
        {
            if (Model && m_burningMaterial)
            {
                Transform modelTransform = Model.transform.FindChild(Model.name);
                if (modelTransform)
                {
                    modelTransform.GetComponent<MeshRenderer>().material = m_burningKeepSourceMaterial;
                    m_burningKeepSourceMaterial = null;
                    UnityEngine.Object.Destroy(m_burningMaterial);
                    m_burningMaterial = null;
                }
            }

            m_burningHeight = 0.0f;

            if (m_burningParticles != null)
            {
                foreach (GameObject particlesRef in m_burningParticles)
                {
                    // Don't call this unless desired, to avoid OnTriggerExit
                    UnityEngine.Object.Destroy(particlesRef);
                }
                m_burningParticles.Clear();
                m_burningRef = null;
                m_burningParticles = null;
            }
            m_burningModel = null;
        }

        /// <summary>
        /// Creates the bar on first use and records the action for RemoveProgressDisplay. The value
        /// is floored at 4 pixels' worth, so a 200-pixel bar never shows less than 0.02. The colour
        /// follows the time remaining.
        /// </summary>
        private void SetProgressDisplay(float progress, float timeRemaining, CellActionType actionType)
        {
            m_progressAction = actionType;

            ClientRealmUISetup uiSettings = ClientRealm.RealmUISettings;
            int barPixelWidth = uiSettings.UIConstructionProgressBarWidth;

            if (m_progressDisplay == null)
            {
                m_progressDisplay = new GridCellProgressBar(null);
            }
            m_progressDisplay.PixelWidth = barPixelWidth;
            m_progressDisplay.Value = Mathf.Max(4.0f / uiSettings.UIConstructionProgressBarWidth, progress);
            m_progressDisplay.Colour = ClientRealmState.ProgressBarColor(ClientRealm.RealmUISettings, timeRemaining, false);

            UpdateProgressBarPosition();
        }

        /// <summary>
        /// Scaffolding goes under the cell's group node at the cell position. The model is
        /// darkened, and the first direct child whose name ends in "_flags" is lowered along its
        /// own up axis.
        /// </summary>
        private void CreateUnderConstructionDisplay()
        {
            if (m_scaffolding != null) { return; }
            var structSettings = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;
            GameObject prefab = structSettings.GetScaffolding(GridCell);
            m_scaffolding = UnityEngine.Object.Instantiate(prefab);
            m_scaffolding.name = prefab.name;
            m_scaffolding.transform.parent = ClientGridCell.GroupNode; 
            m_scaffolding.transform.position = (GridCell as ClientGridCell).Position;

            if (Model != null)
            {
                SetDarkenedLook(true);

                // Find any flags to move during construction
                foreach (Transform child in Model.transform)
                {
                    if (child.name.EndsWith("_flags"))
                    {
                        m_flags = child;
                        m_flags.transform.Translate(0.0f, -FlagMoveDistance, 0.0f);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the scaffolding and undarkens the model. m_flags is kept so UpdateFlagPosition
        /// can raise the flags back.
        /// </summary>
        private void DestroyUnderConstructionDisplay()
        {
            if (m_scaffolding != null)
            {
                UnityEngine.Object.Destroy(m_scaffolding);
                m_scaffolding = null;

                if (Model != null)
                {
                    SetDarkenedLook(false);
                }
            }
        }

        /// <summary>
        /// Flags rise at 7 units per second once the scaffolding is gone, so the 6-unit drop takes
        /// about 0.86 seconds. They stop once local y is no longer negative, possibly overshooting
        /// by one step.
        /// </summary>
        private void UpdateFlagPosition()
        {
            const float speed = 7.0f;
            if (m_flags != null && m_scaffolding == null)
            {
                if (m_flags.localPosition.y < 0.0f)
                {
                    m_flags.Translate(0.0f, (Time.deltaTime * speed), 0.0f);
                }
            }
        }

        /// <summary>
        /// Picks at most one icon, in priority order: raided or invaded, disabled, hunting
        /// location, idle, then missing workers. Forest and locked cells, and hunting cells being
        /// hunted, get None, which UpdateIcons treats as removal.
        /// </summary>
        IconType GetRequiredIconType(out string iconTypeID)
        {
            bool showsIcon = !GridCell.IsForestType
                             && GridCell.IsUnlocked
                             && (GridCell.IsConstructable
                                || GridCell.IsTomb
                                || GridCell.IsDeposit
                                || GridCell.IsDigsite
                                || GridCell.IsNaturalResource
                                || GridCell.IsCompleteEnemyTower
                                || (GridCell.IsHuntingPreyType && !GridCell.IsBeingHunted));
            if (showsIcon)
            {
                if (GridCell.ShowRaidedOrInvadedWarning)
                {
                    iconTypeID = RaidedOrInvadedWarningID;
                    return IconType.RaidedOrInvaded;
                }

                if (GridCell.ShowDisabledWarning)
                {
                    iconTypeID = DisabledWarningID;
                    return IconType.Exclamation;
                }

                if (GridCell.IsHuntingPreyType)
                {
                    IconType iconType = IconType.None;
                    switch (GridCell.CellType)
                    {
                        case GridCellType.HuntingBears:
                            iconType = IconType.HuntingBearsLoc;
                            break;

                        case GridCellType.HuntingBoars:
                            iconType = IconType.HuntingBoarsLoc;
                            break;

                        case GridCellType.HuntingWolves:
                            iconType = IconType.HuntingWolvesLoc;
                            break;
                    }

                    // For hunting cells, the enum's own name serves as the icon type ID.
                    iconTypeID = iconType.ToString();
                    return iconType;
                }

                if (GridCell.ShowIdle)
                {
                    iconTypeID = IdleWarningID;
                    return IconType.Inactive;
                }

                if (GridCell.ShowWorkersWarning)
                {
                    iconTypeID = WorkerWarningID;
                    return IconType.NoWorker;
                }
            }

            iconTypeID = string.Empty;
            return IconType.None;
        }
    }
}
