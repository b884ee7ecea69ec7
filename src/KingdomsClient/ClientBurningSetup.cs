/*
 * Holds burning assets set in the inspector: a shader, two noise textures, projectile and impact
 * prefabs, and particle and reference arrays.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientBurningSetup : MonoBehaviour
    {
        public Shader Shader;
        public Texture NoiseFire;
        public Texture NoiseBlack;
        public GameObject Projectile;
        public GameObject Impact;

        public GameObject[] Particles;
        public GameObject[] BurningRef;
    }
}
