using KingdomsRealm;
using UnityEngine;
using KingdomsShared;

namespace KingdomsRealmServer
{
    public class ServerSheepFarmSetupWrapper : MonoBehaviour
    {
    }
}
