/*
 * Shows a small popup above a button when the player lacks resources for a construction cost,
 * listing the missing amounts and offering a shortcut to either the gold shop or the market. Show
 * records the player's resources at that moment and each shortfall, then fills the icon slots and
 * positions the popup. FrameStepUpdate needs Show to have run first. It keeps the popup on its
 * anchor and hides it once the anchor goes inactive or every shortfall has been made up. The OK
 * button hides the popup and opens the chosen finances tab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class ShopShortcutsPopup
    {
        private readonly Transform m_transform;
        private readonly LanguageManager m_languageManager;
        private readonly GamePanelManager m_gamePanelManager;

        private readonly UILabel m_titleLabel;
        private readonly UILabel m_buttonLabel;
        private readonly UISprite m_buttonIcon;
        private readonly UILabel[] m_resourceLabels;
        private readonly UISprite[] m_resourceIcons;
        private readonly UIGridExtended m_resourcesGrid;
        private readonly UIButton m_okButton;

        /// <summary>
        /// Button the popup is positioned against and follows each frame; when it becomes inactive
        /// the popup hides itself.
        /// </summary>
        private GameObject m_anchorButton;
        /// <summary>
        /// True when gold is among the shortfalls; picks the title, button text, icon and which
        /// finances tab OK opens.
        /// </summary>
        private bool m_toGoldShop;
        private ClientRealmState m_realmState;

        /// <summary>
        /// Resources held when Show ran; progress is measured as gains over these rather than
        /// against absolute totals.
        /// </summary>
        private Dictionary<string, int> m_initialFunds;
        /// <summary>
        /// Shortfall per resource name, holding only resources whose amount is above zero.
        /// </summary>
        private Dictionary<string, int> m_shortageFunds;

        public ShopShortcutsPopup(Transform transform, GamePanelManager gamePanelManager, LanguageManager languageManager)
        {
            m_transform = transform;
            m_gamePanelManager = gamePanelManager;
            m_languageManager = languageManager;

            // Four fixed slots, so at most four shortfalls can be displayed; ShowShortage fills
            // them in order.
            m_resourceLabels = new UILabel[] { GetLabel("Resource1Label"), GetLabel("Resource2Label"), GetLabel("Resource3Label"), GetLabel("Resource4Label") };
            m_resourceIcons = new UISprite[] { GetSprite("Resource1Icon"), GetSprite("Resource2Icon"), GetSprite("Resource3Icon"), GetSprite("Resource4Icon") };
            m_resourcesGrid = GetGrid("IconGrid");
            m_titleLabel = GetLabel("Title");
            m_buttonLabel = GetLabel("Info");
            m_buttonIcon = GetSprite("Icon");
            m_okButton = GetButton("OK");
            m_okButton.GetComponent<UIButtonClick>().OnClicked = OnOKClicked;
        }

        public bool IsVisible => m_transform.gameObject.activeSelf;

        public void Show(GameObject anchorButton, ClientRealmState realmState, KingdomsRealm.ConstructionCost shortage)
        {
            m_realmState = realmState;

            // Snapshot taken now so FrameStepUpdate can tell how much of each resource was gained
            // afterwards.
            m_initialFunds = realmState.GetPlayerResources();
            m_shortageFunds = new Dictionary<string, int>();
            // Walks resource type values 0 through 13, keyed by the enum name so lookups match the
            // keys from GetPlayerResources.
            for (var i = 0; i < 14; ++i)
            {
                if (shortage.Amount((ResourceType)i) > 0)
                {
                    m_shortageFunds.Add(((ResourceType)i).ToString(), shortage.Amount((ResourceType)i));
                }
            }

            // A gold shortfall sends the player to the shop; any other shortfall means resources
            // are obtained at the market instead.
            m_toGoldShop = shortage == null || shortage.Gold > 0;
            m_titleLabel.text = m_languageManager.GetLocalizedString(m_toGoldShop ? LocalizedStringID.ShopShortcuts_NotEnoughFunds_Title : LocalizedStringID.ShopShortcuts_CannotSellResource_Title);
            m_buttonLabel.text = m_languageManager.GetLocalizedString(
                m_toGoldShop ? LocalizedStringID.ShopShortcuts_GoesToShop_Button : LocalizedStringID.ShopShortcuts_GoesToMarket_Button);
            m_buttonIcon.spriteName = m_toGoldShop ? "RE_advisor_financial" : "RE_icon_exchange_arrows";

            m_anchorButton = anchorButton;
            // Slots and position are filled in before the popup is activated.
            ShowShortage(shortage);
            UpdatePosition();

            NGUITools.SetActive(m_transform.gameObject, true);
        }

        public void Hide()
        {
            NGUITools.SetActive(m_transform.gameObject, false);
        }

        public void FrameStepUpdate()
        {
            // The popup is tied to its anchor; if that button has been deactivated the popup hides
            // and skips the rest.
            if (m_anchorButton != null && !m_anchorButton.activeSelf)
            {
                Hide();
                return;
            }

            UpdatePosition();

            // Stays visible while any shortfall is not yet covered by gains since Show. Example:
            // wood short 50, held 100 at Show, now 130: the gain of 30 is below 50, so it returns
            // early; at 150 the gain equals 50 and, once every other shortfall is also covered,
            // the popup hides.
            var currentResources = m_realmState.GetPlayerResources();
            for (var i = 0; i < 14; ++i)
            {
                var resource = ((ResourceType)i).ToString();
                if (m_shortageFunds.ContainsKey(resource) && (currentResources[resource] - m_initialFunds[resource] < m_shortageFunds[resource]))
                {
                    return;
                }
            }

            Hide();
        }

        public bool IsMyButton(UIButton button)
        {
            return button == m_okButton;
        }

        private void UpdatePosition()
        {
            if (m_anchorButton != null)
            {
                // The anchor's local position is taken to world space through its parent, then
                // into the popup parent's space, so the two need not share a parent; the popup
                // sits 75 units higher and at z -1.
                var worldPos = m_anchorButton.transform.parent.TransformPoint(m_anchorButton.transform.localPosition);
                var pos = m_transform.parent.InverseTransformPoint(worldPos);
                m_transform.localPosition = new Vector3(pos.x, pos.y + 75f, -1f);
            }
        }

        private UIButton GetButton(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(m_transform, gameObjectName).GetComponent<UIButton>();
        }

        private UISprite GetSprite(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(m_transform, gameObjectName).GetComponent<UISprite>();
        }

        private UILabel GetLabel(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(m_transform, gameObjectName).GetComponent<UILabel>();
        }

        private UIGridExtended GetGrid(string gameObjectName)
        {
            return TransformHelpers.FindIncludingInactive(m_transform, gameObjectName).GetComponent<UIGridExtended>();
        }

        private void OnOKClicked(GameObject button)
        {
            Hide();
            // The tab follows the choice made in Show: compact shop when gold was short, global
            // market otherwise.
            m_gamePanelManager.TryShowFinancesPanelGroupPanel(m_toGoldShop ? FinancesPanelGroupTabType.CompactShop : FinancesPanelGroupTabType.GlobalMarket);
        }

        private void ShowShortage(KingdomsRealm.ConstructionCost shortage)
        {
            // Index of the next free slot; slots are packed in resource-type order. Example:
            // shortfalls in types 2 and 5 fill slots 0 and 1, and slots 2 and 3 are hidden below.
            var activeResource = 0;

            for (var i = 0; i < 14; ++i)
            {
                var shortageAmount = shortage.Amount((ResourceType)i);

                if (shortageAmount > 0)
                {
                    var label = m_resourceLabels[activeResource];
                    NGUIHelpers.SetActive(label.gameObject, true);
                    label.text = shortageAmount.ToString();

                    var sprite = m_resourceIcons[activeResource];
                    NGUIHelpers.SetActive(sprite.gameObject, true);
                    sprite.spriteName = IconTypeInfo.GetIconSpriteName((ResourceType)i);

                    ++activeResource;
                    // Stops once all slots are used; any further shortfalls are not displayed.
                    if (activeResource >= m_resourceLabels.Length)
                    {
                        break;
                    }
                }
            }

            for (var i = activeResource; i < m_resourceLabels.Length; ++i)
            {
                NGUIHelpers.SetActive(m_resourceLabels[i].gameObject, false);
                NGUIHelpers.SetActive(m_resourceIcons[i].gameObject, false);
            }

            // Lays the grid out again after slots were shown or hidden.
            m_resourcesGrid.Reposition();
        }
    }
}
