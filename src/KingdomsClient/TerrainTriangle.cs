/*
 * Builds and reshapes one subdivided triangular terrain patch, kept as parallel per-vertex lists
 * (positions, normals, three atlas-coordinate pairs, blend weights and colours) plus a triangle
 * index list for a mesh. The constructor lays out a triangular grid of rows centred on the origin,
 * scales it, and records each vertex's weight toward each of the three corners. The SetTexture
 * family then writes texture ids into those lists and recomputes a secondary blend alpha from the
 * corner values. Heights come from three level slots: DisplaceLevel fills them, MakeDisplacement
 * either flattens the patch or picks the corner the slope starts from, and UpdateShape rebuilds
 * positions and normals from that corner, the neighbour triangles and any position offset.
 * BuildIndices or BuildIndicesSafeThreading then produce the triangle list, with a three-index
 * form when IsFlat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// One terrain triangle that owns its vertex data; neighbouring triangles read its
	/// m_verticesCopy through NeighbourTriangles while UpdateShape computes their own shape.
	/// </summary>
	public class TerrainTriangle
	{
		public enum DisplacementType
		{
			Sine,
			Convex,
			Concave,
			Linear,
			Power
		}

		/// <summary>
		/// Three neighbour slots, read through GetLeftNeighbour and GetRightNeighbour. A slot may
		/// be null, and UpdateShape then falls back to fixed tangents.
		/// </summary>
		public readonly TerrainTriangle[] NeighbourTriangles = new TerrainTriangle[3];

		/// <summary>
		/// Output positions. UpdateShape rebuilds them from m_originalVertices plus m_position and
		/// m_positionOffset on each call, so edits made directly here do not survive the next call.
		/// </summary>
		public readonly List<Vector3> Vertices;

		/// <summary>
		/// Per-vertex normals. They point straight up after construction and after Flatten;
		/// UpdateShape tilts the interior rows along the slope.
		/// </summary>
		public readonly List<Vector3> Normals;

		/// <summary>
		/// Unit xz direction from the slope's start corner to each vertex, rewritten on every
		/// UpdateShape pass.
		/// </summary>
		private readonly List<Vector2> m_directions2D;

		/// <summary>
		/// Triangle index list filled by BuildIndices; each value already includes that call's
		/// offset.
		/// </summary>
		public readonly List<int> Indices;

		/// <summary>
		/// Three Vector2 lists pack one texture id and one sub-texture id per blend channel:
		/// channel 0 uses AtlasCoordinates1.x and AtlasCoordinates2.y, channel 1 uses
		/// AtlasCoordinates1.y and AtlasCoordinates3.x, and channel 2 uses AtlasCoordinates2.x and
		/// AtlasCoordinates3.y.
		/// </summary>
		public readonly List<Vector2> AtlasCoordinates1;

		public readonly List<Vector2> AtlasCoordinates2;

		public readonly List<Vector2> AtlasCoordinates3;

		/// <summary>
		/// Per-vertex weights. r, g and b are the helper's DistanceFromCorner for the three
		/// constructor edges divided by subdivisions - 1, and alpha is the secondary blend
		/// recomputed by the SetTexture family.
		/// </summary>
		public readonly List<Color> TextureBlending;

		/// <summary>
		/// Per-vertex colours. x, y and z start at 1 and every write in this class keeps them; w
		/// carries a secondary blend weight alongside TextureBlending's alpha.
		/// </summary>
		public readonly List<Vector4> Colors;

		/// <summary>
		/// World position added to the local layout when UpdateShape rebuilds vertices; Flatten
		/// does not add it.
		/// </summary>
		private readonly Vector3 m_position;

		/// <summary>
		/// Selects the row layout, the corner order and the triangle winding used throughout.
		/// </summary>
		private readonly bool m_inverted;

		/// <summary>
		/// Vertex count along one side, which is also the number of rows.
		/// </summary>
		private readonly int m_subdivisions;

		/// <summary>
		/// Distance from the first row to the origin along z, so the rows straddle the triangle's
		/// centre: the inradius for an inverted triangle, and height minus inradius otherwise.
		/// </summary>
		private readonly float m_halfSubdivisions;

		/// <summary>
		/// World height of one level step; every height is a level times this value.
		/// </summary>
		private readonly float m_verticalDisplacementScale;

		/// <summary>
		/// Shared mapping from a direction, row and column to a list index; row and corner lookups
		/// go through it.
		/// </summary>
		private readonly TerrainTriangleHelper m_triangleHelper;

		/// <summary>
		/// Three level slots indexed by direction modulo 3. DisplaceLevel fills them, and
		/// MakeDisplacement, UpdateShape and Flatten read them.
		/// </summary>
		private readonly int[] m_levels = new int[3];

		/// <summary>
		/// Extra translation applied in UpdateShape. A non-zero value also triggers the yaw
		/// rotation at the end of that method.
		/// </summary>
		private Vector3 m_positionOffset;

		/// <summary>
		/// Corner the slope starts from, chosen by MakeDisplacement from which pair of levels
		/// match; UpdateShape walks the rows outward from it.
		/// </summary>
		private HexagonalDirection m_triangleDirection;

		/// <summary>
		/// Horizontal tangents at the two sides of the slope. UpdateShape blends them across each
		/// row to tilt the normals.
		/// </summary>
		private Vector3 m_tangentLeft;

		private Vector3 m_tangentRight;

		/// <summary>
		/// Horizontal unit directions from a corner of this triangle toward the left and right
		/// neighbours; they are updated only when both neighbours exist.
		/// </summary>
		private Vector3 m_directionLeft;

		private Vector3 m_directionRight;

		/// <summary>
		/// Working positions. UpdateShape resets them from m_originalVertices, and both this
		/// triangle and its neighbours read them to get positions before the arc pull and the yaw,
		/// while Vertices holds the final ones.
		/// </summary>
		private readonly List<Vector3> m_verticesCopy;

		/// <summary>
		/// Scaled local grid from the constructor. No method shown changes it afterwards, so
		/// UpdateShape always rebuilds from it.
		/// </summary>
		private readonly List<Vector3> m_originalVertices;

		/// <summary>
		/// True after construction and whenever MakeDisplacement finds all three levels equal; it
		/// switches GetIndex and the index builders to the three-vertex form.
		/// </summary>
		public bool IsFlat { get; private set; }

		/// <summary>
		/// Offset most recently passed to BuildIndices.
		/// </summary>
		public int IndicesOffset { get; private set; }

		/// <summary>
		/// subdivisions is the vertex count per side; several steps divide by subdivisions - 1, so
		/// a value of 1 gives non-finite blend weights. inverted puts the widest row first.
		/// terrainEdgeX, Y and Z are passed to the helper's DistanceFromCorner to fill the r, g and
		/// b weights.
		/// </summary>
		public TerrainTriangle(int subdivisions, bool inverted, HexagonalDirection terrainEdgeX, HexagonalDirection terrainEdgeY, HexagonalDirection terrainEdgeZ, float verticalDisplacementScale, TerrainTriangleHelper triangleHelper, Vector2 displacementNormal, float scale, Vector3 position)
		{
			// Sqr3Over6 is 1/(2*sqrt(3)) and Sin60 is sqrt(3)/2, giving the inradius and height
			// of an equilateral triangle with side subdivisions - 1 in unit steps.
			float inradius = (subdivisions - 1f) * TerrainUtilities.Sqr3Over6;
			float height = (subdivisions - 1f) * TerrainUtilities.Sin60;
			// Triangular number of vertices: for subdivisions = 4, 16 / 2 + 4 / 2 = 10 = 1 + 2 + 3
			// + 4.
			int vertexCount = Mathf.CeilToInt((subdivisions * subdivisions) / 2f + subdivisions / 2f);
			// With z = row * Sin60 minus this value, a non-inverted triangle runs from -(height -
			// inradius) at its one-vertex first row to +inradius at its widest row, which puts its
			// centroid at the origin; an inverted triangle mirrors this.
			m_halfSubdivisions = (inverted ? inradius : (height - inradius));
			m_position = position;
			m_triangleHelper = triangleHelper;
			m_inverted = inverted;
			m_subdivisions = subdivisions;
			m_verticalDisplacementScale = verticalDisplacementScale;
			m_originalVertices = new List<Vector3>(vertexCount);
			m_verticesCopy = new List<Vector3>(vertexCount);
			Vertices = new List<Vector3>(vertexCount);
			Normals = new List<Vector3>(vertexCount);
			m_directions2D = new List<Vector2>(vertexCount);
			Indices = new List<int>(vertexCount);
			AtlasCoordinates1 = new List<Vector2>(vertexCount);
			AtlasCoordinates2 = new List<Vector2>(vertexCount);
			AtlasCoordinates3 = new List<Vector2>(vertexCount);
			TextureBlending = new List<Color>(vertexCount);
			Colors = new List<Vector4>(vertexCount);
			IsFlat = true;
			// Colors reaches its final length here because AddPoint does not append to it.
			for (int i = 0; i < vertexCount; i++)
			{
				Colors.Add(new Vector4(1f, 1f, 1f, 0f));
			}
			// Non-inverted layout: row j holds j + 1 vertices, so index 0 is the lone first-row
			// vertex and the last row holds subdivisions vertices.
			if (!m_inverted)
			{
				int columnMax = 1;
				for (int j = 0; j < subdivisions; j++)
				{
					for (int k = 0; k < columnMax; k++)
					{
						AddPoint(k, j, columnMax, terrainEdgeX, terrainEdgeY, terrainEdgeZ);
					}
					columnMax++;
				}
			}
			else
			{
				// Inverted layout: row l holds subdivisions - l vertices, so the first row is the
				// widest and the last row holds one vertex; columnMax tracks the same count so
				// each row is centred.
				int columnMax = subdivisions;
				for (int l = 0; l < subdivisions; l++)
				{
					for (int m = 0; m < m_subdivisions - l; m++)
					{
						AddPoint(m, l, columnMax, terrainEdgeX, terrainEdgeY, terrainEdgeZ);
					}
					columnMax--;
				}
			}
			// AddPoint works in unit steps. All three position lists are scaled together so they
			// stay equal; for example, scale 2 turns a column spacing of 1 into 2.
			for (int n = 0; n < Vertices.Count; n++)
			{
				Vertices[n] *= scale;
				m_verticesCopy[n] *= scale;
				m_originalVertices[n] *= scale;
			}
		}

		/// <summary>
		/// Only stores the offset; positions change from the next UpdateShape call onward.
		/// </summary>
		public void SetPositionOffset(Vector3 offset)
		{
			m_positionOffset = offset;
		}

		/// <summary>
		/// For the (0,0) corner of terrainEdge, writes textureType and subTextureType into that
		/// corner's channel slots on every vertex of the rows the helper reports. It then
		/// recomputes alpha and Colors.w from the other two corners only.
		/// </summary>
		public void SetTexture(HexagonalDirection terrainEdge, TextureType textureType, TextureType subTextureType)
		{
			// The three corners as seen from terrainEdge: the row-0 vertex and both ends of the
			// last row.
			int index = m_triangleHelper.GetIndex(terrainEdge, 0, 0);
			int index2 = m_triangleHelper.GetIndex(terrainEdge, m_subdivisions - 1, 0);
			int index3 = m_triangleHelper.GetIndex(terrainEdge, m_subdivisions - 1, m_subdivisions - 1);
			Color color = TextureBlending[index];
			Color color2 = TextureBlending[index2];
			Color color3 = TextureBlending[index3];
			// Corner alpha and w values are read before the loop, because the loop overwrites the
			// corners' own entries.
			float a = TextureBlending[index2].a;
			float a2 = TextureBlending[index3].a;
			float w = Colors[index2].w;
			float w2 = Colors[index3].w;
			// A corner's channel is the first of r, g and b that is positive at that corner; if
			// none is positive, channel 0 is used.
			int channel = 0;
			if (color.r > 0f)
			{
				channel = 0;
			}
			else if (color.g > 0f)
			{
				channel = 1;
			}
			else if (color.b > 0f)
			{
				channel = 2;
			}
			int channel2 = 0;
			if (color2.r > 0f)
			{
				channel2 = 0;
			}
			else if (color2.g > 0f)
			{
				channel2 = 1;
			}
			else if (color2.b > 0f)
			{
				channel2 = 2;
			}
			int channel3 = 0;
			if (color3.r > 0f)
			{
				channel3 = 0;
			}
			else if (color3.g > 0f)
			{
				channel3 = 1;
			}
			else if (color3.b > 0f)
			{
				channel3 = 2;
			}
			for (int i = 0; i < m_subdivisions; i++)
			{
				for (int j = 0; j < m_triangleHelper.CountItemsInRow(terrainEdge, i); j++)
				{
					int vertexIndex = m_triangleHelper.GetIndex(terrainEdge, i, j);
					// Each channel writes to the slots listed at AtlasCoordinates1; the other
					// component of each Vector2 is carried over unchanged.
					switch (channel)
					{
					case 0:
						AtlasCoordinates1[vertexIndex] = new Vector2((float)textureType, AtlasCoordinates1[vertexIndex].y);
						AtlasCoordinates2[vertexIndex] = new Vector2(AtlasCoordinates2[vertexIndex].x, (float)subTextureType);
						break;
					case 1:
						AtlasCoordinates1[vertexIndex] = new Vector2(AtlasCoordinates1[vertexIndex].x, (float)textureType);
						AtlasCoordinates3[vertexIndex] = new Vector2((float)subTextureType, AtlasCoordinates3[vertexIndex].y);
						break;
					case 2:
						AtlasCoordinates2[vertexIndex] = new Vector2((float)textureType, AtlasCoordinates2[vertexIndex].y);
						AtlasCoordinates3[vertexIndex] = new Vector2(AtlasCoordinates3[vertexIndex].x, (float)subTextureType);
						break;
					}
					// The new alpha sums, over the two other corners, that corner's alpha times
					// this vertex's weight in that corner's channel; the (0,0) corner adds
					// nothing. Example: weights 0.25 and 0.5 with corner alphas 1 and 0 give 0.25.
					// w is blended the same way from the corners' Colors.w.
					float alphaFromColor2 = 0f;
					float wFromColor2 = 0f;
					switch (channel2)
					{
					case 0:
						alphaFromColor2 = a * TextureBlending[vertexIndex].r;
						wFromColor2 = w * TextureBlending[vertexIndex].r;
						break;
					case 1:
						alphaFromColor2 = a * TextureBlending[vertexIndex].g;
						wFromColor2 = w * TextureBlending[vertexIndex].g;
						break;
					case 2:
						alphaFromColor2 = a * TextureBlending[vertexIndex].b;
						wFromColor2 = w * TextureBlending[vertexIndex].b;
						break;
					}
					float alphaFromColor3 = 0f;
					float wFromColor3 = 0f;
					switch (channel3)
					{
					case 0:
						alphaFromColor3 = a2 * TextureBlending[vertexIndex].r;
						wFromColor3 = w2 * TextureBlending[vertexIndex].r;
						break;
					case 1:
						alphaFromColor3 = a2 * TextureBlending[vertexIndex].g;
						wFromColor3 = w2 * TextureBlending[vertexIndex].g;
						break;
					case 2:
						alphaFromColor3 = a2 * TextureBlending[vertexIndex].b;
						wFromColor3 = w2 * TextureBlending[vertexIndex].b;
						break;
					}
					float newAlpha = alphaFromColor2 + alphaFromColor3;
					float newW = wFromColor2 + wFromColor3;
					TextureBlending[vertexIndex] = new Color(TextureBlending[vertexIndex].r, TextureBlending[vertexIndex].g, TextureBlending[vertexIndex].b, newAlpha);
					Colors[vertexIndex] = new Vector4(Colors[vertexIndex].x, Colors[vertexIndex].y, Colors[vertexIndex].z, newW);
				}
			}
		}

		/// <summary>
		/// Works like SetTexture but leaves the atlas coordinates alone and gives the (0,0) corner
		/// a full share. Its channel weight is added straight to alpha and, multiplied by
		/// blendWeight, to w, while the other two corners contribute as in SetTexture.
		/// </summary>
		public void SetSecondaryTexture(HexagonalDirection terrainEdge, float blendWeight)
		{
			int index = m_triangleHelper.GetIndex(terrainEdge, 0, 0);
			int index2 = m_triangleHelper.GetIndex(terrainEdge, m_subdivisions - 1, 0);
			int index3 = m_triangleHelper.GetIndex(terrainEdge, m_subdivisions - 1, m_subdivisions - 1);
			Color color = TextureBlending[index];
			Color color2 = TextureBlending[index2];
			Color color3 = TextureBlending[index3];
			float a = TextureBlending[index2].a;
			float a2 = TextureBlending[index3].a;
			float w = Colors[index2].w;
			float w2 = Colors[index3].w;
			int channel = 0;
			if (color.r > 0f)
			{
				channel = 0;
			}
			else if (color.g > 0f)
			{
				channel = 1;
			}
			else if (color.b > 0f)
			{
				channel = 2;
			}
			int channel2 = 0;
			if (color2.r > 0f)
			{
				channel2 = 0;
			}
			else if (color2.g > 0f)
			{
				channel2 = 1;
			}
			else if (color2.b > 0f)
			{
				channel2 = 2;
			}
			int channel3 = 0;
			if (color3.r > 0f)
			{
				channel3 = 0;
			}
			else if (color3.g > 0f)
			{
				channel3 = 1;
			}
			else if (color3.b > 0f)
			{
				channel3 = 2;
			}
			for (int i = 0; i < m_subdivisions; i++)
			{
				for (int j = 0; j < m_triangleHelper.CountItemsInRow(terrainEdge, i); j++)
				{
					int vertexIndex = m_triangleHelper.GetIndex(terrainEdge, i, j);
					// For a vertex with weight 0.5 in this corner's channel and blendWeight 0.8,
					// this adds 0.5 to alpha and 0.4 to w.
					float alphaFromColor = 0f;
					float wFromColor = 0f;
					switch (channel)
					{
					case 0:
						alphaFromColor = TextureBlending[vertexIndex].r;
						wFromColor = blendWeight * TextureBlending[vertexIndex].r;
						break;
					case 1:
						alphaFromColor = TextureBlending[vertexIndex].g;
						wFromColor = blendWeight * TextureBlending[vertexIndex].g;
						break;
					case 2:
						alphaFromColor = TextureBlending[vertexIndex].b;
						wFromColor = blendWeight * TextureBlending[vertexIndex].b;
						break;
					}
					float alphaFromColor2 = 0f;
					float wFromColor2 = 0f;
					switch (channel2)
					{
					case 0:
						alphaFromColor2 = a * TextureBlending[vertexIndex].r;
						wFromColor2 = w * TextureBlending[vertexIndex].r;
						break;
					case 1:
						alphaFromColor2 = a * TextureBlending[vertexIndex].g;
						wFromColor2 = w * TextureBlending[vertexIndex].g;
						break;
					case 2:
						alphaFromColor2 = a * TextureBlending[vertexIndex].b;
						wFromColor2 = w * TextureBlending[vertexIndex].b;
						break;
					}
					float alphaFromColor3 = 0f;
					float wFromColor3 = 0f;
					switch (channel3)
					{
					case 0:
						alphaFromColor3 = a2 * TextureBlending[vertexIndex].r;
						wFromColor3 = w2 * TextureBlending[vertexIndex].r;
						break;
					case 1:
						alphaFromColor3 = a2 * TextureBlending[vertexIndex].g;
						wFromColor3 = w2 * TextureBlending[vertexIndex].g;
						break;
					case 2:
						alphaFromColor3 = a2 * TextureBlending[vertexIndex].b;
						wFromColor3 = w2 * TextureBlending[vertexIndex].b;
						break;
					}
					float newAlpha = alphaFromColor + alphaFromColor2 + alphaFromColor3;
					float newW = wFromColor + wFromColor2 + wFromColor3;
					TextureBlending[vertexIndex] = new Color(TextureBlending[vertexIndex].r, TextureBlending[vertexIndex].g, TextureBlending[vertexIndex].b, newAlpha);
					Colors[vertexIndex] = new Vector4(Colors[vertexIndex].x, Colors[vertexIndex].y, Colors[vertexIndex].z, newW);
				}
			}
		}

		/// <summary>
		/// Removes the (0,0) corner's share of alpha and w for terrainEdge by rebuilding both from
		/// the other two corners alone, leaving the atlas coordinates untouched; it is SetTexture's
		/// blend step on its own.
		/// </summary>
		public void CleanSecondaryTexture(HexagonalDirection terrainEdge)
		{
			int index = m_triangleHelper.GetIndex(terrainEdge, m_subdivisions - 1, 0);
			int index2 = m_triangleHelper.GetIndex(terrainEdge, m_subdivisions - 1, m_subdivisions - 1);
			Color color = TextureBlending[index];
			Color color2 = TextureBlending[index2];
			float a = TextureBlending[index].a;
			float a2 = TextureBlending[index2].a;
			float w = Colors[index].w;
			float w2 = Colors[index2].w;
			int channel = 0;
			if (color.r > 0f)
			{
				channel = 0;
			}
			else if (color.g > 0f)
			{
				channel = 1;
			}
			else if (color.b > 0f)
			{
				channel = 2;
			}
			int channel2 = 0;
			if (color2.r > 0f)
			{
				channel2 = 0;
			}
			else if (color2.g > 0f)
			{
				channel2 = 1;
			}
			else if (color2.b > 0f)
			{
				channel2 = 2;
			}
			for (int i = 0; i < m_subdivisions; i++)
			{
				for (int j = 0; j < m_triangleHelper.CountItemsInRow(terrainEdge, i); j++)
				{
					int vertexIndex = m_triangleHelper.GetIndex(terrainEdge, i, j);
					float alphaFromColor = 0f;
					float wFromColor = 0f;
					switch (channel)
					{
					case 0:
						alphaFromColor = a * TextureBlending[vertexIndex].r;
						wFromColor = w * TextureBlending[vertexIndex].r;
						break;
					case 1:
						alphaFromColor = a * TextureBlending[vertexIndex].g;
						wFromColor = w * TextureBlending[vertexIndex].g;
						break;
					case 2:
						alphaFromColor = a * TextureBlending[vertexIndex].b;
						wFromColor = w * TextureBlending[vertexIndex].b;
						break;
					}
					float alphaFromColor2 = 0f;
					float wFromColor2 = 0f;
					switch (channel2)
					{
					case 0:
						alphaFromColor2 = a2 * TextureBlending[vertexIndex].r;
						wFromColor2 = w2 * TextureBlending[vertexIndex].r;
						break;
					case 1:
						alphaFromColor2 = a2 * TextureBlending[vertexIndex].g;
						wFromColor2 = w2 * TextureBlending[vertexIndex].g;
						break;
					case 2:
						alphaFromColor2 = a2 * TextureBlending[vertexIndex].b;
						wFromColor2 = w2 * TextureBlending[vertexIndex].b;
						break;
					}
					// Example: far-corner alphas of 1 and 1 with vertex weights 0.2 and 0.3 give
					// an alpha of 0.5.
					float newAlpha = alphaFromColor + alphaFromColor2;
					float newW = wFromColor + wFromColor2;
					TextureBlending[vertexIndex] = new Color(TextureBlending[vertexIndex].r, TextureBlending[vertexIndex].g, TextureBlending[vertexIndex].b, newAlpha);
					Colors[vertexIndex] = new Vector4(Colors[vertexIndex].x, Colors[vertexIndex].y, Colors[vertexIndex].z, newW);
				}
			}
		}

		/// <summary>
		/// Stores the level in slot (int)terrainEdge % 3, so two directions whose values differ by
		/// 3 write the same slot. The shape changes only after MakeDisplacement and UpdateShape
		/// run.
		/// </summary>
		public void DisplaceLevel(HexagonalDirection terrainEdge, int level)
		{
			m_levels[(int)terrainEdge % 3] = level;
		}

		/// <summary>
		/// Decides the shape from the three levels. Equal levels flatten the vertices at once;
		/// otherwise the matching pair selects m_triangleDirection for UpdateShape.
		/// </summary>
		public void MakeDisplacement(DisplacementType displacementType)
		{
			// IsFlat is reset first so that a triangle which was flat can become sloped.
			IsFlat = false;
			if (m_levels[0] == m_levels[1] && m_levels[1] == m_levels[2])
			{
				IsFlat = true;
				Flatten();
				return;
			}
			// Each equal pair selects one corner, and inverted triangles use the opposite-facing
			// direction. If all three levels differ, no branch runs and m_triangleDirection keeps
			// its previous value.
			if (m_levels[0] == m_levels[1])
			{
				m_triangleDirection = (m_inverted ? HexagonalDirection.NorthWest : HexagonalDirection.SouthEast);
			}
			else if (m_levels[0] == m_levels[2])
			{
				m_triangleDirection = (m_inverted ? HexagonalDirection.NorthEast : HexagonalDirection.SouthWest);
			}
			else if (m_levels[1] == m_levels[2])
			{
				m_triangleDirection = (m_inverted ? HexagonalDirection.South : HexagonalDirection.North);
			}
		}

		/// <summary>
		/// Looks up the corner through the helper directly, so it uses the full-grid index even
		/// when IsFlat.
		/// </summary>
		public Vector3 GetCornerPosition(HexagonalDirection terrainEdge)
		{
			return Vertices[m_triangleHelper.GetIndex(terrainEdge, 0, 0)];
		}

		/// <summary>
		/// Returns the three corner positions in a fixed order: north-west, north-east, south for
		/// inverted triangles, and north, south-west, south-east otherwise. The other GetExternal
		/// methods use the same order, so their results line up item by item.
		/// </summary>
		public IEnumerable<Vector3> GetExternalVertices()
		{
			List<Vector3> corners = new List<Vector3>();
			if (m_inverted)
			{
				corners.Add(Vertices[m_triangleHelper.GetIndex(HexagonalDirection.NorthWest, 0, 0)]);
				corners.Add(Vertices[m_triangleHelper.GetIndex(HexagonalDirection.NorthEast, 0, 0)]);
				corners.Add(Vertices[m_triangleHelper.GetIndex(HexagonalDirection.South, 0, 0)]);
				return corners;
			}
			corners.Add(Vertices[m_triangleHelper.GetIndex(HexagonalDirection.North, 0, 0)]);
			corners.Add(Vertices[m_triangleHelper.GetIndex(HexagonalDirection.SouthWest, 0, 0)]);
			corners.Add(Vertices[m_triangleHelper.GetIndex(HexagonalDirection.SouthEast, 0, 0)]);
			return corners;
		}

		/// <summary>
		/// Corner normals, in the same order as GetExternalVertices.
		/// </summary>
		public IEnumerable<Vector3> GetExternalNormals()
		{
			List<Vector3> corners = new List<Vector3>();
			if (m_inverted)
			{
				corners.Add(Normals[m_triangleHelper.GetIndex(HexagonalDirection.NorthWest, 0, 0)]);
				corners.Add(Normals[m_triangleHelper.GetIndex(HexagonalDirection.NorthEast, 0, 0)]);
				corners.Add(Normals[m_triangleHelper.GetIndex(HexagonalDirection.South, 0, 0)]);
				return corners;
			}
			corners.Add(Normals[m_triangleHelper.GetIndex(HexagonalDirection.North, 0, 0)]);
			corners.Add(Normals[m_triangleHelper.GetIndex(HexagonalDirection.SouthWest, 0, 0)]);
			corners.Add(Normals[m_triangleHelper.GetIndex(HexagonalDirection.SouthEast, 0, 0)]);
			return corners;
		}

		/// <summary>
		/// Corner values of AtlasCoordinates1; the methods for lists 2 and 3 and for
		/// TextureBlending and Colors follow the same corner order.
		/// </summary>
		public IEnumerable<Vector2> GetExternalAtlasCoordinates1()
		{
			List<Vector2> corners = new List<Vector2>();
			if (m_inverted)
			{
				corners.Add(AtlasCoordinates1[m_triangleHelper.GetIndex(HexagonalDirection.NorthWest, 0, 0)]);
				corners.Add(AtlasCoordinates1[m_triangleHelper.GetIndex(HexagonalDirection.NorthEast, 0, 0)]);
				corners.Add(AtlasCoordinates1[m_triangleHelper.GetIndex(HexagonalDirection.South, 0, 0)]);
				return corners;
			}
			corners.Add(AtlasCoordinates1[m_triangleHelper.GetIndex(HexagonalDirection.North, 0, 0)]);
			corners.Add(AtlasCoordinates1[m_triangleHelper.GetIndex(HexagonalDirection.SouthWest, 0, 0)]);
			corners.Add(AtlasCoordinates1[m_triangleHelper.GetIndex(HexagonalDirection.SouthEast, 0, 0)]);
			return corners;
		}

		public IEnumerable<Vector2> GetExternalAtlasCoordinates2()
		{
			List<Vector2> corners = new List<Vector2>();
			if (m_inverted)
			{
				corners.Add(AtlasCoordinates2[m_triangleHelper.GetIndex(HexagonalDirection.NorthWest, 0, 0)]);
				corners.Add(AtlasCoordinates2[m_triangleHelper.GetIndex(HexagonalDirection.NorthEast, 0, 0)]);
				corners.Add(AtlasCoordinates2[m_triangleHelper.GetIndex(HexagonalDirection.South, 0, 0)]);
				return corners;
			}
			corners.Add(AtlasCoordinates2[m_triangleHelper.GetIndex(HexagonalDirection.North, 0, 0)]);
			corners.Add(AtlasCoordinates2[m_triangleHelper.GetIndex(HexagonalDirection.SouthWest, 0, 0)]);
			corners.Add(AtlasCoordinates2[m_triangleHelper.GetIndex(HexagonalDirection.SouthEast, 0, 0)]);
			return corners;
		}

		public IEnumerable<Vector2> GetExternalAtlasCoordinates3()
		{
			List<Vector2> corners = new List<Vector2>();
			if (m_inverted)
			{
				corners.Add(AtlasCoordinates3[m_triangleHelper.GetIndex(HexagonalDirection.NorthWest, 0, 0)]);
				corners.Add(AtlasCoordinates3[m_triangleHelper.GetIndex(HexagonalDirection.NorthEast, 0, 0)]);
				corners.Add(AtlasCoordinates3[m_triangleHelper.GetIndex(HexagonalDirection.South, 0, 0)]);
				return corners;
			}
			corners.Add(AtlasCoordinates3[m_triangleHelper.GetIndex(HexagonalDirection.North, 0, 0)]);
			corners.Add(AtlasCoordinates3[m_triangleHelper.GetIndex(HexagonalDirection.SouthWest, 0, 0)]);
			corners.Add(AtlasCoordinates3[m_triangleHelper.GetIndex(HexagonalDirection.SouthEast, 0, 0)]);
			return corners;
		}

		public IEnumerable<Color> GetExternalTextureBlending()
		{
			List<Color> corners = new List<Color>();
			if (m_inverted)
			{
				corners.Add(TextureBlending[m_triangleHelper.GetIndex(HexagonalDirection.NorthWest, 0, 0)]);
				corners.Add(TextureBlending[m_triangleHelper.GetIndex(HexagonalDirection.NorthEast, 0, 0)]);
				corners.Add(TextureBlending[m_triangleHelper.GetIndex(HexagonalDirection.South, 0, 0)]);
				return corners;
			}
			corners.Add(TextureBlending[m_triangleHelper.GetIndex(HexagonalDirection.North, 0, 0)]);
			corners.Add(TextureBlending[m_triangleHelper.GetIndex(HexagonalDirection.SouthWest, 0, 0)]);
			corners.Add(TextureBlending[m_triangleHelper.GetIndex(HexagonalDirection.SouthEast, 0, 0)]);
			return corners;
		}

		public IEnumerable<Vector4> GetExternalColors()
		{
			List<Vector4> corners = new List<Vector4>();
			if (m_inverted)
			{
				corners.Add(Colors[m_triangleHelper.GetIndex(HexagonalDirection.NorthWest, 0, 0)]);
				corners.Add(Colors[m_triangleHelper.GetIndex(HexagonalDirection.NorthEast, 0, 0)]);
				corners.Add(Colors[m_triangleHelper.GetIndex(HexagonalDirection.South, 0, 0)]);
				return corners;
			}
			corners.Add(Colors[m_triangleHelper.GetIndex(HexagonalDirection.North, 0, 0)]);
			corners.Add(Colors[m_triangleHelper.GetIndex(HexagonalDirection.SouthWest, 0, 0)]);
			corners.Add(Colors[m_triangleHelper.GetIndex(HexagonalDirection.SouthEast, 0, 0)]);
			return corners;
		}

		/// <summary>
		/// Produces the same triangles as BuildIndices but returns them in a new list without
		/// touching Indices or IndicesOffset, so each call gets its own result.
		/// </summary>
		public List<int> BuildIndicesSafeThreading(int offset)
		{
			List<int> indices = new List<int>();
			indices.Clear();
			if (!m_inverted)
			{
				// A flat triangle emits a single triangle over local indices 0, 1 and 2 plus
				// offset, matching the three-slot mapping GetIndex uses when IsFlat; the winding
				// differs between inverted and non-inverted triangles.
				if (IsFlat)
				{
					indices.Add(0 + offset);
					indices.Add(2 + offset);
					indices.Add(1 + offset);
					return indices;
				}
				// Each row is paired with the next, one-vertex-wider row. Every vertex j gives the
				// triangle with (i+1, j) and (i+1, j+1), and every gap between j and j+1 adds a
				// second triangle. Rows of 1, 2 and 3 vertices give 1 + 3 = 4 triangles, which is
				// (subdivisions - 1) squared.
				for (int i = 0; i < m_subdivisions - 1; i++)
				{
					int itemsInRow = m_triangleHelper.CountItemsInRow(HexagonalDirection.North, i);
					for (int j = 0; j < itemsInRow; j++)
					{
						indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i, j) + offset);
						indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i + 1, j) + offset);
						indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i + 1, j + 1) + offset);
						if (j + 1 < itemsInRow)
						{
							indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i, j + 1) + offset);
							indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i, j) + offset);
							indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i + 1, j + 1) + offset);
						}
					}
				}
			}
			else
			{
				if (IsFlat)
				{
					indices.Add(0 + offset);
					indices.Add(1 + offset);
					indices.Add(2 + offset);
					return indices;
				}
				// Inverted rows shrink by one. Each pair of neighbouring vertices l and l+1 gives
				// a triangle with (k+1, l), and each gap inside the next row adds one more. Rows
				// of 3, 2 and 1 vertices give 3 + 1 = 4 triangles.
				for (int k = 0; k < m_subdivisions - 1; k++)
				{
					int itemsInRow = m_triangleHelper.CountItemsInRow(HexagonalDirection.North, k);
					for (int l = 0; l < itemsInRow - 1; l++)
					{
						indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k, l + 1) + offset);
						indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k, l) + offset);
						indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k + 1, l) + offset);
						if (l + 2 < itemsInRow)
						{
							indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k, l + 1) + offset);
							indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k + 1, l) + offset);
							indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k + 1, l + 1) + offset);
						}
					}
				}
			}
			return indices;
		}

		/// <summary>
		/// Clears and refills Indices with the triangles described in BuildIndicesSafeThreading,
		/// and records the offset.
		/// </summary>
		public void BuildIndices(int offset)
		{
			IndicesOffset = offset;
			Indices.Clear();
			if (!m_inverted)
			{
				if (IsFlat)
				{
					Indices.Add(0 + offset);
					Indices.Add(2 + offset);
					Indices.Add(1 + offset);
					return;
				}
				for (int i = 0; i < m_subdivisions - 1; i++)
				{
					int itemsInRow = m_triangleHelper.CountItemsInRow(HexagonalDirection.North, i);
					for (int j = 0; j < itemsInRow; j++)
					{
						Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i, j) + offset);
						Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i + 1, j) + offset);
						Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i + 1, j + 1) + offset);
						if (j + 1 < itemsInRow)
						{
							Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i, j + 1) + offset);
							Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i, j) + offset);
							Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, i + 1, j + 1) + offset);
						}
					}
				}
			}
			else
			{
				if (IsFlat)
				{
					Indices.Add(0 + offset);
					Indices.Add(1 + offset);
					Indices.Add(2 + offset);
					return;
				}
				for (int k = 0; k < m_subdivisions - 1; k++)
				{
					int itemsInRow = m_triangleHelper.CountItemsInRow(HexagonalDirection.North, k);
					for (int l = 0; l < itemsInRow - 1; l++)
					{
						Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k, l + 1) + offset);
						Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k, l) + offset);
						Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k + 1, l) + offset);
						if (l + 2 < itemsInRow)
						{
							Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k, l + 1) + offset);
							Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k + 1, l) + offset);
							Indices.Add(m_triangleHelper.GetIndex(HexagonalDirection.North, k + 1, l + 1) + offset);
						}
					}
				}
			}
		}

		/// <summary>
		/// When IsFlat, maps each of the six directions to one of the slots 0 to 2 of the
		/// three-vertex form and ignores row and column. Otherwise, and for any value outside the
		/// six listed, it defers to the helper.
		/// </summary>
		public int GetIndex(HexagonalDirection direction, int row, int column)
		{
			if (IsFlat)
			{
				switch (direction)
				{
				case HexagonalDirection.North:
					return m_inverted ? 2 : 0;
				case HexagonalDirection.NorthEast:
					return 1;
				case HexagonalDirection.NorthWest:
					return m_inverted ? 0 : 2;
				case HexagonalDirection.South:
					return m_inverted ? 2 : 0;
				case HexagonalDirection.SouthWest:
					return m_inverted ? 0 : 1;
				case HexagonalDirection.SouthEast:
					return m_inverted ? 1 : 2;
				}
			}
			return m_triangleHelper.GetIndex(direction, row, column);
		}

		/// <summary>
		/// Rebuilds positions and normals for a sloped triangle. It first derives the left and
		/// right tangents from the matching pair of levels and the neighbour positions. It then
		/// lays each row at a height along TerrainMasterGrid.CurveSteps, tilts the interior
		/// normals, and pulls interior vertices toward an arc when the neighbour directions turn
		/// one way. Finally it yaws the patch about the start corner if a position offset is set.
		/// It reads m_triangleDirection, so MakeDisplacement must have run for the current levels.
		/// </summary>
		public void UpdateShape()
		{
			// Slots 0 and 1 match here; equalPairHigher decides which side's perpendicular is
			// negated.
			if (m_levels[0] == m_levels[1])
			{
				bool equalPairHigher = m_levels[0] > m_levels[2];
				if (m_inverted)
				{
					TerrainTriangle leftNeighbour = GetLeftNeighbour(HexagonalDirection.NorthWest);
					TerrainTriangle rightNeighbour = GetRightNeighbour(HexagonalDirection.NorthWest);
					// The directions run from a corner of this triangle to a corner of each
					// neighbour in m_verticesCopy, are flattened to the xz plane and then
					// normalised. Their perpendiculars (the cross product with up) become the
					// tangents.
					if (leftNeighbour != null && rightNeighbour != null)
					{
						m_directionLeft = leftNeighbour.m_verticesCopy[0] - m_verticesCopy[GetLastIndexOfRow(HexagonalDirection.North, 0)];
						m_directionLeft.y = 0f;
						m_directionLeft = Vector3.Normalize(m_directionLeft);
						Vector3 leftPerpendicular = Vector3.Cross(m_directionLeft, Vector3.up);
						m_directionRight = rightNeighbour.m_verticesCopy[rightNeighbour.GetIndex(HexagonalDirection.South, 0, 0)] - m_verticesCopy[0];
						m_directionRight.y = 0f;
						m_directionRight = Vector3.Normalize(m_directionRight);
						Vector3 rightPerpendicular = Vector3.Cross(m_directionRight, Vector3.up);
						if (equalPairHigher)
						{
							m_tangentLeft = rightPerpendicular;
							m_tangentRight = -leftPerpendicular;
						}
						else
						{
							m_tangentLeft = -rightPerpendicular;
							m_tangentRight = leftPerpendicular;
						}
					}
					else if (equalPairHigher)
					{
						// Without both neighbours, fixed tangents from TerrainUtilities are used
						// and m_directionLeft and m_directionRight keep their last values. On a
						// first call they are zero, their cross product has y = 0, and the arc
						// pull below is skipped.
						m_tangentLeft = TerrainUtilities.TangentEast;
						m_tangentRight = TerrainUtilities.TangentSouthEast;
					}
					else
					{
						m_tangentLeft = TerrainUtilities.TangentWest;
						m_tangentRight = TerrainUtilities.TangentNorthWest;
					}
				}
				else
				{
					TerrainTriangle leftNeighbour = GetLeftNeighbour(HexagonalDirection.SouthEast);
					TerrainTriangle rightNeighbour = GetRightNeighbour(HexagonalDirection.SouthEast);
					if (leftNeighbour != null && rightNeighbour != null)
					{
						m_directionLeft = leftNeighbour.m_verticesCopy[leftNeighbour.GetLastIndexOfRow(HexagonalDirection.North, 0)] - m_verticesCopy[0];
						m_directionLeft.y = 0f;
						m_directionLeft = Vector3.Normalize(m_directionLeft);
						Vector3 leftPerpendicular = Vector3.Cross(m_directionLeft, Vector3.up);
						m_directionRight = rightNeighbour.m_verticesCopy[0] - m_verticesCopy[GetIndex(HexagonalDirection.South, 0, 0)];
						m_directionRight.y = 0f;
						m_directionRight = Vector3.Normalize(m_directionRight);
						Vector3 rightPerpendicular = Vector3.Cross(m_directionRight, Vector3.up);
						if (equalPairHigher)
						{
							m_tangentLeft = -leftPerpendicular;
							m_tangentRight = rightPerpendicular;
						}
						else
						{
							m_tangentLeft = leftPerpendicular;
							m_tangentRight = -rightPerpendicular;
						}
					}
					else if (equalPairHigher)
					{
						m_tangentLeft = TerrainUtilities.TangentNorthWest;
						m_tangentRight = TerrainUtilities.TangentWest;
					}
					else
					{
						m_tangentLeft = TerrainUtilities.TangentSouthEast;
						m_tangentRight = TerrainUtilities.TangentEast;
					}
				}
			}
			else if (m_levels[0] == m_levels[2])
			{
				// Same pattern for the pair in slots 0 and 2, with slot 1 compared against it.
				bool equalPairHigher = m_levels[0] > m_levels[1];
				if (m_inverted)
				{
					TerrainTriangle leftNeighbour = GetLeftNeighbour(HexagonalDirection.NorthEast);
					TerrainTriangle rightNeighbour = GetRightNeighbour(HexagonalDirection.NorthEast);
					if (leftNeighbour != null && rightNeighbour != null)
					{
						m_directionLeft = leftNeighbour.m_verticesCopy[leftNeighbour.GetIndex(HexagonalDirection.South, 0, 0)] - m_verticesCopy[0];
						m_directionLeft.y = 0f;
						m_directionLeft = Vector3.Normalize(m_directionLeft);
						Vector3 leftPerpendicular = Vector3.Cross(m_directionLeft, Vector3.up);
						m_directionRight = rightNeighbour.m_verticesCopy[0] - m_verticesCopy[0];
						m_directionRight.y = 0f;
						m_directionRight = Vector3.Normalize(m_directionRight);
						Vector3 rightPerpendicular = Vector3.Cross(m_directionRight, Vector3.up);
						if (equalPairHigher)
						{
							m_tangentLeft = -leftPerpendicular;
							m_tangentRight = rightPerpendicular;
						}
						else
						{
							m_tangentLeft = leftPerpendicular;
							m_tangentRight = -rightPerpendicular;
						}
					}
					else if (equalPairHigher)
					{
						m_tangentLeft = TerrainUtilities.TangentWest;
						m_tangentRight = TerrainUtilities.TangentSouthWest;
					}
					else
					{
						m_tangentLeft = TerrainUtilities.TangentEast;
						m_tangentRight = TerrainUtilities.TangentNorthEast;
					}
				}
				else
				{
					TerrainTriangle leftNeighbour = GetLeftNeighbour(HexagonalDirection.SouthWest);
					TerrainTriangle rightNeighbour = GetRightNeighbour(HexagonalDirection.SouthWest);
					if (leftNeighbour != null && rightNeighbour != null)
					{
						m_directionLeft = leftNeighbour.m_verticesCopy[0] - m_verticesCopy[GetIndex(HexagonalDirection.South, 0, 0)];
						m_directionLeft.y = 0f;
						m_directionLeft = Vector3.Normalize(m_directionLeft);
						Vector3 leftPerpendicular = Vector3.Cross(m_directionLeft, Vector3.up);
						m_directionRight = rightNeighbour.m_verticesCopy[0] - m_verticesCopy[0];
						m_directionRight.y = 0f;
						m_directionRight = Vector3.Normalize(m_directionRight);
						Vector3 rightPerpendicular = Vector3.Cross(m_directionRight, Vector3.up);
						if (equalPairHigher)
						{
							m_tangentLeft = rightPerpendicular;
							m_tangentRight = -leftPerpendicular;
						}
						else
						{
							m_tangentLeft = -rightPerpendicular;
							m_tangentRight = leftPerpendicular;
						}
					}
					else if (equalPairHigher)
					{
						m_tangentLeft = TerrainUtilities.TangentNorthEast;
						m_tangentRight = TerrainUtilities.TangentEast;
					}
					else
					{
						m_tangentLeft = TerrainUtilities.TangentSouthWest;
						m_tangentRight = TerrainUtilities.TangentWest;
					}
				}
			}
			else if (m_levels[1] == m_levels[2])
			{
				// Same pattern for the pair in slots 1 and 2, with slot 0 compared against it.
				bool equalPairHigher = m_levels[1] > m_levels[0];
				if (m_inverted)
				{
					TerrainTriangle leftNeighbour = GetLeftNeighbour(HexagonalDirection.South);
					TerrainTriangle rightNeighbour = GetRightNeighbour(HexagonalDirection.South);
					if (leftNeighbour != null && rightNeighbour != null)
					{
						m_directionLeft = leftNeighbour.m_verticesCopy[0] - m_verticesCopy[0];
						m_directionLeft.y = 0f;
						m_directionLeft = Vector3.Normalize(m_directionLeft);
						Vector3 leftPerpendicular = Vector3.Cross(m_directionLeft, Vector3.up);
						m_directionRight = rightNeighbour.m_verticesCopy[0] - m_verticesCopy[GetLastIndexOfRow(HexagonalDirection.North, 0)];
						m_directionRight.y = 0f;
						m_directionRight = Vector3.Normalize(m_directionRight);
						Vector3 rightPerpendicular = Vector3.Cross(m_directionRight, Vector3.up);
						if (equalPairHigher)
						{
							m_tangentLeft = -leftPerpendicular;
							m_tangentRight = rightPerpendicular;
						}
						else
						{
							m_tangentLeft = leftPerpendicular;
							m_tangentRight = -rightPerpendicular;
						}
					}
					else if (equalPairHigher)
					{
						m_tangentLeft = TerrainUtilities.TangentNorthEast;
						m_tangentRight = TerrainUtilities.TangentNorthWest;
					}
					else
					{
						m_tangentLeft = TerrainUtilities.TangentSouthWest;
						m_tangentRight = TerrainUtilities.TangentSouthEast;
					}
				}
				else
				{
					TerrainTriangle leftNeighbour = GetLeftNeighbour(HexagonalDirection.North);
					TerrainTriangle rightNeighbour = GetRightNeighbour(HexagonalDirection.North);
					if (leftNeighbour != null && rightNeighbour != null)
					{
						m_directionLeft = leftNeighbour.m_verticesCopy[0] - m_verticesCopy[0];
						m_directionLeft.y = 0f;
						m_directionLeft = Vector3.Normalize(m_directionLeft);
						Vector3 leftPerpendicular = Vector3.Cross(m_directionLeft, Vector3.up);
						m_directionRight = rightNeighbour.m_verticesCopy[rightNeighbour.GetLastIndexOfRow(HexagonalDirection.North, 0)] - m_verticesCopy[0];
						m_directionRight.y = 0f;
						m_directionRight = Vector3.Normalize(m_directionRight);
						Vector3 rightPerpendicular = Vector3.Cross(m_directionRight, Vector3.up);
						if (equalPairHigher)
						{
							m_tangentLeft = rightPerpendicular;
							m_tangentRight = -leftPerpendicular;
						}
						else
						{
							m_tangentLeft = -rightPerpendicular;
							m_tangentRight = leftPerpendicular;
						}
					}
					else if (equalPairHigher)
					{
						m_tangentLeft = TerrainUtilities.TangentSouthEast;
						m_tangentRight = TerrainUtilities.TangentSouthWest;
					}
					else
					{
						m_tangentLeft = TerrainUtilities.TangentNorthWest;
						m_tangentRight = TerrainUtilities.TangentNorthEast;
					}
				}
			}
			// Heights of the slope's start corner and of the next level slot; their difference
			// is the full rise across the triangle.
			float startHeight = m_levels[(int)m_triangleDirection % 3] * m_verticalDisplacementScale;
			float nextHeight = m_levels[((int)m_triangleDirection + 1) % 3] * m_verticalDisplacementScale;
			float rise = nextHeight - startHeight;
			int startIndex = m_triangleHelper.GetIndex(m_triangleDirection, 0, 0);
			// startCorner is read from m_verticesCopy before the loops below rewrite it, so it
			// holds the position present on entry. It is also the pivot for the arc and for the
			// final yaw.
			Vector3 startCorner = m_verticesCopy[startIndex];
			if (rise != 0f)
			{
				// The angle in degrees between the neighbour directions sets the pull strength as
				// 3 - angle / 60: 180° gives 0, 150° gives 0.5 and 120° gives 1. Smaller angles go
				// above 1, which Mathf.Lerp clamps to a full move onto the arc.
				float neighbourAngle = Vector3.Angle(m_directionLeft, m_directionRight);
				float radialPull = -(neighbourAngle / 60f) + 3f;
				Vector3 directionsCross = Vector3.Cross(m_directionLeft, m_directionRight);
				// Sign of the turn from the left direction to the right direction in the xz plane;
				// only a positive turn applies the arc pull below.
				int direction = ((directionsCross.y > 0f) ? 1 : -1);
				float riseSign = Mathf.Sign(rise);
				// Vertical part before normalising, so a larger CellLevelHeight tilts the normals
				// more for the same curve slope.
				float normalY = 1f / ClientRealm.TerrainSettings.CellLevelHeight;
				for (int i = 0; i < m_subdivisions; i++)
				{
					int rowStartIndex = m_triangleHelper.GetIndex(m_triangleDirection, i, 0);
					// Arc radius for row i: the distance from the start corner to the row's first
					// vertex, read before this row is rewritten.
					float rowRadius = Vector3.Distance(startCorner, m_verticesCopy[rowStartIndex]);
					int itemsInRow = m_triangleHelper.CountItemsInRow(m_triangleDirection, i);
					for (int j = 0; j < itemsInRow; j++)
					{
						int vertexIndex = m_triangleHelper.GetIndex(m_triangleDirection, i, j);
						// Position across the row, from 0 at the first vertex to 1 at the last.
						// For a one-vertex row this is 0/0, but the tangent blend runs only for
						// rows other than the first and last.
						float t = (float)j / (m_triangleHelper.CountItemsInRow(m_triangleDirection, i) - 1);
						Vector3 normal = Vector3.up;
						// The first and last rows keep straight-up normals.
						if (i != 0 && i != m_subdivisions - 1)
						{
							Vector3 tangent = new Vector3(Mathf.Lerp(m_tangentLeft.x, m_tangentRight.x, t), 0f, Mathf.Lerp(m_tangentLeft.z, m_tangentRight.z, t));
							tangent.Normalize();
							normal = new Vector3(-TerrainMasterGrid.CurveTangentSteps[i] * riseSign, normalY, 0f).normalized;
							// The sign of rise is applied twice and cancels, so the horizontal
							// part is always the tangent times CurveTangentSteps[i] / length and
							// the vertical part is normalY / length; the tilt direction comes from
							// the tangent signs chosen above. Example: a step of 1 with normalY 1
							// gives (tangent + up) / sqrt 2, which is unit length because the
							// tangent is horizontal and unit.
							normal = tangent * -normal.x * Mathf.Sign(rise) + new Vector3(0f, normal.y, 0f);
						}
						Normals[vertexIndex] = normal;
						// The row height moves from startHeight toward nextHeight by
						// CurveSteps[i]; for levels 1 and 2 with scale 0.5 and a step of 0.5, this
						// gives 0.5 + 0.5 * 0.5 = 0.75.
						float rowHeight = startHeight + rise * TerrainMasterGrid.CurveSteps[i];
						// Both lists are reset from the original layout on each call, so repeated
						// calls do not accumulate pulls or offsets.
						Vertices[vertexIndex] = m_position + m_positionOffset + m_originalVertices[vertexIndex];
						m_verticesCopy[vertexIndex] = m_position + m_positionOffset + m_originalVertices[vertexIndex];
						Vector3 fromStart = m_verticesCopy[vertexIndex] - startCorner;
						m_directions2D[vertexIndex] = new Vector2(fromStart.x, fromStart.z).normalized;
						// Only interior columns are pulled, so each row's end vertices stay on the
						// triangle's straight edges. The pull moves a vertex toward the point at
						// rowRadius from the start corner along the vertex's own direction, by the
						// clamped fraction radialPull; direction is +1 whenever this branch runs.
						if (direction > 0 && j > 0 && j < itemsInRow - 1)
						{
							Vector3 radialOffset = Vector3.Normalize(m_verticesCopy[vertexIndex] - startCorner) * rowRadius;
							Vector3 circlePoint = new Vector3(startCorner.x + radialOffset.x, 0f, startCorner.z + radialOffset.z);
							Vector3 toCircle = circlePoint - m_verticesCopy[vertexIndex];
							float pullX = Mathf.Lerp(0f, toCircle.x, radialPull);
							float pullZ = Mathf.Lerp(0f, toCircle.z, radialPull);
							// Only the x and z of the pull are used; the row height replaces y.
							Vertices[vertexIndex] = new Vector3(m_verticesCopy[vertexIndex].x + direction * pullX, rowHeight, m_verticesCopy[vertexIndex].z + direction * pullZ);
						}
						else
						{
							Vertices[vertexIndex] = new Vector3(m_verticesCopy[vertexIndex].x, rowHeight, m_verticesCopy[vertexIndex].z);
						}
					}
				}
			}
			else
			{
				// With no rise, every vertex sits at startHeight with an up normal, after the same
				// reset from the original layout.
				for (int k = 0; k < m_subdivisions; k++)
				{
					int itemsInRow = m_triangleHelper.CountItemsInRow(m_triangleDirection, k);
					for (int l = 0; l < itemsInRow; l++)
					{
						int vertexIndex = m_triangleHelper.GetIndex(m_triangleDirection, k, l);
						Normals[vertexIndex] = Vector3.up;
						float y = startHeight;
						Vertices[vertexIndex] = m_position + m_positionOffset + m_originalVertices[vertexIndex];
						m_verticesCopy[vertexIndex] = m_position + m_positionOffset + m_originalVertices[vertexIndex];
						Vector3 fromStart = m_verticesCopy[vertexIndex] - startCorner;
						m_directions2D[vertexIndex] = new Vector2(fromStart.x, fromStart.z).normalized;
						Vertices[vertexIndex] = new Vector3(m_verticesCopy[vertexIndex].x, y, m_verticesCopy[vertexIndex].z);
					}
				}
			}
			// A non-zero position offset on any axis turns the whole patch about the start corner.
			if (Mathf.Abs(m_positionOffset.x) > 0f || Mathf.Abs(m_positionOffset.y) > 0f || Mathf.Abs(m_positionOffset.z) > 0f)
			{
				int index5 = m_triangleHelper.GetIndex(m_triangleDirection, 0, 0);
				int index6 = m_triangleHelper.GetIndex(m_triangleDirection, m_subdivisions - 1, 0);
				int lastIndexInRow = m_triangleHelper.GetLastIndexInRow(m_triangleDirection, m_subdivisions - 1);
				// Edge vectors from the start corner to both ends of the last row in the scaled
				// local layout; once normalised, their average points across the triangle away
				// from that corner.
				Vector3 p = m_originalVertices[index6] - m_originalVertices[index5];
				Vector3 p2 = m_originalVertices[lastIndexInRow] - m_originalVertices[index5];
				p.Normalize();
				p2.Normalize();
				Vector3 bisector = (p + p2) * 0.5f;
				Vector3 meanTangent = (m_tangentLeft + m_tangentRight) * 0.5f;
				meanTangent.Normalize();
				// If the bisector points more than 90° away from the mean tangent, both edges are
				// reversed so the bisector lies in the tangent's half-plane.
				if (Vector3.Angle(bisector, meanTangent) > 90f)
				{
					p = -p;
					p2 = -p2;
				}
				Vector3 lhs = p;
				Vector3 rhs = p2;
				Vector3 lhs2 = Vector3.Cross(p, meanTangent);
				if (lhs2.y > 0f)
				{
					p = rhs;
					p2 = lhs;
				}
				bisector = (p + p2) * 0.5f;
				bisector.Normalize();
				// yaw is the signed angle from the bisector to the mean tangent, with the sign
				// taken from the cross product's y. Rotating each vertex by -yaw about y brings
				// the bisector onto the mean tangent.
				float yawSign = 1f;
				if (Vector3.Cross(bisector, meanTangent).y > 0f)
				{
					yawSign = -1f;
				}
				float yaw = yawSign * Vector3.Angle(bisector, meanTangent);
				for (int m = 0; m < m_subdivisions; m++)
				{
					int itemsInRow = m_triangleHelper.CountItemsInRow(m_triangleDirection, m);
					for (int n = 0; n < itemsInRow; n++)
					{
						int vertexIndex = m_triangleHelper.GetIndex(m_triangleDirection, m, n);
						// Only the final Vertices are rotated; m_verticesCopy keeps the unrotated
						// positions that neighbours read.
						Vertices[vertexIndex] = RotatePointAroundPivot(Vertices[vertexIndex], startCorner, new Vector3(0f, -yaw, 0f));
					}
				}
			}
		}

		private int GetLastIndexOfRow(HexagonalDirection direction, int row)
		{
			return m_triangleHelper.GetLastIndexInRow(direction, row);
		}

		/// <summary>
		/// Maps a slope direction to a neighbour slot, with opposite directions sharing a slot:
		/// North and South give 1, NorthEast and SouthWest give 0, NorthWest and SouthEast give 2,
		/// and any other value gives 0.
		/// </summary>
		private TerrainTriangle GetLeftNeighbour(HexagonalDirection direction)
		{
			switch (direction)
			{
			case HexagonalDirection.North:
				return NeighbourTriangles[1];
			case HexagonalDirection.NorthEast:
				return NeighbourTriangles[0];
			case HexagonalDirection.NorthWest:
				return NeighbourTriangles[2];
			case HexagonalDirection.South:
				return NeighbourTriangles[1];
			case HexagonalDirection.SouthWest:
				return NeighbourTriangles[0];
			case HexagonalDirection.SouthEast:
				return NeighbourTriangles[2];
			default:
				return NeighbourTriangles[0];
			}
		}

		/// <summary>
		/// Right-hand counterpart: North and South give 2, NorthEast and SouthWest give 1,
		/// NorthWest and SouthEast give 0, and any other value gives 0.
		/// </summary>
		private TerrainTriangle GetRightNeighbour(HexagonalDirection direction)
		{
			switch (direction)
			{
			case HexagonalDirection.North:
				return NeighbourTriangles[2];
			case HexagonalDirection.NorthEast:
				return NeighbourTriangles[1];
			case HexagonalDirection.NorthWest:
				return NeighbourTriangles[0];
			case HexagonalDirection.South:
				return NeighbourTriangles[2];
			case HexagonalDirection.SouthWest:
				return NeighbourTriangles[1];
			case HexagonalDirection.SouthEast:
				return NeighbourTriangles[0];
			default:
				return NeighbourTriangles[0];
			}
		}

		/// <summary>
		/// Appends one vertex to every per-vertex list except Colors, keeping the list indices
		/// matched. x centres the row on 0, so with columnMax 3 the columns 0, 1 and 2 land at -1,
		/// 0 and 1. z rises by Sin60 per row, less m_halfSubdivisions.
		/// </summary>
		private void AddPoint(int column, int row, int columnMax, HexagonalDirection terrainEdgeX, HexagonalDirection terrainEdgeY, HexagonalDirection terrainEdgeZ)
		{
			Vector3 point = new Vector3(column - (columnMax - 1f) * 0.5f, 0f, row * TerrainUtilities.Sin60 - m_halfSubdivisions);
			Vertices.Add(point);
			m_directions2D.Add(Vector2.zero);
			m_verticesCopy.Add(point);
			m_originalVertices.Add(point);
			Normals.Add(new Vector3(0f, 1f, 0f));
			Color blending = default(Color);
			// Example: a distance of 2 with four subdivisions gives a weight of 2 / 3. Alpha
			// starts at 0, so there is no secondary blend until the SetTexture family writes one.
			blending.r = m_triangleHelper.DistanceFromCorner(terrainEdgeX, column, row, columnMax) / (m_subdivisions - 1f);
			blending.g = m_triangleHelper.DistanceFromCorner(terrainEdgeY, column, row, columnMax) / (m_subdivisions - 1f);
			blending.b = m_triangleHelper.DistanceFromCorner(terrainEdgeZ, column, row, columnMax) / (m_subdivisions - 1f);
			blending.a = 0f;
			AtlasCoordinates1.Add(new Vector2(0f, 0f));
			AtlasCoordinates2.Add(new Vector2(0f, 0f));
			AtlasCoordinates3.Add(new Vector2(0f, 0f));
			TextureBlending.Add(blending);
		}

		/// <summary>
		/// Rotates point about pivot by the given Euler angles in degrees; the pivot itself does
		/// not move.
		/// </summary>
		private static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
		{
			Vector3 offset = point - pivot;
			offset = Quaternion.Euler(angles) * offset;
			point = offset + pivot;
			return point;
		}

		/// <summary>
		/// Sets every vertex to the height of slot 0 with an up normal, keeping x and z from
		/// m_verticesCopy and adding neither m_position nor m_positionOffset. MakeDisplacement
		/// calls this only when all three levels are equal, so slot 0 stands for all of them.
		/// </summary>
		private void Flatten()
		{
			for (int i = 0; i < Vertices.Count; i++)
			{
				Vertices[i] = new Vector3(m_verticesCopy[i].x, m_levels[0] * m_verticalDisplacementScale, m_verticesCopy[i].z);
				Normals[i] = new Vector3(0f, 1f, 0f);
			}
		}
	}
}
