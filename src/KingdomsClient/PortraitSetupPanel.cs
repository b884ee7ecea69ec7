/*
 * Lets the player build an avatar portrait from eight attributes, each edited by a nested
 * AttributeModifier that steps or randomises a variation index and shows its name and a Buy button
 * for locked, gold-priced variations. Setup seeds the modifiers from a PortraitConfig, creates a
 * dynamic render texture and, outside initial setup, stores the starting indices as the baseline
 * that Discard restores. Modifiers mark themselves Dirty; each frame step re-renders the portrait
 * once if any changed, rebuilds every modifier when the gender changes, refreshes unlock states
 * and the button states. Confirm packs the indices into a PortraitConfig, keeps it in the static
 * LastAppliedSettings and, outside the tutorial, sends it to the realm state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace KingdomsClient
{
    public class PortraitSetupPanel : GamePanel
    {
        /// <summary>
        /// Set by UpdateButtons from the first selected locked variation: true when unlocking it
        /// costs gold. Confirm is disabled while this or the content flag is set.
        /// </summary>
        private bool m_hasSelectedLockedGoldItems;
        private bool m_hasSelectedLockedContentItems;
        /// <summary>
        /// True during the first portrait choice or the tutorial; it keeps the gender row editable,
        /// skips the Discard baseline and hides the setups tabs.
        /// </summary>
        private bool m_isInitialSetup;
        private GenderType m_gender;

        private readonly UIButton m_confirmButton;
        private readonly UIButton m_randomButton;
        private readonly UIButton m_discardButton;

        /// <summary>
        /// Baseline variation indices, one per attribute slot, for Discard and change detection;
        /// stays null until SaveInitialModifiers runs, and null counts as changed.
        /// </summary>
        private int[] m_previousAttributeValues;
        private DynamicTexture m_dynamicTexture;
        /// <summary>
        /// One slot per PortraitAttributeType, indexed by the enum value; a slot is null when that
        /// attribute gets no editor for the current gender.
        /// </summary>
        private readonly AttributeModifier[] m_attributeModifiers = new AttributeModifier[8];

        /// <summary>
        /// Static, so it is shared by every panel instance; Setup reuses it during initial setup in
        /// place of the config it is passed.
        /// </summary>
        public static PortraitConfig LastAppliedSettings { get; private set; }

        public PortraitSetupPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.PortraitSetupPanel)
        {
            m_confirmButton = InitialiseButton("Confirm",  OnConfirmClicked,  OnConfirmDisabledClicked);
            m_randomButton = InitialiseButton("Random", OnRandomClicked, null, LocalizedStringID.UI_Action_Random);
            m_discardButton = InitialiseButton("Discard", OnDiscardClicked, OnDiscardDisabledClicked, LocalizedStringID.UI_Action_DiscardChanges);

            m_uiRenderTexture = TransformHelpers.FindIncludingInactive(Transform, "CompositeImage").GetComponent<UITexture>();
            m_uiRenderTexture.material = (Material)UnityEngine.Object.Instantiate(Resources.Load("Avatar/Materials/CompositeMaterial"));
        }

        public void Setup(PortraitConfig portraitConfig)
        {
            m_isInitialSetup = ClientRealmState.AvatarSettings.InitialPortraitSelection || ClientRealmState.TutorialActive;
            GamePanelManager.SetupsPanelGroup.SetHeaderTitle(m_isInitialSetup ? LanguageManager.GetLocalizedString(LocalizedStringID.Portrait_Title) : ClientRealmState.AvatarSettings.Name);

            // Reopening the panel during initial setup shows the last confirmed choices instead of
            // the supplied config.
            if (m_isInitialSetup && LastAppliedSettings != null)
                portraitConfig = LastAppliedSettings;
            
            NGUITools.SetActive(m_confirmButton.gameObject, true);
            if (portraitConfig != null)
            {
                // Slot 0 of AttributeValues is the gender, and variation counts depend on it, so
                // it must be set before the modifiers are built.
                m_gender = (GenderType)portraitConfig.AttributeValues[0];
                CreateAttributeModifiers(false, false, portraitConfig);
            }

            UpdateButtons();
            // Comes after the modifiers exist, because CreateImage renders straight away from
            // their indices.
            CreateRenderTexture();
            if (!m_isInitialSetup)
                SaveInitialModifiers();

            PanelFrameStepUpdate(0f);
        }

        private void SaveInitialModifiers()
        {
            m_previousAttributeValues = new int[m_attributeModifiers.Length];
            for (int i = 0; i < m_attributeModifiers.Length; ++i)
            {
                if (m_attributeModifiers[i] != null)
                    m_previousAttributeValues[i] = m_attributeModifiers[i].VariationIndex;
            }
        }

        private void UpdateButtons()
        {
            // The tutorial offers no Discard, and it returns before the lock checks, so Confirm
            // keeps its current enabled state there.
            m_discardButton.gameObject.SetActive(!ClientRealmState.TutorialActive);

            if (ClientRealmState.TutorialActive)
                return;

            bool modifiersDifferent = ModifiersDiffer();

            var avatarSettings = ClientRealmState.AvatarSettings;
            m_hasSelectedLockedGoldItems = false;
            m_hasSelectedLockedContentItems = false;

            // Stops at the first locked selection, so the two flags describe only that one
            // modifier, not all of them.
            foreach (var modifier in m_attributeModifiers)
            {
                if (modifier == null)
                    continue;
                int gold;
                GatedContentType content;
                bool locked = !avatarSettings.IsPortraitAttributeUnlocked(ClientRealmState, Gender, modifier.PortraitAttributeType, modifier.VariationIndex, out gold, out content);
                if (locked)
                {
                    m_hasSelectedLockedGoldItems = gold > 0;
                    // GatedContentType.Count is treated as meaning no gated content, so any other
                    // value means the variation needs content that gold cannot buy.
                    m_hasSelectedLockedContentItems = !(content == GatedContentType.Count);
                    break;
                }
            }

            m_discardButton.isEnabled = modifiersDifferent;
            m_confirmButton.isEnabled = !(m_hasSelectedLockedContentItems || m_hasSelectedLockedGoldItems);
        }
        
        /// <summary>
        /// Builds or rebuilds all eight modifiers from portraitConfig (index 0 for each when it is
        /// null). With randomize, every editable row is randomised and copyTargets is ignored; with
        /// usePreviousModifiers, each new modifier starts from the old one in the same slot.
        /// </summary>
        private void CreateAttributeModifiers(bool usePreviousModifiers = false, bool randomize = false, PortraitConfig portraitConfig = null)
        {
            Transform container = TransformHelpers.FindIncludingInactive(Transform, "Modifiers");

            List<AttributeModifier> copyTargets = usePreviousModifiers ? new List<AttributeModifier>(m_attributeModifiers) : new List<AttributeModifier>();

            for (int i = 0; i < 8; ++i)
            {
                PortraitAttributeType attributeType = (PortraitAttributeType)i;
                int attributeValue = portraitConfig != null ? portraitConfig.AttributeValues[i] : 0;

                // True for attributes the portrait generator does not treat as renderable; these
                // still get a modifier when they have no variations, and that modifier's range
                // comes from the hair colour pivots instead.
                bool isAURenderableAttribute = !PortraitGenerator.IsRenderableAttributeType(attributeType);
                int variationCount = PortraitGenerator.AttributeVariationCount(m_gender, attributeType);

                var modifierRoot = TransformHelpers.FindIncludingInactive(container, attributeType.ToString());

                // A row with no variations for this gender is hidden.
                NGUITools.SetActive(modifierRoot.gameObject, variationCount > 0);
                if (isAURenderableAttribute || variationCount > 0)
                {
                    var copyTarget = !randomize && i < copyTargets.Count ? copyTargets[i] : null;
                    var modifier = new AttributeModifier(this, ClientRealmState, modifierRoot, attributeType, attributeValue, variationCount, copyTarget);
                    m_attributeModifiers[i] = modifier;

                    // Always have a male or female selected
                    if (attributeType == PortraitAttributeType.Gender)
                    {
                        // Forces the gender row to match m_gender, whatever index the config held.
                        modifier.VariationIndex = (int)m_gender;

                        if (!m_isInitialSetup)
                            modifier.Active = false;
                    }

                    // Helmets can't be selected during the tutorial
                    if (ClientRealmState.TutorialActive && attributeType == PortraitAttributeType.Helmet)
                        modifier.Active = false;

                    // Only randomise modifiers the user can change
                    if (modifier.Active && randomize)
                        modifier.Randomize(!m_isInitialSetup);
                }
                else
                {
                    // Cleared so that stale modifiers from a previous gender or config are not
                    // rendered, saved or compared.
                    m_attributeModifiers[i] = null;
                }
            }
        }

        /// <summary>
        /// Runs each frame while the panel is shown and is also called once by Setup to draw the
        /// first state.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            bool recreateImage = false;
            foreach (var modifier in m_attributeModifiers)
            {
                if (modifier == null)
                    continue;
                // Several rows changing in one frame cause only one render; a gender change
                // rebuilds all modifiers for the new gender first.
                if (modifier.Dirty)
                {
                    if (modifier.PortraitAttributeType == PortraitAttributeType.Gender)
                        ChangeGender((GenderType)modifier.VariationIndex);
                    recreateImage = true;
                }
                modifier.Dirty = false;
            }

            if (recreateImage)
                RenderPortrait();
                
            // Update the unlock status of each modifier so that if an attribute was unlocked from
            // another avatar they will see the state change without having to switch panel away and
            // back again.
            for (int i = 0; i < 8; ++i)
            {
                if (m_attributeModifiers[i] != null)
                {
                    m_attributeModifiers[i].UpdateUnlock();
                }
            }
            UpdateButtons();

            var p = m_randomButton.transform.localPosition;
            // Moves the Random button to x = -260 when Discard is visible beside it, and to x =
            // -40 when Discard is hidden.
            p.x = m_discardButton.gameObject.activeSelf ? -260 : -40;
            m_randomButton.transform.localPosition = p;

            // The tabs to other setup panels stay hidden until the first portrait has been chosen.
            if (m_isInitialSetup)
                GamePanelManager.ShowSetupsPanelGroupTabs(false);
        }

        private void CreateRenderTexture()
        {
            var realm = Client.Instance.ActiveComponent as ClientRealm;
            // CreateImage is handed over as a callback, so the manager decides when the texture is
            // actually built.
            m_dynamicTexture = realm.DynamicTextureManager.CreateTexture(CreateImage);
        }

        protected override void DestroyRenderTexture()
        {
            PortraitGenerator.Destroy(null);

            var realm = Client.Instance.ActiveComponent as ClientRealm;
            realm.DynamicTextureManager.DestroyTexture(m_dynamicTexture);
        }

        /// <summary>
        /// Creates the render target, clears it to transparent so no old pixels show, binds it to
        /// the UI texture and renders the current selection into it.
        /// </summary>
        private RenderTexture CreateImage()
        {
            m_renderTexture = PortraitGenerator.CreateRenderTexture();
            RenderTexture.active = m_renderTexture;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = null;
            m_uiRenderTexture.mainTexture = m_renderTexture;
            RenderPortrait();
            return m_renderTexture;
        }

        private void RenderPortrait()
        {
            // Modifiers can become dirty before the texture callback has run; those renders are
            // skipped and CreateImage draws the full state later.
            if (m_renderTexture == null)
                return;
            // Slot 0 always carries m_gender; a slot with a null modifier stays at the array
            // default of 0.
            int[] attributeValues = new int[8];
            attributeValues[0] = (int)m_gender;
            for (int i = 0; i < 8; ++i)
            {
                if (m_attributeModifiers[i] == null)
                    continue;
                int variationIndex = m_attributeModifiers[i].VariationIndex;
                attributeValues[i] = m_attributeModifiers[i] != null ? variationIndex : -1;
            }
            PortraitGenerator.RenderPortrait(attributeValues, m_renderTexture);
        }

        /// <summary>
        /// Variation sets differ by gender, so a new gender resets every attribute to that gender's
        /// default setup instead of keeping the indices.
        /// </summary>
        private void ChangeGender(GenderType gender)
        {
            if (gender != m_gender)
            {
                m_gender = gender;
                var portraitConfig = PortraitConfig.CreateDefaultSetup(gender == GenderType.Male);
                CreateAttributeModifiers(false, false, portraitConfig);
            }
        }

        private void OnRandomClicked(GameObject button)
        {
            // Passing randomize rebuilds every modifier from index 0 and then randomises only the
            // visible, active rows.
            CreateAttributeModifiers(false, true);
        }

        private void OnConfirmClicked(GameObject button)
        {
            ApplyChanges();
            GamePanelManager.HideCurrentPanel(false);
            
            // In the tutorial, naming follows the portrait choice.
            if (ClientRealmState.TutorialActive)
            {
                GamePanelManager.TryShowNameSetupPanel();
            }
        }

        private void OnDiscardClicked(GameObject button)
        {
            DiscardChanges();
        }

        private void OnDiscardDisabledClicked(GameObject button)
        {
            ClientRealmState.ShowMessage(LocalizedStringID.DiscardChanges_Message_NoChanges);
        }

        private void OnConfirmDisabledClicked(GameObject button)
        {
            // Only a gold lock gets a message; in initial setup a content lock shows nothing.
            if (m_hasSelectedLockedGoldItems)
                ClientRealmState.ShowMessage(LocalizedStringID.Portrait_Message_Locked);
            else if (!m_isInitialSetup)
                ClientRealmState.ShowMessage(LocalizedStringID.Portrait_CR_Message_CantApply);
        }

        private void DiscardChanges()
        {
            // Setting VariationIndex refreshes each row's label and Buy button but does not set
            // Dirty, so the portrait is re-rendered here directly.
            if (ModifiersDiffer() && m_previousAttributeValues != null)
            {
                for (int i = 0; i < m_attributeModifiers.Length; ++i)
                    if (m_attributeModifiers[i] != null)
                        m_attributeModifiers[i].VariationIndex = m_previousAttributeValues[i];
                RenderPortrait();
            }
        }

        private void ApplyChanges()
        {
            // Confirm with no changes sends nothing and leaves LastAppliedSettings as it was.
            if (HasAnythingChanged)
            {
                int[] values = new int[8];
                for (int i = 0; i < 8; ++i)
                {
                    // A null slot is saved as -1.
                    values[i] = m_attributeModifiers[i] != null ? m_attributeModifiers[i].VariationIndex : -1;
                }
                LastAppliedSettings = new PortraitConfig{ AttributeValues = values };

                if (!ClientRealmState.TutorialActive)
                    ClientRealmState.SetPortraitSetup(LastAppliedSettings);

                // The applied indices become the new baseline, so Discard now returns to them.
                SaveInitialModifiers();
            }
        }

        /// <summary>
        /// Same test as ModifiersDiffer: true when there is no baseline yet or when any non-null
        /// modifier's index differs from its saved value.
        /// </summary>
        private bool HasAnythingChanged
        {
            get
            {
                if (m_previousAttributeValues == null)
                    return true;
                for (int i = 0; i < m_attributeModifiers.Length; ++i)
                    if (m_attributeModifiers[i] != null && m_attributeModifiers[i].VariationIndex != m_previousAttributeValues[i])
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Null slots never count as a difference; the loop stops at the first index that differs
        /// from the baseline.
        /// </summary>
        private bool ModifiersDiffer()
        {
            if (m_previousAttributeValues == null)
                return true;
            bool modifiersDifferent = false;
            for (int i = 0; i < m_attributeModifiers.Length && !modifiersDifferent; ++i)
            {
                if (m_attributeModifiers[i] == null)
                {
                    // Don't care
                }
                else
                    modifiersDifferent = m_attributeModifiers[i].VariationIndex != m_previousAttributeValues[i];
            }
            return modifiersDifferent;
        }

        private GenderType Gender
        {
            get { return m_gender; }
        }

        /// <summary>
        /// Drives one attribute row: holds its variation index, keeps its name label and Buy button
        /// in step with it, and reports changes to the panel through Dirty.
        /// </summary>
        private class AttributeModifier
        {
            private int m_variationIndex;
            private int m_goldCost;
            /// <summary>
            /// Only Helmet and FacialHair can be switched off, which lets their range start at -1.
            /// </summary>
            private readonly bool m_canBeOff;
            private readonly PortraitSetupPanel m_portraitSetup;
            private readonly Transform m_root;
            private readonly int m_variationCount;
            private readonly ClientRealmState m_clientRealmState;

            public AttributeModifier(PortraitSetupPanel portraitSetup, ClientRealmState clientRealmState, Transform root, PortraitAttributeType attributeType, int attributeValue, int variationCount, AttributeModifier previous = null)
            {
                PortraitAttributeType = attributeType;
                m_variationCount = variationCount;
                m_clientRealmState = clientRealmState;
                m_root = root;
                m_portraitSetup = portraitSetup;
                m_canBeOff = attributeType == PortraitAttributeType.Helmet || attributeType == PortraitAttributeType.FacialHair;

                // Goes through the setter, so the label and unlock state are refreshed whenever
                // the value differs from the default of 0.
                VariationIndex = attributeValue;

                if (previous != null)
                {
                    VariationIndex = previous.VariationIndex;

                    // When copying from an earlier modifier whose range may differ, an index above
                    // VariationMax wraps past the start: with range 0..3, index 5 becomes 0 + (5 -
                    // 4) = 1.
                    if (VariationIndex < VariationMin)
                        VariationIndex -= VariationMax;
                    else if (VariationIndex > VariationMax)
                        VariationIndex = VariationMin + (VariationIndex - (VariationMax+1));
                }

                bool multipleVariations = variationCount > 0;
                NGUITools.SetActive(m_root.gameObject, multipleVariations);
                SetAttributeTitle();
                SetVariationName();
                UpdateUnlock();

                if (multipleVariations)
                {
                    var next = TransformHelpers.FindIncludingInactive(m_root.transform, "Next").GetComponent<UIButton>();
                    next.GetComponent<UIButtonClick>().OnClicked = OnNextClicked;

                    var prev = TransformHelpers.FindIncludingInactive(m_root.transform, "Previous").GetComponent<UIButton>();
                    prev.GetComponent<UIButtonClick>().OnClicked = OnPreviousClicked;

                    var buyBtn = TransformHelpers.FindIncludingInactive(m_root.transform, "Buy").GetComponent<UIButton>();
                    buyBtn.GetComponent<UIButtonClick>().OnClicked = OnBuyClicked;
                    buyBtn.GetComponent<UIButtonClick>().OnClickedDisabled = OnBuyClickedDisabled;
                }
                // A starting variation that is locked is replaced by a random unlocked one; locked
                // buyables are not allowed at this point.
                if (!IsAvailableVariation(VariationIndex, false))
                    Randomize(false);

                // Every new modifier is dirty, so the next frame step re-renders the portrait.
                Dirty = true;
            }

            /// <summary>
            /// Set when the selection changes; PanelFrameStepUpdate reads it and clears it each
            /// frame.
            /// </summary>
            public bool Dirty { get; set; }

            /// <summary>
            /// Backed by the row's GameObject active state, so a hidden row reports as inactive.
            /// </summary>
            public bool Active
            {
                get { return NGUITools.GetActive(m_root.gameObject); }
                set { NGUITools.SetActive(m_root.gameObject, value); }
            }

            public PortraitAttributeType PortraitAttributeType { get; private set; }

            /// <summary>
            /// The setter refreshes the label and Buy button only when the value actually changes,
            /// and never sets Dirty itself.
            /// </summary>
            public int VariationIndex
            {
                get { return m_variationIndex; }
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
            /// Picks uniformly among the available indices from VariationMin to VariationMax and
            /// falls back to VariationMin if none are available; a random gender also resets the
            /// other attributes through ChangeGender.
            /// </summary>
            public void Randomize(bool includeLockedBuyables)
            {
                var availableVariations = new List<int>();
                for (int i = VariationMin; i <= VariationMax; ++i)
                {
                    if (IsAvailableVariation(i, includeLockedBuyables))
                        availableVariations.Add(i);
                }
                VariationIndex = availableVariations.Count == 0 ? VariationMin : availableVariations[Random.Range(0, availableVariations.Count)];
                if (PortraitAttributeType == PortraitAttributeType.Gender)
                    m_portraitSetup.ChangeGender((GenderType)VariationIndex);
                
                SetVariationName();
                UpdateUnlock();
                Dirty = true;
            }

            /// <summary>
            /// Queries the unlock state of the current index, keeps its gold cost for the
            /// disabled-Buy message, and shows Buy only when the variation is locked, needs no
            /// gated content and has a cost of zero or more. Buy is enabled only if the player can
            /// afford that cost.
            /// </summary>
            public void UpdateUnlock()
            {
                var avatarSettings = m_portraitSetup.ClientRealmState.AvatarSettings;

                var btn = TransformHelpers.FindIncludingInactive(m_root.gameObject.transform, "Buy");
                GatedContentType gatedContentType;
                bool locked = !avatarSettings.IsPortraitAttributeUnlocked(m_portraitSetup.ClientRealmState, m_portraitSetup.Gender, PortraitAttributeType, VariationIndex, out m_goldCost, out gatedContentType);
                bool buyable = locked && gatedContentType == GatedContentType.Count && m_goldCost >= 0;

                NGUIHelpers.SetActive(btn.gameObject, buyable);
                if (locked && buyable)
                {
                    var textBtn = btn.GetChild(0).GetComponent<UILabel>();
                    textBtn.text = Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Buy);

                    var goldAmount = TransformHelpers.FindIncludingInactive(btn, "Gold").GetChild(0).GetComponent<UILabel>();
                    // The cost text is followed by a markup tag that the label renders.
                    goldAmount.text = m_goldCost + " <Gold2>";

                    NGUIHelpers.SetActive(btn.gameObject, true);

                    btn.GetComponent<UIButton>().isEnabled = m_portraitSetup.ClientRealmState.CanAfford(new KingdomsRealm.ConstructionCost(ResourceType.Gold, m_goldCost));
                }
            }

            /// <summary>
            /// Walks in one direction, wrapping at the ends, to the next available index. With
            /// range -1..3, stepping forwards from 3 gives -1. After 100 tries without a match the
            /// index stays as it was.
            /// </summary>
            private void ChangeVariation(bool forwards)
            {
                int unverifiedIndex = VariationIndex;
                for (int numAttempts = 0; numAttempts < 100; ++numAttempts)
                {
                    if (forwards)
                    {
                        unverifiedIndex++;
                        if (unverifiedIndex > VariationMax)
                            unverifiedIndex = VariationMin;
                    }
                    else
                    {
                        unverifiedIndex--;
                        if (unverifiedIndex < VariationMin)
                            unverifiedIndex = VariationMax;
                    }

                    // Outside the tutorial, locked variations that can be bought may also be
                    // chosen, and they then show a Buy button.
                    if (IsAvailableVariation(unverifiedIndex, !m_clientRealmState.TutorialActive))
                    {
                        VariationIndex = unverifiedIndex;

                        SetVariationName();
                        UpdateUnlock();
                        Dirty = true;
                        break;
                    }
                }
            }

            private bool IsAvailableVariation(int variationIndex, bool includeLockedBuyables)
            {
                int goldCost;
                GatedContentType gatedContentType;
                bool locked = !m_clientRealmState.AvatarSettings.IsPortraitAttributeUnlocked(m_clientRealmState, m_portraitSetup.Gender, PortraitAttributeType, variationIndex, out goldCost, out gatedContentType);

                // A locked variation counts when includeLockedBuyables is set and it needs no
                // gated content; its gold cost is not checked here.
                return !locked || (includeLockedBuyables && gatedContentType == GatedContentType.Count);
            }

            private void OnPreviousClicked(GameObject button)
            {
                // The click handler can still run while the button is disabled, so this check
                // ignores those clicks.
                if (button.GetComponent<UIButton>().isEnabled)
                    ChangeVariation(false);
            }

            private void OnNextClicked(GameObject button)
            {
                if (button.GetComponent<UIButton>().isEnabled)
                    ChangeVariation(true);
            }

            private void OnBuyClicked(GameObject button)
            {
                // Only sends the unlock request; the new state shows up through the per-frame
                // UpdateUnlock calls.
                m_portraitSetup.ClientRealmState.IssuePortraitAttributeUnlock(m_portraitSetup.Gender, PortraitAttributeType, VariationIndex);
            }

            private void OnBuyClickedDisabled(GameObject button)
            {
                m_portraitSetup.ShowInsufficientResourcesMessage(button, m_goldCost);
            }

            /// <summary>
            /// -1 (off) is added only for rows that can be off and have variations; otherwise the
            /// range starts at 0.
            /// </summary>
            private int VariationMin
            {
                get
                {
                    return m_variationCount > 0 && m_canBeOff ? -1 : 0;
                }
            }
            private int VariationMax
            {
                get
                {
                    // With no generator variations, the range covers the hair colour pivots: for
                    // example, 5 pivots give 0..4.
                    return m_variationCount > 0 ? m_variationCount - 1 : Client.Instance.SharedUISettings.AvatarHairColourPivots.Length - 1;
                }
            }

            private void SetVariationName()
            {
                TransformHelpers.FindIncludingInactive(m_root.transform, "VariationName").GetComponent<UILabel>().text = AttributeVariationName;
            }
            private void SetAttributeTitle()
            {
                TransformHelpers.FindIncludingInactive(m_root.transform, "Title").GetComponent<UILabel>().text = AttributeTitle;
            }

            private string AttributeTitle
            {
                get
                {
                    LocalizedStringID variationStringID = LocalizedStringID.None;
                    switch (PortraitAttributeType)
                    {
                        case PortraitAttributeType.Gender: variationStringID = LocalizedStringID.Portrait_Sex; break;
                        case PortraitAttributeType.Background: variationStringID = LocalizedStringID.Portrait_Background; break;
                        case PortraitAttributeType.Clothes: variationStringID = LocalizedStringID.Portrait_Clothes; break;
                        case PortraitAttributeType.Face: variationStringID = LocalizedStringID.Portrait_Face; break;
                        case PortraitAttributeType.FacialHair: variationStringID = LocalizedStringID.Portrait_FacialHair; break;
                        case PortraitAttributeType.HairStyle: variationStringID = LocalizedStringID.Portrait_Hair; break;
                        case PortraitAttributeType.Helmet: variationStringID = LocalizedStringID.Portrait_Helmet; break;
                        case PortraitAttributeType.HairColour: variationStringID = LocalizedStringID.Portrait_HairColour; break;
                    }
                    return Client.Instance.LanguageManager.GetLocalizedString(variationStringID);
                }
            }
            /// <summary>
            /// Builds a localisation key from the attribute, the gender and the 1-based index
            /// padded to two digits. For example, Face for a male at index 2 gives
            /// "Portrait_Face_Male_03", and a female Helmet at index 0 gives
            /// "Portrait_Hat_Female_01". Background keys carry no gender, and index -1 shows the
            /// None label.
            /// </summary>
            private string AttributeVariationName
            {
                get
                {
                    if (VariationIndex < 0)
                        return Client.Instance.LanguageManager.GetLocalizedString(LocalizedStringID.Portrait_None);

                    string loc = "Portrait_";
                    var gender = m_portraitSetup.Gender;
                    switch (PortraitAttributeType)
                    {
                        case PortraitAttributeType.Gender: loc += "Sex_"; break;
                        case PortraitAttributeType.Background: loc += "Background_"; gender = GenderType.None; break;
                        case PortraitAttributeType.Clothes: loc += "Clothes_"; break;
                        case PortraitAttributeType.Face: loc += "Face_"; break;
                        case PortraitAttributeType.FacialHair: loc += "FacialHair_"; break;
                        case PortraitAttributeType.HairStyle: loc += "Hair_"; break;
                        case PortraitAttributeType.Helmet: loc += (gender == GenderType.Male ? "Helmet_" : "Hat_"); break;
                        case PortraitAttributeType.HairColour: loc += "HairColour_"; break;
                    }
                    loc += (gender == GenderType.Male ? "Male_" : gender == GenderType.Female ? "Female_" : String.Empty);
                    loc += (VariationIndex+1).ToString("00");
                    
                    return Client.Instance.LanguageManager.GetLocalizedString(loc);
                }
            }
        }
    }
}
