using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Prefab sets for huntable animals.
    /// </summary>
    public class ClientHuntingSetup : MonoBehaviour
    {
        public GameObject[] BearModels;
        public GameObject[] BoarModels;
        public GameObject[] WolfModels;
    }
}
