/*
 * Adds no members, so it differs from ClientTownSetup only by its type.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ClientTownSetupRuined : ClientTownSetup
	{
	}
}
