/// <summary>
/// Names portrait attributes 0 to 7; Count is 8, the number of attributes.
/// </summary>
public enum PortraitAttributeType
{
	Gender,
	Background,
	Clothes,
	Face,
	FacialHair,
	HairStyle,
	Helmet,
	HairColour,
	Count
}
