/*
 * Builds and drives the client-side visuals of one battle from a BattlefieldModel simulation. The
 * constructor prepares the scene once: animation lookup tables, root transforms, seasonal light,
 * quality-dependent background pieces, batched grass and fake objects, water reflections, and one
 * ArmyView per side. It then subscribes to the model's area-of-effect impact event. On each
 * simulation step the caller runs FramestepUpdate, which advances wind, both armies and soldier
 * effects, syncs projectile views with the model and regroups in-flight projectiles into volleys;
 * FrameStepPostUpdate follows it. Positions move between the local frame and world space through
 * GlobalPosition and LocalPosition, which mirror x and z when the battlefield is rotated.
 */
namespace KingdomsClient {
  using KingdomsBattle;
  using UnityEngine;
  using System.Collections.Generic;

  public class BattlefieldView {

    /// <summary>
    /// Signature for OnSoldierAnimationClipLoaded, which GetSoldierAnimationClip raises once for
    /// each clip, right after that clip is first loaded and cached.
    /// </summary>
    public delegate void OnSoldierAnimationClipLoadedDelegate(AnimationClip clip);

    /// <summary>
    /// Array indexed on number of animation info in battle sim settings.
    /// </summary>
    public readonly BattleAnimInfo[] SoldierAnimationInfos;
    /// <summary>
    /// Lazily filled cache of loaded clips, sized to ClipCount and indexed by BattleAnimInfo.Index,
    /// the same index as SoldierAnimationInfos.
    /// </summary>
    private readonly AnimationClip[] m_battleAnimationClips;
    private readonly Wind m_wind;
    private readonly SeasonType m_season;
    private readonly IDecals m_explosionDecals;
    private SurfaceReflectionLevels m_surfaceReflectionLevels;
    /// <summary>
    /// Views for projectiles the model currently holds. An entry is kept after its projectile
    /// leaves the in-flight window, until that view's end update reports it finished.
    /// </summary>
    private readonly Dictionary<ProjectileModel, ProjectileView> m_projectilesView = new Dictionary<ProjectileModel, ProjectileView>();
    /// <summary>
    /// Volleys keyed by the projectiles' VolleyID. The dictionary is cleared and rebuilt on every
    /// FramestepUpdate, so it only describes the current step.
    /// </summary>
    private readonly Dictionary<int, Volley> m_volleys = new Dictionary<int, Volley>();
    
    /// <summary>
    /// Layer indices, not masks; each use shifts 1 by the index to build the single-layer mask that
    /// Physics.Raycast and the reflection setup need.
    /// </summary>
    private static readonly int ms_reflectionLayer = LayerMask.NameToLayer("Reflection");
    private static readonly int ms_terrainLayer = LayerMask.NameToLayer("Terrain");

    public event OnSoldierAnimationClipLoadedDelegate OnSoldierAnimationClipLoaded;
    
    /// <summary>
    /// Aggregate of all projectiles of one volley that are in flight during the current step, built
    /// by UpdateVolleys.
    /// </summary>
    public class Volley {

      /// <summary>
      /// The first projectile met for this volley ID in the model's projectile order for this step.
      /// </summary>
      public ProjectileModel FirstProjectileModel;

      /// <summary>
      /// Running average of the positions reported by the volley's projectile views, in the same
      /// space those views report.
      /// </summary>
      public Vector3 Position;

      public ProjectileType ProjectileType;

      /// <summary>
      /// used to calculate the average position when adding new projectile
      /// </summary>
      public int ProjectileCount;

      /// <summary>
      /// Armour of the first targeted soldier's unit found among the volley's projectiles; it stays
      /// None only while no projectile has a target soldier.
      /// </summary>
      public ArmourType TargetArmourType;
    }

    public BattlefieldView(
      bool rotated,
      SeasonType season,
      BattlefieldModel model,
      SideType playerSide,
      RenderTexture crestLeft,
      Color colourLeft,
      Color soldierColourLeft,
      RenderTexture crestRight,
      Color colourRight,
      Color soldierColourRight) {
      // Rotated must be set before any GetTerrainPosition call below, because GlobalPosition and
      // LocalPosition read it.
      Rotated = rotated;
      m_season = season;

      Model = model;
      PlayerSide = playerSide;
      m_explosionDecals = new IDecals(ClientBattle.BattleSettings.ExplosionDecalPrefab);
      m_wind = new Wind();

      // Prepare animations
      m_battleAnimationClips = new AnimationClip[Model.Simulation.AnimationSettings.ClipCount];
      BattleAnimSetup animSetup = model.Simulation.AnimationSettings;
      // Each variation is stored at its own Index. Categories that are null are skipped, so any
      // slot not named by a variation stays null.
      SoldierAnimationInfos = new BattleAnimInfo[animSetup.ClipCount];
      foreach (BattleAnimGroup group in animSetup.Groups) {
        for (int i = 0; i < group.Categories.Length; ++i) {
          BattleAnimCategory category = group.Categories[i];
          if (category == null) {
            continue;
          }
          foreach (BattleAnimInfo variation in category.Variations) {
            SoldierAnimationInfos[variation.Index] = variation;
          }
        }
      }
      
      //WARNING - please update Debugging Scene Heirarchy before you rename something down here.
      ArmiesRootNode = new GameObject("Armies").transform;
      // Unit effects and projectiles are children of ArmiesRootNode, so the 180-degree rotation
      // applied further down carries them too.
      UnitFXRootNode = new GameObject("UnitFX").transform;
      UnitFXRootNode.parent = ArmiesRootNode;
      ProjectilesRootNode = new GameObject("Projectiles").transform;
      ProjectilesRootNode.parent = ArmiesRootNode;

      // Set battle specific light settings
      GameObject goLight = GameObject.Find("Directional light");
      // GetComponent is called on the Find result without a null check, so the scene is expected
      // to hold an active object with this name.
      Light light = goLight.GetComponent<Light>();
      light.shadows = Client.PlatformQualitySettings.BattleShadows;
      // The scene light's current intensity is multiplied by the season factor; a season not
      // listed leaves it unchanged.
      switch (season) {
      case SeasonType.Autumn:
        light.intensity *= Client.PlatformQualitySettings.BattleAutumnLightIntensity;
        break;
      case SeasonType.Spring:
        light.intensity *= Client.PlatformQualitySettings.BattleSpringLightIntensity;
        break;
      case SeasonType.Summer:
        light.intensity *= Client.PlatformQualitySettings.BattleSummerLightIntensity;
        break;
      case SeasonType.Winter:
        light.intensity *= Client.PlatformQualitySettings.BattleWinterLightIntensity;
        break;
      }

      // Setup LOW-Quality specific scene components
      if (Client.PlatformQualitySettings.BattlefieldQuality == PlatformQualitySettings.EBattlefieldQuality._MQ) {
        // In medium quality, inactive HIGH_SPEC and grass children under Background are switched
        // on when the settings allow them. Because GameObject.Find only finds active objects, this
        // activation is what lets the "grass" lookup below find that grass.
        GameObject goBackground = GameObject.Find("Background");
        if (goBackground != null) {
          if (Client.PlatformQualitySettings.MQBattleHighAssets) {
            Transform highQualityBit = goBackground.transform.FindIncludingInactive("HIGH_SPEC");
            if (highQualityBit != null) {
              highQualityBit.gameObject.SetActive(true);
            }
          }
          if (Client.PlatformQualitySettings.MQBattleGrassAssets) {
            Transform grassTransform = goBackground.transform.FindIncludingInactive("grass");
            if (grassTransform != null) {
              grassTransform.gameObject.SetActive(true);
            }
          }
        }
      }


      // Scans every loaded GameObject and, for root objects named Background only, adjusts the
      // alpha mode of all renderers in that hierarchy.
      foreach (GameObject go in (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject))) {
        if (go.transform.parent == null) {
          if (go.name == "Background") {
            MaterialSetAlphaMode(go.transform.gameObject);
          }
        }
      }

      // Grass
      BatchingGrass = new BatchingGrass();
      GameObject gol = GameObject.Find("grass");
      if (gol != null) {
        // Each grass child stops casting shadows and is dropped onto the terrain before the whole
        // group is handed to BatchingGrass. The source object is then deactivated so only the
        // batched copy renders.
        for (int i = 0; i < gol.transform.childCount; ++i) {
          Transform t = gol.transform.GetChild(i);
          t.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
          t.position = GetTerrainPosition(t.position);
        }
        BatchingGrass.AddGrass(gol);
        gol.SetActive(false);
      }

      // fake
      BatchingFake = new BatchingFake();
      GameObject gof = GameObject.Find("fake");
      if (gof != null) {
        BatchingFake.AddFake(gof);
        gof.SetActive(false);
      }

      // Reflection
      if (Client.PlatformQualitySettings.WaterReflection) {
        GameObject goReflection = GameObject.Find("Reflection");
        if (goReflection != null) {
          int numberOfReflections = goReflection.transform.childCount;
          // One reflection level is created per child of the Reflection object, rendering only the
          // Reflection layer. Child i is then bound to level i.
          m_surfaceReflectionLevels = new SurfaceReflectionLevels(null, numberOfReflections, Client.PlatformQualitySettings.WaterReflectionTextureSize, new LayerMask() { value = (1 << ms_reflectionLayer) });
          for (int i = 0; i < numberOfReflections; ++i) {
            SurfaceReflection spr = goReflection.transform.GetChild(i).gameObject.AddComponent<SurfaceReflection>();
            spr.Offset = new Vector3(0.0f, 0.0f, 0.0f);
            spr.SurfaceReflectionLevel = m_surfaceReflectionLevels.GetSurfaceByIndex(i);
          }
        }
      }

      // A 180-degree yaw maps (x, y, z) to (-x, y, -z), the same mirroring that GlobalPosition and
      // LocalPosition apply in code.
      ArmiesRootNode.localRotation = Quaternion.Euler(0.0f, rotated ? 180 : 0.0f, 0.0f);

      // Routes the model's area-of-effect impacts to effect and decal spawning.
      Model.OnAOEProjectileImpact += OnAOEProjectileImpact;
      StepCount = 0;

      LeftArmy = new ArmyView(model.LeftArmy, this, ArmiesRootNode, crestLeft, colourLeft, soldierColourLeft);
      RightArmy = new ArmyView(model.RightArmy, this, ArmiesRootNode, crestRight, colourRight, soldierColourRight);
      SoldierEffectManager = new SoldierEffectManager();
    }

    public Transform ArmiesRootNode { get; private set; }

    public Transform UnitFXRootNode { get; private set; }

    public Transform ProjectilesRootNode { get; private set; }

    public BattlefieldModel Model { get; private set; }

    public ArmyView LeftArmy { get; private set; }

    public ArmyView RightArmy { get; private set; }

    public SideType PlayerSide { get; private set; }

    public BatchingGrass BatchingGrass { get; private set; }

    public BatchingFake BatchingFake { get; private set; }

    public SoldierEffectManager SoldierEffectManager { get; private set; }

    /// <summary>
    /// Volleys for the current step only; the dictionary is rebuilt on every FramestepUpdate.
    /// </summary>
    public Dictionary<int, Volley> Volleys {
      get { return m_volleys; }
    }

    /// <summary>
    /// Number of FramestepUpdate calls since construction.
    /// </summary>
    public int StepCount { get; private set; }

    public bool Rotated { get; private set; }

    public void TryPreloadAnimations() {

      if (Client.PlatformQualitySettings.SoldiersTech != PlatformQualitySettings.ESoldiersTech.Sprites) {
        return;
      }
    }

    /// <summary>
    /// Loads every animation variation of every non-null action category of every unit. The
    /// category's array index is cast to BattleAnimCategoryType, so the wrap mode chosen by
    /// GetSoldierAnimationClip follows the category position.
    /// </summary>
    private void PreloadAnimations(ArmyView armyView) {
      foreach (UnitModel unit in armyView.Model.Units) {
        for (int i = 0; i < unit.Actions.Categories.Length; ++i) {
          BattleAnimCategory category = unit.Actions.Categories[i];
          if (category == null) {
            continue;
          }
          foreach (BattleAnimInfo variation in category.Variations) {
            GetSoldierAnimationClip(variation, (BattleAnimCategoryType)i);
          }
        }
      }
    }

    /// <summary>
    /// Releases batched grass, fake objects, reflection levels and both armies; the null checks
    /// cover objects the constructor may not have created.
    /// </summary>
    public void Destroy() {
      if (BatchingGrass != null) {
        BatchingGrass.Destroy();
      }
      if (BatchingFake != null) {
        BatchingFake.Destroy();
      }
      if (m_surfaceReflectionLevels != null) {
        m_surfaceReflectionLevels.Destroy();
        m_surfaceReflectionLevels = null;
      }
      LeftArmy.Destroy();
      RightArmy.Destroy();
    }

    public void SetCrestTexture(RenderTexture leftTexture, RenderTexture rightTexture) {
      LeftArmy.SetCrestTexture(leftTexture);
      RightArmy.SetCrestTexture(rightTexture);
    }

    /// <summary>
    /// Armies are updated first, so soldier state for this step is in place before projectiles and
    /// volleys are refreshed.
    /// </summary>
    public void FramestepUpdate(bool timeLineJumpOccurred, float zoom) {
      m_wind.Update();
      LeftArmy.FramestepUpdate(timeLineJumpOccurred);
      RightArmy.FramestepUpdate(timeLineJumpOccurred);
      StepCount++;

      // Update projectiles
      m_volleys.Clear();
      SoldierEffectManager.Update();
      HashSet<ProjectileModel> remainingProjModel = new HashSet<ProjectileModel>();
      foreach (ProjectileModel projectileModel in Model.Projectiles) {
        // Progress is measured after the type's start delay. Only values strictly between 0 and 1
        // count as in flight and get a view; at exactly 0 or 1 the projectile is treated as not
        // flying this step.
        var flightProgress = (float)projectileModel.Progress((Fixed32)ClientBattle.BattleSettings.GetProjectileStartDelay(projectileModel.CurrentState.Type));
        if (flightProgress > 0 && flightProgress < 1) {
          if (!m_projectilesView.ContainsKey(projectileModel)) {
            m_projectilesView.Add(projectileModel, new ProjectileView(projectileModel.CurrentState.Type, ProjectilesRootNode, this));
          }
          remainingProjModel.Add(projectileModel);
          ProjectileView projectileView = m_projectilesView[projectileModel];
          Vector3 position;
          // The view reports where it placed the projectile, and that position feeds the volley
          // average.
          projectileView.FramestepUpdate(projectileModel, zoom, out position);
          UpdateVolleys(projectileModel, position);
        }
      }
      var destroyDeadProjectiles = new List<ProjectileModel>();
      foreach (var view in m_projectilesView) {
        // Projectiles no longer in flight keep their view while FramestepUpdateEnd returns false,
        // which lets the view finish its ending. Once it returns true, the view is destroyed.
        if (!remainingProjModel.Contains(view.Key) && view.Value.FramestepUpdateEnd(view.Key, zoom)) {
          view.Value.Destroy();
          destroyDeadProjectiles.Add(view.Key);
        }
      }
      // Removal is deferred to this second loop because a Dictionary cannot be modified while it
      // is being enumerated.
      foreach (var model in destroyDeadProjectiles) {
        m_projectilesView.Remove(model);
      }

      // Marks every reflection level dirty on each step, because the armies and projectiles have
      // moved.
      ReflectionDirty();
    }

    public void FrameStepPostUpdate() {
      LeftArmy.FrameStepPostUpdate();
      RightArmy.FrameStepPostUpdate();
    }

    /// <summary>
    /// Loads a clip from Resources only on its first request for that Index and caches it. The wrap
    /// mode comes from the category of that first request: looping categories get Loop, all others
    /// get ClampForever. Later calls return the cached clip unchanged.
    /// </summary>
    public AnimationClip GetSoldierAnimationClip(BattleAnimInfo animInfo, BattleAnimCategoryType category) {
      if (m_battleAnimationClips[animInfo.Index] == null) {
        AnimationClip clip = Resources.Load<AnimationClip>("Battle/AllAnims/" + animInfo.Name);
        WrapMode wrapMode = IsLoopingAnimation(category) ? WrapMode.Loop : WrapMode.ClampForever;
        if (wrapMode != clip.wrapMode) {
          clip.wrapMode = wrapMode;
        }
        m_battleAnimationClips[animInfo.Index] = clip;
        if (OnSoldierAnimationClipLoaded != null) {
          OnSoldierAnimationClipLoaded(clip);
        }
      }
      return m_battleAnimationClips[animInfo.Index];
    }
    
    /// <summary>
    /// Casts against the terrain and collects the best alive unit containing the hit point on each
    /// side; both outputs can be non-null at once. When the ray misses, both units are null and the
    /// returned position is 9999 on every axis, a value callers can tell apart from a real hit.
    /// </summary>
    public Vector3 GetHitUnits(Ray ray, out UnitView leftUnit, out UnitView rightUnit) {
      Vector3 hitPosition;
      if (!GetLocalHitPosition(ray, out hitPosition)) {
        leftUnit = null;
        rightUnit = null;
        return Vector3.one * 9999.0f;
      }

      // Unit bounds are enlarged by this setting so clicks just outside a unit still select it.
      float boundGrow = ClientBattle.BattleSettings.UnitSelectionBoundingBoxGrow;
      leftUnit = LeftArmy.GetBestAliveContainingUnit(hitPosition, boundGrow);
      rightUnit = RightArmy.GetBestAliveContainingUnit(hitPosition, boundGrow);
      
      return hitPosition;
    }

    /// <summary>
    /// Same terrain cast as GetHitUnits, but for artillery pieces, and no hit position is returned.
    /// </summary>
    public void GetHitArtilleries(Ray ray, out ArtilleryView leftArtillery, out ArtilleryView rightArtillery) {
      Vector3 hitPosition;
      if (GetLocalHitPosition(ray, out hitPosition)) {
        leftArtillery = LeftArmy.GetBestContainingArtillery(hitPosition);
        rightArtillery = RightArmy.GetBestContainingArtillery(hitPosition);
      } else {
        leftArtillery = null;
        rightArtillery = null;
      }
    }

    /// <summary>
    /// Casts straight down from height 50 for up to 100 units, so terrain between y = 50 and y =
    /// -50 is found. On a miss, the input y is kept. Local inputs are converted to world space for
    /// the cast and the result is converted back.
    /// </summary>
    public Vector3 GetTerrainPosition(Vector3 position, bool isLocalPosition = false) {
      Vector3 p = isLocalPosition ? GlobalPosition(position) : position;
      Ray ray = new Ray(new Vector3(p.x, 50.0f, p.z), -Vector3.up);
      RaycastHit raycastHit;
      if (Physics.Raycast(ray, out raycastHit, 100.0f, 1 << ms_terrainLayer)) {
        p.y = raycastHit.point.y;
      }
      return isLocalPosition ? LocalPosition(p) : p;
    }

    /// Return closest projectile to the pos. (Y coordinate is ignored)
    public ProjectileView GetProjectileNear(Vector3 pos, ProjectileType type) {
      ProjectileView closestView = null;
      // Starting the best squared distance at 1000 limits matches to about 31.6 units
      // horizontally; beyond that, or when no view has the requested type, the result is null.
      float closestDistSq = 1000;
      foreach (var itr in m_projectilesView) {
        if (itr.Key.CurrentState.Type == type) {
          Vector3 delta = itr.Value.Transform.localPosition - pos;
          delta.y = 0;
          if (delta.sqrMagnitude < closestDistSq) {
            closestView = itr.Value;
            closestDistSq = delta.sqrMagnitude;
          }
        }
      }
      return closestView;
    }

    /// <summary>
    /// The direction goes through the same mirroring as the position, which is correct for a
    /// 180-degree yaw. Only the hit point is converted back to local space; the normal and the
    /// other hit fields stay in world space.
    /// </summary>
    public bool RayCast(Vector3 position, Vector3 dir, float distance, out RaycastHit hitInfo, bool isLocalPosition = false) {
      Vector3 p = isLocalPosition ? GlobalPosition(position) : position;
      Vector3 d = isLocalPosition ? GlobalPosition(dir) : dir;
      Ray ray = new Ray(p, d);
      if (Physics.Raycast(ray, out hitInfo, distance, 1 << ms_terrainLayer)) {
        hitInfo.point = isLocalPosition ? LocalPosition(hitInfo.point) : hitInfo.point;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Converts the Vector2D to a Vector3 and takes the same downward-cast path as the Vector3
    /// overload.
    /// </summary>
    public Vector3 GetTerrainPosition(Vector2D position, bool isLocalPosition = false) {
      Vector3 p = position.ToVector3();
      return GetTerrainPosition(p, isLocalPosition);
    }

    public Vector3 GlobalPosition(Vector3 localPosition) {
      // Mirroring x and z is its own inverse, so this method and LocalPosition compute the same
      // result. For example, with Rotated set, (3, 1, -2) becomes (-3, 1, 2), and converting again
      // restores (3, 1, -2).
      return Rotated ? new Vector3(-localPosition.x, localPosition.y, -localPosition.z) : localPosition;
    }

    public Vector3 LocalPosition(Vector3 globalPosition) {
      return Rotated ? new Vector3(-globalPosition.x, globalPosition.y, -globalPosition.z) : globalPosition;
    }
    
    /// <summary>
    /// The left army is searched first; the right army is asked only when the left returns null,
    /// and the result is null when neither has the ID.
    /// </summary>
    public SoldierView GetSoldier(int soldierID) {
      return LeftArmy.GetSoldier(soldierID) ?? RightArmy.GetSoldier(soldierID);
    }

    public UnitView GetUnit(int unitID) {
      return LeftArmy.GetUnit(unitID) ?? RightArmy.GetUnit(unitID);
    }

    public ArtilleryView GetArtillery(int unitID) {
      return LeftArmy.GetArtillery(unitID) ?? RightArmy.GetArtillery(unitID);
    }

    /// <summary>
    /// Dirtying is skipped when water reflection is turned off or when no Reflection object was
    /// found at construction.
    /// </summary>
    private void ReflectionDirty() {
      if (Client.PlatformQualitySettings.WaterReflection && m_surfaceReflectionLevels != null) {
        m_surfaceReflectionLevels.DirtyAll();
      }
    }

    /// <summary>
    /// True exactly for the death categories listed; every other category, including ones added to
    /// the enum later, returns false.
    /// </summary>
    public static bool IsDieAnimation(BattleAnimCategoryType category) {
      switch (category) {
      case BattleAnimCategoryType.DefendDieMid:
      case BattleAnimCategoryType.DefendDieHighLeft:
      case BattleAnimCategoryType.DefendDieHighRight:
      case BattleAnimCategoryType.DefendDieHighCentre:
      case BattleAnimCategoryType.DefendDieArrowFront:
      case BattleAnimCategoryType.DefendDieArrowBack:
      case BattleAnimCategoryType.DefendDieArrowLeft:
      case BattleAnimCategoryType.DefendDieArrowRight:
      case BattleAnimCategoryType.DefendDieSpearFront:
      case BattleAnimCategoryType.DefendDieSpearBack:
      case BattleAnimCategoryType.DefendDieSpearLeft:
      case BattleAnimCategoryType.DefendDieSpearRight:
      case BattleAnimCategoryType.DefendDieImpactFront:
      case BattleAnimCategoryType.DefendDieImpactBack:
      case BattleAnimCategoryType.DefendDieImpactLeft:
      case BattleAnimCategoryType.DefendDieImpactRight:
      case BattleAnimCategoryType.DefendDieImpaleFront:
      case BattleAnimCategoryType.CavalryDefendInfantryDieLeft:
      case BattleAnimCategoryType.CavalryDefendInfantryDieRight:
      case BattleAnimCategoryType.CavalryDefendCavalryDieLeft:
      case BattleAnimCategoryType.CavalryDefendCavalryDieRight:
      case BattleAnimCategoryType.RangeDieArrowFront:
      case BattleAnimCategoryType.RangeDieArrowBack:
      case BattleAnimCategoryType.RangeDieArrowLeft:
      case BattleAnimCategoryType.RangeDieArrowRight:
      case BattleAnimCategoryType.RangeDieSpearFront:
      case BattleAnimCategoryType.RangeDieSpearBack:
      case BattleAnimCategoryType.RangeDieSpearLeft:
      case BattleAnimCategoryType.RangeDieSpearRight:
      case BattleAnimCategoryType.RangeDieImpactFront:
      case BattleAnimCategoryType.RangeDieImpactBack:
      case BattleAnimCategoryType.RangeDieImpactLeft:
      case BattleAnimCategoryType.RangeDieImpactRight:
      case BattleAnimCategoryType.RangeDieImpaleFront:
      case BattleAnimCategoryType.RangeDieArrowMoving:
      case BattleAnimCategoryType.RangeDieSpearMoving:
      case BattleAnimCategoryType.RangeDieOnFire:
      case BattleAnimCategoryType.RangeDieOnFireMoving:
      case BattleAnimCategoryType.DefendDieOnFire:
      case BattleAnimCategoryType.LocomoDieOnFireMoving:
      case BattleAnimCategoryType.LocomoDieArrowMoving:
      case BattleAnimCategoryType.LocomoDieSpearMovingFront:
      case BattleAnimCategoryType.LocomoDieSpearMovingLeft:
      case BattleAnimCategoryType.LocomoDieSpearMovingRight:
      case BattleAnimCategoryType.LocomoDieSpearMovingRear:
      case BattleAnimCategoryType.ChargeDie:
      case BattleAnimCategoryType.ChargeDieStationary:
        return true;
      default:
        return false;
      }
    }

    /// <summary>
    /// Decides the wrap mode in GetSoldierAnimationClip: the listed locomotion and aim categories
    /// loop, and every other category holds its last frame.
    /// </summary>
    public static bool IsLoopingAnimation(BattleAnimCategoryType category) {
      switch (category) {
      case BattleAnimCategoryType.LocomoIdle:
      case BattleAnimCategoryType.LocomoSwap:
      case BattleAnimCategoryType.LocomoWalk:
      case BattleAnimCategoryType.LocomoRun:
      case BattleAnimCategoryType.LocomoSprint:
      case BattleAnimCategoryType.LocomoPanic:
      case BattleAnimCategoryType.LocomoMeleeIdle:
      case BattleAnimCategoryType.LocomoMeleeFightIdle:
      case BattleAnimCategoryType.LocomoMeleeRun:
      case BattleAnimCategoryType.LocomoFleeRun:
      case BattleAnimCategoryType.RangeAim:
        return true;
      default:
        return false;
      }
    }

    /// <summary>
    /// Builds or extends the volley for this projectile's VolleyID. The average position is updated
    /// incrementally: with one projectile at (0,0,0), adding (3,0,0) gives (0*1+3)/2 = (1.5,0,0)
    /// with a count of 2, and adding (6,0,0) next gives (1.5*2+6)/3 = (3,0,0).
    /// </summary>
    private void UpdateVolleys(ProjectileModel projectileModel, Vector3 position) {
      var volleyID = projectileModel.CurrentState.VolleyID;
      if (!m_volleys.ContainsKey(volleyID)) {
        var volley = new Volley {
          FirstProjectileModel = projectileModel,
          ProjectileType = projectileModel.CurrentState.Type,
          ProjectileCount = 1,
          Position = position,
          TargetArmourType = projectileModel.CurrentState.ToSoldier != null ? projectileModel.CurrentState.ToSoldier.Unit.Armour : ArmourType.None
        };
        m_volleys.Add(volleyID, volley);
      } else {
        var volley = m_volleys[volleyID];
        volley.Position = (volley.Position * (float) volley.ProjectileCount + position) / (volley.ProjectileCount + 1);
        volley.ProjectileCount++;
        // Armour is taken from the first projectile that has a target soldier, so an early
        // untargeted projectile does not fix the volley at None.
        if (volley.TargetArmourType == ArmourType.None) {
          volley.TargetArmourType = projectileModel.CurrentState.ToSoldier != null ? projectileModel.CurrentState.ToSoldier.Unit.Armour : ArmourType.None;
        }
      }
    }

    /// <summary>
    /// The impact arrives in simulation coordinates. It is mirrored into world space when the
    /// battlefield is rotated and then dropped onto the terrain. The effect prefab depends on both
    /// the projectile type and the season; without a prefab no effect and no decal are created.
    /// </summary>
    private void OnAOEProjectileImpact(ArtilleryModel artillery, Vector2D impactposition) {
      var impactPosition = GlobalPosition(VectorHelpers.ToVector3(impactposition));
      var impactTerrainPosition = GetTerrainPosition(impactPosition);
      var effectAsset = ClientBattle.BattleSettings.GetAOEProjectileImpactPrefab(artillery.Projectile, m_season);
      if (effectAsset == null) {
        return;
      }
      var effect = Object.Instantiate(effectAsset, impactTerrainPosition, Quaternion.identity);
      effect.transform.parent = ProjectilesRootNode;

      ClientBattleSetup battleSettings = ClientBattle.BattleSettings;
      // Only trebuchet rocks and mangonel jars leave a decal, each with a random scale in its
      // configured min/max range; other projectile types only spawn the effect.
      switch (artillery.Projectile) {
        case ProjectileType.TrebuchetRock:
          CreateExplosionDecal(impactTerrainPosition, Random.Range(battleSettings.TrebuchetRockDecalMinMax.x, battleSettings.TrebuchetRockDecalMinMax.y));
          break;
        case ProjectileType.MangonelJar:
          CreateExplosionDecal(impactTerrainPosition, Random.Range(battleSettings.MangonelJarDecalMinMax.x, battleSettings.MangonelJarDecalMinMax.y));
          break;
      }
    }

    private void CreateExplosionDecal(Vector3 terrainImpactPosition, float scale) {
      // The decal is raised by half its scale and turned to a random whole-degree yaw from 0 to
      // 359. Grass is cleared within the same half-scale radius; for example, a scale of 4 lifts
      // the decal by 2 and removes grass within 2 units.
      m_explosionDecals.Add(terrainImpactPosition + new Vector3(0.0f, scale * 0.5f, 0.0f), Quaternion.Euler(0.0f, Random.Range(0, 360), 0.0f), new Vector3(scale, scale, scale));
      BatchingGrass.RemoveGrassInRadius(terrainImpactPosition, scale * 0.5f);
    }

    /// <summary>
    /// Uses the hit's x and z as simulation coordinates. Fixed32.MaxValue removes any distance
    /// limit, and unitID is passed on unchanged.
    /// </summary>
    public SoldierModel GetClosestAliveSoldier(Vector3 hitPosition, int unitID = -1) {
      Vector2D hitPos = new Vector2D((Fixed32)hitPosition.x, (Fixed32)hitPosition.z);
      return Model.GetClosestAliveSoldier(hitPos, Fixed32.MaxValue, unitID);
    }

    public bool GetLocalHitPosition(Ray ray, out Vector3 hitPosition) {
      RaycastHit raycast;
      // The Raycast result is not used; success is judged by whether the hit struct received a
      // collider. Only terrain within 1000 units counts.
      Physics.Raycast(ray, out raycast, 1000.0f, 1 << ms_terrainLayer);
      if (raycast.collider == null || raycast.collider.gameObject == null) {
        hitPosition = Vector3.zero;
        return false;
      }
      // The world-space hit point is mirrored back into the simulation's local frame.
      hitPosition = LocalPosition(raycast.point);
      return true;
    }

    /// <summary>
    /// Only acts in high quality. With two-pass alpha on, a shader named like "XCutout" is swapped
    /// for "Hidden/X2Pass". With it off, a name ending in "2Pass" loses that suffix and gains
    /// "Cutout". In both modes the cutoff is set to 0.5 when the swap succeeds or the shader
    /// already matches, and a failed Shader.Find leaves the material unchanged.
    /// </summary>
    private void MaterialSetAlphaMode(Material material) {
      if (Client.PlatformQualitySettings.HighQuality) {
        if (Client.PlatformQualitySettings.Alpha2Passes) {
          string name = material.shader.name;
          if (name.Length >= 6 && name.Substring(name.Length - 6, 6) == "Cutout") {
            name = name.Substring(0, name.Length - 6);
            Shader shader = Shader.Find("Hidden/" + name + "2Pass");
            if (shader != null) {
              material.shader = shader;
              material.SetFloat("_Cutoff", 0.5f);
            }
          } else if (name.Length >= 5 && name.Substring(name.Length - 5, 5) == "2Pass") {
            material.SetFloat("_Cutoff", 0.5f);
          }
        } else {
          string name = material.shader.name;
          if (name.Length >= 5 && name.Substring(name.Length - 5, 5) == "2Pass") {
            name = name.Substring(0, name.Length - 5);
            Shader shader = Shader.Find(name + "Cutout");
            if (shader != null) {
              material.shader = shader;
              material.SetFloat("_Cutoff", 0.5f);
            }
          } else if (name.Length >= 6 && name.Substring(name.Length - 6, 6) == "Cutout") {
            material.SetFloat("_Cutoff", 0.5f);
          }
        }
      }
    }

    /// <summary>
    /// Walks the hierarchy depth-first, adjusting the material of every object that has a Renderer.
    /// </summary>
    private void MaterialSetAlphaMode(GameObject go) {
      if (go.GetComponent<Renderer>() != null) {
        MaterialSetAlphaMode(go.GetComponent<Renderer>().material);
      }
      for (int i = 0; i < go.transform.childCount; ++i) {
        MaterialSetAlphaMode(go.transform.GetChild(i).gameObject);
      }
    }
  }
}
