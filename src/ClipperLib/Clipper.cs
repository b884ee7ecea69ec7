/*
 * Declares the polygon role, boolean operation and fill rule enums, plus the internal Protects and
 * EdgeSide flag sets, where ipBoth equals ipLeft combined with ipRight.
 */
using System;

namespace ClipperLib
{
	public enum PolyType
	{
		ptSubject,
		ptClip
	}

	public enum ClipType
	{
		ctIntersection,
		ctUnion,
		ctDifference,
		ctXor
	}

	public enum PolyFillType
	{
		pftEvenOdd,
		pftNonZero,
		pftPositive,
		pftNegative
	}

	[Flags]
	internal enum Protects
	{
		ipNone = 0,
		ipLeft = 1,
		ipRight = 2,
		ipBoth = 3
	}

	internal enum Direction
	{
		dRightToLeft,
		dLeftToRight
	}

	[Flags]
	internal enum EdgeSide
	{
		esLeft = 1,
		esRight = 2
	}
}
