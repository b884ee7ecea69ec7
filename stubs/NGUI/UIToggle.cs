// Stand-in for NGUI's UIToggle (NGUI 3.x UI library: a checkbox): not its code. It holds its
// value; no change event is raised here, so current stays null.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>The toggle whose change event is running.</summary>
	public static UIToggle current;

	public bool value { get; set; }
}
