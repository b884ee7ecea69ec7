/*
 * Moves a cinematic camera along a path of child objects that carry a Camera component, taken in
 * name order. Initialize builds the sorted node list, then Update runs each frame, holding the
 * camera on the current node for its CameraInfo WaitTime and then blending it toward the next node
 * over Time. Moving to a new node sets the dirty and post-processing flags, which are handed to
 * the manager on later frames.
 */
using UnityEngine;

using System.Collections.Generic;

namespace KingdomsClient
{
	public class BattleCameraPath
	{
		/// <summary>
		/// When false, the camera rests at the end of the current segment; it moves on in the first
		/// Update after this is set back to true.
		/// </summary>
		public bool AllowTransitions { get; set; }

		private readonly BattleCameraManager m_cameraManager;

		private List<GameObject> m_nodes;
		private int m_nodeIndex;
		private float m_nodeTime;
		private bool m_setupPostProcessing = false;
		/// <summary>
		/// Set when the node changes and forwarded to the manager's Dirty flag at the start of the
		/// next Update.
		/// </summary>
		private bool m_dirty;
		private static System.Comparison<GameObject> s_nameComparison = (GameObject a, GameObject b) => {
			return a.name.CompareTo(b.name);
		};


		public BattleCameraPath(BattleCameraManager cameraManager)
		{
			m_cameraManager = cameraManager;
		}
		
		
		public void Initialize(GameObject go)
		{
			m_nodeIndex = 0;
			
			CreatePath(go);
			
			m_setupPostProcessing = true;
			m_dirty = false;
			
			AllowTransitions = true;
		}

		public void Update(float deltaTime)
		{
			if (m_dirty)
			{
				m_cameraManager.Dirty = true;
				m_dirty = false;
			}

			// override camera parameters
			CameraInfo nodeInfo = m_nodes[m_nodeIndex].GetComponent<CameraInfo>();
			
			// enable or disable grass shadows
			if (m_nodes[m_nodeIndex].name.Contains("03"))
			{
				m_cameraManager.BattlefieldView.BatchingGrass.EnableShadows(false);
			}
			else
			{
				m_cameraManager.BattlefieldView.BatchingGrass.EnableShadows(true);
			}
			
			if (nodeInfo != null)
			{
				// Travel starts only after WaitTime, and a zero Time skips the blend, so there is
				// no division by zero. Example: WaitTime 1, Time 2 and m_nodeTime 2 give (2 - 1) /
				// 2 = 0.5 before easing, and the Min holds it at 1 once the segment ends.
				if (m_nodeTime > nodeInfo.WaitTime && nodeInfo.Time != 0)
				{
					// interpolate the position
					float alpha = Easing.Function(
						nodeInfo.Curve,
						Mathf.Min(1.0f, (m_nodeTime - nodeInfo.WaitTime) / nodeInfo.Time),
						0.0f,
						1.0f,
						1.0f );
					
					m_cameraManager.Camera.transform.position = m_nodes[m_nodeIndex].transform.position * (1.0f - alpha) + m_nodes[m_nodeIndex + 1].transform.position * alpha;
					
					if ( nodeInfo.AutoHeight )
					{
						m_cameraManager.Camera.transform.position = m_cameraManager.BattlefieldView.GetTerrainPosition(m_cameraManager.Camera.transform.position, false) + Vector3.up * nodeInfo.Height;
					}
					m_cameraManager.Camera.transform.rotation = Quaternion.Slerp(m_nodes[m_nodeIndex].transform.rotation, m_nodes[m_nodeIndex + 1].transform.rotation, alpha);
					m_cameraManager.Camera.fieldOfView = m_nodes[m_nodeIndex].GetComponent<Camera>().fieldOfView * (1.0f - alpha) + m_nodes[m_nodeIndex + 1].GetComponent<Camera>().fieldOfView * alpha;
				}
				else
				{
					m_cameraManager.Camera.transform.position = m_nodes[m_nodeIndex].transform.position;
					if ( nodeInfo.AutoHeight )
					{
						m_cameraManager.Camera.transform.position = m_cameraManager.BattlefieldView.GetTerrainPosition(m_cameraManager.Camera.transform.position, false) + Vector3.up * nodeInfo.Height;
					}
					m_cameraManager.Camera.transform.rotation = m_nodes[m_nodeIndex].transform.rotation;
					m_cameraManager.Camera.fieldOfView = m_nodes[m_nodeIndex].GetComponent<Camera>().fieldOfView;
				}
				
				if (m_setupPostProcessing)
				{
					m_cameraManager.SetupPostProcessing(m_nodes[m_nodeIndex]);
					m_setupPostProcessing = false;
				}
				
				m_nodeTime += deltaTime;
				if (m_nodeTime >= nodeInfo.Time + nodeInfo.WaitTime)
				{
					if (AllowTransitions)
					{
						// The last node is never made current, only blended toward, so index + 1
						// stays valid. With 4 nodes the index goes 0, 1, 2 and stays on 2, and
						// alpha clamped at 1 keeps the camera on node 3.
						if (m_nodeIndex + 1 < m_nodes.Count-1)
						{
							m_dirty = true;
							
							// Time past the segment end carries into the next node, so the pace
							// holds.
							m_nodeTime -= nodeInfo.Time + nodeInfo.WaitTime;
							
							// skip all nodes with zero duration
							bool cont = false;
							do
							{
								m_nodeIndex++;
								cont = false;
								m_setupPostProcessing = true;
								
								nodeInfo = m_nodes[m_nodeIndex].GetComponent<CameraInfo>();
								// Nodes with zero Time and WaitTime are passed in the same frame,
								// still stopping short of the last node.
								cont = nodeInfo.Time + nodeInfo.WaitTime == 0 && m_nodeIndex + 1 < m_nodes.Count-1;
								
							} while (cont);
						}
					}
					else
					{
						// Pinning the time at the segment end keeps alpha at 1, so the camera
						// rests on the next node.
						m_nodeTime = nodeInfo.Time + nodeInfo.WaitTime;
					}
				}
			}

		}
		
		
		void CreatePath(GameObject go)
		{
			m_nodes = new List<GameObject>();
			for ( int i = 0; i < go.transform.childCount; ++i )
			{
				Transform child = go.transform.GetChild(i);
				// Only children with a Camera become nodes, because Update reads each node's field
				// of view from that component.
				if (child.GetComponent<Camera>() != null)
				{
					m_nodes.Add(child.gameObject);
				}
			}
			
			// sort nodes by name
			m_nodes.Sort(s_nameComparison);
			
		}



	}
}
