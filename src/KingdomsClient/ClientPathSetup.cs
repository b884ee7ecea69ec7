/*
 * Pairs named path sections with prefab lists in two 14-element inspector sets, one for connected
 * and one for disconnected paths.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PathSection 
{
	public string Name;
	public GameObject[] Prefabs;	
}

namespace KingdomsClient
{
	public class ClientPathSetup : MonoBehaviour 
	{
		public PathSection[] ConnectedPathSections = new PathSection[14];
		public PathSection[] DisconnectedPathSections = new PathSection[14];			
	}
}
