/*
 * Builds and drives the rendering of a hex-grid realm. The constructor cuts the grid into square
 * sections of cells, registers each section with the region found at its starting cell, and then
 * creates the feature renderers for terrain, water, vegetation, clouds and the rest. Update,
 * FrameStep and UpdateDirtyBatches push cell changes and per-frame work through the sections and
 * renderers. ClearSeason tears down the season-dependent parts and ChangeSeason rebuilds them for
 * a new light. The grid, the light data and the height-correction radii are held in statics, so
 * the static helpers depend on the most recently constructed instance. Source materials are
 * converted into cached batch materials with one copy per section.
 */
using System.Collections.Generic;
using System.Linq;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class RealmRendering
    {
        /// <summary>
        /// Created in the constructor and in ChangeSeason, and destroyed and set to null in
        /// ClearSeason and Destroy. FrameStep calls it without a null check, so FrameStep must not
        /// run between ClearSeason and ChangeSeason.
        /// </summary>
        private CloudShadow m_cloudShadow;

        /// <summary>
        /// Layer indices are looked up by name once, when the type is first used. The Reflection
        /// and NoView layers form the culling mask passed to SurfaceReflectionLevels in the
        /// constructor.
        /// </summary>
        public static readonly int DefaultLayer = LayerMask.NameToLayer("Default");
        public static readonly int ReflectionLayer = LayerMask.NameToLayer("Reflection");
        public static readonly int TerrainLayer = LayerMask.NameToLayer("Terrain");
        public static readonly int ParticlesLayer = LayerMask.NameToLayer("Particles");
        public static readonly int WaterLayer = LayerMask.NameToLayer("Water");
        public static readonly int NoViewLayer = LayerMask.NameToLayer("NoView");

        public Light Light  { get; private set; }
        public TownRendering TownRenderer { get; private set; }
        public ClientPerimeterRenderer PerimeterRenderer { get; private set; }
        public VegetationRendering VegetationRenderer { get; private set; }
        public TerrainRendering TerrainRenderer { get; private set; }
        public WaterRendering WaterRenderer { get; private set; }
        public WetlandRendering WetlandRenderer { get; private set; }
        public WheatRendering WheatRenderer { get; private set; }
        public CloudRendering CloudRenderer { get; private set; }
        public TerrainBankCountourRenderer TerrainBankContourRenderer { get; private set; }
		public WaterLiliesRenderer WaterLiliesRenderer {get;private set;}

        /// <summary>
        /// Side length of a section in cells, after the constructor shrinks it to divide both grid
        /// dimensions. It is passed on to the terrain, water, wetland and wheat renderers.
        /// </summary>
        private readonly int m_sectionSize;
        /// <summary>
        /// Static so that HeightCorrect and AdjustOrientationAtTerrain can reach the grid without
        /// an instance. Each constructor overwrites it, and Destroy sets it to null, after which
        /// those static helpers cannot run.
        /// </summary>
        private static ClientHexGrid ms_hexGrid;
        /// <summary>
        /// Indexed as [sectionX, sectionY]. It holds every section, including any whose starting
        /// cell lies in no ClientRegion.
        /// </summary>
        private readonly RealmRenderingSection[,] m_sections;
        /// <summary>
        /// Keyed by the source material's name, not by the material object. Two different materials
        /// with the same name share whichever batch material was built first.
        /// </summary>
        private readonly Dictionary<string, MaterialBatch> m_batchMaterials = new Dictionary<string, MaterialBatch>();
        private readonly Transform m_effectsGroup;

        public ClientHexGrid HexGrid { get { return ms_hexGrid; } }
        public TerrainMasterGrid MasterGrid { get { return ms_hexGrid.TerrainMasterGrid; } }
        public SurfaceReflectionLevels SurfaceReflectionLevels { get; private set; }

        public RealmRendering(Light light, ClientHexGrid hexGrid, Transform effectsGroup)
        {
            // Fills the static PhyCell radii, which depend only on terrain settings. HeightCorrect
            // needs them.
            PhyInit();

            m_effectsGroup = effectsGroup;

            int sectionCellCount = ClientRealm.RealmSettings.RenderSectionCellCountX;

            // Shrinks the section size until it divides both cell counts exactly; any start of at
            // least 1 stops by 1. Example: a 48 x 40 grid with a setting of 10 tries 10 (48 % 10 =
            // 8), then 9 (48 % 9 = 3), and stops at 8, giving 6 x 5 sections.
            for (; hexGrid.CellCountX % sectionCellCount != 0 || hexGrid.CellCountY % sectionCellCount != 0; sectionCellCount--)
            {}

            // Writes the adjusted size back into the shared settings, so later readers of
            // RenderSectionCellCountX see the size actually used.
            if (sectionCellCount != ClientRealm.RealmSettings.RenderSectionCellCountX)
            {
                ClientRealm.RealmSettings.RenderSectionCellCountX = sectionCellCount;
            }

            Light = light;

            ms_hexGrid = hexGrid;
            m_sectionSize = sectionCellCount;

            // Fills the static LightInfo before any renderer is created.
            LightSetup(Light);
       
            // The size divides the counts exactly, so the ceiling equals plain division and the
            // Min clamps below never cut a section short.
            var sectionCountX = Mathf.CeilToInt((float)hexGrid.CellCountX / sectionCellCount);
            var sectionCountY = Mathf.CeilToInt((float)hexGrid.CellCountY / sectionCellCount);

            var cellList = new List<ClientGridCell>();

            m_sections = new RealmRenderingSection[sectionCountX, sectionCountY];

            TownRenderer = new TownRendering();
            VegetationRenderer = new VegetationRendering(this, hexGrid);

            for (int sectionY = 0; sectionY < sectionCountY; sectionY++)
            {
                for (int sectionX = 0; sectionX < sectionCountX; sectionX++)
                {
                    var cellStartX = sectionX * sectionCellCount;
                    var cellEndX = Mathf.Min(hexGrid.CellCountX, cellStartX + sectionCellCount);
                    var cellStartY = sectionY * sectionCellCount;
                    var cellEndY = Mathf.Min(hexGrid.CellCountY, cellStartY + sectionCellCount);

                    // Collects the section's cells row by row, with y in the outer loop and x in
                    // the inner loop.
                    for (int cellY = cellStartY; cellY < cellEndY; cellY++)
                    {
                        for (int cellX = cellStartX; cellX < cellEndX; cellX++)
                        {
                            cellList.Add((ClientGridCell)hexGrid.GetCell(cellX, cellY));
                        }
                    }

                    // Stores the cells last-first. For a 2 x 2 section at the origin, the gathered
                    // order (0,0),(1,0),(0,1),(1,1) becomes (1,1),(0,1),(1,0),(0,0).
                    cellList.Reverse();

                    var sectionStartX = sectionX * sectionCellCount;
                    var sectionStartY = sectionY * sectionCellCount;

                    // The owning region is taken from the section's starting cell only. A section
                    // whose starting cell has no ClientRegion is still stored in m_sections, but
                    // the region loops in Destroy, ClearSeason, ChangeSeason and Update never
                    // reach it.
                    var clientRegion = hexGrid.RegionGrid.GetRegionFromCellCoordinates(sectionStartX, sectionStartY) as ClientRegion;

                    var section = new RealmRenderingSection(sectionX, sectionY, sectionCellCount, this, cellList.ToArray(), clientRegion);

                    m_sections[sectionX, sectionY] = section;

                    if (clientRegion != null)
                    {
                        clientRegion.RenderSections.Add(section);
                    }

                    // The list is reused for the next section; ToArray has already copied its
                    // contents into the section.
                    cellList.Clear();
                }
            }
            // Reflection levels exist only when water reflection is enabled. The mask sets the
            // bits of the Reflection and NoView layers.
            if (Client.PlatformQualitySettings.WaterReflection)
                SurfaceReflectionLevels = new SurfaceReflectionLevels(this, 5, Client.PlatformQualitySettings.WaterReflectionTextureSize, (1 << ReflectionLayer) + (1 << NoViewLayer));
           
	        // These renderers are built after the sections exist, and several of them take this
	        // instance, the master grid and the section size.
	        TerrainRenderer = new TerrainRendering(this, MasterGrid, m_sectionSize);
	        WaterRenderer = new WaterRendering(ms_hexGrid, MasterGrid, m_sectionSize, this, effectsGroup);
	        CloudRenderer = new CloudRendering(hexGrid, effectsGroup);
	        m_cloudShadow = new CloudShadow(ms_hexGrid.ClientRealmState.ClientRealm, m_effectsGroup);
	        TerrainBankContourRenderer = new TerrainBankCountourRenderer(this, MasterGrid);
	        WetlandRenderer = new WetlandRendering(ms_hexGrid, MasterGrid, m_sectionSize, this);
	        WheatRenderer = new WheatRendering(ms_hexGrid, MasterGrid, m_sectionSize, this);
            PerimeterRenderer = new ClientPerimeterRenderer(ms_hexGrid);
			WaterLiliesRenderer = new WaterLiliesRenderer(this);
			SetGlobalShaderVariables();
        }

        /// <summary>
        /// Tears down the sections through their regions first, while ms_hexGrid is still set. It
        /// then destroys the renderers, clears the static grid and finally destroys every cached
        /// batch material.
        /// </summary>
        public void Destroy()
        {
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                foreach (var section in region.RenderSections)
                    section.Destroy();
            }

            TownRenderer.Destroy();
            TownRenderer = null;

            VegetationRenderer.Destroy();
            VegetationRenderer = null;

            WetlandRenderer.Destroy();
            WetlandRenderer = null;

            WheatRenderer.Destroy();
            WheatRenderer = null;

            TerrainBankContourRenderer.Destroy();
            TerrainBankContourRenderer = null;

			WaterLiliesRenderer.Destroy();
			WaterLiliesRenderer = null;

            TerrainRenderer = null;

	        WaterRenderer.Destroy();
	        WaterRenderer = null;

	        CloudRenderer.Destroy();
	        CloudRenderer = null;

	        if (m_cloudShadow != null)
	        {
		        m_cloudShadow.Destroy();
		        m_cloudShadow = null;
    		}

            // SurfaceReflectionLevels is created only under the same quality flag, so both
            // conditions are checked before destroying it.
            if (SurfaceReflectionLevels != null && Client.PlatformQualitySettings.WaterReflection)
            {
                SurfaceReflectionLevels.Destroy();
                SurfaceReflectionLevels = null;
            }

            ms_hexGrid = null;
            ClearBatchMaterials();
        }

        /// <summary>
        /// Clears the section contents rather than destroying them, so ChangeSeason can reuse the
        /// sections. The town, vegetation, bank-contour, lily and cloud-shadow objects are
        /// destroyed and set to null for ChangeSeason to recreate.
        /// </summary>
        public void ClearSeason()
        {
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                foreach (var section in region.RenderSections)
                    section.Clear();
            }

	        TownRenderer.Destroy();
	        TownRenderer = null;

	        VegetationRenderer.Destroy();
	        VegetationRenderer = null;

			// ChangeSeason creates a new instance.
			TerrainBankContourRenderer.Destroy();
			TerrainBankContourRenderer = null;

			WaterLiliesRenderer.Destroy();
			WaterLiliesRenderer = null;

	        if (m_cloudShadow != null)
	        {
		        m_cloudShadow.Destroy();
		        m_cloudShadow = null;
    		}

			// The water, wetland and wheat renderers are destroyed but stay assigned: ChangeSeason
			// does not replace them, so the same instances carry on into the next season.
			WaterRenderer.Destroy();

			WetlandRenderer.Destroy();

			WheatRenderer.Destroy();

	        // Drops every batch material, so models loaded for the next season get freshly built
	        // ones.
	        ClearBatchMaterials();
        }

        /// <summary>
        /// Expects ClearSeason to have run first, because it assigns new town, vegetation,
        /// bank-contour, lily and cloud-shadow objects without destroying the previous ones. The
        /// light is refreshed before anything is rebuilt, and only then are the sections asked to
        /// swap their batchers.
        /// </summary>
        public void ChangeSeason(Light light)
        {
            Light = light;
            LightSetup(Light);
            
	        TownRenderer = new TownRendering();
	        VegetationRenderer = new VegetationRendering(this, ms_hexGrid);
	        TerrainBankContourRenderer = new TerrainBankCountourRenderer(this, MasterGrid);
	        WaterLiliesRenderer = new WaterLiliesRenderer(this);
	            
		    m_cloudShadow = new CloudShadow(ms_hexGrid.ClientRealmState.ClientRealm, m_effectsGroup);

	        CloudRenderer.SeasonChange();
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                foreach (var section in region.RenderSections)
                {
                    section.ChangeBatchers();
                }
            }
	        TerrainRenderer.ChangeSeason();
	        PerimeterRenderer.ChangeSeason();
        }

        /// <summary>
        /// Performs no bounds check; x must lie in [0, sectionCountX) and y in [0, sectionCountY),
        /// otherwise the array access throws.
        /// </summary>
        public RealmRenderingSection GetSection(int x, int y)
        {
            return m_sections[x, y];
        }

        public void UpdateDirtyBatches()
        {
            // Walks the whole 2D array, so sections without a region are rebuilt here as well, but
            // only when flagged dirty.
            foreach (RealmRenderingSection section in m_sections)
            {
                if (section.DirtyBatches)
                    section.Update(RealmRenderingSection.UpdateType.Other);
            }
        }

        /// <summary>
        /// Static radii shared by HeightCorrect, filled by PhyInit. The squared values avoid square
        /// roots in the distance tests.
        /// </summary>
        private struct PhyCell
        {
            public static float InnerRadius;
            public static float OuterRadius;
            public static float InnerRadius2;
            public static float OuterRadius2;
            public static float LenI;
        }

        /// <summary>
        /// Both radii are enlarged by 10%. LenI is the reciprocal of the blend width between the
        /// enlarged inner radius and the cell's total width. Example: an inner radius of 10 becomes
        /// 11, and a total width of 30 gives LenI = 1 / (30 - 22) = 1/8.
        /// </summary>
        private static void PhyInit()
        {
            PhyCell.InnerRadius = ClientRealm.TerrainSettings.CellInnerRadius * 1.1f;
            PhyCell.OuterRadius = ClientRealm.TerrainSettings.CellRadius * 1.1f;
            PhyCell.InnerRadius2 = PhyCell.InnerRadius * PhyCell.InnerRadius;
            PhyCell.OuterRadius2 = PhyCell.OuterRadius * PhyCell.OuterRadius;
            PhyCell.LenI = 1.0f / (ClientRealm.TerrainSettings.CellTotalWidth - PhyCell.InnerRadius * 2.0f);
        }

        /// <summary>
        /// Sets position.y to the terrain height under its XZ point and returns true. It returns
        /// false and leaves the position unchanged when no cell lies there. Near the cell centre
        /// the cell height is used as is; further out the height is blended toward neighbours of a
        /// different height.
        /// </summary>
        public static bool HeightCorrect(ref Vector3 position)
        {
            ClientGridCell cellLocation = ms_hexGrid.GetCell(position);

            if (cellLocation == null)
            {
                return false;
            }

            // cellPosXZ holds the query point's own XZ, not the cell centre; distPosToCenter is
            // the offset from the centre to that point.
            var cellPosXZ = new Vector2(position.x, position.z);
            var cellPos = new Vector2(cellLocation.Position.x, cellLocation.Position.z);
            var distPosToCenter = cellPosXZ - cellPos;


            // Inside the enlarged inner radius the point takes the flat cell height.
            if (Vector2.SqrMagnitude(distPosToCenter) < PhyCell.InnerRadius2)
            {
                position.y = cellLocation.Height;
                return true;
            }

            float position_height = cellLocation.Height;
            // Blends are applied one after another, each starting from the already-blended height,
            // so the order of Neighbours affects the result when more than one neighbour applies.
            foreach (ClientGridCell neighbour_cell in cellLocation.Neighbours)
            {
                if (position_height == neighbour_cell.Height)
                {
                    continue;
                }

                var neighbour_pos = new Vector2(neighbour_cell.Position.x, neighbour_cell.Position.z);

                // Only neighbours whose centre lies within the enlarged outer radius of the query
                // point take part.
                if (Vector2.SqrMagnitude(cellPosXZ - neighbour_pos) >= PhyCell.OuterRadius2)
                {
                    continue;
                }

                // Projects the point's offset onto the direction toward the neighbour. Only points
                // past the inner radius on that side are blended.
                float proj = Vector2.Dot((neighbour_pos - cellPos).normalized, distPosToCenter);

                if (proj < PhyCell.InnerRadius)
                {
                    continue;
                }

                // The blend factor grows linearly past the inner radius. With the numbers above, a
                // projection of 15 gives t = (15 - 11) / 8 = 0.5, which is halfway between the two
                // heights. t is not clamped.
                float t = (proj - PhyCell.InnerRadius) * PhyCell.LenI;
                position_height = (position_height * (1.0f - t)) + (neighbour_cell.Height * t);
            }
            position.y = position_height;
            return true;
        }

        /// <summary>
        /// Samples the terrain height one unit away along +X, -X, +Z and -Z. Each dot product of a
        /// normalised sample offset with its axis is the cosine of the slope there, and Acos turns
        /// it into an angle in radians. Half of each angle is added or subtracted by its sign, so x
        /// combines the two X samples and y the two Z samples. A sample off the grid keeps the
        /// original height and adds zero.
        /// </summary>
        public static Vector2 AdjustOrientationAtTerrain(ref Vector3 position)
        {
            var newRotation = Vector2.zero;

            var upPos = position + new Vector3(1.0f, 0.0f, 0.0f);
            HeightCorrect(ref upPos);
            var upAngle = Vector3.Dot((upPos - position).normalized, new Vector3(1.0f, 0.0f, 0.0f));

            // Rising toward +X and falling toward -X both add, so a steady slope adds up. Example:
            // a rise of 1 over 1 unit gives Acos(0.707) = π/4 per side, and the two halves sum to
            // π/4.
            if (upPos.y > position.y)
            {
                newRotation.x += (Mathf.Acos(upAngle)) * 0.5f;
            }
            else
            {
                newRotation.x -= (Mathf.Acos(upAngle)) * 0.5f;
            }

            var upHeight = upAngle;

            var downPos = position + new Vector3(-1.0f, 0.0f, 0.0f);
            HeightCorrect(ref downPos);
            var downAngle = Vector3.Dot((downPos - position).normalized, new Vector3(-1.0f, 0.0f, 0.0f));

            if (downPos.y < position.y)
            {
                newRotation.x += (Mathf.Acos(downAngle)) * 0.5f;
            }
            else
            {
                newRotation.x -= (Mathf.Acos(downAngle)) * 0.5f;
            }

            var downHeight = downAngle;

            var leftPos = position + new Vector3(0, 0.0f, 1.0f);
            HeightCorrect(ref leftPos);
            var leftAngle = Vector3.Dot((leftPos - position).normalized, new Vector3(0.0f, 0.0f, 1.0f));

            // For the Z samples the signs run the other way: falling toward +Z or rising toward -Z
            // adds to y.
            if (leftPos.y < position.y)
            {
                newRotation.y += (Mathf.Acos(leftAngle)) * 0.5f;
            }
            else
            {
                newRotation.y += -(Mathf.Acos(leftAngle)) * 0.5f;
            }

            var leftHeight = leftAngle;

            var rightPos = position + new Vector3(0, 0.0f, -1.0f);
            HeightCorrect(ref rightPos);
            var rightAngle = Vector3.Dot((rightPos - position).normalized, new Vector3(0.0f, 0.0f, -1.0f));

            if (rightPos.y > position.y)
            {
                newRotation.y += (Mathf.Acos(rightAngle)) * 0.5f;
            }
            else
            {
                newRotation.y += -(Mathf.Acos(rightAngle)) * 0.5f;
            }

            var rightHeight = rightAngle;

            // These values are cosines rather than heights. When the slopes on the two X sides
            // differ by more than 0.01, for example at a ridge or a step, the position is lowered
            // by 0.5; the Z test can lower it by a further 0.5.
            if (Mathf.Abs(Mathf.Abs(upHeight) - Mathf.Abs(downHeight)) > 0.01f)
            {
                position.y -= 0.5f;
            }

            if (Mathf.Abs(Mathf.Abs(leftHeight) - Mathf.Abs(rightHeight)) > 0.01f)
            {
                position.y -= 0.5f;
            }

            return newRotation;
        }

        /// <summary>
        /// Runs in a fixed order: water alignment, perimeters, the water flags of regions that just
        /// opened or closed, then terrain and water for every section of open regions, then the
        /// remaining batches in a second pass, and finally the waves. The second pass ensures that
        /// no "Other" batch is rebuilt before all terrain and water work is done. Closed regions
        /// are skipped.
        /// </summary>
        public void Update(IEnumerable<ClientGridCell> updatedCells)
        {
	        WaterRenderer.UpdateAlign();
	        PerimeterRenderer.UpdatePerimeters(updatedCells);
            //dirty sections of newly opened regions
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
                if (region.PrevOpen != region.IsOpen)
                {
                    // Syncing PrevOpen makes each open or close change mark the region's cells
                    // only once.
                    region.PrevOpen = region.IsOpen;
                    foreach (ClientGridCell cell in region.Cells)
                        cell.RenderingSection.SetWaterDirty(cell);
                }
            }
					
	        //terrain, above water objects, and update water
	        foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
	        {
	            if (region.IsOpen)
	                foreach (RealmRenderingSection section in region.RenderSections)
	                {
	                    section.Update(RealmRenderingSection.UpdateType.Terrain);
	                    section.Update(RealmRenderingSection.UpdateType.Water);
	                }
	        }

            //below water objects
            foreach (ClientRegion region in ms_hexGrid.RegionGrid.Regions)
            {
	            if (region.IsOpen)
	                foreach (var section in region.RenderSections)
	                    section.Update(RealmRenderingSection.UpdateType.Other);
            }
	        WaterRenderer.UpdateWaves();
        }

        /// <summary>
        /// Per-frame work. When reflections are on, every reflection level is marked dirty each
        /// frame.
        /// </summary>
        public void FrameStep()
        {
	    	m_cloudShadow.FrameStep();
		    TerrainRenderer.FrameStep();
      	    PerimeterRenderer.Update();

            if (Client.PlatformQualitySettings.WaterReflection && SurfaceReflectionLevels != null)
                SurfaceReflectionLevels.DirtyAll();
        }

		//
		//S New loads models and optimizes them for batching.
		//
		public BatchModelInfo[] CreateModelInfos(GameObject[] models)
		{
			var modelInfos = new BatchModelInfo[models.Length];
			for (int i = 0; i < modelInfos.Length; i++)
			{
				modelInfos[i] = new BatchModelInfo { Submodels = new List<BatchSubmodelInfo>() };

				var go = models[i];

				var meshRender = go.GetComponent<MeshRenderer>();

				// Must use a batch material for batching
				var material = GetBatchMaterial(meshRender.sharedMaterial);

				var lightType = BatchSubmodelInfo.LightingType.Diffuse;
				if (material.shader.name.Contains("Unlit"))
					lightType = BatchSubmodelInfo.LightingType.Unlit;

				modelInfos[i].Submodels.Add(new BatchSubmodelInfo
				{
					BatchMaterial = material,
					BatchName = material.name,
					Scale = go.transform.localScale,
					Euler = go.transform.eulerAngles,
					Lighting = lightType,
					Mesh = go.GetComponent<MeshFilter>().sharedMesh
				});
			}
			return modelInfos;
		}

		/// <summary>
		/// Static, so the most recent LightSetup call from any instance decides the values that
		/// everyone reads.
		/// </summary>
		public struct LightInfo
		{
			public static Vector3 LightDir;
			public static Color LightColour;
			public static Color AmbientColour;
			public static Color AmbientBaseColour;
		}

		private void LightSetup(Light light)
		{
			LightInfo.LightDir = -light.transform.forward;
			LightInfo.LightColour = light.color * light.intensity;
			LightInfo.AmbientColour = RenderSettings.ambientLight;
			// A grey with all four channels set to the ambient alpha; an ambient alpha of 0.3
			// gives (0.3, 0.3, 0.3, 0.3).
			LightInfo.AmbientBaseColour = new Color(LightInfo.AmbientColour.a, LightInfo.AmbientColour.a, LightInfo.AmbientColour.a, LightInfo.AmbientColour.a);
		}

		/// <summary>
		/// Walks a GameObject hierarchy depth-first and appends one submodel per material to info.
		/// The top-level object gets a zero offset; descendants use their world position. A
		/// single-material mesh copies its whole vertex arrays, and a null material adds nothing.
		/// </summary>
		private void CreateModelInfo(BatchModelInfo info, GameObject master, bool topLevel)
		{
			if (master.GetComponent<MeshFilter>() != null)
			{
				Mesh mesh = master.GetComponent<MeshFilter>().sharedMesh;
				MeshRenderer meshRender = master.GetComponent<MeshRenderer>();

				if (meshRender.sharedMaterials.Length == 1)
				{
					Material mat = meshRender.sharedMaterials[0];
					if (mat)
					{
						BatchSubmodelInfo.LightingType lightType = BatchSubmodelInfo.LightingType.Diffuse;
                        if(mat.shader.name.Contains("Unlit"))
							lightType = BatchSubmodelInfo.LightingType.Unlit;

						Material batchMaterial = GetBatchMaterial(mat);

						info.Submodels.Add(new BatchSubmodelInfo
						{
							BatchMaterial = batchMaterial,
							BatchName = batchMaterial.name,
							VertexPositions = mesh.vertices,
							VertexNormals = mesh.normals,
							VertexColours = mesh.colors,
							VertexUVs = mesh.uv,
							Triangles = mesh.triangles,
							Scale = master.transform.localScale,
							Euler = master.transform.eulerAngles,
							Offset = (topLevel) ? Vector3.zero : master.transform.position,
							Lighting = lightType,
							MainColour = mat.HasProperty("_Color") ? mat.GetColor("_Color") : Color.white,
						});
					}
				}
				else
				{
					// With several materials, each submesh is re-indexed into its own compact
					// vertex list. Example: triangles [5, 9, 2, 9, 5, 7] give vertices taken from
					// the original indices 5, 9, 2 and 7, and the new triangles become [0, 1, 2,
					// 1, 0, 3].
					Vector3[] originalVertices = mesh.vertices;
					Vector3[] originalvNormals = mesh.normals;
					Vector2[] originalvUVs = mesh.uv;
					Vector4[] originalvTangents = mesh.tangents;

					for (int sub = 0; sub < meshRender.sharedMaterials.Length; sub++)
					{
                        Material mat = meshRender.sharedMaterials[sub];
						int[] triangles = mesh.GetTriangles(sub);

						Dictionary<int, int> vertexMapping = new Dictionary<int, int>();
						List<Vector3> vertices = new List<Vector3>();
						List<Vector3> vNormals = new List<Vector3>();
						List<Vector4> vTangents = new List<Vector4>();
						List<Color> vColors = new List<Color>();
						List<Vector2> vUVs = new List<Vector2>();
						int[] newTriangles = new int[triangles.Length];

						for (int i = 0; i < triangles.Length; i++)
						{
							int vertOriIndex = triangles[i];

							if (!vertexMapping.ContainsKey(vertOriIndex))
							{
								vertexMapping.Add(vertOriIndex, vertices.Count);
								vertices.Add(originalVertices[vertOriIndex]);
								vNormals.Add(originalvNormals[vertOriIndex]);
								vUVs.Add(originalvUVs[vertOriIndex]);
								vTangents.Add(originalvTangents[vertOriIndex]);
							}

							newTriangles[i] = vertexMapping[vertOriIndex];
						}

						BatchSubmodelInfo.LightingType lightType = BatchSubmodelInfo.LightingType.Diffuse;
						if(mat.shader.name.Contains("Unlit")) lightType = BatchSubmodelInfo.LightingType.Unlit;

						info.Submodels.Add(new BatchSubmodelInfo
						{
							BatchMaterial = GetBatchMaterial(mat),
							VertexPositions = vertices.ToArray(),
							VertexNormals = vNormals.ToArray(),
							VertexColours = vColors.ToArray(),
							VertexUVs = vUVs.ToArray(),
							Triangles = newTriangles,
							Scale = master.transform.localScale,
							Offset = (topLevel) ? Vector3.zero : master.transform.position,
							Lighting = lightType,
							MainColour = mat.HasProperty("_Color") ? mat.GetColor("_Color") : Color.white,
						});
					}
				}
			}

			// Recurses into every child, which is then treated as a non-top-level object.
			foreach (Transform tr in master.transform)
			{
				CreateModelInfo(info, tr.gameObject, false);
			}
		}

		//
		//S We must render alike materials as a group, or rather unrelated materials as one material.
		// aka we can only have one material per draw call, else we thrash (major performance loss)
		// if we have more than one with different materials like 'Foliage' uses, we will need to sort by material type into seperate groups
		//
		public class MaterialBatch : Material
		{
			public readonly Shader Shader;
			public Shader Shader2Pass;
			public Material[] Materials;

			public MaterialBatch(Shader shader)
				: base(shader)
			{
				Shader = shader;
				Shader2Pass = null;
			}

			public void Destroy()
			{
				// Destroys only the per-section copies; ClearBatchMaterials destroys the batch
				// material itself afterwards. GetBatchMaterial fills Materials before caching, so
				// every cached batch has it set.
				foreach (var mat in Materials)
				{
					Object.Destroy(mat);
				}
			}
		}

		//
		//S Does not preform very good, should read for similarities before loading
		//
		private Material GetBatchMaterial(Material material)
		{
			//
			//S Lets return the material if we have it already
			//
			if (m_batchMaterials.ContainsKey(material.name))
			{
				return m_batchMaterials[material.name];
			}

			//
			//S Convert the material to a batch material
			//
			var batchMaterial = new MaterialBatch(material.shader) { 
				mainTexture = material.mainTexture , 
				name = (material.mainTexture != null) ? material.mainTexture.name : "batch" 
			};

			batchMaterial.SetColor("_Color", Color.grey);

			float wind = Client.IsSmallScreen ? ClientRealm.WindSettings.RealmWindLQSmallScreen : ClientRealm.WindSettings.RealmWindLQLargeScreen;
			bool windMove = false;
			// Batch materials named after an "Atlas" texture are given a negative mip bias and the
			// wind amount for the current screen class. The bias is set on the texture object
			// itself.
			if (batchMaterial.name.Contains("Atlas") && batchMaterial.GetTexture("_MainTex"))
			{
				windMove = true;
				batchMaterial.GetTexture("_MainTex").mipMapBias = -0.5f;
				batchMaterial.SetFloat("_MoveAmount", wind);
            }

			if (Client.PlatformQualitySettings.HighQuality)
			{
				if (Client.PlatformQualitySettings.Alpha2Passes)
				{
					var materialSubName = material.shader.name;

					// With two alpha passes enabled, a source shader name ending in "Cutout" is
					// swapped for a "Hidden/" shader with "2Pass" in place of that suffix; for
					// example "XCutout" looks for "Hidden/X2Pass". When that shader exists, it is
					// also kept as Shader2Pass so it can be toggled later.
					if (materialSubName.Length >= ("Cutout").Length && materialSubName.Substring(materialSubName.Length - ("Cutout").Length,
						("Cutout").Length) == "Cutout")
					{
						materialSubName = materialSubName.Substring(0, materialSubName.Length - ("Cutout").Length);

						var shader = Shader.Find("Hidden/" + materialSubName + "2Pass");
						if (shader != null)
						{
							batchMaterial.shader = shader;
							batchMaterial.Shader2Pass = shader;
							batchMaterial.SetFloat("_Cutoff", 0.5f);
						}
					}
					else if (materialSubName.Length >= ("2Pass").Length && materialSubName.Substring(materialSubName.Length - ("2Pass")
						.Length,
						("2Pass").Length) == "2Pass")
					{
						batchMaterial.SetFloat("_Cutoff", 0.5f);
					}
				}
				else
				{
					var materialSubName = material.shader.name;

					// Without two alpha passes the swap runs the other way: a name ending in
					// "2Pass" looks for the same base name ending in "Cutout". No Shader2Pass is
					// recorded, so MaterialAlphaSwap2Pass leaves such materials alone.
					if (materialSubName.Length >= ("2Pass").Length && materialSubName.Substring(materialSubName.Length - ("2Pass")
						.Length,
						("2Pass").Length) == "2Pass")
					{
						materialSubName = materialSubName.Substring(0, materialSubName.Length - ("2Pass").Length);

						var shader = Shader.Find(materialSubName + "Cutout");
						if (shader != null)
						{
							batchMaterial.shader = shader;
							batchMaterial.SetFloat("_Cutoff", 0.5f);
						}
					}
					else if (materialSubName.Length >= ("Cutout").Length && materialSubName.Substring(materialSubName.Length - ("Cutout").Length,
						("Cutout").Length) == "Cutout")
					{
						batchMaterial.SetFloat("_Cutoff", 0.5f);
					}
				}
			}
			

			if (material.name.Contains("static") || material.name.Contains("Static"))
			{
				batchMaterial.name += "_Static";
			}

			// Offsets the names and render queues of the copies so that each batch material's
			// section copies follow the previous ones. Example: with 3 sections and 2 cached
			// batches, materialCount is 6, so the copies get queues 3106, 3107 and 3108 and the
			// name suffixes 6, 7 and 8.
			var materialCount = m_batchMaterials.Count * m_sections.Length;

			//
			//S Each section has its own identical material since we need to render things seperately 
			// in order to have depth work seemlessly
			//
			batchMaterial.Materials = new Material[m_sections.Length];
			for (int i = 0; i < m_sections.Length; i++)
			{
				// Copies use the batch material's current shader, which already includes any swap
				// made above.
				batchMaterial.Materials[i] = new Material(batchMaterial.shader) {
					mainTexture = material.mainTexture,
					name = (material.mainTexture != null) ? material.mainTexture.name : "batch"
				};

				if (windMove)
				{
					batchMaterial.Materials[i].GetTexture("_MainTex").mipMapBias = -0.5f;
					batchMaterial.Materials[i].SetFloat("_MoveAmount", wind);
				}

				batchMaterial.Materials[i].SetColor("_Color", Color.grey);

				// Copies whose shader name contains "Rocks" keep their default name and queue.
				// Wheat copies ignore the offset and use queues from 3100 upward, the same range
				// as the first cached batch.
				if (!batchMaterial.Materials[i].shader.name.Contains("Rocks"))
				{
					if (!(batchMaterial.Materials[i].name).Contains("wheat"))
					{
						batchMaterial.Materials[i].name += i + materialCount;
						batchMaterial.Materials[i].renderQueue = 3100 + (int)i + materialCount;
					}
					else
					{
						batchMaterial.Materials[i].name += i;
						batchMaterial.Materials[i].renderQueue = 3100 + (int)i;
					}
				}
			}

			//
			//S Track our master version, we use this to check if we already have it converted
			//
			m_batchMaterials.Add(material.name, batchMaterial);

			return batchMaterial;
		}

		/// <summary>
		/// Destroys each batch's section copies and then the batch itself, and empties the cache so
		/// later calls to GetBatchMaterial rebuild the materials.
		/// </summary>
		private void ClearBatchMaterials()
		{
			foreach (var mat in m_batchMaterials)
			{
				mat.Value.Destroy();
				Object.Destroy(mat.Value);
			}
			m_batchMaterials.Clear();
		}

        /// <summary>
        /// Used to support a paired batch material. Usually there is an Alpha and Opaque version, but there could be any 2 version
        /// that do lighting of some kind.
        /// </summary>
        /// <param name="enable">Whether to switch all the materials ShaderPair is true will have there shader switch'ed to alternate, will switch back if false</param>
        public void MaterialAlphaSwap2Pass(bool enable)
        {
		    // Affects only batch materials that have a Shader2Pass. Enabling switches them to it
		    // with a cutoff of 0.8; disabling restores the shader they were created with and a
		    // cutoff of 0.5. The per-section copies in Materials are not changed.
		    if (Client.PlatformQualitySettings.Alpha2Passes)
		    {
				if (enable)
				{
					foreach (var matKvp in m_batchMaterials)
					{
						if (matKvp.Value.Shader2Pass != null)
						{
							matKvp.Value.shader = matKvp.Value.Shader2Pass;
							matKvp.Value.SetFloat("_Cutoff", 0.8f);
						}
					}
				}
				else
				{
					foreach (var matKvp in m_batchMaterials)
					{
						if (matKvp.Value.Shader2Pass != null)
						{
							matKvp.Value.shader = matKvp.Value.Shader;
							matKvp.Value.SetFloat("_Cutoff", 0.5f);
						}
					}
				}
			}
        }

        /// <summary>
        /// VegetationRenderer is null between ClearSeason and ChangeSeason, so this must not be
        /// called in that window.
        /// </summary>
        public void OnCellLocksUpdated()
        {
			VegetationRenderer.OnCellLocksUpdated();
        }

        /// <summary>
        /// Sets global shader values that every shader can read. The macro scale is divided by
        /// 1000, so a setting of 500 reaches the shaders as 0.5.
        /// </summary>
        private static void SetGlobalShaderVariables()
        {
        	Shader.SetGlobalFloat("_WindStrength", ClientRealm.WindSettings.WindStrength);
        	Shader.SetGlobalFloat("_WindVelocity", ClientRealm.WindSettings.WindVelocity);
        	Shader.SetGlobalFloat("_WindMacroScale", ClientRealm.WindSettings.WindMacroScale / 1000.0f);
        	Shader.SetGlobalFloat("_WindMicroScale", ClientRealm.WindSettings.WindMicroScale);
        }
    }
}
