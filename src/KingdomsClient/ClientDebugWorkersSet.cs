/*
 * Component holding a single serialized Skilled boolean flag and nothing else.
 */
using UnityEngine;

namespace KingdomsClient {
	public class ClientDebugWorkersSet : MonoBehaviour {
		public bool Skilled;
	}
}
