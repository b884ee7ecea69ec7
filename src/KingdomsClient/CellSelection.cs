/*
 * Wraps one grid cell as an item for the selection UI and derives its drawing scale, world
 * position, localized name and optional detail panels from the cell's flags and the realm state
 * handed to the base class. Name and ProgressDetails each test a fixed, ordered chain of
 * conditions, and the first match wins, so reordering branches changes what the player sees.
 * ProgressDetails first picks the cell whose activity is shown, which is the invader's cell when
 * this cell carries an invader lock. It then fetches the matching cell action from the realm
 * state, stores it in ProgressAction and wraps its timer with a timer type, or returns null when
 * no bar should show. Workforce details exist only for castles, and worker-requirement details
 * only for unruined town vendors.
 */
using System;
using UnityEngine;
using KingdomsClient;
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// Selection entry backed by a single ClientGridCell; m_realmState, used throughout, comes from
    /// the SelectionItem base built in the constructor.
    /// </summary>
    public class CellSelection : SelectionItem
    {
        /// <summary>
        /// The wrapped cell, fixed for the life of the selection; every property reads its live
        /// flags on each access rather than caching them.
        /// </summary>
        private readonly ClientGridCell m_cell;

        /// <summary>
        /// The realm state goes to the base class, which is where m_realmState used by Name and
        /// ProgressDetails is held.
        /// </summary>
        public CellSelection(ClientGridCell cell, ClientRealmState realmState) : base(realmState)
        {
            m_cell = cell;
        }

        /// <summary>
        /// Castles get a selection marker 1.5 times larger than any other cell, which stays at 1.
        /// </summary>
        public override float Scale
        {
            get
            {
                return (!m_cell.IsCastle ? 1f : 1.5f);
            }
        }

        public override ClientGridCell Cell
        {
            get
            {
                return m_cell;
            }
        }

        /// <summary>
        /// Castle cells move the selection point 5.4 units down from the cell position; all other
        /// cells use the position unchanged.
        /// </summary>
        public override Vector3 Position
        {
            get
            {
                return m_cell.Position + Vector3.down * ((!m_cell.IsCastle ? 0f : 5.4f));
            }
        }

        public override string Name
        {
            get
            {
                // Each branch below sets exactly one string ID, and the single lookup at the end
                // turns it into text, so a new case needs only another branch in the right place
                // in the order.
                LocalizedStringID localizedStringID;
                // Water takes priority over every other naming rule, but only on clear or
                // hidden-fish cells that actually hold water.
                if ((Cell.IsClearType || Cell.IsHiddenFish) && Cell.HasWater)
                {
                    // A water source keeps its own name in every season, so it is checked before
                    // the winter freeze.
                    if (Cell.IsWaterSource)
                    {
                        localizedStringID = LocalizedStringID.Water_Source_Name;
                    }
                    else if (m_realmState.Season == SeasonType.Winter && !Cell.IsConnectedToSea)
                    {
                        localizedStringID = (!Cell.IsDeepWater ? LocalizedStringID.FrozenWater_Name : LocalizedStringID.FrozenDeepWater_Name);
                    }
                    else
                    {
                        localizedStringID = (!Cell.IsDeepWater ? LocalizedStringID.Water_Name : LocalizedStringID.DeepWater_Name);
                    }
                }
                else if (Cell.IsFish && m_realmState.Season == SeasonType.Winter)
                {
                    localizedStringID = LocalizedStringID.FishingShed_Name;
                }
                else if (Cell.IsNonBaseTown && Cell.Structure.TownBuilding != null && Cell.IsRuined)
                {
                    localizedStringID = LocalizedStringID.Ruins_Name;
                }
                else if (Cell.IsIncompleteEnemyTower)
                {
                    localizedStringID = LocalizedStringID.IncompleteWatchtower_Name;
                }
                else if (Cell.IsDam && Cell.IsRuined)
                {
                    localizedStringID = LocalizedStringID.BurstDam_Name;
                }
                else if ((Cell.CellType == GridCellType.Barren || Cell.CellType == GridCellType.Riverbed) && Cell.IsWetted)
                {
                    localizedStringID = LocalizedStringID.Wetlands_Name;
                }
                else if ((Cell.CellType == GridCellType.Barren || Cell.CellType == GridCellType.Riverbed) && Cell.IsIrrigated)
                {
                    localizedStringID = LocalizedStringID.FertileDirt_Name;
                }
                else if ((!Cell.IsGrass ? true : !Cell.IsIrrigated))
                {
                    localizedStringID = ClientGridCell.GetLocalizedNameID(Cell);
                }
                else
                {
                    localizedStringID = LocalizedStringID.FertileGrass_Name;
                }
                // One localization lookup serves every branch, so all names shown follow the
                // current language setting.
                return m_realmState.UIManager.LanguageManager.GetLocalizedString(localizedStringID);
            }
        }

        public override SelectionItemWorkForceDetails WorkForceDetails
        {
            get
            {
                // Only castles report a workforce, built from the castle's unskilled and skilled
                // worker pools; all other cells return null so no workforce panel appears.
                if (Cell.IsCastle)
                {
                    TownCastleState castle = Cell.Structure.TownCastle;
                    return new SelectionItemWorkForceDetails(castle.WorkerPool, castle.SkilledWorkerPool);

                }
                else
                    return null;
            }
        }

        public override SelectionItemWorkerRequirementDetails WorkerRequirementDetails
        {
            get
            {
                // A ruined vendor has no worker requirement to show, so only intact town vendors
                // get the panel.
                if (Cell.IsTownVendor && !Cell.IsRuined)
                {
                    return new SelectionItemWorkerRequirementDetails(Cell, m_realmState);
                }
                else
                    return null;
            }
        }

        public override SelectionItemProgressDetails ProgressDetails
        {
            get
            {
                // When an invader lock is set, the progress shown belongs to the invader's cell,
                // looked up in the hex grid by casting Invader to a cell index.
                bool hasInvaderLock = Cell.HasInvaderLock;
                GridCell targetCell = (hasInvaderLock ? Cell.HexGrid.GetCell((uint)Cell.Invader) : Cell);
                // If the invader's cell cannot be found, the selected cell is used instead, so the
                // checks below never run on a null cell.
                if (targetCell == null)
                {
                    targetCell = Cell;
                }
                // The out value from the upgrade check is read again further down, where it
                // decides whether an upgrade bar appears.
                bool upgradeActive;
                // With no invader lock and no ruin, demolition, clearing or upgrade under way,
                // some cells must show nothing, which the inner check decides.
                if (!hasInvaderLock && !targetCell.IsBeingRuined && !targetCell.IsBeingDemolished && !targetCell.IsBeingCleared && !targetCell.IsBeingUpgraded(out upgradeActive))
                {
                    // A cell with pending pickups, or the realm's active crafting cell while it is
                    // not crafting, shows no progress bar at all.
                    if (targetCell.HasActivePickups || (m_realmState.ActiveCraftingCell == Cell && !targetCell.IsCrafting))
                    {
                        return null;
                    }
                }
                // Buying livestock is checked first; sheep versus cattle chooses both the action
                // type and the timer type, and this branch passes the timer's seconds, initial
                // seconds and pause flag one by one instead of the timer object.
                if (targetCell.IsBuyingGrazer)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, (!targetCell.IsBuyingSheep ? CellActionType.BuyingCattle : CellActionType.BuyingSheep));
                    GameTimerType grazerTimerType = (!targetCell.IsBuyingSheep ? GameTimerType.BuyingCattle : GameTimerType.BuyingSheep);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer.Seconds, ProgressAction.EventTimer.InitialSeconds, ProgressAction.EventTimer.IsPaused, grazerTimerType, ProgressAction);
                }
                // A raider camp shows a raid timer when a castle is selected and a demolish timer
                // otherwise.
                if (targetCell.CellType == GridCellType.RaiderCamp)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, (Cell.IsCastle ? CellActionType.Raiding : CellActionType.Demolish));
                    // Details are returned only when the camp was reached through the invader
                    // lock; selecting the camp cell itself returns null.
                    return (targetCell != Cell ? new SelectionItemProgressDetails(ProgressAction.EventTimer, (Cell.IsCastle ? GameTimerType.Raiding : GameTimerType.RaiderCampDestroying), false, ProgressAction) : null);
                }
                // Invader camps always show the looting timer for the looting action on that cell.
                if (targetCell.CellType == GridCellType.InvaderCamp)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Looting);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Looting, false, ProgressAction);
                }
                // From here on each matching branch returns, so a cell with several activities
                // shows only the first one in this order, for example constructing ahead of
                // upgrading.
                if (targetCell.IsBeingTracked)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Tracking);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Tracking, false, ProgressAction);
                }
                if (targetCell.CellType == GridCellType.Lowering)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Construct);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Lowering, false, ProgressAction);
                }
                if (targetCell.CellType == GridCellType.Raising)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Construct);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Raising, false, ProgressAction);
                }
                // Natural resources and hunting prey being extracted return here, before the
                // general dig and extract branch below, and they carry the action's Rushed flag.
                if ((targetCell.IsNaturalResource || targetCell.IsHuntingPreyType) && targetCell.IsBeingExtracted)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Extracting);
                    GameTimerType extractTimerType = GameTimerType.None;
                    // The timer type follows the cell type; a cell type not listed leaves the
                    // timer type as None while the bar is still returned.
                    switch (targetCell.CellType)
                    {
                        case GridCellType.NaturalFood:
                            {
                                extractTimerType = GameTimerType.ExtractingNaturalFood;
                                break;
                            }
                        case GridCellType.NaturalStone:
                            {
                                extractTimerType = GameTimerType.ExtractingNaturalStone;
                                break;
                            }
                        case GridCellType.NaturalWood:
                            {
                                extractTimerType = GameTimerType.ExtractingNaturalWood;
                                break;
                            }
                        case GridCellType.NaturalSilver:
                            {
                                extractTimerType = GameTimerType.ExtractingNaturalSilver;
                                break;
                            }
                        case GridCellType.HuntingBoars:
                            {
                                extractTimerType = GameTimerType.HuntingBoars;
                                break;
                            }
                        case GridCellType.HuntingBears:
                            {
                                extractTimerType = GameTimerType.HuntingBears;
                                break;
                            }
                        case GridCellType.HuntingWolves:
                            {
                                extractTimerType = GameTimerType.HuntingWolves;
                                break;
                            }
                    }
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, extractTimerType, ProgressAction.Rushed, ProgressAction);
                }
                if (targetCell.IsBeingConstructed)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Construct);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Constructing, false, ProgressAction);
                }
                // An upgrade shows only when the out flag from the check reports it as active; a
                // pending but inactive upgrade falls through to the later checks.
                if (targetCell.IsBeingUpgraded(out upgradeActive) && upgradeActive)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Upgrading);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Upgrading, false, ProgressAction);
                }
                if (targetCell.IsBeingDemolished)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Demolish);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Demolishing, false, ProgressAction);
                }
                if (targetCell.IsCreatingWorker)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.CreatingWorker);
                    GameTimerType workerTimerType = GameTimerType.None;
                    // The worker timer type follows the dwelling tier: slums, houses or mansions.
                    // Any other type keeps None.
                    switch (targetCell.CellType)
                    {
                        case GridCellType.Slums:
                            {
                                workerTimerType = GameTimerType.SlumProducingWorker;
                                break;
                            }
                        case GridCellType.Houses:
                            {
                                workerTimerType = GameTimerType.HouseProducingWorker;
                                break;
                            }
                        case GridCellType.Mansions:
                            {
                                workerTimerType = GameTimerType.MansionProducingWorker;
                                break;
                            }
                    }
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, workerTimerType, false, ProgressAction);
                }
                if (targetCell.IsBeingCleared)
                {
                    // The timer type is BreakingIce whenever a BreakingIce action exists, while
                    // the action shown prefers Clearing and uses BreakingIce only when no Clearing
                    // action is found.
                    bool breakingIce = (m_realmState.GetCellAction(targetCell, CellActionType.BreakingIce) != null);
                    ProgressAction = (m_realmState.GetCellAction(targetCell, CellActionType.Clearing) ?? m_realmState.GetCellAction(targetCell, CellActionType.BreakingIce));
                    GameTimerType clearTimerType = (breakingIce ? GameTimerType.BreakingIce : GameTimerType.Clearing);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, clearTimerType, false, ProgressAction);
                }
                if (targetCell.IsBeingRuined)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Ruin);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Ruining, false, ProgressAction);
                }
                if (targetCell.IsBeingDoused)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Douse);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.BeingExtinguished, false, ProgressAction);
                }
                if (targetCell.IsBeingBurnt)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Burning);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Burning, false, ProgressAction);
                }
                if (targetCell.IsBeingDecayed)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Decay);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.CropDecaying, false, ProgressAction);
                }
                // A church without a pledging action does not return here and falls through to the
                // later checks.
                if (targetCell.CellType == GridCellType.Church)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Pledging);
                    if (ProgressAction != null)
                    {
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.ChurchPledging, false, ProgressAction);
                    }
                }
                // A crop being collected shows the harvest timer only while the collecting action
                // is active. A growing crop below its top rank shows growth. Any other crop falls
                // through to the later checks.
                if (targetCell.IsCropType)
                {
                    if (targetCell.IsBeingCollected)
                    {
                        if (m_realmState.CellHasActiveAction(targetCell, CellActionType.Collecting))
                        {
                            ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Collecting);
                            return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.CropBeingHarvested, ProgressAction.Rushed, ProgressAction);
                        }
                    }
                    else if (targetCell.IsProducing && targetCell.ProductionRank < targetCell.MaxProductionRank)
                    {
                        ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Producing);
                        float cropInitialSeconds;
                        float cropSeconds;
                        // The rank helper turns the current rank, the maximum rank and the timer's
                        // remaining and initial seconds into the pair shown on the bar; when it
                        // returns false the crop falls through to the later checks.
                        if (TimeHelpers.CalculateRankBasedTimeDetails(targetCell.ProductionRank, targetCell.MaxProductionRank, ProgressAction.EventTimer.Seconds, ProgressAction.EventTimer.InitialSeconds, out cropInitialSeconds, out cropSeconds))
                        {
                            // A paused growth timer gets its own paused timer type so the UI can
                            // show the pause.
                            GameTimerType cropTimerType = (ProgressAction.EventTimer.IsPaused ? GameTimerType.CropGrowingPaused : GameTimerType.CropGrowing);
                            return new SelectionItemProgressDetails(cropSeconds, cropInitialSeconds, ProgressAction.EventTimer.IsPaused, cropTimerType, ProgressAction);
                        }
                    }
                }
                if (targetCell.IsBeingFished)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Extracting);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.FishBeingFished, ProgressAction.Rushed, ProgressAction);
                }
                // Because natural resources and prey being extracted already returned above, this
                // branch mainly serves digs and other extractions, for example mines.
                if (targetCell.IsBeingDug || targetCell.IsBeingExtracted)
                {
                    GameTimerType digTimerType = GameTimerType.Digging;
                    // Tombs always show tomb exploration; other cells take a timer type from their
                    // extractable resource, and a resource not listed keeps Digging.
                    if (!targetCell.IsTomb)
                    {
                        switch (targetCell.ExtractableResource)
                        {
                            case ResourceType.Gold:
                                {
                                    digTimerType = GameTimerType.ExtractingGold;
                                    break;
                                }
                            case ResourceType.Silver:
                                {
                                    // Silver and stone are split by whether the cell is a natural
                                    // resource or a built extraction site.
                                    digTimerType = (!targetCell.IsNaturalResource ? GameTimerType.ExtractingSilver : GameTimerType.ExtractingNaturalSilver);
                                    break;
                                }
                            case ResourceType.Food:
                                {
                                    digTimerType = GameTimerType.ExtractingNaturalFood;
                                    break;
                                }
                            case ResourceType.Wood:
                                {
                                    digTimerType = GameTimerType.ExtractingNaturalWood;
                                    break;
                                }
                            case ResourceType.Stone:
                                {
                                    digTimerType = (!targetCell.IsNaturalResource ? GameTimerType.ExtractingStone : GameTimerType.ExtractingNaturalStone);
                                    break;
                                }
                            case ResourceType.CraftingMaterial:
                                {
                                    digTimerType = GameTimerType.ExtractingCraftingMaterial;
                                    break;
                                }
                        }
                    }
                    else
                    {
                        digTimerType = GameTimerType.ExploringTomb;
                    }
                    // When both flags are set, the Digging action is preferred over the Extracting
                    // action.
                    if (targetCell.IsBeingDug)
                    {
                        ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Digging);
                    }
                    else if (targetCell.IsBeingExtracted)
                    {
                        ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Extracting);
                    }
                    // Unlike the other branches, a missing action here returns null instead of
                    // failing when the timer is read.
                    if (ProgressAction == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, digTimerType, (ProgressAction != null ? ProgressAction.Rushed : false), ProgressAction);
                    }
                }
                if (targetCell.IsProspecting)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Prospecting);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Prospecting, ProgressAction.Rushed, ProgressAction);
                }
                // A tree being felled shows the felling timer; otherwise the tree's growth timer
                // from the realm state is converted by rank, and a missing timer or a false result
                // from the helper falls through to the later checks.
                if (targetCell.IsTreeType)
                {
                    if (m_realmState.CellHasActiveAction(targetCell, CellActionType.Collecting))
                    {
                        ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Collecting);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.TreesBeingFelled, ProgressAction.Rushed, ProgressAction);
                    }
                    EventTimer treeTimer = m_realmState.GetTreeTimer(targetCell);
                    float treeInitialSeconds;
                    float treeSeconds;
                    if ((treeTimer == null ? false : TimeHelpers.CalculateRankBasedTimeDetails(targetCell.ProductionRank, targetCell.MaxProductionRank, treeTimer.Seconds, treeTimer.InitialSeconds, out treeInitialSeconds, out treeSeconds)))
                    {
                        GameTimerType treeTimerType;
                        // Deciduous forest has its own growing timer types; any other tree cell
                        // uses the conifer ones.
                        if (targetCell.CellType == GridCellType.DecidForest)
                        {
                            treeTimerType = (treeTimer.IsPaused ? GameTimerType.DecidTreesGrowingPaused : GameTimerType.DecidTreesGrowing);
                        }
                        else
                        {
                            treeTimerType = (treeTimer.IsPaused ? GameTimerType.ConifTreesGrowingPaused : GameTimerType.ConifTreesGrowing);
                        }
                        return new SelectionItemProgressDetails(treeSeconds, treeInitialSeconds, treeTimer.IsPaused, treeTimerType, ProgressAction);
                    }
                }
                if (targetCell.IsBlacksmith)
                {
                    // Crafting is checked only when a crafting manager exists and reports this
                    // cell as crafting; otherwise an active producing action shows as smithing.
                    if ((m_realmState.ClientCraftingManager == null ? false : m_realmState.ClientCraftingManager.IsCellCurrentlyCrafting(targetCell)))
                    {
                        ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Crafting);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.CraftingItem, false, ProgressAction);
                    }
                    else if (m_realmState.CellHasActiveAction(targetCell, CellActionType.Producing))
                    {
                        ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Producing);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Smithing, false, ProgressAction);
                    }
                }
                // A tavern shows its timer only while a producing action is active; otherwise it
                // falls through to the later checks.
                if ((targetCell.IsTavern ? m_realmState.CellHasActiveAction(targetCell, CellActionType.Producing) : false))
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Producing);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Taverning, false, ProgressAction);
                }
                // Cattle and sheep farms show nothing beyond the livestock purchase handled at the
                // top.
                if (targetCell.IsCattleFarm || targetCell.IsSheepFarm)
                {
                    return null;
                }
                // Farms and woodcutters show propagation only outside winter and only when the
                // structure has at least one cell to spread to; otherwise they return null.
                if (targetCell.IsFarm || targetCell.IsWoodCutter)
                {
                    bool isFarm = targetCell.IsFarm;
                    // The flag passed selects farm propagation cells for farms and woodcutter ones
                    // otherwise.
                    if ((targetCell.Structure.GetPropagationCellsAndDistances(isFarm).Count <= 0 ? true : m_realmState.Season == SeasonType.Winter))
                    {
                        return null;
                    }
                    else
                    {
                        ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.Propagate);
                        GameTimerType propagateTimerType = (!targetCell.IsFarm ? GameTimerType.WoodCutterPropagating : GameTimerType.FarmPropagating);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, propagateTimerType, false, ProgressAction);
                    }
                }
                if (targetCell.IsFillingDam)
                {
                    ProgressAction = m_realmState.GetCellAction(targetCell, CellActionType.FillDam);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.FillingDam, false, ProgressAction);
                }
                // Every cell that reaches this point depends on the grass regrowth timer, and a
                // null timer means no bar.
                EventTimer regrowthTimer = m_realmState.GrassRankRegrowthTimer(targetCell);
                if (regrowthTimer == null)
                {
                    return null;
                }
                if (targetCell.IsGrass || targetCell.IsStumpsType)
                {
                    // The time to grow one grass rank serves as the initial seconds for stumps and
                    // as the per-rank time for grass.
                    float growthTime = m_realmState.GrassRankGrowthTime(targetCell, 1);
                    if (targetCell.IsStumpsType)
                    {
                        GameTimerType stumpsTimerType = (regrowthTimer.IsPaused ? GameTimerType.StumpsRegrowingPaused : GameTimerType.StumpsRegrowing);
                        // Stumps show the raw regrowth countdown against the one-rank growth time,
                        // without any rank conversion.
                        return new SelectionItemProgressDetails(regrowthTimer.Seconds, growthTime, regrowthTimer.IsPaused, stumpsTimerType, ProgressAction);
                    }
                    float grassInitialSeconds;
                    float grassSeconds;
                    // Grass levels are shifted down by one to ranks, for example with 4 grass
                    // levels a grass level of 2 becomes rank 1 of a maximum rank 3; here the
                    // helper's result is not checked, and its out values are used as they are.
                    TimeHelpers.CalculateRankBasedTimeDetails((targetCell.GrassLevel - 1), (ClientRealm.GrassSettings.NumGrassLevels - 1), regrowthTimer.Seconds, growthTime, out grassInitialSeconds, out grassSeconds);
                    GameTimerType grassTimerType = (regrowthTimer.IsPaused ? GameTimerType.GrassGrowingPaused : GameTimerType.GrassGrowing);
                    return new SelectionItemProgressDetails(grassSeconds, grassInitialSeconds, regrowthTimer.IsPaused, grassTimerType, ProgressAction);
                }
                // Any other cell with a regrowth timer shows generic regrowing, with a paused
                // variant when the timer is paused.
                return new SelectionItemProgressDetails(regrowthTimer, (regrowthTimer.IsPaused ? GameTimerType.RegrowingPaused : GameTimerType.Regrowing), false, ProgressAction);
            }
        }
    }
}
