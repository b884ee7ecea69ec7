/*
 * Unity component that holds a medal id, which stays -1 until something sets it.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class MilitaryUnitMedalItem : MonoBehaviour
	{
		//
		// Fields
		//

		public int MedalId = -1;
	}
}
