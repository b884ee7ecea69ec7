/*
 * Holds stained-glass materials, number textures, and rotation and animation speeds set in the
 * inspector, with no behavior.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientCelebrationSetup : MonoBehaviour
{
    public Material[] StainedNumberSlots;
    public Texture[] StainedNumbers;
    public float RotationMax = 45.0f;
    public float RotationVel = 0.5f;

    public float StaindglassVel = 6.0f;
}
