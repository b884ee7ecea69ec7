/*
 * Holds a military unit entry and the m_returnToArmySetupScreen flag and passes both, in that
 * order, to UnitCustomizationPanel.Setup. The panel must be a UnitCustomizationPanel, or the call
 * throws.
 */
namespace KingdomsClient
{
    public class UnitCustomizationPanelInitialiser : GamePanelInitialiser
    {
        private readonly MilitaryConfig.Unit m_unit;
        private readonly bool m_returnToArmySetupScreen;

        public UnitCustomizationPanelInitialiser(MilitaryConfig.Unit unit, bool returnToArmySetupScreen)
        {
            m_unit = unit;
            m_returnToArmySetupScreen = returnToArmySetupScreen;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as UnitCustomizationPanel).Setup(m_unit, m_returnToArmySetupScreen);
            return true;
        }
    }
}
