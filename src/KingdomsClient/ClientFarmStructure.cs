/*
 * When a farm finishes building, each crop cell in its capability area is redrawn with no decay.
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
	{
	public class ClientFarmStructure : ClientStructure
		{
		public ClientFarmStructure(ClientRealmState realmState, ClientGridCell cell) :
			base(realmState, cell)
			{
			}

		protected override void OnConstructionComplete()
			{
			//Get all of this farms neighbors
			Dictionary<GridCell, int> neighbors = GetCapabilityAreaCells(false, GrazerActionType.None);

			//cycle to mark which should be updated
			foreach (KeyValuePair<GridCell, int> pair in neighbors)
				{
				// The casts assume every area cell is a ClientGridCell and every crop cell holds a
				// ClientCropStructure.
				ClientGridCell cell = (ClientGridCell)pair.Key;
				if (cell.IsCropType)
					{
					ClientCropStructure crop = (ClientCropStructure) cell.ClientStructure;
					crop.DisplayDecayLevel = 0;
					// Dirty batches make the decay reset visible.
					cell.RenderingSection.SetBatchesDirty(cell);
					}
				}
			}

		}
	}
