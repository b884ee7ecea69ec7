// Stand-in for NGUI's UITexture (NGUI 3.x UI library: a widget showing a whole texture): not its
// code. It holds the texture, material and UV rectangle.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }
	public Material material { get; set; }
	public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}
