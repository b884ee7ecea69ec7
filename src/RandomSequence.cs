using System;

/// <summary>
/// Seeded random numbers that are the same on every machine. Each draw is a hash of the seed and
/// the draw's index and uses up exactly one index, so setting NextIndex back to a saved value
/// replays the same numbers from there.
/// </summary>
public class RandomSequence
{
    private readonly int m_seed;

    public RandomSequence(int seed)
    {
        m_seed = seed;
        NextIndex = 0;
    }

    /// <summary>
    /// The index the next draw uses.
    /// </summary>
    public int NextIndex { get; set; }

    /// <summary>
    /// A whole number in [0, n); n of 0 or less gives 0.
    /// </summary>
    public int Next(int n)
    {
        uint bits = NextBits();
        return n <= 0 ? 0 : (int)(((ulong)bits * (ulong)n) >> 32);
    }

    /// <summary>
    /// A value in [0, max); a max of 0 or less gives 0.
    /// </summary>
    public Fixed32 Next(Fixed32 max)
    {
        return NextFixed() * Fixed32.Max(max, Fixed32.Zero);
    }

    /// <summary>
    /// A value in [min, max); min when the two are equal.
    /// </summary>
    public Fixed32 Next(Fixed32 min, Fixed32 max)
    {
        return min + Next(max - min);
    }

    /// <summary>
    /// A value in [0, 1), in steps of 1/32768.
    /// </summary>
    public Fixed32 NextFixed()
    {
        return (Fixed32)(int)(NextBits() >> 17) / 128 / 256;
    }

    /// <summary>
    /// True with probability p: always for p of 1 or more, never for p of 0 or less.
    /// </summary>
    public bool Roll(Fixed32 p)
    {
        return NextFixed() < p;
    }

    /// <summary>
    /// SplitMix64 finaliser over the seed and the index.
    /// </summary>
    private uint NextBits()
    {
        ulong z = ((ulong)(uint)m_seed << 32) | (uint)NextIndex;
        NextIndex++;
        z += 0x9E3779B97F4A7C15UL;
        z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
        z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
        z ^= z >> 31;
        return (uint)(z >> 32);
    }
}
