/*
 * Drives a resource exchange screen: the player picks a source resource, a target resource and an
 * amount, and the layout sends one exchange request to the realm state. The constructor finds
 * every widget by name under the parent panel's transform and wires click handlers, and the parent
 * then calls FrameStepUpdate each frame to refresh labels, highlights and button states from the
 * realm state. The selection lives in three fields: source, target (ResourceType.Count means none)
 * and an amount that moves in steps of MinExchangeAmount. Rates come from the active markets when
 * the parent is a MarketExchangePanel, and from a fixed gold-to-common rate otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient {
    public class ResourceExchangeLayout
    {
        /// <summary>
        /// Caches the widgets of one selectable resource tile; the icon is looked up as a child
        /// named "Icon", while the border sprite and button sit on the tile itself.
        /// </summary>
        private class ResourceItem {
            public ResourceItem(ResourceType type, Transform transform) {
                Type = type;
                Transform = transform;
                IconSprite = TransformHelpers.FindIncludingInactive(transform, "Icon").GetComponent<UISprite>();
                BorderSprite = transform.GetComponent<UISprite>();
                Button = transform.GetComponent<UIButton>();
            }
            
            public ResourceType Type { get; private set; }
            public Transform Transform { get; private set; }
            public UISprite IconSprite { get; private set; }
            public UISprite BorderSprite { get; private set; }
            public UIButton Button { get; private set; }
        }
        
        /// <summary>
        /// Amount of the source resource offered, kept as a multiple of the step from
        /// MinExchangeAmount and reset to one step whenever the source changes or an exchange is
        /// sent.
        /// </summary>
        private int m_exchangeAmount;
        /// <summary>
        /// Cached step size for the current source, refreshed by UpdateExchangeAmounts;
        /// UpdateButtons reads it, so it is only as fresh as the last refresh.
        /// </summary>
        private int m_minimumExchangeAmount;
        /// <summary>
        /// ResourceType.Count stands for "nothing selected" in both selection fields.
        /// </summary>
        private ResourceType m_sourceResource = ResourceType.Count;
        private ResourceType m_targetResource = ResourceType.Count;
        
        /// <summary>
        /// Picks between market-based rates and the fixed gold-to-common rate in every amount
        /// calculation.
        /// </summary>
        private readonly bool m_marketExchange;
        private readonly UILabel m_amountLabel;
        private readonly UILabel m_exchangePercentageLabel;
        private readonly GameObject m_exchangeButton;
        private readonly GameObject m_moreButton;
        private readonly GameObject m_lessButton;
        
        private UIGridExtended m_sourceResourceGrid;
        private UIGridExtended m_targetResourceGrid;
        
        private readonly UISprite m_receivingIcon;
        private readonly UILabel m_receivingLabel;
        private readonly Transform m_receivingSection;
        private readonly UILabel m_infoLabel;
        private readonly GamePanel m_parentPanel;
        
        private readonly Dictionary<ResourceType, ResourceItem> m_sourceResources = new Dictionary<ResourceType, ResourceItem>();
        private readonly Dictionary<ResourceType, ResourceItem> m_targetResources = new Dictionary<ResourceType, ResourceItem>();
        
        /// <summary>
        /// m_parentPanel must be set before InitialiseExchangeables, because the Transform property
        /// reads the parent panel on every access.
        /// </summary>
        public ResourceExchangeLayout(GamePanel parentPanel, ResourceType[] sourceResources, ResourceType[] targetResources, LocalizedStringID titleID) {
            m_marketExchange = parentPanel is MarketExchangePanel;
            m_parentPanel = parentPanel;
            InitialiseExchangeables(sourceResources, targetResources);
            
            TransformHelpers.FindIncludingInactive(Transform, "InitialResourceTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(titleID);
            
            m_lessButton = TransformHelpers.FindIncludingInactive(Transform, "LessButton").gameObject;
            m_lessButton.GetComponent<UIButtonClick>().OnClicked = OnLessClicked;
            m_lessButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnLessClickedWhenDisabled;

            m_moreButton = TransformHelpers.FindIncludingInactive(Transform, "MoreButton").gameObject;
            m_moreButton.GetComponent<UIButtonClick>().OnClicked = OnMoreClicked;
            m_moreButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnMoreClickedWhenDisabled;

            m_amountLabel = TransformHelpers.FindIncludingInactive(Transform, "ExchangeAmountLabel").GetComponent<UILabel>();
            m_infoLabel = TransformHelpers.FindIncludingInactive(Transform, "ExchangeInfoLabel").GetComponent<UILabel>();

            // The percentage label is optional; it stays null when the widget is absent, and
            // FrameStepUpdate checks for that.
            Transform exchangePercentageTransform = TransformHelpers.FindIncludingInactive(Transform, "ExchangePercentageLabel");
            if (exchangePercentageTransform != null) {
                m_exchangePercentageLabel = exchangePercentageTransform.GetComponent<UILabel>();
            }

            TransformHelpers.FindIncludingInactive(Transform, "DesiredResourceTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Market_Header_ChooseDesired);

            // Relies on InitialiseExchangeables having filled m_targetResources above, so the
            // target tiles already exist here.
            foreach (var pair in m_targetResources) {
                pair.Value.Transform.GetComponent<UIButtonClick>().OnClicked = OnTargetResourceClicked;
                pair.Value.Transform.GetComponent<UIButtonClick>().OnClickedDisabled = OnTargetResourceClickedDisabled;
            }
            
            m_receivingSection = TransformHelpers.FindIncludingInactive(Transform, "Receiving");
            TransformHelpers.FindIncludingInactive(Transform, "ReceivingTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Market_Header_YouReceive);
            m_receivingIcon = TransformHelpers.FindIncludingInactive(Transform, "ReceivingIcon").GetComponent<UISprite>();
            m_receivingLabel = TransformHelpers.FindIncludingInactive(Transform, "ReceivingValueLabel").GetComponent<UILabel>();

            m_exchangeButton = TransformHelpers.FindIncludingInactive(Transform, "ExchangeButton").gameObject;
            m_exchangeButton.GetComponent<UIButtonClick>().OnClicked = OnExchangeClicked;
            m_exchangeButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnExchangeClickedWhenDisabled;
        }

        public ResourceType SourceResource { get { return m_sourceResource; } }

        /// <summary>
        /// Runs UpdateExchangeAmounts first so that UpdateButtons compares against the step size
        /// for the current source.
        /// </summary>
        public void FrameStepUpdate(string infoText) {
            UpdateExchangeAmounts();
            UpdateResourceIcons();
            // The market rate comes as a percentage from the active markets; the fixed rate is a
            // multiplier, so a rate of 10 shows as 1000%.
            int percentage = m_marketExchange ? 
                ClientRealmState.MarketCountExchangeRatePercentage(ClientRealmState.ActiveMarkets, m_sourceResource, true) :
                ClientRealmState.GoldToCommonResourceExchangeRate * 100;
            if (m_exchangePercentageLabel != null) {
                m_exchangePercentageLabel.text = percentage + "%";
            }
            m_infoLabel.text = infoText;
            UpdateButtons();
        }

        /// <summary>
        /// Falls back to Gold or Food, then switches to the first source met while enumerating the
        /// dictionary whose holdings cover one step. If none qualifies, the fallback stays selected
        /// and every tile is hidden.
        /// </summary>
        public void TrySetInitialResourceSelection(bool isGoldExchange) {
            m_sourceResource = isGoldExchange ? ResourceType.Gold : ResourceType.Food;
            m_targetResource = ResourceType.Count; // make sure previous selection is reset as well
            
            bool foundSufficientResource = false;
            
            // Show source resources if you have more than the minimum. The others would obviously be empty so just hide them.
            foreach (var pair in m_sourceResources) {
                var type = pair.Value.Type;
                int amount = ClientRealmState.GetResourceAmount(type);
                int minAmount = MinExchangeAmount(type);
                NGUIHelpers.SetActive(pair.Value.Transform.gameObject, amount >= minAmount);
                if (amount >= minAmount && foundSufficientResource == false) {
                    foundSufficientResource = true;
                    m_sourceResource = type;
                }
            }
            
            m_sourceResourceGrid.Reposition();
            // Starts the amount at exactly one step of whatever source was chosen.
            m_exchangeAmount = MinExchangeAmount(m_sourceResource);
        }

        private void UpdateButtons() {
            // Show source resources that are above minimum OR if there is only one source resource
            foreach (var pair in m_sourceResources) {
                var type = pair.Value.Type;
                int amount = ClientRealmState.GetResourceAmount(type);
                int minAmount = MinExchangeAmount(type);
                // A single source tile stays visible even when empty, so the panel never shows an
                // empty source row.
                NGUIHelpers.SetActive(pair.Value.Transform.gameObject, m_sourceResources.Count == 1 || amount >= minAmount);
            }
            
            m_sourceResourceGrid.Reposition();
            
            int currentResourceAmount = ClientRealmState.GetResourceAmount(m_sourceResource);

            // Less button stuff
            bool lessButtonEnabled;
            // Less is only usable while the amount is above one step; at one step it stays
            // disabled and the disabled handler explains why.
            lessButtonEnabled = m_exchangeAmount > m_minimumExchangeAmount;
            m_lessButton.GetComponent<UIButton>().isEnabled = lessButtonEnabled;

            // More button stuff
            int minExchangeAmount = MinExchangeAmount(m_sourceResource);
            // Tests the amount after one more step, so More turns off as soon as the next step
            // would reach the target's storage limit; with no target chosen the cap check returns
            // false.
            bool exchangeIsLimited = IsExchangeAmountLimitedByResourceCap(m_sourceResource, m_targetResource, m_exchangeAmount + minExchangeAmount);
            bool moreButtonEnabled = m_exchangeAmount + m_minimumExchangeAmount <= currentResourceAmount && !exchangeIsLimited;
            m_moreButton.GetComponent<UIButton>().isEnabled = moreButtonEnabled;

            // Set receiving amount
            int outputAmount = m_marketExchange ? 
                ClientRealmState.CalculateResourceExchangeAmount(ClientRealmState.ActiveMarkets, m_sourceResource, m_exchangeAmount, true) : 
                m_exchangeAmount * ClientRealmState.GoldToCommonResourceExchangeRate;
            if (m_targetResource != ResourceType.Count) {
                m_receivingLabel.text = outputAmount.ToString();
                m_receivingIcon.spriteName = IconTypeInfo.GetIconSpriteName(IconTypeInfo.GetIconType(m_targetResource));
            }

            // The receiving section is only shown once a target is chosen.
            NGUITools.SetActive(m_receivingSection.gameObject, m_targetResource != ResourceType.Count);

            // Exchange button
            bool showExchangeButton = m_sourceResource != ResourceType.Count && m_targetResource != ResourceType.Count &&
                                      outputAmount > 0 && ClientRealmState.GetResourceAmount(m_sourceResource) >= m_minimumExchangeAmount
                                      && !IsExchangeAmountLimitedByResourceCap(m_sourceResource, m_targetResource, m_exchangeAmount);
            NGUITools.SetActive(m_exchangeButton, showExchangeButton);
            m_exchangeButton.GetComponent<UIButton>().isEnabled = showExchangeButton;
        }

        /// <summary>
        /// Tiles are found by index, role and enum name, e.g. "0InitialFood" for Food at index 0.
        /// Dictionary.Add throws if a type appears twice in either array.
        /// </summary>
        private void InitialiseExchangeables(ResourceType[] sourceResources, ResourceType[] targetResources) {
            m_sourceResourceGrid = TransformHelpers.FindIncludingInactive(Transform, "InitialResourceGrid").GetComponent<UIGridExtended>();
            m_sourceResources.Clear();
            for (int i = 0; i < sourceResources.Length; ++i) {
                string name = i + "Initial" + sourceResources[i];
                var resourceItem = new ResourceItem(sourceResources[i], TransformHelpers.FindIncludingInactive(Transform, name));
                resourceItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnSourceResourceClicked;
                m_sourceResources.Add(sourceResources[i], resourceItem);
            }

            m_targetResourceGrid = TransformHelpers.FindIncludingInactive(Transform, "DesiredResourceGrid").GetComponent<UIGridExtended>();
            for (int i = 0; i < targetResources.Length; ++i) {
                string name = i + "Desired" + targetResources[i];
                var resourceItem = new ResourceItem(targetResources[i], TransformHelpers.FindIncludingInactive(Transform, name));
                resourceItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnTargetResourceClicked;
                resourceItem.Transform.GetComponent<UIButtonClick>().OnClickedDisabled = OnTargetResourceClickedDisabled;
                m_targetResources.Add(targetResources[i], resourceItem);
            }
        }

        /// <summary>
        /// Steps down by one step but never below one step: with step 4, 8 becomes 4 and 4 stays 4.
        /// </summary>
        private void OnLessClicked(GameObject button) {
            int minExchangeAmount = MinExchangeAmount(m_sourceResource);
            m_exchangeAmount = Mathf.Max(minExchangeAmount, m_exchangeAmount - minExchangeAmount);
        }

        /// <summary>
        /// Checks again the same holdings and cap limits that enable More, so the amount only grows
        /// when the next step is affordable and fits in storage.
        /// </summary>
        private void OnMoreClicked(GameObject button) {
            int minExchangeAmount = MinExchangeAmount(m_sourceResource);
            int currentResourceAmount = ClientRealmState.GetResourceAmount(m_sourceResource);
            if (m_exchangeAmount + minExchangeAmount <= currentResourceAmount && 
                !IsExchangeAmountLimitedByResourceCap(m_sourceResource, m_targetResource, m_exchangeAmount + minExchangeAmount)) {
                m_exchangeAmount = m_exchangeAmount + minExchangeAmount;
            }
        }

        private void OnLessClickedWhenDisabled(GameObject button) {
            ClientRealmState.ShowMessage(LocalizedStringID.Exchange_Message_LowerAmount);
        }
        
        /// <summary>
        /// Shows the cap message only when a target is chosen and the next step would hit its cap;
        /// any other reason is treated as too few resources.
        /// </summary>
        private void OnMoreClickedWhenDisabled(GameObject button) {
            if (m_targetResource != ResourceType.Count && IsExchangeAmountLimitedByResourceCap(m_sourceResource, m_targetResource, m_exchangeAmount + MinExchangeAmount(m_sourceResource))) {
                ClientRealmState.ShowMessage(LocalizedStringID.SC_Cap_Market);
            }
            else {
                ShowInsufficientResourcesMessage(button);
            }
        }
        
        /// <summary>
        /// After sending, the amount drops back to one step and the target is cleared, so the next
        /// exchange needs a new target; the label refreshes right away instead of waiting for the
        /// next frame.
        /// </summary>
        private void OnExchangeClicked(GameObject button) {
            ClientRealmState.IssueCurrencyExchange(m_sourceResource, m_targetResource, m_exchangeAmount);
            m_exchangeAmount = MinExchangeAmount(m_sourceResource);
            m_targetResource = ResourceType.Count;
            UpdateExchangeAmounts();
        }
        
        private void OnExchangeClickedWhenDisabled(GameObject button) {
            ShowInsufficientResourcesMessage(button);
        }

        /// <summary>
        /// Gold shortfalls go to the parent panel along with the amount plus one; other resources
        /// get a generic insufficient-funds message.
        /// </summary>
        private void ShowInsufficientResourcesMessage(GameObject button) {
            if (ResourceTypeInfo.IsGold(m_sourceResource)) {
                m_parentPanel.ShowInsufficientResourcesMessage(button, m_exchangeAmount + 1);
            }
            else {
                ClientRealmState.ShowMessage(LocalizedStringID.Cost_Message_InsufficientFunds);
            }
        }

        /// <summary>
        /// Computes the output for the given amount the same way UpdateButtons does and reports
        /// true when it would fill the target's storage. Reaching the limit exactly counts: with
        /// limit 1000, 900 held and 100 output, 1000 &gt;= 1000 gives true. No target or an amount
        /// of zero or less gives false.
        /// </summary>
        private bool IsExchangeAmountLimitedByResourceCap(ResourceType sourceType, ResourceType targetType, int exchangeAmount) {
            if (targetType != ResourceType.Count && exchangeAmount > 0) {
                int outputAmount = m_marketExchange ? 
                    ClientRealmState.CalculateResourceExchangeAmount(ClientRealmState.ActiveMarkets, sourceType, exchangeAmount, true) : 
                    exchangeAmount * ClientRealmState.GoldToCommonResourceExchangeRate;
                int currentAmount = ClientRealmState.GetResourceAmount(targetType);
                if (currentAmount + outputAmount >= ClientRealmState.GetResourceLimit(targetType)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Source highlights are only drawn when there is more than one source to choose from.
        /// </summary>
        private void UpdateResourceIcons() {
            // Set highlight if selected
            foreach (var pair in m_sourceResources) {
                var type = pair.Key;
                pair.Value.IconSprite.overbright = m_sourceResources.Count > 1 && m_sourceResource == type ? 1 : 0;
                pair.Value.BorderSprite.overbright = m_sourceResources.Count > 1 && m_sourceResource == type ? 1 : 0;
            }
            
            foreach (var pair in m_targetResources)
            {
                var type = pair.Key;
                // Each target is judged separately with the current amount, so one target can be
                // disabled by its cap while another stays usable.
                bool canExchange = ClientRealmState.GetResourceAmount(m_sourceResource) >= m_exchangeAmount && 
                                   !IsExchangeAmountLimitedByResourceCap(m_sourceResource, type, m_exchangeAmount);

                pair.Value.IconSprite.overbright = m_targetResource == type ? 1 : 0;
                pair.Value.BorderSprite.overbright = m_targetResource == type ? 1 : 0;

                pair.Value.Button.isEnabled = canExchange;

                // Hide buttons if it's the source type
                NGUIHelpers.SetActive(pair.Value.Transform.gameObject, m_sourceResource != type);
            }

            m_targetResourceGrid.Reposition();
        }

        /// <summary>
        /// If the clicked object matches no tile, the previous source stays. The target and amount
        /// are reset either way, because the step and cap depend on the source.
        /// </summary>
        private void OnSourceResourceClicked(GameObject button) {
            foreach (var pair in m_sourceResources)
            {
                if (pair.Value.Transform.gameObject == button)
                {
                    m_sourceResource = pair.Value.Type;
                    break;
                }
            }
            
            m_targetResource = ResourceType.Count;
            
            m_exchangeAmount = MinExchangeAmount(m_sourceResource);
            
            UpdateExchangeAmounts();
        }

        private void OnTargetResourceClicked(GameObject button) {
            foreach (var pair in m_targetResources)
            {
                if (pair.Value.Transform.gameObject == button)
                {
                    m_targetResource = pair.Value.Type;
                    
                    // Only trims the amount when the current amount would overflow the newly
                    // chosen target; otherwise the amount is kept.
                    if (IsExchangeAmountLimitedByResourceCap(m_sourceResource, m_targetResource, m_exchangeAmount)) {
                        int remainingCapSpace = ClientRealmState.GetResourceLimit(m_targetResource) - ClientRealmState.GetResourceAmount(m_targetResource);
                        float exchangeRatio = m_marketExchange ? ClientRealmState.CalculateResourceExchangeRatio(ClientRealmState.ActiveMarkets, m_sourceResource, true) : ClientRealmState.GoldToCommonResourceExchangeRate;
                        int minExchangeAmount = MinExchangeAmount(m_sourceResource);
                        // Caps the amount to the largest multiple of the step whose output stays
                        // below the remaining storage, as the cap check wants, e.g. 500 free space
                        // at ratio 0.25 and step 4 gives 1996. If not even one step fits, the
                        // amount stays at one step, as with Less.
                        m_exchangeAmount = Mathf.Max(minExchangeAmount, (Mathf.CeilToInt(remainingCapSpace / exchangeRatio) - 1) / minExchangeAmount * minExchangeAmount);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Stays silent when the player holds less than one step, and otherwise explains the
        /// disabled target by the storage cap.
        /// </summary>
        private void OnTargetResourceClickedDisabled(GameObject button) {
            int currentResourceAmount = ClientRealmState.GetResourceAmount(m_sourceResource);
            int minExchangeAmount = MinExchangeAmount(m_sourceResource);
            bool outOfRange = currentResourceAmount < minExchangeAmount;
            if (!outOfRange) {
                ClientRealmState.ShowMessage(LocalizedStringID.SC_Cap_Market);
            }
        }

        /// <summary>
        /// Shows the amount grey while holdings of the source cannot cover a single step.
        /// </summary>
        private void UpdateExchangeAmounts() {
            m_minimumExchangeAmount = MinExchangeAmount(m_sourceResource);
            m_amountLabel.text = m_exchangeAmount.ToString();
            m_amountLabel.color = ClientRealmState.GetResourceAmount(m_sourceResource) >= m_minimumExchangeAmount ? Color.white : Color.grey;
        }
        
        private ClientRealmState ClientRealmState { get { return m_parentPanel.ClientRealmState; } }
        private LanguageManager LanguageManager { get { return m_parentPanel.LanguageManager; } }
        private Transform Transform { get { return m_parentPanel.Transform; } }

        /// <summary>
        /// The market step is the smallest whole amount whose product with the exchange ratio
        /// reaches one unit: ratio 0.25 gives 4 and ratio 0.3 gives 4. Any ratio of 1 or more gives
        /// 1, and the fixed-rate exchange always steps by 1.
        /// </summary>
        private int MinExchangeAmount(ResourceType sourceResource) {
            return m_marketExchange ? Mathf.CeilToInt(1.0f / ClientRealmState.CalculateResourceExchangeRatio(ClientRealmState.ActiveMarkets, sourceResource, true)) : 1;
        }
    }
}
