using KingdomsRealm;
using KingdomsShared;
using UnityEngine;
using KingdomsShared;

namespace KingdomsRealmServer
{
    public class ServerCattleFarmSetupWrapper : MonoBehaviour
    {
    }
}
