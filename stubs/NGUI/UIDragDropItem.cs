// Stand-in for NGUI's UIDragDropItem (NGUI 3.x UI library: an item that can be dragged and
// dropped): not its code. No input is read here; a drag is the press's drag messages as UICamera sends them
// (OnDragStart, then OnDragEnd, dropped on UICamera.hoveredObject), which make the steps below.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	bool m_dragging;

	/// <summary>A drag begins on an enabled item.</summary>
	protected virtual void OnDragStart()
	{
		if (!enabled || m_dragging) return;
		m_dragging = true;
		OnDragDropStart();
	}

	/// <summary>The drag ends on the object under the finger.</summary>
	protected virtual void OnDragEnd()
	{
		if (!m_dragging) return;
		m_dragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	/// <summary>Copies the item's own data onto the copy that is dragged.</summary>
	protected virtual void CopyData(UIDragDropItem clone)
	{
	}

	protected virtual void OnDragDropStart()
	{
	}

	/// <summary>The item follows the drag.</summary>
	protected virtual void OnDragDropMove(Vector3 delta)
	{
		transform.localPosition += delta;
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
	}
}
