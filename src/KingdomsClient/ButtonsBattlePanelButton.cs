/*
 * Drives one battle-panel button that stands for either an army power or an artillery piece, where
 * setting one clears the other. Each frame, Update enables the button from the army's
 * CanApplyPower or the artillery's reload progress, flashes once when it turns on, and dims its
 * sprites while it is off. RechargeProgress fills the overlay and fires StartRecharge when the
 * value drops from full and FinishRecharge when it comes back to full. Execute toggles selection
 * only when the button is enabled and fully recharged. Power buttons also need Army set, or Update
 * never changes their enabled state.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ButtonsBattlePanelButton : BattleButton
    {
        //--------------------------------------
        // Properties
        //--------------------------------------

        public bool Selected { get; private set; }
        /// <summary>
        /// Write-only from outside and read only by Update. While it is null, a power button keeps
        /// whatever enabled state it last had.
        /// </summary>
        public ArmyView Army { private get; set; }

        public bool IsEnabled { get { return m_button.isEnabled; } }

        public ArtilleryView Artillery
        {
            get { return m_artillery; }
            set
            {
                // The value must be non-null, since its Model is read before anything is stored.
                string artillerySpriteName = UnitTypeInfo.GetArtilleryButtonSpriteName(value.Model.Type);                
                m_iconSprite.spriteName = artillerySpriteName;
                // The colour is cached in m_rechargeColour so Update can restore it, or darken it
                // to 40%, every frame.
                m_rechargeOverlaySprite.color = m_rechargeColour = ClientBattle.BattleSettings.ArtilleryColour;
                // With the power cleared, Update takes the artillery branch.
                m_powerType = PowerType.None;
                m_artillery = value;
            }
        }

        public PowerType PowerType
        {
            get { return m_powerType; }
            set
            {
                string powerSpriteName = PowerTypeInfo.GetBattlePowerSpriteName(value);
                m_iconSprite.spriteName = powerSpriteName;
                m_powerType = value;
                // Clearing the artillery keeps the button in one role: whichever of the two
                // setters ran last decides what Update checks.
                m_artillery = null;                
                m_rechargeOverlaySprite.color = m_rechargeColour = ClientBattle.BattleSettings.GetPowerColour(value);
                // Only TakeAim changes ID here; other power types leave ID as it was.
                if (this.PowerType == PowerType.TakeAim)
                {
                    ID = 4;
                }
            }
        }

        public float RechargeProgress
        {
            get { return m_rechargeProgress; }
            set
            {                
                m_rechargeOverlaySprite.fillAmount = value;
                // Only crossings of 1.0 trigger anything. 1.0 to 0.3 calls StartRecharge, 0.3 to
                // 0.6 does nothing, and 0.6 to 1.0 calls FinishRecharge; values above 1 count as
                // full.
                if (value < 1.0f)
                {
                    if (m_rechargeProgress == 1.0f)
                    {
                        StartRecharge();
                    }
                }
                else if (m_rechargeProgress < 1.0f)
                {
                    FinishRecharge();
                }
                // Stored last so the checks above compare against the previous value. This also
                // overwrites the 1.0 written by FinishRecharge, so 1.2 is kept as 1.2.
                m_rechargeProgress = value;
            }
        }

        //--------------------------------------
        // Lifecycle
        //--------------------------------------

        public override void Awake()
        {
            base.Awake();

            // Requires children named Glow and Recharge, plus a UIButton on this object.
            m_glowSprite = transform.FindChild("Glow").gameObject.GetComponent<UISprite>();

            m_rechargeOverlay = transform.FindChild("Recharge").gameObject;
            m_rechargeOverlaySprite = m_rechargeOverlay.GetComponent<UISprite>();
            m_button = transform.GetComponent<UIButton>();
            // Cached so FinishRecharge can restore the hover colour after StartRecharge has
            // replaced it with white.
            m_hoverColour = m_button.hover;

            m_iconSprite = TransformHelpers.FindIncludingInactive(transform, "Icon").GetComponent<UISprite>();
        }

        public void SetPower(ArmyView army, PowerType powerType)
        {
            KingdomsBattle.Power power = army.Model.GetPower(powerType);
            if (power != null)
            {
                PowerType = power.Type;
            }
        }

        public override void Update()
        {
            base.Update();

            // The overlay and glow follow the pulsing brightness that the base class puts on the
            // background sprite.
            m_rechargeOverlaySprite.overbright = m_backgroundSprite.overbright * 0.8f;
            m_glowSprite.color = new Color(1.0f, 1.0f, 1.0f, m_backgroundSprite.overbright);

            // The power branch wins when both a power and an Army are set; artillery is checked
            // only otherwise.
            if (PowerType != PowerType.None && Army != null)
            {
                bool enabled = Army.Model.CanApplyPower(PowerType);
                // Flashing happens only on the switch to enabled, not on every frame the button
                // stays enabled.
                if (m_button.isEnabled != enabled)
                {
                    m_button.isEnabled = enabled;
                    if (enabled)
                    {
                        StartFlash(true);
                    }
                }
            }
            else if (Artillery != null)
            {
                // Reload counts as complete at Fixed32.One.
                bool enabled = Artillery.Model.ReloadProgress >= Fixed32.One;
                if (m_button.isEnabled != enabled)
                {
                    m_button.isEnabled = enabled;
                    if (enabled)
                    {
                        StartFlash(true);
                    }
                }
            }

            if (!m_button.isEnabled)
            {
                m_backgroundSprite.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
                m_rechargeOverlaySprite.color = new Color(m_rechargeColour.r * 0.4f, m_rechargeColour.g * 0.4f, m_rechargeColour.b * 0.4f, 1.0f);
            }
            else
            {
                m_rechargeOverlaySprite.color = m_rechargeColour;
            }
        }

        public override void Execute()
        {            
            // The selection toggle is guarded, but base.Execute runs on every click either way.
            if (m_button.isEnabled && m_rechargeProgress >= 1.0f)
            {
                if (Selected)
                {
                    Deselect();
                }
                else
                {
                    Selected = true;
                    // A repeating flash marks the selection until Deselect stops it.
                    StartFlash(false);
                }                
            }

            base.Execute();
        }

        public void Deselect()
        {
            Selected = false;
            StopFlash();
        }

        public void Show(bool show)
        {
            NGUITools.SetActive(m_button.gameObject, show);
        }        

        //--------------------------------------
        // Private
        //--------------------------------------
        
        private void FinishRecharge()
        {
            m_rechargeProgress = 1.0f;

            // Restores the hover colour cached in Awake.
            m_button.hover = m_hoverColour;
            
            StartFlash(true);
        }

        private void StartRecharge()
        {
            // A button that starts recharging loses any selection it had.
            Deselect();
            m_button.hover = Color.white;
        }


        //--------------------------------------
        // Members
        //--------------------------------------

        private UIButton m_button;
        private GameObject m_rechargeOverlay;   
        private UISprite m_rechargeOverlaySprite;
        private PowerType m_powerType;
        private ArtilleryView m_artillery;
        private Color m_hoverColour;
        private Color m_rechargeColour;
        private UISprite m_iconSprite;
        private UISprite m_glowSprite;
        /// <summary>
        /// Starts full, so the first value set below 1 counts as the start of a recharge.
        /// </summary>
        private float m_rechargeProgress = 1.0f;
    }
}
