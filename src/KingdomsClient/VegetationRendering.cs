/*
 * Scatters vegetation models (bushes, rocks, trees, stumps and wheat) over a hex grid of cells and
 * adds them to rendering sections as batched models. The constructor builds model lists from the
 * quality settings and four terrain placement profiles from the vegetation settings. It then lays
 * a rotated, jittered lattice of sample points over the map and stores each point in the cell that
 * contains it, with weighted influences from that cell and nearby neighbours. Update is called per
 * cell. It picks one vegetation type for each point by a weighted random draw over those
 * influences and passes the point to the placement method for that type. OnCellLocksUpdated
 * rebuilds every point list, and Destroy discards them.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class VegetationRendering
	{
		/// <summary>
		/// Placement profile for one terrain kind. It holds the chance that a point gets anything,
		/// the chance that it gets a billboard rather than an object, and the model pool, scale,
		/// flip and colour-blend tables for each branch. Because this is a struct, assigning one
		/// profile to another copies the fields, but the arrays stay shared.
		/// </summary>
		private struct TypePlaceElement
		{
			/// <summary>
			/// Percent chance that a point gets any model at all; PlaceElement divides it by 100
			/// and compares it with a random draw.
			/// </summary>
			public float ChancePercent;

			/// <summary>
			/// Percent chance, once a model is placed, that it comes from BillboardInfos rather
			/// than ObjectInfos. The settings feed it from their "IsBush" chance values.
			/// </summary>
			public float ChanceIsBillboardPercent;

			public BatchModelInfo[] BillboardInfos;

			public float BillboardScaleFactor;

			public float BillboardScaleVariationPercent;

			public Color[] BillboardVertexBlendColours;

			public float[] BillboardVertexBlendAmounts;

			public bool BillboardFlip;

			public BatchModelInfo[] ObjectInfos;

			/// <summary>
			/// Offset into ObjectInfos; only models at this index or later are ever chosen. For
			/// example, with 5 object models and a start index of 2, only indices 2 to 4 can be
			/// picked.
			/// </summary>
			public int ObjectModelStartIndex;

			public float ObjectScaleFactor;

			public float ObjectScaleVariationPercent;

			public Color[] ObjectVertexBlendColours;

			public float[] ObjectVertexBlendAmounts;

			public bool ObjectFlip;
		}

		/// <summary>
		/// Per-type accumulator used while examining one vegetation point. Amount sums the
		/// influence weights for the type. DecayNormal and Progress are overwritten on each add. It
		/// is a class so that dictionary entries can be updated in place.
		/// </summary>
		private class VegetationInfo
		{
			public float Amount;
			public float DecayNormal;
			public float Progress;

			public VegetationInfo(float amount, float decayNormal, float progress)
			{
				this.Amount = amount;
				this.DecayNormal = decayNormal;
				this.Progress = progress;
			}
		}

		/// <summary>
		/// Profiles are filled in by the constructor. Update rewrites their blend-colour arrays
		/// from the settings before each use.
		/// </summary>
		private VegetationRendering.TypePlaceElement m_placeElementGrass;

		private VegetationRendering.TypePlaceElement m_placeElementSand;

		private VegetationRendering.TypePlaceElement m_placeElementBarren;

		/// <summary>
		/// Built as a copy of the barren profile, with its chances changed according to the water
		/// quality setting.
		/// </summary>
		private VegetationRendering.TypePlaceElement m_placeElementWetLand;

		/// <summary>
		/// Model lists are created once from the quality settings. The bush list serves both as
		/// grass billboards and as forest undergrowth.
		/// </summary>
		private readonly BatchModelInfo[]m_decidTreeInfos;

		private readonly BatchModelInfo[]m_pineTreeInfos;

		private readonly BatchModelInfo[]m_bushInfos;

		private readonly BatchModelInfo[]m_rockInfos;
		
		private readonly BatchModelInfo[]m_sandBushInfos;

		private readonly BatchModelInfo[]m_sandRockInfos;
		
		private readonly BatchModelInfo[]m_barrenBushInfos;

		private readonly BatchModelInfo[]m_barrenRockInfos;

		private readonly BatchModelInfo[]m_wheatGrow1Infos;
		
		private readonly BatchModelInfo[]m_wheatGrow2Infos;

		private readonly BatchModelInfo[]m_wheatFullInfos;

		private readonly BatchModelInfo[]m_decidStumpInfos;

		private readonly BatchModelInfo[]m_pineStumpInfos;

		/// <summary>
		/// Grid whose cells hold the vegetation point lists. It is assigned only after the
		/// constructor has built the points.
		/// </summary>
		private readonly ClientHexGrid m_hexGrid;

		public VegetationRendering(RealmRendering realmRendering, ClientHexGrid hexGrid)
		{
			// Model lists come from the quality-specific settings, while chances, scales and
			// colours come from the general vegetation settings.
			ClientVegetationSetupQuality clientVegetationSetupQuality = ClientRealm.VegetationSettingsQuality;
			this.m_decidTreeInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.DeciduousTreeModels);
			this.m_pineTreeInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.PineTreeModels);
			this.m_bushInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.BushModelsInDescendingSize);
			this.m_rockInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.RockModelsInDescendingSize);
			
			this.m_sandBushInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.SandBushModelsInDescendingSize);
			this.m_sandRockInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.SandRockModelsInDescendingSize);
			
			this.m_barrenBushInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.BarrenBushModelsInDescendingSize);
			this.m_barrenRockInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.BarrenRockModelsInDescendingSize);

			this.m_wheatGrow1Infos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.WheatGrow1Models);
			this.m_wheatGrow2Infos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.WheatGrow2Models);
			this.m_wheatFullInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.WheatFullModels);

			this.m_decidStumpInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.DeciduousStumpModels);
			this.m_pineStumpInfos = realmRendering.CreateModelInfos(clientVegetationSetupQuality.PineStumpModels);

			ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;

			this.m_placeElementGrass.ChancePercent = clientVegetationSetup.GrassFeatureChancePercent;
			
			this.m_placeElementGrass.ChanceIsBillboardPercent = clientVegetationSetup.GrassFeatureIsBushChancePercent;
			
			// Billboards
			this.m_placeElementGrass.BillboardInfos = this.m_bushInfos;
			this.m_placeElementGrass.BillboardScaleFactor = clientVegetationSetup.BushScaleFactor;
			this.m_placeElementGrass.BillboardScaleVariationPercent = clientVegetationSetup.BushScaleVariationPercent;
			this.m_placeElementGrass.BillboardFlip = clientVegetationSetup.BushFlip;
			this.m_placeElementGrass.BillboardVertexBlendColours = clientVegetationSetup.BushVertexBlendColours;
			this.m_placeElementGrass.BillboardVertexBlendAmounts = clientVegetationSetup.BushVertexBlendAmounts;
			
			// Objects
			this.m_placeElementGrass.ObjectInfos = this.m_rockInfos;
			this.m_placeElementGrass.ObjectScaleFactor = clientVegetationSetup.RockScaleFactor;
			this.m_placeElementGrass.ObjectScaleVariationPercent = clientVegetationSetup.RockScaleVariationPercent;
			this.m_placeElementGrass.ObjectFlip = clientVegetationSetup.RockFlip;
			this.m_placeElementGrass.ObjectVertexBlendColours = clientVegetationSetup.RockVertexBlendColours;
			this.m_placeElementGrass.ObjectVertexBlendAmounts = clientVegetationSetup.RockVertexBlendAmounts;
			// Grass rocks may skip the first models of the shared rock list; see
			// ObjectModelStartIndex.
			this.m_placeElementGrass.ObjectModelStartIndex = clientVegetationSetup.GrassRockModelStartIndex;

			
			// Sand
			this.m_placeElementSand.ChancePercent = clientVegetationSetup.SandFeatureChancePercent;
			
			this.m_placeElementSand.ChanceIsBillboardPercent = clientVegetationSetup.SandFeatureIsBushChancePercent;
			
			// Billboards
			this.m_placeElementSand.BillboardInfos = this.m_sandBushInfos;
			this.m_placeElementSand.BillboardScaleFactor = clientVegetationSetup.SandBushScaleFactor;
			this.m_placeElementSand.BillboardScaleVariationPercent = clientVegetationSetup.SandBushScaleVariationPercent;
			this.m_placeElementSand.BillboardFlip = clientVegetationSetup.SandBushFlip;
			this.m_placeElementSand.BillboardVertexBlendColours = clientVegetationSetup.SandBushVertexBlendColours;
			this.m_placeElementSand.BillboardVertexBlendAmounts = clientVegetationSetup.SandBushVertexBlendAmounts;
			
			// Objects
			this.m_placeElementSand.ObjectInfos = this.m_sandRockInfos;
			this.m_placeElementSand.ObjectScaleFactor = clientVegetationSetup.SandRockScaleFactor;
			this.m_placeElementSand.ObjectScaleVariationPercent = clientVegetationSetup.SandRockScaleVariationPercent;
			this.m_placeElementSand.ObjectFlip = clientVegetationSetup.SandRockFlip;
			this.m_placeElementSand.ObjectVertexBlendColours = clientVegetationSetup.SandRockVertexBlendColours;
			this.m_placeElementSand.ObjectVertexBlendAmounts = clientVegetationSetup.SandRockVertexBlendAmounts;
			this.m_placeElementSand.ObjectModelStartIndex = clientVegetationSetup.SandRockModelStartIndex;
			
			// Barren

			this.m_placeElementBarren.ChancePercent = clientVegetationSetup.BarrenFeatureChancePercent;
			this.m_placeElementBarren.ChanceIsBillboardPercent = clientVegetationSetup.BarrenFeatureIsBushChancePercent;

			// Billboards
			this.m_placeElementBarren.BillboardInfos = this.m_barrenBushInfos;
			this.m_placeElementBarren.BillboardScaleFactor = clientVegetationSetup.BarrenBushScaleFactor;
			this.m_placeElementBarren.BillboardScaleVariationPercent = clientVegetationSetup.BarrenBushScaleVariationPercent;
			this.m_placeElementBarren.BillboardFlip = clientVegetationSetup.BarrenBushFlip;
			this.m_placeElementBarren.BillboardVertexBlendColours = clientVegetationSetup.BarrenBushVertexBlendColours;
			this.m_placeElementBarren.BillboardVertexBlendAmounts = clientVegetationSetup.BarrenBushVertexBlendAmounts;

			// Objects
			this.m_placeElementBarren.ObjectInfos = this.m_barrenRockInfos;
			this.m_placeElementBarren.ObjectScaleFactor = clientVegetationSetup.BarrenRockScaleFactor;
			this.m_placeElementBarren.ObjectScaleVariationPercent = clientVegetationSetup.BarrenRockScaleVariationPercent;
			this.m_placeElementBarren.ObjectFlip = clientVegetationSetup.BarrenRockFlip;
			this.m_placeElementBarren.ObjectVertexBlendColours = clientVegetationSetup.BarrenRockVertexBlendColours;
			this.m_placeElementBarren.ObjectVertexBlendAmounts = clientVegetationSetup.BarrenRockVertexBlendAmounts;
			this.m_placeElementBarren.ObjectModelStartIndex = clientVegetationSetup.BarrenRockModelStartIndex;
			
			// Wetland
			this.m_placeElementWetLand = this.m_placeElementBarren;
			// Low water quality doubles the feature chance and quarters the billboard chance; for
			// example, 10% and 40% become 20% and 10%. Other quality levels only double the
			// billboard chance, so 40% becomes 80%.
			if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Low)
			{
				this.m_placeElementWetLand.ChancePercent *= 2f;
				this.m_placeElementWetLand.ChanceIsBillboardPercent /= 4f;
			}
			else
			{
				this.m_placeElementWetLand.ChanceIsBillboardPercent *= 2f;
			}

			// CreatePointsGrid works on the grid passed in, so it can run before m_hexGrid is
			// assigned. Destroy and OnCellLocksUpdated rely on m_hexGrid being set afterwards.
			this.CreatePointsGrid(hexGrid);
			this.m_hexGrid = hexGrid;
		}

		/// <summary>
		/// Clears and nulls every cell's point list. Update returns early for a cell whose list is
		/// null, so no vegetation is produced until the points are rebuilt. Every grid cell is cast
		/// to ClientGridCell.
		/// </summary>
		public void Destroy()
		{
			GridCell[,] cells = this.m_hexGrid.Cells;
			int length = cells.GetLength(0);
			int length2 = cells.GetLength(1);
			for (int i = 0; i < length; i++)
			{
				for (int j = 0; j < length2; j++)
				{
					ClientGridCell clientGridCell = (ClientGridCell)cells[i, j];
					if (clientGridCell.VegetationPoints != null)
					{
						clientGridCell.VegetationPoints.Clear();
						clientGridCell.VegetationPoints = null;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the points for the whole grid from scratch. Any lists previously held by cells
		/// are replaced.
		/// </summary>
		public void OnCellLocksUpdated()
		{
			this.CreatePointsGrid(this.m_hexGrid);
		}

		/// <summary>
		/// Regenerates all vegetation for one cell into the section. The layout depends on the
		/// order in which values are drawn from random, so reordering the draws changes what
		/// appears even when the seed is the same.
		/// </summary>
		public void Update(RealmRenderingSection section, ClientGridCell cell, System.Random random)
		{
			// Disable if region is closed
			if (!section.ParentRegion.IsOpen)
			{
				return;
			}
			// Vegetation has not been geneerated
			if (cell.VegetationPoints == null)
			{
				return;
			}
			if (cell.LockType == GridCellLockingType.HardLocked)
			{
				return;
			}
			// Tree positions are rebuilt by PlaceForestElement, which records only trees, not
			// bushes.
			cell.PositionTrees.Clear();
			// One dictionary is reused for each point and cleared at the end of the point loop.
			Dictionary<VegetationType, VegetationRendering.VegetationInfo> dictionary = new Dictionary<VegetationType, VegetationRendering.VegetationInfo>();
			// Counts placed trees. It decides below whether extra trees must be forced in.
			int num = 0;
			foreach (GridCellVegetationPoint current in cell.VegetationPoints)
			{
				// Records the type contributed by the updated cell itself. It stays None if that
				// cell is a path or does not appear among the point's influences.
				VegetationType vegetationType = VegetationType.None;
				foreach (GridCellVegetationPoint.Influence influence in current.Influences)
				{
					VegetationType vegetationType2 = VegetationType.None;
					float amount = influence.Amount;
					// Path cells keep the type None. Their weight still goes into the None bucket,
					// and the placement switch has no case for None, so a draw landing there
					// places nothing.
					if (!influence.Cell.IsPath)
					{
						switch (influence.Cell.CellType)
						{
						case GridCellType.Barren:
						case GridCellType.Riverbed:
							if (influence.Cell.IsWetLand)
							{
								vegetationType2 = VegetationType.WetLand;
							}
							else
							{
								vegetationType2 = VegetationType.Barren;
							}
							break;
						case GridCellType.Sand:
							vegetationType2 = VegetationType.Sand;
							break;
						case GridCellType.Grass:
						case GridCellType.Path:
							// Grass or path cell types count as grass only when GrassLevel is
							// above 5. For example, a level of 3 gives Barren.
							vegetationType2 = ((influence.Cell.GrassLevel > 5) ? VegetationType.Grass : VegetationType.Barren);
							break;
						case GridCellType.DecidForest:
							vegetationType2 = VegetationType.DecidTree;
							// Forest weight is scaled by the producer's rank, so a low-rank forest
							// falls to or below the bush threshold; see ForestAmount.
							amount *= this.ForestAmount(influence.Cell.ClientStructure.Producer);
							break;
						case GridCellType.PineForest:
							vegetationType2 = VegetationType.PineTree;
							amount *= this.ForestAmount(influence.Cell.ClientStructure.Producer);
							break;
						case GridCellType.Crop:
							// With high-quality wheat enabled, crop cells stay None and this code
							// places no wheat. Otherwise the weight is 1 only when the updated
							// cell is itself a crop; at 0 the wheat bucket can never be drawn, so
							// neighbouring crops cannot spread wheat into other cells.
							if (!Client.PlatformQualitySettings.WheatHighQuality)
							{
								vegetationType2 = VegetationType.Wheat;
								amount = ((cell.CellType == GridCellType.Crop) ? 1f : 0f);
							}
							break;
						case GridCellType.DecidStumps:
							vegetationType2 = VegetationType.DecidTreeStump;
							break;
						case GridCellType.PineStumps:
							vegetationType2 = VegetationType.PineTreeStump;
							break;
						}
					}
					if (influence.Cell == cell)
					{
						vegetationType = vegetationType2;
					}
					// Decay and progress come from the updated cell, not from the influencing
					// cell, and only when that cell is a producer. Every type in the dictionary
					// therefore carries the same values.
					float decayNormal = 0f;
					float progress = 0f;
					if (cell.IsProducer)
					{
						decayNormal = cell.DecayNormal;
						progress = cell.ProductionProgress;
					}
					// Weights are summed per type across the influences. For example, two grass
					// neighbours at 0.3 and 0.2 give Grass 0.5.
					if (!dictionary.ContainsKey(vegetationType2))
					{
						dictionary.Add(vegetationType2, new VegetationRendering.VegetationInfo(amount, decayNormal, progress));
					}
					else
					{
						dictionary[vegetationType2].Amount += amount;
						dictionary[vegetationType2].DecayNormal = decayNormal;
						dictionary[vegetationType2].Progress = progress;
					}
				}
				// Roulette draw over the buckets. A value in [0, TotalInfluence) is walked through
				// the buckets in enumeration order, subtracting each amount until one exceeds the
				// remainder. With Grass 0.6, Sand 0.4 and a roll of 0.7, the remainder after Grass
				// is 0.1, which is below 0.4, so Sand is chosen.
				float num2 = current.TotalInfluence * (float)random.NextDouble();
				// These defaults apply when no bucket is reached. That can happen because forest
				// and crop scaling make the bucket sum differ from TotalInfluence.
				VegetationType vegetationType3 = VegetationType.Grass;
				float num3 = 1f;
				float decayNormal2 = 0f;
				float progress2 = 0f;
				foreach (KeyValuePair<VegetationType, VegetationRendering.VegetationInfo> current2 in dictionary)
				{
					if (num2 < current2.Value.Amount)
					{
						vegetationType3 = current2.Key;
						num3 = current2.Value.Amount;
						decayNormal2 = current2.Value.DecayNormal;
						progress2 = current2.Value.Progress;
						break;
					}
					num2 -= current2.Value.Amount;
				}
				if (vegetationType3 != vegetationType)
				{
					// With OwnCellVegetationBoostPercent chance, the draw is replaced by the
					// updated cell's own type, which biases each cell toward its own vegetation.
					if (random.NextDouble() < ClientRealm.VegetationSettings.OwnCellVegetationBoostPercent / 100f)
					{
						vegetationType3 = vegetationType;
						num3 = dictionary[vegetationType3].Amount;
						decayNormal2 = dictionary[vegetationType3].DecayNormal;
						progress2 = dictionary[vegetationType3].Progress;
					}
				}
				switch (vegetationType3)
				{
				case VegetationType.WetLand:
				{
					// Blend arrays are read from the settings at every placement, so the profiles
					// follow the current settings values. Wetland uses the barren colours.
					ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;
					this.m_placeElementWetLand.BillboardVertexBlendColours = clientVegetationSetup.BarrenBushVertexBlendColours;
					this.m_placeElementWetLand.BillboardVertexBlendAmounts = clientVegetationSetup.BarrenBushVertexBlendAmounts;
					this.m_placeElementWetLand.ObjectVertexBlendColours = clientVegetationSetup.BarrenRockVertexBlendColours;
					this.m_placeElementWetLand.ObjectVertexBlendAmounts = clientVegetationSetup.BarrenRockVertexBlendAmounts;
					this.PlaceElement(cell, this.m_placeElementWetLand, section, current, random);
					break;
				}
				case VegetationType.Barren:
				{
					ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;
					this.m_placeElementBarren.BillboardVertexBlendColours = clientVegetationSetup.BarrenBushVertexBlendColours;
					this.m_placeElementBarren.BillboardVertexBlendAmounts = clientVegetationSetup.BarrenBushVertexBlendAmounts;
					this.m_placeElementBarren.ObjectVertexBlendColours = clientVegetationSetup.BarrenRockVertexBlendColours;
					this.m_placeElementBarren.ObjectVertexBlendAmounts = clientVegetationSetup.BarrenRockVertexBlendAmounts;
					this.PlaceElement(cell, this.m_placeElementBarren, section, current, random);
					break;
				}
				case VegetationType.Sand:
				{
					ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;
					this.m_placeElementSand.BillboardVertexBlendColours = clientVegetationSetup.SandBushVertexBlendColours;
					this.m_placeElementSand.BillboardVertexBlendAmounts = clientVegetationSetup.SandBushVertexBlendAmounts;
					this.m_placeElementSand.ObjectVertexBlendColours = clientVegetationSetup.SandRockVertexBlendColours;
					this.m_placeElementSand.ObjectVertexBlendAmounts = clientVegetationSetup.SandRockVertexBlendAmounts;
					this.PlaceElement(cell, this.m_placeElementSand, section, current, random);
					break;
				}
				case VegetationType.Grass:
				{
					ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;
					this.m_placeElementGrass.BillboardVertexBlendColours = clientVegetationSetup.BushVertexBlendColours;
					this.m_placeElementGrass.BillboardVertexBlendAmounts = clientVegetationSetup.BushVertexBlendAmounts;
					this.m_placeElementGrass.ObjectVertexBlendColours = clientVegetationSetup.RockVertexBlendColours;
					this.m_placeElementGrass.ObjectVertexBlendAmounts = clientVegetationSetup.RockVertexBlendAmounts;
					this.PlaceElement(cell, this.m_placeElementGrass, section, current, random);
					break;
				}
				case VegetationType.Wheat:
					this.PlaceCropElement(section, current, random, progress2, decayNormal2, cell.Position);
					break;
				case VegetationType.DecidTree:
				{
					// A mixed forest edge counts both tree types' weights, so the combined amount
					// decides between bush and tree and sets the tree scale.
					if (dictionary.ContainsKey(VegetationType.PineTree))
					{
						num3 += dictionary[VegetationType.PineTree].Amount;
					}
					// Only a placement that takes the tree branch counts; bushes return false.
					if (this.PlaceForestElement(cell, section, current, random, num3, false, false))
					{
						num++;
					}
					break;
				}
				case VegetationType.PineTree:
				{
					if (dictionary.ContainsKey(VegetationType.DecidTree))
					{
						num3 += dictionary[VegetationType.DecidTree].Amount;
					}
					if (this.PlaceForestElement(cell, section, current, random, num3, true, false))
					{
						num++;
					}
					break;
				}
				case VegetationType.DecidTreeStump:
				case VegetationType.PineTreeStump:
					this.PlaceStumpElement(section, current, random, vegetationType3);
					break;
				}
				dictionary.Clear();
			}
			// A forest cell that ended with fewer than 3 trees gets 3 forced trees. Each index is
			// the previous one plus a random stride of up to a third of the point count, clamped
			// to the last point. For example, with 30 points each stride is 0 to 10, and a stride
			// of 0 reuses the same point.
			if (cell.IsForestType && num < 3)
			{
				int num4 = 0;
				for (int i = 0; i < 3; i++)
				{
					num4 += random.Next(cell.VegetationPoints.Count / 3 + 1);
					num4 = Mathf.Min(num4, cell.VegetationPoints.Count - 1);
					this.PlaceForestElement(cell, section, cell.VegetationPoints[num4], random, 0f, cell.CellType == GridCellType.PineForest, true);
				}
			}
		}

		/// <summary>
		/// Maps the producer's rank ratio from [0,1] onto [threshold, 1], where the threshold is
		/// the bush level. For example, with a 40% threshold and rank 2 of max 4, the result is 0.4
		/// + 0.6 × 0.5 = 0.7. A null producer or a zero MaxRank gives exactly the threshold, which
		/// PlaceForestElement treats as bush territory.
		/// </summary>
		private float ForestAmount(ProducerState producer)
		{
			float num = (producer != null && producer.MaxRank > 0f) ? (producer.Rank / producer.MaxRank) : 0f;
			float num2 = ClientRealm.VegetationSettings.ForestMaximumLevelForBushesPercent / 100f;
			num = num2 + (1f - num2) * num;
			return num;
		}

		/// <summary>
		/// Builds every cell's vegetation points, each with its influence weights, and then sorts
		/// each cell's list.
		/// </summary>
		private void CreatePointsGrid(ClientHexGrid hexGrid)
		{
			GridCell[,] cells = hexGrid.Cells;
			int length = cells.GetLength(0);
			int length2 = cells.GetLength(1);
			for (int i = 0; i < length; i++)
			{
				for (int j = 0; j < length2; j++)
				{
					ClientGridCell clientGridCell = (ClientGridCell)cells[i, j];
					// Lists are reset first, so cells that receive no point end up null and Update
					// skips them.
					clientGridCell.VegetationPoints = null;
				}
			}
			ClientVegetationSetup clientVegetationSettings = ClientRealm.VegetationSettings;
			float cellTotalWidth = ClientRealm.TerrainSettings.CellTotalWidth;
			// Row spacing is 0.75 of the middle cell height. The map extents include the half-cell
			// offsets of the staggered rows.
			float rowPitch = 0.75f * hexGrid.CellHeightMiddle;
			float mapSizeX = cellTotalWidth * (0.5f + (float)hexGrid.CellCountX);
			float mapSizeZ = rowPitch * (float)hexGrid.CellCountY + 0.5f * hexGrid.CellHeightSide;
			// Spacing between lattice points. For example, a cell width of 10 with 5 points per
			// cell gives 2.
			float pointSpacing = cellTotalWidth / (float)clientVegetationSettings.VegetationPointsPerCell;
			Vector3 mapCorner = new Vector3(-0.5f * cellTotalWidth, 0f, -0.5f * hexGrid.CellHeightSide);
			Vector3 mapCentre = mapCorner + new Vector3(0.5f * mapSizeX, 0f, 0.5f * mapSizeZ);
			float cos = Mathf.Cos(Mathf.Deg2Rad * clientVegetationSettings.VegetationPointsRotation);
			float sin = Mathf.Sin(Mathf.Deg2Rad * clientVegetationSettings.VegetationPointsRotation);
			// Extents of the rotated lattice, sized so it still covers the map after rotation. At
			// 0 degrees, cos is 1 and sin is 0, so the sizes are unchanged.
			float rotatedSizeX = mapSizeX * cos + mapSizeZ * sin;
			float rotatedSizeZ = mapSizeX * sin + mapSizeZ * cos;
			// A fixed seed makes the jitter identical on every rebuild, so OnCellLocksUpdated
			// reproduces the same layout.
			System.Random r = new System.Random(12345);
			// Translates the map centre to the origin, rotates by the negative setting angle about
			// Y, and translates back. The result is a rotation about the map centre.
			Matrix4x4 rotationAboutCentre = Matrix4x4.TRS(mapCentre, Quaternion.identity, Vector3.one) * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, -clientVegetationSettings.VegetationPointsRotation, 0f), Vector3.one) * Matrix4x4.TRS(-mapCentre, Quaternion.identity, Vector3.one);
			// Scratch list reused for each point. ToArray gives each point its own copy.
			List<GridCellVegetationPoint.Influence> influences = new List<GridCellVegetationPoint.Influence>();
			float z = mapCentre.z - 0.5f * rotatedSizeZ;
			float randomFraction = clientVegetationSettings.VegetationPointsPositionRandomPercent / 100f;
			while (z <= mapCentre.z + 0.5f * rotatedSizeZ)
			{
				for (float x = mapCentre.x - 0.5f * rotatedSizeX; x <= mapCentre.x + 0.5f * rotatedSizeX; x += pointSpacing)
				{
					// Each axis is jittered by a random fraction of the spacing, scaled by
					// VegetationPointsPositionRandomPercent.
					Vector3 position = new Vector3(x, 0f, z) + new Vector3(r.Next(randomFraction) * pointSpacing, 0f, r.Next(randomFraction) * pointSpacing);
					position = rotationAboutCentre.MultiplyPoint(position);
					// Points that fall outside every cell are dropped.
					ClientGridCell cell = hexGrid.GetCell(position);
					if (cell != null)
					{
						if (cell.VegetationPoints == null)
						{
							cell.VegetationPoints = new List<GridCellVegetationPoint>();
						}
						GridCellVegetationPoint gridCellVegetationPoint = new GridCellVegetationPoint
						{
							Position = position
						};
						influences.Clear();
						float magnitude = (cell.Position2D - position).magnitude;
						// Weight falls linearly from 1 at the cell centre to 0 at one
						// CellHeightMiddle away. For example, with a middle height of 10, a
						// distance of 4 gives 0.6. The clamp keeps the containing cell in the list
						// even at weight 0.
						float weight = Mathf.Max(1f - magnitude / hexGrid.CellHeightMiddle, 0f);
						influences.Add(new GridCellVegetationPoint.Influence
						{
							Cell = cell,
							Amount = weight
						});
						gridCellVegetationPoint.TotalInfluence += weight;
						// Neighbours at or beyond CellHeightMiddle are skipped. The list stops at
						// 4 entries including the containing cell, so at most 3 neighbours are
						// kept, taken in Neighbours order.
						for (int i = 0; i < 6; i++)
						{
							ClientGridCell neighbour = (ClientGridCell)cell.Neighbours[i];
							if (neighbour != null)
							{
								magnitude = (neighbour.Position2D - position).magnitude;
								weight = 1f - magnitude / hexGrid.CellHeightMiddle;
								if (weight > 0f)
								{
									influences.Add(new GridCellVegetationPoint.Influence
									{
										Cell = neighbour,
										Amount = weight
									});
									gridCellVegetationPoint.TotalInfluence += weight;
									if (influences.Count >= 4)
									{
										break;
									}
								}
							}
						}
						gridCellVegetationPoint.Influences = influences.ToArray();
						cell.VegetationPoints.Add(gridCellVegetationPoint);
					}
				}
				z += pointSpacing;
			}
			// Sorting runs after all points exist, because points arrive in lattice order rather
			// than grouped by cell.
			GridCell[,] cells2 = hexGrid.Cells;
			int length3 = cells2.GetLength(0);
			int length4 = cells2.GetLength(1);
			for (int j = 0; j < length3; j++)
			{
				for (int k = 0; k < length4; k++)
				{
					ClientGridCell clientGridCell3 = (ClientGridCell)cells2[j, k];
					if (clientGridCell3.VegetationPoints != null)
					{
						clientGridCell3.VegetationPoints.Sort(new Comparison<GridCellVegetationPoint>(this.VegetationPointSortComparison));
					}
				}
			}
		}

		/// <summary>
		/// Orders points by descending z, so Update processes the points of higher z first.
		/// </summary>
		private int VegetationPointSortComparison(GridCellVegetationPoint left, GridCellVegetationPoint right)
		{
			if (left.Position.z > right.Position.z)
			{
				return -1;
			}
			return 1;
		}

		/// <summary>
		/// Applies only when the model's last submodel batch name contains "daisy". It probes four
		/// diagonal offsets at half the cell's inner radius. If any height-corrected probe is lower
		/// than the cell centre, the point is moved to half the inner radius on the opposite side
		/// of the centre. Daisies are then lifted by 0.1. Returning true makes callers skip terrain
		/// orientation.
		/// </summary>
		private bool DaisyRepos(BatchModelInfo model, ClientGridCell cell, ref Vector3 position)
		{
			// Hack for daisy position
			if ( model.Submodels.Last().BatchName.Contains( "daisy" ) ) {
				Vector3 step = position - cell.Position;
				float magnitude = step.magnitude;
				Vector3 normalized = step / magnitude;
				
				//Validate tile borders
				Vector3[] checkTileBorder = new Vector3[ 4 ] {
					new Vector3(-1f, 0f, -1f),
					new Vector3(1f, 0f, 1f),
					new Vector3(-1f, 0f, 1f),
					new Vector3(1f, 0f, -1f),
				};
				foreach ( Vector3 check in checkTileBorder ) {
					// HeightCorrect updates the probe through ref, so its y can be compared with
					// the cell centre height.
					Vector3 border = position + check * ClientRealm.TerrainSettings.CellInnerRadius * 0.5f;
					RealmRendering.HeightCorrect( ref border );
					if ( border.y < cell.Position.y ) {
						position = cell.Position - normalized * ClientRealm.TerrainSettings.CellInnerRadius * 0.5f;
						break;
					}
				}
				position.y += 0.1f;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Places a billboard or an object for a terrain profile. Cells with any water get nothing.
		/// After the chance roll, a second roll picks the billboard or object branch. If height
		/// correction fails, nothing is added.
		/// </summary>
		private void PlaceElement(ClientGridCell cell, VegetationRendering.TypePlaceElement typePlaceElement, RealmRenderingSection section, GridCellVegetationPoint point, System.Random random)
		{
			// Vegetation element not placed
			if (cell.WaterCount > 0 || random.NextDouble() > typePlaceElement.ChancePercent / 100f)
			{
				return;
			}
			//Billboard
			if (random.NextDouble() < typePlaceElement.ChanceIsBillboardPercent / 100f)
			{
				// When the billboard branch is chosen but the pool is empty, nothing is placed; it
				// does not fall back to an object.
				if (typePlaceElement.BillboardInfos.Length > 0)
				{
					BatchModelInfo batchModelInfo = typePlaceElement.BillboardInfos[random.Next(typePlaceElement.BillboardInfos.Length)];
					// Scale is 1 plus a random variation bounded by the profile's percent,
					// multiplied by the profile factor and the realm's batched model scale.
					float num = 1f + random.Next(typePlaceElement.BillboardScaleVariationPercent / 100f);
					float num2 = num * typePlaceElement.BillboardScaleFactor * ClientRealm.RealmSettings.BatchedModelsScale;
					Vector3 vector = point.Position;
					if (RealmRendering.HeightCorrect(ref vector))
					{
						Vector2 vector2 = Vector2.zero;
						if (!this.DaisyRepos(batchModelInfo, cell, ref vector)) {
							vector2 = RealmRendering.AdjustOrientationAtTerrain(ref vector);
						}
						Color colourVariationFromWhite = GetColourVariationFromWhite(random, typePlaceElement.BillboardVertexBlendColours, typePlaceElement.BillboardVertexBlendAmounts);
						section.AddModelsToBatch(batchModelInfo, vector, 0f, new Vector3(num2, num2, num2), colourVariationFromWhite, typePlaceElement.BillboardFlip && random.NextDouble() < 0.5, RealmRendering.DefaultLayer, vector2);
						return;
					}
				}
			}
			//Object
			else if (typePlaceElement.ObjectInfos.Length > 0)
			{
				// Picks only from the models at ObjectModelStartIndex or later.
				int index = random.Next(typePlaceElement.ObjectInfos.Length - typePlaceElement.ObjectModelStartIndex);
				BatchModelInfo batchModelInfo2 = typePlaceElement.ObjectInfos[index + typePlaceElement.ObjectModelStartIndex];
				float num3 = 1f + random.Next(typePlaceElement.ObjectScaleVariationPercent / 100f);
				float num4 = num3 * typePlaceElement.ObjectScaleFactor * ClientRealm.RealmSettings.BatchedModelsScale;
				// Objects get a random yaw from 0 to 360 degrees, while billboards are added with
				// 0.
				float num5 = 360f * (float)random.NextDouble();
				Vector3 vector = point.Position;
				if (RealmRendering.HeightCorrect(ref vector))
				{
					// Objects are always oriented to the terrain, whereas billboards are oriented
					// only when they are not daisies.
					Vector2 decalAngle2 = RealmRendering.AdjustOrientationAtTerrain(ref vector);
					Color colourVariationFromWhite2 = GetColourVariationFromWhite(random, typePlaceElement.ObjectVertexBlendColours, typePlaceElement.ObjectVertexBlendAmounts);
					section.AddModelsToBatch(batchModelInfo2, vector, num5, new Vector3(num4, num4, num4), colourVariationFromWhite2, typePlaceElement.ObjectFlip && random.NextDouble() < 0.5, RealmRendering.DefaultLayer, decalAngle2);
				}
			}
		}

		/// <summary>
		/// Places one wheat model whose stage follows progress: below 0.5 it uses the grow1 models,
		/// from 0.5 up to but not including 1 the grow2 models, and at 1 or more the full models.
		/// For example, 0.7 selects grow2. A positive decayNormal blends the colour toward the
		/// dead-wheat colours by that amount.
		/// </summary>
		private void PlaceCropElement(RealmRenderingSection section, GridCellVegetationPoint point, System.Random random, float progress, float decayNormal, Vector3 cellPosition)
		{
			ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;
			if (random.NextDouble() > clientVegetationSetup.WheatChancePercent / 100f)
			{
				return;
			}
			BatchModelInfo[] array;
			Color[] array2;
			float[] array3;
			float num = 0f;
			Color[] array4 = null;
			float[]array5 = null;
			if (decayNormal > 0f)
			{
				num = decayNormal;
				array4 = clientVegetationSetup.WheatDeadVertexBlendColours;
				array5 = clientVegetationSetup.WheatDeadVertexBlendAmounts;
			}
			if (progress >= 1f)
			{
				array = this.m_wheatFullInfos;
				array2 = clientVegetationSetup.WheatFullVertexBlendColours;
				array3 = clientVegetationSetup.WheatFullVertexBlendAmounts;
			}
			else if (progress < 0.5f)
			{
				array = this.m_wheatGrow1Infos;
				array2 = clientVegetationSetup.WheatGrow1VertexBlendColours;
				array3 = clientVegetationSetup.WheatGrow1VertexBlendAmounts;
			}
			else
			{
				array = this.m_wheatGrow2Infos;
				array2 = clientVegetationSetup.WheatGrow2VertexBlendColours;
				array3 = clientVegetationSetup.WheatGrow2VertexBlendAmounts;
			}
			int index = random.Next(array.Length);
			BatchModelInfo batchModelInfo = array[index];
			float num2 = 1f + random.Next(clientVegetationSetup.WheatScaleVariationPercent / 100f);
			float num3 = num2 * clientVegetationSetup.WheatScaleFactor * ClientRealm.RealmSettings.BatchedModelsScale;
			Vector3 vector = point.Position;
			// Wheat is placed only where the height-corrected point lies within 0.01 of the cell
			// centre height.
			if (RealmRendering.HeightCorrect(ref vector) && vector.y >= cellPosition.y - 0.01f && vector.y <= cellPosition.y + 0.01f)
			{
				// Shrink factor for up to three placement attempts: 0.9, then 0.675, then 0.50625.
				float num4 = 0.9f;
				Vector3 normalized = (vector - cellPosition).normalized;
				Vector3[] array6 = new Vector3[]
				{
					new Vector3(1f, 0f, 1f),
					new Vector3(1f, 0f, -1f),
					new Vector3(-1f, 0f, -1f),
					new Vector3(-1f, 0f, 1f)
				};
				// Each attempt probes the diagonals facing away from the centre (positive dot
				// product) at 8 × factor, plus a radial probe at 10 × factor. Any probe landing on
				// a non-crop cell rejects the attempt, while probes off the grid do not. After a
				// rejection the point moves 3 units toward the centre, rises 0.1 and the factor
				// shrinks by 0.75.
				for (int i = 0; i < 3; i++)
				{
					bool flag = true;
					Vector3[] array7 = array6;
					for (int j = 0; j < array7.Length; j++)
					{
						Vector3 vector2 = array7[j];
						if (Vector3.Dot(normalized, vector2) > 0f)
						{
							Vector3 position = vector + vector2 * 8f * num4;
							ClientGridCell cell = this.m_hexGrid.GetCell(position);
							if (cell != null && !cell.IsCropType)
							{
								flag = false;
								break;
							}
						}
					}
					Vector3 position2 = vector + normalized * 10f * num4;
					ClientGridCell cell2 = this.m_hexGrid.GetCell(position2);
					if (cell2 != null && !cell2.IsCropType)
					{
						flag = false;
					}
					if (flag)
					{
						Color colourVariationFromWhite = GetColourVariationFromWhite(random, array2, array3);
						if (array4 != null && array5 != null)
						{
							Color colourVariationFromFirst = GetColourVariationFromFirst(random, array4, array5);
							colourVariationFromWhite = Color.Lerp(colourVariationFromWhite, colourVariationFromFirst, num);
						}
						// The wheat is lifted by one unit and scaled down by the factor of the
						// attempt that succeeded.
						section.AddModelsToBatch(batchModelInfo, vector + Vector3.up, 0f, new Vector3(num3 * num4, num3 * num4, num3 * num4), colourVariationFromWhite, clientVegetationSetup.WheatFlip && random.NextDouble() < 0.5, RealmRendering.DefaultLayer, default(Vector2));
						break;
					}
					vector -= normalized * 3f;
					vector.y += 0.1f;
					num4 *= 0.75f;
				}
			}
		}

		/// <summary>
		/// Places one stump from the pool of the matching tree kind, after a StumpChancePercent
		/// roll.
		/// </summary>
		private void PlaceStumpElement(RealmRenderingSection section, GridCellVegetationPoint point, System.Random random, VegetationType baseType)
		{
			ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;
			if (random.NextDouble() > clientVegetationSetup.StumpChancePercent / 100f)
			{
				return;
			}
			bool flag = baseType == VegetationType.DecidTreeStump;
			int index = flag ? random.Next(this.m_decidStumpInfos.Length) : random.Next(this.m_pineStumpInfos.Length);
			BatchModelInfo batchModelInfo = flag ? this.m_decidStumpInfos[index] : this.m_pineStumpInfos[index];
			float num = 1f + random.Next(clientVegetationSetup.StumpScaleVariationPercent / 100f);
			float num2 = num * clientVegetationSetup.StumpScaleFactor * ClientRealm.RealmSettings.BatchedModelsScale;
			Vector3 vector = point.Position;
			if (RealmRendering.HeightCorrect(ref vector))
			{
				Color[] blendColours = flag ? clientVegetationSetup.DeciduousStumpVertexBlendColours : clientVegetationSetup.PineStumpVertexBlendColours;
				float[] blendAmounts = flag ? clientVegetationSetup.DeciduousStumpVertexBlendAmounts : clientVegetationSetup.PineStumpVertexBlendAmounts;
				Color colourVariationFromWhite = GetColourVariationFromWhite(random, blendColours, blendAmounts);
				section.AddModelsToBatch(batchModelInfo, vector, 0f, new Vector3(num2, num2, num2), colourVariationFromWhite, clientVegetationSetup.StumpFlip && random.NextDouble() < 0.5, RealmRendering.DefaultLayer, default(Vector2));
			}
		}

		/// <summary>
		/// Decides between a bush and a tree from the amount, which is the point's forest weight.
		/// At or below the bush threshold it rolls for a bush; above it, it rolls for a tree.
		/// Forcing sets the amount just above the threshold and skips the tree roll. The return
		/// value reflects the branch taken, not whether a model was added.
		/// </summary>
		private bool PlaceForestElement(ClientGridCell cell, RealmRenderingSection section, GridCellVegetationPoint point, System.Random random, float amount, bool pineTree, bool forcePlaceTree)
		{
			ClientVegetationSetup clientVegetationSetup = ClientRealm.VegetationSettings;
			bool flag = false;
			BatchModelInfo batchModelInfo;
			Color[] blendColours;
			float[] blendAmounts;
			Vector3 scale;
			bool flip;
			bool flat;
			float num = clientVegetationSetup.ForestMaximumLevelForBushesPercent / 100f;
			if (forcePlaceTree)
			{
				amount = num + 0.001f;
			}
			if (amount <= num)
			{
				if (random.NextDouble() > clientVegetationSetup.ForestBushChancePercent / 100f)
				{
					return false;
				}
				batchModelInfo = this.m_bushInfos[random.Next(this.m_bushInfos.Length)];
				float num2 = 1f + random.Next(clientVegetationSetup.BushScaleVariationPercent / 100f);
				// Bush scale grows with the amount. For example, with a threshold of 0.4 the term
				// 1/0.4 is 2.5; with a variation of 1.1 and an amount of 0.3, the result is 3.6 ×
				// 0.3 = 1.08 times the bush and realm scales.
				float num3 = (1f / num + num2) * amount * clientVegetationSetup.BushScaleFactor * ClientRealm.RealmSettings.BatchedModelsScale;
				blendColours = clientVegetationSetup.BushVertexBlendColours;
				blendAmounts = clientVegetationSetup.BushVertexBlendAmounts;
				scale = new Vector3(num3, num3, num3);
				flip = clientVegetationSetup.BushFlip;
				flat = true;
			}
			else
			{
				if (!forcePlaceTree)
				{
					float num4 = pineTree ? clientVegetationSetup.ForestPineTreeChancePercent : ((float)clientVegetationSetup.ForestTreeChancePercent / 100f);
					if (random.NextDouble() > (double)num4)
					{
						return false;
					}
				}
				BatchModelInfo[] array = pineTree ? this.m_pineTreeInfos : this.m_decidTreeInfos;
				batchModelInfo = array[random.Next(array.Length)];
				float num5 = 1f + random.Next(clientVegetationSetup.ForestTreeScaleVariationPercent / 100f);
				// Tree scale is proportional to the amount and capped at ForestMaximumScale.
				float num6 = Mathf.Min(amount * num5 * clientVegetationSetup.ForestScaleFactor * ClientRealm.RealmSettings.BatchedModelsScale, clientVegetationSetup.ForestMaximumScale);
				// Stretches tree height alone by a random factor from 1 up to 1.25.
				float num7 = 1f + 0.25f * (float)random.NextDouble();
				blendColours = (pineTree ? clientVegetationSetup.PineTreeVertexBlendColours : clientVegetationSetup.DeciduousTreeVertexBlendColours);
				blendAmounts = (pineTree ? clientVegetationSetup.PineTreeVertexBlendAmounts : clientVegetationSetup.DeciduousTreeVertexBlendAmounts);
				scale = new Vector3(num6, num6 * num7, num6);
				flip = clientVegetationSetup.ForestTreeFlip;
				flat = false;
				flag = true;
			}
			// Flipping is disabled on platforms without high quality.
			if (!Client.PlatformQualitySettings.HighQuality)
			{
				flip = false;
			}
			Vector3 vector = point.Position;
			if (RealmRendering.HeightCorrect(ref vector))
			{
				Color colourVariationFromWhite = GetColourVariationFromWhite(random, blendColours, blendAmounts);
				Vector2 decalAngle = Vector2.zero;
				// Only bushes get terrain orientation, and daisies skip it.
				if (!this.DaisyRepos(batchModelInfo, cell, ref vector) && flat)
				{
					decalAngle = RealmRendering.AdjustOrientationAtTerrain(ref vector);
				}
				// Only trees are recorded in PositionTrees.
				if (flag)
				{
					cell.PositionTrees.Add(vector);
				}
				// The flip is rolled once and shared by the main batch and the reflection batch,
				// so the two copies match.
				bool flag2 = flip && random.NextDouble() < 0.5;
				section.AddModelsToBatch(batchModelInfo, vector, 0f, scale, colourVariationFromWhite, flag2, RealmRendering.DefaultLayer, decalAngle);
				// A mirrored copy goes into the reflection batch on NoViewLayer when water
				// reflection is enabled and the cell reports that it can reflect.
				if (Client.PlatformQualitySettings.WaterReflection && cell.CanReflection(2))
				{
					section.AddModelsToReflectionBatch(batchModelInfo, vector, 0f, scale, colourVariationFromWhite, flag2, RealmRendering.NoViewLayer);
				}
			}
			return !flat;
		}

		/// <summary>
		/// Blends between the first colour and a random other entry (index 1 or above), with t
		/// interpolated between their two amounts. For example, amounts [0.2, 0.8] with a roll of
		/// 0.5 give t = 0.5. With a single entry, the first colour blends with itself.
		/// </summary>
		private static Color GetColourVariationFromFirst(System.Random random, Color[] blendColours, float[] blendAmounts)
		{
			if (blendColours.Length == 0)
			{
				// With an empty table it still consumes one Next and one NextDouble, keeping the
				// random sequence aligned with the non-empty path.
				random.Next();
				random.NextDouble();
				return Color.white;
			}
			int num = (blendColours.Length > 1) ? (random.Next(blendColours.Length - 1) + 1) : 0;
			Color a = blendColours[0];
			Color b = blendColours[num];
			float t = Mathf.Lerp(blendAmounts[0], blendAmounts[num], (float)random.NextDouble());
			return Color.Lerp(a, b, t);
		}

		/// <summary>
		/// Picks a random entry and blends from white toward its colour by the entry's amount times
		/// a random roll. For example, an amount of 0.6 with a roll of 0.5 gives 30% of the colour.
		/// An empty table returns white after the same two draws.
		/// </summary>
		private static Color GetColourVariationFromWhite(System.Random random, Color[] blendColours, float[] blendAmounts)
		{
			if (blendColours.Length == 0)
			{
				random.Next();
				random.NextDouble();
				return Color.white;
			}
			int num = random.Next(blendColours.Length);
			float t = blendAmounts[num] * (float)random.NextDouble();
			Color b = blendColours[num];
			return Color.Lerp(Color.white, b, t);
		}
	}
}
