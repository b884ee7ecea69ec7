/*
 * Client-side structure type that adds no behaviour; its constructor only passes realm state and
 * cell to the base.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCattleFarmStructure : ClientStructure
    {
        public ClientCattleFarmStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
    }
}
