/*
 * Forest structure that only forwards construction to ClientStructure and adds no behaviour.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
	{
	public class ClientForestStructure : ClientStructure
		{
		public ClientForestStructure(ClientRealmState realmState, ClientGridCell cell) :
			base(realmState, cell)
			{
			}
		}
	}
