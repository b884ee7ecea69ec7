/*
 * Declares the path end styles and corner join styles for offsetting.
 */
namespace ClipperLib
{
	public enum EndType
	{
		etClosed,
		etButt,
		etSquare,
		etRound
	}

	public enum JoinType
	{
		jtSquare,
		jtRound,
		jtMiter
	}
}
