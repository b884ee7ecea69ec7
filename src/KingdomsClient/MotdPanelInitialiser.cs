/*
 * Holds a message string and an accept callback and passes both to MotdPanel.Setup. Neither value
 * is checked for null here, so the panel receives them as given.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class MotdPanelInitialiser : GamePanelInitialiser
    {
        private readonly string m_message;

        private readonly UIButtonClick.Clicked m_onAccept;

        public MotdPanelInitialiser(string message, UIButtonClick.Clicked onAccept)
        {
            m_message = message;
            m_onAccept = onAccept;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as MotdPanel).Setup(m_message, m_onAccept);
            return true;
        }
    }
}
