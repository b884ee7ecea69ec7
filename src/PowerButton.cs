/*
 * NGUI button for a power slot. Once Setup gives it a panel and an item, it reports drag hover in
 * and out to PowerSetupPanel.OnHoverSlot before the base handling runs.
 */
using KingdomsClient;
using UnityEngine;

public class PowerButton : UIButton
{
    private PowerSetupPanel m_powerSetupPanel = null;
    private PowerSetupPanel.UIPowerItem m_powerItem = null;

    public PowerButton()
        : base()
    {        
    }

    public void Setup( PowerSetupPanel powerSetupPanel, PowerSetupPanel.UIPowerItem unitStand )
    {
        m_powerSetupPanel = powerSetupPanel;
        m_powerItem = unitStand;
    }

    protected override void OnDragOver()
    {
        // Before Setup is called the panel is null, so only the base hover behaviour runs.
        if( m_powerSetupPanel != null )
        {
            m_powerSetupPanel.OnHoverSlot( m_powerItem, true );
        }

        base.OnDragOver();
    }

    protected override void OnDragOut()
    {
        if( m_powerSetupPanel != null )
        {
            m_powerSetupPanel.OnHoverSlot( m_powerItem, false );
        }

        base.OnDragOut();
    }
}
