/*
 * Client-side structure whose progress index comes from how many pledges its grid cell holds,
 * rather than from the base class.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientChurchStructure : ClientStructure
    {
        public ClientChurchStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        /// <summary>
        /// Follows the live pledge count, so the index changes whenever the cell's pledges change.
        /// </summary>
        protected override int ProgressIndex
        {
            get
            {
                return GridCell.PledgeCount;
            }
        }
    }
}
