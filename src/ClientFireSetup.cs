/*
 * Holds inspector-assigned fire prefab arrays, grouped by what burns.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientFireSetup : MonoBehaviour
{
    public GameObject[] CropFires;
    public GameObject[] PineTreeFires;
    public GameObject[] DecidiousTreeFires;
}
