/*
 * Shows a panel that asks the player to accept from one to four agreements and reports the choice
 * back to the panel manager. Setup must run before the panel is used. It stores the agreement list
 * and builds the label text by putting each agreement's title into a localized template. Clicking
 * the label opens the terms panel on that same list. The accept and exit buttons hand the decision
 * to the panel manager, and on every frame step they are disabled while an options panel is open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class AcceptConditionsPanel : GamePanel
    {
        private readonly UIButton m_acceptButton;
        private readonly UIButton m_exitButton;
        private readonly UILabel m_termsLabel;

        /// <summary>
        /// Agreement order passed to Setup. It is reused when the label is clicked, so it is null
        /// until Setup has run.
        /// </summary>
        private List<TermsOfServicePanel.TermsOfServiceSelectionType> m_agreementOrder;

        public AcceptConditionsPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.AcceptConditionsPanel)
        {
            m_termsLabel = Transform.FindIncludingInactive("AcceptTermsLabel").GetComponent<UILabel>();
            // The label itself is the link. A click anywhere on it opens the full terms rather
            // than a single agreement.
            m_termsLabel.GetComponent<UIButtonClick>().OnClicked = OnShowTermsClicked;

            UILabel buttonLabel = Transform.FindIncludingInactive("AcceptButtonLabel").GetComponent<UILabel>();
            buttonLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Accept);

            m_acceptButton = Transform.FindIncludingInactive("AcceptButton").GetComponent<UIButton>();
            m_exitButton = Transform.FindIncludingInactive("ExitButton").GetComponent<UIButton>();

            m_acceptButton.GetComponent<UIButtonClick>().OnClicked = OnAcceptConditionsClicked;
            m_exitButton.GetComponent<UIButtonClick>().OnClicked = OnExitClicked;
        }

        public override bool UserMustClose
        {
            get
            {
                return true;
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // Both buttons are re-evaluated every frame step. They grey out while any options
            // panel is visible and come back once it closes.
            m_exitButton.isEnabled = m_acceptButton.isEnabled = !m_panelManager.AreOptionsPanelsVisible;
        }

        public void Setup(bool canExit, List<TermsOfServicePanel.TermsOfServiceSelectionType> list)
        {
            m_agreementOrder = list;

            // With canExit false the exit button is hidden, so accepting is the only way off the
            // panel.
            NGUITools.SetActive(m_exitButton.gameObject, canExit);

            // Main text string:
            LocalizedStringID agreementType = LocalizedStringID.None;

            // The template depends on the agreement count. Any count outside 1 to 4, including an
            // empty list, leaves LocalizedStringID.None, and that ID is still looked up below.
            switch (list.Count)
            {
                case 1:
                    agreementType = LocalizedStringID.MainMenu_ReadAndAccept1;
                    break;

                case 2:
                    agreementType = LocalizedStringID.MainMenu_ReadAndAccept2;
                    break;

                case 3:
                    agreementType = LocalizedStringID.MainMenu_ReadAndAccept3;
                    break;

                case 4:
                    agreementType = LocalizedStringID.MainMenu_ReadAndAccept4;
                    break;

                default:
                    break;
            }

            string labelString = LanguageManager.GetLocalizedString(agreementType);
            int agreementCount = 0;

            // Each placeholder {n} is replaced with the nth agreement's title, wrapped in NGUI
            // colour and underline markup. For a two-item list [A, B], "{0}" becomes A's title and
            // "{1}" becomes B's title.
            foreach (TermsOfServicePanel.TermsOfServiceSelectionType terms in list)
            {
                labelString = labelString.Replace("{" + agreementCount + "}", "[0066FF][u]" + TermsOfServicePanel.GetTitle(terms, LanguageManager) + "[/u][-]");
                agreementCount++;
            }

            m_termsLabel.text = labelString;
        }

        private void OnShowTermsClicked(GameObject button)
        {
            // The terms panel always opens at index 0, the first agreement in the stored order.
            m_panelManager.ShowTermsOfServicePanel(m_agreementOrder, 0);
        }

        private void OnAcceptConditionsClicked(GameObject button)
        {
            // Accept hides the panel before notifying the manager. Exit, below, notifies first and
            // then hides.
            m_panelManager.HideCurrentPanel();
            m_panelManager.OnAcceptTermsAndConditions();
        }

        private void OnExitClicked(GameObject button)
        {
            m_panelManager.OnExitTermsAndConditions();
            m_panelManager.HideCurrentPanel();
        }
    }
}
