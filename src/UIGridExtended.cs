using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's grid: NGUI's grid with extra arrangements and an optional custom sort. Reposition
/// lays out the active children and keeps them, in layout order, in OrderedItems.
/// </summary>
public class UIGridExtended : UIGrid
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
		/// <summary>
		/// One row, each cell as wide as its item's widget, centred on the grid.
		/// </summary>
		CellCustomWidthCentered,
		/// <summary>
		/// One column, each cell as tall as its item's widget.
		/// </summary>
		VerticalVariableSizedItems
	}

	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>
	/// Kept for the prefabs; items are placed at once.
	/// </summary>
	public bool animateSmoothly;

	/// <summary>
	/// When set, the items are laid out in this order.
	/// </summary>
	public Comparison<Transform> CustomSort;

	/// <summary>
	/// Lays the items out by name when no CustomSort is set; otherwise they keep child order.
	/// </summary>
	public bool sorted;

	/// <summary>
	/// Lays the items out last first.
	/// </summary>
	public bool invertOrder;

	readonly List<Transform> m_orderedItems = new List<Transform>();

	/// <summary>
	/// The active children in the order of the last Reposition.
	/// </summary>
	public List<Transform> OrderedItems
	{
		get { return m_orderedItems; }
	}

	public new void Reposition()
	{
		m_orderedItems.Clear();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				m_orderedItems.Add(child);
			}
		}
		if (CustomSort != null)
		{
			m_orderedItems.Sort(CustomSort);
		}
		else if (sorted)
		{
			m_orderedItems.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		if (invertOrder)
		{
			m_orderedItems.Reverse();
		}

		switch (arrangement)
		{
			case Arrangement.CellCustomWidthCentered:
			{
				float total = 0f;
				foreach (Transform item in m_orderedItems)
				{
					total += ItemWidth(item);
				}
				float x = -0.5f * total;
				foreach (Transform item in m_orderedItems)
				{
					float width = ItemWidth(item);
					item.localPosition = new Vector3(x + 0.5f * width, 0f, item.localPosition.z);
					x += width;
				}
				break;
			}
			case Arrangement.VerticalVariableSizedItems:
			{
				float y = 0f;
				foreach (Transform item in m_orderedItems)
				{
					item.localPosition = new Vector3(0f, y, item.localPosition.z);
					UIWidget widget = item.GetComponent<UIWidget>();
					y -= widget != null ? widget.height : cellHeight;
				}
				break;
			}
			default:
			{
				bool vertical = arrangement == Arrangement.Vertical;
				for (int index = 0; index < m_orderedItems.Count; ++index)
				{
					int along = maxPerLine > 0 ? index % maxPerLine : index;
					int across = maxPerLine > 0 ? index / maxPerLine : 0;
					Transform item = m_orderedItems[index];
					item.localPosition = vertical
						? new Vector3(across * cellWidth, -along * cellHeight, item.localPosition.z)
						: new Vector3(along * cellWidth, -across * cellHeight, item.localPosition.z);
				}
				break;
			}
		}
	}

	float ItemWidth(Transform item)
	{
		UIWidget widget = item.GetComponent<UIWidget>();
		return widget != null ? widget.width : cellWidth;
	}
}
