/*
 * Inspector-set colours, materials, sky reflection texture and waterfall prefab arrays for water
 * rendering, held as plain public fields with no behaviour of their own.
 */
using UnityEngine;

public class ClientWaterSetupQuality : MonoBehaviour
{
	public Color WaterDeepColor;
	public Color WaterDeepColorDeep;
	public Color WaterBankColor;
	public Color WaterFallColor;
	public Color WaterShallowColor;
	public Color SeaWaterShallowColor;
	public Color WaterSeaColorSummer;
	public Material WaterMaterial;
	public Material WaterWavesMaterial;
	public Material MaterialSkyReflection;
	public Texture TextureSkyReflection;
	public Material SeaWaterMaterial;
	public Material SeaWavesMaterial;
	public Material WaterfallMaterial;
	public Color WetColor;
	public Material WetMaterial;
	public Color WetGrassColorUp;
	public Color WetGrassColorDown;
	public Material WetGrassMaterial;
	/// <summary>
	/// Each waterfall shape (outer corner, inner corner, straight) has its own array of prefab
	/// variants, filled in the inspector.
	/// </summary>
	public GameObject[] WaterfallOuterCornerPrefab;
	public GameObject[] WaterfallInnerCornerPrefab;
	public GameObject[] WaterfallStraightPrefab;
}
