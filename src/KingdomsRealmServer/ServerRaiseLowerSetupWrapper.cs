/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;


namespace KingdomsRealmServer
{
    public class ServerRaiseLowerSetupWrapper : MonoBehaviour
    {
    }
}
