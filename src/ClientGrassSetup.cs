/*
 * Holds a grass level count and a blending maximum, with defaults of 10 and 0.4.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientGrassSetup : MonoBehaviour
{
    public int NumGrassLevels = 10;
    public float GrassBlendingMax = 0.4f;
}
