// Stand-in for UnityEngine.GUIElement and GUITexture (Unity engine's legacy screen-space images): holds
// the texture, colour and pixel inset; nothing is drawn.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
		public bool HitTest(Vector3 screenPosition, Camera camera) { return HitTest(screenPosition); }
		public virtual Rect GetScreenRect() { return new Rect(); }
		public Rect GetScreenRect(Camera camera) { return GetScreenRect(); }
	}

	public sealed class GUITexture : GUIElement
	{
		[SerializeField] Rect m_pixelInset;
		[SerializeField] Color m_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public Texture texture { get; set; }
		public Color color { get { return m_color; } set { m_color = value; } }
		public Rect pixelInset { get { return m_pixelInset; } set { m_pixelInset = value; } }
		public RectOffset border { get; set; } = new RectOffset();

		/// <summary>The inset placed around the object's viewport position on the screen.</summary>
		public override Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + m_pixelInset.x, p.y * Screen.height + m_pixelInset.y, m_pixelInset.width, m_pixelInset.height);
		}
	}

	public class RectOffset
	{
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}
