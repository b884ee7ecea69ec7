/*
 * Inspector references to fifteen filler prefabs, three directions (NWSE, WE, SWNE) for each of
 * five neighbour type pairs, plus a ruins texture.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ClientTownSetup : MonoBehaviour
	{
		/// <summary>
		/// The field names match the slot names that ClientTownLoad reads for the same pairs.
		/// </summary>
		public GameObject SlumsSlumsNWSE;
		public GameObject SlumsSlumsWE;
		public GameObject SlumsSlumsSWNE;
		public GameObject SlumsHousesNWSE;
		public GameObject SlumsHousesWE;
		public GameObject SlumsHousesSWNE;
		public GameObject HousesHousesNWSE;
		public GameObject HousesHousesWE;
		public GameObject HousesHousesSWNE;
		public GameObject HousesMansionsNWSE;
		public GameObject HousesMansionsWE;
		public GameObject HousesMansionsSWNE;
		public GameObject MansionsMansionsNWSE;
		public GameObject MansionsMansionsWE;
		public GameObject MansionsMansionsSWNE;

		public Texture2D RuinsTexture;
	}
}
