/*
 * Splits grass objects into a grid of groups, each of which bakes its blades into one
 * camera-facing mesh. AddGrass sorts the children of a grass root into 5 by 5 cells. Update
 * rebuilds only groups that are dirty and inside the main camera's view. CreateGrassMesh marks
 * every group for that rebuild, while removals rebuild the affected groups at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class BatchingGrass
	{
		public BatchingGrass()
		{
			// A negative size makes an inverted box, so the first Encapsulate collapses it onto
			// that point instead of stretching it from the origin.
			this.m_bounds = new Bounds(Vector3.zero, Vector3.one * -10000f);
		}

		public void Destroy()
		{
			foreach (BatchingGrassGroup batchingGrassGroup in this.m_GrassGroup)
			{
				batchingGrassGroup.DestroyGrassMesh();
			}
			this.m_GrassGroup.Clear();
		}

		/// <summary>
		/// Each call appends 25 new groups, sized from the bounds gathered over all calls so far. A
		/// null object is ignored.
		/// </summary>
		public void AddGrass(GameObject go)
		{
			if (go != null)
			{
				List<Pair<float, GameObject>> list = new List<Pair<float, GameObject>>();
				for (int i = 0; i < go.transform.childCount; i++)
				{
					Transform child = go.transform.GetChild(i);
					this.m_bounds.Encapsulate(child.position);
					list.Add(new Pair<float, GameObject>(-1f, child.gameObject));
				}
				this.CreateGroups(list);
			}
		}

		public void RemoveGrassInRadius(Vector3 pos, float radius)
		{
			foreach (BatchingGrassGroup batchingGrassGroup in this.m_GrassGroup)
			{
				// This is an XZ-only overlap test against the group's bounds widened by the
				// radius; for example, a group spanning x 0 to 10 is hit for radius 2 when x lies
				// between -2 and 12.
				if (pos.x > batchingGrassGroup.Bounds.min.x - radius && pos.x < batchingGrassGroup.Bounds.max.x + radius && pos.z > batchingGrassGroup.Bounds.min.z - radius && pos.z < batchingGrassGroup.Bounds.max.z + radius)
				{
					batchingGrassGroup.RemoveGrassInRadius(pos, radius);
				}
			}
		}

		public void Update()
		{
			foreach (BatchingGrassGroup batchingGrassGroup in this.m_GrassGroup)
			{
				Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
				if (GeometryUtility.TestPlanesAABB(planes, batchingGrassGroup.Bounds) && batchingGrassGroup.Dirty)
				{
					batchingGrassGroup.DestroyGrassMesh();
					batchingGrassGroup.CreateGrassMesh(Camera.main, this.m_ExtraUp);
				}
			}
		}

		/// <summary>
		/// This only records the up bias and destroys every mesh, which marks the groups dirty;
		/// Update builds the visible ones later.
		/// </summary>
		public void CreateGrassMesh(Vector3 extraUp)
		{
			this.m_ExtraUp = extraUp;
			foreach (BatchingGrassGroup batchingGrassGroup in this.m_GrassGroup)
			{
				batchingGrassGroup.DestroyGrassMesh();
			}
		}

		private void CreateGroups(List<Pair<float, GameObject>> listGrass)
		{
			// Each cell is a fifth of the bounds scaled by 1.25, plus 0.1; for example, 100 wide
			// gives 25.1. The computed corner is each cell's centre, so cell 0 spans -12.55 to
			// 12.55 around the minimum. The height is then forced to the range -100 to 100.
			Vector3 size = (this.m_bounds.max - this.m_bounds.min) * 1.25f;
			size = new Vector3(size.x / 5f + 0.1f, size.y * 10f, size.z / 5f + 0.1f);
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					Bounds bounds = new Bounds(this.m_bounds.min + new Vector3(size.x * (float)j, size.y * 0.5f, size.z * (float)i), size);
					bounds.max = new Vector3(bounds.max.x, 100f, bounds.max.z);
					bounds.min = new Vector3(bounds.min.x, -100f, bounds.min.z);
					BatchingGrassGroup g = new BatchingGrassGroup(bounds);
					foreach (Pair<float, GameObject> item in listGrass)
					{
						// First holds -1 while a blade is unassigned and 1 once it is taken, so a
						// blade on a shared edge joins only the first cell. Blades left over are
						// marked 1 without joining any group.
						if (item.First <= 0f && bounds.Contains(item.Second.transform.position))
						{
							item.First = 1f;
							g.AddGrass(item);
						}
					}
					this.m_GrassGroup.Add(g);
				}
			}
			foreach (Pair<float, GameObject> pair in listGrass)
			{
				if (pair.First <= 0f)
				{
					pair.First = 1f;
				}
			}
		}

		public void EnableShadows(bool b)
		{
			foreach (BatchingGrassGroup batchingGrassGroup in this.m_GrassGroup)
			{
				batchingGrassGroup.EnableShadows(b);
			}
		}

		private Vector3 m_ExtraUp;

		private Bounds m_bounds;

		private List<BatchingGrassGroup> m_GrassGroup = new List<BatchingGrassGroup>();
	}
}
