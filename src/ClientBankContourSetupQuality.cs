/*
 * Holds inspector-assigned reed and boulder prefab arrays, with no behavior.
 */
using KingdomsRealm;
using UnityEngine;

public class ClientBankContourSetupQuality : MonoBehaviour
{
    public GameObject[] ReedModels;
    public GameObject[] BoulderModels;
}
