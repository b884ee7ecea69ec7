/*
 * Groups inspector-tuned client settings: realm rendering and camera values; UI colours, prefabs
 * and timings; and serializable sub-settings for battle results, upgrade panels, menu button
 * placement and highlight colour tweens. Most of these types only carry data. The logic lies in
 * EditMode and in HexSelectionHeight, which finds a cell type's selector height by matching the
 * enum name to a field of HexSelectorHeights through reflection. As MonoBehaviours or
 * [Serializable] classes, their public fields are what Unity saves and shows in the inspector, so
 * renaming a field drops its stored value.
 */
using System;
using UnityEngine;
using System.Reflection;

namespace KingdomsClient
{	
	/// <summary>
	/// Holds realm-wide tuning values; only EditMode has code, and it always reports false.
	/// </summary>
	public class ClientRealmSetup : MonoBehaviour
	{	
		public Material CrestFlagsMaterial;
		public Material CrestFlagsCompositeMaterial;

		public int ResendMessageSeconds = 4;

		public float CameraMinimumDistance = 10;
		public float CameraMinimumAngle = 20;

		public int RenderSectionCellCountX = 5;

		public float BatchedModelsScale = 1;
		public int BatchMaxVertexCount = 65000;
		
		public bool EditMode
		{
			get
			{
				return false;
			}
		}
	}	

	[Serializable]
	public class HighlightColorSequence
	{
		public float TweenTime;
		public Color ColorA;
		public Color ColorB;		
	}	

	[Serializable]
	public class UpgradePanelSettings
	{
		public float NonCastleY;
		/// <summary>
		/// The default scales make castles three quarters the size of non-castles, 0.75 against 1.
		/// </summary>
		public float CastleScale = 0.75f;		
		public float NonCastleScale = 1f;	
				
		public float CastleY = 4;
		
		public float CastleSceneY = -25;
		public float NonCastleSceneY = -3;
	}

    [Serializable]
	public class RealmMenuButtonPosition
	{
		/// <summary>
		/// Builds a named entry whose Pos holds the given coordinates, e.g. 10 and 20 give Pos (10,
		/// 20).
		/// </summary>
		public RealmMenuButtonPosition(string name, float x, float y)
		{
			Name = name;
			Pos = new Vector2(x, y);
		}
		public string Name;
		public Vector2 Pos;
	}

    [Serializable]
    public class BattleResultsSettings
    {
        public float InitialDelay = 1f;
        public float LightUpWait = 1f;

        public float XPUnitCountTime = 0.1f;
        public float XPMaxCountTime = 1f;
        public float XPBounceScale = 2f;
        public float XPBounceTime = 1f;

        public float RewardUnitCountTime = 0.1f;
        public float RewardMaxCountTime = 1f;
        public float RewardBlingTime = 0.1f;
        public float RewardScale = 1.25f;
        public float RewardBlingScaleMore = 0.125f;
        public float RewardBlingRotate = 45;
        public float RewardBlingAlpha = 0.5f;

        public float MedalsChangeTime = 1f;
        public float MedalsExplodeSpeed = 3200f;       
    }

	/// <summary>
	/// Holds UI settings; apart from HexSelectionHeight, it only stores inspector values.
	/// </summary>
	public class ClientRealmUISetup : MonoBehaviour		
	{
	    public BattleResultsSettings BattleResultsSettings;

        public int UIConstructionProgressBarWidth = 200;

        public GameObject OptionsButton;
		public GameObject OptionsButtonSmall;

		public Color[] ConnectionPipColors; 
		public Color CelebrationPVPCenterColor;

		public Color ResourceTextCappedColor;
		public Color ResourceTextNormalColor;

		public Color[] HeightArrowLevelColors;
		public GameObject HeightDisplayArrowUp;
		public GameObject HeightDisplayArrowDown;

		public GameObject RegionPlateGridCellIconPrefab;
		public GameObject WaterSourceBlockedGridCellIconPrefab;
		public GameObject GridCellIconPrefab;
        public GameObject WorkerAddedPrefab;
        public GameObject PickupResouceValuePrefab;
        
        //height edit mode settings
        public Material AreaHighlightMaterial;
        
        public Material HeightLevelsMaterial;
        public float HeightLevelSize;
        public int HeightLevelsRadius;
        public bool HeightLevelsVisiblePanel;

		public GameObject SelectedCellHighlightModel;
		
        public GameObject BonusCollected; 
			
		public GameObject DebugProductionLabel;
			
		/// <summary>
		/// These four progress bar colours are named for duration brackets: up to 1 hour, up to 8
		/// hours, up to 1 day, and an unbounded one.
		/// </summary>
		public Color  UIConstructionProgressBarColourUpto1Hour;
		public Color  UIConstructionProgressBarColourUpto8Hours;
		public Color  UIConstructionProgressBarColourUpto1Day;
		public Color  UIConstructionProgressBarColourInfinite;
		
		public Color  FrozenProgressBarColour;

		public HexSelectorHeights HexSelectorHeights;

		public GameObject TutorialHighlightPrefab;
		public HighlightColorSequence[] TutorialHighlightColorSequence;

		public Color[] SeasonPanelHeaderColourPairs;
		public Color[] SeasonPanelGoodBadColours;

		public Color[] BattleDifficultyColor;

		public Color ArmySetupPanelListHighlightColor;
		public Color ArmySetupPanelListUsedColor;
		public Color ArmySetupPanelListUnusedColor;
		public Color ArmySetupPanelListUsedFontColor;
		public Color ArmySetupPanelDropHighlightColor;
		public Color ArmySetupPanelDropUsedColor;

		public float ArmySetupPanelDropHighlightFrequency;
		public float ArmySetupPanelDropHighlightAnimationLength;
		public float ArmySetupPanelDropHidingAnimationLength;
		public float ArmySetupPanelDropMovingAnimationLength;
        /// <summary>
        /// This is the only colour here with a code default, red. The others start as the all-zero
        /// Color until set in the inspector.
        /// </summary>
        public Color ArmySetupPanelInjuredColor = Color.red;

        public Color MastersListItemUnfulfilled;
		public Color MastersListItemFulfilling;
		public Color MastersListItemFulfilledButUnassigned;
		public Color MastersListItemAssigned;
		public Color MastersListItemSelected;

		public Color UnitCustomizationUpgradeAvalableColor;
		public Color QuestsCompletedBattleColor;

		public Color GlobalButtonDepressColor;
		public float GlobalButtonDepressSeconds;

		public Color CraftingFailedColor;
		public Color CraftingNormalColor;
		public Color CraftingGoodColor;
		public Color CraftingPerfectColor;

		public UpgradePanelSettings UpgradePanelSettings;		

		/// <summary>
		/// Returns the selector height by reading the HexSelectorHeights field named after the enum
		/// value; GridCellType.Grass, for example, reads HexSelectorHeights.Grass. A cell type with
		/// no matching field falls back to the Grass height rather than failing.
		/// </summary>
		public float HexSelectionHeight (GridCellType cellType)
		{
			try 
			{
				// GetField returns null when no public field has that name, and the GetValue call
				// then throws into the catch below.
				FieldInfo field = typeof(HexSelectorHeights).GetField (cellType.ToString ());
				// Unboxing to float works because every field of HexSelectorHeights is a float.
				return (float)field.GetValue (HexSelectorHeights);
			} 
			catch (Exception) 
			{
				// The fallback sits outside any try, so a missing Grass field or an unset
				// HexSelectorHeights throws from here.
				return (float)typeof(HexSelectorHeights).GetField (GridCellType.Grass.ToString ()).GetValue (HexSelectorHeights);
			}	
		}
	}

	
	/// <summary>
	/// Stores selector heights by field name. HexSelectionHeight reaches a height only when its
	/// field name matches a GridCellType name exactly, and all fields must stay float for its
	/// unboxing to work.
	/// </summary>
	[Serializable]
	
	public class HexSelectorHeights
	{
		public float Clearing;
		public float Tomb;

		public float GoldDeposit;
		public float SilverDeposit;
		public float CoalDeposit;
		public float StoneDeposit;

		public float Barren;
		public float Riverbed;
		public float Grass;
		public float PineForest;		
		public float DecidForest;		
		public float Crop;

		public float Base;
		public float Farm;
		public float WoodCutter;
		public float Digsite;
		public float Quarry;

		public float DecidStumps;
		public float PineStumps;
		public float Ruins;
		public float RuinsDemolition;

		public float Tavern;
		public float Church;
		public float Market;
		public float Blacksmith;
		public float Slums;
		public float Houses;
		public float Mansions;
		public float StoreHouse;

		public float SheepFarm;
		public float CattleFarm;
		public float FishingBoat;

		public float Barracks;
		public float VikingBarracks;
		public float VikingOutpost;
		public float ArcheryRange;
		public float Stables;
		public float KnightsQuarters;
		public float Workshop;

		public float Path;
		public float Wall;
		public float Dam;
		public float Bridge;

		public float Harbour;
		public float Fish;
		public float EnemyTower;
		public float EnemyTowerBase;

		public float Raising;
		public float Lowering;
		public float LandFill;
		public float Count;
		public float Sand;
		public float Sea;

		public float BanditCamp;
		public float InvaderCamp;
		public float RaiderCamp;

		public float NaturalFood;

		public float NaturalStone;
		public float NaturalSilver;		
		public float NaturalWood;		

		public float HuntingBears;
		public float HuntingBoars;
		public float HuntingWolves;
	}
}
