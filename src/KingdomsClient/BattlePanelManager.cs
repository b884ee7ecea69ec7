using System.Collections.Generic;

namespace KingdomsClient
{
    /// <summary>
    /// Holds the battle's panels, one instance per type, whose nodes already sit in the battle
    /// scene: shows and hides them by type and fades in the visible ones each frame.
    /// </summary>
    public class BattlePanelManager
    {
        private readonly List<BattlePanel> m_panels = new List<BattlePanel>();

        public BattlePanelManager()
        {
            // The same scale ClientBattle gives the modal and non-modal UI roots.
            ScaleAspect = Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.BattleUIGlobalScale : 1.0f;
        }

        /// <summary>
        /// Scale of the battle UI roots; a screen position divided by it is a position inside them.
        /// </summary>
        public float ScaleAspect { get; private set; }

        /// <summary>
        /// Adding a panel again does nothing.
        /// </summary>
        public void AddPanel(BattlePanel panel)
        {
            if (!m_panels.Contains(panel))
            {
                m_panels.Add(panel);
            }
        }

        /// <summary>
        /// The first panel added of that type, or null.
        /// </summary>
        public T GetPanel<T>() where T : BattlePanel
        {
            foreach (BattlePanel panel in m_panels)
            {
                if (panel is T)
                {
                    return (T)panel;
                }
            }
            return null;
        }

        public void ShowPanel<T>() where T : BattlePanel
        {
            T panel = GetPanel<T>();
            if (panel != null)
            {
                panel.Show(true);
            }
        }

        public void HidePanel<T>() where T : BattlePanel
        {
            T panel = GetPanel<T>();
            if (panel != null)
            {
                panel.Hide();
            }
        }

        /// <summary>
        /// Hides every panel but the one given.
        /// </summary>
        public void HideAllPanels(BattlePanel exceptPanel = null)
        {
            foreach (BattlePanel panel in m_panels)
            {
                if (panel != exceptPanel)
                {
                    panel.Hide();
                }
            }
        }

        public void FramestepUpdate(float deltaTime)
        {
            foreach (BattlePanel panel in m_panels)
            {
                if (panel.IsVisible)
                {
                    panel.FramestepUpdate(deltaTime);
                }
            }
        }
    }
}
