public static class RangeWeaponTypeInfo
{
    public static bool IsBow(RangeWeaponType rangeWeapon)
    {
        return rangeWeapon == RangeWeaponType.LongBow || rangeWeapon == RangeWeaponType.CompositeBow;
    }

    /// <summary>
    /// Bows shoot flaming arrows when flaming is set; the flag changes nothing for other weapons.
    /// No weapon gives ProjectileType.None.
    /// </summary>
    public static ProjectileType GetProjectileType(RangeWeaponType rangeWeapon, bool flaming)
    {
        switch (rangeWeapon)
        {
            case RangeWeaponType.LongBow:
            case RangeWeaponType.CompositeBow:
                return flaming ? ProjectileType.FlamingArrow : ProjectileType.Arrow;
            case RangeWeaponType.Crossbow:
                return ProjectileType.CrossbowBolt;
            case RangeWeaponType.Javelin:
                return ProjectileType.Javelin;
            case RangeWeaponType.Jar:
                return ProjectileType.MangonelJar;
        }
        return ProjectileType.None;
    }
}
