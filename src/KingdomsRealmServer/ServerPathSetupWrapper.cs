using KingdomsRealm;
using KingdomsShared;
using UnityEngine.Networking;
using UnityEngine;

namespace KingdomsRealmServer
{
    public class ServerPathSetupWrapper : MonoBehaviour
    {
    }
}
