using System;

public static class RandomExtensions
{
    /// <summary>
    /// Random.Next on maxValue's whole part: a whole number from 0 to maxValue - 1, or 0 when
    /// maxValue is under 1.
    /// </summary>
    public static float Next(this Random random, float maxValue)
    {
        return random.Next((int)maxValue);
    }
}
