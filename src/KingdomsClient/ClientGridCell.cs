using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;
using System.IO;

namespace KingdomsClient
{
	/// <summary>
	/// Holds all visual graphic available for a grid cell.
	/// </summary>
	public class ClientGridCell : GridCell
	{
		#region Static definitions

		/// <summary>
		/// The radius in which land creatures spawn and are visible.
		/// </summary>
		public const float CreaturesLandRadius = 30f;

		/// <summary>
		/// The radius in which air creatures spawn and are visible.
		/// </summary>
		public const float CreaturesAirRadius = 60f;

		/// <summary>
		/// Roaming creatures behaviour type
		/// </summary>
		private enum CreatureRoamingType
		{
			/// <summary>
			/// Default random selection
			/// </summary>
			Default = 0,
			/// <summary>
			/// Path with activable creature
			/// </summary>
			Activable = 1,
			/// <summary>
			/// Castle
			/// </summary>
			Castle = 2
		};

		/// <summary>
		/// These values start at GridCellType.Count so they never collide with real cell types when
		/// cast to GridCellType. Scaffolding equals Count itself, which is why the Count case in
		/// CreatureInit handles scaffolding.
		/// </summary>
		private enum GridCellTypeCreatureEx
		{
			Scaffolding = GridCellType.Count,
			Ducks,
			Boats,
			FillingDam,
			BreakingIce,
		};

		#endregion

		private MasterType m_assignedMaster;
		private UnitType m_residentUnit;

		/// <summary>
		/// Creature's radius aprearance.
		/// </summary>
		private float m_creaturesRadius;
		private GridCellType m_cellType;

		/// <summary>
		/// Positions with trees used for working creature initialization(lumbering forest)
		/// </summary>
		public List<Vector3> PositionTrees = new List<Vector3>();

		/// <summary>
		/// Creature Sprites
		/// </summary>
		private readonly List<ClientCreatureBehaviour> m_creatureSprites = new List<ClientCreatureBehaviour>();

		/// <summary>
		/// Initializes a new instance of the <see cref="KingdomsClient.ClientGridCell"/> class.
		/// </summary>
		/// <param name="x">Get cell's X component.</param>
		/// <param name="y">Get cell's Y component.</param>
		/// <param name="hexGrid">Grid this cell is a part of.</param>
		public ClientGridCell(int x, int y, ClientHexGrid hexGrid)
			: base(x, y, hexGrid, hexGrid.RegionGrid.GetRegionFromCellCoordinates(x, y))
		{
			// Writes the base directly, bypassing the override setter. This makes any later non -1
			// level differ and refresh Position.
			base.Level = -1;
		}

		/// <summary>
		/// Gets an object that represents the realm state.
		/// </summary>
		public ClientRealmState ClientRealmState
		{
			get
			{
				return ClientHexGrid.ClientRealmState;
			}
		}

		/// <summary>
		/// Gets an object that represents the hex grid.
		/// </summary>
		public ClientHexGrid ClientHexGrid
		{
			get
			{
				return HexGrid as ClientHexGrid;
			}
		}

		/// <summary>
		/// Gets or sets an object that represents the cell structure.
		/// </summary>
		public ClientStructure ClientStructure
		{
			get
			{
				return Structure as ClientStructure;
			}

			private set
			{
				Structure = value;
			}
		}

		/// <summary>
		/// Gets or sets an object that represents the cell mobile.
		/// </summary>
		public ClientMobile ClientMobile
		{
			get
			{
				return Mobile as ClientMobile;
			}

			set
			{
				Mobile = value;
			}
		}

		/// <summary>
		/// Gets the z position
		/// </summary>
		/// <value>
		/// The z.
		/// </value>
		public float Height
		{
			// For example, level 3 with a CellLevelHeight of 2 gives a height of 6.
			get { return Level * ClientRealm.TerrainSettings.CellLevelHeight; }
		}

		/// <summary>
		/// Level of water in cell (align with lakes, neighboors, etc)
		/// </summary>
		public int GlobalWaterLevelAlign { get; set; }

		/// <summary>
		/// Blades of grass for the consideration of the shader
		/// </summary>
		/// <value>
		/// The grass listing.
		/// </value>
		public List<GridCellVegetationPoint> VegetationPoints { get; set; }

		/// <summary>
		/// Gets or sets the region section this cell belongs to.
		/// </summary>
		/// <value>
		/// The region section.
		/// </value>
		public RealmRenderingSection RenderingSection { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether should be redraw.
		/// </summary>/
		public override bool Dirty {
			get;  set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="KingdomsClient.ClientGridCell"/> is a river.
		/// </summary>
		public bool IsRiver
		{
			get;
			set;
		}

		#region Position

		/// <summary>
		/// Get the current cell's position.</summary>
		public Vector3 Position {
			get;
			private set;
		}

		/// <summary>
		/// Get the cell's 2D position.
		/// </summary>
		public Vector3 Position2D {
			get;
			private set;
		}

		/// <summary>
		/// Gets the screen position.
		/// </summary>/
		public Vector2 ScreenPosition
		{
			get
			{
				return Camera.main.WorldToScreenPoint(Position);
			}
		}

		#endregion

		#region Transforms

		/// <summary>
		/// Gets the node with all the meshes of the tile group.
		/// </summary>
		/// <value>
		/// The group node transform.
		/// </value>
		public Transform GroupNode
		{
			get
			{
				return RenderingSection.GroupNode;
			}
		}

		#endregion

		/// <summary>
		/// Represents the height of water in this cell
		/// </summary>
		public float WaterHeight
		{
			get
			{
				return Height + GetWaterHeight(WaterCount);
			}
		}

		/// <summary>
		/// Represents the height of pool level in this cell
		/// </summary>
		public float WaterPoolHeight
		{
			get
			{
				// Shifts the water count by how far this cell's aligned level differs from the
				// global water level, so pooled cells share one surface.
				return Height + GetWaterHeight(WaterCount + (GlobalWaterLevelAlign - GlobalWaterLevel));
			}
		}

		/// <summary>
		/// Gets position used for NGUI placement
		/// </summary>
		/// <value>
		/// The n GU i_ position.
		/// </value>/
		public Vector3 NGUIPosition(UIAnchor.Side anchor = UIAnchor.Side.Center)
		{
			Vector3 animationPosition = Position;
			// Anchors the UI at the water surface rather than the ground, so labels sit above
			// flooded cells.
			animationPosition.y = WaterHeight;
			
			return NGUIHelpers.ScreenPositionToAnchor(NGUIHelpers.WorldToScreenPosition(animationPosition, false), anchor);
		}

		/// <summary>
		/// Gets the level at which the cell is - Use with caution, this value both users GridCellType and mesh information
		/// </summary>
		public override int Level
		{
			set
			{
				// Position is recomputed only on a real change. It takes its height from
				// Position2D, so SetPosition must have run first.
				if (value != Level)
				{
					base.Level = value;
			
					Vector3 position = Position2D;
					position.y = Height;
					Position = position;
				}
			}
		}

		/// <summary>
		/// Gets the localized name ID of specified terrain height.
		/// </summary>/
		public static LocalizedStringID GetLocalizedTerrainHeight(int level)
		{
			switch(level)
			{
				case 0: return LocalizedStringID.Very_Low_Terrain_Name;
				case 1: return LocalizedStringID.Low_Terrain_Name;
				case 2: return LocalizedStringID.Middle_Terrain_Name;
				case 3: return LocalizedStringID.High_Terrain_Name;
				// Levels 4 and 5 share one name; anything outside 0-5 has none.
				case 4: return LocalizedStringID.Very_High_Terrain_Name;
				case 5: return LocalizedStringID.Very_High_Terrain_Name;
				default: return LocalizedStringID.None;
			}
		}

		/// <summary>
		/// Gets the localized name ID.
		/// </summary>/
		public static LocalizedStringID GetLocalizedNameID(GridCell cell)
		{
			return GetLocalizedNameID(cell.CellType, cell.IsBurnt, cell.ExtractableResource);
		}

		/// <summary>
		/// Gets the localized name ID.
		/// </summary>/
		public static LocalizedStringID GetLocalizedNameID(GridCellType gridCellType, bool burnt = false, ResourceType resourceType = ResourceType.Count)
		{
			switch(gridCellType)
			{
				case GridCellType.None: 			return LocalizedStringID.None;
				case GridCellType.Clearing: 		return LocalizedStringID.Structure_Action_Clear;		
				case GridCellType.Barren: 			return LocalizedStringID.Mud_Name;						
				case GridCellType.Riverbed: 		return LocalizedStringID.Mud_Name;						  
				case GridCellType.Tomb: 			return LocalizedStringID.Tomb_Name;						 
				case GridCellType.Grass: 			return LocalizedStringID.Grass_Name;					 
				// The burnt flag only changes the name of forests and crops.
				case GridCellType.PineForest: 		return burnt ? LocalizedStringID.PineForest_Burnt_Name  : LocalizedStringID.PineForest_Name;	 
				case GridCellType.DecidForest: 		return burnt ? LocalizedStringID.DecidForest_Burnt_Name : LocalizedStringID.DecidForest_Name;
				case GridCellType.Crop: 			return burnt ? LocalizedStringID.CropField_Burnt_Name   : LocalizedStringID.CropField_Name;			
				case GridCellType.Base: 			return LocalizedStringID.Keep_Name;						 
				case GridCellType.Farm: 			return LocalizedStringID.Farm_Name;						 
				case GridCellType.WoodCutter: 		return LocalizedStringID.Wood_Cutter_Name;				 
				case GridCellType.Digsite: 			return LocalizedStringID.Digsite_Name;					 
				case GridCellType.Quarry: 			return LocalizedStringID.Quarry_Name;					 
				case GridCellType.Dam: 				return LocalizedStringID.Dam_Name;						 
				case GridCellType.DecidStumps: 		return LocalizedStringID.Stumps_Name;					   
				case GridCellType.PineStumps: 		return LocalizedStringID.Stumps_Name;					   
				case GridCellType.Ruins: 			return LocalizedStringID.Ruins_Name;					   
				case GridCellType.EnemyTowerBase: 	return LocalizedStringID.EnemyTower_Name;				   
				case GridCellType.EnemyTower: 		return LocalizedStringID.EnemyTower_Name;				   
				case GridCellType.BanditCamp: 		return LocalizedStringID.Infopanel_BanditCamp;			  
				case GridCellType.InvaderCamp: 		return LocalizedStringID.Invaders_Title;			 
				case GridCellType.RaiderCamp: 		return LocalizedStringID.Raiders_Title;			 
				case GridCellType.Tavern: 			return LocalizedStringID.Tavern_Name;					   
				case GridCellType.Church: 			return LocalizedStringID.Church_Name;					  
				case GridCellType.Market: 			return LocalizedStringID.Market_Name;					  
				case GridCellType.Blacksmith: 		return LocalizedStringID.Blacksmith_Name;				   
				case GridCellType.Slums: 			return LocalizedStringID.Slum_Name;						 
				case GridCellType.Houses: 			return LocalizedStringID.House_Name;					   
				case GridCellType.Mansions: 		return LocalizedStringID.Mansion_Name;					 
				case GridCellType.SheepFarm: 		return LocalizedStringID.Sheep_Farm_Name;				  
				case GridCellType.CattleFarm: 		return LocalizedStringID.Cattle_Farm_Name;				  
				case GridCellType.FishingBoat: 		return LocalizedStringID.Fishing_Boat_Name;				  
				case GridCellType.Barracks: 		return LocalizedStringID.Barracks_Name;					 
				case GridCellType.VikingBarracks: 	return LocalizedStringID.VikingBarracks_Name;			
				case GridCellType.ArcheryRange: 	return LocalizedStringID.Archery_Range_Name;			  
				case GridCellType.Stables: 			return LocalizedStringID.Stables_Name;					  
				case GridCellType.KnightsQuarters: 	return LocalizedStringID.Knights_Quarters_Name;			  
				case GridCellType.Workshop: 		return LocalizedStringID.Workshop_Name;					 
				case GridCellType.Path: 			return LocalizedStringID.Path_Name;						 
				case GridCellType.Bridge: 			return LocalizedStringID.Bridge_Name;					  
				case GridCellType.TownWall: 		return LocalizedStringID.Wall_Name;						  
				case GridCellType.Lowering: 		return LocalizedStringID.Infopanel_LoweringTerrain;		 
				case GridCellType.Raising: 			return LocalizedStringID.Infopanel_RaisingTerrain;		  
				case GridCellType.Sand: 			return LocalizedStringID.Sand_Name;						 
				case GridCellType.Sea: 				return LocalizedStringID.Sea_Name;						 
				// Harbours share the fishing boat name.
				case GridCellType.Harbour: 			return LocalizedStringID.Fishing_Boat_Name;		   
				case GridCellType.Fish: 			return LocalizedStringID.Fish_Name;						 
				case GridCellType.NaturalFood: 		return LocalizedStringID.Deer_Name;						  
				case GridCellType.NaturalSilver: 	return LocalizedStringID.TravelingMerchants_Name;		  
				case GridCellType.NaturalStone: 	return LocalizedStringID.Boulders_Name;					  
				case GridCellType.NaturalWood: 		return LocalizedStringID.DeadWood_Name;					  
				case GridCellType.HuntingBears: 	return LocalizedStringID.Bears_Name;					   
				case GridCellType.HuntingBoars: 	return LocalizedStringID.Boars_Name;					   
				case GridCellType.HuntingWolves: 	return LocalizedStringID.Wolves_Name;					   
				case GridCellType.GoldDeposit: 		return LocalizedStringID.GoldDeposit_Name;				   
				case GridCellType.SilverDeposit: 	return LocalizedStringID.SilverDeposit_Name;			   
				case GridCellType.CoalDeposit: 		return LocalizedStringID.CoalDeposit_Name;				  
				case GridCellType.StoneDeposit: 	return LocalizedStringID.StoneDeposit_Name;				  
				case GridCellType.VikingOutpost: 	return LocalizedStringID.VikingOutpost_Name;			   
			}

			return LocalizedStringID.None;
		}

		/// <summary>
		/// Calculate position from coordinates.
		/// </summary>
		public void SetPosition()
		{
			Position2D = (HexGrid as ClientHexGrid).Cell2DPosition(X, Y);
			Position = Position2D;
		}

		/// <summary>
		/// Update transform
		/// </summary>
		private void UpdateTransform()
		{
			if (Structure != null)
			{
				ClientStructure.PositionModel();
			}
		}
		
		/// <summary>
		/// Deserializes the cell.
		/// </summary>/
		public static ClientGridCell Deserialize(TextReader reader, HexGrid hexGrid, ClientRealmState realmState)
		{
			int x = int.Parse(ParsingHelpers.ReadWord(reader));
			int y = int.Parse(ParsingHelpers.ReadWord(reader));

			// The cell must already exist in the grid. The cast assumes the grid holds
			// ClientGridCell instances.
			ClientGridCell cell = (ClientGridCell)hexGrid.GetCell(x, y);

			cell.Deserialize(reader, realmState);

			return cell;
		}

		/// <summary>
		/// Gets whether this tile can be a river content
		/// </summary>
		public bool CanBeRiverTerrain
		{
			get
			{
				bool straight = false;
				return GetRiverDirection(out straight) != -1;
			}
		}

		/// <summary>
		/// Gets the direction of the river in this cell
		/// </summary>
		/// <returns>Direction index or -1 </returns>
		public int GetRiverDirection(out bool straight)
		{
			straight = false;
			int riverNeighbourDirection1, riverNeighbourDirection2;
			int count = GetRiverWaterNeighbours(out riverNeighbourDirection1, out riverNeighbourDirection2);

			if (count != 2) return -1;
			// Count = 2
			if (Neighbours[(riverNeighbourDirection1 + 1) % HexDirection.Count] != null && Neighbours[(riverNeighbourDirection1 + 1) % HexDirection.Count].IsActiveDam) return -1;
			if (Neighbours[(riverNeighbourDirection1 + 5) % HexDirection.Count] != null && Neighbours[(riverNeighbourDirection1 + 5) % HexDirection.Count].IsActiveDam) return -1;
			if (Neighbours[(riverNeighbourDirection2 + 1) % HexDirection.Count] != null && Neighbours[(riverNeighbourDirection2 + 1) % HexDirection.Count].IsActiveDam) return -1;
			if (Neighbours[(riverNeighbourDirection2 + 5) % HexDirection.Count] != null && Neighbours[(riverNeighbourDirection2 + 5) % HexDirection.Count].IsActiveDam) return -1;

			// Opposite directions differ by 3, so the two water sides lie on a straight line
			// through the cell.
			if (HexDirection.Opposite(riverNeighbourDirection1) == riverNeighbourDirection2)
			{
				straight = true;
				return riverNeighbourDirection1;
			}

			// The two water sides are 120 degrees apart, one step off from opposite. Each branch
			// picks the side whose opposite lies between them.
			if (HexDirection.Opposite(riverNeighbourDirection1) == (riverNeighbourDirection2 + 1) % HexDirection.Count)
			{
				return HexDirection.Opposite(riverNeighbourDirection2);
			}
			else if ((HexDirection.Opposite(riverNeighbourDirection1) + 1) % HexDirection.Count == riverNeighbourDirection2)
			{
				return HexDirection.Opposite(riverNeighbourDirection1);
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Add creature to the list
		/// </summary>
		/// <param name="creature">Creature behaviour.</param>
		public void AddCreature(ClientCreatureBehaviour creature)
		{
			creature.Cell = this;
			m_creatureSprites.Add(creature);
		}

		/// <summary>
		/// Remove and destroy creature
		/// </summary>
		/// <param name="creature">Creature behaviour.</param>
		public void RemoveCreature(ClientCreatureBehaviour creature)
		{
			// Destroys the creature before unlinking it; AddCreature is the matching call that
			// binds it to this cell.
			creature.Destroy();
			m_creatureSprites.Remove(creature);
		}

		public void CreatureSetClientCreatureSprites(ClientCreatureSprites clientCreatureSprites)
		{
			foreach(ClientCreatureBehaviour creature in m_creatureSprites)
				creature.ChangeClientCreatureSprites(clientCreatureSprites);
		}

		/// <summary>
		/// Destroy and clear all creatures
		/// </summary>
		public void ClearCreatures()
		{
			foreach (ClientCreatureBehaviour creature in m_creatureSprites)
				creature.Destroy();

			m_creatureSprites.Clear();

			m_cellType = GridCellType.None;
		}

		/// <summary>
		/// Update all creatures behaviour in cell
		/// </summary>
		public void CreatureActualize()
		{
			foreach (ClientCreatureBehaviour creature in m_creatureSprites)
				creature.Actualize(this);
		}

		/// <summary>
		/// Init creatures for this cell
		/// </summary>
		public void CreatureInit(bool forceCreate = false)
		{
			GridCellType gridCellTypeCreature = GridCellType.None;

			#region Water Creatures

			// Only sea and lakes(y) = 0
			if (ClientRealmState.Season != SeasonType.Winter && HasWater && Structure == null)
			{
				int waterNeighbours = 0;
				int notLake    = 0;
				foreach(ClientGridCell cell in Neighbours)
				{
					if(cell.HasWater)
					{
						if(Mathf.Abs(cell.WaterHeight - WaterHeight) > 1f)
						{
							// -1 followed by break means a steep water step rules out both ducks
							// and boats, whatever else was counted.
							waterNeighbours = -1;
							break;
						}

						if(cell.ClientRealmState.IsSeaCell(cell))
							notLake++;
			
						waterNeighbours++;
					}
				}

				// Ducks need exactly four level water neighbours with none of them sea. Boats need
				// all six neighbours to be water.
				if(waterNeighbours == 4 && notLake == 0)
					gridCellTypeCreature = (GridCellType)GridCellTypeCreatureEx.Ducks;
				else if(waterNeighbours == 6)
					gridCellTypeCreature = (GridCellType)GridCellTypeCreatureEx.Boats;
			}

			#endregion

			// Water creatures take precedence. The checks below run only when no duck or boat case
			// applied, and the first matching condition wins.
			if(gridCellTypeCreature == GridCellType.None)
			{
				if(IsDamBeingFilled)				
					gridCellTypeCreature = (GridCellType)GridCellTypeCreatureEx.FillingDam;
				else if(IsBreakableIce && !IsRaiderCamp && !IsFishingHut)
					gridCellTypeCreature = (GridCellType)GridCellTypeCreatureEx.BreakingIce;
				else if(ClientStructure != null && ClientStructure.Scaffolding)
					gridCellTypeCreature = GridCellType.Count;
				else gridCellTypeCreature = Active && !ShowWorkersWarning && (!IsPath || (IsPathConnected && ClientStructure.Model))&& !IsIncompleteEnemyTower  ? CellType : GridCellType.None;
			}

			// Creatures are rebuilt only when the derived type changes or forceCreate is set, so
			// repeated calls keep the existing sprites.
			if(m_cellType != gridCellTypeCreature || forceCreate)
			{
				// ClearCreatures resets m_cellType to None, so it must run before the new type is
				// stored.
				ClearCreatures();
				m_cellType = gridCellTypeCreature;

				// CreatureInitCell can widen this to the air radius when it adds flapping
				// creatures.
				m_creaturesRadius = IsForestType ? CreaturesAirRadius : CreaturesLandRadius;				

				CreatureInitCell(ClientRealm.ClientCreaturePeopleSettings);
				CreatureInitCell(ClientRealm.ClientCreatureAnimalsSettings);

				switch(m_cellType)
				{
					case GridCellType.NaturalFood:
					case GridCellType.HuntingBears:
					case GridCellType.HuntingBoars:
					case GridCellType.HuntingWolves:			 CreatureInitRoaming("RE_hunting");					  break;
					case (GridCellType)GridCellTypeCreatureEx.FillingDam: CreatureInitRoaming("RE_dam_filling");		  break;
					case (GridCellType)GridCellTypeCreatureEx.BreakingIce: CreatureInitRoaming("RE_scaffolding_road",CreatureRoamingType.Activable);		  break;
					case (GridCellType)GridCellTypeCreatureEx.Ducks:
					{
						if(UnityEngine.Random.Range(0, 100) < ClientRealm.ClientCreaturesMiscSettings.DucksPercentage)
							CreatureInitRoaming("RE_ducks");
					}
					break;
					case (GridCellType)GridCellTypeCreatureEx.Boats:
					{
						if(ClientRealmState.RealmMode == RealmModeType.Normal && UnityEngine.Random.Range(0, 100) < ClientRealm.ClientCreaturesMiscSettings.BoatsPercentage)
							AddCreature(new ClientCreatureBehaviourBoat(this));
					}
					break;
					case GridCellType.Base:
					{
						// The castle is registered with the carts manager even if it has no model
						// to roam on.
						ClientRealmState.CartsManager.CastleAdd(ClientStructure);

						if(ClientStructure.Model)
							CreatureInitRoaming(ClientStructure.Model.name, CreatureRoamingType.Castle);
					}
					break;
					case GridCellType.Count:
						CreatureInitRoaming(ClientStructure.Scaffolding.name);
						break;
					default:
					{
						if(m_cellType != GridCellType.None && ClientStructure != null && ClientStructure.Model)
							CreatureInitRoaming(ClientStructure.Model.name);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Update creature end frame step
		/// </summary>
		public void FrameStepUpdate()
		{
			// Check creatures creation
			if(ClientRealmState.RealmCamera.IsInsideLimits(Position, m_creaturesRadius))
				CreatureUpdate();
		}

		/// <summary>
		/// Initializes the creature roaming
		/// </summary>
		/// <param name="name">Name of model</param>
		/// <param name="mode">Roaming behaviour type</param>
		private void CreatureInitRoaming(string name, CreatureRoamingType mode = CreatureRoamingType.Default)
		{
			int creatureBehaviourType = (int)mode;
			
			int index = ClientRealm.PositionSettings.GetIndexRef(name);
			
			if(index >= 0)
			{
				// Default path
				GameObject positionPath      = ClientRealm.PositionSettings.PositionRef[index];
				Dictionary<string, List<Transform>> paths = ClientRealm.PositionSettings.PositionPath[index];
				List<string> keys            = new List<string>();
				
				foreach(var kvp in paths)
				{
					keys.Add(kvp.Key);
				}
				
				// Path used to define number of pathes and activable flag(this overrides other definitions)
				PathNumber pathNumber = positionPath.GetComponent<PathNumber>();
				
				if(pathNumber)
				{
					// Shuffle path keys
					keys.Shuffle(new System.Random(UnityEngine.Random.Range(0, 1000)));
					
					// Set pathes limit
					int pathsX = UnityEngine.Random.Range(pathNumber.PathsMin, pathNumber.PathsMax + 1);
					
					// Remove some keys
					if(pathsX < keys.Count)
						keys.RemoveRange(pathsX, Mathf.Max(0, keys.Count - pathsX));
					
					// Default OR Activable gives Activable. Castle OR Activable gives 3, which
					// matches no case in the switch below, so no creature is added for those
					// paths.
					creatureBehaviourType |= pathNumber.Activable ? (int)CreatureRoamingType.Activable : (int)CreatureRoamingType.Default;
				}
				
				foreach(string key in keys)
				{
					// Check key
					if(paths.ContainsKey(key))
					{
						if (paths[key].Count > 0)
						{
							// Get model name
							PathBehaviour path = paths[key][0].parent.parent.gameObject.GetComponent<PathBehaviour>();
							if (path.CreatureModels.ModelsMap.ContainsKey(path.ModelName))
							{
								// Final check
								switch((CreatureRoamingType)creatureBehaviourType)
								{
									case CreatureRoamingType.Default :  	AddCreature(new ClientCreatureBehaviourRoaming(path.CreatureModels, this, path.ModelName, paths[key])); break;
									case CreatureRoamingType.Activable:     AddCreature(new ClientCreatureBehaviourRoamingActivable(path.CreatureModels, this, path.ModelName, paths[key])); break;
									case CreatureRoamingType.Castle:        AddCreature(new ClientCreatureBehaviourRoamingCastle(path.CreatureModels, this, path.ModelName, paths[key])); break;
								}
							}
						}
					}
					else break;
				}
			}
		}

		/// <summary>
		/// Initializes the creature cell.
		/// </summary>
		/// <param name="clientCreaturesSetup">Client creatures setup.</param>
		private void CreatureInitCell( ClientCreaturesSetup clientCreaturesSetup )
		{
			// Found cell type
			foreach(ClientCreaturesSetup.CellCreature creatures in clientCreaturesSetup.CellsCreatures)
			{
				// Season check
				if((creatures.MaskSeasons & (1 << (int)ClientRealmState.Season)) > 0)
				{
					foreach(GridCellType cellType in creatures.Types)
					{
						// Found same cell type
						if(m_cellType == cellType)
						{
							switch(creatures.Behaviour)
							{
								case ClientCreaturesSetup.Behaviour.Flap:		
								{
									// Add flap creature behaviour
									m_creaturesRadius = CreaturesAirRadius;
						
									// RandomRange.y is exclusive in the int overload, so at most
									// y-1 creatures are made.
									for(int j = 0; j < UnityEngine.Random.Range((int)creatures.RandomRange.x, (int)creatures.RandomRange.y); j++)
									{
										ClientCreatureBehaviourBirdFlapCell creatureBirdFlapCell = new ClientCreatureBehaviourBirdFlapCell(clientCreaturesSetup.CreatureModels, this, creatures.GetRandomModelName());						
										AddCreature(creatureBirdFlapCell);
									}
								}
								break;

								case ClientCreaturesSetup.Behaviour.Path:
								{
									for(int j = 0; j < UnityEngine.Random.Range((int)creatures.RandomRange.x, (int)creatures.RandomRange.y); j++)
									{
										ClientCreatureBehaviourPath creatureBehaviourPath = new ClientCreatureBehaviourPath(clientCreaturesSetup.CreatureModels, this, creatures.GetRandomModelName());

										AddCreature(creatureBehaviourPath);
									}
								}
								break;
								
								case ClientCreaturesSetup.Behaviour.Working:
								{
									// Lumbering forest
									if (PositionTrees.Count > 0)
									{
										List<Vector3> pointListTree = new List<Vector3>(PositionTrees.Count);
										pointListTree.AddRange(PositionTrees);
										pointListTree.Shuffle(new System.Random(UnityEngine.Random.Range(0, 1000)));

										int creaturesCount = UnityEngine.Random.Range((int)creatures.RandomRange.x, (int)creatures.RandomRange.y);

										// The count is capped by the number of available points,
										// so no two workers share a spot.
										for(int j = 0; j < creaturesCount && j < pointListTree.Count; j++)
										{
											ClientCreatureBehaviourWorking behaviourWorking = new ClientCreatureBehaviourWorking(clientCreaturesSetup.CreatureModels,  this, creatures.GetRandomModelName(), new Vector3(pointListTree[j].x, 0, pointListTree[j].z));
											AddCreature(behaviourWorking);
										}
									}
									// Standard working
									else
									{
										// Assumes VegetationPoints has been assigned when a
										// Working entry matches a cell without trees.
										List<GridCellVegetationPoint> pointList = new List<GridCellVegetationPoint>(VegetationPoints.Count);
										pointList.AddRange(VegetationPoints);
										pointList.Shuffle(new System.Random(UnityEngine.Random.Range(0, 1000)));

										int creaturesCount = UnityEngine.Random.Range((int)creatures.RandomRange.x, (int)creatures.RandomRange.y);

										for(int j = 0; j < creaturesCount && j < pointList.Count; j++)
										{
											ClientCreatureBehaviourWorking behaviourWorking = new ClientCreatureBehaviourWorking(clientCreaturesSetup.CreatureModels,  this, creatures.GetRandomModelName(), pointList[j].Position);
											AddCreature(behaviourWorking);
										}
									}
								}
								break;

								case ClientCreaturesSetup.Behaviour.Roaming:
								{
								}
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Update all creature in cell
		/// </summary>
		private void CreatureUpdate()
		{
			// Flapping is allowed only while the cell is being worked (ice broken, collected or
			// extracted); otherwise the chance is 0.
			bool allowFlapping = (IsBreakableIce && IsBeingBreakingIce) || IsBeingCollected || IsBeingExtracted;

			float flapPosibility = allowFlapping ? 1f : 0f;

			List<ClientCreatureBehaviour> clientCreatureBehaviourDestroy = new List<ClientCreatureBehaviour>();

			// Iterating over a copy lets creature updates change m_creatureSprites without
			// breaking the loop.
			foreach(ClientCreatureBehaviour creature in m_creatureSprites.ToArray())
			{
				// A false return retires the creature. It is only dropped from the list here, not
				// destroyed as RemoveCreature does.
				if(!creature.Update(flapPosibility))
					clientCreatureBehaviourDestroy.Add(creature);			
			}

			foreach(ClientCreatureBehaviour creature in  clientCreatureBehaviourDestroy)
			{
				m_creatureSprites.Remove(creature);					
			}
		}

		/// <summary>
		/// Gets the count of neighbours which are water cells and of the same height.
		/// </summary>
		/// <returns>The neighbours count or 0 if there are water cells with different height</returns>
		private int GetRiverWaterNeighbours(out int riverNeighbourDirection1, out int riverNeighbourDirection2)
		{
			riverNeighbourDirection1 = -1;
			riverNeighbourDirection2 = -1;

			int riverNeighboursCount = 0;
			for (int i = 0; i < HexDirection.Count; i++)
			{
				// Edge cells can have null neighbours; those count as dry.
				if(Neighbours[i] != null)
				{
					if (Neighbours[i].HasWater || Neighbours[i].IsActiveDam)
					{
						if ( Neighbours[i].Level == Level )
						{
							if (riverNeighboursCount == 0)
								riverNeighbourDirection1 = i;
							else if (riverNeighboursCount == 1)
								riverNeighbourDirection2 = i;
					
							riverNeighboursCount++;
						}
						else
							return 0;		
					}
				}
			}

			return riverNeighboursCount;
		}

		/// <summary>
		/// Gets the height of water on given level
		/// </summary>
		/// <returns>The water height.</returns>
		private static float GetWaterHeight(int level)
		{
			if(level > 0)
			{
				int levelFix = level-1;
				
				// Integer division is intended here: levelFix / 5 yields the number of whole
				// levels before the float multiply.
				float heightFix = (levelFix/5) * ClientRealm.TerrainSettings.CellLevelHeight;

				// Dividing by 6f rather than 5 means the highest step inside a level stops at 4/6,
				// below the next whole level.
				return heightFix + (ClientRealm.TerrainSettings.CellLevelHeight *  ((levelFix % 5) / 6f));
			}

			return 0f;
		}

		/// <summary>
		/// Sets the cell's type.
		/// </summary>/
		private void SetType(GridCellType newType, ClientRealmState realmState)
		{
			if (newType == CellType) return;

			// The property is cleared before DestroySelf, so the cell no longer references a
			// structure that is being torn down.
			if (ClientStructure != null)
			{
				ClientStructure structure = ClientStructure;

				ClientStructure = null;

				structure.DestroySelf();
				realmState.OnStructureDestroyed(structure);
			}

			CellType = newType;

			// Create may return null for types without a structure, and then no creation event
			// fires.
			ClientStructure = ClientStructure.Create(this, newType, realmState);

			if (ClientStructure != null) realmState.OnStructureCreated(ClientStructure);
		}

		/// <summary>
		/// Deserializes the cell.
		/// </summary>/
		private void Deserialize(TextReader inreader, ClientRealmState realmState)
		{
			// Concatenation turns a null at end of stream into an empty line. Reading from a
			// StringReader keeps every field, including structure and mobile state, inside this
			// one line.
			string line = string.Empty + inreader.ReadLine();
			TextReader reader = new StringReader(line);
			bool wasWetLand = IsWetLand;

			GridCellType newType = (GridCellType)ParsingHelpers.ReadToken<GridCellType>(reader);

			GridCellType oldType = CellType;
			
			// The type is applied first, so the structure exists before its states are read
			// further down the same line.
			SetType(newType, realmState);
			
			// Old values are captured after SetType, so the change test below compares type
			// through oldType instead.
			int oldLevel = Level, oldGrass = GrassLevel, oldWaterDistance = WaterDistance, oldWaterCount = WaterCount;
			
			Level = int.Parse(ParsingHelpers.ReadWord(reader));
			GrassLevel = int.Parse(ParsingHelpers.ReadWord(reader));
			WaterDistance = int.Parse(ParsingHelpers.ReadWord(reader));
			m_waterCount = int.Parse(ParsingHelpers.ReadWord(reader));
			
			IsWetted = ParsingHelpers.ReadWord(reader) == "F";
			
			MobileType newMobileType = (MobileType)ParsingHelpers.ReadToken<MobileType>(reader);
			
			Invader = ulong.Parse(ParsingHelpers.ReadWord(reader));

			// Holds the previous value; the pair is compared below to detect a change.
			MasterType newMaster = m_assignedMaster;
			m_assignedMaster = (MasterType)ParsingHelpers.ReadToken<MasterType>(reader);

			UnitType newUnit = m_residentUnit;
			m_residentUnit = (UnitType)ParsingHelpers.ReadToken<UnitType>(reader);

			// A harbour that appears or disappears changes the terrain mesh even when level and
			// water stay the same.
			bool dockUpdate = (newType == GridCellType.Harbour || oldType == GridCellType.Harbour) && newType != oldType;

			if (oldLevel != Level || oldWaterCount != WaterCount || dockUpdate)
				ClientHexGrid.AddDirtyTerrainCells(this);
		

			// Update cell transform
			UpdateTransform();
			
			bool wasRuined = IsRuined;
			int oldProductionRank = ProductionRank;
			
			// Token order matters: structure states come before mobile data in the line.
			if (Structure != null) Structure.DeserializeStates(reader);
			
			SetMobile(newMobileType, realmState, reader);
			
			// Any visual-affecting change, or a pending Dirty flag, forces the rendering section
			// to rebuild this cell.
			if (oldType != CellType || oldLevel != Level || wasWetLand != IsWetLand || oldGrass != GrassLevel || oldWaterCount != WaterCount || oldWaterDistance != WaterDistance || wasRuined != IsRuined || oldProductionRank != ProductionRank || newMaster != m_assignedMaster || newUnit != m_residentUnit || Dirty)
				RenderingSection.OnCellChanged(this, oldType, oldProductionRank, oldLevel, oldWaterCount, oldGrass, wasWetLand, wasRuined, Structure != null);
		}

		/// <summary>
		/// Sets the the cell's mobile.
		/// </summary>/
		private void SetMobile(MobileType newType, ClientRealmState realmState, TextReader reader)
		{
			// A mobile is replaced whenever its type differs; a matching mobile is kept and only
			// re-initialised.
			bool newMobile = (ClientMobile == null && newType != MobileType.None) || (ClientMobile != null && !(ClientMobile.Type == newType));
			
			if (ClientMobile != null && newMobile)
			{
				ClientMobile.DestroySelf();
				realmState.OnMobileDestroyed(ClientMobile);
				ClientMobile = null;
			}
			
			if (newType == MobileType.None) return;
			
			if (ClientMobile == null)
			{
				ClientMobile = KingdomsClient.ClientMobile.Create(this, newType, realmState);
				realmState.OnMobileCreated(ClientMobile);
			}
			
			// Initialise always consumes the mobile tokens from the reader, whether the mobile is
			// new or reused.
			ClientMobile.Initialise(reader);
		}
	}

	/// <summary>
	/// Represents hexagon edge types
	/// </summary>
	public static class ClientHexDirection
	{
		/// <summary>
		/// From int to enum edge type
		/// </summary>
		/// <param name="direction"></param>
		/// <returns></returns>
		public static TerrainHexagonEdgeType ToTerrainRendererDirection(int direction)
		{
			// Direction indices run counter-clockwise from east in 60-degree steps. Unknown values
			// fall back to East.
			switch (direction)
			{
				case 0: return TerrainHexagonEdgeType.East;
				case 3: return TerrainHexagonEdgeType.West;
				case 1: return TerrainHexagonEdgeType.NorthEast;
				case 2: return TerrainHexagonEdgeType.NorthWest;
				case 5: return TerrainHexagonEdgeType.SouthEast;
				case 4: return TerrainHexagonEdgeType.SouthWest;
				default: return TerrainHexagonEdgeType.East;
			}
		}

		/// <summary>
		/// Hex directions unit vectors.
		/// </summary>
		public static Vector3 HexDirectionVector(int direction)
		{
			switch (direction)
			{
				case 0: return Vector3.right;
				// 0.866 is sin 60 degrees, so each vector has unit length.
				case 1: return new Vector3(0.5f, 0, 0.866f);
				case 2: return new Vector3(-0.5f, 0, 0.866f);
				case 3: return Vector3.left;
				case 4: return new Vector3(-0.5f, 0, -0.866f);
				case 5: return new Vector3(0.5f, 0, -0.866f);
				// Out-of-range directions give a zero vector.
				default: return Vector3.zero;
			}
		}
	}
}
