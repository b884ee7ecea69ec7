/// <summary>
/// The church artefact that unlocks a power. Each real member stands for exactly one PowerType
/// (PowerTypeInfo.GetArtifactType), and None stands for no artefact.
/// </summary>
public enum ArtifactType
{
	None,
	Lance,
	ThornCrown,
	Cross,
	IronCrown,
	Robe,
	Chalice,
	Nail,
	Veil,
	Blood
}
