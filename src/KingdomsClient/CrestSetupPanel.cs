/*
 * Lets the player build a crest from up to six attributes, preview it on a render texture and
 * apply it to the realm state. Setup creates one nested AttributeModifier for each attribute that
 * has variations, then saves their indices so later Discard and Confirm checks can compare against
 * them. Setup also creates the dynamic texture whose callback draws the first image. Each modifier
 * owns the Next, Previous and Buy buttons under its own UI root and raises Dirty when its
 * selection changes. Each frame the panel collects those flags, redraws only when something
 * changed, and refreshes lock state and button enablement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace KingdomsClient
{
    // This panel allows the player to set up a crest
    public class CrestSetupPanel : GamePanel
    {
        /// <summary>
        /// Keeps one attribute's selected variation index in step with its UI block: title,
        /// variation name and Buy button. Dirty tells the panel the preview must be redrawn, and
        /// the panel clears it after reading it.
        /// </summary>
        private class AttributeModifier
        {
            /// <summary>
            /// Set by the constructor, Randomize and ChangeVariation; read and reset every frame by
            /// PanelFrameStepUpdate. Assigning VariationIndex directly does not set it.
            /// </summary>
            public bool Dirty;

            /// <summary>
            /// A previous modifier's index overrides attributeValue. If that index is above the new
            /// maximum it wraps forward, for example min 0, max 4, previous 6 gives 0 + (6 - 4) =
            /// 2.
            /// </summary>
            public AttributeModifier(
                CrestSetupPanel crestSetup,
                ClientRealmState clientRealmState,
                Transform root,
                CrestAttributeType attributeType,
                int attributeValue,
                int variationCount,
                AttributeModifier previous = null)
            {
                CrestAttributeType = attributeType;
                m_variationCount = variationCount;
                m_clientRealmState = clientRealmState;
                m_root = root;
                m_crestSetup = crestSetup;
                // Only the Emblem can be switched off: this makes VariationMin -1, and -1 is shown
                // with the CR_Crest_None string.
                m_canBeOff = attributeType == CrestAttributeType.Emblem;

                // The setter refreshes only when the value differs from the backing field, which
                // starts at 0. The unconditional SetVariationName and UpdateUnlock calls below
                // cover the case where nothing changed.
                VariationIndex = attributeValue;
                if (previous != null)
                {
                    VariationIndex = previous.VariationIndex;
                    if (VariationIndex < VariationMin)
                    {
                        VariationIndex -= VariationMax;
                    }
                    else if (VariationIndex > VariationMax)
                    {
                        VariationIndex = VariationMin + (VariationIndex - VariationMax);
                    }
                }



                // Check it is a valid modifier
                var variationCount2 = variationCount;

                // An attribute with no variations keeps its block hidden, although its labels are
                // still filled in.
                m_root.gameObject.SetActive(variationCount2 > 0);
                SetAttributeTitle();
                SetVariationName();
                UpdateUnlock();
                // Buttons are looked up by child name with FindIncludingInactive, so hidden
                // children are still found. Handlers are assigned with =, so rebuilding a modifier
                // over the same root rebinds the buttons to the new instance.
                if (variationCount2 > 0)
                {
                    // Add callbacks for the buttons
                    var nextButton = m_root.transform.FindIncludingInactive("Next").GetComponent<UIButton>();
                    nextButton.GetComponent<UIButtonClick>().OnClicked = OnNextClicked;

                    var prevButton = m_root.transform.FindIncludingInactive("Previous").GetComponent<UIButton>();
                    prevButton.GetComponent<UIButtonClick>().OnClicked = OnPreviousClicked;

                    var buyButton = m_root.transform.FindIncludingInactive("Buy").GetComponent<UIButton>();
                    buyButton.GetComponent<UIButtonClick>().OnClicked = OnBuyClicked;
                    buyButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnBuyClickedDisabled;
                }
                // Ensures the first frame after construction redraws the crest.
                Dirty = true;
            }

            public CrestAttributeType CrestAttributeType { get; private set; }

            public int VariationIndex
            {
                get
                {
                    return m_variationIndex;
                }
                set
                {
                    if (m_variationIndex != value)
                    {
                        m_variationIndex = value;
                        SetVariationName();
                        UpdateUnlock();
                    }
                }
            }

            /// <summary>
            /// Collects every index from VariationMin to VariationMax that is not in exclusions and
            /// is available, then uses preferableColor if it survived that filter and otherwise
            /// picks uniformly at random. It falls back to VariationMin when nothing qualifies.
            /// Example: range 0..3, exclusions {1}, index 2 locked and not buyable gives {0, 3}. A
            /// preference of 3 returns 3, while a preference of 2 picks 0 or 3. The chosen index is
            /// returned so the caller can exclude it next time.
            /// </summary>
            public int Randomize(List<int> exclusions, bool includeLockedBuyables, int preferableColor = -1)
            {
                var available = new List<int>();
                for (var i = VariationMin; i <= VariationMax; ++i)
                {
                    if (!exclusions.Contains(i) && IsAvailableVariation(i, includeLockedBuyables))
                    {
                        available.Add(i);
                    }
                }
                if (preferableColor == -1 || available.IndexOf(preferableColor) == -1)
                {
                    VariationIndex =
                        available.Count == 0
                            ? VariationMin
                            : available[UnityEngine.Random.Range(0, available.Count)];
                }
                else
                {
                    VariationIndex = preferableColor;
                }
                // These refreshes are explicit because the setter skips them when the random pick
                // equals the current index.
                SetVariationName();
                UpdateUnlock();
                Dirty = true;
                return VariationIndex;
            }

            /// <summary>
            /// Queries the lock state of the current selection and caches its gold cost for
            /// OnBuyClickedDisabled. Buy shows only when the selection is locked, the required rank
            /// equals GatedContentType.Count and the cost is not negative. UpdateButtons flags
            /// content locks whenever the rank differs from Count. PanelFrameStepUpdate calls this
            /// every frame, so affordability follows the player's gold.
            /// </summary>
            public void UpdateUnlock()
            {
                var avatar = m_crestSetup.ClientRealmState.AvatarSettings;
                var buyTransform = m_root.gameObject.transform.FindIncludingInactive("Buy");
                GatedContentType requiredRank;
                var isLocked = !avatar.IsCrestAttributeUnlocked(m_crestSetup.ClientRealmState, CrestAttributeType, VariationIndex, out m_goldCost, out requiredRank);
                var shouldShowBuy = isLocked && requiredRank == GatedContentType.Count && m_goldCost >= 0;
                NGUIHelpers.SetActive(buyTransform.gameObject, shouldShowBuy);

                if (isLocked && shouldShowBuy)
                {
                    var buttonLabel = buyTransform.GetChild(0).GetComponent<UILabel>();
                    buttonLabel.text = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Buy);
                    var goldLabel = buyTransform.FindIncludingInactive("Gold").FindIncludingInactive("Label").GetComponent<UILabel>();
                    goldLabel.text = string.Format("{0} <Gold2>", m_goldCost);

                    NGUIHelpers.SetActive(buyTransform.gameObject, true);
                    // When the player can't afford it the button stays visible but disabled, and
                    // clicking it routes to OnBuyClickedDisabled.
                    buyTransform.GetComponent<UIButton>().isEnabled = m_crestSetup.ClientRealmState.CanAfford(
                        new KingdomsRealm.ConstructionCost(ResourceType.Gold, m_goldCost));
                }
            }

            /// <summary>
            /// A variation counts as available if it is unlocked, or if it is locked but
            /// purchasable, meaning rank Count, and includeLockedBuyables is true.
            /// </summary>
            private bool IsAvailableVariation(int variationIndex, bool includeLockedBuyables)
            {
                int goldCost;
                GatedContentType requiredRank;
                var isLocked = !m_clientRealmState.AvatarSettings.IsCrestAttributeUnlocked(m_clientRealmState, CrestAttributeType, variationIndex, out goldCost, out requiredRank);
                return !isLocked || ((includeLockedBuyables && requiredRank == GatedContentType.Count));
            }

            /// <summary>
            /// Steps one index at a time with wrap-around until it reaches an available variation,
            /// including buyable ones so locked items can be previewed. Example: range -1..2,
            /// current 2, forwards goes to -1. It gives up after 100 steps and leaves the index
            /// unchanged.
            /// </summary>
            private void ChangeVariation(bool forwards)
            {
                var variationIndex = VariationIndex;
                for (var i = 0; i < 100; ++i)
                {
                    // Increment/decrement color selection
                    if (forwards)
                    {
                        variationIndex += 1;
                        if (variationIndex > VariationMax)
                        {
                            variationIndex = VariationMin;
                        }
                    }
                    else
                    {
                        variationIndex -= 1;
                        if (variationIndex < VariationMin)
                        {
                            variationIndex = VariationMax;
                        }
                    }

                    if (IsAvailableVariation(variationIndex, true))
                    {
                        VariationIndex = variationIndex;
                        SetVariationName();
                        UpdateUnlock();
                        Dirty = true;
                        break;
                    }
                }
            }

            /// <summary>
            /// Ignores clicks while the button is disabled.
            /// </summary>
            private void OnPreviousClicked(GameObject button)
            {
                if (button.GetComponent<UIButton>().isEnabled)
                {
                    ChangeVariation(false);
                }
            }

            private void OnNextClicked(GameObject button)
            {
                if (button.GetComponent<UIButton>().isEnabled)
                {
                    ChangeVariation(true);
                }
            }

            /// <summary>
            /// Only issues the unlock order and changes no local state. The per-frame UpdateUnlock
            /// re-reads the lock state afterwards.
            /// </summary>
            private void OnBuyClicked(GameObject button)
            {
                m_crestSetup.ClientRealmState.IssueCrestAttributeUnlock(CrestAttributeType, VariationIndex);
            }

            private void OnBuyClickedDisabled(GameObject button)
            {
                // Uses the cost cached by the most recent UpdateUnlock.
                m_crestSetup.ShowInsufficientResourcesMessage(button, m_goldCost, false);
            }

            /// <summary>
            /// -1 only for an attribute that can be off and has variations; 0 otherwise.
            /// </summary>
            public int VariationMin { get { return m_variationCount > 0 && m_canBeOff ? -1 : 0; } }

            /// <summary>
            /// Normally the count minus one. With a count of zero it falls back to the hair colour
            /// pivot array length minus one, but CreateAttributeModifiers builds modifiers only
            /// when the count is positive.
            /// </summary>
            public int VariationMax { get { return m_variationCount > 0 ? m_variationCount - 1 : Client.Instance.SharedUISettings.AvatarHairColourPivots.Length - 1; } }

            private void SetVariationName()
            {
                var variationNameLabel = m_root.transform.FindIncludingInactive("VariationName").GetComponent<UILabel>();
                variationNameLabel.text = AttributeVariationName;
            }

            private void SetAttributeTitle()
            {
                var titleLabel = m_root.transform.FindIncludingInactive("Title").GetComponent<UILabel>();
                titleLabel.text = AttributeTitle;
            }

            /// <summary>
            /// Attribute types not handled by the switch resolve the LocalizedStringID.None string.
            /// </summary>
            private string AttributeTitle
            {
                get
                {
                    var id = LocalizedStringID.None;
                    switch (CrestAttributeType)
                    {
                        case CrestAttributeType.Background:
                            id = LocalizedStringID.CR_Charge;
                            break;

                        case CrestAttributeType.PrimaryColour:
                            id = LocalizedStringID.CR_Primary;
                            break;

                        case CrestAttributeType.SecondaryColour:
                            id = LocalizedStringID.CR_Secondary;
                            break;

                        case CrestAttributeType.Emblem:
                            id = LocalizedStringID.CR_Crest;
                            break;

                        case CrestAttributeType.EmblemColour:
                            id = LocalizedStringID.CR_CrestColour;
                            break;

                        case CrestAttributeType.Layout:
                            id = LocalizedStringID.CR_CrestPosition;
                            break;
                    }
                    return Client.Instance.LanguageManager.GetLocalizedString(id);
                }
            }

            private string AttributeVariationName
            {
                get
                {
                    // A negative index only occurs for an Emblem that is switched off.
                    if (VariationIndex < 0)
                    {
                        return Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.CR_Crest_None);
                    }

                    // we have a hacky way of assigning strings for variations. We assume that the
                    // variation string is "CR_"+typeString+"_"+(index+1) as two digits, where typeString is Crest,
                    // Charge, Colour or Position depending on the CrestAttributeType.
                    var variationString = "CR_";
                    switch (CrestAttributeType)
                    {
                        case CrestAttributeType.Background:
                            variationString += "Charge_";
                            break;

                        case CrestAttributeType.PrimaryColour:
                        case CrestAttributeType.SecondaryColour:
                        case CrestAttributeType.EmblemColour:
                            variationString += "Colour_";
                            break;

                        case CrestAttributeType.Emblem:
                            variationString += "Crest_";
                            break;

                        case CrestAttributeType.Layout:
                            variationString += "Position_";
                            break;
                    }
                    // Example: PrimaryColour at index 4 gives the key "CR_Colour_05", and Layout
                    // at index 0 gives "CR_Position_01".
                    variationString += (VariationIndex + 1).ToString("00");

                    return Client.Instance.LanguageManager.GetLocalizedString(variationString);
                }
            }

            private int m_variationIndex;
            /// <summary>
            /// Cached from the last IsCrestAttributeUnlocked call in UpdateUnlock.
            /// </summary>
            private int m_goldCost;
            private readonly bool m_canBeOff;
            private readonly CrestSetupPanel m_crestSetup;
            private readonly Transform m_root;
            private readonly int m_variationCount;
            private readonly ClientRealmState m_clientRealmState;
        }

        /// <summary>
        /// Binds the panel's own buttons by child name and loads the composite material for the
        /// preview widget. The three preview buttons go in slots 0, 1 and 2, and OnPreviewClicked
        /// casts the slot index to CrestPreviewType. Their order must therefore match that enum.
        /// </summary>
        public CrestSetupPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.CrestSetupPanel, null)
        {
            m_discardButton = Transform.FindIncludingInactive("Discard").GetComponent<UIButton>();
            m_discardButton.GetComponent<UIButtonClick>().OnClicked = OnDiscardClicked;
            m_discardButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnDiscardDisabledClicked;
            m_discardButton.GetLabel().text = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_DiscardChanges);

            m_confirmButton = Transform.FindIncludingInactive("Confirm").GetComponent<UIButton>();
            m_confirmButton.GetComponent<UIButtonClick>().OnClicked = OnConfirmClicked;
            m_confirmButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnConfirmDisabledClicked;

            m_randomButton = Transform.FindIncludingInactive("Random").GetComponent<UIButton>();
            m_randomButton.GetComponent<UIButtonClick>().OnClicked = OnRandomClicked;
            m_randomButton.GetLabel().text = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Random);

            m_uiRenderTexture = Transform.FindIncludingInactive("CompositeImage").GetComponent<UITexture>();
            m_uiRenderTexture.material =
                Resources.Load<Material>("Crest/Materials/CR_CompositeMaterial");

            Transform.FindIncludingInactive("Preview").GetComponent<UILabel>().text =
                LanguageManager.GetLocalizedString(LocalizedStringID.CR_Preview);

            // Setup ModelPreviews
            m_previewButtons[0] =
                Transform.FindIncludingInactive("Banner").GetComponent<UIButton>();
            // The same handler serves enabled and disabled clicks, so a preview can be chosen
            // either way.
            m_previewButtons[0].GetComponent<UIButtonClick>().OnClicked =
            m_previewButtons[0].GetComponent<UIButtonClick>().OnClickedDisabled =
                OnPreviewClicked;

            m_previewButtons[1] =
                Transform.FindIncludingInactive("KiteShield").GetComponent<UIButton>();
            m_previewButtons[1].GetComponent<UIButtonClick>().OnClicked =
            m_previewButtons[1].GetComponent<UIButtonClick>().OnClickedDisabled =
                OnPreviewClicked;

            m_previewButtons[2] =
                Transform.FindIncludingInactive("RoundShield").GetComponent<UIButton>();
            m_previewButtons[2].GetComponent<UIButtonClick>().OnClicked =
            m_previewButtons[2].GetComponent<UIButtonClick>().OnClickedDisabled =
                OnPreviewClicked;
        }

        /// <summary>
        /// The order of steps matters. Modifiers must exist before SaveInitialModifiers reads them.
        /// UpdateButtons needs the saved values for ModifiersDiffer. PanelFrameStepUpdate does
        /// nothing until CreateImage has set m_renderTexture.
        /// </summary>
        public void Setup(CrestConfig crestConfig)
        {
            GamePanelManager.SetupsPanelGroup.SetHeaderTitle(LocalizedStringID.CR_Title);

            // During the first crest selection the rewards offer is issued, tabs and Discard stay
            // hidden, and random picks exclude buyable locked items.
            m_isInitialSetup = ClientRealmState.AvatarSettings.InitialCrestSelection;

            if (m_isInitialSetup)
            {
                ClientRealmState.IssueUnlockRewardsOfferedOrder(GatedContentType.CrestSetup);
                GamePanelManager.ShowSetupsPanelGroupTabs(false);
            }

            // With a null crestConfig every attribute starts at index 0.
            CreateAttributeModifiers(false, false, crestConfig);

            SaveInitialModifiers();

            UpdateButtons();
            CreateRenderTexture();

            // Runs a zero-length frame step so buttons, sizes and the preview are laid out at once
            // instead of on the next frame.
            PanelFrameStepUpdate(0f);
        }

        private void CreateRenderTexture()
        {
            var clientRealm = Client.Instance.ActiveComponent as ClientRealm;
            // CreateImage is handed to the manager as the callback that makes and draws the render
            // texture.
            m_dynamicTexture = clientRealm.DynamicTextureManager.CreateTexture(CreateImage);
        }

        protected override void DestroyRenderTexture()
        {
            // Tears down the generator's state before releasing the dynamic texture.
            CrestGenerator.Destroy(null);

            var clientRealm = Client.Instance.ActiveComponent as ClientRealm;
            clientRealm.DynamicTextureManager.DestroyTexture(m_dynamicTexture);
        }

        private void SaveInitialModifiers()
        {
            // Save the initial modifiers
            m_previousAttributeValues = new int[m_attributeModifiers.Length];
            // Slots without a modifier keep 0. ModifiersDiffer and DiscardChanges skip them.
            for (var i = 0; i < m_attributeModifiers.Length; ++i)
            {
                if (m_attributeModifiers[i] != null)
                {
                    m_previousAttributeValues[i] = m_attributeModifiers[i].VariationIndex;
                }
            }
        }

        /// <summary>
        /// Discard is enabled only when some selection differs from the saved values. Confirm is
        /// enabled only when no locked item is selected. The scan stops at the first locked
        /// modifier, so both flags describe only that one. Example: locked with cost 50 and rank
        /// Count sets the gold flag but not the content flag, so Confirm is disabled and a click
        /// shows CR_Message_Locked.
        /// </summary>
        private void UpdateButtons()
        {
            var modifiersDiffer = ModifiersDiffer();

            // Determine if some items are locked
            var avatarSettings = ClientRealmState.AvatarSettings;
            m_hasSelectedLockedGoldItems = false;
            m_hasSelectedLockedContentItems = false;
            foreach (var am in m_attributeModifiers)
            {
                if (am == null)
                {
                    continue;
                }

                var goldCost = 0;
                GatedContentType rank;
                var isLocked = !avatarSettings.IsCrestAttributeUnlocked(
                    ClientRealmState,
                    am.CrestAttributeType,
                    am.VariationIndex,
                    out goldCost,
                    out rank
                    );

                if (isLocked)
                {
                    m_hasSelectedLockedGoldItems = goldCost > 0;
                    m_hasSelectedLockedContentItems = rank != GatedContentType.Count;
                    break;
                }
            }

            // Discard
            m_discardButton.isEnabled = modifiersDiffer;

            // Confirm
            m_confirmButton.isEnabled = !m_hasSelectedLockedContentItems && !m_hasSelectedLockedGoldItems;
        }

        /// <summary>
        /// Walks slots 0 to 5 and casts each slot to CrestAttributeType, so array slots equal enum
        /// values. Each UI root is found under "Modifiers" by the enum's name. An attribute with no
        /// variations gets a null slot and a hidden block. With usePreviousModifiers, the current
        /// array is copied first so new modifiers inherit the current indices unless randomize is
        /// set.
        /// </summary>
        private void CreateAttributeModifiers(bool usePreviousModifiers = false, bool randomize = false, CrestConfig crestConfig = null)
        {
            var root = Transform.FindIncludingInactive("Modifiers");
            var previousModifiers = usePreviousModifiers
                ? new List<AttributeModifier>(m_attributeModifiers)
                : new List<AttributeModifier>();
            var colors = new List<int>();
            var primaryColor = -1;
            for (var attributeIndex = 0; attributeIndex < m_attributeModifiers.Length; ++attributeIndex)
            {
                var crestAttributeType = (CrestAttributeType)attributeIndex;
                var variationValue = (crestConfig != null) ? crestConfig.AttributeValues[attributeIndex] : 0;
                var attributeVariationCount = CrestGenerator.AttributeVariationCount(crestAttributeType);
                var attributeRoot = root.FindIncludingInactive(crestAttributeType.ToString());
                attributeRoot.gameObject.SetActive(attributeVariationCount > 0);

                if (attributeVariationCount > 0)
                {
                    // The previous modifier is looked up by attribute type, which equals the slot
                    // index.
                    var previous = !randomize && attributeIndex < previousModifiers.Count
                        ? previousModifiers[(int)crestAttributeType]
                        : null;
                    var attributeModifier = new AttributeModifier(this, ClientRealmState, attributeRoot, crestAttributeType, variationValue, attributeVariationCount, previous);
                    m_attributeModifiers[attributeIndex] = attributeModifier;

                    // Every chosen colour is added to colors, which is passed as exclusions, so
                    // later picks avoid indices already taken. During initial setup only unlocked
                    // variations are candidates.
                    if (randomize)
                    {
                        switch (crestAttributeType)
                        {
                            case CrestAttributeType.PrimaryColour:
                                // primaryColor is only set once the PrimaryColour slot has been
                                // visited. Until then the secondary and emblem colour preferences
                                // are derived from -1.
                                primaryColor = attributeModifier.Randomize(colors, !m_isInitialSetup);
                                colors.Add(primaryColor);
                                break;

                            case CrestAttributeType.SecondaryColour:
                                // Prefers the x component of the index pair derived from the
                                // primary colour. The emblem colour uses y.
                                var secondaryColor = attributeModifier.Randomize(colors, !m_isInitialSetup, (int)CrestGenerator.RandomIndexColorsBasedOn(primaryColor).x);
                                colors.Add(secondaryColor);
                                break;

                            case CrestAttributeType.EmblemColour:
                                var emblemColor = attributeModifier.Randomize(colors, !m_isInitialSetup, (int)CrestGenerator.RandomIndexColorsBasedOn(primaryColor).y);
                                colors.Add(emblemColor);

                                break;

                            default:
                                attributeModifier.Randomize(colors, !m_isInitialSetup);
                                break;
                        }
                    }
                }
                else
                {
                    m_attributeModifiers[attributeIndex] = null;
                }
            }
        }

        private void OnDiscardClicked(GameObject button)
        {
            DiscardChanges();
        }

        private void OnDiscardDisabledClicked(GameObject button)
        {
            // Shown when Discard is clicked while disabled, which happens when nothing differs
            // from the saved values.
            ClientRealmState.ShowMessage(LocalizedStringID.DiscardChanges_Message_NoChanges, false, 0f, true);
        }

        private void OnRandomClicked(GameObject button)
        {
            // Rebuilds and randomizes every modifier. The saved values are not retaken, so Discard
            // still returns to the crest loaded in Setup.
            CreateAttributeModifiers(false, true, null);
        }

        private void OnConfirmClicked(GameObject button)
        {
            // Only reachable while Confirm is enabled, meaning no selected attribute is locked.
            ClientRealmState.IssueUnlockRewardsAcceptedOrder(GatedContentType.CrestSetup);

            Applychanges();

            GamePanelManager.HideCurrentPanel(false);
        }

        /// <summary>
        /// A gold-locked selection explains the lock. Otherwise, outside initial setup, an
        /// unchanged crest explains that there is nothing to apply. A selection that is only
        /// content-locked shows no message.
        /// </summary>
        private void OnConfirmDisabledClicked(GameObject button)
        {
            if (m_hasSelectedLockedGoldItems)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.CR_Message_Locked, false, 0f, true);
            }
            else if (!m_isInitialSetup && !ModifiersDiffer())
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Portrait_CR_Message_CantApply, false, 0f, true);
            }
        }

        private void OnPreviewClicked(GameObject button)
        {
            // Matches the clicked object against the three preview buttons and takes its slot as
            // the preview type.
            for (var previewType = 0; previewType < 3; ++previewType)
            {
                if (m_previewButtons[previewType].gameObject == button)
                {
                    m_previewType = (CrestPreviewType)previewType;
                }
            }
        }

        /// <summary>
        /// Does nothing until the render texture exists. It tints the selected preview button white
        /// and the others gray in every state. It redraws at most once per frame, either when a
        /// modifier was dirty or when the preview type changed. It then refreshes the Buy buttons,
        /// the preview size and the button layout.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            if (m_renderTexture == null)
            {
                return;
            }

            for (var previewIndex = 0; previewIndex < 3; ++previewIndex)
            {
                var regionButton = m_previewButtons[previewIndex];
                var picture = m_previewButtons[previewIndex].transform.GetChild(0);
                var color = previewIndex == (int)m_previewType
                    ? Color.white
                    : Color.gray;

                (regionButton.GetComponent<UIWidget>()).color =
                   regionButton.hover =
                    regionButton.pressed =
                    regionButton.disabledColor =
                    regionButton.defaultColor = color;
                (picture.GetComponent<UIWidget>()).color =
                    regionButton.hover =
                    regionButton.pressed =
                    regionButton.disabledColor =
                    regionButton.defaultColor = color;
            }

            // Every Dirty flag is cleared even after one is found set, so a single change triggers
            // exactly one redraw.
            var crestChanged = m_lastPreviewType != m_previewType;
            foreach (var am in m_attributeModifiers)
            {
                if (am == null)
                {
                    continue;
                }

                if (am.Dirty)
                {
                    crestChanged = true;
                }
                am.Dirty = false;
            }

            if (crestChanged)
            {
                RenderImage();
            }

            // 6 matches the length of m_attributeModifiers.
            for (var i = 0; i < 6; ++i)
            {
                if (m_attributeModifiers[i] != null)
                {
                    m_attributeModifiers[i].UpdateUnlock();
                }
            }
            // Saved after the comparison above. DiscardChanges sets it to None so the next frame
            // sees a change.
            m_lastPreviewType = m_previewType;

            // Update the crest props
            var size = Client.Instance.SharedUISettings.CrestPropSizes[(int)m_previewType];
            // Example: a configured prop size of 400 becomes (int)(400 × 0.675) = 270 for both
            // width and height.
            size = (int)(size * 0.675f); // the 3d crest is large so we change the ratio to about 67.5% so it is clear players can rotate the crest
            m_uiRenderTexture.GetComponent<UIWidget>().width =
                m_uiRenderTexture.GetComponent<UIWidget>().height =
                size;

            // Update the buttons
            UpdateButtons();

            // Confirm button
            m_confirmButton.gameObject.SetActive(true);
            // Discard button
            m_discardButton.gameObject.SetActive(!m_isInitialSetup);
            // Center the random button
            var randomPos = m_randomButton.transform.localPosition;
            // Shifts Random to -260 when Discard is visible and to -40 when Discard is hidden
            // during initial setup.
            randomPos.x = m_discardButton.gameObject.activeSelf ? -260 : -40;
            m_randomButton.transform.localPosition = randomPos;

            // Update header
            if (m_isInitialSetup)
            {
                GamePanelManager.ShowSetupsPanelGroupTabs(false);
            }
        }

        /// <summary>
        /// Stores the new texture in m_renderTexture before RenderImage, which draws into that
        /// field, and returns it to the dynamic texture manager.
        /// </summary>
        private RenderTexture CreateImage()
        {
            m_renderTexture = CrestGenerator.CreateRenderTexture();
            RenderImage();
            return m_renderTexture;
        }

        private void RenderImage()
        {
            // Go through the attributes and get the current selections
            var selections = new int[6];
            // Slots with no modifier are skipped, so they stay 0 in selections.
            for (var attributeIndex = 0; attributeIndex < 6; ++attributeIndex)
            {
                if (m_attributeModifiers[attributeIndex] == null)
                {
                    continue;
                }
                var variationIndex = m_attributeModifiers[attributeIndex].VariationIndex;
                selections[attributeIndex] = (m_attributeModifiers[attributeIndex] != null) ? variationIndex : -1;
            }

            // GL.Clear works on the active render target, so the texture is made active only for
            // the clear and then unset.
            RenderTexture.active = m_renderTexture;

            // Always clear to encure render texture is not in an invalid state prior to being drawn to
            GL.Clear(true, true, Color.clear);

            RenderTexture.active = null;

            // Display the crest
            m_uiRenderTexture.mainTexture = m_renderTexture;

            // Draws the crest for the selected preview shape using the six selections.
            CrestGenerator.RenderCrest(m_previewType, selections, m_renderTexture, true);
        }

        private void Applychanges()
        {
            // Go through the attributes and apply the current selections
            // Create a crest config with the attribute values
            var attributeValues = new int[6];
            // Slots with no modifier are written as -1 in the saved config.
            for (var attributeIndex = 0; attributeIndex < 6; ++attributeIndex)
            {
                attributeValues[attributeIndex] = (m_attributeModifiers[attributeIndex] != null) ? m_attributeModifiers[attributeIndex].VariationIndex : -1;
            }
            var crestConfig = new CrestConfig
            {
                AttributeValues = attributeValues
            };
            // Saves the config to the realm state, then renders the flags from the same values.
            ClientRealmState.SetCrestSetup(crestConfig);

            // Render normal flags
            CrestGenerator.RenderFlag(attributeValues);
        }

        private void DiscardChanges()
        {
            // Reset modifiers to previous values
            if (ModifiersDiffer())
            {
                // Restores through the VariationIndex setter, which refreshes names and Buy
                // buttons but does not set Dirty.
                for (var attributeIndex = 0; attributeIndex < m_attributeModifiers.Length; ++attributeIndex)
                {
                    if (m_attributeModifiers[attributeIndex] != null)
                    {
                        m_attributeModifiers[attributeIndex].VariationIndex = m_previousAttributeValues[attributeIndex];
                    }
                }
                // Forces the next frame's preview-type comparison to differ, so the restored crest
                // is redrawn.
                m_lastPreviewType = CrestPreviewType.None;
            }
        }

        /// <summary>
        /// Returns true at the first non-null slot whose index differs from the values saved in
        /// SaveInitialModifiers. That array must already exist.
        /// </summary>
        private bool ModifiersDiffer()
        {
            var modifiersDiffer = false;
            for (var attributeIndex = 0; attributeIndex < m_attributeModifiers.Length && !modifiersDiffer; ++attributeIndex)
            {
                if (m_attributeModifiers[attributeIndex] == null)
                {
                    continue;
                }

                modifiersDiffer = m_attributeModifiers[attributeIndex].VariationIndex != m_previousAttributeValues[attributeIndex];
            }
            return modifiersDiffer;
        }

        /// <summary>
        /// Set in Setup from the avatar's initial-selection flag. It hides Discard and the tabs,
        /// limits random picks to unlocked items and changes the disabled-Confirm message.
        /// </summary>
        private bool m_isInitialSetup;
        private bool m_hasSelectedLockedGoldItems;
        private bool m_hasSelectedLockedContentItems;
        private readonly UIButton m_confirmButton;
        private readonly UIButton m_discardButton;
        private readonly UIButton m_randomButton;
        /// <summary>
        /// Indexed by CrestAttributeType value. A slot is null when its attribute has no
        /// variations.
        /// </summary>
        private readonly AttributeModifier[] m_attributeModifiers = new AttributeModifier[6];
        private CrestPreviewType m_previewType;
        private CrestPreviewType m_lastPreviewType;
        /// <summary>
        /// Slots 0 to 2 hold Banner, KiteShield and RoundShield, cast directly to CrestPreviewType.
        /// </summary>
        private readonly UIButton[] m_previewButtons = new UIButton[3];

        /// <summary>
        /// Indices captured by SaveInitialModifiers and used by Discard and by change detection.
        /// </summary>
        private int[] m_previousAttributeValues;
        private DynamicTexture m_dynamicTexture;
    }
}
