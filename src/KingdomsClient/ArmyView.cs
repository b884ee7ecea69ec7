/*
 * Builds and drives the visuals for one army. The constructor creates a UnitView for each model
 * unit and an ArtilleryView for each artillery piece, plus a scout target projector when the army
 * has the scout power. Each frame the battle calls FramestepUpdate and then FrameStepPostUpdate;
 * both pass the call on to the child views, and the first also moves the scout icon. Soldier
 * models are loaded per unit type through LoadUnitResource, tinted and given the crest texture
 * once, kept as templates in m_soldierPrefabs, and cloned for each soldier. Destroy tears down the
 * child views and the icon.
 */
using System;
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	public class ArmyView
	{
		public ArmyView(ArmyModel model, BattlefieldView battlefield, Transform parentNode, RenderTexture crestTexture, Color colour, Color soldierColour)
		{
			// Colour, crest texture and soldier colour are set before any child view is built, so
			// the views can read them from this army while they are being constructed.
			this.Model = model;
			this.Battlefield = battlefield;
			this.CrestTexture = crestTexture;
			this.Colour = colour;
			this.m_soldierColour = soldierColour;
			this.Units = new UnitView[model.Units.Length];
			for (int i = 0; i < model.Units.Length; i++)
			{
				this.Units[i] = new UnitView(model.Units[i], this, parentNode);
			}
			for (int j = 0; j < this.m_soldierPrefabs.Length; j++)
			{
				if (this.m_soldierPrefabs[j] != null)
				{
					UnityEngine.Object.Destroy(this.m_soldierPrefabs[j]);
					this.m_soldierPrefabs[j] = null;
				}
			}
			this.Artilleries = new ArtilleryView[model.Artilleries.Length];
			for (int k = 0; k < this.Artilleries.Length; k++)
			{
				this.Artilleries[k] = new ArtilleryView(model.Artilleries[k], this, parentNode);
			}
			if (this.Model.GetPower(PowerType.Scout) != null)
			{
				this.m_scoutTargetIcon = UnityEngine.Object.Instantiate<GameObject>(ClientBattle.BattleSettings.GetScoutTargetPrefab(this.IsPlayerArmy));
				// The projector size is the simulation's scout radius scaled by 16/15; for
				// example, a radius of 15 gives an orthographic size of 16.
				this.m_scoutTargetIcon.GetComponent<Projector>().orthographicSize = (float)this.Model.Battlefield.Simulation.RangeSettings.ScoutRadius * 16f / 15f;
				// The icon is parented under the shared 3D UI group and stays hidden until
				// FramestepUpdate sees an active scout power.
				this.m_scoutTargetIcon.transform.parent = ClientBattle.UI3DGroup.transform;
				this.m_scoutTargetIcon.SetActive(false);
			}
			// Both objects are looked up by name under the UI root even if inactive, and are only
			// stored here for other views to use.
			this.UnitBoostIconPrefab = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ChargeBoostIcon").gameObject;
			this.UnitBoostSpritePrefab = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ChargeBoostBorder").gameObject;
		}

		public UnitView[] Units { get; private set; }

		public ArtilleryView[] Artilleries { get; private set; }

		public ArmyModel Model { get; private set; }

		public BattlefieldView Battlefield { get; private set; }

		public bool IsPlayerArmy
		{
			get
			{
				// This is true when the army fights on the side that the battlefield marks as the
				// player's.
				return this.Battlefield.PlayerSide == this.Model.Side;
			}
		}

		public Color Colour { get; private set; }

		public GameObject UnitBoostIconPrefab { get; private set; }

		public GameObject UnitBoostSpritePrefab { get; private set; }

		public RenderTexture CrestTexture { get; private set; }

		public void Destroy()
		{
			// Each unit and artillery view frees its own objects. The arrays are then nulled, so
			// FramestepUpdate, the lookups and SetCrestTexture must not be called afterwards.
			UnitView[] units = this.Units;
			foreach (UnitView unitView in units)
			{
				unitView.Destroy();
			}
			this.Units = null;
			ArtilleryView[] artilleries = this.Artilleries;
			for (int j = 0; j < artilleries.Length; j++)
			{
				artilleries[j].Destroy();
			}
			this.Artilleries = null;
			if (this.m_scoutTargetIcon != null)
			{
				UnityEngine.Object.Destroy(this.m_scoutTargetIcon);
				this.m_scoutTargetIcon = null;
			}
		}

		public void FramestepUpdate(bool timeLineJumpOccurred)
		{
			// Units update before artillery and the scout icon. The timeline jump flag goes only
			// to unit views, because artillery updates take no argument.
			UnitView[] units = this.Units;
			foreach (UnitView unitView in units)
			{
				unitView.FramestepUpdate(timeLineJumpOccurred);
			}
			ArtilleryView[] artilleries = this.Artilleries;
			for (int j = 0; j < artilleries.Length; j++)
			{
				artilleries[j].FramestepUpdate();
			}
			if (this.m_scoutTargetIcon != null)
			{
				// The icon shows only while scout time remains above zero and the army has not
				// finished. It sits on the terrain under the target unit's alive centre, lifted by
				// the shared projector offset.
				bool showScoutTarget = this.Model.CurrentState.ScoutPowerTimeLeft > Fixed32.Zero && !this.Model.IsFinished;
				this.m_scoutTargetIcon.SetActive(showScoutTarget);
				if (showScoutTarget)
				{
					Vector3 loc = this.GetLocalTerrainPosition(VectorHelpers.ToVector3(this.Model.CurrentState.ScoutPowerTargetUnit.AliveCentrePosition));
					this.m_scoutTargetIcon.transform.localPosition = loc + ClientBattle.ProjectorOffset;
				}
			}
		}

		public void FrameStepPostUpdate()
		{
			UnitView[] units = this.Units;
			foreach (UnitView unitView in units)
			{
				unitView.FrameStepPostUpdate();
			}
		}

		/// <summary>
		/// This is a linear search by the model's unique ID; it returns null when no unit matches.
		/// </summary>
		public UnitView GetUnit(int uniqueID)
		{
			foreach (UnitView unitView in this.Units)
			{
				if (unitView.Model.UniqueID == uniqueID)
				{
					return unitView;
				}
			}
			return null;
		}

		public SoldierView GetSoldier(int soldierID)
		{
			// Each unit is asked in turn, and the first non-null soldier is returned; the result
			// is null if no unit has that ID.
			foreach (UnitView unitView in this.Units)
			{
				SoldierView soldier = unitView.GetSoldier(soldierID);
				if (soldier != null)
				{
					return soldier;
				}
			}
			return null;
		}

		public ArtilleryView GetArtillery(int artilleryID)
		{
			foreach (ArtilleryView artilleryView in this.Artilleries)
			{
				if (artilleryView.Model.ID == artilleryID)
				{
					return artilleryView;
				}
			}
			return null;
		}

		/// <summary>
		/// Among alive units whose 2D footprint, widened by padding, contains the XZ point, this
		/// picks the unit whose centre is nearest in 3D. A point outside every unit, or only units
		/// 9999 or more away, gives null.
		/// </summary>
		public UnitView GetBestAliveContainingUnit(Vector3 position, float padding)
		{
			float nearestDistance = 9999f;
			UnitView nearestUnit = null;
			Vector2 position2D = VectorHelpers.XZ(position);
			foreach (UnitView unitView in this.Units)
			{
				if (unitView.Model.IsAlive && unitView.Contains2DPosition(position2D, padding))
				{
					float magnitude = (unitView.CentrePosition - position).magnitude;
					if (magnitude < nearestDistance)
					{
						nearestDistance = magnitude;
						nearestUnit = unitView;
					}
				}
			}
			return nearestUnit;
		}

		/// <summary>
		/// Distance is measured in the XZ plane with fixed-point maths, and the nearest piece
		/// closer than 0.75 of UnitSizeX wins; for example, with UnitSizeX 2 only pieces under 1.5
		/// away qualify. Alive state is not checked.
		/// </summary>
		public ArtilleryView GetBestContainingArtillery(Vector3 position)
		{
			float nearestDistance = 9999f;
			ArtilleryView result = null;
			Vector2D position2D = new Vector2D((Fixed32)position.x, (Fixed32)position.z);
			foreach (ArtilleryView artilleryView in this.Artilleries)
			{
				float distance = (float)(artilleryView.Model.Position - position2D).Magnitude;
				if (distance < nearestDistance && distance < 0.75f * this.Model.Battlefield.Simulation.GlobalSettings.UnitSizeX)
				{
					nearestDistance = distance;
					result = artilleryView;
				}
			}
			return result;
		}

		public GameObject GetSoldierPrefabInstance(UnitModel unitModel)
		{
			// The unit type's enum value indexes the template cache, so it must be below the array
			// length of 35.
			int type = (int)unitModel.Type;
			GameObject prefab = this.m_soldierPrefabs[type];
			// The first request for a type builds the template: the resource is instantiated,
			// tinted, given the crest texture and set to always animate. Later requests only clone
			// it, and each clone keeps the template's name.
			if (prefab == null)
			{
				GameObject resource = ArmyView.LoadUnitResource(unitModel.Type);
				prefab = UnityEngine.Object.Instantiate(resource);
				prefab.name = resource.name;
				this.SetSoldierColour(prefab);
				this.SetSoldierTexture(prefab);
				if (prefab.GetComponent<Animation>() != null)
				{
					prefab.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
				}
				this.m_soldierPrefabs[type] = prefab;
			}
			GameObject instance = UnityEngine.Object.Instantiate(prefab);
			instance.name = prefab.name;
			return instance;
		}

		/// <summary>
		/// Only direct children of the object are checked. Reading .material gives each
		/// SkinnedMeshRenderer its own material copy in Unity, and that copy's _CharacterColor is
		/// set to the army's soldier colour.
		/// </summary>
		public void SetSoldierColour(GameObject soldierObject)
		{
			foreach (Transform child in soldierObject.transform)
			{
				SkinnedMeshRenderer skinnedRenderer = child.GetComponent<SkinnedMeshRenderer>();
				if (skinnedRenderer != null)
				{
					Material material = skinnedRenderer.material;
					material.SetColor("_CharacterColor", this.m_soldierColour);
				}
			}
		}

		/// <summary>
		/// The new crest is stored and reapplied to every soldier already spawned in every unit.
		/// The cached templates in m_soldierPrefabs are not changed here.
		/// </summary>
		public void SetCrestTexture(RenderTexture cresTexture)
		{
			this.CrestTexture = cresTexture;
			foreach (UnitView unitView in this.Units)
			{
				foreach (SoldierView soldierView in unitView.Soldiers)
				{
					this.SetSoldierTexture(soldierView.Transform.gameObject);
				}
			}
		}

		/// <summary>
		/// This maps a unit type to the base name of its character model. Some types share a model:
		/// VikingMercenaries reuses axeman_viking and PictMercenaries reuses warrior_pict. An
		/// unlisted type yields null.
		/// </summary>
		public static string UnitResourceName(UnitType unitType)
		{
			switch (unitType)
			{
			case UnitType.Levies:
				return "peasant_generic";
			case UnitType.Hunters:
				return "hunter_generic";
			case UnitType.SaxonMercenaries:
				return "mercenary_generic";
			case UnitType.Swordsmen:
				return "swordsman_generic";
			case UnitType.Macemen:
				return "maceman_generic";
			case UnitType.Axemen:
				return "axeman_generic";
			case UnitType.Spearmen:
				return "spearman_generic";
			case UnitType.LongswordKnights:
				return "lsknight_generic";
			case UnitType.GreatswordKnights:
				return "gsknight_generic";
			case UnitType.GreataxeKnights:
				return "gaknight_generic";
			case UnitType.LightCavalry:
				return "lcavalry_generic";
			case UnitType.MediumCavalry:
				return "mcavalry_generic";
			case UnitType.KnightsCavalry:
				return "kcavalry_generic";
			case UnitType.LongbowArchers:
				return "lbarcher_generic";
			case UnitType.CompositeBowArchers:
				return "cbarcher_generic";
			case UnitType.Crossbowmen:
				return "crossbowman_generic";
			case UnitType.JavelinThrowers:
				return "jthrower_generic";
			case UnitType.Ballista:
				return "ballista7_generic";
			case UnitType.Mangonel:
				return "mangonel_generic";
			case UnitType.Trebuchet:
				return "trebuchet_generic";
			case UnitType.Marauders:
				return "marauder_generic";
			case UnitType.Poachers:
				return "poacher_generic";
			case UnitType.Deserters:
				return "deserter_generic";
			case UnitType.Plunderers:
				return "plunderer_generic";
			case UnitType.VikingAxemen:
				return "axeman_viking";
			case UnitType.VikingSwordsmen:
				return "swordsman_viking";
			case UnitType.VikingArchers:
				return "archer_viking";
			case UnitType.VikingHunters:
				return "hunter_viking";
			case UnitType.VikingLords:
				return "lord_viking";
			case UnitType.VikingMercenaries:
				return "axeman_viking";
			case UnitType.PictHunters:
				return "hunter_pict";
			case UnitType.PictLords:
				return "lord_pict";
			case UnitType.PictWarriors:
				return "warrior_pict";
			case UnitType.PictMercenaries:
				return "warrior_pict";
			default:
				return null;
			}
		}

		public static GameObject LoadUnitResource(UnitType unitType)
		{
			string text = null;
			// The soldier quality setting picks both the folder and the file suffix. Any other
			// value leaves text null, which string.Concat treats as empty.
			switch (Client.PlatformQualitySettings.SoldiersQuality)
			{
			case PlatformQualitySettings.ESoldiersQuality.High:
				text = "pc";
				break;
			case PlatformQualitySettings.ESoldiersQuality.Medium:
				text = "tab_MQ";
				break;
			case PlatformQualitySettings.ESoldiersQuality.Low:
				text = "tab";
				break;
			}
			string text2 = ArmyView.UnitResourceName(unitType);
			// For example, Swordsmen at High quality gives
			// Battle/BA_character/pc/BA_swordsman_generic01_pc. Resources.Load returns null when
			// no asset exists at that path.
			string path = string.Concat(new string[]
			{
				"Battle/BA_character/",
				text,
				"/BA_",
				text2,
				"01_",
				text
			});
			return (GameObject)Resources.Load(path);
		}

		/// <summary>
		/// A battlefield-local position is projected onto the terrain through the battlefield view.
		/// This army uses it for the scout icon, and ArtilleryView uses it to place pieces and
		/// impact icons.
		/// </summary>
		public Vector3 GetLocalTerrainPosition(Vector3 localPosition)
		{
			return this.Battlefield.GetTerrainPosition(localPosition, true);
		}

		/// <summary>
		/// Like SetSoldierColour, this checks only direct children. It sets _ShieldDiffuseTex only
		/// on materials whose shader has that property, so parts without a shield are left as they
		/// are.
		/// </summary>
		private void SetSoldierTexture(GameObject soldierObject)
		{
			foreach (Transform child in soldierObject.transform)
			{
				SkinnedMeshRenderer skinnedRenderer = child.GetComponent<SkinnedMeshRenderer>();
				if (skinnedRenderer != null)
				{
					Material material = skinnedRenderer.material;
					if (material.HasProperty("_ShieldDiffuseTex"))
					{
						material.SetTexture("_ShieldDiffuseTex", this.CrestTexture);
					}
				}
			}
		}

		private Color m_soldierColour;

		/// <summary>
		/// This holds one tinted template soldier per unit type, indexed by the type's enum value
		/// and filled lazily by GetSoldierPrefabInstance.
		/// </summary>
		private readonly GameObject[] m_soldierPrefabs = new GameObject[35];

		/// <summary>
		/// The icon exists only when the army has the scout power; otherwise it is null, which
		/// FramestepUpdate and Destroy check.
		/// </summary>
		private GameObject m_scoutTargetIcon;
	}
}
