/*
 * Picks a path prefab and its rotation for a grid cell from a six-bit neighbour connection mask.
 * The static constructor maps every rotation of each canonical layout in ShapeLayouts to that
 * layout and an angle; lookups then turn a cell's explicit connection mask into a canonical
 * layout, a prefab name such as Paths000001, and a rotation. Seeding System.Random with the cell
 * key makes the same cell choose the same prefab variant on every call.
 */
using KingdomsRealm;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Canonical layout mask plus the rotation in degrees that turns it into a given mask.
/// </summary>
public class PathShapeDesc
{
    public PathShapeDesc(float rotation, byte shapeMask)
    {
        ShapeMask = shapeMask;
        Rotation = rotation;
    }

    public byte ShapeMask { get; private set; }
    public float Rotation { get; private set; }
}

/// <summary>
/// Path evaluator.
/// </summary>
public static class PathEvaluator
{
    private static readonly byte[] ShapeLayouts = new byte[] {
            (byte)Convert.ToInt32("000000", 2),
            (byte)Convert.ToInt32("000001", 2),
            (byte)Convert.ToInt32("011000", 2),
            (byte)Convert.ToInt32("001001", 2),
            (byte)Convert.ToInt32("101000", 2),
            (byte)Convert.ToInt32("001110", 2),
            (byte)Convert.ToInt32("001011", 2),
            (byte)Convert.ToInt32("101001", 2),
            (byte)Convert.ToInt32("101010", 2),
            (byte)Convert.ToInt32("001111", 2),
            (byte)Convert.ToInt32("011011", 2),
            (byte)Convert.ToInt32("101011", 2),
            (byte)Convert.ToInt32("011111", 2),
            (byte)Convert.ToInt32("111111", 2)
        };

    private static readonly Dictionary<byte, PathShapeDesc> PathShapeDescs;

    static PathEvaluator()
    {
        PathShapeDescs = new Dictionary<byte, PathShapeDesc>();

        foreach (byte layout in ShapeLayouts)
        {
            byte shape = layout;
            // Six rotations, one per hex side: step i gives -60*i degrees, e.g. step 2 gives -120.
            for (int rotationI = 0; rotationI < 6; ++rotationI)
            {
                int rotation = -rotationI * 60;
                // The layout with value 1 gets an extra 180 degrees, so its step 1 gives -60 + 180
                // = 120.
                if (layout == 1)
                {
                    rotation += 180;
                }

                // Symmetric layouts reach the same mask at several steps; only the first step's
                // angle is kept.
                if (!PathShapeDescs.ContainsKey(shape))
                {
                    PathShapeDescs.Add(shape, new PathShapeDesc(rotation, layout));
                }

                shape = MathHelpers.RotateLeft(shape, 1, 6);
            }
        }
    }

    public static GameObject CellPathsPrefab(KingdomsClient.ClientGridCell cell, bool connected, out float rotation)
    {
        // Seeded from the cell key so repeated calls for one cell pick the same prefab.
        System.Random random = new System.Random((int)cell.Key);
        return PrefabForShape(cell, random, connected, out rotation);        
    }

    private static byte CellPathsShape(GridCell cell)
    {
        byte result = 0;

        for (int neighDir = 0; neighDir < 6; ++neighDir)
        {
            GridCell neigh = cell.Neighbours[neighDir];
            if (neigh == null)
            {
                continue;
            }

            if (neigh.IsPath
                || neigh.IsTown
                || (neigh.IsBridge && (neigh.PathDirection == neigh.DirectionTo(cell) ||
                                       (HexDirection.Opposite(neigh.PathDirection) == neigh.DirectionTo(cell)))))
            {
                result |= (byte)(1 << (neighDir));
            }
        }

        return result;
    }

    private static GameObject PrefabForShape(GridCell cell, System.Random random, bool connected, out float rotation)
    {
        int shape = GetPathShapeDesc(cell, out rotation);
        string prefabName = PrefabNameFromShape(shape);

        PathSection[] sections = connected ? KingdomsClient.ClientRealm.PathSettings.ConnectedPathSections : KingdomsClient.ClientRealm.PathSettings.DisconnectedPathSections;
        GameObject[] prefabs = null;
        foreach (var section in sections)
        {
            // If several sections share the name, the last one wins.
            if (section.Name == prefabName)
            {
                prefabs = section.Prefabs;
            }
        }

        GameObject result = prefabs[random.Next(prefabs.Length)];

        return result;
    }

    private static int GetPathShapeDesc(GridCell cell, out float rotation)
    {
        PathState state = cell.Structure.Path;
        byte mask = state.ExplicitConnectionMask;
        // A mask not produced by any layout rotation falls back to shape 0 with no rotation.
        if (!PathShapeDescs.ContainsKey(mask))
        {
            rotation = 0.0f;
            return 0;
        }

        PathShapeDesc desc = PathShapeDescs[mask];

        // A mask of 0 has no connections to orient by, so the angle comes from the cell's
        // PathDirection, e.g. direction 2 gives -120 degrees.
        rotation = mask != 0 ? desc.Rotation : -cell.PathDirection * 60;

        return desc.ShapeMask;
    }

    private static string PrefabNameFromShape(int shape)
    {
        string shapeString = "Paths";
        for (int i = 0; i < 6; ++i)
        {
            // Bits are written from bit 5 down to bit 0, so shape 1 gives "Paths000001".
            shapeString += ((shape & (1 << (5 - i))) == 0) ? "0" : "1";
        }

        return shapeString;
    }
}
