/*
 * Manages the rendering of one rectangular section of the realm's hex grid. It owns a terrain mesh
 * object and per-name geometry batchers for models and reflections, all parented under a group
 * node inside the owning region. OnCellChanged compares a cell's old and new state, pushes
 * displacement and texture changes to the master grid, and registers the cell with the water,
 * wetland and wheat renderers. It then raises dirty flags on this section and on the sections of
 * neighbouring cells. Each Update call takes one UpdateType and rebuilds only the dirty work for
 * that type. Clear drops batches and structures and marks everything dirty, and ChangeBatchers
 * reapplies the terrain material and rebuilds batches at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using KingdomsRealm;

namespace KingdomsClient
{
	/// <summary>
	/// Dirty flags are plain fields that other instances write directly, reaching them through
	/// neighbouring cells' RenderingSection, so a change in one section can schedule work in
	/// another.
	/// </summary>
	public class RealmRenderingSection
	{
		/// <summary>
		/// Each dirty flag is consumed only by its matching type: Terrain rebuilds the mesh, Water
		/// rebuilds water and wetlands, and Other handles wheat and model batches. A full refresh
		/// therefore needs three Update calls.
		/// </summary>
		public enum UpdateType
		{
			Terrain,
			Water,
			Other
		}

		/// <summary>
		/// Section coordinates counted in sections, not cells; multiplied by m_sectionSize they
		/// give the section's first cell.
		/// </summary>
		private readonly int m_x;

		private readonly int m_y;

		private readonly int m_sectionSize;

		private readonly ClientGridCell[] m_cells;

		private readonly RealmRendering m_realmRenderer;

		/// <summary>
		/// Render queue value handed to every non-reflection batcher; reflection batchers get -1
		/// instead.
		/// </summary>
		private readonly int m_queueAlpha;

		/// <summary>
		/// Keyed by submodel BatchName; one batcher per name, created on first use and removed only
		/// by Clear.
		/// </summary>
		private readonly Dictionary<string, GeometryBatcher> m_batchers = new Dictionary<string, GeometryBatcher>();

		private readonly Dictionary<string, GeometryBatcher> m_reflectionBatchers = new Dictionary<string, GeometryBatcher>();

		/// <summary>
		/// Terrain, water and wetland flags start true so the first Update of each type builds the
		/// section.
		/// </summary>
		private bool m_dirtyTerrain = true;

		private bool m_dirtyWater = true;

		private bool m_dirtyWetlands = true;

		/// <summary>
		/// Starts false and does not gate the wheat call; it is passed to
		/// WheatRenderer.UpdateSection as an argument.
		/// </summary>
		private bool m_dirtyWheat;

		private GameObject m_terrainGameObject;

		public ClientRegion ParentRegion { get; private set; }

		public Transform GroupNode { get; private set; }

		/// <summary>
		/// Set from outside this instance through SetBatchesDirty when a neighbouring cell changes.
		/// </summary>
		public bool DirtyBatches { get; private set; } = true;

		public RealmRenderingSection(int x, int y, int sectionSize, RealmRendering realmRenderer, ClientGridCell[] cells, ClientRegion parentRegion)
		{
			m_x = x;
			m_y = y;
			m_sectionSize = sectionSize;
			m_cells = cells;
			ParentRegion = parentRegion;
			// GroupNode must exist before CreateTerrain runs, because the terrain object is
			// parented to it.
			GroupNode = new GameObject("Section " + x + " " + y).transform;
			GroupNode.parent = parentRegion.GameObject.transform;
			m_realmRenderer = realmRenderer;
			// Ceiling counts a partly filled edge section, e.g. 100 cells with a section size of
			// 16 gives 7 columns.
			int sectionColumns = Mathf.CeilToInt((float)m_realmRenderer.HexGrid.CellCountX / (float)m_sectionSize);
			int sectionRows = Mathf.CeilToInt((float)m_realmRenderer.HexGrid.CellCountY / (float)m_sectionSize);
			// Rows are counted from the top. With 7 columns and 4 rows, section (2,0) gets
			// (4-1-0)*7+2 = 23 and section (2,3) gets 2.
			m_queueAlpha = (sectionRows - 1 - y) * sectionColumns + x;
			CreateTerrain();
			// Each cell records its section so the Set*Dirty methods can reach the sections of
			// neighbouring cells.
			for (int i = 0; i < cells.Length; i++)
			{
				ClientGridCell clientGridCell = cells[i];
				clientGridCell.RenderingSection = this;
			}
		}

		/// <summary>
		/// Meshes are assets that Unity does not free with their GameObject, so they are destroyed
		/// explicitly first.
		/// </summary>
		public void Destroy()
		{
			MeshFilter component = m_terrainGameObject.GetComponent<MeshFilter>();
			if (component != null)
			{
				if (component.sharedMesh != null)
				{
					UnityEngine.Object.Destroy(component.sharedMesh);
					component.sharedMesh = null;
				}
				if (component.mesh != null)
				{
					UnityEngine.Object.Destroy(component.mesh);
					component.mesh = null;
				}
			}
			// Unity defers Object.Destroy to the end of the frame, so Clear can still read the
			// renderer component afterwards.
			UnityEngine.Object.Destroy(m_terrainGameObject);
			Clear();
		}

		/// <summary>
		/// Empties and forgets every batcher so the next add recreates it, destroys structures on
		/// cells that are not hard-locked, and raises every flag. The terrain material stays null
		/// until ChangeBatchers restores it.
		/// </summary>
		public void Clear()
		{
			foreach (KeyValuePair<string, GeometryBatcher> batcher in m_batchers)
			{
				batcher.Value.ClearBatchedModels();
			}
			m_batchers.Clear();
			foreach (KeyValuePair<string, GeometryBatcher> reflectionBatcher in m_reflectionBatchers)
			{
				reflectionBatcher.Value.ClearBatchedModels();
			}
			m_reflectionBatchers.Clear();
			foreach (ClientGridCell clientGridCell in m_cells)
			{
				if (clientGridCell.LockType != GridCellLockingType.HardLocked && clientGridCell.ClientStructure != null)
				{
					clientGridCell.ClientStructure.DestroySelf();
				}
			}
			m_dirtyTerrain = true;
			m_dirtyWater = true;
			DirtyBatches = true;
			m_dirtyWetlands = true;
			m_dirtyWheat = true;
			MeshRenderer component = m_terrainGameObject.GetComponent<MeshRenderer>();
			component.material = null;
		}

		/// <summary>
		/// Rebuilds batches at once instead of waiting for Update(Other). It recreates structure
		/// displays, refills batches cell by cell, then finishes every batcher.
		/// </summary>
		public void ChangeBatchers()
		{
			MeshRenderer component = m_terrainGameObject.GetComponent<MeshRenderer>();
			component.material = ClientRealm.TerrainMaterialSettings.TerrainMaterial;
			foreach (ClientGridCell clientGridCell in m_cells)
			{
				if (clientGridCell.LockType != GridCellLockingType.HardLocked)
				{
					if (clientGridCell.ClientStructure != null)
					{
						clientGridCell.ClientStructure.CreateDisplay();
					}
					UpdateCellBatches(clientGridCell);
				}
			}
			foreach (KeyValuePair<string, GeometryBatcher> batcher in m_batchers)
			{
				batcher.Value.FinishBatching();
			}
			foreach (KeyValuePair<string, GeometryBatcher> reflectionBatcher in m_reflectionBatchers)
			{
				reflectionBatcher.Value.FinishBatching();
			}
		}

		/// <summary>
		/// The wheat step runs on every Other call when high-quality wheat is enabled. Batches are
		/// rebuilt only when DirtyBatches is set.
		/// </summary>
		public void Update(UpdateType type)
		{
			if (m_dirtyTerrain && type == UpdateType.Terrain)
			{
				m_realmRenderer.TerrainRenderer.UpdateTerrainSection(m_terrainGameObject, m_x * m_sectionSize, m_y * m_sectionSize);
				m_dirtyTerrain = false;
			}
			if (m_dirtyWater && type == UpdateType.Water)
			{
				m_realmRenderer.WaterRenderer.UpdateSection(m_x, m_y);
				// After the water section is rebuilt, each structure's layer is reset.
				foreach (ClientGridCell clientGridCell in m_cells)
				{
					if (clientGridCell.LockType != GridCellLockingType.HardLocked && clientGridCell.ClientStructure != null)
					{
						clientGridCell.ClientStructure.SetLayer();
					}
				}
				m_dirtyWater = false;
			}
			if (m_dirtyWetlands && type == UpdateType.Water)
			{
				m_realmRenderer.WetlandRenderer.UpdateSection(m_x, m_y);
				m_dirtyWetlands = false;
			}
			if (Client.PlatformQualitySettings.WheatHighQuality && type == UpdateType.Other)
			{
				m_realmRenderer.WheatRenderer.UpdateSection(m_x, m_y, m_dirtyWheat);
				m_dirtyWheat = false;
			}
			if (!DirtyBatches || type != UpdateType.Other)
			{
				return;
			}
			// Old models are cleared before refilling. UpdateCellBatches adds models back through
			// AddModelsToBatch, so batchers created during the refill are also finished below.
			foreach (KeyValuePair<string, GeometryBatcher> batcher in m_batchers)
			{
				batcher.Value.ClearBatchedModels();
			}
			foreach (KeyValuePair<string, GeometryBatcher> reflectionBatcher in m_reflectionBatchers)
			{
				reflectionBatcher.Value.ClearBatchedModels();
			}
			foreach (ClientGridCell clientGridCell in m_cells)
			{
				if (clientGridCell.LockType != GridCellLockingType.HardLocked)
				{
					UpdateCellBatches(clientGridCell);
				}
			}
			foreach (KeyValuePair<string, GeometryBatcher> batcher in m_batchers)
			{
				batcher.Value.FinishBatching();
			}
			foreach (KeyValuePair<string, GeometryBatcher> reflectionBatcher in m_reflectionBatchers)
			{
				reflectionBatcher.Value.FinishBatching();
			}
			DirtyBatches = false;
		}

		/// <summary>
		/// For each submodel, an existing batcher ORs in the new layer, so a batcher's layer mask
		/// grows with every model added to it.
		/// </summary>
		public void AddModelsToBatch(BatchModelInfo info, Vector3 position, Quaternion orientation, Vector3 scale, Color colourVariation, bool flipX, int layer)
		{
			var submodels = info.Submodels;
			foreach (BatchSubmodelInfo batchSubmodelInfo in submodels)
			{
				string batchName = batchSubmodelInfo.BatchName;
				GeometryBatcher geometryBatcher;
				if (!m_batchers.ContainsKey(batchName))
				{
					geometryBatcher = new GeometryBatcher(batchSubmodelInfo.BatchMaterial, GroupNode, ClientRealm.RealmSettings.BatchMaxVertexCount, layer, m_queueAlpha);
					m_batchers.Add(batchName, geometryBatcher);
				}
				else
				{
					geometryBatcher = m_batchers[batchName];
					geometryBatcher.Layer |= layer;
				}
				geometryBatcher.AddModel(batchSubmodelInfo, position, orientation, scale, colourVariation, flipX);
			}
		}

		/// <summary>
		/// Passes a zero terrain angle, so the orientation is only the submodel's X angle plus yaw.
		/// </summary>
		public void AddModelsToBatch(BatchModelInfo info, Vector3 position, float antiClockwiseRotation, Vector3 scale, Color colourVariation, bool flipX, int layer)
		{
			AddModelsToBatch(info, position, antiClockwiseRotation, scale, colourVariation, flipX, layer, Vector2.zero);
		}

		public void AddModelsToBatch(BatchModelInfo info, Vector3 position, float antiClockwiseRotation, Vector3 scale, Color colourVariation, bool flipX, int layer, Vector2 terrainAng)
		{
			var submodels = info.Submodels;
			foreach (BatchSubmodelInfo batchSubmodelInfo in submodels)
			{
				string batchName = batchSubmodelInfo.BatchName;
				GeometryBatcher geometryBatcher;
				if (!m_batchers.ContainsKey(batchName))
				{
					geometryBatcher = new GeometryBatcher(batchSubmodelInfo.BatchMaterial, GroupNode, ClientRealm.RealmSettings.BatchMaxVertexCount, layer, m_queueAlpha);
					m_batchers.Add(batchName, geometryBatcher);
				}
				else
				{
					geometryBatcher = m_batchers[batchName];
					geometryBatcher.Layer |= layer;
				}
				// terrainAng is in radians; 57.29578 is 180/π. For (0.1, 0.05) the model tilts
				// about 5.73° around Z and 2.86° is added to its X angle. Yaw is negated because
				// positive Y rotation in Unity turns clockwise seen from above.
				Quaternion orientation = Quaternion.Euler(batchSubmodelInfo.Euler.x + terrainAng.y * 57.29578f, 0f - antiClockwiseRotation, terrainAng.x * 57.29578f);
				geometryBatcher.AddModel(batchSubmodelInfo, position, orientation, scale, colourVariation, flipX);
			}
		}

		/// <summary>
		/// Reflection batchers use queue -1, keep the layer they were created with, and ignore
		/// terrain tilt.
		/// </summary>
		public void AddModelsToReflectionBatch(BatchModelInfo info, Vector3 position, float antiClockwiseRotation, Vector3 scale, Color colourVariation, bool flipX, int layer)
		{
			var submodels = info.Submodels;
			foreach (BatchSubmodelInfo batchSubmodelInfo in submodels)
			{
				string batchName = batchSubmodelInfo.BatchName;
				GeometryBatcher geometryBatcher;
				if (!m_reflectionBatchers.ContainsKey(batchName))
				{
					geometryBatcher = new GeometryBatcher(batchSubmodelInfo.BatchMaterial, GroupNode, ClientRealm.RealmSettings.BatchMaxVertexCount, layer, -1);
					m_reflectionBatchers.Add(batchName, geometryBatcher);
				}
				else
				{
					geometryBatcher = m_reflectionBatchers[batchName];
				}
				Quaternion orientation = (antiClockwiseRotation != 0f) ? Quaternion.Euler(batchSubmodelInfo.Euler.x, 0f - antiClockwiseRotation, 0f) : Quaternion.Euler(batchSubmodelInfo.Euler.x, 0f, 0f);
				geometryBatcher.AddModel(batchSubmodelInfo, position, orientation, scale, colourVariation, flipX);
			}
		}

		/// <summary>
		/// Flags this section and every section that owns a neighbouring cell, so models near a
		/// section border are rebuilt on both sides.
		/// </summary>
		public void SetBatchesDirty(GridCell cell)
		{
			DirtyBatches = true;
			if (cell == null)
			{
				return;
			}
			var neighbours = cell.Neighbours;
			foreach (ClientGridCell clientGridCell in neighbours)
			{
				if (clientGridCell != null)
				{
					clientGridCell.RenderingSection.DirtyBatches = true;
				}
			}
		}

		/// <summary>
		/// Compares old values with the cell's current ones and schedules only the rebuilds those
		/// differences need, then clears cell.Dirty.
		/// </summary>
		public void OnCellChanged(ClientGridCell cell, GridCellType oldType, int oldProductionRank, int oldLevel, int oldLocalWaterLevel, int oldGrassLevel, bool oldWetLand, bool wasRuined, bool structureChanged)
		{
			// A cell that was riverbed takes a shortcut: it is always redisplaced, retextured and
			// re-registered for water, wetland or wheat. Only this section's batches are flagged,
			// not its neighbours'.
			if (oldType == GridCellType.Riverbed)
			{
				m_realmRenderer.MasterGrid.Displace(cell.X, cell.Y, TerrainTriangle.DisplacementType.Power, cell.Level);
				TextureType cellTextureType = TerrainRendering.GetCellTextureType(cell.CellType, cell.Level, cell.IsWetLand);
				SetTextureSurfaces(cell, cellTextureType);
				if (cell.HasWater)
				{
					m_realmRenderer.WaterRenderer.AddWaterToPools(cell);
				}
				else if (cell.IsWetLand)
				{
					m_realmRenderer.WetlandRenderer.AddCell(cell);
					m_dirtyWetlands = true;
				}
				if (Client.PlatformQualitySettings.WheatHighQuality && cell.CellType == GridCellType.Crop)
				{
					m_realmRenderer.WheatRenderer.AddCell(cell);
					m_dirtyWheat = true;
				}
				DirtyBatches = true;
				cell.Dirty = false;
				return;
			}
			bool levelChanged = cell.Level != oldLevel;
			if (levelChanged)
			{
				m_realmRenderer.MasterGrid.Displace(cell.X, cell.Y, TerrainTriangle.DisplacementType.Power, cell.Level);
			}
			bool textureChanged = false;
			// The water test only compares empty against non-empty. A count going from 3 to 5 does
			// not trigger it, while 0 to 2 does.
			if (oldType != cell.CellType || levelChanged || cell.GrassLevel != oldGrassLevel || (cell.WaterCount == 0) != (oldLocalWaterLevel == 0) || oldWetLand != cell.IsWetLand)
			{
				// Any change in this group forces a batch rebuild further down, even when the
				// texture turns out the same.
				structureChanged = true;
				TextureType oldTextureType = TerrainRendering.GetCellTextureType(oldType, oldLevel, oldWetLand);
				TextureType newTextureType = TerrainRendering.GetCellTextureType(cell.CellType, cell.Level, cell.IsWetLand);
				// The texture counts as changed when the texture type or the grass level differs.
				textureChanged = (oldTextureType != newTextureType || oldGrassLevel != cell.GrassLevel);
				if (textureChanged)
				{
					SetTextureSurfaces(cell, newTextureType);
				}
			}
			// Wheat cells are added or removed when a cell enters or leaves Crop. A crop cell that
			// stays a crop is redrawn when its rank changes or while it decays.
			if (Client.PlatformQualitySettings.WheatHighQuality)
			{
				if (cell.CellType == GridCellType.Crop || oldType == GridCellType.Crop)
				{
					if (cell.CellType != oldType)
					{
						if (cell.CellType == GridCellType.Crop)
						{
							m_realmRenderer.WheatRenderer.AddCell(cell);
						}
						else
						{
							m_realmRenderer.WheatRenderer.RemoveCell(cell);
						}
						SetWheatDirty(cell);
					}
					else if (cell.ProductionRank != oldProductionRank || cell.DecayNormal > 0f)
					{
						SetWheatDirty(cell);
					}
				}
			}
			bool waterCountChanged = cell.WaterCount != oldLocalWaterLevel;
			bool damChanged = (cell.CellType == GridCellType.Dam || oldType == GridCellType.Dam) && cell.CellType != oldType;
			// Entering or leaving the Dam type counts as a water change even when the count is
			// unchanged.
			if (waterCountChanged || damChanged)
			{
				SetWaterDirty(cell);
				if (cell.WaterCount > 0)
				{
					// Going from no water to some adds the cell to the pools. A change between
					// non-zero counts only marks the water renderer dirty, and a count of zero
					// removes the cell.
					if (oldLocalWaterLevel == 0)
					{
						m_realmRenderer.WaterRenderer.AddWaterToPools(cell);
					}
					else
					{
						m_realmRenderer.WaterRenderer.Dirty = true;
					}
				}
				else
				{
					m_realmRenderer.WaterRenderer.RemoveWaterFromPools(cell);
				}
				SetWaterDirty(cell);
			}
			if (oldWetLand != cell.IsWetLand)
			{
				if (cell.IsWetLand)
				{
					m_realmRenderer.WetlandRenderer.AddCell(cell);
				}
				else
				{
					m_realmRenderer.WetlandRenderer.RemoveCell(cell);
				}
				SetWetDirty(cell);
			}
			if (textureChanged)
			{
				// When the level did not change, neighbours holding water are also flagged
				// water-dirty. When it did change, only their terrain flags are set.
				SetTerrainDirty(cell, !levelChanged);
			}
			if (wasRuined != cell.IsRuined || cell.ProductionRank != oldProductionRank || levelChanged || cell.GrassLevel != oldGrassLevel || waterCountChanged || textureChanged || structureChanged)
			{
				SetBatchesDirty(cell);
			}
			cell.Dirty = false;
		}

		/// <summary>
		/// Writes private fields of other instances, which C# allows within the same class.
		/// </summary>
		public void SetTerrainDirty(GridCell cell, bool terrainChangeLevel = true)
		{
			m_dirtyTerrain = true;
			if (cell == null)
			{
				return;
			}
			var neighbours = cell.Neighbours;
			foreach (ClientGridCell clientGridCell in neighbours)
			{
				if (clientGridCell != null)
				{
					if (terrainChangeLevel && clientGridCell.HasWater)
					{
						clientGridCell.RenderingSection.m_dirtyWater = true;
					}
					clientGridCell.RenderingSection.m_dirtyTerrain = true;
				}
			}
		}

		/// <summary>
		/// Also tells the water renderer which cell changed; the cell is cast to ClientGridCell for
		/// that call.
		/// </summary>
		public void SetWaterDirty(GridCell cell)
		{
			m_dirtyWater = true;
			if (cell != null)
			{
				m_realmRenderer.WaterRenderer.ChangeWaterCell((ClientGridCell)(object)cell);
				var neighbours = cell.Neighbours;
				foreach (ClientGridCell clientGridCell in neighbours)
				{
					if (clientGridCell != null)
					{
						clientGridCell.RenderingSection.m_dirtyWater = true;
					}
				}
			}
		}

		/// <summary>
		/// Fixed blend amounts for listed types. Otherwise the amount falls with grass level: with
		/// 5 levels, level 2 gives (5-2)/5 = 0.6, level 0 gives 1 and level 5 gives 0.
		/// </summary>
		private float GetSecondaryMaterialAmount(GridCell cell)
		{
			switch (cell.CellType)
			{
			case GridCellType.NaturalFood:
				return 0.7f;
			case GridCellType.NaturalSilver:
				return 0.98f;
			case GridCellType.Church:
				return 0.4f;
			case GridCellType.Barracks:
				return 0.97f;
			case GridCellType.VikingBarracks:
				return 0.97f;
			case GridCellType.ArcheryRange:
				return 0.8f;
			case GridCellType.Stables:
				return 0.75f;
			case GridCellType.Farm:
			case GridCellType.WoodCutter:
			case GridCellType.Quarry:
			case GridCellType.SheepFarm:
			case GridCellType.CattleFarm:
				return 0.5f;
			case GridCellType.PineForest:
			case GridCellType.DecidForest:
			case GridCellType.Path:
				return 0f;
			default:
				return (float)(ClientRealm.GrassSettings.NumGrassLevels - cell.GrassLevel) / (float)ClientRealm.GrassSettings.NumGrassLevels;
			}
		}

		/// <summary>
		/// Texture types not listed here leave the master grid untouched.
		/// </summary>
		private void SetTextureSurfaces(GridCell cell, TextureType newSurfaceTextureIndex)
		{
			switch (newSurfaceTextureIndex)
			{
			case TextureType.DirtDark:
			case TextureType.Sand:
			case TextureType.Cobbles:
				m_realmRenderer.MasterGrid.CleanSecondaryTexture(cell.X, cell.Y);
				m_realmRenderer.MasterGrid.SetTexture(cell.X, cell.Y, newSurfaceTextureIndex, TextureType.Mud);
				break;
			case TextureType.Dirt1:
			case TextureType.Dirt2:
			case TextureType.Dirt3:
			case TextureType.Dirt4:
			case TextureType.Dirt5:
			{
				// Seeding with the cell's RandomSeed yields the same mud amount every time. With
				// MinMaxMudRandom (0.2, 0.6) and a draw of 0.5, the amount is 0.4.
				System.Random random = new System.Random(cell.RandomSeed);
				m_realmRenderer.MasterGrid.SetSecondaryTexture(cell.X, cell.Y, ClientRealm.TerrainMaterialSettings.MinMaxMudRandom.x + (float)random.NextDouble() * (ClientRealm.TerrainMaterialSettings.MinMaxMudRandom.y - ClientRealm.TerrainMaterialSettings.MinMaxMudRandom.x));
				m_realmRenderer.MasterGrid.SetTexture(cell.X, cell.Y, newSurfaceTextureIndex, TextureType.Mud);
				break;
			}
			case TextureType.Grass1:
			case TextureType.Grass2:
			case TextureType.Grass3:
			case TextureType.Grass4:
			case TextureType.Grass5:
			{
				bool lightDirt = TerrainRendering.GetCellTerrainType(cell.CellType) == TerrainType.DirtLight;
				float secondaryMaterialAmount = GetSecondaryMaterialAmount(cell);
				// On low grass quality, heavy secondary blends above 0.5 are replaced by a plain
				// barren texture in both slots, and no secondary amount is set.
				if (Client.PlatformQualitySettings.GrassLowQA && secondaryMaterialAmount > 0.5f)
				{
					m_realmRenderer.MasterGrid.SetTexture(cell.X, cell.Y, TerrainRendering.GetCellTextureType(GridCellType.Barren, cell.Level, cell.IsWetLand), TerrainRendering.GetCellTextureType(GridCellType.Barren, cell.Level, cell.IsWetLand));
				}
				else
				{
					m_realmRenderer.MasterGrid.SetTexture(cell.X, cell.Y, newSurfaceTextureIndex, TerrainRendering.GetCellTextureType(GridCellType.Barren, cell.Level, cell.IsWetLand));
					// Light-dirt cell types always use a full secondary amount of 1.
					m_realmRenderer.MasterGrid.SetSecondaryTexture(cell.X, cell.Y, lightDirt ? 1f : secondaryMaterialAmount);
				}
				break;
			}
			case TextureType.Highest:
				m_realmRenderer.MasterGrid.SetTexture(cell.X, cell.Y, newSurfaceTextureIndex, TerrainRendering.GetCellTextureType(GridCellType.Barren, cell.Level, cell.IsWetLand));
				m_realmRenderer.MasterGrid.SetSecondaryTexture(cell.X, cell.Y, 0f);
				break;
			}
		}

		/// <summary>
		/// A fresh Random seeded from the cell reproduces the same vegetation layout on every
		/// rebuild. Town, bank contour and lily renderers update for every cell, while vegetation
		/// only runs for the listed types and for dry riverbed.
		/// </summary>
		private void UpdateCellBatches(ClientGridCell cell)
		{
			System.Random random = new System.Random(cell.RandomSeed);
			m_realmRenderer.TownRenderer.Update(cell);
			m_realmRenderer.TerrainBankContourRenderer.Update(cell);
			m_realmRenderer.WaterLiliesRenderer.Update(cell);
			switch (cell.CellType)
			{
			case GridCellType.Barren:
			case GridCellType.Grass:
			case GridCellType.PineForest:
			case GridCellType.DecidForest:
			case GridCellType.Crop:
			case GridCellType.DecidStumps:
			case GridCellType.PineStumps:
			case GridCellType.Path:
			case GridCellType.Sand:
				m_realmRenderer.VegetationRenderer.Update(this, cell, random);
				break;
			case GridCellType.Riverbed:
				if (!cell.HasWater)
				{
					m_realmRenderer.VegetationRenderer.Update(this, cell, random);
				}
				break;
			}
		}

		/// <summary>
		/// Starts with an empty mesh that TerrainRenderer fills on the first Terrain update, since
		/// m_dirtyTerrain starts true. Shadow casting is turned off.
		/// </summary>
		private void CreateTerrain()
		{
			m_terrainGameObject = new GameObject("Terrain " + m_x + ", " + m_y);
			m_terrainGameObject.transform.parent = GroupNode;
			m_terrainGameObject.layer = RealmRendering.TerrainLayer;
			MeshFilter meshFilter = m_terrainGameObject.AddComponent<MeshFilter>();
			meshFilter.mesh = new Mesh();
			MeshRenderer meshRenderer = m_terrainGameObject.AddComponent<MeshRenderer>();
			meshRenderer.material = ClientRealm.TerrainMaterialSettings.TerrainMaterial;
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}

		/// <summary>
		/// Same neighbour pattern as SetBatchesDirty, applied to the wetland flag.
		/// </summary>
		private void SetWetDirty(GridCell cell)
		{
			m_dirtyWetlands = true;
			if (cell == null)
			{
				return;
			}
			var neighbours = cell.Neighbours;
			foreach (ClientGridCell clientGridCell in neighbours)
			{
				if (clientGridCell != null)
				{
					clientGridCell.RenderingSection.m_dirtyWetlands = true;
				}
			}
		}

		/// <summary>
		/// Same neighbour pattern for wheat. Update(Other) passes the raised flag to the wheat
		/// renderer and then resets it.
		/// </summary>
		private void SetWheatDirty(GridCell cell)
		{
			m_dirtyWheat = true;
			if (cell == null)
			{
				return;
			}
			var neighbours = cell.Neighbours;
			foreach (ClientGridCell clientGridCell in neighbours)
			{
				if (clientGridCell != null)
				{
					clientGridCell.RenderingSection.m_dirtyWheat = true;
				}
			}
		}
	}
}
