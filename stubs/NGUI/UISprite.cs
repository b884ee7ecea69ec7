// Stand-in for NGUI's UISprite (NGUI 3.x UI library: a widget showing an atlas sprite): not its
// code. It holds the sprite name and fill amount.
public class UISprite : UIWidget
{
	private float m_fillAmount = 1f;

	public string spriteName { get; set; }
	public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = UnityEngine.Mathf.Clamp01(value); } }
}
