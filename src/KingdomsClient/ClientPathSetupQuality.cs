/*
 * Holds inspector bridge prefabs and looks up a section prefab by bridge piece type.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientPathSetupQuality : MonoBehaviour
	{
		public GameObject[] BridgeSections;
		public GameObject BridgeTower;
		public GameObject BridgeTowerArch; 

		/// <summary>
		/// Uses fixed slots: 0 one piece, 1 start, 2 middle, 3 start disconnected, 4 middle
		/// disconnected and 5 double disconnected, so BridgeSections needs six entries. None and
		/// unmapped types give null.
		/// </summary>
		public GameObject GetBridgePrefab(BridgePieceType bridgePiece)
		{
			switch (bridgePiece)
			{
				case BridgePieceType.None:
					return null;
				case BridgePieceType.OnePiece:
					return BridgeSections[0];
				case BridgePieceType.Start:
					return BridgeSections[1];
				case BridgePieceType.StartDisconnected:
					return BridgeSections[3];
				case BridgePieceType.Middle:
					return BridgeSections[2];
				case BridgePieceType.MiddleDisconnected:
					return BridgeSections[4];
				case BridgePieceType.DoubleDisconnected:
					return BridgeSections[5];
			}
			return null;
		}
	}
}
