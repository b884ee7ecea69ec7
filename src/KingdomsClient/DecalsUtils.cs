namespace KingdomsClient
{
    /// @file DecalsUtils.cs
    /// @brief This file contains the enums describing the perimeters drawn as decals.

    /// @enum PerimeterType
    /// @brief Enum representing different types of perimeter.
    public enum PerimeterType
    {
        /// <summary>
        /// None is zero, so a default value draws no perimeter.
        /// </summary>
        None = 0,
        InnerWall,
        OuterWall,
        GatehouseWall,
        BarricadeWall,
        SlopeWallBridge,
        SlopeWallCastle,
        SlopeWallHarbour,
        SlopeWallRiver,
        SlopeWallGeneric
    }

    /// @enum PerimeterJointType
    /// @brief Enum representing different types of joints between perimeter pieces.
    public enum PerimeterJointType
    {
        /// <summary>
        /// None is zero, so a default value means no joint piece.
        /// </summary>
        None = 0,
        SlopeOutsideAngle,
        SlopeInsideAngle,
        TownWallInner,
        TownWallOuter,
        BarricadeFlag,
    }
}
