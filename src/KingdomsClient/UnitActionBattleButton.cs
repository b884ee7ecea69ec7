/*
 * Adds a recharge overlay to a battle button. The RechargeProgress setter shows the overlay when
 * progress drops below 1 from exactly 1, and sets its fill to the remaining fraction while below
 * 1. When progress returns to 1 from below, it hides the overlay and flashes the button if the
 * UIButton is enabled. SetRechargeProgressWithoutEffects only stores the value, and Update syncs
 * overlay visibility with progress every frame.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class UnitActionBattleButton : BattleButton
    {
        private GameObject m_rechargeOverlay;
        private UISprite m_rechargeOverlaySprite;
        private float m_rechargeProgress = 1.0f;

        public bool IsRecharging
        {
            get{ return m_rechargeProgress < 1.0f; }
        }

        public float RechargeProgress
        {
            set
            {
                if( value < 1.0f )
                {
                    // Exact comparison: StartRecharge runs only when the stored value was exactly
                    // full.
                    if( m_rechargeProgress == 1.0f )
                    {
                        StartRecharge();
                    }

                    // The fill shows what remains, e.g. progress 0.25 gives fill 0.75.
                    m_rechargeOverlaySprite.fillAmount = 1.0f - value;
                }
                else if( m_rechargeProgress < 1.0f )
                {
                    FinishRecharge();
                }

	            m_rechargeProgress = value;
            }
        }

        public void SetRechargeProgressWithoutEffects( float newUnitRechargeProgress )
        {
            m_rechargeProgress = newUnitRechargeProgress;
        }

        public override void Awake()
        {
            base.Awake();
            m_rechargeOverlay = transform.FindChild( "Recharge" ).gameObject;
            m_rechargeOverlaySprite = m_rechargeOverlay.GetComponent<UISprite>();
            NGUIHelpers.SetActive( m_rechargeOverlay, false );
        }

        public override void Update()
        {
            NGUIHelpers.SetActive( m_rechargeOverlay, m_rechargeProgress < 1.0f );

            base.Update();
        }

        private void FinishRecharge()
        {
            m_rechargeProgress = 1.0f;
            if( GetComponent<UIButton>().isEnabled )
            {
                StartFlash( true );
            }
            NGUIHelpers.SetActive( m_rechargeOverlay, false );
        }

        private void StartRecharge()
        {
            NGUIHelpers.SetActive( m_rechargeOverlay, true );
        }
    }
}
