/*
 * Inspector fields for display setup: small-screen values and a DPI threshold.
 */
using UnityEngine;

namespace KingdomsClient 
{
    public class ClientDisplaySetup : MonoBehaviour
    {
        public SmallScreenSettings SmallScreenSettings;
        public float ScaleThresholdDPI = 150.0f;
    }
}
