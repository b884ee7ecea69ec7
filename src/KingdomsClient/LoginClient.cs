/*
 * Defines the abstract client for account operations and a small on-screen message bar.
 * LoginClient.Create picks the concrete implementation, built with the login box address from the
 * client settings. Callers start an operation through one of the abstract methods, none of which
 * returns a value, and get outcomes back from Update as a LoginCallResult. That result carries a
 * ReturnCode, the OperationType it belongs to and any localized error IDs. MessageBar shows one
 * message at a time, counts it down from FrameStepUpdate and plays queued messages in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    internal abstract class LoginClient
    {
        protected LoginClient()
        {
        }
        /// <summary>
        /// Callers get instances only through this factory because the constructor is protected;
        /// the login box address is read from the client settings on each call.
        /// </summary>
        public static LoginClient Create()
        {
            return new TWASLoginClient(Client.ClientSettings.LoginBoxAddress);
        }

        public enum OperationType
        {
            GetRealmServerAddress,
            GetBattleServerAddress,
            GetClientID,
            StartTrial,
            ContinueTrial,
            Login,
            Register,
            RefreshToken,
            Link,
            Validate,
            RefreshSession,
            ResendActivationEmail
        }

        public enum ReturnCode
        {
            Success,
            AccountAlreadyExists,
            AccountAlreadyHasRealm,
            PasswordNotComplexEnough,
            BadCredentials,
            UserIsDisabled,
            AccountIsLocked,
            TimeOut,
            Unknown
        }

        /// <summary>
        /// Outcome of one operation: Result is the coarse code, LastOperation tells the caller
        /// which request it answers, and the error list holds localized string IDs that the caller
        /// turns into text.
        /// </summary>
        public class LoginCallResult
        {
            public LoginClient.ReturnCode Result;
                        
            public LoginClient.OperationType LastOperation;
                     
            public string RawOutputValue;

            /// <summary>
            /// Errors keep the order they were added in, which GetFirstError and GetErrorMessage
            /// depend on; duplicates are kept.
            /// </summary>
            protected List<LocalizedStringID> m_localizedErrorStrings = new List<LocalizedStringID>();

            public string ReturnValue;
            

            /// <summary>
            /// Detects a disabled account from the error list rather than from Result, so it is
            /// true only when the not-active message ID was added.
            /// </summary>
            public virtual bool IsUserDisabled
            {
                get
                {
                    if (m_localizedErrorStrings != null
                        && m_localizedErrorStrings.Contains(LocalizedStringID.Login_Message_Resp_not_active))
                        return true;

                    return false;
                }
            }

            /// <summary>
            /// Returns LocalizedStringID.None when there are no errors, so callers can compare
            /// against None instead of checking a count.
            /// </summary>
            public LocalizedStringID GetFirstError()
            {
                if (m_localizedErrorStrings == null || m_localizedErrorStrings.Count == 0)
                {
                    return LocalizedStringID.None;
                }

                return m_localizedErrorStrings.First();
            
            }

            /// <summary>
            /// Translates every error ID through the given LanguageManager and joins them with a
            /// comma and a space, e.g. errors A and B give "A, B"; an empty list gives an empty
            /// string.
            /// </summary>
            public string GetErrorMessage(LanguageManager languageManager)
            {
                
                if (m_localizedErrorStrings == null || m_localizedErrorStrings.Count == 0)
                {
                    return string.Empty;
                }

                var errorStrings = new string[m_localizedErrorStrings.Count];
                int i = 0;
                foreach (var error in m_localizedErrorStrings)
                {
                    errorStrings[i++] = languageManager.GetLocalizedString(error);
                }

                return string.Join(", ", errorStrings);
            }

            /// <summary>
            /// Returns a new array, so callers cannot change this result's error list through it.
            /// </summary>
            public LocalizedStringID[] GetErrorMessages()
            {
                return m_localizedErrorStrings.ToArray();
            }

            public void AddErrorID(LocalizedStringID error)
            {
                m_localizedErrorStrings.Add(error);
            }
        }

        /// <summary>
        /// The operations below return nothing; their results reach the caller through this
        /// method's LoginCallResult.
        /// </summary>
        public abstract LoginCallResult Update();
        public abstract void StartTrial();
        public abstract void ContinueTrial(string token);
        public abstract void Register(AccountDetails account);
        public abstract void RefreshToken(string refreshToken);
        public abstract void Login(AccountDetails account, bool disableCredentialSave = false);
        public abstract void Validate(string token, string session = "");
        public abstract void GetRealmServerAddress(string session);
        public abstract void GetBattleServerAddress(string session);
        public abstract void Link(string session, string token, string guid);
        public abstract void RefreshSession(string session);
        public abstract void ResendActivationEmail(string email);
        public abstract void LoginAndLink(OperationType operation, string session, string email, string password, bool acceptsMarketing = false);
        public abstract void RegisterAndLink(OperationType operation, string session, string email, string password, bool acceptsMarketing = false);
    }

    /// <summary>
    /// Single-line message bar: only one message is visible, and messages added with QueueMessage
    /// wait until the current one's time runs out.
    /// </summary>
    public class MessageBar
    {
        private readonly GameObject m_gameObject;
        private readonly UILabel m_messageLabel;

        /// <summary>
        /// Seconds until the current message ends; zero or less means no countdown is running.
        /// </summary>
        private float m_showTimeLeft;
        private readonly Queue<string> m_queuedMessages = new Queue<string>();

        public MessageBar(GameObject gameObject)
        {
            m_gameObject = gameObject;
            // Lookups include inactive children, since the bar may be hidden when it is
            // constructed.
            m_messageLabel = TransformHelpers.FindIncludingInactive(gameObject.transform, "MessageLabel").GetComponent<UILabel>();

            var messageBarPanelTransform = TransformHelpers.FindIncludingInactive(gameObject.transform, "MessageBarPanel");
            var button = messageBarPanelTransform.GetComponent<UIButtonClick>();
            button.OnClicked = OnBarClicked;

            // On small screens the panel uses the small-screen scale, but only when realm UI
            // settings exist; otherwise the scale is 1.
            if (Client.IsSmallScreen)
                messageBarPanelTransform.transform.localScale = Vector3.one * (ClientRealm.RealmUISettings != null ? Client.DisplaySettings.SmallScreenSettings.MessageBarScale : 1);

            // Label width is 90% of the screen width converted into UI pixels, e.g. 1000 screen
            // pixels at an adjustment of 1 give 900.
            m_messageLabel.width = (int)(Screen.width * ClientComponent.UIRoot.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.height) * 0.9f);
        }

        /// <summary>
        /// Replaces whatever is showing at once, without touching the queue; overlay puts the bar
        /// on the overlay layer instead of the base UI layer.
        /// </summary>
        public void ShowMessage(string message, bool overlay = false, float extraTime = 0, bool truncateNumbers = true)
        {
            NGUITools.SetLayer(m_gameObject, overlay ? UIManager.UIOverlayLayer : UIManager.UIBaseLayer);
            m_messageLabel.truncateNumbers = truncateNumbers;
            SetMessage(message, extraTime);
            NGUITools.SetActive(m_gameObject, true);
        }

        /// <summary>
        /// Must be called every frame with the elapsed seconds. When the countdown crosses zero,
        /// the next queued message starts with no extra time, or the bar hides if the queue is
        /// empty.
        /// </summary>
        public void FrameStepUpdate(float deltaTime)
        {
            if (m_showTimeLeft <= 0.0f)
                return;

            m_showTimeLeft -= deltaTime;
            if (m_showTimeLeft <= 0.0f)
            {
                if (m_queuedMessages.Count > 0)
                    SetMessage(m_queuedMessages.Dequeue(), 0f);
                else
                    Hide();
            }
        }

        /// <summary>
        /// Messages wait only while the bar is active; when it is hidden the message is shown at
        /// once.
        /// </summary>
        public void QueueMessage(string message)
        {
            if (IsVisible)
                m_queuedMessages.Enqueue(message);
            else
                ShowMessage(message);
        }

        public void Hide()
        {
            NGUITools.SetActive(m_gameObject, false);
        }

        private bool IsVisible
        {
            get { return m_gameObject.activeSelf; }
        }

        private void SetMessage(string message, float extraTime)
        {
            m_messageLabel.text = message;
            // Display time is extraTime plus the larger of 2 seconds and 0.05 s per character: 100
            // characters give 5 s and 20 characters give 2 s.
            m_showTimeLeft = extraTime + Mathf.Max(2f, message.Length * 0.05f);
        }

        private void OnBarClicked(GameObject button)
        {
            Hide();
        }
    }
}
