/*
 * Drives a pair of tutorial advisor panels, one big and one small, found by name under the UI
 * root, so that at most one of them shows the current message. Show records the panel type and
 * message, then either displays it at once or leaves a countdown for Update to consume. Update
 * must therefore run every frame, both for delayed messages to appear and for the panels to fade
 * in. A click on either panel's button is passed to the owner's callback, tagged with whichever
 * panel is on screen.
 */
namespace KingdomsClient
{
    using UnityEngine;

    class BattleAdvisor
    {
        public enum ShowType
        {
            Big,
            Small
        }

        public delegate void ButtonClickedCallback(ShowType showType);

        private readonly AdvisorBattlePanel m_panelSmall;
        private readonly AdvisorBattlePanel m_panelBig;
        private readonly ButtonClickedCallback m_buttonClickedCallback;

        private float m_showDelay;
        private LocalizedStringID m_showMessageID;
        private ShowType m_showType;

        public BattleAdvisor(ButtonClickedCallback buttonClickedCallback, bool flashButton)
        {
            var advisorBigObject = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "TutorialAdvisorBig").gameObject;
            // Only the big panel can flash its button; the small one is always built with flashing
            // off.
            m_panelBig = new AdvisorBattlePanel(advisorBigObject, flashButton, OnPanelButtonClicked);
            var advisorSmallObject = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "TutorialAdvisorSmall").gameObject;
            m_panelSmall = new AdvisorBattlePanel(advisorSmallObject, false, OnPanelButtonClicked);
            m_buttonClickedCallback = buttonClickedCallback;
        }

        public bool IsVisible
        {
            get { return m_panelBig.IsVisible || m_panelSmall.IsVisible; }
        }

        /// <summary>
        /// A delay above zero only stores the request; a later Show before it expires replaces the
        /// stored type and message.
        /// </summary>
        public void Show(ShowType showType, LocalizedStringID messageID, float delay = 0)
        {
            m_showDelay = delay;
            m_showMessageID = messageID;
            m_showType = showType;

            if (delay <= 0.0f)
            {
                ShowImmediately();
            }
        }

        public void Update(float deltaRealtime)
        {
            // Counts down a pending delay in real time; e.g. a 0.5 delay with 0.2 frames shows on
            // the third frame, when the remainder reaches -0.1.
            if (m_showDelay > 0.0f)
            {
                m_showDelay -= deltaRealtime;
                if (m_showDelay <= 0.0f)
                {
                    ShowImmediately();
                }
            }
            m_panelSmall.FramestepUpdate(deltaRealtime);
            m_panelBig.FramestepUpdate(deltaRealtime);
        }

        public void Hide()
        {
            m_panelBig.Hide();
            m_panelSmall.Hide();
        }

        /// <summary>
        /// Shows the requested panel and hides the other, so the two stay mutually exclusive; the
        /// small panel is shown without its button.
        /// </summary>
        private void ShowImmediately()
        {
            if (m_showType == ShowType.Big)
            {
                m_panelBig.Show(m_showMessageID);
                m_panelSmall.Hide();
            }
            else
            {
                m_panelBig.Hide();
                m_panelSmall.Show(m_showMessageID, false);
            }
        }

        private void OnPanelButtonClicked(GameObject button)
        {
            // Reports Big while the big panel is active, otherwise Small.
            m_buttonClickedCallback(!m_panelBig.IsVisible ? ShowType.Small : ShowType.Big);
        }
    }
}
