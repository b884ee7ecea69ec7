namespace KingdomsClient {
    using KingdomsRealm;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Owns all pickups on the map keyed by cell, and turns finished animations into pickup or
    /// military orders for the realm state.
    /// </summary>
    public class ClientGridCellPickups {
        private readonly Dictionary<GridCell, ClientGridCellPickup> m_pickupCellPairs = new Dictionary<GridCell, ClientGridCellPickup>();
        /// <summary>
        /// Cells picked up by a unit; their pickups end in a military order instead of a normal
        /// pickup order.
        /// </summary>
        private readonly Dictionary<GridCell, UnitType> m_cellUnitType = new Dictionary<GridCell, UnitType>();

        private readonly UIManager m_uiManager;
        private readonly ClientRealmState m_realmState;

        public ClientGridCellPickups(ClientRealmState realmState, UIManager uiManager) {
            m_uiManager = uiManager;
            m_realmState = realmState;
        }

        /// <summary>
        /// Determines if the pickups at the given cell is already animating (e.g. already picked up)
        /// </summary>
        public bool IsPickupAnimating(ClientGridCell cell) {
            return m_pickupCellPairs.ContainsKey(cell) && m_pickupCellPairs[cell].IsAnimating;
        }

        /// <summary>
        /// Attempts to pickups the given area, if a pickups exist there.
        /// </summary>
        public int TryTakePickups(GridCell cell, GridCell targetCollector = null) {
            if (m_pickupCellPairs.ContainsKey(cell) && !m_pickupCellPairs[cell].IsAnimating) {
                if (targetCollector != null) {
                    // A castle may also collect from a non-base town cell it owns, even when the
                    // pickup is associated with another cell.
                    var isTownCollectingCastlePickup = targetCollector.IsCastle
                        && cell.IsNonBaseTown
                        && cell.TownCastleCell == targetCollector;
                    if (!isTownCollectingCastlePickup && m_pickupCellPairs[cell].AssociatedCell != targetCollector) {
                        return 0; // pickups can only be collected by their base
                    }
                }
                m_pickupCellPairs[cell].OnPickedUp(targetCollector);
                // Returns the number of icon slots as the amount collected; 0 means nothing was
                // taken.
                return m_pickupCellPairs[cell].IconCount;
            }

            return 0;
        }

        public void OnPickedUp(ClientGridCell cell, UnitType unit) {
            if (m_pickupCellPairs.ContainsKey(cell) && !m_pickupCellPairs[cell].IsAnimating) {
                m_pickupCellPairs[cell].OnPickedUp();
            }
            // Recorded even when no pickup is present or it is already animating, so the military
            // order is issued whenever that cell's pickup finishes.
            m_cellUnitType[cell] = unit;
        }

        /// <summary>
        /// Determines if the player can see a pickup on the given cell
        /// </summary>
        public bool Contains(ClientGridCell cell, bool includeAnimating = false) {
            return m_pickupCellPairs.ContainsKey(cell) && (includeAnimating || m_pickupCellPairs[cell].HasActiveIcons);
        }

        /// <summary>
        /// Sets the pickup visibility state directly, bypassing the game update.
        /// Does not check if there are existing icons or not.
        /// </summary>
        public void Show(ClientGridCell cell, bool value) {
            // Throws if the cell has no pickup.
            m_pickupCellPairs[cell].Show(value);
        }

        /// <summary>
        /// Returns the resource type at the given cell, or ResourceType.Count if there is no pickup there.
        /// </summary>
        public ResourceType PickupResourceType(GridCell cell) {
            return m_pickupCellPairs.ContainsKey(cell) ? m_pickupCellPairs[cell].ResourceType : ResourceType.Count;
        }

        /// <summary>
        /// Determines if the given cell has an active pickup attached to it.
        /// </summary>
        public bool HasActivePickups(ClientGridCell cell) {
            return m_pickupCellPairs.ContainsKey(cell) && m_pickupCellPairs[cell].HasActiveIcons;
        }

        /// <summary>
        /// Removes the pickup at the given cell *next update tick*
        /// </summary>
        public void RemovePickup(ClientGridCell cell) {
            // Only one cell is queued; a second call before the next update replaces the first.
            m_removeCell = cell;
        }
        private ClientGridCell m_removeCell;

        /// <summary>
        /// Update called once per frame to ensure we remove any destroyed tiles
        /// </summary>
        public void Update() {
            if (m_removeCell != null) {
                // Skipped if the queued cell's pickup was removed in the meantime.
                if (m_pickupCellPairs.ContainsKey(m_removeCell)) {
                    m_pickupCellPairs[m_removeCell].StartAnimation();
                }
                m_removeCell = null;
            }

            var toRemove = new List<ClientGridCellPickup>();
            foreach (var kvp in m_pickupCellPairs) {
                if (kvp.Value.Update()) {
                    toRemove.Add(kvp.Value);
                }
            }

            // Collect together the pickups that need removing, and execute the
            // remove in a second loop to avoid a concurrent modification exception
            var cellsPicked = new List<GridCell>();
            foreach (var pkg in toRemove) {
                m_pickupCellPairs.Remove(pkg.GridCell);
                if (m_cellUnitType.ContainsKey(pkg.GridCell)) {
                    var unitType = m_cellUnitType[pkg.GridCell];
                    m_cellUnitType.Remove(pkg.GridCell);
                    m_realmState.IssueMilitaryPickupOrder(pkg.GridCell, unitType);
                } else {
                    cellsPicked.Add(pkg.GridCell);

                    var pickupCell = pkg.GridCell;
                    int totalWorkerPickups = pkg.ResourceTypeCount(ResourceType.Worker) + pkg.ResourceTypeCount(ResourceType.SkilledWorker);
                    // Falls back from the package's castle to the town's castle, then to the
                    // closest base within town range, to find where workers would go.
                    GridCell castle = pkg.AssociatedCell != null && pkg.AssociatedCell.IsCastle ? pkg.AssociatedCell : null;
                    if (castle == null) {
                        if (pickupCell.TownCastleCell != null) {
                            castle = pickupCell.TownCastleCell;
                        } else {
                            var baseCell = pickupCell.FindClosestCellType(GridCellType.Base);
                            if (baseCell != null && baseCell.DistanceTo(pickupCell) <= baseCell.MaxTownRange) {
                                castle = baseCell;
                            }
                        }
                    }
                    if (totalWorkerPickups > 0) {
                        if (castle != null) {
                            // Warns when the new workers would exceed the castle's free slots; the
                            // pickup is still ordered.
                            if (totalWorkerPickups + castle.WorkersAssigned + castle.SkilledWorkersAssigned >
                                castle.MaxTownWorkers) {
                                m_realmState.ShowMessage(castle.Tier <= 1
                                    ? LocalizedStringID.Base_Message_NotEnoughWorkerSlots
                                    : LocalizedStringID.Town_Message_NotEnoughWorkerSlots);
                            }
                        } else {
                            m_realmState.ShowMessage(LocalizedStringID.Worker_Message_DisconnectedCollection);
                        }
                    }
                }

                // Icons are removed only after the order data has been read from the pickup.
                pkg.Destroy();
            }
            if (cellsPicked.Count > 0) {
                // All normal pickups finished this frame are sent in one order.
                m_realmState.IssuePickupOrder(cellsPicked);
            }
        }

        /// <summary>
        /// Called by the Command when loading a game
        /// </summary>
        public void Deserialize(TextReader reader) {
            // Snapshot of pickups before loading so rebuilt ones can inherit animation progress.
            var prevPickups = new Dictionary<GridCell, ClientGridCellPickup>(m_pickupCellPairs);
            var pickupCount = int.Parse(reader.ReadWord());
            for (int i = 0; i < pickupCount; i++) {
                var colCell = int.Parse(reader.ReadWord());
                var rowCell = int.Parse(reader.ReadWord());
                // Cells that do not resolve to client cells are skipped after their remaining
                // package words are read, so the reader stays in step.
                var cell = m_realmState.HexGrid.GetCell(colCell, rowCell) as ClientGridCell;

                var numPackages = int.Parse(reader.ReadWord());
                var resourcePackages = new List<ResourcePackage>();
                for (int j = 0; j < numPackages; j++) {
                    var type = (ResourceType)System.Enum.Parse(typeof(ResourceType), reader.ReadWord());
                    // A Count entry marks an empty package and carries no further fields.
                    if (type != ResourceType.Count) {
                        var unitCount = int.Parse(reader.ReadWord());
                        var associatedCol = int.Parse(reader.ReadWord());
                        var associatedRow = int.Parse(reader.ReadWord());
                        GridCell associatedCell = null;
                        // A column of 0 or less means no associated cell.
                        if (associatedCol > 0) {
                            associatedCell = m_realmState.HexGrid.GetCell(associatedCol, associatedRow);
                        }
                        var cellType = (GridCellType)System.Enum.Parse(typeof(GridCellType), reader.ReadWord());
                        resourcePackages.Add(new ResourcePackage(cellType, type, unitCount, associatedCell));

                        if (cellType == GridCellType.Tomb && cell != null) {
                            SoundEngine.TriggerOneShotSound("realm_ambience_oneshot_tomb_positive", cell.Position);
                        }
                    }
                }
                if (cell == null) {
                    continue;
                }
                if (resourcePackages.Count > 0) {
                    var prevPickup = prevPickups.ContainsKey(cell) ? prevPickups[cell] : null;
                    // The replaced pickup's icons are not destroyed here.
                    var pickup = new ClientGridCellPickup(m_uiManager, cell, resourcePackages, prevPickup);
                    if (!m_pickupCellPairs.ContainsKey(cell)) {
                        m_pickupCellPairs.Add(cell, pickup);
                    } else {
                        m_pickupCellPairs[cell] = pickup;
                    }
                } else {
                    // remove pickups
                    if (m_pickupCellPairs.ContainsKey(cell)) {
                        m_pickupCellPairs[cell].Destroy();
                        m_pickupCellPairs.Remove(cell);
                    }
                }
            }
        }
    }
}
