/*
 * A client structure that only stores the raising flag passed to its constructor in a read-only
 * Raising property.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientRaiseLowerStructure : ClientStructure
    {
        public bool Raising { get; private set; }

        public ClientRaiseLowerStructure(ClientRealmState realmState, ClientGridCell cell, bool raising) : base(realmState, cell)
        {
            Raising = raising;
        }
    }
}
