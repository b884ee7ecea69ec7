using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using KingdomsRealm;
using KingdomsClient;

[Serializable]
public class GrazerActionButtonSounds
{
	public string Clear;
	
	public string CancelClear;
	public string CancelShearing;
	public string CancelButchering;
	public string CancelSkinning;
	public string CancelTrading;
	
	public string Complete;
}

[Serializable]
public class StructureActionDeferredSounds
{
	public string ShearSheep;
	public string ButcherSheep;
	public string TradeCattle;
	public string SkinCattle;
	
	public string Harvest;
	public string Fell;
	public string Mine;
	public string Excavate;
	public string Track;
	public string FillDam;
	public string ConnectPath;

	public string BuildWall;
	public string DestroyWall;
}

[Serializable]
public class StructureActionButtonSounds
{
	public string AdvisorsMenu;
	public string TrainWorkersMenu;
	public string PowersSetupMenu;
	public string CustomiseUnitMenu;

	public string Battle;
	
	public string BuySheep;
	public string BuyCattle;
	
	public string ShearSheep;
	public string ButcherSheep;
	public string TradeCattle;
	public string SkinCattle;

	public string AssignSkilledWorker;
	public string ReplaceSkilledWorker;
	public string AssignWorker;
	public string ReplaceWorker;

	public string ExchangeMenu;
	public string Complete;
	
	public string CraftMenu;
	public string PledgeMenu;

	public string Harvest;
	public string RushedHarvest;
	public string Fell;
	public string RushedFell;
	public string Mine;
	public string Excavate;
	public string Track;
	public string Upgrade;
	public string Hunt;
	public string FillDam;
	public string ExtractFish;
	public string ExtractFishFromHut;
	public string ExtractTombTreasure;
	public string ExtractNaturalFood;
	public string ExtractNaturalWood;
	public string ExtractNaturalStone;
	public string ExtractNaturalSilver;
    public string ExtractGoldDeposit;
	public string ConnectPath;
  	public string Clear;
	
	public string CancelBuySheep;
	public string CancelBuyCattle;
	public string CancelDemolish;
	public string CancelConstruction;
	public string CancelFillDam;
	public string CancelClear;
	public string CancelUpgrade;
	public string CancelCollect;
	public string CancelExtract;
	public string CancelExcavation;
	public string CancelTracking;
	public string CancelHunting;
	public string AssignMasterMenu;
	public string UnassignMaster;

	public string BuildWall;
	public string DestroyWall;
	public string ModifyWalls;

    public string Demolish;

	public string Prospect;
	public string CancelProspecting;
    public string Dig;
    public string CancelDigging;
}

/// <summary>
/// Sound tuning values and name-based lookup of action button sounds.
/// </summary>
public class ClientSoundSettings : MonoBehaviour
{
																//
																// The objects which contains the Unity sound engine script
																//
								public bool ShowButtonSounds = false;
																/// <summary>
																/// Static, so it is shared by every instance; nothing
																/// assigns it.
																/// </summary>
																private static bool ms_showButtonSounds;

								public GameObject SoundEngineObject = null;

								//
								// Distance at which a player in battle is considered L1 (approx. equal to ClientState.kMaxZoomTacticalCameraAltitude / 2)
								//
								public float ListenerOffsetBattle = 10f;
								//
								// Distance which summary location listener will be offset by (approx. equal to ClientState.kMaxZoomRealmCameraAltitude / 2)
								//
								public float ListenerOffsetRealm = 200f;
								
								//
								// Number of ambient animation soldiers which can be created
								//
								public int NumberOfAnimationSoldiers = 20;
								//
								// Distance to from the camera to show ambient animation soldiers
								//
								public float MaxAnimationDistance = 60f;
								
								//
								// Min and max time between battle idle breath sounds (ie not fighting or taunting) - human
								//
								public float BattleVocalIdleHumanMinTime = 2f;
								public float BattleVocalIdleHumanMaxTime = 5f;
								//
								// Min and max time between battle idle breath sounds (ie not fighting or taunting) - horse
								//
								public float BattleVocalIdleHorseMinTime = 2f;
								public float BattleVocalIdleHorseMaxTime = 5f;
								//
								// Min and max time between battle charging sounds - human (no horse sound as yet)
								//
								public float BattleVocalChargeHumanMinTime = 1f;
								public float BattleVocalChargeHumanMaxTime = 3f;
								
								//
								// Min and max time between battle vocal sounds whilst fighting
								//
								public float BattleVOFightingMinTime = 2f;
								public float BattleVOFightingMaxTime = 5f;
								//
								// Min and max time between battle vocal sounds whilst taunting
								//
								public float BattleVOTauntingMinTime = 2f;
								public float BattleVOTauntingMaxTime = 5f;
									
								private static readonly HashSet< string > StructureCapabilityNames = new HashSet< string >();
								private static readonly HashSet< string > GrazerCapabilityNames = new HashSet< string >();
								
								//
								// Button sounds
								//
	
	public GrazerActionButtonSounds GrazerActionButtonSounds;
	public StructureActionButtonSounds StructureActionButtonSounds;
	public StructureActionDeferredSounds StructureActionDeferredSounds;
	
	/// <summary>
	/// The capability name must exactly match a field name; an unknown name returns null.
	/// </summary>
	public string GetGrazerActionButtonSound( string capabilityName )
	{
		FieldInfo fieldInfo = GrazerActionButtonSounds.GetType().GetField( capabilityName );

		return fieldInfo == null ? null: fieldInfo.GetValue( GrazerActionButtonSounds ) as string;
	}

	public string GetStructureActionButtonSound( string capabilityName )
	{	
		FieldInfo fieldInfo = StructureActionButtonSounds.GetType().GetField( capabilityName );

		return fieldInfo == null ? null : fieldInfo.GetValue( StructureActionButtonSounds ) as string;
	}
	
	public string GetStructureActionDeferredSound( string capabilityName )
	{	
		FieldInfo fieldInfo = StructureActionDeferredSounds.GetType().GetField( capabilityName );
		
		return fieldInfo == null ? null : fieldInfo.GetValue( StructureActionDeferredSounds ) as string;
	}
	
	void Start()
	{
		// Caches names of the first 63 StructureCapability values and 7 GrazerCapability values;
		// the sets are static and shared. Loop bounds must be kept in step with the enums.
		for ( var i = 0; i < 63; ++i )
		{
			StructureCapabilityNames.Add( ( (StructureCapability) i ).ToString() );
		}
		
		for ( var i = 0; i < 7; ++i )
		{
			GrazerCapabilityNames.Add( ( (GrazerCapability) i ).ToString() );
		}
	}
}
