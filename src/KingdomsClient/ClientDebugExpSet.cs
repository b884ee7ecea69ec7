/*
 * Empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace KingdomsClient {
	public class ClientDebugExpSet : MonoBehaviour {
	}
}
