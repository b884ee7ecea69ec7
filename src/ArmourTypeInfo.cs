/// <summary>
/// Extension method returning true only for ChainMail, ScaleArmour and SemiPlate armour values.
/// </summary>
public static class ArmourTypeInfo
{
    static public bool IsMetalArmour(this ArmourType armour)
    {
        return armour == ArmourType.ChainMail ||
                armour == ArmourType.ScaleArmour ||
                armour == ArmourType.SemiPlate;
    }

}
