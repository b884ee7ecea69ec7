using KingdomsRealm;
using KingdomsShared;
using UnityEngine;

namespace KingdomsRealmServer
{
    public class ServerDigsiteSetupWrapper : MonoBehaviour
    {
    }
}
