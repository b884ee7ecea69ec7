/// <summary>
/// The parts of a crest. The value is the index into CrestConfig.AttributeValues, so the order is
/// fixed: Background is 0 and Emblem is 3.
/// </summary>
public enum CrestAttributeType
{
	Background,
	PrimaryColour,
	SecondaryColour,
	Emblem,
	EmblemColour,
	Layout
}
