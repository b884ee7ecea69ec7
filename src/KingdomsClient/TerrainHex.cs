namespace KingdomsClient
{
    /// @file TerrainHex.cs
    /// @brief This file contains the enums describing the directions and edges of a terrain hexagon.

    /// @enum HexagonalDirection
    /// @brief Enum representing the possible directions of a hexagon.
    public enum HexagonalDirection
    {
        /// <summary>
        /// The order here differs from TerrainHexagonEdgeType, so a value of one enum does not name
        /// the same side in the other.
        /// </summary>
        North = 0,
        NorthEast,
        NorthWest,
        South,
        SouthWest,
        SouthEast
    };

    /// @enum TerrainHexagonEdgeType
    /// @brief Enum representing the different types of edges a terrain hexagon can have.
    /// It defines six possible edge types: East, NorthEast, NorthWest, West, SouthWest, and SouthEast.
    public enum TerrainHexagonEdgeType
    {
        /// <summary>
        /// Edges run East, NorthEast, NorthWest, West, SouthWest, SouthEast, which is the order of
        /// a full turn around the hexagon.
        /// </summary>
        East = 0,
        NorthEast,
        NorthWest,
        West,
        SouthWest,
        SouthEast
    };
}
