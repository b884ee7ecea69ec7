namespace ClipperLib
{
	/// <summary>
	/// A polygon vertex in Clipper's integer space; callers scale world positions up before use.
	/// </summary>
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(long x, long y)
		{
			X = x;
			Y = y;
		}
	}
}
