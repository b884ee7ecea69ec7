#if UNITY_EDITOR
using UnityEditor;
#endif

using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace KingdomsClient
{
	public class ClientPositionSetup : MonoBehaviour
	{
		public GameObject[] PositionRef;
		public List<Dictionary <string, List<Transform>>> PositionPath = new List<Dictionary<string, List<Transform>>>();

		public void Initialise()
		{
			foreach(GameObject go in PositionRef)
			{
				Initialise(go);
			}
		}

		public int GetIndexRef(string name)
		{
			for (int i=0; i<PositionRef.Length; i++) 
			{
				GameObject go = PositionRef[i];
				string findStr = go.name.Replace ("_ref", string.Empty);
				if (name.Contains(findStr)) 
				{
					return i;
				}
			}
			return -1;
		}
		
		public Vector3 HighPosition(ClientGridCell cell)
		{
			Vector3 position = cell.Position;
			if (cell.IsBridge)
			{
				GameObject bridgeModel = ((ClientStructure)cell.Structure).Model;
				if(bridgeModel)
				{
					int index = GetIndexRef(bridgeModel.name);
					if(index>=0)
					{
						GameObject go = PositionRef[index];
						position = bridgeModel.transform.TransformPoint(go.transform.FindChild("RE_ref_pos_high").transform.localPosition);
					}
				}
			}
			return position;
		}
		
		private void Initialise(GameObject go)
		{
			Dictionary <string, List<Transform>> positionList = new Dictionary <string, List<Transform>>();
			
			for(int i=0; i<go.transform.childCount; i++)
			{
				Transform t = go.transform.GetChild(i);
				string name = t.name;
				
				positionList[name] = new List<Transform>();
				
				for(int j=0; j<t.childCount; j++)
				{
					positionList[name].Add(t.GetChild(j));
				}			
			}
			
			foreach (KeyValuePair <string, List<Transform>> keyValue in positionList) 
			{
				keyValue.Value.Sort(SortName);
			}

			PositionPath.Add(positionList);
		}
		
		private int SortName(Transform a, Transform b)
		{
			return string.Compare (a.name, b.name);
		}
	}
}
