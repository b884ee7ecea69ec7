/*
 * Holds inspector-assigned fishing and docked boat prefab arrays, with no behavior.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientBoatsSetup : MonoBehaviour
{
    public GameObject[] FishingBoatModels;
    public GameObject[] DockedBoatModels;
}
