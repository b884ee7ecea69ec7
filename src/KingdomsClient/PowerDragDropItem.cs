/*
 * NGUI drag-and-drop item for a power slot. It forwards drag start, move and release to its
 * PowerSetupPanel and copies its power type, panel and side flag onto drag clones.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class PowerDragDropItem : UIDragDropItem
    {
        public PowerType Type;

        public PowerSetupPanel PowerSetupPanel;

        public bool Left;

        protected override void CopyData( UIDragDropItem clone )
        {
            // The clone receives the same Type, panel and Left flag, so drag events raised by the
            // clone reach the same panel. A clone of another item type is left unchanged.
            PowerDragDropItem r = clone as PowerDragDropItem;
            if( r != null )
            {
                r.Type = Type;
                r.PowerSetupPanel = this.PowerSetupPanel;
                r.Left = Left;
            }
        }

        protected override void OnDragDropStart()
        {
            var clientRealm = Camera.main.GetComponent<ClientRealm>();
            // While the tutorial is active, the method returns before the base call, so no drag
            // begins at all.
            if( clientRealm.ClientRealmState.TutorialActive )
            {
                return;
            }

            PowerSetupPanel.OnLeftItemDragStart( this );
            base.OnDragDropStart();
        }

        protected override void OnDragDropRelease( GameObject surface )
        {
            // The panel hears about a release only when the item is dropped onto another
            // PowerDragDropItem. The base release runs in every case.
            if( PowerSetupPanel != null && surface != null )
            {
                PowerDragDropItem r = surface.GetComponent<PowerDragDropItem>();
                if( r != null )
                {
                    PowerSetupPanel.OnLeftItemDragRelease( Type, this, r );
                }
            }

            base.OnDragDropRelease( surface );
        }

        protected override void OnDragDropMove( Vector3 delta )
        {
            // An empty slot moves without notifying the panel; the base move runs for every item.
            if( Type != PowerType.None )
            {
                PowerSetupPanel.OnLeftItemDragMove( this );
            }

            base.OnDragDropMove( delta );
        }
    }
}
