/*
 * Inspector-set model arrays and wheat fur colours for each vegetation kind, with no behaviour;
 * several arrays are named as ordered by descending size, an order this class does not check.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ClientVegetationSetupQuality : MonoBehaviour
	{
		public GameObject[] DeciduousTreeModels;
		public GameObject[] PineTreeModels;
		public GameObject[] BushModelsInDescendingSize;
		public GameObject[] RockModelsInDescendingSize;

		public GameObject[] WheatGrow1Models;
		public GameObject[] WheatGrow2Models;
		public GameObject[] WheatFullModels;
		public GameObject[] WheatDeadModels;

		/// <summary>
		/// One fur material with a colour for each wheat growth stage and a separate up and down
		/// pair.
		/// </summary>
		public Material WheatFurMaterial;
		public Color WheatFurColorFull;
		public Color WheatFurColorGrowTall;
		public Color WheatFurColorGrowSmall;
		public Color WheatFurColorDead;
		public Color WheatFurColorUp;
		public Color WheatFurColorDown;

		public GameObject[] PineStumpModels;
		public GameObject[] DeciduousStumpModels;

		public GameObject[] SandBushModelsInDescendingSize;
		public GameObject[] SandRockModelsInDescendingSize;

		public GameObject[] BarrenBushModelsInDescendingSize;
		public GameObject[] BarrenRockModelsInDescendingSize;

		public GameObject[] WaterLilliModelsSize;

		public GameObject[] RenderToTexture;
	}
}
