/*
 * Offers an exchange of gold into silver, food, stone or wood. The constructor builds a
 * ResourceExchangeLayout over those resource lists and localises the panel's labels. Show sets the
 * layout's initial selection, and each frame the layout is updated with an info string.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class GoldExchangePanel : GamePanel
    {
        /// <summary>
        /// Gold is the single resource offered as the exchange source.
        /// </summary>
        private static readonly ResourceType[] SourceResources = new ResourceType[] { ResourceType.Gold };

        /// <summary>
        /// The four resources gold can be turned into, paired with SourceResources when the layout
        /// is built in the constructor.
        /// </summary>
        private static readonly ResourceType[] TargetResources = new ResourceType[] { 
            ResourceType.Silver, ResourceType.Food, 
            ResourceType.Stone, ResourceType.Wood
        };

        private readonly ResourceExchangeLayout m_exchangeLayout;

        public GoldExchangePanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.GoldExchangePanel, null)
        {
            SetTitle (LocalizedStringID.GoldExchange_Title);

            m_exchangeLayout = new ResourceExchangeLayout (this, SourceResources, TargetResources, LocalizedStringID.GoldExchange_Title);

            var applyButtonGO = Transform.FindIncludingInactive ("ExchangeButtonLabel");
            applyButtonGO.GetComponent<UILabel> ().text = Client.Instance.LanguageManager.GetLocalizedString (LocalizedStringID.Exchange_ConfirmExchange);

            var infoTitleGO = Transform.FindIncludingInactive ("InfoTitle");
            infoTitleGO.GetComponent<UILabel> ().text = LanguageManager.GetLocalizedString (LocalizedStringID.GoldExchange_Header_SelectGoldAmount);

            InitialiseButton ("Exit", OnExitClicked);
        }

        public override void PanelFrameStepUpdate (float deltaTime)
        {
            base.PanelFrameStepUpdate (deltaTime);

            if (m_exchangeLayout == null)
                return;

            m_exchangeLayout.FrameStepUpdate (DynamicInfoText);
        }

        public override void Show (bool fade = false)
        {
            // Runs before base.Show so the layout's selection is already in place when the panel
            // becomes visible.
            m_exchangeLayout.TrySetInitialResourceSelection (true);

            base.Show (fade);
        }

        string DynamicInfoText
        {
            get
            {
                // Always empty, so the layout's per-frame update gets no extra text from this
                // panel.
                return string.Empty;
            }
        }

        void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel (false);
        }
    }
}
