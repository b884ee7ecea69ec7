/*
 * Routes NGUI press and click events on a button to delegates assigned in code, and lets Escape
 * and Enter trigger panel buttons chosen by object name. A click may first be forwarded to a
 * parent UIButtonClick. Otherwise it must pass a chain of gates before Execute picks the enabled
 * or disabled delegate: touch validity, ending a hold-repeat, tutorial blocking, a pending
 * blocking realm message and a panel transition. Update refreshes the pending-message timestamp
 * every frame, and IsInputDelayed reads it when a click arrives. Most checks look up ClientRealm
 * on Camera.main each time and treat its absence as no restriction.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class UIButtonClick : MonoBehaviour
    {
        /// <summary>
        /// Window in seconds after the last seen blocking pending message during which clicks are
        /// refused.
        /// </summary>
        private const float InputDelayTime = 0.1f;
        /// <summary>
        /// Time.time of the latest frame in which a blocking pending message existed, or 0 when
        /// none did; only Update writes it.
        /// </summary>
        private float m_lastPendingMessageTime;

        public bool HandlePress { get; set; }
        public bool ParentProxy { get; set; }
        public int ID { get; set; }

        public bool EnableClicks
        {
            // Write-only; turns hit detection on or off through the BoxCollider, which must exist
            // on this object.
            set
            {
                gameObject.GetComponent<BoxCollider>().enabled = value;
            }
        }
        
        public void SetButtonName (string buttonName)
        {
            // The child named "Label" is searched even when inactive, so the text can be set
            // before the button is shown.
            UILabel buttonLabel = TransformHelpers.FindIncludingInactive(gameObject.transform, "Label").GetComponent<UILabel> ();
            buttonLabel.text = buttonName;
        }

        public void SetLocalizedButtonName(LocalizedStringID tabNameID)
        {
            // None leaves the current label text unchanged.
            if(tabNameID != LocalizedStringID.None)
                SetButtonName(Client.Instance.LanguageManager.GetLocalizedString(tabNameID));
        }

        public delegate void Clicked(GameObject button);

        public Clicked OnClicked { get; set; }
        public Clicked OnClickedDisabled { get; set; }

        /// <summary>
        /// Static, so every button shares it; Execute sets it and nothing in this class clears it.
        /// </summary>
        public static bool WasAnyButtonClicked { get; set; }

        private void Update ()
        {
            ClientRealm clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm> () : null;
            // While the realm reports a blocking pending message this holds the current time, and
            // it drops to 0 on the first frame the message is gone.
            m_lastPendingMessageTime = clientRealm != null && clientRealm.HasBlockingPendingMessage ? Time.time : 0;

            // Keyboard shortcuts apply only to active, enabled buttons that have a handler and
            // that the game panel manager accepts as panel buttons.
            if (OnClicked != null && IsActivePanelButton)
            {
                if (Input.GetKeyDown (KeyCode.Escape))
                {
                    if (gameObject.name == "Back" || gameObject.name == "Exit" || gameObject.name == "BackOrExit" || gameObject.name == "Cancel")
                    {
                        // Set before the click runs, so the flag is already raised while the
                        // handler executes.
                        UIManager.EscapeHandled = true;
                        // Goes through OnClick, so the same gates as a pointer click apply.
                        OnClick ();
                    }
                }
                else if (Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown (KeyCode.KeypadEnter))
                {
                    if (gameObject.name == "Confirm" || gameObject.name == "Accept")
                    {
                        OnClick ();
                    }
                }
            }
        }

        public void OnPress (bool down)
        {
            // Presses are ignored unless HandlePress was turned on.
            if (!HandlePress)
            {
                return;
            }
            // With ParentProxy the press is handed to the parent's UIButtonClick, which applies
            // its own HandlePress check.
            if (ParentProxy && transform.parent != null && transform.parent.GetComponent<UIButtonClick> () != null)
            {
                transform.parent.GetComponent<UIButtonClick> ().OnPress (down);
                return;
            }
            ClientRealm clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm> () : null;
            ClientRealmState cr = clientRealm != null ? clientRealm.ClientRealmState : null;
            if (cr != null)
            {
                // Otherwise the press goes to the realm itself, and it is dropped when no realm
                // state is available.
                cr.ClientRealm.OnPress (down);
            }
        }

        public virtual void OnClick ()
        {
            // Forwarding happens before any gate, so the parent's own checks decide the outcome.
            if (TryPassToParent)
            {
                return;
            }
            // The conditions short-circuit, so TryStopRepeating clears a repeat count only for a
            // valid touch. A release that ends a hold-repeat is swallowed rather than adding one
            // more click.
            if (!IsValidTouch || TryStopRepeating || IsBeingIgnored || IsInputDelayed || WaitForPanelTransition)
            {
                return;
            }
            Execute ();
        }

        /// <summary>
        /// Can be called directly to skip the gates in OnClick. A missing UIButton counts as
        /// enabled. A disabled button runs OnClickedDisabled and plays the disabled sound. The
        /// global notification fires in every case, possibly with a null button.
        /// </summary>
        public virtual void Execute ()
        {
            WasAnyButtonClicked = true;
            UIButton button = GetComponent<UIButton> ();
            if (button == null || button.isEnabled)
            {
                if (OnClicked != null)
                {
                    OnClicked (gameObject);
                }
            }
            else if (OnClickedDisabled != null)
            {
                OnClickedDisabled (gameObject);
                SoundEngine.TriggerUISound ("realm_ui_action_disabled_button_clicked");
            }
            Client.Instance.GlobalOnButtonClicked (button);
        }

        /// <summary>
        /// Has a side effect: when it returns true it has already invoked the parent's OnClick.
        /// </summary>
        private bool TryPassToParent
        {
            get
            {
                if (ParentProxy && transform.parent != null && transform.parent.GetComponent<UIButtonClick> () != null)
                {
                    transform.parent.GetComponent<UIButtonClick> ().OnClick ();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Has a side effect: a nonzero RepeatCount left by UIButtonRepeat is reset to 0 and
        /// reported as true, so the click that follows a held repeat is consumed.
        /// </summary>
        private bool TryStopRepeating
        {
            get
            {
                UIButtonRepeat buttonRepeat = GetComponent<UIButtonRepeat> ();
                if (buttonRepeat != null && buttonRepeat.RepeatCount > 0)
                {
                    buttonRepeat.RepeatCount = 0;
                    return true;
                }
                return false;
            }
        }

        private bool IsActivePanelButton
        {
            get
            {
                if (NGUIHelpers.GetActive (gameObject) && gameObject.GetComponent<UIButton> () != null && gameObject.GetComponent<UIButton> ().isEnabled)
                {
                    ClientRealm clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm> () : null;
                    ClientRealmState cr = clientRealm != null ? clientRealm.ClientRealmState : null;
                    return cr != null && cr.UIManager.GamePanelManager.IsPanelButton (gameObject);
                }
                return false;
            }
        }

        private bool IsInputDelayed
        {
            get
            {
                float now = Time.time;
                ClientRealm clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm> () : null;
                // Because Update stamps the field with the current time on every frame with a
                // blocking message, clicks during such frames fall inside the window. Example:
                // field 10.00 and now 10.05 gives 0.05 < 0.1, so the click is dropped.
                return clientRealm != null && m_lastPendingMessageTime > 0 && now - m_lastPendingMessageTime < InputDelayTime;
            }
        }

        private bool IsBeingIgnored
        {
            get
            {
                ClientRealm clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm> () : null;
                ClientRealmState cr = clientRealm != null ? clientRealm.ClientRealmState : null;
                // Disabling this component blocks clicks outright; during an active tutorial the
                // UI manager can also block individual buttons.
                return !this.enabled || cr != null && cr.TutorialActive && cr.UIManager.IsButtonDisabled (gameObject);
            }
        }

        private bool IsValidTouch
        {
            get
            {
                // Under the mouse scheme only touch ID -1, the left button in NGUI, is accepted;
                // touch and controller input always pass.
                return UICamera.currentScheme != UICamera.ControlScheme.Mouse || UICamera.currentTouchID == -1;
            }
        }

        private bool WaitForPanelTransition
        {
            get
            {
                ClientRealm clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm> () : null;
                ClientRealmState cr = clientRealm != null ? clientRealm.ClientRealmState : null;
                UIManager ui = cr != null ? cr.UIManager : null;
                GamePanelManager gm = ui != null ? ui.GamePanelManager : null;
                // Any link in this chain may be missing, and a gap anywhere means there is no
                // transition to wait for.
                return gm != null && gm.IsButtonPanelTransitioning (GetComponent<UIButton> ());
            }
        }
    }
}
