// Stand-in for NGUI's UIButtonColor (NGUI 3.x UI library: a button's colour per state): not its
// code. It holds the state colours; UIButton applies them.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	public Color defaultColor { get; set; } = Color.white;
}
