/// <summary>
/// Numbers the six hex directions from 0 (E) counterclockwise through NE, NW, W and SW to 5 (SE),
/// and maps each one to a name, its opposite, two degree conventions or a rotated direction. Values
/// outside 0–5 give "None", None (999) or 0 degrees.
/// </summary>
public static class HexDirection
{
	public const int E	= 0;
	public const int NE	= 1;
	public const int NW	= 2;
	public const int W	= 3;
	public const int SW	= 4;
	public const int SE	= 5;

	public const int Count = 6;
	public const int None = 999;

	public static string Name(int direction)
	{
		switch (direction)
		{
			case 0:	return "E";
			case 1:	return "NE";
			case 2:	return "NW";
			case 3:	return "W";
			case 4:	return "SW";
			case 5:	return "SE";
			default:return "None";
		}
	}

	public static int Opposite(int direction)
    {
		switch (direction)
		{
			case 0:	return 3;
			case 1:	return 4;
			case 2:	return 5;
			case 3:	return 0;
			case 4:	return 1;
			case 5:	return 2;
			default:return None;
		}
	}

	public static int ToAtan2Degrees(int direction)
	{
		switch (direction)
		{
			case 0:	return 180;
			case 1:	return 120;
			case 2:	return 60;
			case 3:	return 0;
			case 4:	return 300;
			case 5:	return 240;
			default:return 0;
		}
	}

	public static int ToUnityDegrees(int direction)
	{
		switch (direction)
		{
			case 0:	return 90;
			case 1:	return 30;
			case 2:	return 330;
			case 3:	return 270;
			case 4:	return 210;
			case 5:	return 150;
			default:return 0;
		}
	}

	// stepCount can be negative
	public static int Rotate(int direction, int stepCount)
	{
		// Adding Count until the value is non-negative, before the modulo, handles negative steps.
		// Rotate(E, -2): -2 becomes 4 (SW). Rotate(SE, 3): 8 % 6 = 2 (NW).
		direction += stepCount;
		for (; direction < 0; direction += Count);
		return direction % Count;
	}
}
