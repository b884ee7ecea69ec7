/*
 * Defines inspector-editable rules that match creature behaviors and models to grid cell types.
 * Each CellCreature entry lists the cell types, candidate models, a random range and a season
 * bitmask. A random model name can be drawn from each entry.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCreaturesSetup : MonoBehaviour
    {
        [Serializable]
        public class Model
        {
            public string ModelName;
        }

        public enum Behaviour
        {
            Roaming,
            Flap,
            Working,
            Path,
        }

        [Serializable]
        public class CellCreature
        {
            public Behaviour Behaviour;
            public List<GridCellType> Types = new List<GridCellType>();
            public List<Model> Models = new List<Model>();
            public Vector2 RandomRange;
            /// <summary>
            /// Bits 0 to 3 are all set by default, a value of 15, so an entry starts enabled for
            /// four seasons.
            /// </summary>
            public int MaskSeasons = (1 << 0) | (1 << 1) | (1 << 2) | (1 << 3);

            public string GetRandomModelName()
            {
                // The integer Random.Range excludes its upper bound, so the index falls in [0,
                // Count). An empty Models list makes the index access fail.
                return Models[UnityEngine.Random.Range(0, Models.Count)].ModelName;
            }
        }

        [SerializeField] public List<CellCreature> CellsCreatures;
        public CreatureModels CreatureModels;
    }
}
