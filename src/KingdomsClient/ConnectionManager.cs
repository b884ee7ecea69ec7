/*
 * Declares a callback that receives the host and port of a closed connection.
 */
using UnityEngine;

namespace KingdomsClient
{
	public delegate void ConnectionClosedDelegate(string host, int port);
}
