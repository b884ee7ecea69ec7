/*
 * Client-side cattle grazer whose model prefab is chosen from the configured cattle models by a
 * seeded random draw.
 */
using System;
using KingdomsComponent;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Handles Cattle mobiles.
    /// </summary>
    public class ClientCattleMobile : ClientGrazerMobile
    {
        public ClientCattleMobile(RealmState realmState, GridCell cell) : base(realmState, cell, MobileType.Cattle) {}

        protected override GameObject GetGrazerPrefab(int randomSeed)
        {
            var settings = ClientRealm.MobileSettings;
            // The same seed always yields the same index, from 0 to CattleModels.Length - 1, so a
            // given seed always gets the same model.
            int random = new System.Random(randomSeed).Next(settings.CattleModels.Length);
            return settings.CattleModels[random];
        }
    }
}
