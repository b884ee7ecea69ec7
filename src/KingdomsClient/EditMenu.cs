/*
 * A MonoBehaviour component that declares no members of its own.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
	public class EditMenu : MonoBehaviour
	{
	}
}
