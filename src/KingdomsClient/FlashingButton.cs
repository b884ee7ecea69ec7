/*
 * Makes a clickable button whose background pulses by setting its overbright to half a sine wave
 * across one flash duration. StartFlash starts pulsing, either once or on repeat. StopFlash lets
 * the current pulse finish and then stops it. One static slot marks the tutorial button, which
 * alternates between timed flashing and quiet periods. Update advances everything by
 * ClientBattle's real-time delta and also clicks buttons named Confirm or Accept when Enter is
 * pressed.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class FlashingButton : UIButtonClick
    {
        private const float DefaultFlashDuration = 0.7853982f;

        /// <summary>
        /// Shared by all instances, so only one tutorial button is tracked at a time;
        /// StartTutorialFlash overwrites it.
        /// </summary>
        public static FlashingButton TutorialFlashingButton = null;
        private const float TutorialFlashDuration = 0.5f;
        private const float TutorialNoFlashDuration = 3.0f;
        private float m_tutorialFlashTimeLeft;
        private float m_tutorialNoFlashTimeLeft;

        private float m_flashDuration = DefaultFlashDuration;

        private bool m_flashing;
        private float m_flashTime;
        private bool m_flashOnce;

        protected UISprite m_backgroundSprite;

        //--------------------------------------
        // Lifecycle
        //--------------------------------------

        public virtual void Awake()
        {
            Transform background = TransformHelpers.FindIncludingInactive(transform, "Background");
            // Falls back to this object's own sprite when there is no Background child.
            m_backgroundSprite = background != null ? background.GetComponent<UISprite>() : GetComponent<UISprite>();
        }

        public virtual void Update()
        {
            Update(ClientBattle.Instance.DeltaRealtime);

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (gameObject.name == "Confirm" || gameObject.name == "Accept")
                {
                    OnClick();
                }
            }
        }

        public void SetActive(bool buttonActive)
        {
            // A button activated from inactive starts unlit and at the start of its cycle.
            if (!gameObject.activeSelf && buttonActive)
            {
                m_backgroundSprite.overbright = 0.0f;
                m_flashTime = 0.0f;
            }

            NGUITools.SetActive(gameObject, buttonActive);
        }

        public void StopFlash()
        {
            // Mirrors the time into the falling half so the pulse fades without a jump. With a
            // duration of 0.5, a time of 0.1 becomes 0.4, and both give sin(0.2π).
            if (m_flashTime < (0.5f * m_flashDuration))
            {
                m_flashTime = m_flashDuration - m_flashTime;
            }
            
            m_flashOnce = true;
        }

        public void StartFlash(bool once)
        {
            m_flashing = true;
            m_flashTime = 0;
            m_flashOnce = once;
        }

        public void StartTutorialFlash()
        {
            TutorialFlashingButton = this;
            m_flashDuration = TutorialFlashDuration;

            // The first tutorial flash starts after a quarter of the quiet period, 0.75 s.
            m_tutorialNoFlashTimeLeft = (TutorialNoFlashDuration / 4);
            m_tutorialFlashTimeLeft = 0.0f;

            StopFlash();
        }

        public void StopTutorialFlash()
        {
            TutorialFlashingButton = null;
            // StopFlash is called only when the button is in its flashing phase.
            if (m_tutorialFlashTimeLeft > 0)
            {
                StopFlash();
            }
            m_flashDuration = DefaultFlashDuration;
            m_tutorialFlashTimeLeft = 0.0f;
            m_tutorialNoFlashTimeLeft = 0.0f;
        }

        //--------------------------------------
        // Private
        //--------------------------------------

        protected void Update(float deltaTime)
        {
            // The tutorial cycle is 1.5 s of repeating flashes followed by 3 s of quiet, repeated
            // until StopTutorialFlash.
            if(m_tutorialFlashTimeLeft > 0)
            {
                m_tutorialFlashTimeLeft -= deltaTime;
                if(m_tutorialFlashTimeLeft <= 0)
                {
                    StopFlash();
                    m_tutorialNoFlashTimeLeft = TutorialNoFlashDuration;
               }
            }
            else if (m_tutorialNoFlashTimeLeft > 0)
            {
                m_tutorialNoFlashTimeLeft -= deltaTime;
                if(m_tutorialNoFlashTimeLeft <= 0)
                {
                    StartFlash(false);
                    m_tutorialFlashTimeLeft = TutorialNoFlashDuration / 2;
                }
            }

            if (m_flashing)
            {
                // sin wave compressed to half its original length to allow for sin(0) = 0, sin(PI / 2) = 1, sin(PI) = 0.
                // this is to sustain whitest colour at highest brightness.
                m_backgroundSprite.overbright = Mathf.Sin(Mathf.PI * (m_flashTime / m_flashDuration));
                    
                m_flashTime += deltaTime;
                if (m_flashTime >= m_flashDuration)
                {
                    // Repeating flashes wrap to zero. Single flashes stop here and clear the
                    // brightness.
                    m_flashTime = 0.0f;
                    if (m_flashOnce)
                    {
                        m_flashing = false;
                        m_backgroundSprite.overbright = 0.0f;
                    }
                }
            }
        }
    }
}
