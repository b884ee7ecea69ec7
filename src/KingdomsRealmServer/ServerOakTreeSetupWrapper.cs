using KingdomsRealm;
using KingdomsShared;
using UnityEngine;

namespace KingdomsRealmServer
{
    public class ServerOakTreeSetupWrapper : MonoBehaviour
    {
    }
}
