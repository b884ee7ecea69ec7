// Stand-in for NGUI's UIDrawCall (NGUI 3.x UI library): not its code. The game uses only its
// clipping modes.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		AlphaClip
	}
}
