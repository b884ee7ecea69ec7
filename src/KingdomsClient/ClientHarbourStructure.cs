/*
 * Runs a harbour's three fishing boats. CreateDisplay rebuilds the boats, turns the model toward
 * the structure's direction and collects the parking transforms. After realm deserialisation,
 * AssignBoatActions pairs boats with Extracting cell actions, preferring each boat's target saved
 * in PlayerPrefs under "<cell key>, <boat index>". Boats early in a trip navigate and save their
 * target, later ones circle the target unsaved, and spare boats dock. FrameStepUpdate drives the
 * boats and pins the model to water or ground height, and DestroySelf removes the boats and their
 * saved keys.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient {
    public class ClientHarbourStructure : ClientStructure {
        public const int MaxFishingBoats = 3;
        private readonly Transform[] m_parkingTransforms = new Transform[MaxFishingBoats];
        private readonly List<ClientFishingBoat> m_fishingBoats = new List<ClientFishingBoat>();

        public ClientHarbourStructure( ClientRealmState realmState, ClientGridCell cell ) : base( realmState, cell ) { }

        public override void OnPostRealmDeserialize() {
            if (GridCell.IsRuined) {
                return;
            }

            // Relies on CreateDisplay having filled m_fishingBoats, because boats are indexed from
            // 0 to MaxFishingBoats - 1; a ruined harbour has no boats and skips this step.
            AssignBoatActions();
        }

        public Transform[]ParkingTransforms => m_parkingTransforms;

        public override void DestroySelf() {
            base.DestroySelf();

            foreach (var boat in m_fishingBoats) {
                boat.Destroy();
            }
            m_fishingBoats.Clear();

            // Clears saved targets so a later harbour on the same cell key does not restore them.
            for (int i = 0; i < MaxFishingBoats; i++) {
                var key = GridCell.Key + ", " + i;
                if (PlayerPrefs.HasKey( key )) {
                    PlayerPrefs.DeleteKey( key );
                }
            }
        }

        public override void FrameStepUpdate() {
            base.FrameStepUpdate();

            // Boats receive the tier counted from one.
            var tier = GridCell.Tier + 1;
            foreach (var boat in m_fishingBoats) {
                boat.FrameStepUpdate( tier );
            }

            if ( Model != null && !GridCell.IsRuined ) {
                var position = this.ClientGridCell.Position;
                // Reapplied every frame, so it replaces the 0.33 lift set in CreateDisplay: one
                // unit above the water pool when the cell has water, otherwise the cell height.
                var y = GridCell.HasWater ?  this.ClientGridCell.WaterPoolHeight + 1f : this.ClientGridCell.Height;
                this.Model.transform.position = new Vector3( position.x, y, position.z );
            }
        }

        public override void CreateDisplay() {
            base.CreateDisplay();

            // Old boats are removed before rebuilding, so repeated display builds do not stack
            // boats.
            foreach (var boat in m_fishingBoats) {
                boat.Destroy();
            }
            m_fishingBoats.Clear();

            if ( GridCell.IsRuined ) {                
                return;
            }

            for (int i = 0; i < MaxFishingBoats; i++) {
                m_fishingBoats.Add( new ClientFishingBoat( this, i, this.ClientRealmState.ClientRealm.MobilesGroupNode ) );
            }

            var current = Model.transform.rotation.eulerAngles;
            // Faces the model along the structure's direction, offset by -90 degrees.
            var y = HexDirection.ToUnityDegrees( this.Common.Direction ) - 90;
            Model.transform.rotation = Quaternion.Euler( new Vector3( current.x, y, current.z ) );

            var banner = Model.transform.Find( "MastersBanner" );
            if (banner) {
                // Resets the banner's world rotation so it stays unturned whatever the model's
                // yaw.
                banner.rotation = Quaternion.Euler( 0, 0, 0 );
            }

            var position = this.ClientGridCell.Position;
            position.y += 0.33f; // raise a little
            Model.transform.position = position;

            for (int i = 0; i < m_parkingTransforms.Length; i++) {
                // Finds the markers with suffixes 01 to 03 by boat index, including inactive ones;
                // a missing marker leaves a null entry.
                ParkingTransforms[i] = TransformHelpers.FindIncludingInactive( Model.transform, "RE_harbour_boat_position_0" + ( i+1 ) );
            }

        }

        /// <summary>
        /// Assign boat actions when the client connects.
        /// </summary>
        void AssignBoatActions() {
            var fishingActions = ClientRealmState.GetCellActionsInvolving( GridCell, CellActionType.Extracting );
            var assignments = new Dictionary<int, CellAction>();
            
            // try each saved boat
            for (int i = 0; i < MaxFishingBoats; i++) {
                // these are stored client-side in the PlayerPrefs
                var savedTarget = PlayerPrefs.GetString( GridCell.Key + ", " + i );
                if ( !string.IsNullOrEmpty( savedTarget ) ) {
                    CellAction foundAction = null;
                    // A stored value that is not an unsigned number makes uint.Parse throw.
                    var savedTargetCell = ClientRealmState.HexGrid.GetCell( uint.Parse( savedTarget ) );
                    // Only the first action aimed at the saved cell is considered, and the boat
                    // keeps it only if a path from source to target still exists.
                    foreach (var fishingAction in fishingActions) {
                        if ( fishingAction.TargetCell == savedTargetCell ) {
                            if (fishingAction.TargetCell.GeneratePathFrom( fishingAction.SourceCell, true, true ) != null) {
                                foundAction = fishingAction;
                            }
                            break;
                        }
                    }
                    if (foundAction != null ) { // assign only if all still good
                        assignments.Add( i, foundAction );
                    } else {
                        PlayerPrefs.DeleteKey( GridCell.Key + ", " + i ); // clean out
                    }
                }
            }

            // activate all previously assigned boats
            foreach ( var kvp in assignments ) {
                var boatIndex = kvp.Key;
                var fishingAction = kvp.Value;

                var path = fishingAction.TargetCell.GeneratePathFrom( fishingAction.SourceCell, true, true );
                if ( path != null ) {
                    this.GoBoatGo( boatIndex, fishingAction, path );
                    // Removed so the fill loop below does not hand the same action to a second
                    // boat.
                    fishingActions.Remove( fishingAction );
                }
            }

            // activate more boats
            for (int i = 0; i < MaxFishingBoats; i++) {
                if (assignments.ContainsKey( i )) continue;
                // Each remaining boat takes the first unclaimed action. That action is consumed
                // even when no path exists, and in that case the boat is neither sent out nor
                // docked.
                if (fishingActions.Count > 0) {
                    var fishingAction = fishingActions[0];
                    var path = fishingAction.TargetCell.GeneratePathFrom( fishingAction.SourceCell, true, true );
                    if ( path != null ) {
                        GoBoatGo( i, fishingAction, path );
                    }
                    fishingActions.RemoveAt( 0 );
                } else {
                    m_fishingBoats[i].SetDocked();
                }
            }
        }

        void GoBoatGo( int boatIndex, CellAction fishingAction, List<GridCell> navigationPath ) {
            // Allows four seconds of travel per path cell; for example, a 5-cell path counts as in
            // transit for the first 20 seconds of the action's timer.
            if ( fishingAction.EventTimer.SecondsPassed < navigationPath.Count * 4 ) {
                m_fishingBoats[boatIndex].SetNavigating(navigationPath, fishingAction.EventTimer);
                // save client state
                PlayerPrefs.SetString( GridCell.Key + ", " + boatIndex, fishingAction.TargetCell.Key.ToString() );
            } else {
                m_fishingBoats[boatIndex].SetCircling(fishingAction.TargetCell, fishingAction.EventTimer);
                // don't save client state
            }
        }
    }
}
