/*
 * Lets the player edit display, language, quality and volume options on a working copy of the
 * client's settings, then apply or discard it. The constructor wires the controls, creating the
 * desktop-only ones only on desktop, dropping the quality row on iOS or custom quality, and
 * scaling the layout on small screens. Setup reads the current settings into an original and a
 * working copy and pushes each value into its control through private setter properties. Those
 * setters write the working copy and refresh the labels. Each frame enables Apply and the arrow
 * buttons from those values. Apply either stores the settings directly or hands them over as
 * pending with a scene reload.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class GameOptionsPanel : GamePanel
	{
		/// <summary>
		/// Indexed by quality index. Its five entries cover the largest QualityCount, so valid
		/// indices are 0 to 4.
		/// </summary>
		private readonly static LocalizedStringID[] ms_qualityLabels =
		{
			LocalizedStringID.Options_Quality_VeryLow,
			LocalizedStringID.Options_Quality_Low,
			LocalizedStringID.Options_Quality_Medium,
			LocalizedStringID.Options_Quality_High,
			LocalizedStringID.Options_Quality_VeryHigh
		};		

		/// <summary>
		/// The toggles and the resolution setting are created only on desktop and stay null
		/// elsewhere.
		/// </summary>
		private readonly UIToggle m_vsyncToggle;
		private readonly UIToggle m_fullscreenToggle;
		private readonly Setting m_resolutionSetting;
		private readonly Setting m_languageSetting;
		private readonly Setting m_qualitySetting;
		private readonly UIButton m_applyButton;
		private readonly UISlider m_musicVolumeSlider;
		private readonly UISlider m_sfxVolumeSlider;

		/// <summary>
		/// The settings read at Setup. Apply enablement and Back both compare against them.
		/// </summary>
		private OptionsSettings m_originalSettings;
		/// <summary>
		/// The working copy that every setter and click handler edits.
		/// </summary>
		private OptionsSettings m_newSettings;

		public GameOptionsPanel(PanelManager panelManager) : base(panelManager, GamePanelType.GameOptionsPanel)
		{
			SetTitle(LocalizedStringID.Options_Title);

			if (Client.IsDesktop)
			{
				m_fullscreenToggle = InitialiseToggle("FullScreenTitle", LocalizedStringID.Options_FullScreen, "FullScreenToggle", OnFullScreenToggleClicked);
				m_vsyncToggle = InitialiseToggle("VSyncTitle", LocalizedStringID.Options_VSync, "VSyncToggle", OnVSyncToggleClicked);
                m_resolutionSetting = InitialiseSetting("ResolutionSetting", LocalizedStringID.Options_Header_ScreenResolution, OnNextResolutionClicked, OnPreviousResolutionClicked);
			}

			m_languageSetting = InitialiseSetting("LanguageSetting", LocalizedStringID.Options_Header_Language, OnNextLanguageClicked, OnPreviousLanguageClicked);
			m_qualitySetting = InitialiseSetting("QualitySetting", LocalizedStringID.Options_Header_Quality, OnNextQualityClicked, OnPreviousQualityClicked);

			// On iOS or custom quality the row is hidden and the field set to null, so every later
			// quality use checks m_qualitySetting for null.
			if (Client.IsIos || QualityTypeInfo.IsCustomQuality(Client.ClientSettings.Quality))
			{
				NGUITools.SetActive(m_qualitySetting.GameObject, false);
				m_qualitySetting = null;
			}

			m_musicVolumeSlider = InitialiseSlider("MusicVolumeSlider", OnMusicVolumeChanged, "Title", LocalizedStringID.Options_Header_Music);
			m_sfxVolumeSlider = InitialiseSlider("SFXVolumeSlider", OnSFXVolumeChanged, "Title", LocalizedStringID.Options_Header_SoundEffects);

            InitialiseButton("EULA", OnEULAClicked, null, LocalizedStringID.Options_Action_Legal);
			InitialiseButton("Back", OnBackClicked);
			InitialiseButton("Credits", OnCreditsClicked, null, LocalizedStringID.Options_Action_Credits);
			m_applyButton = InitialiseButton("Apply", OnApplyClicked, null, LocalizedStringID.UI_Action_Apply);

            // Small screens add AdditionalGameOptionsScale to unit scale; a value of 0.2 gives 1.2
            // on every axis.
            if (Client.IsSmallScreen)
            {
                if (Client.IsDesktop)
                {
                    Transform togglesTransform = TransformHelpers.FindIncludingInactive(Transform, "Toggles");
                    if (togglesTransform != null)
                    {
                        togglesTransform.localScale = Vector3.one + (Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalGameOptionsScale);
                    }

                    Transform slidersTransform = TransformHelpers.FindIncludingInactive(Transform, "Sliders");
                    if (slidersTransform != null)
                    {
                        foreach(Transform sliderTransform in slidersTransform.transform)
                        {
                            sliderTransform.localScale = Vector3.one + (Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalGameOptionsScale);
                        }
                    }

                    Transform buttonsTransform = TransformHelpers.FindIncludingInactive(Transform, "Buttons");
                    if(buttonsTransform != null)
                    {
                        foreach (Transform buttonTransform in buttonsTransform.transform)
                        {
                            buttonTransform.localScale = Vector3.one + (Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalGameOptionsScale);
                        }
                    }
                }
                else
                {
                    // Other platforms scale the children named "1", "2" and "3" plus three named
                    // buttons. These lookups are not null-checked.
                    Vector3 scale = Vector3.one + (Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalGameOptionsScale);
                    for (int i = 1; i < 4; ++i)
                    {
                        TransformHelpers.FindIncludingInactive(Transform, i.ToString()).localScale = scale;
                    }

                    TransformHelpers.FindIncludingInactive(Transform, "EULA").localScale = scale;
                    TransformHelpers.FindIncludingInactive(Transform, "Credits").localScale = scale;
                    TransformHelpers.FindIncludingInactive(Transform, "Apply").localScale = scale;
                }
            }
        }

		/// <summary>
		/// Setup should run before showing. It drives each setter so that the controls, labels and
		/// sound engine volumes match the stored settings. Resolution, full screen and VSync are
		/// loaded only when the quality type is Windows.
		/// </summary>
		public void Setup()
		{
			m_originalSettings = Client.Instance.OptionsSettings;
			m_newSettings = m_originalSettings;

			if (m_qualitySetting != null)
			{
				QualityIndex = m_newSettings.QualityIndex;
			}

			if (QualityTypeInfo.IsWindows(Client.ClientSettings.Quality))
			{
				ResolutionIndex = m_newSettings.ResolutionIndex;
				FullScreen = m_newSettings.FullScreen;
				VSync = m_newSettings.VSync;
			}

			LanguageIndex = m_newSettings.LanguageIndex;
			MusicPercent = m_newSettings.MusicPercent;
			SoundPercent = m_newSettings.SoundPercent;
		}

		/// <summary>
		/// Runs each frame. Apply is enabled only while the working settings differ from those read
		/// at Setup, and each arrow is disabled when a step would leave its valid range.
		/// </summary>
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			m_applyButton.isEnabled = (m_newSettings != m_originalSettings);

			if (m_qualitySetting != null)
			{
				m_qualitySetting.PrevButton.isEnabled = IsValidQualityIndex(m_newSettings.QualityIndex - 1);
				m_qualitySetting.NextButton.isEnabled = IsValidQualityIndex(m_newSettings.QualityIndex + 1);
			}

			if (QualityTypeInfo.IsWindows(Client.ClientSettings.Quality))
			{
				// Resolution arrows use the search helpers because neighbouring indices may be
				// invalid; -1 means there is no valid index that way.
				m_resolutionSetting.PrevButton.isEnabled = GetPrevValidResolutionIndex(m_newSettings.ResolutionIndex) >= 0;
				m_resolutionSetting.NextButton.isEnabled = GetNextValidResolutionIndex(m_newSettings.ResolutionIndex) >= 0;
			}

			m_languageSetting.PrevButton.isEnabled = IsValidLanguageIndex(m_newSettings.LanguageIndex - 1);
			m_languageSetting.NextButton.isEnabled = IsValidLanguageIndex(m_newSettings.LanguageIndex + 1);
		}

		/// <summary>
		/// Finds the named row and wires its Title, Value, Next and Previous children. The value
		/// label shows the header text until a setter overwrites it.
		/// </summary>
		private Setting InitialiseSetting(string gameObjectName, LocalizedStringID stringID, UIButtonClick.Clicked nextClicked, UIButtonClick.Clicked prevClicked)
		{
			var transform = TransformHelpers.FindIncludingInactive(Transform, gameObjectName);
			InitialiseLabel("Title", stringID, transform);
			var result = new Setting()
			{
				GameObject = transform.gameObject,
				ValueLabel = InitialiseLabel("Value", stringID, transform),
				NextButton = InitialiseButton("Next", nextClicked, searchStartTransform: transform),
				PrevButton = InitialiseButton("Previous", prevClicked, searchStartTransform: transform)
			};
			return result;
		}

		/// <summary>
		/// Groups the parts of one arrow-stepped row. Active only toggles the row's GameObject.
		/// </summary>
		private class Setting
		{
			public bool Active
			{
				set { NGUITools.SetActive(GameObject, value); }
			}

			public GameObject GameObject { get; set; }
			public UILabel ValueLabel { get; set; }
			public UIButton PrevButton { get; set; }
			public UIButton NextButton { get; set; }
		}

		private void OnCreditsClicked(GameObject button)
		{
			m_panelManager.ShowCreditsPanel();
		}

        /// <summary>
        /// Hides the options panel when a game panel manager exists, then opens the terms panel
        /// listing three documents, starting at index 0.
        /// </summary>
        private void OnEULAClicked(GameObject button)
        {
            if(GamePanelManager != null)
            {
                GamePanelManager.HideCurrentPanel(false);
            }

            List<TermsOfServicePanel.TermsOfServiceSelectionType> types = new List<TermsOfServicePanel.TermsOfServiceSelectionType>
            {
                TermsOfServicePanel.TermsOfServiceSelectionType.TermsOfService,
                TermsOfServicePanel.TermsOfServiceSelectionType.EndUserLicenseAgreement,
                TermsOfServicePanel.TermsOfServiceSelectionType.PrivacyPolicy
            };

            m_panelManager.ShowTermsOfServicePanel(types, 0);
        }

		/// <summary>
		/// Hides every panel when quality or resolution changed, otherwise only this one.
		/// </summary>
		private void OnApplyClicked(GameObject button)
		{
			OptionsSettings settings = Client.Instance.OptionsSettings;
            bool isScreenSettingsChanged = m_newSettings.QualityIndex != settings.QualityIndex || m_newSettings.ResolutionIndex != settings.ResolutionIndex;
            if (isScreenSettingsChanged)
            {
                m_panelManager.HideAllPanels();
            }
            else
            {
                m_panelManager.HideCurrentPanel(false);
            }

            // When any display or language value changed, the settings are not stored here. They
            // are handed over as pending, with a scene reload. Only changes limited to volume are
            // stored immediately.
            if(settings.FullScreen != m_newSettings.FullScreen ||
                settings.QualityIndex != m_newSettings.QualityIndex ||
                settings.ResolutionIndex != m_newSettings.ResolutionIndex ||
                settings.VSync != m_newSettings.VSync ||
                settings.LanguageIndex != m_newSettings.LanguageIndex)
            {
                // Display mode changes also have to be confirmed
                if (settings.ResolutionIndex != m_newSettings.ResolutionIndex ||
                    settings.FullScreen != m_newSettings.FullScreen ||
                    settings.VSync != m_newSettings.VSync)
                {
                    Client.ResolutionConfirmRequired = true;
                }

            	Client.Instance.ActiveComponent.ReloadScene = true;
                Client.Instance.OptionsSettingsPendient = true;
                Client.Instance.OptionsSettingsNew = m_newSettings;
            }
			else
			{
				Client.Instance.OptionsSettings = m_newSettings;
			}
		}

		/// <summary>
		/// The slider gives 0 to 1, truncated to a whole percent: 0.456 becomes 45.
		/// </summary>
		private void OnMusicVolumeChanged(float newValue)
		{
			MusicPercent = (int)(100f * newValue);
		}

		private void OnSFXVolumeChanged(float newValue)
		{
			SoundPercent = (int)(100f * newValue);
		}

		/// <summary>
		/// Discards the edits. The sliders changed the sound engine volumes live, so these are
		/// reset to the original values. The working copy is simply not applied, and the game menu
		/// is shown again.
		/// </summary>
		private void OnBackClicked(GameObject button)
		{
			m_panelManager.HideCurrentPanel(false);
			SoundEngine.SetListenerMusicPercent(m_originalSettings.MusicPercent);
			SoundEngine.SetListenerSoundPercent(m_originalSettings.SoundPercent);
			m_panelManager.ShowGameMenuPanel();
		}

		/// <summary>
		/// Writes the working copy, shows the value with a "%" sign, moves the slider and sets the
		/// volume at once, so the change can be heard before Apply.
		/// </summary>
		private int MusicPercent
		{
			set
			{
				m_newSettings.MusicPercent = value;
				InitialiseLabel("Value", value + "%", m_musicVolumeSlider.transform);
				m_musicVolumeSlider.value = value / 100f;
				SoundEngine.SetListenerMusicPercent(value);
			}
		}

		private int SoundPercent
		{
			set
			{
				m_newSettings.SoundPercent = value;
				InitialiseLabel("Value", value + "%", m_sfxVolumeSlider.transform);
				m_sfxVolumeSlider.value = value / 100f;
				SoundEngine.SetListenerSoundPercent(value);
			}
		}

		/// <summary>
		/// The index is cast to Language. An index outside the four handled cases leaves the label
		/// id as None.
		/// </summary>
		private int LanguageIndex
		{
			set
			{
				m_newSettings.LanguageIndex = value;
				Language language = (Language)value;
				LocalizedStringID id = LocalizedStringID.None;
				switch (language)
				{
					case Language.English:
						id = LocalizedStringID.Options_Language_English;
						break;
					case Language.French:
						id = LocalizedStringID.Options_Language_French;
						break;
					case Language.German:
						id = LocalizedStringID.Options_Language_German;
						break;
					case Language.Spanish:
						id = LocalizedStringID.Options_Language_Spanish;
						break;
				}
				LocalizeLabel(m_languageSetting.ValueLabel, id);
			}
		}

		private int QualityIndex
		{
			set
			{
				m_newSettings.QualityIndex = value;
				// The value must be a valid index into ms_qualityLabels (0 to 4).
				LocalizeLabel(m_qualitySetting.ValueLabel, ms_qualityLabels[value]);
			}
		}

		/// <summary>
		/// Accepts 0 to 3, matching the four languages in the LanguageIndex switch.
		/// </summary>
		private bool IsValidLanguageIndex(int languageIndex)
		{
			return 0 <= languageIndex && languageIndex < 4;
		}

		private void OnNextLanguageClicked(GameObject button)
		{
			if (IsValidLanguageIndex(m_newSettings.LanguageIndex + 1))
			{
				LanguageIndex = m_newSettings.LanguageIndex + 1;
			}
		}

		private void OnPreviousLanguageClicked(GameObject button)
		{
			if (IsValidLanguageIndex(m_newSettings.LanguageIndex - 1))
			{
				LanguageIndex = m_newSettings.LanguageIndex - 1;
			}
		}

		private bool IsValidQualityIndex(int qualityIndex)
		{
			return 0 <= qualityIndex && qualityIndex < QualityCount;
		}

        /// <summary>
        /// Two quality levels on Android devices flagged as one gig or lower, five otherwise.
        /// </summary>
        private int QualityCount
        {
            get
            { 
                return Client.IsOneGigOrLowerAndroidDevice ? 2 : 5; 
            }
        }

		/// <summary>
		/// The increment writes the working copy first, then the setter stores the clamped value.
		/// At 4 with five levels, the index goes to 5 and then back to 4.
		/// </summary>
		private void OnNextQualityClicked(GameObject button)
		{
            int maxQuality = QualityCount - 1;
			QualityIndex = Mathf.Min(maxQuality, ++m_newSettings.QualityIndex);
		}

		/// <summary>
		/// Mirrors the next handler: at 0 the index goes to -1 and is clamped back to 0.
		/// </summary>
		private void OnPreviousQualityClicked(GameObject button)
		{
            int minQuality = 0;
			QualityIndex = Mathf.Max(minQuality, --m_newSettings.QualityIndex);
		}

		private void OnFullScreenToggleClicked(bool value)
		{
			FullScreen = value;
		}

		private void OnVSyncToggleClicked(bool value)
		{
			VSync = value;
		}

		/// <summary>
		/// Moves to the next valid resolution. The index is unchanged when the search returns -1.
		/// </summary>
		private void OnNextResolutionClicked(GameObject button)
		{
			int index = GetNextValidResolutionIndex(m_newSettings.ResolutionIndex);
			if (index >= 0)
			{
				m_newSettings.ResolutionIndex = index;
				ResolutionIndex = index;
			}
		}

		private void OnPreviousResolutionClicked(GameObject button)
		{
			int index = GetPrevValidResolutionIndex(m_newSettings.ResolutionIndex);
			if (index >= 0)
			{
				m_newSettings.ResolutionIndex = index;
				ResolutionIndex = index;
			}
		}

		private bool FullScreen
		{
			set
			{
				m_newSettings.FullScreen = value;
				m_fullscreenToggle.value = value;
			}
		}

		private bool VSync
		{
			set
			{
				m_newSettings.VSync = value;
				m_vsyncToggle.value = value;
			}
		}

		private int ResolutionIndex
		{
			set
			{
				m_newSettings.ResolutionIndex = value;
				// The value indexes Resolution.ResolutionInfos, and the label reads as width, " X
				// ", height, for example "1280 X 720".
				var resolution = Resolution.ResolutionInfos[value];
				m_resolutionSetting.ValueLabel.text = resolution.width + " X " + resolution.height;
			}
		}

		/// <summary>
		/// Steps back past invalid resolutions and returns -1 once below 0. From 3, with 2 invalid
		/// and 1 valid, it returns 1.
		/// </summary>
		private static int GetPrevValidResolutionIndex(int index)
		{
			do
			{
				--index;
				if (index < 0)
					return -1;
			} while (!Resolution.IsValidResolution(index));
			return index;
		}

		/// <summary>
		/// Steps forward past invalid resolutions and returns -1 once past the end of
		/// ResolutionInfos.
		/// </summary>
		private int GetNextValidResolutionIndex(int index)
		{
			do
			{
				++index;
				if (index >= Resolution.ResolutionInfos.Length)
					return -1;
			} while (!Resolution.IsValidResolution(index));
			return index;
		}
	}
}
