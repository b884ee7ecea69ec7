/*
 * Holds one set of graphics quality values as component fields, so they can be set per platform in
 * the Unity editor and read by other code. It covers realm and battle shadows, seasonal light
 * intensity, water, terrain, grass, cloud shadows, post-processing switches, render size and a
 * pair of FPS values. The only logic is GrassLowQA, which derives the grass quality choice from
 * three of these flags.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class PlatformQualitySettings : MonoBehaviour
    {
        public enum ESoldiersTech
        {
            None,
            SingleMesh,
            Sprites,
            SingleMeshEffect
        }

        public enum ESoldiersQuality
        {
            Low,
            Medium,
            High
        }

        public enum EBattlefieldQuality
        {
            _HQ,
            _MQ,
            _LQ
        }


        public EBattlefieldQuality BattlefieldQuality;
        public ESoldiersTech SoldiersTech;
        public ESoldiersQuality SoldiersQuality = ESoldiersQuality.High;
        


        public WaterQualityType WaterQuality = WaterQualityType.High;
        public int WaterReflectionTextureSize = 512;
        public bool WaterReflection = false;
        public bool WaterEdge = false;
        public bool WaterGeometryEdge = true;
        public bool DrawUnderWater = true;

        public bool HighQuality = true;
        public bool Alpha2Passes = false;
        public bool GLES = false;
        public bool GrassTab = false;
        public bool WheatHighQuality = false;
        public bool LowBatch = true;
        public bool RealmTerrainHighQuality = true;
        public bool RealmBorders = true;
        public int RealmTerrainSegments = 6;
        public bool RealmHighQualityParticles = true;
        public float RealmAutumnLightIntensity = 1;
        public float RealmSpringLightIntensity = 1;
        public float RealmSummerLightIntensity = 1;
        public float RealmWinterLightIntensity = 1;
        public LightShadows RealmShadows = LightShadows.Soft;
        public ShadowProjection RealmShadowsProyection = ShadowProjection.StableFit;
        public float RealmShadowDistance = 750;
        public int RealmShadowCascades;
        /// <summary>
        /// Assigned from a Vector3 through Unity's implicit conversion, so the w component is 0;
        /// the same holds for BattleShadowSplit.
        /// </summary>
        public Vector4 RealmShadowSplit = new Vector3(0.061f, 0.097f, 0.177f);
        /// <summary>
        /// ShadowResolution here is the nested enum declared below, not UnityEngine's type of the
        /// same name, because inside this class the nested name takes precedence.
        /// </summary>
        public ShadowResolution RealmShadowResolution = ShadowResolution.High;
        public bool RealmFog = true;

        public LightShadows BattleShadows = LightShadows.Soft;
        /// <summary>
        /// Unlike the realm projection this field has no initializer, so it starts as the first
        /// ShadowProjection value unless set in the inspector.
        /// </summary>
        public ShadowProjection BattleShadowsProyection;
        public float BattleShadowDistance = 300;
        public int BattleShadowCascades;
        public Vector4 BattleShadowSplit = new Vector3(0.061f, 0.097f, 0.177f);
        public ShadowResolution BattleShadowResolution = ShadowResolution.High;
        public float BattleAutumnLightIntensity = 1;
        public float BattleSpringLightIntensity = 1;
        public float BattleSummerLightIntensity = 1;
        public float BattleWinterLightIntensity = 1;

        public bool BattleFog = true;

        public int MasterTextureLimit;
        public int AntiAliasing;
        public AnisotropicFiltering Anisotropic;
        public BlendWeights BlendWeights = BlendWeights.OneBone;

        public bool BattleAnimationHalfFrames = false;

        public bool MQBattleHighAssets;
        public bool MQBattleGrassAssets;

        public bool CloudShadows = true;
        public int CloudSlices = 1;

        public bool PostProColorCorrectionCurves = false;
        public bool PostProBloom = true;
        public bool PostProScreenOverlay = true;
        public bool PostProDepthOfField = true;
        public bool PostProColorCorrectionLut = true;
        public bool PostProContrastEnhance = true;
        public bool PostProGlobalFog = true;


        public Vector2 RealmRenderSize = new Vector2(1, 1);
        public Vector2 BattleRenderSize = new Vector2(1, 1);
        public Vector2 SemaforeFPS = new Vector2(25, 30);

        /// <summary>
        /// Only two levels, so WaterQuality is either Low or High.
        /// </summary>
        public enum WaterQualityType
        {
            Low,
            High
        }
        public enum ShadowResolution
        {
            VeryHigh,
            High,
            Medium,
            Low
        }

        /// <summary>
        /// True when the platform is GLES or realm terrain is not high quality, unless GrassTab is
        /// set, which always makes it false; e.g. GLES on with GrassTab off gives true.
        /// </summary>
        public bool GrassLowQA
        {
            get
            {
                return (GLES || !RealmTerrainHighQuality) && !GrassTab;
            }
        }
    }
}
