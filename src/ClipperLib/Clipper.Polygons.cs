using System.Collections.Generic;

using Clipper2Lib;

namespace ClipperLib
{
	/// <summary>
	/// The polygon operations the game calls (Clipper.cs holds only the vendored enums); each one
	/// hands the work to the Clipper2 package.
	/// </summary>
	public static class Clipper
	{
		/// <summary>
		/// True when the polygon winds counter-clockwise with Y up (its signed area is not negative).
		/// </summary>
		public static bool Orientation(List<IntPoint> poly)
		{
			return Clipper2Lib.Clipper.IsPositive(ToPath(poly));
		}

		/// <summary>
		/// Grows (or, with a negative delta, shrinks) the polygons by delta; overlapping results are
		/// merged into one outline.
		/// </summary>
		public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> polys, double delta, JoinType jointype = JoinType.jtSquare)
		{
			Clipper2Lib.JoinType join = jointype == JoinType.jtMiter ? Clipper2Lib.JoinType.Miter
				: jointype == JoinType.jtRound ? Clipper2Lib.JoinType.Round : Clipper2Lib.JoinType.Square;
			return ToPolygons(Clipper2Lib.Clipper.InflatePaths(ToPaths(polys), delta, join, Clipper2Lib.EndType.Polygon));
		}

		/// <summary>
		/// Drops the vertices that lie within distance of the line through their neighbours.
		/// </summary>
		public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance)
		{
			return ToPolygons(Clipper2Lib.Clipper.SimplifyPaths(ToPaths(polys), distance));
		}

		private static Path64 ToPath(List<IntPoint> poly)
		{
			Path64 path = new Path64(poly.Count);
			foreach (IntPoint p in poly)
			{
				path.Add(new Point64(p.X, p.Y));
			}
			return path;
		}

		private static Paths64 ToPaths(List<List<IntPoint>> polys)
		{
			Paths64 paths = new Paths64(polys.Count);
			foreach (List<IntPoint> poly in polys)
			{
				paths.Add(ToPath(poly));
			}
			return paths;
		}

		private static List<List<IntPoint>> ToPolygons(Paths64 paths)
		{
			List<List<IntPoint>> polys = new List<List<IntPoint>>(paths.Count);
			foreach (Path64 path in paths)
			{
				List<IntPoint> poly = new List<IntPoint>(path.Count);
				foreach (Point64 p in path)
				{
					poly.Add(new IntPoint(p.X, p.Y));
				}
				polys.Add(poly);
			}
			return polys;
		}
	}
}
