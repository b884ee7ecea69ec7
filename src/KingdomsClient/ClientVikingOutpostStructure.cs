/*
 * Builds the outpost display by placing a boat model from the realm settings at the origin of the
 * structure model, then giving the boat's sail the configured material.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient {
public class ClientVikingOutpostStructure : ClientStructure {
    public ClientVikingOutpostStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) {
    }

    public override void CreateDisplay() {
        base.CreateDisplay();
        GameObject outpostBoat = Object.Instantiate(ClientRealm.VikingsBoatsSettings.VikingBoatOutpost);
        outpostBoat.transform.parent = Model.transform;
        outpostBoat.transform.localPosition = Vector3.zero;

        // The boat prefab must contain a child with exactly this name and a Renderer.
        Renderer rnd = outpostBoat.transform.FindChild("RE_viking_outpost_boat_sail").GetComponent<Renderer>();
        rnd.material = ClientRealm.VikingsBoatsSettings.MaterialSail;            
    }
}
}
