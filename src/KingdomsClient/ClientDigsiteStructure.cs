/*
 * Re-runs creature setup when a dig site's cell height changes between display rebuilds. m_posY
 * starts at -1, so the first build only records the height.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient {
    public class ClientDigsiteStructure : ClientStructure {
        private float m_posY = -1;

        public ClientDigsiteStructure( ClientRealmState realmState, ClientGridCell cell ) : base( realmState, cell ) { }

        public override void CreateDisplay() {
            base.CreateDisplay();

            if (m_posY >= 0f) {
                if (m_posY != ClientGridCell.Position.y) {
                    ClientGridCell.CreatureInit( true );
                }
            }
            m_posY = ClientGridCell.Position.y;
        }
    }
}
