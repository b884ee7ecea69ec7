/*
 * Shows a cell's resource pickups as a row of icons, then animates them bursting and flying to a
 * destination once collected. The constructor lays out one icon per unit across all packages in a
 * shallow arc. OnPickedUp or StartAnimation stamps the start time, and Update, called each frame,
 * drives the flash and the movement until it reports completion. ClientGridCellPickups keeps one
 * instance per cell; when Update returns true it removes the instance and calls Destroy to take
 * the icons off the UI. A Treasure package instead opens a reward panel from OnPickedUp without
 * starting the animation.
 */
namespace KingdomsClient {
    using KingdomsRealm;
    using System.Collections.Generic;
    using UnityEngine;

    public class ClientGridCellPickup {
        /// <summary>
        /// Length of the whole animation in seconds of Time.time; Update divides elapsed time by
        /// it, so 0.5 s in gives anim 0.5.
        /// </summary>
        private const float AnimTime = 1.0f;

        private readonly UIManager m_uiManager;
        private readonly List<ResourcePackage> m_resourcePackages;
        /// <summary>
        /// Each package maps to an array sized to the unit total of the whole pickup and indexed by
        /// the global pickupIndex. Only that package's own slots are filled and the rest stay null,
        /// which is why every loop over these arrays skips nulls. Example: packages of 2 and 3
        /// units give two 5-slot arrays, the first filled at 0–1 and the second at 2–4.
        /// </summary>
        private readonly Dictionary<ResourcePackage, GridCellIcon[]> m_packageIconsPairs;

        /// <summary>
        /// Holds the Time.time at which the animation began, or 0 while idle; IsAnimating and
        /// Update both test it against 0, and Update resets it to 0 on finishing.
        /// </summary>
        private float m_animTimeStart;

        /// <summary>
        /// When OnPickedUp sets this, every icon flies straight to this cell's centre instead of to
        /// a resource bar.
        /// </summary>
        private GridCell m_targetCollector;

        /// <summary>
        /// previous, when given, passes on its animation start time, so a rebuilt pickup carries on
        /// an animation already running instead of coming back idle.
        /// </summary>
        public ClientGridCellPickup(UIManager uiManager, ClientGridCell gridCell, List<ResourcePackage> resourcePackages, ClientGridCellPickup previous = null) {
            m_packageIconsPairs = new Dictionary<ResourcePackage, GridCellIcon[]>();
            GridCell = gridCell;
            m_uiManager = uiManager;
            m_resourcePackages = resourcePackages;

            // The first pass totals units over all packages, so spacing, arc and array sizes cover
            // the whole row before any icon is placed.
            int numUnitsTotal = 0;
            foreach (var resourcePackage in m_resourcePackages) {
                numUnitsTotal += this.GetUnitsCount(resourcePackage);
            }

            // Running count of units already placed, which gives each package's icons consecutive
            // global indices.
            int numUnitsParsed = 0;
            foreach (var resourcePackage in m_resourcePackages) {
                var numUnits = this.GetUnitsCount(resourcePackage);
                var spriteName = this.GetSpriteName(resourcePackage);

                // Pickup animation will position icons along the same x-axis, affected by space to not overlap
                var size = uiManager.GridCellIconDimensions.x;
                // Spacing is half an icon width, shrunk so the row's total spread stays within
                // about one and a half widths. With width 100 and 4 units, min(50, 37.5) = 37.5,
                // and the origin -56.25 centres the row at -56.25, -18.75, 18.75, 56.25.
                var xSpacing = Mathf.Min(size * 0.5f, size * 1.5f / numUnitsTotal);
                var origin = new Vector2(-xSpacing * (numUnitsTotal - 1) * 0.5f, 0f);

                // Keeps one array per package object, so a package listed twice reuses its array
                // and fills later slots.
                if (!m_packageIconsPairs.ContainsKey(resourcePackage)) {
                    m_packageIconsPairs.Add(resourcePackage, new GridCellIcon[numUnitsTotal]);
                }

                for (int i = 0; i < numUnits; i++) {
                    int pickupIndex = numUnitsParsed + i;

                    Vector2 offset = origin + Vector2.right * xSpacing * pickupIndex;
                    // The angle runs from 0 to π across the row, so y is 0 at both ends and dips
                    // by up to half an icon height in the middle; with 4 units the inner two sit
                    // about 0.43 of the height down. A single unit gets angle 0, which avoids
                    // dividing by zero.
                    float angle = numUnitsTotal > 1 ? Mathf.Lerp(0.0f, Mathf.PI, pickupIndex / (float)(numUnitsTotal - 1)) : 0f;
                    offset.y = -uiManager.GridCellIconDimensions.y * Mathf.Sin(angle) * 0.5f;

                    var gridCellIcon = m_uiManager.ShowGridCellIcon(gridCell, offset, "Pickup" + pickupIndex, spriteName, Color.white, Vector3.one, true, 0, true, true);
                    var spr = gridCellIcon.GameObject.GetComponent<UISprite>();
                    if (spr != null) {
                        // Each pickup takes two depth values: 2i+101 for its own sprite and 2i+100
                        // for its inner Icon. So index 0 uses 100/101, index 1 uses 102/103, and
                        // later pickups draw over earlier ones.
                        spr.depth = pickupIndex * 2 + 101;
                    }
                    
                    var icon = gridCellIcon.GameObject.transform.FindIncludingInactive("Icon");
                    if (icon != null) {
                        var iconSpr = icon.GetComponent<UISprite>();
                        if (iconSpr != null) {
                            iconSpr.depth = pickupIndex * 2 + 100;
                        }
                    }

                    m_packageIconsPairs[resourcePackage][pickupIndex] = gridCellIcon;
                }

                numUnitsParsed += numUnits;
            }

            if (previous != null) {
                m_animTimeStart = previous.m_animTimeStart;
            }
        }

        /// <summary>
        /// Determines if the pickups is in the process of animating out and moving to its
        /// target destination.
        /// </summary>
        public bool IsAnimating {
            get { return m_animTimeStart > 0.0f; }
        }

        #region Updating

        /// <summary>
        /// Called when the pickup is acknowledged by the simulation.
        /// </summary>
        public void OnPickedUp(GridCell targetCollector = null) {
            // Only the first package with the Treasure flag is handled. It returns before the
            // start time, flash and sound below, so the pickup stays non-animating until
            // StartAnimation is called.
            m_targetCollector = targetCollector;
            foreach (var rp in m_resourcePackages) {
                // Chest reward specific
                if ((rp.Type & ResourceType.Treasure) > 0) {
                    foreach (var kvp in m_packageIconsPairs) {
                        var gridCellIcons = kvp.Value;
                        var visible = kvp.Key.Visible;
                        if (visible) {
                            // Only the first filled slot is read because a chest package counts
                            // as one unit; slots owned by other packages are null and skipped.
                            foreach (var gridCellIcon in gridCellIcons) {
                                if (gridCellIcon == null) {
                                    continue;
                                }
                                // Bright starts fully transparent here; Update later raises its
                                // alpha during the burst.
                                var fx = gridCellIcon.GameObject.transform.Find("Bright").gameObject;
                                fx.GetComponent<UISprite>().alpha = 0;
                                fx.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
                                fx.SetActive(true);
                                break;
                            }
                        }
                    }
                    int totalUnits;
                    // Login daily rewards take priority. Otherwise the celebration panel gets the
                    // package's type with the Treasure flag removed, named by its enum ToString,
                    // together with its unit count.
                    if (this.m_uiManager.ClientRealmState.ShouldShowLoginDailyRewards(out totalUnits)) {
                        this.m_uiManager.GamePanelManager.TryShowDailyRewardPanel(new DailyRewardPanelInitialiser(this.GridCell, totalUnits));
                    } else {
                        var resourceType = rp.Type & ~ResourceType.Treasure;
                        this.m_uiManager.GamePanelManager.TryShowCelebrationDailyRewardPanel(resourceType.ToString(), rp.UnitCount, this.GridCell);
                    }

                    return;
                }
            }

            // Repeat calls during a running animation are ignored, so the start time is not pushed
            // back.
            if (this.m_animTimeStart > 0.0f) {
                return; // already animating
            }
            m_animTimeStart = Time.time;

            foreach (var kvp in m_packageIconsPairs) {
                // Enumeration stops at the first Soldier package, so that package and any after it
                // get no flash.
                if (kvp.Key.Type == ResourceType.Soldier) {
                    break;
                }

                var gridCellIcons = kvp.Value;
                var visible = kvp.Key.Visible;
                if (visible) {
                    for (int i = 0; i < gridCellIcons.Length; i++) {
                        if (gridCellIcons[i] == null) {
                            continue;
                        }
                        var fx = gridCellIcons[i].GameObject.transform.Find("Bright").gameObject;
                        fx.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
                        fx.SetActive(true);
                    }
                }
            }
            SoundEngine.TriggerUISound("realm_ui_pickup_generic");
        }

        public void StartAnimation() {
            // Starts the animation without OnPickedUp's flash setup, its sound or its
            // already-running check, so a call mid-animation restarts from zero.
            // ClientGridCellPickups.Update calls it for cells queued by RemovePickup.
            m_animTimeStart = Time.time;
        }

        /// <summary>
        /// removed reflects only the last TryRemoveGridCellIcon call. Clearing the map afterwards
        /// leaves Update, Show and the counting members with nothing to iterate.
        /// </summary>
        public bool Destroy() {
            bool removed = false;
            foreach (var list in m_packageIconsPairs) {
                var gridCellIcons = list.Value;
                for (int i = 0; i < gridCellIcons.Length; i++) {
                    if (gridCellIcons[i] != null) {
                        m_uiManager.TryRemoveGridCellIcon(this.GridCell, gridCellIcons[i].ID, out removed);
                    }
                }
            }
            m_packageIconsPairs.Clear();
            return removed;
        }

        private int GetUnitsCount(ResourcePackage resourcePackage) {
            var key = resourcePackage.Type;
            // A package carrying the Treasure flag shows as one icon, whatever its UnitCount.
            if ((key & ResourceType.Treasure) > 0) {
                return 1;
            } else {
                return resourcePackage.UnitCount;
            }
        }

        private IconType GetSpriteName(ResourcePackage resourcePackage) {
            var key = resourcePackage.Type;
            if ((key & ResourceType.Treasure) > 0) {
                return IconType.Treasure;
            }
            return IconTypeInfo.GetIconType(key);
        }

        /// <summary>
        /// Method called every frame to update any pickups which are to flash, moving / colliding with other objects, etc.
        /// Returns true if the pickups is no longer required.
        /// </summary>
        public bool Update() {
            if (m_animTimeStart > 0.0f) {
                // anim is progress from 0 to 1 over AnimTime; 0.3 s elapsed gives 0.3.
                float anim = Mathf.Clamp01((Time.time - m_animTimeStart) / AnimTime);

                foreach (var kvp in m_packageIconsPairs) {
                    // A Soldier package forces completion: anim becomes 1, that package and all
                    // later ones are skipped, and the method returns true this frame. Packages
                    // enumerated before it have already been moved.
                    if (kvp.Key.Type == ResourceType.Soldier) {
                        anim = 1.0f;
                        break;
                    }

                    var gridCellIcons = kvp.Value;
                    var visible = kvp.Key.Visible;
                    if (visible) {
                        for (int i = 0; i < gridCellIcons.Length; i++) {
                            if (gridCellIcons[i] != null) {
                                // Initial effect for bursting
                                float fxAnim = anim * 2; // double the speed
                                // The burst covers the first half of anim. fxAnim rises from 0 to
                                // 1 over anim 0–0.25 and falls back to 0 by anim 0.5, so anim 0.1
                                // gives 0.4 and anim 0.4 also gives 0.4. It drives scale, Bright
                                // alpha and overbright together.
                                if (fxAnim <= 1.0f) {
                                    if (fxAnim < 0.5f) {
                                        fxAnim *= 2.0f;
                                    } else {
                                        fxAnim = 1.0f - (fxAnim - 0.5f) * 2.0f;
                                    }
                                    gridCellIcons[i].GameObject.transform.localScale = gridCellIcons[i].OriginalScale * (1.0f + 0.5f * Easing.Function(Easing.Equation.CubicOut, fxAnim, 0, 1, 1));
                                    gridCellIcons[i].GameObject.transform.Find("Bright").gameObject.GetComponent<UISprite>().alpha = fxAnim;
                                    gridCellIcons[i].GameObject.transform.Find("Icon").gameObject.GetComponent<UISprite>().overbright = fxAnim;
                                    gridCellIcons[i].GameObject.GetComponent<UIWidget>().overbright = fxAnim;
                                } else {
                                    // After the burst, scale is reset to OriginalScale every
                                    // frame.
                                    gridCellIcons[i].GameObject.transform.localScale = gridCellIcons[i].OriginalScale;
                                }

                                // Movement
                                if (anim > 0.25f) {
                                    // Movement starts at anim 0.25. The term (anim - 0.25) × 1.333
                                    // maps the remaining 0.75 onto roughly 0–1, and QuartIn keeps
                                    // the start slow and the end fast.
                                    float moveAnim = Easing.Function(Easing.Equation.QuartIn, (anim - 0.25f) * 1.333f, 0, 1, 1);

                                    Vector3 destNGUIPos;
                                    if (m_targetCollector != null) {
                                        destNGUIPos = ((ClientGridCell)m_targetCollector).NGUIPosition(UIAnchor.Side.Center);
                                    } else {
                                        var resourceType = kvp.Key.Type;
                                        // Bar targets are the bar positions shifted by the top
                                        // panel's local position, scaled on small screens, and
                                        // moved 50 units down.
                                        var localBarPositionOffset = Vector3.up * -50.0f + m_uiManager.TopPanelTransform.localPosition * (Client.IsSmallScreen
                                            ? Client.DisplaySettings.SmallScreenSettings.NonModalPanelsScale
                                            : 1.0f);
                                        switch (resourceType) {
                                            case ResourceType.Gold: destNGUIPos = m_uiManager.GoldBarPosition + localBarPositionOffset; break;
                                            case ResourceType.Silver:  destNGUIPos = m_uiManager.SilverBarPosition + localBarPositionOffset; break;
                                            case ResourceType.Food:  destNGUIPos = m_uiManager.FoodBarPosition + localBarPositionOffset; break;
                                            case ResourceType.Stone:  destNGUIPos = m_uiManager.StoneBarPosition + localBarPositionOffset; break;
                                            case ResourceType.Wood:  destNGUIPos = m_uiManager.WoodBarPosition + localBarPositionOffset; break;
                                            // Treasure, Honour, outpost CraftingMaterial and
                                            // unlisted types target their own current position, so
                                            // they fade out instead of moving. The switch matches
                                            // exact values, so a type combining Treasure with
                                            // another flag falls to default and neither moves nor
                                            // fades.
                                            case ResourceType.Treasure:
                                                destNGUIPos = gridCellIcons[i].GameObject.transform.localPosition;
                                                gridCellIcons[i].GameObject.GetComponent<UIWidget>().alpha = 1.0f - moveAnim;
                                                break;
                                            case ResourceType.Worker:
                                            case ResourceType.SkilledWorker: {
                                                    var cell = kvp.Key.AssociatedCell;
                                                    // Workers head for their associated cell when it is
                                                    // a castle. Otherwise they head for the closest Base
                                                    // whose town building cells include the icon's cell,
                                                    // and failing that for the icon's own cell.
                                                    if (cell == null || !cell.IsCastle) {
                                                        cell = gridCellIcons[i].Cell.FindClosestCellType(GridCellType.Base, null, false, false);
                                                        if (cell != null) {
                                                            if (!cell.FindCastlesTownBuildingCells(true).Contains(gridCellIcons[i].Cell)) {
                                                                cell = null;
                                                            }
                                                        }

                                                        if (cell == null) {
                                                            cell = gridCellIcons[i].Cell;
                                                        }
                                                    }

                                                    destNGUIPos = ((ClientGridCell)cell).NGUIPosition(UIAnchor.Side.Center);
                                                }
                                                break;
                                            case ResourceType.CraftingMaterial:
                                                if (GridCell.ClientRealmState.RealmMode == RealmModeType.Outpost) {
                                                    destNGUIPos = gridCellIcons[i].GameObject.transform.localPosition;
                                                    gridCellIcons[i].GameObject.GetComponent<UIWidget>().alpha = 1.0f - moveAnim;
                                                } else {
                                                    destNGUIPos = m_uiManager.CraftingMaterialBarPosition + localBarPositionOffset;
                                                }
                                                break;
                                            case ResourceType.Honour:
                                                destNGUIPos = gridCellIcons[i].GameObject.transform.localPosition;
                                                gridCellIcons[i].GameObject.GetComponent<UIWidget>().alpha = 1.0f - moveAnim;
                                                break;
                                            default: destNGUIPos = gridCellIcons[i].GameObject.transform.localPosition; break;
                                        }
                                    }

                                    var vector = destNGUIPos - gridCellIcons[i].GameObject.transform.localPosition;
                                    // Without a collector, non-worker icons curve. A perpendicular
                                    // of the remaining vector is added to the target, scaled by
                                    // 0.5 and shrinking as moveAnim nears 1. With vector (100, 0)
                                    // and moveAnim 0.2, the target shifts by (0, -40).
                                    if (m_targetCollector == null && kvp.Key.Type != ResourceType.Worker && kvp.Key.Type != ResourceType.SkilledWorker) {
                                        // Make packages curve
                                        destNGUIPos += new Vector3(vector.y, -vector.x) * 0.5f * (1.0f - moveAnim);
                                        vector = destNGUIPos - gridCellIcons[i].GameObject.transform.localPosition;
                                    }
                                    // Each frame moves the icon by the fraction moveAnim of the
                                    // distance still remaining, so the path closes in on the
                                    // target rather than following a fixed curve.
                                    gridCellIcons[i].GameObject.transform.localPosition += vector * moveAnim;
                                }

                                if (Client.IsSmallScreen) {
                                    // Both scale branches above rebuild scale from OriginalScale
                                    // each frame, so this multiplier applies once instead of
                                    // compounding.
                                    gridCellIcons[i].GameObject.transform.localScale *= Client.DisplaySettings.SmallScreenSettings.CellIconScale;
                                }
                            }
                        }
                    }
                }
                
                if (anim >= 1.0f) {
                    // Resetting to 0 clears IsAnimating; ClientGridCellPickups.Update takes the
                    // true result as the signal to remove and Destroy this pickup.
                    m_animTimeStart = 0.0f;
                }
                return anim >= 1.0f;
            }
            return false;
        }

        /// <summary>
        /// Sets the visibility of the pickup by setting alpha to 1 or 0.
        /// </summary>
        public void Show(bool value) {
            foreach (var kvp in m_packageIconsPairs) {
                var gridCellIcons = kvp.Value;
                foreach (var i in gridCellIcons) {
                    if (i != null) {
                        // Only alpha changes; the icons stay active, so HasActiveIcons is
                        // unaffected.
                        i.GameObject.GetComponent<UIWidget>().alpha = value ? 1 : 0;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The game client grid cell the pickups is associated with
        /// </summary>
        public ClientGridCell GridCell { get; private set; }

        /// <summary>
        /// The game simulation grid cell the pickups is associated with
        /// </summary>
        public GridCell AssociatedCell {
            // Reads the first enumerated package only; the associated cells of the other packages
            // are not consulted.
            get { return m_packageIconsPairs.Keys.First().AssociatedCell; }
        }

        /// <summary>
        /// The resource type of the pickups
        /// </summary>
        public ResourceType ResourceType {
            // Likewise reflects only the first enumerated package's type, even when packages of
            // other types are present.
            get { return m_packageIconsPairs.Keys.First().Type; }
        }

        /// <summary>
        /// Gets the resource package count for the resource type
        /// </summary>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        public int ResourceTypeCount(ResourceType resourceType) {
            int count = 0;
            foreach (var kvp in m_packageIconsPairs) {
                // Counts packages of the type, not units: two Worker packages of 3 units each give
                // 2.
                if (kvp.Key.Type == resourceType) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the ID of the first icon, or empty string if this is empty.
        /// </summary>
        public string FirstID {
            get {
                foreach (var iconArr in m_packageIconsPairs.Values) {
                    // Returns slot 0 of the first array enumerated; slot 0 is filled only in the
                    // array of the package placed first in the row.
                    return iconArr[0].ID;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true if this object has any icons that have not yet been destroyed.
        /// </summary>
        public bool HasActiveIcons {
            get {
                // PickupResource can be active briefly during game state synchronization.  
                // Make sure it is not reported as active if any of its game objects are not active.
                foreach (var iconArr in m_packageIconsPairs.Values) {
                    foreach (var icon in iconArr) {
                        // NGUITools.GetActive checks whether the object is active, so icons hidden
                        // by alpha through Show still count.
                        if (icon != null && NGUITools.GetActive(icon.GameObject)) {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the number of icons which make up this group.
        /// </summary>
        public int IconCount {
            get {
                int count = 0;
                foreach (var iconArr in m_packageIconsPairs.Values) {
                    // Each array's length is the whole pickup's unit total, so the sum is that
                    // total times the number of packages; 2 packages with 5 units in all give 10.
                    count += iconArr.Length;
                }

                return count;
            }
        }
    }
}
