/*
 * Keeps a fish structure's model slowly turning except in winter. After each display rebuild, on
 * the next frame update, it lifts the model one unit above the cell's water pool and reinitialises
 * the cell's creatures.
 */
using System;
using UnityEngine;

namespace KingdomsClient {
    public class ClientFishStructure : ClientStructure {
        private bool m_pendientOffset;
        private float m_rotation;

        public ClientFishStructure(ClientRealmState realmState, ClientGridCell cell) : base( realmState, cell ) {
            // Seeding from the cell key gives each cell a repeatable starting yaw, and it also
            // resets the shared UnityEngine.Random state.
            UnityEngine.Random.seed = (int)GridCell.Key;
            m_rotation = UnityEngine.Random.Range( 0, 360 );
        }

        public override void CreateDisplay() {
            base.CreateDisplay();
            
            if (Model != null) {
                // Deferred to the next FrameStepUpdate, where the water height is applied once.
                m_pendientOffset = true;
            }
        }

        public override void FrameStepUpdate() {
            base.FrameStepUpdate();

            if (Model != null ) {
                if ( ClientRealmState.Season != SeasonType.Winter ) {
                    var rotation = Model.transform.rotation.eulerAngles;
                    // Advances one degree per second of frame time and wraps at 360.
                    m_rotation = (m_rotation + Time.deltaTime) % 360;
                    Model.transform.rotation = new Quaternion {eulerAngles = new Vector3( rotation.x, m_rotation, rotation.z ) };
                }

                if( m_pendientOffset ) {
                    var position = Model.transform.position;
                    position.y = ((ClientGridCell)GridCell).WaterPoolHeight + 1;
                    Model.transform.position = position;
                    ClientGridCell.CreatureInit( true );
                    m_pendientOffset = false;
                }
            }
        }
    }
}
