/*
 * Holds inspector-set data for ambient creatures and props. It covers animal and people models,
 * tree and building bird ranges, migration groups, soldiers and carts, and percentage chances for
 * scarecrows, boats and crossroads. The class has no logic of its own.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCreaturesMiscSetup : MonoBehaviour
    {
        public CreatureModels CreatureAnimalsModels;
        public Material CreatureMaterial;

        public List<string> TreeModels;
        public Vector2 TreeDistanceMinMax;
        public Vector2 TreeTimeMinMax;
        /// <summary>
        /// The Vector2 fields hold two numbers per setting, the minimum and maximum by their names.
        /// Only this one has a default, 7.5 to 25.
        /// </summary>
        public Vector2 TreeHighMinMax = new Vector2(7.5f, 25);
        public Vector2 TreeBirdsMinMax;

        public Vector2 BuildingHighMinMax;
        public Vector2 BuildingDistanceMinMax;
        public Vector2 BuildingTimeMinMax;

        public List<string> MigrationModels;
        public Vector2 MigrationGroupsMinMax;
        public Vector2 MigrationHighMinMax;
        public Vector2 MigrationDelayMinMax;
        public float MigrationScale;
        /// <summary>
        /// The percentage fields are whole numbers, unlike the float grazer modifiers below.
        /// </summary>
        public int DucksPercentage;

        public CreatureModels CreaturePeobleModels;
        public List<string> Soldiers;
        public List<GameObject> Carts;

        public int ScarecrowPercentage;
        public List<GameObject> Scarecrow;

        public int BoatsPercentage;
        public List<GameObject> Boats;

        public int CrossroadsPercentage;
        public List<GameObject> Crossroads;

        public float GrazerSheepMod;
        public float GrazerCattleMod;
    }
}
