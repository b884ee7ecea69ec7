using System;
using System.Globalization;

/// <summary>
/// Signed 32-bit fixed-point number with 16 fractional bits (resolution 1/65536, range about
/// -32768 to 32767.99998), so the battle simulation steps the same way on every machine without
/// floating point. default(Fixed32) is zero. Products and quotients go through 64-bit
/// intermediates; Sqrt, Sin, Cos and Atan2 use integer arithmetic only.
/// </summary>
[Serializable]
public struct Fixed32 : IEquatable<Fixed32>, IComparable<Fixed32>
{
    private const int FractionBits = 16;
    private const int OneRaw = 1 << FractionBits;

    // Angles in 2.30 fixed point, used inside the trigonometry.
    private const long PiQ30 = 3373259426L;
    private const long HalfPiQ30 = 1686629713L;
    private const long TwoPiQ30 = 6746518852L;

    // atan(2^-i) in 2.30 fixed point, for the CORDIC steps of Atan2.
    private static readonly long[] s_atanTable =
    {
        843314857, 497837829, 263043837, 133525159, 67021687, 33543516, 16775851, 8388437, 4194283, 2097149,
        1048576, 524288, 262144, 131072, 65536, 32768, 16384, 8192, 4096, 2048,
        1024, 512, 256, 128, 64, 32, 16, 8, 4, 2
    };

    private int m_rawValue;

    public static readonly Fixed32 Zero = FromRaw(0);
    public static readonly Fixed32 One = FromRaw(OneRaw);
    public static readonly Fixed32 Two = FromRaw(2 * OneRaw);
    public static readonly Fixed32 Four = FromRaw(4 * OneRaw);
    public static readonly Fixed32 Five = FromRaw(5 * OneRaw);
    public static readonly Fixed32 Six = FromRaw(6 * OneRaw);
    public static readonly Fixed32 Ten = FromRaw(10 * OneRaw);
    public static readonly Fixed32 OneHundred = FromRaw(100 * OneRaw);
    public static readonly Fixed32 OneThousand = FromRaw(1000 * OneRaw);
    public static readonly Fixed32 FortyFive = FromRaw(45 * OneRaw);
    public static readonly Fixed32 Ninety = FromRaw(90 * OneRaw);
    public static readonly Fixed32 OneThreeFive = FromRaw(135 * OneRaw);
    public static readonly Fixed32 OneEighty = FromRaw(180 * OneRaw);

    public static readonly Fixed32 Half = FromRaw(OneRaw / 2);
    public static readonly Fixed32 OneQuarter = FromRaw(OneRaw / 4);
    public static readonly Fixed32 OneTenth = FromRaw(6554);
    public static readonly Fixed32 TwoTenth = FromRaw(13107);
    public static readonly Fixed32 ThreeTenth = FromRaw(19661);
    public static readonly Fixed32 FourTenth = FromRaw(26214);
    public static readonly Fixed32 SevenTenth = FromRaw(45875);
    public static readonly Fixed32 EightTenth = FromRaw(52429);
    public static readonly Fixed32 OneTwentieth = FromRaw(3277);
    public static readonly Fixed32 OneHundreth = FromRaw(655);
    public static readonly Fixed32 OneThousanth = FromRaw(66);

    /// <summary>
    /// The largest value; the simulation uses it for "no time limit" and only counts it down.
    /// </summary>
    public static readonly Fixed32 MaxValue = FromRaw(int.MaxValue);

    public static readonly Fixed32 TwoPI = FromRaw(411775);
    public static readonly Fixed32 Deg2Rad = FromRaw(1144);
    public static readonly Fixed32 Rad2Deg = FromRaw(3754936);

    private static Fixed32 FromRaw(int rawValue)
    {
        Fixed32 f;
        f.m_rawValue = rawValue;
        return f;
    }

    public static implicit operator Fixed32(int value) { return FromRaw(value << FractionBits); }
    public static explicit operator Fixed32(float value) { return FromRaw((int)Math.Round(value * OneRaw)); }

    /// <summary>
    /// Drops the fraction towards zero, as a float to int cast does: 2.7 gives 2, -2.7 gives -2.
    /// </summary>
    public static explicit operator int(Fixed32 value) { return value.m_rawValue / OneRaw; }
    public static explicit operator float(Fixed32 value) { return (float)value.m_rawValue / OneRaw; }
    public static explicit operator double(Fixed32 value) { return (double)value.m_rawValue / OneRaw; }

    public static Fixed32 operator +(Fixed32 a, Fixed32 b) { return FromRaw(a.m_rawValue + b.m_rawValue); }
    public static Fixed32 operator -(Fixed32 a, Fixed32 b) { return FromRaw(a.m_rawValue - b.m_rawValue); }
    public static Fixed32 operator -(Fixed32 a) { return FromRaw(-a.m_rawValue); }
    public static Fixed32 operator *(Fixed32 a, Fixed32 b) { return FromRaw((int)(((long)a.m_rawValue * b.m_rawValue) >> FractionBits)); }
    public static Fixed32 operator /(Fixed32 a, Fixed32 b) { return FromRaw((int)(((long)a.m_rawValue << FractionBits) / b.m_rawValue)); }

    public static bool operator ==(Fixed32 a, Fixed32 b) { return a.m_rawValue == b.m_rawValue; }
    public static bool operator !=(Fixed32 a, Fixed32 b) { return a.m_rawValue != b.m_rawValue; }
    public static bool operator <(Fixed32 a, Fixed32 b) { return a.m_rawValue < b.m_rawValue; }
    public static bool operator >(Fixed32 a, Fixed32 b) { return a.m_rawValue > b.m_rawValue; }
    public static bool operator <=(Fixed32 a, Fixed32 b) { return a.m_rawValue <= b.m_rawValue; }
    public static bool operator >=(Fixed32 a, Fixed32 b) { return a.m_rawValue >= b.m_rawValue; }

    public static Fixed32 Abs(Fixed32 value) { return value.m_rawValue < 0 ? -value : value; }
    public static Fixed32 Min(Fixed32 a, Fixed32 b) { return a < b ? a : b; }
    public static Fixed32 Max(Fixed32 a, Fixed32 b) { return a > b ? a : b; }
    public static Fixed32 Clamp(Fixed32 value, Fixed32 min, Fixed32 max) { return value < min ? min : (value > max ? max : value); }

    public static Fixed32 Floor(Fixed32 value) { return FromRaw(value.m_rawValue & ~(OneRaw - 1)); }

    /// <summary>
    /// Halves round up: 2.5 gives 3, -2.5 gives -2.
    /// </summary>
    public static Fixed32 Round(Fixed32 value) { return Floor(value + Half); }
    public static int RoundToInt(Fixed32 value) { return Round(value).m_rawValue >> FractionBits; }
    public static int CeilToInt(Fixed32 value) { return (int)(((long)value.m_rawValue + OneRaw - 1) >> FractionBits); }

    /// <summary>
    /// Whole powers only; a negative exponent gives the reciprocal, so Pow(2, -3) is 0.125.
    /// </summary>
    public static Fixed32 Pow(Fixed32 value, int exponent)
    {
        if (exponent < 0)
            return One / Pow(value, -exponent);

        Fixed32 result = One;
        for (int i = 0; i < exponent; i++)
            result *= value;
        return result;
    }

    /// <summary>
    /// Integer square root of the raw value; negative input gives zero.
    /// </summary>
    public static Fixed32 Sqrt(Fixed32 value)
    {
        if (value.m_rawValue <= 0)
            return Zero;

        ulong n = (ulong)value.m_rawValue << FractionBits;
        ulong result = 0;
        ulong bit = 1UL << 62;
        while (bit > n)
            bit >>= 2;
        while (bit != 0)
        {
            if (n >= result + bit)
            {
                n -= result + bit;
                result = (result >> 1) + bit;
            }
            else
            {
                result >>= 1;
            }
            bit >>= 2;
        }
        return FromRaw((int)result);
    }

    public static Fixed32 Sin(Fixed32 radians)
    {
        return FromQ30(SinQ30((long)radians.m_rawValue << 14));
    }

    public static Fixed32 Cos(Fixed32 radians)
    {
        return FromQ30(SinQ30(((long)radians.m_rawValue << 14) + HalfPiQ30));
    }

    /// <summary>
    /// The angle of the point (x, y) in radians, in (-PI, PI]; (0, 0) gives zero.
    /// </summary>
    public static Fixed32 Atan2(Fixed32 y, Fixed32 x)
    {
        long lx = x.m_rawValue;
        long ly = y.m_rawValue;
        if (lx == 0 && ly == 0)
            return Zero;

        while (Math.Abs(lx) < (1L << 30) && Math.Abs(ly) < (1L << 30))
        {
            lx <<= 1;
            ly <<= 1;
        }

        // Turns a point left of the y axis by half a circle, so the CORDIC steps only see x >= 0.
        long angle = 0;
        if (lx < 0)
        {
            angle = ly >= 0 ? PiQ30 : -PiQ30;
            lx = -lx;
            ly = -ly;
        }

        for (int i = 0; i < s_atanTable.Length; i++)
        {
            long nx;
            if (ly > 0)
            {
                nx = lx + (ly >> i);
                ly -= lx >> i;
                angle += s_atanTable[i];
            }
            else
            {
                nx = lx - (ly >> i);
                ly += lx >> i;
                angle -= s_atanTable[i];
            }
            lx = nx;
        }
        return FromQ30(angle);
    }

    /// <summary>
    /// Wraps an angle in degrees into (-180, 180].
    /// </summary>
    public static Fixed32 ClampRotation(Fixed32 degrees)
    {
        long raw = degrees.m_rawValue % (360L * OneRaw);
        if (raw > 180L * OneRaw)
            raw -= 360L * OneRaw;
        else if (raw <= -180L * OneRaw)
            raw += 360L * OneRaw;
        return FromRaw((int)raw);
    }

    /// <summary>
    /// The shortest signed turn in degrees from one angle to another, in (-180, 180].
    /// </summary>
    public static Fixed32 DeltaAngle(Fixed32 fromDegrees, Fixed32 toDegrees)
    {
        return ClampRotation(FromRaw((int)(((long)toDegrees.m_rawValue - fromDegrees.m_rawValue) % (360L * OneRaw))));
    }

    /// <summary>
    /// Moves value towards target by at most maxDelta, stopping on the target.
    /// </summary>
    public static void UpdateValue(ref Fixed32 value, Fixed32 target, Fixed32 maxDelta)
    {
        if (value < target)
            value = Min(value + maxDelta, target);
        else if (value > target)
            value = Max(value - maxDelta, target);
    }

    /// <summary>
    /// One token: the raw value in decimal.
    /// </summary>
    public string Serialize()
    {
        return m_rawValue.ToString(CultureInfo.InvariantCulture);
    }

    public static Fixed32 Deserialize(string s)
    {
        return FromRaw(int.Parse(s, CultureInfo.InvariantCulture));
    }

    public bool Equals(Fixed32 other) { return m_rawValue == other.m_rawValue; }
    public override bool Equals(object obj) { return obj is Fixed32 && Equals((Fixed32)obj); }
    public override int GetHashCode() { return m_rawValue; }
    public int CompareTo(Fixed32 other) { return m_rawValue.CompareTo(other.m_rawValue); }

    public override string ToString()
    {
        return ((double)this).ToString("0.####", CultureInfo.InvariantCulture);
    }

    private static Fixed32 FromQ30(long q30)
    {
        return FromRaw((int)((q30 + (1L << 13)) >> 14));
    }

    /// <summary>
    /// Sine of an angle in 2.30 fixed point: the angle is folded into [0, PI/2] and the Taylor
    /// series is summed to the x^11 term.
    /// </summary>
    private static long SinQ30(long x)
    {
        x %= TwoPiQ30;
        if (x < 0)
            x += TwoPiQ30;

        bool negative = false;
        if (x >= PiQ30)
        {
            negative = true;
            x -= PiQ30;
        }
        if (x > HalfPiQ30)
            x = PiQ30 - x;

        long x2 = (x * x) >> 30;
        long term = 1L << 30;
        for (int k = 11; k > 1; k -= 2)
            term = (1L << 30) - ((x2 * term) >> 30) / (k * (k - 1));
        long result = (x * term) >> 30;
        return negative ? -result : result;
    }
}
