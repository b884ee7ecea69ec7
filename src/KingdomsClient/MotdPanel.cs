/*
 * Shows news text in a panel the user must close, with a single Accept button. Setup stores the
 * text and an accept callback. Clicking Accept hides the current panel and then invokes that
 * callback.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class MotdPanel : GamePanel
    {
        private readonly UILabel m_textLabel;

        private UIButtonClick.Clicked m_onAccept;

        public MotdPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.MotdPanel, null)
        {
            SetTitle(LocalizedStringID.KingdomNews_Title);

            InitialiseButton("Accept", OnAcceptClicked, null, LocalizedStringID.Structure_Action_Accept);
            m_textLabel = GetLabel("Info", null);
        }

        public override bool UserMustClose
        {
            get
            {
                return true;
            }
        }

        public void Setup(string text, UIButtonClick.Clicked onAccept)
        {
            m_onAccept = onAccept;

            m_textLabel.text = text;
        }

        private void OnAcceptClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();

            // Setup must run before Accept is clicked, because invoking a null delegate here would
            // throw a NullReferenceException.
            m_onAccept(button);
        }
    }
}
