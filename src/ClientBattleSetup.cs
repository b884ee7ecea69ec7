using UnityEngine;

/// <summary>
/// Battle view tuning loaded from Battle/ClientBattleSettings: the 3D icons, banners and effects,
/// the power and skill colours, and the soldier animation timings.
/// </summary>
public class ClientBattleSetup : MonoBehaviour
{
    public float ResendMessageSeconds = 5.0f;
    /// <summary>
    /// A PvP battle keeps a simulation snapshot every this many timesteps for late orders.
    /// </summary>
    public int PvpSaveStateTimesteps = 25;

    public GameObject SelectedUnitIconPrefab;
    public GameObject SelectedUnitRangeEnemyIconPrefab;
    public GameObject TargetedPositionInvalidPrefab;
    public GameObject TargetedUnitValidIconPrefab;
    public GameObject HighlightedUnitIconPrefab;
    public GameObject RangeMarkerIconPrefab;
    public GameObject RangeMarkerCrossbowIconPrefab;
    public GameObject ChargingUnitIconPrefab;
    public GameObject TutorialIndicateUnitIconPrefab;
    public Color IconDefaultColorMy = Color.green;
    public Color IconDefaultColorEnemy = Color.red;
    public Color ArrowColorWinter = Color.black;
    /// <summary>
    /// Charge icon colours from a weak to a perfect charge; empty uses black, red and yellow.
    /// </summary>
    public Color[] ChargingColor = new Color[0];
    public float UnitSelectionBoundingBoxGrow = 1.0f;

    public GameObject BallistaTargetPositionPrefab;
    public GameObject MangonelTargetPositionPrefab;
    public GameObject TrebuchetTargetPositionPrefab;
    public Color ArtilleryColour = Color.white;
    public Color ArtilleryTargetedPositionColourNormal = Color.red;
    public Color ArtilleryTargetedPositionColourScout = Color.yellow;

    public GameObject ScoutTargetMyPrefab;
    public GameObject ScoutTargetEnemyPrefab;

    /// <summary>
    /// Impact effects of the area projectiles; the winter ones are used in winter when set.
    /// </summary>
    public GameObject TrebuchetRockImpactPrefab;
    public GameObject TrebuchetRockImpactWinterPrefab;
    public GameObject MangonelJarImpactPrefab;
    public GameObject MangonelJarImpactWinterPrefab;
    public GameObject ExplosionDecalPrefab;
    public Vector2 TrebuchetRockDecalMinMax = new Vector2(3.0f, 4.0f);
    public Vector2 MangonelJarDecalMinMax = new Vector2(2.0f, 3.0f);

    /// <summary>
    /// The projectile models, their start delays (seconds each waits in the view before it is
    /// drawn) and their arc heights (as a fraction of the flight distance), indexed by
    /// ProjectileType.
    /// </summary>
    public GameObject[] ProjectilePrefabs = new GameObject[(int)ProjectileType.Count];
    public float[] ProjectileStartDelays = new float[(int)ProjectileType.Count];
    public float[] ProjectileArcHeights = new float[(int)ProjectileType.Count];
    /// <summary>
    /// Seconds a landed projectile stays in the ground.
    /// </summary>
    public float ProjectileStuckTime = 3.0f;
    /// <summary>
    /// Projectile scale in the main view (zoom 0); zoomed fully in they have their own size.
    /// </summary>
    public float ProjectileFarScale = 2.0f;

    /// <summary>
    /// Indexed by PowerType and SkillType.
    /// </summary>
    public Color[] PowerColours = new Color[(int)PowerType.Count];
    public Color[] SkillColours = new Color[(int)SkillType.Count];
    public Color FrightenedColour = Color.white;
    public float FresnelEffectMin = 1.0f;
    public float FresnelEffectMax = 3.0f;

    public GameObject SwarmProjectile;
    public GameObject SwarmLoop;
    public GameObject SwarmExplosion;

    public GameObject ManOnFirePrefab;
    public GameObject HorseOnFirePrefab;
    /// <summary>
    /// Burn shader brightness (x) and contrast (y), and the seconds (z) the burn takes.
    /// </summary>
    public Vector3 ManOnFireBrightContrastTime = new Vector3(1.0f, 1.0f, 2.0f);

    public float SoldierAnimationCrossfadeTime = 0.2f;
    /// <summary>
    /// Degrees per second the spine of an aiming soldier turns.
    /// </summary>
    public float SoldierRangeSpineRotationSpeed = 180.0f;
    public float SoldierDeadNonKeepSinkTime = 3.0f;
    public float SoldierDeadNonKeepSinkSpeed = 0.5f;

    public float BannerLeftRotation = 0.0f;
    public float BannerRightRotation = 180.0f;
    /// <summary>
    /// The banner never shrinks below this fraction however few soldiers are alive.
    /// </summary>
    public float BannerTornMinimum = 0.2f;
    public float BannerFlagLuminanceThreshold = 0.6f;
    public GameObject BannerCavalryLeftLightPrefab;
    public GameObject BannerCavalryLeftDarkPrefab;
    public GameObject BannerCavalryRightLightPrefab;
    public GameObject BannerCavalryRightDarkPrefab;
    public GameObject BannerJavelinLeftLightPrefab;
    public GameObject BannerJavelinLeftDarkPrefab;
    public GameObject BannerJavelinRightLightPrefab;
    public GameObject BannerJavelinRightDarkPrefab;
    public GameObject BannerRangedLeftLightPrefab;
    public GameObject BannerRangedLeftDarkPrefab;
    public GameObject BannerRangedRightLightPrefab;
    public GameObject BannerRangedRightDarkPrefab;
    public GameObject BannerSwordLeftLightPrefab;
    public GameObject BannerSwordLeftDarkPrefab;
    public GameObject BannerSwordRightLightPrefab;
    public GameObject BannerSwordRightDarkPrefab;
    public GameObject BannerPikeLeftLightPrefab;
    public GameObject BannerPikeLeftDarkPrefab;
    public GameObject BannerPikeRightLightPrefab;
    public GameObject BannerPikeRightDarkPrefab;
    public GameObject BannerMeleeLeftLightPrefab;
    public GameObject BannerMeleeLeftDarkPrefab;
    public GameObject BannerMeleeRightLightPrefab;
    public GameObject BannerMeleeRightDarkPrefab;

    public Color GetPowerColour(PowerType powerType)
    {
        return PowerColours[(int)powerType];
    }

    public Color GetSkillColour(SkillType skillType)
    {
        return SkillColours[(int)skillType];
    }

    public GameObject GetProjectilePrefab(ProjectileType projectileType)
    {
        return ProjectilePrefabs[(int)projectileType];
    }

    public float GetProjectileArcHeight(ProjectileType projectileType)
    {
        return ProjectileArcHeights[(int)projectileType];
    }

    public float GetProjectileStartDelay(ProjectileType projectileType)
    {
        return ProjectileStartDelays[(int)projectileType];
    }

    public Color ArtilleryTargetedPositionColour(bool scoutBonus)
    {
        return scoutBonus ? ArtilleryTargetedPositionColourScout : ArtilleryTargetedPositionColourNormal;
    }

    public GameObject GetScoutTargetPrefab(bool isPlayerArmy)
    {
        return isPlayerArmy ? ScoutTargetMyPrefab : ScoutTargetEnemyPrefab;
    }

    /// <summary>
    /// Units that are not artillery have no target marker and give null.
    /// </summary>
    public GameObject GetTargetPositionPrefab(UnitType artilleryType)
    {
        switch (artilleryType)
        {
            case UnitType.Ballista: return BallistaTargetPositionPrefab;
            case UnitType.Mangonel: return MangonelTargetPositionPrefab;
            case UnitType.Trebuchet: return TrebuchetTargetPositionPrefab;
            default: return null;
        }
    }

    /// <summary>
    /// Only the trebuchet rock and the mangonel jar burst on impact; any other projectile gives
    /// null.
    /// </summary>
    public GameObject GetAOEProjectileImpactPrefab(ProjectileType projectileType, SeasonType season)
    {
        bool winter = (season == SeasonType.Winter);
        switch (projectileType)
        {
            case ProjectileType.TrebuchetRock:
                return (winter && TrebuchetRockImpactWinterPrefab != null) ? TrebuchetRockImpactWinterPrefab : TrebuchetRockImpactPrefab;
            case ProjectileType.MangonelJar:
                return (winter && MangonelJarImpactWinterPrefab != null) ? MangonelJarImpactWinterPrefab : MangonelJarImpactPrefab;
            default:
                return null;
        }
    }
}
