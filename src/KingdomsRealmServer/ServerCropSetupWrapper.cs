/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using KingdomsRealm;

namespace KingdomsRealmServer
{
    public class ServerCropSetupWrapper : UnityEngine.MonoBehaviour
    {
    }
}
