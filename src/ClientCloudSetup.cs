/*
 * Holds a per-axis position offset, three extrusion distances and one material for clouds, all set
 * in the inspector.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientCloudSetup : MonoBehaviour
{
    public float PositionOffsetX;
    public float PositionOffsetY;
    public float PositionOffsetZ;

    public float ExtrusionDistance1;
    public float ExtrusionDistance2;
    public float ExtrusionDistance3;

    public Material Material;
}
