/*
 * Holds inspector-set tuning values and has no logic of its own. The values are percentages,
 * random displacement limits, offsets from water, an edge subdivision count, a noise scale, scale
 * ranges and paired colors for reeds and rocks.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientBankContourSetup : MonoBehaviour
{
    public float BlankPercentage;
    public float ReedPercentage;
    public float MaximumReedRandomDisplacement;
    public float MaximumBoulderRandomDisplacement;
    public float ReedsOffsetFromWater;
    public float BoulderOffsetFromWater;
    public int EdgeSubdivisions;
    public float NoiseScale;
    public float MinReedScaleX;
    public float MaxReedScaleX;
    public float MinReedScaleY;
    public float MaxReedScaleY;
    public float ReedOffsetY;
    public float MinRockScale;
    public float MaxRockScale;
    public Color RockColorA;
    public Color RockColorB;
    public Color ReedsColorA;
    public Color ReedsColorB;
}
