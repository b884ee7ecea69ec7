using KingdomsRealm;
using KingdomsShared;

namespace KingdomsRealmServer
{
    public class ServerCropSetupWrapper : UnityEngine.MonoBehaviour
    {
    }
}
