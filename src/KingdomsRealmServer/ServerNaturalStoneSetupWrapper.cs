/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using KingdomsRealm;
using UnityEngine;


namespace KingdomsRealmServer
{
    public class ServerNaturalStoneSetupWrapper : MonoBehaviour
    {
    }
}
