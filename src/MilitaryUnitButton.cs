/*
 * A button for one army unit slot that tells the army setup panel when a drag moves onto or off
 * it. Setup must run first, or the drag callbacks have no panel to call.
 */
using KingdomsClient;

public class MilitaryUnitButton : UIButton
{
	public void Setup(ArmySetupPanel armySetupPanel, UIArmyLayout.UnitSlot unitSlot)
	{
		m_armySetupPanel = armySetupPanel;
		m_unitSlot = unitSlot;
	}


	protected override void OnDragOver()
	{
		// The panel is told about the hover before the base button handles it.
		m_armySetupPanel.OnHoverSlot(this, m_unitSlot, true);
		base.OnDragOver();
	}

	protected override void OnDragOut()
	{
		m_armySetupPanel.OnHoverSlot(this, m_unitSlot, false);
		base.OnDragOut();
	}

	private ArmySetupPanel m_armySetupPanel;

	private UIArmyLayout.UnitSlot m_unitSlot;
}
