// Stand-in for NGUI's UIWidget (NGUI 3.x UI library: a drawn rectangle of the UI): not its code.
// It holds colour, size, depth and pivot; nothing is drawn and no anchoring is done.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		Center = 4,
		BottomLeft = 6,
		Bottom
	}

	private Color m_color = Color.white;
	private int m_width = 100;
	private int m_height = 100;

	public Color color { get { return m_color; } set { m_color = value; } }
	public float alpha { get { return m_color.a; } set { m_color.a = value; } }
	/// <summary>Extra brightness added on top of the colour (the game's addition to NGUI).</summary>
	public float overbright { get; set; }
	public int depth { get; set; }
	public Pivot pivot { get; set; } = Pivot.Center;
	public bool isDraggable { get; set; }
	public int width { get { return m_width; } set { m_width = Mathf.Max(value, minWidth); } }
	public int height { get { return m_height; } set { m_height = Mathf.Max(value, minHeight); } }
	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	/// <summary>Where the pivot sits in the rectangle: (0,0) bottom left to (1,1) top right.</summary>
	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)pivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>The rectangle in the widget's own space: left, bottom, right, top.</summary>
	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float left = -po.x * m_width;
			float bottom = -po.y * m_height;
			return new Vector4(left, bottom, left + m_width, bottom + m_height);
		}
	}

	/// <summary>Bounds of the rectangle in the widget's own space.</summary>
	public Bounds CalculateBounds()
	{
		Vector4 d = drawingDimensions;
		return new Bounds(new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, 0f), new Vector3(d.z - d.x, d.w - d.y, 0f));
	}

	/// <summary>Fits a box collider on the object to the rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			Bounds b = CalculateBounds();
			box.center = b.center;
			box.size = new Vector3(b.size.x, b.size.y, box.size.z);
		}
	}

	/// <summary>Nothing is drawn, so there is nothing to rebuild.</summary>
	public void MarkAsChanged()
	{
	}

	public void SetDirty()
	{
	}

	public void UpdateAnchors()
	{
	}

	public void Update()
	{
	}
}
