/*
 * Holds the viking boat prefabs and sail material, and tints a private copy of that material with
 * the primary and secondary colours of the avatar's crest.
 */
using KingdomsClient;
using UnityEngine;

public class ClientVikingsBoatsSetup : MonoBehaviour
{
	public GameObject VikingBoat;
	public GameObject VikingBoatDockedSailUp;
	public GameObject VikingBoatDockedSailDown;
	public GameObject VikingBoatOutpost;
	public Material VikingMaterialSail;
	public Material MaterialSail { get; set; }

	public void ActualizeColors()
	{
		// The shared sail asset is copied once, on the first call, so later calls recolour the
		// same copy and leave the asset itself unchanged.
		if (MaterialSail == null)
			MaterialSail = Instantiate(VikingMaterialSail);
		MaterialSail.SetColor("_ColorPrimary", CrestGenerator.PrimaryColour(ClientRealm.AvatarCrestConfig.AttributeValues));
		MaterialSail.SetColor("_ColorSecondary", CrestGenerator.SecondaryColour(ClientRealm.AvatarCrestConfig.AttributeValues));
	}
}
