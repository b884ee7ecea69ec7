/*
 * Supplies the sheep prefab for each grazer unit, choosing from the sheared or the default sheep
 * model array according to the current sheared state.
 */
using System;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientSheepMobile : ClientGrazerMobile
    {
        public ClientSheepMobile(RealmState realmState, GridCell cell)
            : base(realmState, cell, MobileType.Sheep)
        {
        }

        /// <summary>
        /// Grazer prefab per seed between the sheared and default model
        /// </summary>
        protected override GameObject GetGrazerPrefab(int randomSeed)
        {
            var mobilePrefabs = ClientRealm.MobileSettings;
            var modelArray = (HasBeenSheared) ? mobilePrefabs.ShearedSheepModels : mobilePrefabs.SheepModels;

            // A given seed always yields the same index, so a unit's model can be reproduced from
            // its seed.
            System.Random random = new System.Random(randomSeed);
            int type = random.Next(modelArray.Length);

            return modelArray[type];
        }
    }
}
