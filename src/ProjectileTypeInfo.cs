/// <summary>
/// Tells whether a projectile comes from artillery: only ballista bolts, trebuchet rocks and
/// mangonel jars count.
/// </summary>
public static class ProjectileTypeInfo
{
    public static bool IsArtilleryProjectile(ProjectileType projectileType)
    {
        return projectileType == ProjectileType.BallistaBolt || projectileType == ProjectileType.TrebuchetRock || projectileType == ProjectileType.MangonelJar;
    }
}
