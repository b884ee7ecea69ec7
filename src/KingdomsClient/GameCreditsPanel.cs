/*
 * Runs the scrolling credits screen. The constructor fills the label with the credits text and
 * places it half its height, plus the background height, below the centre. Each frame the label
 * moves up at a speed that eases toward 50 units per second, or follows a touch or mouse drag. On
 * release, the speed comes from the last four drag samples. A Back button fades in while dragging
 * and fades out some seconds later. Show builds a crest render texture and Hide destroys it. Back
 * or Escape resets the drag state, stops the music and returns to the options panel.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
    public class GameCreditsPanel : GamePanel {
        /// <summary>
        /// Seconds the Back button timer is set to while dragging. Fading out starts once it has
        /// counted down to 0.
        /// </summary>
        private const float TimeBackAutoOff = 5;

        private readonly Transform m_transformCredits;
        private readonly UITexture m_textureLabel;
        private readonly Transform m_transformBack;
        private Vector3 m_startPosition;
        private readonly DynamicTextureManager m_textureManager;
        private readonly float m_vel2;
        /// <summary>
        /// Exists only between Show and Hide.
        /// </summary>
        private DynamicTexture m_crestTexture;
        private bool m_touch;
        private float m_touchStart, m_timeBack;
        /// <summary>
        /// Current scroll speed, which eases toward m_vel2 (fixed at 50) each frame unless a drag
        /// overrides it.
        /// </summary>
        private float m_vel;
        /// <summary>
        /// Next write slot in m_velsAverage, wrapping after four samples.
        /// </summary>
        private int m_velsAverageIndex;
        private bool m_playingMusic;
    
        /// <summary>
        /// Ring buffer of the latest drag speeds, stored per second of frame time.
        /// </summary>
        private readonly float[] m_velsAverage = new float[4];

        public GameCreditsPanel(PanelManager panelManager, DynamicTextureManager textureManager) : base(panelManager, GamePanelType.GameCreditsPanel) {
            InitialiseButton("Back", OnBackClicked);

            m_textureLabel = GetTexture("Texture");
            m_transformCredits = TransformHelpers.FindIncludingInactive(Transform, "Label");
            m_transformBack = TransformHelpers.FindIncludingInactive(Transform, "Back");

            m_transformCredits.GetComponent<UILabel>().text = Client.ClientSettings.Credits.ToString();
            m_transformCredits.GetComponent<UILabel>().CalculateBounds();

            var creditsLabelHeight = m_transformCredits.GetComponent<UILabel>().height;

            // add height of background 
            creditsLabelHeight += NGUIHelpers.UIHeight;

            m_startPosition = m_transformCredits.localPosition;
            // The start y is minus half of the label height plus background. For example, 2000
            // plus 600 gives -1300, and the label snaps back once y passes +1300.
            m_startPosition.y = (creditsLabelHeight / 2f) * -1;
            m_transformCredits.localPosition = m_startPosition;
            m_transformBack.gameObject.SetActive(false);

            m_vel = m_vel2 = 50;
            m_textureManager = textureManager;
        }

        public override void Show(bool fade = false) {
            // Skipped when already visible, so a second crest texture is never created.
            if (!IsVisible) {
                m_timeBack = 0;
                // The texture manager is given the callback. The callback also assigns the new
                // texture to the label.
                m_crestTexture = m_textureManager.CreateTexture(CreateCrestTexture);
                
                base.Show(fade);
            }
        }

        public override void Hide(bool fade = false) {
            if (IsVisible) {
                base.Hide(fade);

                m_textureLabel.mainTexture = null;

                m_textureManager.DestroyTexture(m_crestTexture);
                m_crestTexture = null;

                UIPanel.ReleaseLists();
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime) {
            // The timer counts down each frame. A positive value means the Back button is fading
            // in or fully shown.
            m_timeBack -= deltaTime;

            Color col;
            if (m_timeBack > 0) {
                // alpha = min(1, (5 - t) * 2). Just after a drag t = 5, so alpha is 0, and it
                // reaches 1 at t = 4.5, a half-second fade-in.
                col = new Color(1.0f, 1.0f, 1.0f, Mathf.Min(1.0f, (TimeBackAutoOff - m_timeBack) * 2));
                m_transformBack.gameObject.GetComponent<UISprite>().color = col;
                m_transformBack.gameObject.SetActive(true);
            } else {
                // After expiry, alpha = max(0, (1 + t) * 2). It stays at 1 or above until t =
                // -0.5, drops to 0 at t = -1, and the button is then deactivated.
                col = new Color(1.0f, 1.0f, 1.0f, Mathf.Max(0.0f, (1 + m_timeBack) * 2.0f));
                m_transformBack.gameObject.GetComponent<UISprite>().color = col;
                if (col.a <= 0.0f) {
                    m_transformBack.gameObject.SetActive(false);
                }
            }

            // Each frame closes a deltaTime fraction of the gap. From 0 with deltaTime 0.02, the
            // speed becomes 1, and it keeps approaching 50.
            m_vel = m_vel + (m_vel2 - m_vel) * deltaTime;
            var vel = m_vel;

            if (m_touch == true) {
                // Holding the drag keeps the Back button timer at its maximum.
                m_timeBack = TimeBackAutoOff;

                var pos = Input.touchCount > 0 ? Input.GetTouch(0).position.y : Input.mousePosition.y;

                // Pointer movement since the last frame, times 25, is used directly as this
                // frame's speed. The buffer stores it divided by deltaTime.
                vel = ((pos - m_touchStart) * 25);
                m_velsAverage[m_velsAverageIndex] = vel / deltaTime;
                m_velsAverageIndex = (m_velsAverageIndex + 1) % m_velsAverage.Length;
                m_touchStart = pos;
                // On release, the four buffered samples are multiplied back by the current
                // deltaTime and averaged. This becomes the speed the label keeps coasting at, and
                // the buffer is cleared.
                if (Input.touchCount == 0 && !Input.GetMouseButton(0)) {
                    m_vel = 0.0f;
                    for (var i = 0; i < m_velsAverage.Length; i++) {
                        m_vel += m_velsAverage[i] * deltaTime;
                        m_velsAverage[i] = 0;    
                    }
                    m_vel /= m_velsAverage.Length;
                    m_touch = false;
                }
            } else {
                if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
                    // A new press sets the timer from the button's current alpha. A fully shown
                    // button gives 4.5, which skips the fade-in; a hidden one gives 5, which fades
                    // in from 0.
                    m_timeBack = TimeBackAutoOff - col.a * 0.5f;
                    m_touch = true;
                    m_touchStart = Input.touchCount > 0 ? Input.GetTouch(0).position.y : Input.mousePosition.y;
                }
            }
            m_transformCredits.localPosition += Vector3.up * deltaTime * vel;

            // Passing either end snaps the label back to the start with speed 0. Easing then
            // brings the speed back up toward 50.
            if (m_transformCredits.localPosition.y < m_startPosition.y) {
                m_transformCredits.localPosition = m_startPosition;
                m_vel = 0.0f;
            }

            if (m_transformCredits.localPosition.y > -m_startPosition.y) {
                m_transformCredits.localPosition = m_startPosition;
                m_vel = 0.0f;
            }

            // Music starts on the first frame update and is stopped only in OnBackClicked.
            if (!m_playingMusic) {
                SoundEngine.TriggerUISound("global_music_credits_start");
                m_playingMusic = true;
            }

            // Escape takes the same path as the Back button.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                OnBackClicked(null);
            }
        }

        RenderTexture CreateCrestTexture() {
            var colourIndices = new int[] { 
                0, // shield colour
                13, // shield pattern
                6, // shield pattern colour
                25, // stamp
                0, // background colour
                2, // shape index 
            };

            var rt = CrestGenerator.CreateRenderTexture(300, 300);
            CrestGenerator.RenderCrest(CrestPreviewType.KiteShield, colourIndices, rt, true);
            // The label shows the crest as soon as it is rendered. Hide clears this reference
            // before the texture is destroyed.
            m_textureLabel.mainTexture = rt;

            return rt;
        }

        void OnBackClicked(GameObject button) {
            m_transformCredits.position = m_startPosition;
            m_panelManager.HideCurrentPanel(false);
            m_panelManager.ShowGameOptionsPanel();

            // reset stat
            m_touch = false;
            // The drag state is reset so the next visit starts with normal auto-scroll and an
            // empty speed buffer.
            m_vel = m_vel2;
            m_velsAverageIndex = 0;
            for (var i = 0; i < m_velsAverage.Length; i++) {
                m_velsAverage[i] = 0;    
            }

            // Stops the music only if this panel started it.
            if (m_playingMusic) {
                SoundEngine.TriggerUISound("global_music_credits_stop");
                m_playingMusic = false;
            }
        }
    }
}
