/*
 * Holds cloud-shadow prefabs and motion settings. Shadows drift by default at (2, 0, -0.2), with
 * scales between 15 and 20 on x and z, a 90-degree angle value, and a 5 by 3 cloud layout.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCloudShadowSetup : MonoBehaviour
    {
        public GameObject[] CloudShadowModels;
        public Vector3 CloudShadowVelocity = new Vector3(2, 0, -0.2f);
        public Vector3 CloudShadowScaleMin = new Vector3(15, 0, 15);
        public Vector3 CloudShadowScaleMax = new Vector3(20, 0, 20);
        public float RangAngle = 90.0f;
        public int CloudWidth = 5;
        public int CloudHeight = 3;
    }
}
