/*
 * PanelManager for the login screen that forwards every panel request to the Login object it was
 * built with, and takes its dynamic texture manager from that Login.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class LoginPanelManager : PanelManager
    {
        private readonly Login m_login;

        public LoginPanelManager(Login login, LanguageManager languageManager)
            : base(login.DynamicTextureManager)
        {
            m_login = login;
        }

        /// <summary>
        /// Visibility is read from Login rather than tracked here.
        /// </summary>
        public override bool AreOptionsPanelsVisible
        {
            get
            {
                return m_login.AreOptionsPanelsVisible;
            }
        }

        public void FrameStepUpdate(float deltaTime)
        {
        }

        public override void HideAllPanels()
        {
            // Passes false here but true from HideCurrentPanel, which ignores its toOpenAnother
            // argument.
            m_login.HideCurrentPanel(false);
        }

        public override void HideCurrentPanel(bool toOpenAnother = false)
        {
            m_login.HideCurrentPanel(true);
        }

        public override void ShowGameOptionsPanel()
        {
            m_login.ShowGameOptionsPanel();
        }

        public override void ShowTermsOfServicePanel(System.Collections.Generic.List<TermsOfServicePanel.TermsOfServiceSelectionType> type, int preseletedIndex)
        {
            m_login.ShowTermsOfServicePanel(type, preseletedIndex);
        }

        public override void ShowGameMenuPanel()
        {
            m_login.ShowGameMenuPanel();
        }

        public override void ShowCreditsPanel()
        {
            m_login.ShowCreditsPanel();
        }

        public override void OnAcceptTermsAndConditions()
        {
            // Base handling runs before the Login object reacts to the acceptance.
            base.OnAcceptTermsAndConditions();
            m_login.OnAcceptTermsAndConditions();
        }

        public override void OnExitTermsAndConditions()
        {
            // Unlike acceptance, exit skips the base class handler.
            m_login.OnExitTermsAndConditions();
        }
    }
}
