namespace KingdomsClient
{
    /// <summary>
    /// The bridge model a bridge cell shows, chosen from which of its two path-axis neighbours are
    /// bridge spans and which are land.
    /// </summary>
    public enum BridgePieceType
    {
        None,
        OnePiece,
        Start,
        Middle,
        StartDisconnected,
        MiddleDisconnected,
        DoubleDisconnected
    }
}
