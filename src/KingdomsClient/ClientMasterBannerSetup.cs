using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Master banner prefab and its reference objects.
    /// </summary>
    public class ClientMasterBannerSetup : MonoBehaviour
    {
        public GameObject MasterBanner;

        public GameObject[] MasterBannersRef;
    }
}
