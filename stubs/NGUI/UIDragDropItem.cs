// Stand-in for NGUI's UIDragDropItem (NGUI 3.x UI library: an item that can be dragged and
// dropped): not its code. No input is read here; the steps of a drag are the methods below.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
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
