using KingdomsShared;
using UnityEngine;

namespace KingdomsClient
{
	public enum CameraInstructionType
	{
		Pan,
		Wait
	}
}
