/*
 * A draggable unit item that forwards drag start, move and release to its ArmySetupPanel, passing
 * its UnitID and Type. CopyData gives NGUI's drag clone the same fields, so the clone keeps
 * forwarding. Forwarding needs a panel and a UnitID of 0 or more; the default -1 turns it off. The
 * base drag behaviour always runs.
 */
using KingdomsClient;
using UnityEngine;

public class MilitaryUnitDragDropItem : UIDragDropItem
{
	//
	// Fields
	//
	[System.Serializable]
	public enum ItemType
	{
		ScrollList,
		ButtonGrid
	}

	public ArmySetupPanel ArmySetupPanel;

	public int UnitID = -1;

	public MilitaryUnitDragDropItem.ItemType Type;
	//
	// Methods
	//
	protected override void CopyData(UIDragDropItem clone)
	{
		MilitaryUnitDragDropItem militaryUnitDragDropItem = clone as MilitaryUnitDragDropItem;
		if (militaryUnitDragDropItem != null)
		{
			militaryUnitDragDropItem.UnitID = this.UnitID;
			militaryUnitDragDropItem.ArmySetupPanel = this.ArmySetupPanel;
			militaryUnitDragDropItem.Type = this.Type;
		}
	}

	protected override void OnDragDropStart()
	{
		if (this.ArmySetupPanel != null && this.UnitID > -1)
		{
			this.ArmySetupPanel.StartDrag(this.UnitID, base.transform, this.Type);
		}
		base.OnDragDropStart();
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		if (this.ArmySetupPanel != null && this.UnitID > -1 && surface != null)
		{
			// Passed on even when the surface has no MilitaryUnitDragDropSurface, in which case
			// the component is null.
			MilitaryUnitDragDropSurface component = surface.GetComponent<MilitaryUnitDragDropSurface>();
			this.ArmySetupPanel.ReleaseDrag(this.UnitID, component);
		}
		base.OnDragDropRelease(surface);
	}

	protected override void OnDragDropMove(Vector3 delta)
	{
		if (this.ArmySetupPanel != null && this.UnitID > -1)
		{
			this.ArmySetupPanel.UpdateDrag();
		}
		base.OnDragDropMove(delta);
	}
}
