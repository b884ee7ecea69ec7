/*
 * Colour extension helpers: scaled conversion to 32-bit colour, Rec.709 luminance, and RGB scaling
 * that leaves alpha unchanged.
 */
using UnityEngine;

public static class ColourHelpers
{
	public static Color32 ToColor32( this Color colour, float scale )
	{
		// Each channel, alpha included, is multiplied by 255 and the scale and then truncated,
		// e.g. r 0.5 with scale 1 gives 127.
		return new Color32( (byte)( colour.r * 255.0f * scale ), (byte)( colour.g * 255.0f * scale ), (byte)( colour.b * 255.0f * scale ), (byte)( colour.a * 255.0f * scale ) );
	}

	public static float Luminance( this Color colour )
	{
		// this uses the Rec.709 spec of luminance
		return 0.2126f * colour.r + 0.7152f * colour.g + 0.0722f * colour.b;
	}

	public static Color ScaleRGB( this Color colour, float scale )
	{
		return new Color( scale * colour.r, scale * colour.g, scale * colour.b, colour.a );
	}
}
