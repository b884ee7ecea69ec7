/*
 * Wraps one tab of the construction panel. The constructor finds the tab's button and background
 * sprite, plus an optional foreground sprite and label, under the panel by child name.
 * ConstructionOptionsPanel then calls Show on every page whenever the selected page changes, so
 * the selected tab is drawn pressed and raised above the panel.
 */
using System;
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class ConstructionMenuPanelPage
    {
        UISprite m_tabBackgroundSprite;

        UISprite m_tabForegroundSprite;

        UILabel m_tabLabel;

        Transform m_constructionPanel;

        public ConstructionMenuPanelPage(ConstructionOptionsPanel panel, ConstructionPanelPageType pageType,  LocalizedStringID tabNameID, ButtonAction[] buttonActions)
        {
            PageType = pageType;

            m_constructionPanel = TransformHelpers.FindIncludingInactive(panel.Transform, "ConstructionOptionsPanel");
            // The child name comes from GetTabStringFromType; for example, RuralTab looks for
            // "1RuralTab". ConstructionOptionsPanel matches these same names in IsActivePageTab
            // and ShowCellHeights.
            var tabButton = TransformHelpers.FindIncludingInactive(panel.Transform, GetTabStringFromType(pageType));
            
            TabButton = tabButton.GetComponent<UIButton>();
            m_tabBackgroundSprite = tabButton.GetComponent<UISprite>();
            var tabForegroundSprite = TransformHelpers.FindIncludingInactive(m_tabBackgroundSprite.transform, "Foreground");
            // The foreground sprite and the label are optional and stay null when that child is
            // absent.
            m_tabForegroundSprite = tabForegroundSprite != null ? tabForegroundSprite.GetComponent<UISprite>() : null;
            m_tabLabel = TransformHelpers.FindIncludingInactive(tabButton, "Label") != null ? TransformHelpers.FindIncludingInactive(tabButton, "Label").GetComponent<UILabel>() : null;

            ButtonActions = buttonActions;

            NGUIHelpers.SetLocalizedName(TabButton, tabNameID, string.Empty);
        }

        public ButtonAction[] ButtonActions { get; private set; }

        public UIButton TabButton { get; private set; }
        public ConstructionPanelPageType PageType { get; private set; }

        public void Show(bool show)
        {
            // Hidden tabs carry the "_click" suffix on the foreground sprite name and shown tabs
            // do not. Each branch acts only when the suffix is in the wrong state, so repeated
            // calls never stack it: "Icon" becomes "Icon_click" once and goes back to "Icon" when
            // shown.
            if (!show && !m_tabForegroundSprite.spriteName.EndsWith("_click"))
            {
                m_tabForegroundSprite.spriteName = m_tabForegroundSprite.spriteName + "_click";
            }
            else if (show && m_tabForegroundSprite.spriteName.EndsWith("_click"))
            {
                m_tabForegroundSprite.spriteName = m_tabForegroundSprite.spriteName.Remove(m_tabForegroundSprite.spriteName.Length - "_click".Length, "_click".Length);
            }
            m_tabBackgroundSprite.spriteName = "RE_construction_tab" + (show ? "_pressed" : "_click");
            
            // Sort the depths 
            var constructionPanelDepth = m_constructionPanel.gameObject.GetComponent<UISprite>().depth;
            // With panel depth d, the shown tab draws at d+1 and d+2 and hidden tabs at d and d+1,
            // so the selected tab sits in front of the panel.
            m_tabBackgroundSprite.depth = (show) ? constructionPanelDepth + 1 : constructionPanelDepth;
            m_tabForegroundSprite.depth = (show) ? constructionPanelDepth + 2 : constructionPanelDepth + 1;

            // Hacking slightly here, old way was with labels now tabs are sprites. 
            if(m_tabLabel != null)
            {
                // The label is kept but made fully transparent, since the tab's look now comes
                // from its sprites.
                m_tabLabel.GetComponent<UILabel>().color = Color.clear;
            }
        }

        /// <summary>
        /// Maps a page type to its tab's child object name; any other type yields null.
        /// </summary>
        private static String GetTabStringFromType(ConstructionPanelPageType pageType)
        {
            switch (pageType)
            {
                case ConstructionPanelPageType.CityTab: return "0CityTab";
                case ConstructionPanelPageType.RuralTab: return "1RuralTab";
                case ConstructionPanelPageType.MilitaryTab: return "2MilitaryTab";
                case ConstructionPanelPageType.ConstructionTab: return "3ConstructionTab";  
                case ConstructionPanelPageType.DebugEditTabLeft: return "DebugEditTabLeft";
                case ConstructionPanelPageType.DebugEditTabRight: return "DebugEditTabRight";
            }
            return null;
        }
    }
}
