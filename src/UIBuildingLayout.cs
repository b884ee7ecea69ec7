/*
 * Builds a building preview for a panel. CreateBuildingScene instantiates the structure model for
 * a cell type, tier and the current season, strips its particle-effect children, adjusts flag and
 * wind materials, and returns the name of an overlay object. Harbours only get an overlay name; no
 * building is instantiated for them. ProcessBuildingScene swaps in the Viking sail material on a
 * scene that contains a boat sail. Season and realm state come from the parent panel.
 */
using KingdomsClient;
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;

public class UIBuildingLayout
{
    /// <summary>
    /// Common prefix of the overlay names returned by CreateBuildingScene; the harbour branch
    /// writes the same prefix literally.
    /// </summary>
    private const string OverlayExceptionString = "RE_building_unlock_";

    private readonly GamePanel m_parentPanel;

    public UIBuildingLayout(GamePanel parentPanel)
    {
        m_parentPanel = parentPanel;
    }

    public string CreateBuildingScene(GridCellType cellType, int tier, bool isCathedral, out GameObject building)
    {
        // The model is looked up before the branch, but only the non-harbour path instantiates it.
        GameObject model = ClientRealm.StructureSettings.GetStructureModel(isCathedral ? 999 : 0, cellType, tier, ClientRealmState.Season, 0u, false);
        string winterString = string.Empty;
        // Only winter changes the overlay name, and harbour names ignore the season.
        if (ClientRealmState.Season == SeasonType.Winter) winterString = "_winter";
        string renderOverlayObject = string.Empty;
        building = null;
        if (cellType == GridCellType.Harbour)
        {
            string tierString = "RE_building_unlock_harbour";
            // Tier is zero-based but the name is one-based. Example: tier 2 gives
            // "RE_building_unlock_harbour_tier_3", and tier 0 gives the bare name.
            if (tier > 0) tierString += "_tier_" + (tier + 1);
            renderOverlayObject = tierString;
        }
        else
        {
            if (cellType == GridCellType.VikingBarracks)
            {
                renderOverlayObject = OverlayExceptionString + "viking" + winterString;
            }
            else
            {
                // Other buildings get a ground overlay from their cell's terrain type: dirt for
                // light dirt, dark dirt and rock, cobble for cobbles, and grass for everything
                // else.
                switch (TerrainRendering.GetCellTerrainType(cellType))
                {
                    case TerrainType.DirtLight:
                    case TerrainType.DirtDark:
                    case TerrainType.Rock:
                        renderOverlayObject = OverlayExceptionString + "dirt" + winterString;
                        break;
                    case TerrainType.Cobbles:
                        renderOverlayObject = OverlayExceptionString + "cobble" + winterString;
                        break;
                    default:
                        renderOverlayObject = OverlayExceptionString + "grass" + winterString;
                        break;
                }
            }

            // Clones the model so the changes below apply to the copy and not to the shared
            // resource.
            building = Object.Instantiate(model);
            if (building != null)
            {
                RemoveEffectsFromModelDesc(building);
                MeshRenderer[] meshArray = building.transform.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshArray.Length; ++i)
                {
                    // Flag materials, matched by name, get a fixed _EffectScale of 0.02.
                    if (meshArray[i].material.name.Contains("flags"))
                    {
                        meshArray[i].material.SetFloat("_EffectScale", 0.02f);
                    }
                    //fix wind flick at first sight
                    if(meshArray[i].material.shader.name.Contains("RealmWind"))
                        meshArray[i].material.SetColor("_Color", Color.white);
                }
            }
        }

        return renderOverlayObject;
    }

    public void ProcessBuildingScene(Transform scene)
    {
        // The sail is searched anywhere under the scene, including inactive objects; a scene
        // without one is left unchanged.
        Transform boatSail = scene.transform.FindIncludingInactive("RE_viking_boat_sail");
        if (boatSail != null)
        {
            boatSail.GetComponent<Renderer>().material = ClientRealm.VikingsBoatsSettings.MaterialSail;
            // The effect scale is set after the material is assigned, so it applies to the newly
            // assigned material.
            boatSail.GetComponent<Renderer>().material.SetFloat("_EffectScale", 0.0f);
        }
    }

    /// <summary>
    /// Because attempts to remove components from the referenced model in the resources file leaves a reference to said model in the asset which breaks the biome change
    /// At the moment I'm only handling the particle effects and I only have the reference to that list of components to remove
    /// </summary>
    private void RemoveEffectsFromModelDesc(GameObject model)
    {
        // Matches are collected first and destroyed afterwards so the transform enumeration stays
        // intact; only direct children are checked.
        List<GameObject> remove = new List<GameObject>();
        foreach (Transform trans in model.transform)
        {
            if (ClientRealm.ParticleEffectsInfo.ContainsKey(trans.name))
            {
                remove.Add(trans.gameObject);
            }
        }
        foreach(GameObject removal in remove)
        {
            Object.Destroy(removal);
        }
    }

    private ClientRealmState ClientRealmState
    {
        get { return m_parentPanel.ClientRealmState; }
    }

    private Transform Transform
    {
        get { return m_parentPanel.Transform; }
    }
}
