// Stand-in for UnityEngine.GUITexture (Unity engine's legacy screen-space images): holds
// the texture, colour and pixel inset; nothing is drawn.
namespace UnityEngine
{
	public sealed class GUITexture : Behaviour
	{
		[SerializeField] Rect m_pixelInset;
		[SerializeField] Color m_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public Texture texture { get; set; }
		public Color color { get { return m_color; } set { m_color = value; } }
		public Rect pixelInset { get { return m_pixelInset; } set { m_pixelInset = value; } }
	}
}
