/*
 * House structure that relies wholly on ClientTownResidenceStructure and only forwards its
 * constructor arguments.
 */
using UnityEngine;

namespace KingdomsClient
	{
	public class ClientHousesStructure : ClientTownResidenceStructure
		{
		public ClientHousesStructure(ClientRealmState realmState, ClientGridCell cell) :
			base(realmState, cell)
			{
			}
		}
	}
