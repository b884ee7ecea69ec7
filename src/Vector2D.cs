using System;

/// <summary>
/// A 2D point or direction in Fixed32, for the deterministic battle simulation. Angles are in
/// degrees, counter-clockwise from the x axis: new Vector2D(a) is (cos a, sin a) and GetAngle()
/// is its inverse.
/// </summary>
[Serializable]
public struct Vector2D
{
    private const int RotationCount = 360;

    public Fixed32 x;
    public Fixed32 y;

    public static readonly Vector2D Zero = new Vector2D(Fixed32.Zero, Fixed32.Zero);

    // Unit vectors for every whole degree, built once with the integer Sin/Cos.
    private static Vector2D[] s_rotations;

    public Vector2D(Fixed32 x, Fixed32 y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// The unit vector at angleDegrees, read from the rotation table and interpolated between the
    /// two nearest whole degrees.
    /// </summary>
    public Vector2D(Fixed32 angleDegrees)
    {
        CreateRotations();

        Fixed32 angle = Fixed32.ClampRotation(angleDegrees);
        if (angle < Fixed32.Zero)
            angle += RotationCount;
        Fixed32 whole = Fixed32.Floor(angle);
        Fixed32 fraction = angle - whole;
        int index = (int)whole % RotationCount;
        Vector2D a = s_rotations[index];
        Vector2D b = s_rotations[(index + 1) % RotationCount];

        x = a.x + (b.x - a.x) * fraction;
        y = a.y + (b.y - a.y) * fraction;
    }

    /// <summary>
    /// Builds the angle to unit vector table; later calls keep the first table.
    /// </summary>
    public static void CreateRotations()
    {
        if (s_rotations != null)
            return;

        var rotations = new Vector2D[RotationCount];
        for (int degrees = 0; degrees < RotationCount; degrees++)
        {
            Fixed32 radians = (Fixed32)degrees * Fixed32.TwoPI / RotationCount;
            rotations[degrees] = new Vector2D(Fixed32.Cos(radians), Fixed32.Sin(radians));
        }
        s_rotations = rotations;
    }

    /// <summary>
    /// Saturates at Fixed32.MaxValue for points more than about 181 apart.
    /// </summary>
    public Fixed32 MagnitudeSquared
    {
        get
        {
            Fixed32 a = Fixed32.Abs(x);
            Fixed32 b = Fixed32.Abs(y);
            Fixed32 limit = Fixed32.Sqrt(Fixed32.MaxValue / Fixed32.Two);
            if (a > limit || b > limit)
                return Fixed32.MaxValue;
            return x * x + y * y;
        }
    }

    public Fixed32 Magnitude
    {
        get
        {
            // Scales long vectors down first so the squares stay in range.
            Fixed32 a = Fixed32.Abs(x);
            Fixed32 b = Fixed32.Abs(y);
            Fixed32 scale = Fixed32.Max(a, b);
            if (scale <= (Fixed32)100)
                return Fixed32.Sqrt(x * x + y * y);
            a /= scale;
            b /= scale;
            return scale * Fixed32.Sqrt(a * a + b * b);
        }
    }

    /// <summary>
    /// The unit vector in the same direction; the zero vector stays zero.
    /// </summary>
    public Vector2D Normalized
    {
        get
        {
            Fixed32 magnitude = Magnitude;
            if (magnitude == Fixed32.Zero)
                return Zero;
            return new Vector2D(x / magnitude, y / magnitude);
        }
    }

    public Fixed32 GetAngle()
    {
        return Fixed32.Atan2(y, x) * Fixed32.Rad2Deg;
    }

    /// <summary>
    /// Turns the vector counter-clockwise by angleDegrees.
    /// </summary>
    public Vector2D Rotate(Fixed32 angleDegrees)
    {
        Vector2D r = new Vector2D(angleDegrees);
        return new Vector2D(x * r.x - y * r.y, x * r.y + y * r.x);
    }

    public static Fixed32 Dot(Vector2D a, Vector2D b)
    {
        return a.x * b.x + a.y * b.y;
    }

    public static Vector2D operator +(Vector2D a, Vector2D b) { return new Vector2D(a.x + b.x, a.y + b.y); }
    public static Vector2D operator -(Vector2D a, Vector2D b) { return new Vector2D(a.x - b.x, a.y - b.y); }
    public static Vector2D operator *(Vector2D v, Fixed32 f) { return new Vector2D(v.x * f, v.y * f); }
    public static Vector2D operator *(Fixed32 f, Vector2D v) { return new Vector2D(v.x * f, v.y * f); }
    public static Vector2D operator /(Vector2D v, Fixed32 f) { return new Vector2D(v.x / f, v.y / f); }

    /// <summary>
    /// One token, "x:y" with both raw Fixed32 values.
    /// </summary>
    public string Serialize()
    {
        return x.Serialize() + ":" + y.Serialize();
    }

    public static Vector2D Deserialize(string s)
    {
        string[] parts = s.Split(':');
        return new Vector2D(Fixed32.Deserialize(parts[0]), Fixed32.Deserialize(parts[1]));
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
