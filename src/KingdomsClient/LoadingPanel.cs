/*
 * Runs a full-screen loading overlay on its own camera, which persists across scene loads. The
 * overlay shows one of three crest icons and fades in and out. Show and Hide only set a target
 * state or a delay. FramestepUpdate moves the state machine Hidden → Showing → Visible → Hiding →
 * Hidden, stepping Alpha by elapsed time and disabling the camera once fully faded out. The chosen
 * icon is held in a static field shared by all instances. Crest textures are pulled from
 * Client.Instance every frame.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class LoadingPanel
	{
		/// <summary>
		/// Static, so the chosen icon persists across instances and is reapplied by the
		/// constructor.
		/// </summary>
		static IconType ms_showIconType = IconType.Banner;

		public enum IconType
		{
			Banner,
			RoundShield,
			KiteShield
		}

		private const float ShowDuration = 1.0f; // Time in seconds.
		private const float HideDuration = 1.0f; // Time in seconds.

		private enum StateType
		{
			Hidden,
			Showing,
			Visible,
			Hiding,
		}

		private readonly GUITexture m_bannertexture;
		private readonly GUITexture m_roundShieldtexture;
		private readonly GUITexture m_kiteShieldtexture;
		private readonly Camera m_camera;

		private LoadingPanel.StateType m_state;
		private float m_alpha;
		private float m_hideDelay;

		public LoadingPanel(Camera camera)
		{
			m_camera = camera;
			UnityEngine.Object.DontDestroyOnLoad(m_camera.gameObject);

			m_bannertexture =
				TransformHelpers.FindIncludingInactive(m_camera.transform, "BannerIcon").GetComponent<GUITexture>();
			m_roundShieldtexture =
				TransformHelpers.FindIncludingInactive(m_camera.transform, "RoundShieldIcon").GetComponent<GUITexture>();
			m_kiteShieldtexture =
				TransformHelpers.FindIncludingInactive(m_camera.transform, "KiteShieldIcon").GetComponent<GUITexture>();

			this.SetTextures();
			this.SetVisibleIcon();
			// The starting state follows whether the camera is already enabled, so an overlay
			// visible at construction is treated as Visible.
			m_state = m_camera.enabled ? LoadingPanel.StateType.Visible : LoadingPanel.StateType.Hidden;
		}

		public float Alpha
		{
			private get { return m_alpha; }
			set
			{
				// Only writes to the textures when the value changes. The frequent per-frame sets
				// during fades stay cheap when nothing moves.
				if (m_alpha != value)
				{
					foreach (Transform child in m_camera.transform)
					{
						GUITexture tex = child.GetComponent<GUITexture>();
						if (tex != null)
						{
							Color col = tex.color;
							// Unity can't seem to handle setting a GUITexture to alpha 1 which for our purposes we want 0.5 to be max.
							col.a = 0.5f * value;
							tex.color = col;
						}
					}
					m_alpha = value;
				}
			}
		}

		public bool IsFullyVisible { get { return m_state == LoadingPanel.StateType.Visible; } }

		public bool IsHidden { get { return m_state == LoadingPanel.StateType.Hidden; } }

		public Texture BannerIcon { set { SetTexture(m_bannertexture, value); } }
		public Texture RoundShieldIcon { set { SetTexture(m_roundShieldtexture, value); } }
		public Texture KiteShieldIcon { set { SetTexture(m_kiteShieldtexture, value); } }

		public void Show(LoadingPanel.IconType iconType, bool fade = true)
		{
			LoadingPanel.ms_showIconType = iconType;
			this.SetVisibleIcon();

			if (fade)
			{
				// A Visible panel stays as it is. Alpha is reset to 0 only when starting from
				// Hidden, so a fade interrupted mid-hide resumes showing from its current alpha.
				if (m_state != LoadingPanel.StateType.Visible)
				{
					if (m_state == LoadingPanel.StateType.Hidden)
					{
						this.Alpha = 0.0f;
					}
					m_state = LoadingPanel.StateType.Showing;
				}
			}
			else
			{
				this.Alpha = 1.0f;
				m_state = LoadingPanel.StateType.Visible;
			}

			m_camera.enabled = true;
		}

		public void Hide(float delay = 0)
		{
			m_hideDelay = delay;
			// A positive delay is left for FramestepUpdate to count down. Only a zero or negative
			// delay starts the fade at once.
			if (delay <= 0 && m_state != LoadingPanel.StateType.Hidden)
			{
				m_state = LoadingPanel.StateType.Hiding;
			}
		}

		public void FramestepUpdate(float deltaTime)
		{
			Client.Instance.CrestClientCrestCheck();
			this.SetTextures();

			// cap timestep under heavy load.
			deltaTime = Mathf.Min(0.2f, deltaTime);

			if (m_hideDelay > 0.0f)
			{
				m_hideDelay -= deltaTime;
				if (m_hideDelay <= 0.0f && m_state != LoadingPanel.StateType.Hidden)
				{
					m_state = LoadingPanel.StateType.Hiding;
				}
			}

			switch (m_state)
			{
			case LoadingPanel.StateType.Showing:
				{
					// At 0.1 s per frame, a fade from 0 takes ten frames to reach 1, after which
					// the state becomes Visible.
					this.Alpha = Mathf.Min(1.0f, this.Alpha + deltaTime / LoadingPanel.ShowDuration);
					if (Alpha >= 1.0f)
					{
						m_state = LoadingPanel.StateType.Visible;
					}
					break;
				}

			case LoadingPanel.StateType.Hiding:
				{
					this.Alpha = Mathf.Max(0.0f, this.Alpha - deltaTime / LoadingPanel.HideDuration);
					if (this.Alpha <= 0.0)
					{
						// The camera is disabled only once alpha reaches 0, so hiding ends with no
						// overlay rendering.
						m_camera.enabled = false;
						m_state = LoadingPanel.StateType.Hidden;
					}
					break;
				}
			}
		}

		private static void SetTexture(GUITexture guiTexture, Texture newTexture)
		{
			if (guiTexture.texture != newTexture)
			{
				if (newTexture != null)
				{
					Rect rect = new Rect();
					// Setting the centre on an empty rect before the size puts its corner at minus
					// half the size. A 128x64 texture gets the inset (-64, -32, 128, 64), centred
					// on the object's position.
					rect.center = new Vector2(-newTexture.width * 0.5f, -newTexture.height * 0.5f);
					rect.width = newTexture.width;
					rect.height = newTexture.height;

					guiTexture.pixelInset = rect;
				}

				// A null texture clears the image but leaves the previous pixel inset in place.
				guiTexture.texture = newTexture;
			}
		}

		private void SetVisibleIcon()
		{
			m_bannertexture.gameObject.SetActive(ms_showIconType == IconType.Banner);
			m_roundShieldtexture.gameObject.SetActive(ms_showIconType == IconType.RoundShield);
			m_kiteShieldtexture.gameObject.SetActive(ms_showIconType == IconType.KiteShield);
		}

		private void SetTextures()
		{
			this.BannerIcon = Client.Instance.ClientCrestBannerTexture;
			this.RoundShieldIcon = Client.Instance.ClientCrestRoundShieldTexture;
			this.KiteShieldIcon = Client.Instance.ClientCrestKiteShieldTexture;
		}
	}
}
