/*
 * Names camera instruction kinds: Pan (0) and Wait (1).
 */
using UnityEngine;

namespace KingdomsClient
{
	public enum CameraInstructionType
	{
		Pan,
		Wait
	}
}
