using KingdomsRealm;
using KingdomsShared;
using UnityEngine;

namespace KingdomsRealmServer
{
    public class ServerBridgeSetupWrapper : MonoBehaviour
    {
    }
}
