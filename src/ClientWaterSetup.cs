using UnityEngine;

/// <summary>
/// Tuning values for river, sea and waterfall geometry.
/// </summary>
public class ClientWaterSetup : MonoBehaviour
{
	public float RiverRandomness;
	public float WaterSeaColorDistance;
	public float WaterSeaWavesMaxHeight;
	public float DeepWaterColorStep = 0.04f;
	public float RiverWidth = 6;
	public float WaterfallStraightOffsetHeight = 0.2f;
	public float WaterfallOuterOffsetHeight = 0.2f;
	public float WaterfallInnerOffsetHeight = 0.3f;
	public float WaterfallOffset = 2;
	public float WaterDeepScale = 0.75f; //para las acciones del agua, las olas se cogen un poco mas grandes que el WaterLocalScale
	public float WaterDeepEdgeScale = 1.25f; //para las acciones del agua, los bordes de la parte profunda se coge asi
	public float WaterShallowEdgeScale = 1.25f; //para las acciones del agua, los bordes de la parte interior se coge asi
	public float WaterFallScale = 1.25f; //escala de las cataratas
	public float WaterFlyingScale = 1.5f; //escala de los magic reeds
	public float WaterModWaves = 2; //velocidad de las ondas que se desplazan por el cauce
	public float SeaWaterEdgeScale = 1.4f; //el borde de las olas del mar tien esta escala
	/// <summary>
	/// Whole-number gap allowed between water planes.
	/// </summary>
	public int WaterToleranceBetweenPlanes = 1;
}
