/*
 * Component whose only data is a single serialized ResourceType value.
 */
using UnityEngine;

namespace KingdomsClient {
	public class ClientDebugResourceSet : MonoBehaviour {
		public ResourceType ResourceType;
	}
}
