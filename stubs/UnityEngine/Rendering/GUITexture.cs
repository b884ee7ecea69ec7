// Stand-in for UnityEngine.GUIElement and GUITexture (Unity engine's legacy screen-space images): holds
// the texture, colour and pixel inset; nothing is drawn.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		public virtual Rect GetScreenRect() { return new Rect(); }
	}

	public sealed class GUITexture : GUIElement
	{
		[SerializeField] Rect m_pixelInset;
		[SerializeField] Color m_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public Texture texture { get; set; }
		public Color color { get { return m_color; } set { m_color = value; } }
		public Rect pixelInset { get { return m_pixelInset; } set { m_pixelInset = value; } }

		/// <summary>The inset placed around the object's viewport position on the screen.</summary>
		public override Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + m_pixelInset.x, p.y * Screen.height + m_pixelInset.y, m_pixelInset.width, m_pixelInset.height);
		}
	}
}
