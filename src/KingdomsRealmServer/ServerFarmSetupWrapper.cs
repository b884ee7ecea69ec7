using KingdomsRealm;
using KingdomsShared;
using UnityEngine;
using NodeData = KingdomsRealm.NodeData;


namespace KingdomsRealmServer
{
    public class ServerFarmSetupWrapper : MonoBehaviour
    {
    }
}
