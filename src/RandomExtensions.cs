using System;

public static class RandomExtensions
{
    /// <summary>
    /// A float from 0 up to, but not including, maxValue.
    /// </summary>
    public static float Next(this Random random, float maxValue)
    {
        return (float)random.NextDouble() * maxValue;
    }
}
