/*
 * Shows details of one power, or hides when there is none. FrameStepUpdate shows the panel for a
 * non-null power and fills in its icon, colour, localised name, rank and house colour, and hides
 * the panel when the power is null. Its scale follows the UI root like the players panel.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class PowerInfoBattlePanel : BattlePanel
    {
        //--------------------------------------
        // Lifecycle
        //--------------------------------------

        public PowerInfoBattlePanel(GameObject panelObject)
            : base(panelObject)
        {
            m_iconSprite = GetSprite("Icon");
            m_iconBackgroundSprite = GetSprite("IconBackground");
            m_nameLabel = InitialiseLabel("Name");            
            m_rankSprite = GetSprite("Rank");
            m_colourSprite = GetSprite("HouseColour");

            panelObject.transform.localScale = Vector3.one * (GameObject.Find("UIRoot").GetComponent<UIRoot>().minimumHeight / 1080.0f);
        }

        public void FrameStepUpdate(KingdomsBattle.Power power, ArmyView army)
        {
            if (power != null)
            {
                // Show is called only on the change from hidden, not on every update.
                if (!IsVisible)
                {
                    Show(true);
                }
            
                m_iconSprite.spriteName = PowerTypeInfo.GetBattlePowerSpriteName(power.Type);
                m_iconBackgroundSprite.color = ClientBattle.BattleSettings.GetPowerColour(power.Type);
                m_nameLabel.text = this.LanguageManager.GetLocalizedString(PowerTypeInfo.GetNameLocalizedStringID(power.Type));
                // Power ranks count from 1, while rank sprites are looked up from 0; rank 1 maps
                // to index 0.
                m_rankSprite.spriteName = ClientBattle.GetRankSpriteName(power.Rank - 1);   
                // The army must be non-null whenever the power is non-null.
                m_colourSprite.color = army.Colour.ScaleRGB(HouseColourScale);
            }
            else if (IsVisible)
            {
                Hide();
            }
        }

        //--------------------------------------
        // Members
        //--------------------------------------
        
        private readonly UISprite m_iconSprite;
        private readonly UISprite m_iconBackgroundSprite;
        private readonly UISprite m_rankSprite;
        private readonly UILabel m_nameLabel;
        private readonly UISprite m_colourSprite;
    }
}
