/*
 * Inspector-tuned vegetation settings: points per cell with rotation and position jitter; chances,
 * scales, scale variation and flip switches for forest, grass, sand, barren, wheat and stump
 * features; amounts and radii for water lilies; and vertex blend colour and amount arrays for each
 * model kind. It has no behaviour. The initialisers are only defaults, because values saved on the
 * component in Unity override them.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ClientVegetationSetup : MonoBehaviour
	{
		/// <summary>
		/// Stored as an int, so the count per cell is always a whole number; it defaults to 5.
		/// </summary>
		public int VegetationPointsPerCell = 5;
		public float VegetationPointsRotation = 30;
		/// <summary>
		/// The Percent fields hold whole-percent defaults such as 25, 80 or 95, not fractions from
		/// 0 to 1.
		/// </summary>
		public float VegetationPointsPositionRandomPercent = 25;

		public float ForestScaleFactor = 1f;
		/// <summary>
		/// The default maximum of 2 is twice the default scale factor of 1.
		/// </summary>
		public float ForestMaximumScale = 2f;
		public float ForestTreeChancePercent = 80;
		public float ForestPineTreeChancePercent = 80;
		public bool ForestTreeFlip = true;
		public float ForestTreeScaleVariationPercent = 5;

		public float ForestMaximumLevelForBushesPercent = 50;
		public float ForestBushChancePercent = 50;

		/// <summary>
		/// Grass, sand and barren each have their own copy of the same group of settings, with
		/// identical defaults: a 3 percent feature chance, 20 percent bush share, start index 10,
		/// and rock scale 1.2.
		/// </summary>
		public float GrassFeatureChancePercent = 3;
		public float GrassFeatureIsBushChancePercent = 20;
		public int GrassRockModelStartIndex = 10;
		public float BushScaleFactor = 1f;
		public float BushScaleVariationPercent = 5;
		public bool BushFlip = true;
		public float RockScaleFactor = 1.2f;
		public float RockScaleVariationPercent = 5;
		public bool RockFlip = true;
		public float WheatScaleFactor = 1f;
		public float WheatChancePercent = 95;

		public float StumpScaleFactor = 1f;
		public float StumpChancePercent = 90;
		public float StumpScaleVariationPercent = 5;

		public float SandFeatureChancePercent = 3;
		public float SandFeatureIsBushChancePercent = 20;
		public int SandRockModelStartIndex = 10;
		public float SandBushScaleFactor = 1f;
		public float SandBushScaleVariationPercent = 5;
		public bool SandBushFlip = true;
		public float SandRockScaleFactor = 1.2f;
		public float SandRockScaleVariationPercent = 5;
		public bool SandRockFlip = true;

		public float BarrenFeatureChancePercent = 3;
		public float BarrenFeatureIsBushChancePercent = 20;
		public int BarrenRockModelStartIndex = 10;
		public float BarrenBushScaleFactor = 1f;
		public float BarrenBushScaleVariationPercent = 5;
		public bool BarrenBushFlip = true;
		public float BarrenRockScaleFactor = 1.2f;
		public float BarrenRockScaleVariationPercent = 5;
		public bool BarrenRockFlip = true;

		public float WaterLillyRadius = 0.4f;
		/// <summary>
		/// Each Vector2 holds two amounts: 5 and 10 by default for lilies, and 15 and 20 for reeds.
		/// </summary>
		public Vector2 WaterLillyAmount = new Vector2(5, 10);
		public float WaterLillyReedRadius = 0.5f;
		public Vector2 WaterLillyReedAmount = new Vector2(15, 20);

		/// <summary>
		/// Defaults to zero percent.
		/// </summary>
		public float OwnCellVegetationBoostPercent = 0F;

		// Wheat
		public float WheatScaleVariationPercent;
		/// <summary>
		/// WheatFlip, StumpFlip and WheatScaleVariationPercent have no initialiser, so they start
		/// at false and 0, unlike the other Flip switches, which start true.
		/// </summary>
		public bool WheatFlip;

		// Stumps
		public bool StumpFlip;

		/// <summary>
		/// Most kinds pair a Colours array with an Amounts array; the burnt sets, including
		/// WheatBurnt, have colours only.
		/// </summary>
		public Color[] DeciduousTreeVertexBlendColours;
		public float[] DeciduousTreeVertexBlendAmounts;
		public Color[] DeciduousTreeBurntVertexBlendColours;

		public Color[] PineTreeVertexBlendColours;
		public float[] PineTreeVertexBlendAmounts;
		public Color[] PineTreeBurntVertexBlendColours;

		public Color[] BushVertexBlendColours;
		public float[] BushVertexBlendAmounts;
		public Color[] RockVertexBlendColours;
		public float[] RockVertexBlendAmounts;

		public Color[] WheatGrow1VertexBlendColours;
		public float[] WheatGrow1VertexBlendAmounts;
		public Color[] WheatGrow2VertexBlendColours;
		public float[] WheatGrow2VertexBlendAmounts;
		public Color[] WheatFullVertexBlendColours;
		public float[] WheatFullVertexBlendAmounts;
		public Color[] WheatDeadVertexBlendColours;
		public float[] WheatDeadVertexBlendAmounts;
		public Color[] WheatBurntVertexBlendColours;

		public Color[] PineStumpVertexBlendColours;
		public float[] PineStumpVertexBlendAmounts;
		public Color[] DeciduousStumpVertexBlendColours;
		public float[] DeciduousStumpVertexBlendAmounts;

		public Color[] SandBushVertexBlendColours;
		public float[] SandBushVertexBlendAmounts;
		public Color[] SandRockVertexBlendColours;
		public float[] SandRockVertexBlendAmounts;

		public Color[] BarrenBushVertexBlendColours;
		public float[] BarrenBushVertexBlendAmounts;
		public Color[] BarrenRockVertexBlendColours;
		public float[] BarrenRockVertexBlendAmounts;
	}
}
