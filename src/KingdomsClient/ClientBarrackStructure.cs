/*
 * Client-side structure type that adds no behaviour; its constructor only passes realm state and
 * cell to the base.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientBarrackStructure : ClientStructure
    {
        public ClientBarrackStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
    }
}
