using System;

public static class MathHelpers
{
    public static int Clamp(int value, int min, int max)
    {
        return value < min ? min : (value > max ? max : value);
    }

    /// <summary>
    /// The shortest signed turn in degrees from one angle to another, in (-180, 180].
    /// </summary>
    public static float DeltaAngle(float fromDegrees, float toDegrees)
    {
        float delta = (toDegrees - fromDegrees) % 360f;
        if (delta > 180f)
            delta -= 360f;
        else if (delta <= -180f)
            delta += 360f;
        return delta;
    }

    /// <summary>
    /// Turns an angle towards a target angle by at most maxDelta degrees, the short way round.
    /// </summary>
    public static float UpdateAngle(float angle, float targetAngle, float maxDelta)
    {
        float delta = DeltaAngle(angle, targetAngle);
        if (Math.Abs(delta) <= maxDelta)
            return targetAngle;
        return angle + Math.Sign(delta) * maxDelta;
    }

    /// <summary>
    /// Rotates the lowest bitCount bits of value left by count places; higher bits are dropped.
    /// </summary>
    public static byte RotateLeft(byte value, int count, int bitCount)
    {
        int mask = (1 << bitCount) - 1;
        int bits = value & mask;
        count %= bitCount;
        return (byte)(((bits << count) | (bits >> (bitCount - count))) & mask);
    }
}
