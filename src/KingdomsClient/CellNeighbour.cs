namespace KingdomsClient
{
  /// <summary>
  /// A cell's neighbours seen on screen, in the order of the HexDirection values (E, NE, NW, W,
  /// SW, SE), so a value cast to int is a direction.
  /// </summary>
  public enum CellNeighbour
  {
    Right,
    RightUp,
    LeftUp,
    Left,
    LeftDown,
    RightDown
  }
}
