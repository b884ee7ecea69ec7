/*
 * Generic confirmation dialog configured through Setup with a title, a message and optional
 * confirm and cancel callbacks. Setup must run before either button is clicked, because the click
 * handlers call the stored initialiser.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class SimpleConfirmationPanel: GamePanel
    {
        private SimpleConfirmationPanelInitialiser m_initialiser;

        public SimpleConfirmationPanel(PanelManager panelManager): base(panelManager, GamePanelType.SimpleConfirmationPanel)
        {
        }

        public void Setup(SimpleConfirmationPanelInitialiser initialiser)
        {
            m_initialiser = initialiser;
            SetTitle(initialiser.Title);
            InitialiseLabel("Message", initialiser.Message);

            var cancelButton = Transform.FindIncludingInactive("Cancel").GetComponent<UIButtonClick>();
            // Each button shows only when its callback is supplied.
            cancelButton.gameObject.SetActive(initialiser.OnCancelled != null);
            cancelButton.OnClicked = OnCancelClicked;

            var confirmButton = Transform.FindIncludingInactive("Confirm").GetComponent<UIButtonClick>();
            confirmButton.gameObject.SetActive(initialiser.OnConfirmed != null);
            confirmButton.OnClicked = OnConfirmClicked;
        }

        private void OnCancelClicked(GameObject button)
        {
            // The panel is hidden first, so the callback runs after this panel is gone.
            GamePanelManager.HideCurrentPanel();
            m_initialiser.OnCancelled();
        }

        private void OnConfirmClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            m_initialiser.OnConfirmed();
        }
    }
}
