/*
 * Runs a screen that holds two forms, one to create a new account and one to sign in to an
 * existing one, together with a marketing opt-in toggle, an exit button, a legal-documents link
 * and a modal message box. The nested section classes check their input as it is typed, and pass
 * it to the panel when their submit button is clicked. The panel then either shows an error in the
 * message box or starts a call on the login client. Each frame step polls that client and hands
 * any finished result to ParseLoginClientResult, then works out again which controls are enabled.
 * While m_waitingResponse is set or the message box is open, both sections, the exit button and
 * the toggle are disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;


namespace KingdomsClient
{
    public class RegistrationPanel : GamePanel
    {
        /// <summary>
        /// Minimum password length in characters. The live AllFieldsValid checks and the
        /// submit-time checks both use it, and it is inserted into the too-short message, so a
        /// 7-character password fails and an 8-character one passes.
        /// </summary>
        private const int PasswordLengthMinimum = 8;

        /// <summary>
        /// Creates both network clients, then finds each UI child by name, including inactive ones.
        /// It fills their labels with localized text and wires the click callbacks. The sections
        /// are built after the title label is set, and before the message box is looked up.
        /// </summary>
        public RegistrationPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.RegistrationPanel, null)
        {
            m_tncClient = TnCClient.Create();
            m_loginClient = LoginClient.Create();

            UILabel titleLabel = TransformHelpers.FindIncludingInactive(Transform, "HeaderTitle").GetComponent<UILabel>();
            titleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_Registration);

            m_newAccountSection = new NewAccountSection(this);
            m_existingAccountSection = new ExistingAccountSection(this);

            m_exitButton = TransformHelpers.FindIncludingInactive(Transform, "Exit").GetComponent<UIButton>();
            m_exitButton.transform.GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

            m_messageBox = TransformHelpers.FindIncludingInactive(Transform, "MessageBox").gameObject;
            // The box starts hidden, so IsMessageBoxActive is false at first and does not block
            // input. ShowMessageBox turns it on and OnMessageBoxOKClicked turns it off again.
            NGUITools.SetActive(m_messageBox, false);

            Transform OKButton = TransformHelpers.FindIncludingInactive(m_messageBox.transform, "OKButton");
            OKButton.GetComponent<UIButtonClick>().OnClicked = OnMessageBoxOKClicked;
            TransformHelpers.FindIncludingInactive(OKButton, "OKLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_ConnectionErrorOK);

            TransformHelpers.FindIncludingInactive(Transform, "OR").GetComponent<UILabel>().text =
                LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Or);

            Transform leftButton = TransformHelpers.FindIncludingInactive(Transform, "GovernedByLeft");
            leftButton.GetComponent<UILabel>().text =
                LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_TermsOfService);

            Transform rightButton = TransformHelpers.FindIncludingInactive(Transform, "GovernedByRight");
            rightButton.GetComponent<UILabel>().text =
                LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_TermsOfService_Policies);

            // Only the right-hand label gets a click handler; the left-hand one only shows text.
            rightButton.GetComponent<UIButtonClick>().OnClicked = OnLegalClicked;

            m_optInToggle = TransformHelpers.FindIncludingInactive(Transform, "OptInToggle").GetComponent<UIToggle>();
            // On small screens the whole toggle is scaled uniformly by a display setting, which
            // also scales its collider area.
            if (Client.IsSmallScreen)
            {
                m_optInToggle.transform.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.RegistrationToggleScale;
            }
            m_optInToggle.GetComponent<UIToggleClick>().OnToggleClicked = OnOptInToggled;
            TransformHelpers.FindIncludingInactive(Transform, "OptInText").GetComponent<UILabel>().text =
                LanguageManager.GetLocalizedString(LocalizedStringID.Registration_OptIn);

            m_panelState = PanelState.None;
        }

        /// <summary>
        /// Read by UpdateButtonStates each frame. An open box disables every other input, which
        /// makes it act as a modal dialog.
        /// </summary>
        private bool IsMessageBoxActive
        {
            get
            {
                return NGUITools.GetActive(m_messageBox);
            }
        }

        /// <summary>
        /// Stores the toggle's value. OnRegisterClicked passes it to TryRegister, and
        /// UpdateButtonStates reads it to decide whether to tint the tick sprite. Sign-in ignores
        /// it.
        /// </summary>
        private void OnOptInToggled(bool on)
        {
            m_acceptsMarketing = on;
        }

        /// <summary>
        /// Handles one finished login-client call. A successful Link stores the returned value and
        /// hides the panel, and a successful ResendActivationEmail shows an informational box. Any
        /// other successful operation, such as Login or Register, does nothing here. On failure, a
        /// Login result is titled "unable to sign in" and anything else "unable to register". A
        /// Link failure instead takes its title from the operation of the previously handled
        /// result. For example, a Login result followed by a failed Link shows the sign-in title.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result)
        {
            if (result.Result == LoginClient.ReturnCode.Success)
            {
                switch (result.LastOperation)
                {
                    case LoginClient.OperationType.Link:
                        {
                            // The returned value becomes m_guid, the user key for the
                            // legal-document calls.
                            m_guid = result.ReturnValue;

                            // Trial data is cleared first, then the email is saved as the login
                            // name with an empty second value and false. Finally the realm state
                            // is told that the account is registered.
                            ClientProfile.ClearTrialData();
                            ClientProfile.SetLoginData(m_username, String.Empty, false);

                            ClientRealmState.IssueAccountRegisteredOrder();

                            
                            HideCurrentPanel();
                            // Clearing the flag lets UpdateButtonStates enable the controls again,
                            // unless a message box is open.
                            m_waitingResponse = false;
                            break;
                        }
                    case LoginClient.OperationType.ResendActivationEmail:
                    {
                        // Informational only: the panel stays open and no state changes apart from
                        // the message box.
                        ShowMessageBox(LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_Email),
                                        LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_Congratulations));
                        break;
                    }
                } // End switch result.LastOperation
            }
            else
            {
                string errorCategory = result.LastOperation == LoginClient.OperationType.Login ? LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToSignIn) :
                                                                                                 LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister);
                if (result.LastOperation == LoginClient.OperationType.Link)
                {
                    errorCategory = m_previousLoginCallType == LoginClient.OperationType.Login ? LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToSignIn) :
                                                                                                 LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister);
                    // Leaves the WaitingGuid state that TrySignIn set, so the panel returns to its
                    // idle state.
                    m_panelState = RegistrationPanel.PanelState.None;
                }

                
                m_waitingResponse = false;
                // The box title is the localized category chosen above, and the body is the
                // result's own error text localized with the panel's LanguageManager.
                ShowMessageBox(errorCategory, result.GetErrorMessage(LanguageManager));
                
            }

            // Recorded for both success and failure, so the next Link result can be titled by this
            // operation.
            m_previousLoginCallType = result.LastOperation;
        }

        /// <summary>
        /// Closes the message box, and closes the whole panel as well when the state is Registered
        /// or SignedIn.
        /// </summary>
        private void OnMessageBoxOKClicked(UnityEngine.GameObject button)
        {
            NGUITools.SetActive(m_messageBox, false);

            if (m_panelState == PanelState.Registered || m_panelState == PanelState.SignedIn)
            {
                GamePanelManager.HideCurrentPanel();
            }
        }

        public void OnExitTermsAndConditions()
        {

        }

        /// <summary>
        /// Accepts each document in m_userSpecificLegalDocuments under m_guid, then hides the
        /// current panel. The list starts empty, so if nothing was fetched no document is accepted.
        /// </summary>
        public void OnAcceptTermsAndConditions()
        {
            foreach (LegalDocument it in m_userSpecificLegalDocuments)
            {
                m_tncClient.AcceptLegalDocument(m_guid, it);
            }
            GamePanelManager.HideCurrentPanel();
        }

        /// <summary>
        /// Rejects an invalid email or a short password with one generic bad-credentials message
        /// that does not say which check failed. Otherwise it moves to WaitingGuid, remembers the
        /// email as the username and starts LoginAndLink with the session id. The result arrives
        /// later through PanelFrameStepUpdate.
        /// </summary>
        void TrySignIn(string email, string password, bool acceptsMarketing)
        {
            if ( !IsUserEmailValid(email, email) || PasswordTooShort(password))
            {
                ShowMessageBox(LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToSignIn), 
                               LanguageManager.GetLocalizedString(LocalizedStringID.Login_Message_Resp_BadCredentials));
                return;
            }

            m_panelState = RegistrationPanel.PanelState.WaitingGuid;
            m_username = email;
            m_loginClient.LoginAndLink(LoginClient.OperationType.Login, Client.ClientSettings.SessionID, email, password, acceptsMarketing);
        }

        /// <summary>
        /// Checks run in order: the two emails must be equal, the email must match the pattern, and
        /// the password must be long enough. The first failure shows its message and returns. For
        /// example, differing emails with a 3-character password report only the mismatch.
        /// </summary>
        void TryRegister(string email, string confirmedEmail, string password, bool acceptsMarketing)
        {
            if (email != confirmedEmail)
            {
                ShowMessageBox(LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister),
                               LanguageManager.GetLocalizedString(LocalizedStringID.CreateAccount_Message_EmailDiffer));
                return;
            }

            if (!IsUserEmailValid(email, confirmedEmail))
            {
                ShowMessageBox(LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister), 
                               LanguageManager.GetLocalizedString(LocalizedStringID.CreateAccount_Message_UserNameTooShort));
                return;
            }

            if (PasswordTooShort(password))
            {
                ShowMessageBox(LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister),
                               string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.CreateAccount_Message_PasswordTooShort), PasswordLengthMinimum));
                return;
            }

            m_username = email;
            m_loginClient.RegisterAndLink(LoginClient.OperationType.Register, Client.ClientSettings.SessionID, email, password, acceptsMarketing);
            // Set once the call has started, which disables the controls. ParseLoginClientResult
            // clears it on a successful Link or on any failure.
            m_waitingResponse = true;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            //Update rewards text
            UILabel registerLabel = TransformHelpers.FindIncludingInactive(Transform, "PleaseRegisterLabel").GetComponent<UILabel>();
            // Fills the template with the registration gold amount, read from the settings array
            // at the index of the RegistrationGold reward type cast to int.
            registerLabel.text = String.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_Register), 
                                               m_clientRealm.BattleSystemSettings.GoldAwardedToPlayers[(int)BattleSystemSetup.PlayerGoldRewardTypes.RegistrationGold]);

            if (m_loginClient != null)
            {
                // Update returns null while no call has finished; a non-null value is one result
                // to handle.
                var clientResult = m_loginClient.Update();
                if (clientResult != null)
                {
                    ParseLoginClientResult(clientResult);
                }
            }

            // Runs after the result is handled, so a cleared m_waitingResponse or a newly opened
            // box changes the controls in the same frame.
            UpdateButtonStates();
        }

        public override void Show(bool fade = false)
        {
            base.Show(fade);
            // The exit button is switched on each time the panel is shown.
            NGUITools.SetActive(m_exitButton.gameObject, true);
        }

        public override void Hide(bool fade = false)
        {
            // Forwards to the base only when the panel is not already Hidden, so hiding it twice
            // does nothing the second time.
            if (m_state != StateType.Hidden)
            {
                base.Hide(fade);
            }
        }

        /// <summary>
        /// Hides this panel and opens the terms panel with three document types in this order:
        /// terms of service, end-user licence agreement, privacy policy.
        /// </summary>
        private void OnLegalClicked(UnityEngine.GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            GamePanelManager.ShowTermsOfServicePanel(new List<TermsOfServicePanel.TermsOfServiceSelectionType>
                                                         {
                                                             TermsOfServicePanel.TermsOfServiceSelectionType.TermsOfService,
                                                             TermsOfServicePanel.TermsOfServiceSelectionType.EndUserLicenseAgreement,
                                                             TermsOfServicePanel.TermsOfServiceSelectionType.PrivacyPolicy
                                                         }, 0);
        }

        private void OnExitClicked(UnityEngine.GameObject button)
        {
            

            GamePanelManager.HideCurrentPanel();
        }

        private bool PasswordTooShort(string password1)
        {
            // A strict less-than, so a length equal to the minimum passes.
            return (password1.Length < PasswordLengthMinimum);
        }

        private bool IsUserEmailValid(string email, string confirmedEmail)
        {
            return CheckValidEmailAddress(email);
        }

        protected bool CheckValidEmailAddress(string email)
        {
            Regex regex = new Regex(@"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?", RegexOptions.IgnoreCase);
            return regex.IsMatch(email);
        }

        /// <summary>
        /// Controls are enabled only when no response is pending and no message box is open. The
        /// section buttons and colliders, the exit button and the toggle collider follow that
        /// value, and the toggle sprites turn grey when disabled and white when enabled. The tick
        /// is tinted only while m_acceptsMarketing is true.
        /// </summary>
        private void UpdateButtonStates()
        {
            var isEnabled = !m_waitingResponse && !IsMessageBoxActive;

            m_newAccountSection.Enabled = m_existingAccountSection.Enabled = isEnabled;

            m_exitButton.isEnabled = isEnabled;
            m_optInToggle.GetComponent<BoxCollider>().enabled = isEnabled;
            m_optInToggle.transform.FindIncludingInactive("Background").GetComponent<UISprite>().color = (isEnabled == false) ? Color.grey : Color.white;
            if (m_acceptsMarketing == true)
            {
                m_optInToggle.transform.FindIncludingInactive("Tick").GetComponent<UISprite>().color = (isEnabled == false) ? Color.grey : Color.white;
            }

            m_optInToggle.transform.FindIncludingInactive("BackgroundDark").GetComponent<UISprite>().color = (isEnabled == false) ? Color.grey : Color.white;

            // When disabled, the section setters have already turned off every UIButton, including
            // submit. When enabled, each submit button follows its form's validity; for example,
            // differing emails keep Register off.
            if (isEnabled)
            {
                m_newAccountSection.SubmitEnabled = m_newAccountSection.AllFieldsValid;
                m_existingAccountSection.SubmitEnabled = m_existingAccountSection.AllFieldsValid;
            }
        }

        /// <summary>
        /// Activates the box before filling its header and body. Its being active is enough to
        /// disable all other input through IsMessageBoxActive.
        /// </summary>
        private void ShowMessageBox(string title, string message)
        {
            NGUITools.SetActive(m_messageBox, true);
            m_messageBox.transform.FindIncludingInactive("HeaderTitle").GetComponent<UILabel>().text = title;
            m_messageBox.transform.FindIncludingInactive("MessageLabel").GetComponent<UILabel>().text = message;
        }

        /// <summary>
        /// Replaces the document list with the latest set for m_guid. Returns true only when the
        /// list is non-null and has at least one entry.
        /// </summary>
        private bool FetchLatestLegalDocumentsForUser()
        {
            m_userSpecificLegalDocuments = m_tncClient.GetLatestTnCForUser(m_guid);

            return m_userSpecificLegalDocuments != null && m_userSpecificLegalDocuments.Count > 0;
        }

        #region Account sections

        /// <summary>
        /// Base for both forms. It wraps a named child transform, finds its email and password
        /// inputs, and exposes their text. Subclasses provide the validity test and the
        /// submit-button setter that UpdateButtonStates calls each frame.
        /// </summary>
        abstract class AccountSection
        {
            protected readonly GameObject m_emailField;
            protected readonly GameObject m_passwordField;

            protected AccountSection(RegistrationPanel registrationPanel, Transform section)
            {
                SectionTransform = section;
                RegistrationPanel = registrationPanel;

                m_emailField = section.FindIncludingInactive("EmailInput").gameObject;
                m_passwordField = section.FindIncludingInactive("PasswordInput").gameObject;
            }

            public bool Enabled
            {
                set
                {
                    // GetComponentsInChildren without arguments skips inactive children, so only
                    // active buttons and colliders under the section are changed.
                    foreach (var button in SectionTransform.GetComponentsInChildren<UIButton>())
                        button.isEnabled = value;

                    foreach(var collider in SectionTransform.GetComponentsInChildren<BoxCollider>())
                        collider.enabled = value;
                }
            }

            public string Email
            {
                get { return m_emailField.GetComponent<UIInput>().value.Replace("|", String.Empty); }
            }

            protected string Password
            {
                get { return m_passwordField.GetComponent<UIInput>().value.Replace("|", String.Empty); }
            }

            public abstract bool AllFieldsValid { get; }
            public abstract bool SubmitEnabled { set; }

            protected Transform SectionTransform { get; private set; }
            protected RegistrationPanel RegistrationPanel { get; private set; }
            /// <summary>
            /// Forwards to the owning panel, so the sections share its localization.
            /// </summary>
            protected LanguageManager LanguageManager { get { return RegistrationPanel.LanguageManager; } }
        }

        /// <summary>
        /// Registration form with a confirm-email field. The register button runs OnRegisterClicked
        /// whether it is enabled or disabled, so clicking an incomplete form shows TryRegister's
        /// specific error message.
        /// </summary>
        class NewAccountSection : AccountSection
        {
            private readonly GameObject m_confirmEmailField;
            private readonly RegistrationPanel m_parentPanel;

            public NewAccountSection(RegistrationPanel parentPanel)
                : base(parentPanel, parentPanel.Transform.FindIncludingInactive("NewAccount"))
            {
                m_parentPanel = parentPanel;

                SectionTransform.FindIncludingInactive("Heading")
                                .FindIncludingInactive("Label")
                                .GetComponent<UILabel>()
                                .text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Header_RegisterNewAccount);

                m_confirmEmailField = SectionTransform.FindIncludingInactive("ConfirmEmailInput").gameObject;

                m_emailField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Email);
                m_confirmEmailField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_ConfirmEmail);
                m_passwordField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Password);

                UILabel buttonLabel = SectionTransform.FindIncludingInactive("RegisterLabel").GetComponent<UILabel>();
                buttonLabel.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Register);

                SectionTransform.FindIncludingInactive("RegisterButton").GetComponent<UIButtonClick>().OnClicked = OnRegisterClicked;
                SectionTransform.FindIncludingInactive("RegisterButton").GetComponent<UIButtonClick>().OnClickedDisabled = OnRegisterClicked;

                SectionTransform.FindIncludingInactive("PasswordQuery").GetComponent<UIButtonClick>().OnClicked = OnPasswordQueryClicked;
            }

            public override bool AllFieldsValid
            {
                get
                {
                    return !String.IsNullOrEmpty(Email) &&
                            RegistrationPanel.CheckValidEmailAddress(Email) &&
                            !String.IsNullOrEmpty(ConfirmedEmail) &&
                            ConfirmedEmail == Email &&
                            !String.IsNullOrEmpty(Password) &&
                            !RegistrationPanel.PasswordTooShort(Password);
                }
            }

            public override bool SubmitEnabled
            {
                set { SectionTransform.FindIncludingInactive("RegisterButton").GetComponent<UIButton>().isEnabled = value; }
            }

            private string ConfirmedEmail
            {
                get { return m_confirmEmailField.GetComponent<UIInput>().value.Replace("|", String.Empty); }
            }

            /// <summary>
            /// Shows the password rules in the message box, which blocks other input until OK is
            /// pressed.
            /// </summary>
            private void OnPasswordQueryClicked(GameObject button)
            {
                RegistrationPanel.ShowMessageBox(LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_Password),
                                LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Message_PasswordRules));
            }

            private void OnRegisterClicked(GameObject button)
            {
                // Reads the opt-in flag straight from the parent's private field, which a nested
                // class is allowed to do.
                RegistrationPanel.TryRegister(Email, ConfirmedEmail, Password, m_parentPanel.m_acceptsMarketing);
            }
        }

        /// <summary>
        /// Sign-in form with only email and password. Sign-in runs on both enabled and disabled
        /// clicks, and the forgot-password label opens a web page in the system browser.
        /// </summary>
        private class ExistingAccountSection : AccountSection
        {
            public ExistingAccountSection(RegistrationPanel parentPanel)
                : base(parentPanel, parentPanel.Transform.FindIncludingInactive("ExistingAccount"))
            {
                SectionTransform.FindIncludingInactive("Heading")
                                .FindIncludingInactive("Label")
                                .GetComponent<UILabel>()
                                .text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Header_SignIn);

                SectionTransform.FindIncludingInactive("RegisterLabel")
                                .GetComponent<UILabel>()
                                .text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_SignIn);

                m_emailField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Email);
                m_passwordField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_EnterPassword);

                UILabel forgotPassword = SectionTransform.FindIncludingInactive("ForgotPassword").GetComponent<UILabel>();
                forgotPassword.text = "[0066FF][u]" + parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_ForgotPassword) + "[/u][-]";

                SectionTransform.FindIncludingInactive("SignInButton").GetComponent<UIButtonClick>().OnClicked = OnSignInClicked;
                SectionTransform.FindIncludingInactive("SignInButton").GetComponent<UIButtonClick>().OnClickedDisabled = OnSignInClicked;

                SectionTransform.FindIncludingInactive("ForgotPassword").GetComponent<UIButtonClick>().OnClicked = OnForgotPasswordClicked;
            }

            public override bool AllFieldsValid
            {
                get
                {
                    return !String.IsNullOrEmpty(Email) &&
                            RegistrationPanel.CheckValidEmailAddress(Email) &&
                            !String.IsNullOrEmpty(Password) &&
                           !RegistrationPanel.PasswordTooShort(Password);
                }
            }

            public override bool SubmitEnabled
            {
                set { SectionTransform.FindIncludingInactive("SignInButton").GetComponent<UIButton>().isEnabled = value; }
            }

            private void OnSignInClicked(GameObject button)
            {
                // Always passes false, so the opt-in toggle only has an effect on registration.
                RegistrationPanel.TrySignIn(Email, Password, false);
            }

            private void OnForgotPasswordClicked(UnityEngine.GameObject button)
            {
                UnityEngine.Application.OpenURL(@"http://account.game.example/auth/forgot-password");
            }
        }
        #endregion

        #region Private data members

        /// <summary>
        /// Set from a successful Link result; used as the user key for TnCClient calls.
        /// </summary>
        private string m_guid;
        private string m_username;
        /// <summary>
        /// None after construction and after a Link failure, WaitingGuid once sign-in starts.
        /// OnMessageBoxOKClicked closes the panel for Registered or SignedIn.
        /// </summary>
        private PanelState m_panelState;

        private readonly GameObject m_messageBox;
        private readonly UIToggle m_optInToggle;
        private readonly UIButton m_exitButton;

        private readonly NewAccountSection m_newAccountSection;
        private readonly ExistingAccountSection m_existingAccountSection;

        /// <summary>
        /// Starts empty rather than null, so OnAcceptTermsAndConditions loops zero times before any
        /// fetch.
        /// </summary>
        private List<LegalDocument> m_userSpecificLegalDocuments = new List<LegalDocument>();

        private readonly TnCClient m_tncClient;
        private readonly LoginClient m_loginClient;
        private bool m_acceptsMarketing = false;

        /// <summary>
        /// Holds the controls disabled between the start of a register call and the result that
        /// clears it.
        /// </summary>
        private bool m_waitingResponse;
        /// <summary>
        /// Operation of the last handled result; it picks the title for a failed Link.
        /// </summary>
        private LoginClient.OperationType m_previousLoginCallType;

        private enum PanelState
        {
            None,
            Registered,
            WaitingGuid,
            SignedIn
        }
        #endregion
    }
}
