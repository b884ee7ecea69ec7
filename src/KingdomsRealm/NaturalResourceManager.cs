/*
 * Supplies the natural-resource spawning rules for a realm: the cells where a resource may appear,
 * the cells already holding one, a spawn cap that grows with region progress, and equal weights
 * for four resource kinds. Both location queries look only at open regions of
 * RealmState.RegionGrid.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
    public class NaturalResourceManager : SystemManager, ISpawnManager
    {
        protected const int MinResourcesCount = 2; // at the moment we always start with two 

        protected NaturalResourceManager(RealmState realmState) : base(realmState) 
        {
        }

        public float SpawnSecondsRemaining
        {
            get;
            set;
        }

        public int CurrentSpawnLimit
        {
            // ProgressIndex 0 gives 2 + 0 + 1 = 3, and each further step of progress raises the
            // cap by one.
            get { return MinResourcesCount + RealmState.RegionGrid.ProgressIndex + 1; }
        }

        public HashSet<GridCell> GetSpawnLocations()
        {
            return GetOpenCells();
        }

        /// <summary>
        /// Returned as a HashSet, so a cell listed under more than one open region appears only
        /// once.
        /// </summary>
        public HashSet<GridCell> GetActiveLocations()
        {
            HashSet<GridCell> ret = new HashSet<GridCell>();
            foreach (Region region in RealmState.RegionGrid.Regions)
            {
                if (region.IsOpen)
                {
                    foreach (GridCell cell in region.Cells)
                    {
                        if (cell.IsNaturalResource)
                        {
                            ret.Add(cell);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// relativeLevel does not change the result. Each kind weighs 25 out of a total of 100, so
        /// each has a quarter share.
        /// </summary>
        public Dictionary<GridCellType, float> SpawnChances(RelativeLevel relativeLevel = RelativeLevel.None)
        {
            Dictionary<GridCellType, float> chances = new Dictionary<GridCellType, float>();
            chances.Add(GridCellType.NaturalFood,   25);
            chances.Add(GridCellType.NaturalStone,  25);
            chances.Add(GridCellType.NaturalWood,   25);
            chances.Add(GridCellType.NaturalSilver, 25);
            return chances;
        }

        protected HashSet<GridCell> GetOpenCells()
        {
            HashSet<GridCell> ret = new HashSet<GridCell>();
            foreach (Region region in RealmState.RegionGrid.Regions)
            {
                if (region.IsOpen)
                {
                    foreach (GridCell cell in region.Cells)
                    {
                        if (IsValidCellForResource(cell))
                        {
                            ret.Add(cell);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// A cell qualifies only if it is free and every neighbour, hard-locked ones included,
        /// exists and is Unlocked. A cell with a null neighbour, such as one at the grid edge, is
        /// excluded.
        /// </summary>
        static protected bool IsValidCellForResource(GridCell cell)
        {
            if (!cell.IsFreeForNaturalResource)
            {
                return false;
            }

            foreach (GridCell neighbour in cell.NeighboursIncludingHardLocked)
            {
                if (neighbour == null || neighbour.LockType != GridCellLockingType.Unlocked)
                {
                    return false;
                }
            }
            
            return true;
        }
    }
}
