/*
 * Panel where the player types a voucher code and redeems it. Each frame it swaps the body for an
 * unavailable message while the shop is busy. Otherwise it checks the typed code's shape and
 * enables the redeem button only for a valid shape. Redemption is handed to the realm state as an
 * order, and clicking the disabled button shows an invalid-code message instead.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ShopVoucherPanel : GamePanel
    {
        private readonly Transform m_body;
        private readonly Transform m_unavailable;
        private readonly Transform m_codeEntry;
        private readonly Transform m_redeemButton;
        private readonly Transform m_backgroundMessage;

        public ShopVoucherPanel(GamePanelManager panelManager): base(panelManager, GamePanelType.ShopVoucherPanel)
        {
            m_body = TransformHelpers.FindIncludingInactive(Transform, "Body");
            m_unavailable = TransformHelpers.FindIncludingInactive(Transform, "UnavailableLabel");
            InitialiseButton("Exit", OnExitClicked);
            m_backgroundMessage = TransformHelpers.FindIncludingInactive(Transform, "BackgroundMessage");
            m_codeEntry = TransformHelpers.FindIncludingInactive(Transform, "CodeEntry");
            m_redeemButton = TransformHelpers.FindIncludingInactive(Transform, "RedeemCodeButton");
            m_redeemButton.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Shop_Action_RedeemCode);
            m_redeemButton.GetComponent<UIButtonClick>().OnClicked = OnRedeemCodeClicked;
            // Fires when the button is clicked while disabled, which is the case whenever the code
            // shape is invalid.
            m_redeemButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnRedeemCodeClickedDisabled;
            
            Transform.FindIncludingInactive("Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Shop_Action_RedeemCode);
            Transform.FindIncludingInactive("Message").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.RedeemCode_Description);
            m_backgroundMessage.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.RedeemCode_EnterCode);

        }

        public override void Show(bool fade = false)
        {
            base.Show(fade);
            // The input is cleared on every Show so a previously typed code does not reappear.
            m_codeEntry.GetComponent<UIInput>().value = string.Empty;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // While the shop is busy the form is hidden and neither validation nor Enter handling
            // runs.
            var valid = !ClientRealmState.ClientRealm.Shop.Busy;
            
            NGUITools.SetActive(m_body.gameObject, valid);
            NGUITools.SetActive(m_unavailable.gameObject, !valid);
            if (!valid)
            {
                return;
            }
            
            var code = m_codeEntry.GetComponent<UIInput>().label.text;
            // The placeholder text shows only while nothing has been typed.
            NGUITools.SetActive(m_backgroundMessage.gameObject, code.Length == 0);

            var validInput = false;
            // Accepted shapes are one 10-character part, or two 5-character parts around a single
            // hyphen. Example: "ABCDE-FGHIJ" splits into two parts of 5 and passes; "AB-CD-EF"
            // gives three parts, matches no case and stays invalid.
            var delimitedCode = code.Split('-');
            switch (delimitedCode.Length)
            {
                case 1:
                    validInput = delimitedCode[0].Length == 10; //opening code
                    break;
                case 2:
                    validInput = delimitedCode[0].Length == 5 && delimitedCode[1].Length == 5; //licence voucher
                    break;
            }

            m_redeemButton.GetComponent<UIButton>().isEnabled = validInput; 
            
            // Enter on either keyboard submits the same way as a click, but only when the shape is
            // valid.
            if (validInput && (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)))
            {
                OnRedeemCodeClicked(null);
            }
        }

        private void OnRedeemCodeClicked(GameObject button)
        {
            // Sends the input's value as typed; the realm state handles the outcome.
            var voucherCode = m_codeEntry.GetComponent<UIInput>().value;
            ClientRealmState.IssueRedeemVoucherCodeOrder(voucherCode); //this is all that we need to do here
        }

        private void OnRedeemCodeClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.RedeemCode_Message_InvalidCode);
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }

    }

}
