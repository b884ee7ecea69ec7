/*
 * Geometry helpers for hexagonal terrain on the XZ plane. TerrainTriangleHelper numbers the points
 * of a triangular grid row by row. For each of the six hexagonal directions it also groups those
 * numbers into rows by distance from that corner, so callers can walk the same points from any
 * side. Generate must run before any of its lookups. TerrainUtilities holds unit direction vectors
 * and a cubic Bezier blend, plus polygon operations that rewrite a caller's List<Vector3> in
 * place: subdivide, smooth, offset, extrude, point-in-polygon test and normals. It also converts
 * Clipper IntPoint paths to world units and draws or marks polygons for debugging.
 */
using System;
using System.Collections.Generic;
using ClipperLib;
using UnityEngine;

namespace KingdomsClient
{
    public class TerrainTriangleHelper
    {
        /// <summary>
        /// Indexed by (int)HexagonalDirection. For each direction, entry d lists the point indices
        /// at distance d from that corner, in increasing order because AddPoint is called in index
        /// order.
        /// </summary>
        readonly List<List<int>>[] m_rows = new List<List<int>>[6];
        int m_subdivisions;
        bool m_inverted;

        public TerrainTriangleHelper()
        {
            for (int j = 0; j < 6; j++)
            {
                m_rows[j] = new List<List<int>>();
            }
        }

        /// <summary>
        /// Maps a grid point to its row as seen from the given corner, using the m_subdivisions and
        /// m_inverted left by the last Generate call. columnMax is the number of points in the
        /// point's row. Every result lies in 0..m_subdivisions-1, and each pair of opposite corners
        /// gives mirrored values, e.g. South is m_subdivisions-1 minus North.
        /// </summary>
        public int DistanceFromCorner(HexagonalDirection corner, int column, int row, int columnMax)
        {
            if (!m_inverted)
            {
                switch (corner)
                {
                    case HexagonalDirection.North:
                        return row;
                    case HexagonalDirection.NorthEast:
                        return column;
                    case HexagonalDirection.NorthWest:
                        return columnMax - column - 1;
                    case HexagonalDirection.South:
                        return m_subdivisions - row - 1;
                    case HexagonalDirection.SouthWest:
                        return m_subdivisions - column - 1;
                    case HexagonalDirection.SouthEast:
                        // Example with 3 subdivisions: the last point of row 1 (column 1,
                        // columnMax 2) is at distance 3-2+1 = 2 from SouthEast.
                        return m_subdivisions - columnMax + column;
                }				
            }
            else
            {
                // Row 0 is the widest here, so NorthEast and SouthEast exchange formulas relative
                // to the upright layout, as do NorthWest and SouthWest, while North and South keep
                // theirs.
                switch (corner)
                {
                    case HexagonalDirection.North:
                        return row;
                    case HexagonalDirection.NorthEast:
                        return m_subdivisions - columnMax + column;
                    case HexagonalDirection.NorthWest:
                        return m_subdivisions - column - 1;
                    case HexagonalDirection.South:
                        return m_subdivisions - row - 1;
                    case HexagonalDirection.SouthWest:
                        return columnMax - column - 1;
                    case HexagonalDirection.SouthEast:
                        return column;
                }				
            }
            // Reached only for a value outside the six named directions.
            return 0;
        }

        /// <summary>
        /// Rebuilds the numbering for a triangle of the given number of rows; the instance keeps
        /// only the latest layout. Indices run 0..n(n+1)/2-1 in both layouts, e.g. 3 subdivisions
        /// give 6 points.
        /// </summary>
        public void Generate(int subdivisions, bool inverted)
        {
            // Stored before any AddPoint call because DistanceFromCorner reads both fields.
            m_subdivisions = subdivisions;
            m_inverted = inverted;
            for (int j = 0; j < 6; j++)
            {
                m_rows[j].Clear();
            }
            // Creates exactly one empty row per possible distance in every direction, matching
            // DistanceFromCorner's range; zero subdivisions leave every direction with no rows.
            for (int i = 0; i < subdivisions; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    m_rows[j].Add(new List<int>());
                }
            }
            // Upright layout: row r holds r+1 points, so row 0 is the single apex. With 3
            // subdivisions North rows become [0], [1,2], [3,4,5] and NorthEast rows [0,1,3],
            // [2,4], [5].
            if (!m_inverted)
            {
                int index = 0;
                int columnMax = 1;
                for (int row = 0; row < m_subdivisions; row++)
                {
                    for (int column = 0; column < columnMax; column++)
                    {
                        AddPoint(column, row, columnMax, index);
                        index++;
                    }
                    columnMax++;
                }
            }
            else
            {
                // Inverted layout: row r holds subdivisions-r points, and columnMax is kept equal
                // to that count so DistanceFromCorner sees the row width. With 3 subdivisions the
                // rows are [0,1,2], [3,4], [5].
                int index = 0;
                int columnMax = m_subdivisions;
                for (int row = 0; row < m_subdivisions; row++)
                {
                    for (int column = 0; column < m_subdivisions - row; column++)
                    {
                        AddPoint(column, row, columnMax, index);
                        index++;
                    }
                    columnMax--;
                }
            }
        } 

        /// <summary>
        /// row is the distance from corner and column the position within that row; either out of
        /// range makes the list indexer throw.
        /// </summary>
        public int GetIndex(HexagonalDirection corner, int row, int column)
        {
            return m_rows[(int)corner][row][column];
        }

        /// <summary>
        /// Gives the highest index in the row, since indices are appended in increasing order; an
        /// empty row makes Count - 1 invalid and throws.
        /// </summary>
        public int GetLastIndexInRow(HexagonalDirection corner, int row)
        {
            return m_rows[(int)corner][row][m_rows[(int)corner][row].Count - 1];
        }

        public int CountItemsInRow(HexagonalDirection corner, int row)
        {
            return m_rows[(int)corner][row].Count;
        }

        /// <summary>
        /// Files one point into all six direction tables at once, so every corner view contains
        /// each index exactly once.
        /// </summary>
        void AddPoint(int column, int row, int columnMax, int indexCount)
        {
            m_rows[(int)HexagonalDirection.North][DistanceFromCorner(HexagonalDirection.North, column, row, columnMax)].Add(indexCount);
            m_rows[(int)HexagonalDirection.NorthEast][DistanceFromCorner(HexagonalDirection.NorthEast, column, row, columnMax)].Add(indexCount);
            m_rows[(int)HexagonalDirection.NorthWest][DistanceFromCorner(HexagonalDirection.NorthWest, column, row, columnMax)].Add(indexCount);
            m_rows[(int)HexagonalDirection.South][DistanceFromCorner(HexagonalDirection.South, column, row, columnMax)].Add(indexCount);
            m_rows[(int)HexagonalDirection.SouthWest][DistanceFromCorner(HexagonalDirection.SouthWest, column, row, columnMax)].Add(indexCount);
            m_rows[(int)HexagonalDirection.SouthEast][DistanceFromCorner(HexagonalDirection.SouthEast, column, row, columnMax)].Add(indexCount);
        }
    }

    public static class TerrainUtilities
    {
        public const float Sqr3Over6 = 0.28867513f;
        public const float Sin60 = 0.8660254f;
        const float Cos60 = 0.5f;
        public const float Sin30 = 0.5f;
        public const float Cos30 = 0.8660254f;

        /// <summary>
        /// All of these are unit vectors on the XZ plane, with +Z taken as north. The diagonals lie
        /// at 30 degrees from north, and the ENE, WNW, WSW and ESE tangents lie at 30 degrees from
        /// east or west.
        /// </summary>
        public static readonly Vector3 TangentEast = new Vector3(1, 0, 0);
        public static readonly Vector3 TangentWest = new Vector3(-1, 0, 0);
        public static readonly Vector3 TangentNorthWest = new Vector3(-Cos60, 0, Cos30);
        public static readonly Vector3 TangentSouthWest = new Vector3(-Cos60, 0, -Cos30);
        public static readonly Vector3 TangentNorthEast = new Vector3(Cos60, 0, Cos30);
        public static readonly Vector3 TangentSouthEast = new Vector3(Cos60, 0, -Cos30);
        public static readonly Vector3 TangentENE = new Vector3(Cos30, 0, Cos60);
        public static readonly Vector3 TangentNorth = new Vector3(0, 0, 1);
        public static readonly Vector3 TangentWNW = new Vector3(-Cos30, 0, Cos60);
        public static readonly Vector3 TangentWSW = new Vector3(-Cos30, 0, -Cos60);
        public static readonly Vector3 TangentSouth = new Vector3(0, 0, -1);
        public static readonly Vector3 TangentESE = new Vector3(Cos30, 0, -Cos60);

        /// <summary>
        /// Returns the opposite direction; any value outside the six named ones falls back to
        /// North.
        /// </summary>
        public static HexagonalDirection InvertHexagonalDirection(HexagonalDirection direction)
        {
            switch (direction)
            {
                case HexagonalDirection.North:
                    return HexagonalDirection.South;
                case HexagonalDirection.NorthEast:
                    return HexagonalDirection.SouthWest;
                case HexagonalDirection.NorthWest:
                    return HexagonalDirection.SouthEast;
                case HexagonalDirection.South:
                    return HexagonalDirection.North;
                case HexagonalDirection.SouthWest:
                    return HexagonalDirection.NorthEast;
                case HexagonalDirection.SouthEast:
                    return HexagonalDirection.NorthWest;
                default:
                    return HexagonalDirection.North;
            }
        }

        /// <summary>
        /// Diagonals map to the tangents 30 degrees off east or west, not the NorthEast-style ones,
        /// so the six results are spaced 60 degrees apart clockwise from north: North, ENE, ESE,
        /// South, WSW, WNW. Unnamed values give North.
        /// </summary>
        public static Vector3 HexagonalDirectionTypeToVector3(HexagonalDirection direction)
        {
            switch (direction)
            {
                case HexagonalDirection.North:
                    return TangentNorth;
                case HexagonalDirection.NorthEast:
                    return TangentENE;
                case HexagonalDirection.NorthWest:
                    return TangentWNW;
                case HexagonalDirection.South:
                    return TangentSouth;
                case HexagonalDirection.SouthWest:
                    return TangentWSW;
                case HexagonalDirection.SouthEast:
                    return TangentESE;
                default:
                    return TangentNorth;
            }
        }

        /// <summary>
        /// Cubic Bezier in Bernstein form for one scalar: t=0 returns p1, t=1 returns p4, and p2
        /// and p3 only pull the curve. At t=0.5 the result is (p1 + 3*p2 + 3*p3 + p4) / 8; t
        /// outside 0..1 extrapolates.
        /// </summary>
        public static float BezierInterpolation(float p1, float p2, float p3, float p4, float t)
        {
            var s0 = (1 - t) * (1 - t) * (1 - t) * p1;
            var s1 = 3 * (1 - t) * (1 - t) * t * p2;
            var s2 = 3 * (1 - t) * t * t * p3;
            var s3 = t * t * t * p4;
            return s0 + s1 + s2 + s3;
        }

        ///<summary> Subdivides Polygon! It adds in between the given points more points! </summary>
        public static void SubdividePolygon(ref List<Vector3> polygon, int subdivisions, bool closed)
        {
            var newPolygon = new List<Vector3>(polygon);
            var modifiedPolygon = new List<Vector3>();

            // Open shapes skip the edge from the final vertex back to the first.
            int offsetThatHalfOfShapeOpenIsRightOfEndOfShape = 0;
            if (!closed)
                offsetThatHalfOfShapeOpenIsRightOfEndOfShape = -1;

            for (int i = 0; i < newPolygon.Count + offsetThatHalfOfShapeOpenIsRightOfEndOfShape; i++)
            {
                var pointA = newPolygon[i];

                int nextIndex = i + 1;
                if (nextIndex > newPolygon.Count - 1)
                {
                    nextIndex = 0;
                }
                var pointB = newPolygon[nextIndex];

                // Each edge contributes its start point and subdivisions-1 evenly spaced inner
                // points, but not its end point. A closed triangle with subdivisions 2 becomes 6
                // points, each vertex followed by its outgoing edge's midpoint; subdivisions 0
                // leaves the polygon empty.
                for (int j = 0; j < subdivisions; j++)
                {
                    var addedVector = Vector3.Lerp(pointA, pointB, (float)j / subdivisions);

                    modifiedPolygon.Add(addedVector);
                }


            }

            // The caller's list object is refilled rather than replaced, so other references to it
            // see the result.
            polygon.Clear();
            polygon.AddRange(modifiedPolygon);
        }

        ///<summary> Smoothes Polygon!  Changes significantly the shape of Polygon! </summary>
        public static void SmoothPolygon(ref List<Vector3> polygon, int iterationCount)
        {
            // An iterationCount of 0 or less leaves the polygon unchanged.
            var newPolygon = new List<Vector3>(polygon);

            for (int j = 0; j < iterationCount; j++)
            {
                // Each pass reads from this snapshot, so vertices moved earlier in a pass do not
                // affect their neighbours in the same pass.
                var newestPolygon = new List<Vector3>(newPolygon);

                var modifiedPolygon = new List<Vector3>();

                // Treats the polygon as closed and replaces each vertex with the midpoint of its
                // two neighbours, ignoring the vertex itself; vertex count is kept. For the square
                // (x,z) (0,0),(1,0),(1,1),(0,1), one pass moves every vertex to (0.5,0.5).
                for (int i = 0; i < newestPolygon.Count; i++)
                {
                    int previousIndex = i - 1;

                    int nextIndex = i + 1;
                    if (nextIndex > newestPolygon.Count - 1)
                    {
                        nextIndex = 0;
                    }
                    if (previousIndex < 0)
                    {
                        previousIndex = newestPolygon.Count - 1;
                    }

                    var previousVertex = newestPolygon[previousIndex];
                    var nextVertex = newestPolygon[nextIndex];
                    var offset = (previousVertex + nextVertex) * 0.5f;

                    modifiedPolygon.Add(offset);

                }
                newPolygon.Clear();
                newPolygon.AddRange(modifiedPolygon);
            }

            polygon.Clear();
            polygon.AddRange(newPolygon);
        }
        
        /// <summary>
        /// Translates every vertex by offset, keeping the caller's list object.
        /// </summary>
        public static void OffsetPolygon(ref List<Vector3> polygon, Vector3 offset)
        {
            var modifiedPolygon = new List<Vector3>();

            foreach (var vertex in polygon)
            {
                var newVertex = vertex + offset;

                modifiedPolygon.Add(newVertex);
            }

            polygon.Clear();
            polygon.AddRange(modifiedPolygon);
        }
        
        /// <summary>
        /// Moves each vertex along its averaged normal. Normals come from the unmodified input
        /// because results collect in a separate list until the end. For
        /// (0,0,0),(1,0,0),(1,0,1),(0,0,1) the normal at (1,0,0) is about (0.71,0,-0.71), away from
        /// the square, so a positive distance grows that winding.
        /// </summary>
        public static void ExtrudePolygon(ref List<Vector3> polygon, float distance)
        {
            var modifiedPolygon = new List<Vector3>();

            for (int i = 0; i < polygon.Count; i++)
            {
                var normal = GetEdgeNormalAt(polygon, i);
                var newVertex = polygon[i] + (normal * distance);
                modifiedPolygon.Add(newVertex);
            }

            polygon.Clear();
            polygon.AddRange(modifiedPolygon);
        }

        ///<summary> Checks if point is inside polygon! </summary>
        public static bool IsPointInsidePolygon(List<Vector3> polygon, Vector3 point)
        {
            // Even-odd ray cast on the XZ plane: a ray from the point toward +X flips the result
            // at each edge it crosses. The half-open z test counts a vertex at exactly point.z
            // once and rejects horizontal edges before the division, so it never divides by zero.
            // An empty polygon returns false.
            var valid = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                if (((polygon[i].z <= point.z && point.z < polygon[j].z) || (polygon[j].z <= point.z && point.z < polygon[i].z)) 
                    &&  (point.x < (polygon[j].x - polygon[i].x) * (point.z - polygon[i].z) / (polygon[j].z - polygon[i].z) + polygon[i].x))
                { valid = !valid; }
            }
            return valid;
        }

        ///<summary> Gets normal of edge at index by averaging out left and right directions! </summary>
        public static Vector3 GetEdgeNormalAt(List<Vector3> polygon, int index)
        {
            var direction = GetEdgeDirectionAt(polygon, index);
            // The direction points against the vertex order, and crossing with up turns (x,0,z)
            // into (-z,0,x). That is the side to the right of travel, seen from above with +Z as
            // north.
            var normal = Vector3.Cross(direction, Vector3.up);
            // A zero direction, e.g. when the neighbouring edges point exactly opposite ways,
            // stays zero after Normalize.
            normal.Normalize();
            return normal;
        }
        
        /// <summary>
        /// Converts Clipper integer coordinates to world units at y 0 by dividing by resolution:
        /// with resolution 100, IntPoint(250, -50) becomes (2.5, 0, -0.5).
        /// </summary>
        public static List<Vector3> CreatePolygonFromVertices(IEnumerable<IntPoint> vertices, int resolution)
        {
            var vertices2d = new List<Vector3>();
            foreach (var vertex in vertices)
            {
                var newVertex = new Vector3(vertex.X / ((float) resolution), 0, vertex.Y / ((float)resolution));

                vertices2d.Add(newVertex);
            }
            return vertices2d;
        }
        
        public static void ExtrudePolygonByFace(ref List<Vector3> vertices, Vector4 distances)
        {
            // Pushes each edge, including the closing one, along its own normal by one of four
            // amounts chosen by the normal's dominant axis: x for +Z, y for -Z, z for +X, w for
            // -X. Both endpoints move, so each vertex gets the shifts of both adjacent edges.
            // Updates happen in place, so later edges measure from already shifted points.
            for (int i = 0; i < vertices.Count; i++)
            {
                int otherI = i + 1;
                if (i + 1 > vertices.Count - 1)
                {
                    otherI = 0;
                }

                var firstVertex = vertices[i]; //if going negative - right, then to left is positive
                var secondVertex = vertices[otherI];

                var direction = secondVertex - firstVertex;
                // The direction runs forward here, so the normal lies left of travel, the opposite
                // side from GetEdgeNormalAt. Edge (0,0,0)->(1,0,0) gets normal (0,0,1), and both
                // endpoints move by (0,0,distances.x).
                var normal = Vector3.Cross(direction, Vector3.up);
                
                normal.Normalize();

                // A normal with equal x and z magnitude, as on an exact diagonal, or a zero normal
                // from a zero-length edge matches none of the four tests and adds no shift.
                if (normal.z > 0 && Mathf.Abs(normal.z) > Mathf.Abs(normal.x))
                {
                    vertices[i] += normal * distances.x;
                    vertices[otherI] += normal * distances.x;
                }
                if (normal.z < 0 && Mathf.Abs(normal.z) > Mathf.Abs(normal.x))
                {
                    vertices[i] += normal * distances.y;
                    vertices[otherI] += normal * distances.y;
                }
                if (normal.x > 0 && Mathf.Abs(normal.x) > Mathf.Abs(normal.z))
                {
                    vertices[i] += normal * distances.z;
                    vertices[otherI] += normal * distances.z;
                }	
                if (normal.x < 0 && Mathf.Abs(normal.x) > Mathf.Abs(normal.z))
                {
                    vertices[i] += normal * distances.w;
                    vertices[otherI] += normal * distances.w;
                }
            }
        }
        
        /// <summary>
        /// One normal per vertex, in vertex order.
        /// </summary>
        public static IEnumerable<Vector3> CreateNormalsFromPolygon(List<Vector3> vertices)
        {
            var normals = new List<Vector3>();
            for (int i = 0; i < vertices.Count; i++)
            {
                var normal = GetEdgeNormalAt(vertices, i);               
                normals.Add(normal);
            }
            
            return normals;
        }


        /// <summary>
        /// Destroys every active object tagged "Player", not only spheres from CreateDebugSpheres.
        /// Unity removes them at the end of the frame, so they can still be found until then.
        /// </summary>
        public static void CleanDebugSpheres()
        {
            var debugSpheres = GameObject.FindGameObjectsWithTag("Player");
            foreach (var debugSphere in debugSpheres)
            {
                UnityEngine.Object.Destroy(debugSphere);
            }
        }
        
        /// <summary>
        /// Places a shadowless sphere of uniform scale at vertex raised by height. Its name suffix
        /// is the current count of tagged objects, so names can repeat after CleanDebugSpheres.
        /// </summary>
        public static void CreateDebugSpheres(Vector3 vertex, float height, float scale, Color color)
        {
            var sScale = new Vector3(scale, scale, scale);
            //create ball for test
            var ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            ball.name = "sphere" + GameObject.FindGameObjectsWithTag("Player").Length;
            ball.tag = "Player";
            ball.transform.localScale = sScale;
            ball.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            ball.GetComponent<Renderer>().material.shader = Shader.Find("Diffuse");
            ball.GetComponent<Renderer>().material.color = color;
            ball.transform.position = vertex + new Vector3(0, height, 0);
        }

        /// <summary>
        /// Averages the unit vectors from the vertex to its previous neighbour and from its next
        /// neighbour to the vertex, with wrap-around, so both point against the vertex order. Only
        /// x and z are used. A neighbour coinciding with the vertex normalizes to zero and the
        /// other edge alone sets the direction; a single-vertex polygon gives zero.
        /// </summary>
        private static Vector3 GetEdgeDirectionAt(List<Vector3> polygon, int index)
        {
            var leftIndex = index - 1;
            var rightIndex = index + 1;
            
            if (leftIndex < 0)
            {
                leftIndex = polygon.Count - 1;
            }
            if (rightIndex > polygon.Count - 1)
            {
                rightIndex = 0;
            }

            float x1 = polygon[leftIndex].x - polygon[index].x;
            float y1 = polygon[leftIndex].z - polygon[index].z;

            float x2 = polygon[index].x - polygon[rightIndex].x;
            float y2 = polygon[index].z - polygon[rightIndex].z;

            var firstVec = new Vector3(x1, 0, y1);
            firstVec.Normalize();
            var secondVec = new Vector3(x2, 0, y2); ;
            secondVec.Normalize();

            var resultVector = (firstVec + secondVec) * 0.5f;
            resultVector.Normalize();
            
            return resultVector;
        }
        
        /// <summary>
        /// Draws each edge, including the closing one, as a ray from the scaled start vertex to the
        /// scaled next vertex, lifted by height and shown for time seconds.
        /// </summary>
        public static void DrawPolygon(List<IntPoint> polygon, int resolution, float height, Color color, float time = 10)
        {
            for (int i = 0; i < polygon.Count; i++)
            {
                int first = i;
                int second = i +1;
                if ((i +1) > polygon.Count-1)
                {
                    second = 0;
                }						
                var firstVec = new Vector3(polygon[first].X / ((float)resolution), 0, polygon[first].Y / ((float)resolution));
                var firstSecond = (polygon[second].X - polygon[first].X);
                var secondSecond = (polygon[second].Y - polygon[first].Y);
                var secVec = new Vector3(firstSecond/ ((float)resolution), 0, secondSecond / ((float)resolution));

                Debug.DrawRay(firstVec + new Vector3(0, height, 0), secVec, color, time);
            }            
        }
        
        /// <summary>
        /// Rays start at each vertex's own y plus height but have no y component, so every drawn
        /// edge stays level with its start vertex even when the next vertex sits higher or lower.
        /// </summary>
        public static void DrawPolygon(List<Vector3> polygon, float height, Color color, float time = 10)
        {
            for (int i = 0; i < polygon.Count; i++)
            {
                int first = i;
                int second = i +1;
                if ((i +1) > polygon.Count-1)
                {
                    second = 0;
                }						
                var firstSecond = (polygon[second].x - polygon[first].x);
                var secondSecond = (polygon[second].z - polygon[first].z);
                var secVec = new Vector3(firstSecond, 0, secondSecond);

                Debug.DrawRay(polygon[first] + new Vector3(0, height, 0), secVec, color, time);
            }          
        }
        
        public static void DrawPolygons(IEnumerable<List<Vector3>> polygons, float height, Color color, float time = 10)
        {	
            foreach (var polygon in polygons)
            {
                DrawPolygon(polygon, height, color, time);
            }
        }
        
        public static void DrawPolygons(IEnumerable<List<IntPoint>> polygons, int resolution, float height, Color color, float time = 10)
        {
            foreach (var polygon in polygons)
            {
                DrawPolygon(polygon, resolution, height, color, time);
            }
        }        
        
    }
}
