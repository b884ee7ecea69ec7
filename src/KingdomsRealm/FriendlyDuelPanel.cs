/*
 * Two friendly-duel dialogs count down the timeout given to Setup and close themselves once less
 * than one second remains. The confirm panel answers a friend's duel request: its buttons send a
 * decline, postpone or accept response through ClientRealmState and then hide the panel. Accept is
 * enabled only while no request problem is reported, and running out of time sends a None
 * response. The request panel only shows the friend's name and the countdown, and hides without
 * sending anything.
 */
using KingdomsClient;
using UnityEngine;

namespace KingdomsRealm
{
    public class FriendlyDuelConfirmPanel : GamePanel
    {
        public FriendlyDuelConfirmPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.FriendlyDuelConfirmPanel, null)
        {
            SetTitle(LocalizedStringID.FriendlyDuel_Title);
            InitialiseLabel("TimeTitle", LocalizedStringID.FriendlyDuel_TimeLeft);            
            InitialiseButton("Decline", OnDeclineButtonClicked, null, LocalizedStringID.FriendlyDuel_Action_Decline);
            InitialiseButton("NotReady", OnNotReadyButtonClicked, null, LocalizedStringID.FriendlyDuel_Action_NotReady);
            m_acceptButton = InitialiseButton("Accept", OnAcceptButtonClicked, OnAcceptButtonClickedDisabled, LocalizedStringID.FriendlyDuel_Action_Accept);

            // Lays out the buttons once, after all three have been initialised.
            var buttonsGrid = TransformHelpers.FindIncludingInactive(Transform, "Buttons").GetComponent<UIGridExtended>();
            buttonsGrid.Reposition();
        }

        private readonly UIButton m_acceptButton;

        private FriendDetails m_friend;

        private float m_timeoutSeconds;

        /// <summary>
        /// Returns false without changing the panel when friend details are not loaded. An unknown
        /// friend ID still succeeds, with the name shown as Unknown and m_friend left null.
        /// </summary>
        public bool Setup(int friendID, float timeoutSeconds)
        {
            if (ClientRealmState.FriendsDetails == null)
            {
                return false;
            }
            m_timeoutSeconds = timeoutSeconds;
            m_friend = ClientRealmState.FriendsDetails.GetFriend(friendID);
            var playerName = m_friend != null ? m_friend.Name : "Unknown";
            InitialiseLabel("Message", string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.FriendlyDuel_Description), playerName));

            return true;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // Checked every frame, so the accept button follows changes in the duel preconditions
            // while the dialog is open.
            m_acceptButton.isEnabled = ClientRealmState.GetFriendlyDuelRequestProblem(m_friend) ==
                                       LocalizedStringID.None;
            
            // The countdown is clamped at zero and the label shows truncated whole seconds: 30
            // seconds with a 0.5 second frame becomes 29.5 and displays 29.
            m_timeoutSeconds = Mathf.Max(0.0f, m_timeoutSeconds - deltaTime);
            TransformHelpers.FindIncludingInactive(Transform, "Time").GetComponent<UILabel>().text = ((int)m_timeoutSeconds).ToString();

            // Because the panel closes below 1 rather than at 0, the label only reads 0 in the
            // frame that also closes the panel.
            if (m_timeoutSeconds < 1.0f)
            {
                ClientRealmState.IssueOrderDuelRequestConfirm(FriendlyDuelResponseType.None);
                GamePanelManager.HideCurrentPanel(false);
            }
        }

        private void OnDeclineButtonClicked(GameObject button)
        {
            ClientRealmState.IssueOrderDuelRequestConfirm(FriendlyDuelResponseType.Decline);
            GamePanelManager.HideCurrentPanel(false);
        }

        private void OnNotReadyButtonClicked(GameObject button)
        {
            ClientRealmState.IssueOrderDuelRequestConfirm(FriendlyDuelResponseType.Postpone);
            GamePanelManager.HideCurrentPanel(false);
        }

        private void OnAcceptButtonClicked(GameObject button)
        {
            ClientRealmState.IssueOrderDuelRequestConfirm(FriendlyDuelResponseType.Accept);
            GamePanelManager.HideCurrentPanel(false);
        }

        /// <summary>
        /// Runs when accept is pressed while disabled and shows the reason the duel cannot start.
        /// </summary>
        private void OnAcceptButtonClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowFriendlyDuelRequestProblemMessage(m_friend);
        }
    }

    public class FriendlyDuelRequestPanel : GamePanel
    {
        public FriendlyDuelRequestPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.FriendlyDuelRequestPanel, null)
        {
            SetTitle(LocalizedStringID.FriendlyDuel_Title);
            InitialiseLabel("TimeTitle", LocalizedStringID.FriendlyDuel_TimeLeft);
        }

        private float m_timeoutSeconds;

        /// <summary>
        /// Stores the countdown and shows the friend's name, or Unknown if the ID is not found.
        /// </summary>
        public void Setup(int friendID, float timeoutSeconds)
        {
            m_timeoutSeconds = timeoutSeconds;
            var friend = ClientRealmState.FriendsDetails.GetFriend(friendID);
            var playerName = friend != null ? friend.Name : "Unknown";
            InitialiseLabel("Message", string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.FriendlyDuel_RequestDescription), playerName));
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            m_timeoutSeconds = Mathf.Max(0.0f, m_timeoutSeconds - deltaTime);
            TransformHelpers.FindIncludingInactive(Transform, "Time").GetComponent<UILabel>().text = ((int)m_timeoutSeconds).ToString();

            // Times out without issuing any response order.
            if (m_timeoutSeconds < 1.0f)
            {
                GamePanelManager.HideCurrentPanel(false);
            }
        }
    }
}
