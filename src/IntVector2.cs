using System;

/// <summary>
/// A pair of whole numbers, such as an army grid slot.
/// </summary>
[Serializable]
public struct IntVector2
{
    public int X;
    public int Y;

    public IntVector2(int x, int y)
    {
        X = x;
        Y = y;
    }
}
