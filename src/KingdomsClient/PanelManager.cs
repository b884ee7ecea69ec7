/*
 * Base for the client's panel managers. It creates panel objects by type when first needed and
 * caches one per type. GetPanel first looks for an existing scene node named after the panel. If
 * there is none, it loads a prefab from the modal or non-modal resource folder, strips the clone
 * suffix, and parents the node under a group, overlay or root node chosen through GamePanelInfo.
 * Subclasses supply most panels by overriding CreatePanel and implement the show and hide
 * operations. Placing a grouped panel can first create its group panel through a nested GetPanel
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public abstract class PanelManager
    {
        protected readonly DynamicTextureManager m_dynamicTextureManager;
        private readonly Transform m_modalPanelsRoot;
        private readonly Transform m_nonModalPanelsRoot;
        public abstract void HideAllPanels();
        public abstract void HideCurrentPanel(bool toOpenAnother = false);
        public abstract void ShowGameOptionsPanel();
        public abstract bool AreOptionsPanelsVisible { get; }
        public abstract void ShowTermsOfServicePanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> type, int preseletedIndex);
        public abstract void ShowGameMenuPanel();
        public abstract void ShowCreditsPanel();
        /// <summary>
        /// Cache keyed by panel type. An entry is added only after CreatePanel has run, so each
        /// type is built at most once per manager.
        /// </summary>
        protected readonly Dictionary<GamePanelType, GamePanel> m_panels = new Dictionary<GamePanelType, GamePanel>();

        protected PanelManager(DynamicTextureManager dynamicTextureManager)
        {
            m_dynamicTextureManager = dynamicTextureManager;
            Transform uiRoot = ClientComponent.UIRoot;
            m_modalPanelsRoot = TransformHelpers.FindIncludingInactive(uiRoot, "ModalPanels");
            m_nonModalPanelsRoot = TransformHelpers.FindIncludingInactive(uiRoot, "NonModalPanels");
        }

        /// <summary>
        /// Anyone can record the previous type, but only subclasses can read it.
        /// </summary>
        public GamePanelType PreviousPanelType { protected get; set; }

        public GamePanel GetPanel(GamePanelType panelType, out bool wasLoaded)
        {
            // True when this call is the one that creates the panel. It is computed before the
            // lookup, so it stays true even if loading then returns null.
            wasLoaded = (m_panels.ContainsKey(panelType) == false);
            return GetPanel(panelType);
        }

        public GamePanel GetPanel(GamePanelType panelType)
        {
            if (m_panels.ContainsKey(panelType) == false)
            {
                string panelNodeName = GamePanel.PanelNodeName(panelType);
                Transform panelNode = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot.transform, panelNodeName);

                if (panelNode == null)
                {
                    panelNode = LoadPanelPrefab(panelType);
                    if (panelNode == null)
                    {
                        return null;
                    }
                    // Instantiate names the copy "Name(Clone)". Cutting that suffix back to "Name"
                    // lets later lookups by panel node name find this node instead of loading
                    // another copy.
                    panelNode.name = panelNode.name.Substring(0, panelNode.name.Length - "(Clone)".Length);
                    PlacePanelInHierachy(panelType, panelNode);
                }

                // Built only after its node is in the hierarchy, whether that node was found in
                // the scene or just loaded and placed.
                GamePanel panel = CreatePanel(panelType);
                m_panels.Add(panelType, panel);
                AdjustPanelForSmallScreen(panel.Transform);
            }
            return m_panels[panelType];
        }

        /// <summary>
        /// On small screens, scales the box colliders of back, confirm and cancel button sprites,
        /// including inactive ones, by the configured factor. This enlarges their touch area.
        /// </summary>
        private void AdjustPanelForSmallScreen(Transform panelTransform)
        {
            if (Client.IsSmallScreen)
            {
                UISprite[] sprites = panelTransform.GetComponentsInChildren<UISprite>(true);
                foreach (var sprite in sprites)
                {
                    if (sprite.spriteName == "RE_menu_button_back" || sprite.spriteName == "RE_panel_confirm_button" || sprite.spriteName == "RE_panel_cancel_button")
                    {
                        var collider = sprite.GetComponent<BoxCollider>();
                        if (collider != null)
                        {
                            collider.size *= Client.DisplaySettings.SmallScreenSettings.AdditionalMainPanelButtonsColliderScale;
                        }
                    }
                }
            }
        }

        public virtual void OnAcceptTermsAndConditions()
        {
        }

        public virtual void OnExitTermsAndConditions()
        {
        }

        /// <summary>
        /// Covers only four panels. Overrides add the rest, and any other type returns null here.
        /// </summary>
        protected virtual GamePanel CreatePanel(GamePanelType panelType)
        {
            switch (panelType)
            {
                case GamePanelType.GameMenuPanel: return new GameMenuPanel(this);
                case GamePanelType.GameOptionsPanel: return new GameOptionsPanel(this);
                case GamePanelType.TermsOfServicePanel: return new TermsOfServicePanel(this);
                case GamePanelType.GameCreditsPanel: return new GameCreditsPanel(this, m_dynamicTextureManager);
            }
            return null;
        }

        /// <summary>
        /// Path is "Realm/", then "ModalPanels/" or "NonModalPanels/" according to IsModal, then
        /// the node name. A missing resource returns null, and GetPanel then returns null without
        /// caching anything.
        /// </summary>
        protected virtual Transform LoadPanelPrefab(GamePanelType panelType)
        {
            string path = "Realm/" +
                (GamePanelInfo.IsModal(panelType) ? "ModalPanels/" : "NonModalPanels/") + GamePanel.PanelNodeName(panelType);

            GameObject prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                return null;
            }

            GameObject instance = Object.Instantiate(prefab);
            return instance.transform;
        }

        /// <summary>
        /// Checks the four group sets in a fixed order, then the overlay set, then falls back to
        /// the name of the modal or non-modal root. folderPanelType is set only for groups, so the
        /// caller knows which group panel to create when that group's node is missing.
        /// </summary>
        private string PanelFolderName(GamePanelType panelType, out GamePanelType folderPanelType)
        {
            folderPanelType = GamePanelType.None;

            if (GamePanelInfo.SetupsGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.SetupsPanelGroupPanel;
                return "SetupsPanelGroupNode";
            }
            if (GamePanelInfo.RecordsGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.RecordsPanelGroupPanel;
                return "RecordsPanelGroupNode";
            }
            if (GamePanelInfo.FinancesGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.FinancesPanelGroupPanel;
                return "FinancesPanelGroupNode";
            }
            if (GamePanelInfo.SeasonsGroupPanelTypes.Contains(panelType))
            {
                folderPanelType = GamePanelType.SeasonsPanelGroupPanel;
                return "SeasonsPanelGroupNode";
            }
            if (GamePanelInfo.OverlayPanelTypes.Contains(panelType))
            {
                return "OverlayPanels(Layer NGUI2)";
            }
            return GamePanelInfo.IsModal(panelType) ? m_modalPanelsRoot.name : m_nonModalPanelsRoot.name;
        }

        private void PlacePanelInHierachy(GamePanelType panelType, Transform panelNode)
        {
            GamePanelType folderType;

            Transform panelRoot = GamePanelInfo.IsModal(panelType) ? m_modalPanelsRoot : m_nonModalPanelsRoot;
            string folderName = PanelFolderName(panelType, out folderType);

            // A name equal to the root's name means the panel goes straight under the root. Any
            // other folder is searched for across the whole UI tree.
            Transform parentPanel = (folderName == panelRoot.name) ? panelRoot : TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, folderName);
            if (parentPanel == null)
            {
                // A missing group node is created by loading the group panel itself. The nesting
                // stops there, because no group panel type belongs to any set and it therefore
                // goes to a root. A missing overlay folder becomes a new empty GameObject.
                parentPanel = folderType != GamePanelType.None ? GetPanel(folderType).Transform : new GameObject(folderName).transform;
            }

            if (parentPanel != null)
            {
                // A folder node is moved under the root matching this panel's modality, then reset
                // to unit scale at the origin. This happens even if the folder was found
                // elsewhere.
                if (parentPanel != panelRoot)
                {
                    parentPanel.parent = panelRoot;
                    parentPanel.transform.localScale = Vector3.one;
                    parentPanel.transform.localPosition = Vector3.zero;
                }
                // Setting the parent keeps the world position, so the local position is saved and
                // restored to keep the prefab's own offset. Scale is forced to one.
                var localPosition = panelNode.transform.localPosition;
                panelNode.transform.parent = parentPanel;
                panelNode.transform.localPosition = localPosition;
                panelNode.transform.localScale = Vector3.one;
            }
        }
    }
}
