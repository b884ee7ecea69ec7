/*
 * Builds a dam's display from per-direction wall pieces. On first display it hides the base model
 * and its single child, clones one wall prefab per hex direction under the model, and dresses each
 * clone through SetWallModel. SetWallModel treats the clone's name as a cached variant label and
 * swaps mesh and material only when that label changes, then positions the wall. SetCornerPiece
 * shows or hides a corner mesh held as the wall's first child, and corners appear only where the
 * neighbour one step back is an active dam at the same level. Ruined cells draw every piece from
 * the ruined structure settings.
 */
using System;
using UnityEngine;

namespace KingdomsClient {
    public class ClientDamStructure : ClientStructure {
        /// <summary>
        /// One wall clone per hex direction, indexed by direction; entries stay null when no wall
        /// prefab is found.
        /// </summary>
        private readonly GameObject[] m_damWalls = new GameObject[6];

        public ClientDamStructure( KingdomsRealm.RealmState realmState, KingdomsRealm.GridCell cell ) : base( realmState, cell ) { }

        public override void CreateDisplay() {
            base.CreateDisplay();
            
            var structureSettings = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;

            var renderer = Model.GetComponent<MeshRenderer>();
            if (renderer == null) {
                return;
            }

            // Captured before the base renderer is hidden, so every wall and corner takes on the
            // model's tint.
            var colour = renderer.material.color;
            var childCount = Model.transform.childCount;
            // Walls are created only while the model has exactly one child; the parented clones
            // raise that count, so this block does not run again on the same model.
            if (childCount == 1) {
                Model.GetComponent<MeshRenderer>().enabled = false;
                Model.transform.GetChild( 0 ).gameObject.GetComponent<MeshRenderer>().enabled = false;
                
                var wall = structureSettings.GetDamWallStructure( false, false );
                if (wall != null) {
                    for (var direction = 0; direction < HexDirection.Count; direction++) {
                        var clone = UnityEngine.Object.Instantiate(wall);
                        clone.transform.parent = Model.transform;
                        // This name never matches a variant label, so the first SetWallModel call
                        // always loads a mesh.
                        clone.name = "Wall Piece";
                        m_damWalls[direction] = clone;
                    }
                }
            }
            for (var direction = 0; direction < HexDirection.Count; direction++) {
                var instance = m_damWalls[direction];
                if (instance != null) {    
                    SetWallModel( instance, direction, true, false, colour );
                }
            }
        }

        void SetWallModel( GameObject go, int direction, bool active, bool isTall, Color colour ) {
            var structureSettings = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;

            go.GetComponent<MeshRenderer>().enabled = active;

            var showCornerPiece = active && RequiresCornerPiece( direction );

            if (active) {
                // Variant label used as a cache key; for example, a short wall with a corner gives
                // "NormalWithCorner", and a short burning wall without a corner gives
                // "NormalBurning".
                var requiredType =( isTall ? "Tall" : "Normal" ) + ( showCornerPiece ? "WithCorner" : "" + ( GridCell.IsBeingBurnt ? "Burning" : "" ) );

                if (go.name != requiredType) {
                    go.name = requiredType;

                    GameObject other = structureSettings.GetDamWallStructure( isTall, false );
                    if (other != null) {
                        go.GetComponent<MeshFilter>().mesh = other.GetComponent<MeshFilter>().sharedMesh;
                        var material = other.GetComponent<MeshRenderer>().sharedMaterial;

                        go.GetComponent<MeshRenderer>().material = material;
                        go.GetComponent<MeshRenderer>().material.color = colour;
                        // Child 0 is the corner piece, which gets the same tint.
                        go.transform.GetChild( 0 ).GetComponent<MeshRenderer>().material.color = colour;
                    
                        PositionWallModel( go, direction );
                    }
                }
            }
            // Runs even when the variant is unchanged, so corner visibility follows neighbour
            // changes on every call.
            SetCornerPiece( go, showCornerPiece, isTall );
        }

        void PositionWallModel( GameObject go, int direction ) {
            go.transform.position = Model.transform.position;
            // Turns the wall to face its direction with an extra 90 degrees; for example, a
            // direction at 300 degrees gives (90 + 300) % 360 = 30.
            go.transform.rotation = new Quaternion { eulerAngles = new Vector3( 0, ( 90 + HexDirection.ToUnityDegrees( direction ) ) % 360, 0 ) };
        }
        
        void SetCornerPiece(GameObject wall, bool cornerVisible, bool isTall) {
            var structureSettings = GridCell.IsRuined ? ClientRealm.RuinedStructureSettings : ClientRealm.StructureSettings;

            var corner = wall.transform.childCount > 0 ? wall.transform.GetChild(0).gameObject : null;
            if (corner != null) {
                corner.GetComponent<MeshRenderer>().enabled = cornerVisible;
                if (cornerVisible) {
                    var go = structureSettings.GetDamWallStructure( isTall, true );
                    if (go != null) {
                        corner.GetComponent<MeshFilter>().mesh = go.GetComponent<MeshFilter>().sharedMesh;
                        var corPos = corner.transform.localPosition;
                        // Keeps the corner's horizontal offset but drops it to the wall's base
                        // height.
                        corner.transform.localPosition = new Vector3(corPos.x, 0, corPos.z);
                    }
                }
            }
        }

        bool RequiresCornerPiece(int wallDirection) {
            // A corner is needed only when this neighbour exists, is an active dam, and sits at
            // the same level as this cell.
            var neighbour = GridCell.Neighbours[HexDirection.Rotate( wallDirection, -1 )];
            return neighbour != null && neighbour.IsActiveDam && neighbour.Level == GridCell.Level;
        }
    }
}
