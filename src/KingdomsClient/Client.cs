/*
 * Holds the process-wide client singleton, which loads the setup prefabs, picks and applies
 * quality, resolution, vsync, audio and language settings, builds the player's crest textures and
 * drives scene changes. The first read of Instance or ClientSettings runs CreateInstance, which
 * builds the object and calls Initialise. The OptionsSettings setter compares incoming values with
 * the current ones, applies each change and writes it to ClientProfile. Desktop resolution and
 * vsync are the exception: they wait in unconfirmed fields until ConfirmResolutionChanges or
 * RevertResolutionChanges runs. Every scene change goes through LoadScene, which disconnects web
 * requests and destroys the active component first.
 */
using System;
using System.IO;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// ClientSettings automaticly controlled by paltform (windows/android/ios)
	/// As well as being controlled by the user.
	/// It is isimilar to how graphics quality settings used in unity work.
	/// </summary>
	public class Client
	{
		public const string LoginSceneName = "Login";
		private const string IntroSceneName = "Intro";

		private const int CrestBannerTextureWidth = 400;
		private const int CrestBannerTextureHeight = 400;

		/// <summary>
		/// When null, LoadScene routes through the Transition scene; when set, LoadScene loads the
		/// target scene directly.
		/// </summary>
		public static RenderTexture TextureReconnect = null;
		
		/// <summary>
		/// RevertResolutionChanges sets this together with OptionsSettingsNew to hand over a
		/// settings set to be applied.
		/// </summary>
		public bool OptionsSettingsPendient = false;
		public OptionsSettings OptionsSettingsNew;

		public static bool IsTrialUser { get; set; }
		
		public static int MetricsBenchmarkFPS { get; set; }
		
		public static PlatformQualitySettings PlatformQualitySettings { get; private set; }
		
		/// <summary>
		/// Returns HQ when the loaded platform quality asset is marked high quality, and LQ
		/// otherwise.
		/// </summary>
		public static string QualityPostfixString { get { return (PlatformQualitySettings.HighQuality ? "HQ" : "LQ"); } }

		public static ClientDisplaySetup DisplaySettings { get; private set; }
		
		private static Client ms_instance;
		private static ClientSetup ms_clientSettings;

		/// <summary>
		/// A single slot: a newly queued message replaces the previous one, and reading it does not
		/// clear it.
		/// </summary>
		private TransactionAuthorizationType m_queuedTransactionAuthorizationMessage;

		/// <summary>
		/// The OptionsSettings setter stores desktop resolution choices here; they reach
		/// ClientProfile only in ConfirmResolutionChanges.
		/// </summary>
		private int m_unconfirmedResolutionIndex;
		private bool m_unconfirmedFullScreen;
		private bool m_unconfirmedVsync;
		public static bool ResolutionConfirmRequired { get; set; }

		private OptionsSettings m_optionsSettings;
		/// <summary>
		/// The scene to return to after battle: GotoBattle records the loaded level here, and
		/// GotoRealm reuses it when called without a name.
		/// </summary>
		private string m_realmSceneName = "RealmAndroid";
		
		public LanguageManager LanguageManager { get; private set; }
		
		public ClientComponent ActiveComponent { get; set; }

		private CrestConfig m_crestConfig;
		
		private readonly DynamicTextureManager m_dynamicTextureManager = new DynamicTextureManager();

		/// <summary>
		/// Hidden container that parents every setup object this class instantiates.
		/// </summary>
		private readonly GameObject m_setup;


		public Texture ClientCrestBannerTexture { get; private set; }

		public Texture ClientCrestRoundShieldTexture { get; private set; }

		public Texture ClientCrestKiteShieldTexture { get; private set; }

		public ClientSharedUISetup SharedUISettings { get; private set; }






		public Transform SetupsGroup { get { return m_setup.transform; } }
		
		/// <summary>
		/// Lazily creates the whole client, not just the setup, because ms_clientSettings is only
		/// assigned inside Initialise.
		/// </summary>
		public static ClientSetup ClientSettings
		{
			get
			{
				if (ms_clientSettings == null)
				{
					CreateInstance();
				}
				return ms_clientSettings;
			}
		}

		/// <summary>
		/// The platform flags are constants here, with only IsAndroid true, so the desktop-only
		/// branches below are skipped and IsDesktop is false.
		/// </summary>
		public static bool IsUWP
		{ 
			get { return false; }
		}

		public static bool IsIos
		{
			get { return false; }
		}
		
		public static bool IsAndroid
		{
			get { return true;  }
		}

		public static bool IsOSX
		{
			get { return false; }
		}

		public static bool IsDesktop
		{
			get { return IsIos == false && IsAndroid == false; }
		}

		public static bool IsEditor
		{
			get { return false; }
		}

		/// <summary>
		/// Adds system and graphics memory in megabytes. For example, 1024 + 128 = 1152 is below
		/// 1250, so the device counts as one gig or lower, and GotoBattle picks the low-quality
		/// grassland scene.
		/// </summary>
		public static bool IsOneGigOrLowerAndroidDevice
		{
			get 
			{
				if(IsAndroid == false)
				{
					return false;
				}
				int android = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
				return android < 1250;
			}
		}

		/// <summary>
		/// Uses the same sum with a lower cut-off of 896, so any device that passes this check also
		/// passes IsOneGigOrLowerAndroidDevice.
		/// </summary>
		public static bool IsLowerThanOneGigAndroidDevice
		{
			get 
			{
				if(IsAndroid == false)
				{
					return false;
				}
				int android = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
				return android < 896;
			}
		}

		public static Client Instance
		{
			get
			{
				if( ms_instance == null )
				{
					CreateInstance();
				}
				return ms_instance;
			}
		}

		public static ShopType ShopType
		{
			get 
			{ 
				return ShopType.GooglePlay;
			}
		}

		/// <summary>
		/// Checks platforms in the order UWP, iOS, Android, then uses DeviceType to split desktop
		/// into Windows and OSX.
		/// </summary>
		public static OSType OSType 
		{
			get
			{
				if (IsUWP)
				{
					return OSType.UWP;
				}
				else if (IsIos)
				{
					return OSType.IOS;
				}
				else if(IsAndroid)
				{
					return OSType.Android;
				}

				if(DeviceType == "PC")
				{
					return OSType.Windows;
				}

				return OSType.OSX;
			}
		}

		/// <summary>
		/// Mobile devices are Phone or Tablet according to IsSmallScreen, which looks up the UIRoot
		/// object when the screen diagonal is under 7 inches.
		/// </summary>
		public static string DeviceType 
		{ 
			get 
			{
				if(IsAndroid || IsIos)
				{
					return IsSmallScreen ? "Phone" : "Tablet";
				}
				
				return IsOSX ? "Mac" : "PC";
			}
		}

		/// <summary>
		/// The stored name used depends on whether the start panel is in login mode, not on
		/// IsTrialUser.
		/// </summary>
		public string UserName
		{
			get
			{
				return ClientProfile.StartPanelIsLogin ? ClientProfile.RegisteredUserName : ClientProfile.TrialUserName;
			}
		}

		public static bool IsSmallScreen { get { return ShouldUseSmallScreenScaling(); } }

		/// <summary>
		/// The setter needs m_optionsSettings already loaded by LoadAndApplyOptionsSettings,
		/// because it reads those fields to find what changed.
		/// </summary>
		public OptionsSettings OptionsSettings
		{
			get
			{
				return m_optionsSettings;
			}
			
			set
			{
				// Each field is compared with the current settings and only the changed ones are
				// applied. The new object replaces the stored one at the end, after SetQuality has
				// written the quality index into the old one.
				if(m_optionsSettings != value)
				{
					bool languageChanged = value.LanguageIndex != m_optionsSettings.LanguageIndex;
					bool qualityChanged = value.QualityIndex != m_optionsSettings.QualityIndex;
					bool resolutionChanged = value.ResolutionIndex != m_optionsSettings.ResolutionIndex;
					bool fullScreenChanged = value.FullScreen != m_optionsSettings.FullScreen;
					bool vSyncChanged = value.VSync != m_optionsSettings.VSync;
					bool needsVisualUpdate = fullScreenChanged || resolutionChanged || vSyncChanged;
					bool musicVolumeChanged = value.MusicPercent != m_optionsSettings.MusicPercent;
					bool soundVolumeChanged = value.SoundPercent != m_optionsSettings.SoundPercent;

					if(languageChanged)
					{
						ClientProfile.Language = (Language)value.LanguageIndex;
						LanguageManager.Language = (Language)value.LanguageIndex;
						// Rebuilds LanguageManager from ClientProfile.Language, which was just
						// set, so the new manager uses the chosen language.
						InitialiseLanguageSettings();
					}
									
					if(musicVolumeChanged)
					{
						ClientProfile.MusicVolumePercent = value.MusicPercent;
						SoundEngine.SetListenerMusicPercent(value.MusicPercent);
					}
					
					if(soundVolumeChanged)
					{
						ClientProfile.SoundVolumePercent = value.SoundPercent;
						SoundEngine.SetListenerSoundPercent(value.SoundPercent);
					}

					if (IsIos == false && IsAndroid == false)
					{
						// VSync is part of needsVisualUpdate, so toggling it alone also reapplies
						// the resolution. These values stay unconfirmed until
						// ConfirmResolutionChanges writes them to ClientProfile.
						if(needsVisualUpdate)
						{
							m_unconfirmedVsync = value.VSync;
							m_unconfirmedResolutionIndex = value.ResolutionIndex;
							m_unconfirmedFullScreen = value.FullScreen;
							SetNewResolution(value.ResolutionIndex, value.FullScreen);
						}
						
						if(vSyncChanged)
						{
							m_unconfirmedVsync = value.VSync;
							QualitySettings.vSyncCount = value.VSync ? 1 : 0;
						}
					}

					if(qualityChanged)
					{
						// SetQuality reloads the quality asset and calls
						// QualitySettings.SetQualityLevel, which can change vSyncCount, so desktop
						// vsync is set again afterwards.
						SetQuality(value.QualityIndex);
						if (IsIos == false && IsAndroid == false)
						{
							QualitySettings.vSyncCount = value.VSync ? 1 : 0;
		    				}
					}

					m_optionsSettings = value;
				}
			}
		}

		/// <summary>
		/// Hooks Unity's log callback to the file logger. The setup container survives scene loads
		/// while playing and is inactive, so the children parented under it are inactive in the
		/// hierarchy.
		/// </summary>
		private Client()
		{
			Application.logMessageReceived += OnUnityLogMessageReceived;
			
			m_setup = new GameObject("ClientSettings");
			if(Application.isPlaying)
			{
				UnityEngine.Object.DontDestroyOnLoad(m_setup);
			}
			m_setup.gameObject.SetActive(false);
		}

		/// <summary>
		/// Custom quality types leave the saved quality index untouched; others map to an index
		/// stored in both ClientProfile and the current options. InitialiseQualitySettings then
		/// swaps the platform asset and applies the realm settings.
		/// </summary>
		public void SetQuality( QualityType quality )
		{
			ClientSettings.Quality = quality;

			if( QualityTypeInfo.IsCustomQuality( quality ) == false )
			{
				int qualityIndex = ClientQuality.GetQualityIndex( quality );
				ClientProfile.QualityIndex = qualityIndex;
				m_optionsSettings.QualityIndex = qualityIndex;
			}
			InitialiseQualitySettings();
		}

		/// <summary>
		/// Appends a separator when it is missing, so /data/files becomes /data/files/ and callers
		/// can concatenate file names directly.
		/// </summary>
		public static string GetPersistentDataPath()
		{
			string persistentPath = Application.persistentDataPath;
			if(persistentPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				return persistentPath;
			}
			else
			{
				return persistentPath + Path.DirectorySeparatorChar;
			}                                                    
		}

		public TransactionAuthorizationType GetPendingQueuedAuthorizationMessage()
		{
			return m_queuedTransactionAuthorizationMessage;
		}

		public void QueueTransactionAuthorizationMessage(TransactionAuthorizationType message)
		{
			m_queuedTransactionAuthorizationMessage = message;
		}

		/// <summary>
		/// Rebuilds settings from the saved profile and hands them on through OptionsSettingsNew
		/// and OptionsSettingsPendient, with a scene reload flagged on the active component,
		/// instead of assigning OptionsSettings directly. ActiveComponent must be set.
		/// </summary>
		public void RevertResolutionChanges()
		{
			OptionsSettings optionsSettings = OptionsSettings;
			optionsSettings.ResolutionIndex = ClientProfile.ResolutionIndex;
			optionsSettings.FullScreen = ClientProfile.FullScreen;
			optionsSettings.VSync = ClientProfile.Vsync;
			optionsSettings.QualityIndex = ClientProfile.QualityIndex;

			ActiveComponent.ReloadScene = true;
			OptionsSettingsPendient = true;
			OptionsSettingsNew = optionsSettings;

			ResolutionConfirmRequired = false;
		}

		/// <summary>
		/// Persists the values held since the last desktop resolution change and clears the
		/// confirmation request.
		/// </summary>
		public void ConfirmResolutionChanges()
		{
			ClientProfile.ResolutionIndex = m_unconfirmedResolutionIndex;
			ClientProfile.FullScreen = m_unconfirmedFullScreen;
			ClientProfile.Vsync = m_unconfirmedVsync;
			ResolutionConfirmRequired = false;
		}

		/// <summary>
		/// Does nothing under QualityType.Default, where no platform asset is loaded. The battle or
		/// realm shadow resolution value, cast to int, picks the Unity quality level, and the
		/// fields after it overwrite that level's values.
		/// </summary>
		public static void SetQualitySettings(bool battle)
		{
			if(PlatformQualitySettings == null)
				return;

			int qualityLevel = (int) (battle ? PlatformQualitySettings.BattleShadowResolution : PlatformQualitySettings.RealmShadowResolution);
			QualitySettings.SetQualityLevel(qualityLevel);
			QualitySettings.blendWeights = PlatformQualitySettings.BlendWeights;
			QualitySettings.masterTextureLimit = PlatformQualitySettings.MasterTextureLimit;
			QualitySettings.anisotropicFiltering = PlatformQualitySettings.Anisotropic;
			QualitySettings.antiAliasing = PlatformQualitySettings.AntiAliasing;

			if(battle)
			{
				QualitySettings.shadowDistance = PlatformQualitySettings.BattleShadowDistance;
				QualitySettings.shadowProjection = PlatformQualitySettings.BattleShadowsProyection;
				QualitySettings.shadowCascades = PlatformQualitySettings.BattleShadowCascades;
			}
			else
			{
				QualitySettings.shadowDistance = PlatformQualitySettings.RealmShadowDistance;
				QualitySettings.shadowProjection = PlatformQualitySettings.RealmShadowsProyection;
				QualitySettings.shadowCascades = PlatformQualitySettings.RealmShadowCascades;
			}
			
			Vector4 shadowSplit =  battle ?PlatformQualitySettings.BattleShadowSplit : PlatformQualitySettings.RealmShadowSplit;
			QualitySettings.shadowCascade2Split = shadowSplit.x;
			// The asset stores cascade widths, but the four-cascade split needs running totals, so
			// (0.1, 0.2, 0.3) becomes (0.1, 0.3, 0.6).
			QualitySettings.shadowCascade4Split = new Vector3(shadowSplit.x, shadowSplit.x + shadowSplit.y, shadowSplit.x + shadowSplit.y + shadowSplit.z);
		}

		/// <summary>
		/// Destroys the textures from the previous config before registering three creators. The
		/// creators read m_crestConfig when the manager runs them, so it is assigned first.
		/// </summary>
		public void CreateClientCrestTexture( CrestConfig crestConfig )
		{
			m_crestConfig = crestConfig;
			m_dynamicTextureManager.Destroy();
			m_dynamicTextureManager.CreateTexture(CreateCrestBanner);
			m_dynamicTextureManager.CreateTexture(CreateCrestRoundShield);
			m_dynamicTextureManager.CreateTexture(CreateCrestKiteShield);
		}

		/// <summary>
		/// Steps the texture manager once, passing false each time.
		/// </summary>
		public void CrestClientCrestCheck()
		{
			m_dynamicTextureManager.FramestepUpdate(false);
		}

		public void GlobalOnButtonClicked(UIButton button)
		{
			if (ActiveComponent != null)
			{
				ActiveComponent.GlobalOnButtonClicked(button);
			}
		}

		public void GotoIntro()
		{
			LoadScene(IntroSceneName);
		}

		public void GotoRealm(string realmSceneName = null)
		{
			if( realmSceneName != null )
				m_realmSceneName = realmSceneName;

			LoadScene(m_realmSceneName);
		}

		public void GotoLogin()
		{
			LoadScene(LoginSceneName);
		}

		/// <summary>
		/// Records the current level so GotoRealm can return to it. A low-memory device gets
		/// BA_grassland_, then the season name, then _LQ. Other devices get the battlefield's scene
		/// name and the quality asset's battlefield suffix.
		/// </summary>
		public void GotoBattle(BattlefieldType battlefield, SeasonType season)
		{
			m_realmSceneName = Application.loadedLevelName;

			string battleSceneName = "BA_" +
							(IsOneGigOrLowerAndroidDevice ? "grassland" : BattlefieldTypeInfo.SceneName(battlefield)) + "_" +
							SeasonTypeInfo.SeasonName(season) +
							(IsOneGigOrLowerAndroidDevice ? "_LQ" : PlatformQualitySettings.BattlefieldQuality.ToString());

			LoadScene(battleSceneName);
		}

		/// <summary>
		/// Destroys the previous quality asset before loading the prefab named Settings/Settings
		/// plus the quality name, and parents it under the setup container.
		/// </summary>
		private void InitialiseQualitySettings()
		{
			if(PlatformQualitySettings != null)
			{
				UnityEngine.Object.Destroy(PlatformQualitySettings);
				PlatformQualitySettings = null;
			}

			// QualityType.Default leaves PlatformQualitySettings null, and SetQualitySettings then
			// does nothing.
			if(ClientSettings.Quality != QualityType.Default)
			{
				string qualityResourcePath = "Settings/Settings " + ClientSettings.Quality;
				PlatformQualitySettings = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(
					qualityResourcePath))).GetComponent<PlatformQualitySettings>();
				PlatformQualitySettings.transform.parent = m_setup.transform;
			}

			SetQualitySettings(false);
		}

		private void SetNewResolution(int resolutionIndex, bool fullScreen)
		{
			Resolution.SetResolution(resolutionIndex, fullScreen);
		}
		
		/// <summary>
		/// Builds options from ClientProfile. On desktop it applies resolution and vsync; on all
		/// platforms it applies the two volumes.
		/// </summary>
		private void LoadAndApplyOptionsSettings()
		{
			m_optionsSettings = new OptionsSettings((int)ClientProfile.Language, ClientProfile.QualityIndex, ClientProfile.ResolutionIndex,
         			ClientProfile.MusicVolumePercent, ClientProfile.SoundVolumePercent, ClientProfile.FullScreen, ClientProfile.Vsync);

			if(IsIos == false && IsAndroid == false)
			{
				int resolutionIndex = m_optionsSettings.ResolutionIndex;
				// Indexes above 100000 hold width and height as digits. An 8-digit value such as
				// 19201080 splits after four digits into 1920 x 1080.
				if(resolutionIndex > 100000)
				{
					// Custom resolution code.  1366768 is 7 characters, 960540 is 6 characters.
					string customString = resolutionIndex.ToString();
					int divider = customString.Length == 6 ? 3 : 4;
					int width = int.Parse(customString.Substring(0, divider));
					int height = int.Parse(customString.Substring(divider, customString.Length - divider));
					Debug.Log( "Using custom resolution " + width + " x " + height );
					Screen.SetResolution(width, height, m_optionsSettings.FullScreen);
				}
				else 
				{
					// standard, lookup based filler.
					if (Resolution.IsValidResolution(resolutionIndex) == false)
					{						
						UnityEngine.Resolution[] resolutionInfos = Resolution.ResolutionInfos;
						bool matchfound = false;
						for (int index = 0; index < resolutionInfos.Length; ++index)
						{
							UnityEngine.Resolution resolutionInfo = resolutionInfos[index];
							
							if (Screen.currentResolution.width == resolutionInfo.width &&
							    Screen.currentResolution.height == resolutionInfo.height &&
							    Screen.currentResolution.refreshRate == resolutionInfo.refreshRate)
							{
								matchfound = true;
								resolutionIndex = index;
								break;
							}
						}
						
						if (matchfound == false)
						{
							resolutionIndex = resolutionInfos.Length - 1;
						}
						
						m_optionsSettings.ResolutionIndex = resolutionIndex;
						ClientProfile.ResolutionIndex = resolutionIndex;
					}
					
					SetNewResolution(resolutionIndex, m_optionsSettings.FullScreen);
				}

				QualitySettings.vSyncCount = m_optionsSettings.VSync ? 1 : 0;
			}
			SoundEngine.SetListenerMusicPercent(m_optionsSettings.MusicPercent);
			SoundEngine.SetListenerSoundPercent(m_optionsSettings.SoundPercent);
		}

		/// <summary>
		/// An unset profile language is chosen from the system language (French, German or
		/// Spanish), falling back to English, and is stored so later runs keep it.
		/// </summary>
		private void InitialiseLanguageSettings()
		{
			Language language = ClientProfile.Language;

			if(language == Language.None)
			{
				language = Language.English; // default.
				switch(Application.systemLanguage)
				{
				case SystemLanguage.French:
					language = Language.French;
					break;

				case SystemLanguage.German:
					language = Language.German;
					break;

				case SystemLanguage.Spanish:
					language = Language.Spanish;
					break;

				default:
					break;
				}

				ClientProfile.Language = language;
			}
			LanguageManager = new LanguageManager(language, null);
		}

		/// <summary>
		/// All three crest textures use the same 400 by 400 size. Each is kept as a property as
		/// well as returned to the texture manager.
		/// </summary>
		private RenderTexture CreateCrestBanner()
		{
			ClientCrestBannerTexture = CrestGenerator.CreateRenderTexture(CrestBannerTextureWidth, CrestBannerTextureHeight, false);
			ClientCrestBannerTexture.name = "ClientCrestBannerTexture";
			CrestGenerator.RenderCrest(CrestPreviewType.Banner, m_crestConfig.AttributeValues, ClientCrestBannerTexture as RenderTexture, true);
			return ClientCrestBannerTexture as RenderTexture;
		}

		private RenderTexture CreateCrestRoundShield()
		{
			ClientCrestRoundShieldTexture = CrestGenerator.CreateRenderTexture(CrestBannerTextureWidth, CrestBannerTextureHeight, false);
			ClientCrestRoundShieldTexture.name = "ClientCrestRoundShieldTexture";
			CrestGenerator.RenderCrest(CrestPreviewType.RoundShield, m_crestConfig.AttributeValues, ClientCrestRoundShieldTexture as RenderTexture, true);
			return ClientCrestRoundShieldTexture as RenderTexture;
		}

		private RenderTexture CreateCrestKiteShield()
		{
			ClientCrestKiteShieldTexture = CrestGenerator.CreateRenderTexture(CrestBannerTextureWidth, CrestBannerTextureHeight, false);
			ClientCrestKiteShieldTexture.name = "ClientCrestKiteShieldTexture";
			CrestGenerator.RenderCrest(CrestPreviewType.KiteShield, m_crestConfig.AttributeValues, ClientCrestKiteShieldTexture as RenderTexture, true);
			return ClientCrestKiteShieldTexture as RenderTexture; 
		}
				
		/// <summary>
		/// Any active component is destroyed and ActiveComponent cleared before the load, so
		/// GlobalOnButtonClicked ignores clicks until a new component is set.
		/// </summary>
		private void LoadScene(string name)
		{
			// Before loading any other scenes, ensure all requests are disconnected.
			// profile packet could arrive between.
			WebRequest.DisconnectAll();
			
			if(ActiveComponent != null)
			{
				ActiveComponent.Destroy();
				ActiveComponent = null;
			}

			if(TextureReconnect == null)
			{
				TransitionScene.NextSceneName = name;
				Application.LoadLevel("Transition");
			}
			else 
			{
				Application.LoadLevel(name);
			}
		}

		/// <summary>
		/// ms_instance is assigned before Initialise, so any Instance read during initialisation
		/// returns this object instead of creating another.
		/// </summary>
		private static void CreateInstance()
		{
			ms_instance = new Client();
			ms_instance.Initialise();
		}
		
		/// <summary>
		/// iOS detects quality from the device; Android and other platforms map the saved quality
		/// index.
		/// </summary>
		private static QualityType DetectQuality()
		{
			if(IsIos)
			{
				return ClientQuality.DetectIOSQuality();
			}
			else if(IsAndroid)
			{
				return ClientQuality.GetAndroidQuality(ClientProfile.QualityIndex);
			}
			
			return ClientQuality.GetWindowsQuality(ClientProfile.QualityIndex);
		}

		/// <summary>
		/// Maps an index to a QualityType using the Android table on Android and the Windows table
		/// elsewhere.
		/// </summary>
		private void SetQuality(int qualityLevelIndex)
		{
			QualityType quality = IsAndroid ? ClientQuality.GetAndroidQuality(qualityLevelIndex) : ClientQuality.GetWindowsQuality(qualityLevelIndex);
			SetQuality(quality);
		}

		/// <summary>
		/// Assert, Error and Exception log as Error, Warning logs as Warning, and anything else
		/// logs as Info. The message and stack trace are written on separate lines.
		/// </summary>
		private static void OnUnityLogMessageReceived( string condition, string stacktrace, LogType type)
		{
			DebugHelpers.LogLevel logLevel = DebugHelpers.LogLevel.Info;
			switch (type)
			{
				case LogType.Assert:
				case LogType.Error:
				case LogType.Exception:
				{
					logLevel = DebugHelpers.LogLevel.Error;
					break;
				}
				case LogType.Warning:
				{
					logLevel = DebugHelpers.LogLevel.Warning;
					break;
				}
			}
			
			DebugHelpers.LogEventToFile(logLevel, "" + condition + "\n" + stacktrace);
		}

		/// <summary>
		/// Order matters: ClientSetup is instantiated before quality initialisation, which reads
		/// ClientSettings, and options load last, after language and quality exist.
		/// </summary>
		private void Initialise()
		{
			// Must be done here to ensure the client is fully setup before calling DetectQuality
			ms_clientSettings = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("ClientSettings"))).GetComponent<ClientSetup>();
			ms_clientSettings.transform.parent = SetupsGroup;

			// display
			DisplaySettings = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("ClientDisplaySettings"))).GetComponent<ClientDisplaySetup>();
			DisplaySettings.transform.parent = SetupsGroup;

			SharedUISettings = ((GameObject) UnityEngine.Object.Instantiate(Resources.Load("ClientSharedUISettings"))).GetComponent<ClientSharedUISetup>();
			SharedUISettings.transform.parent = SetupsGroup;

			// shader setup
			string shaderPath = IsDesktop ? "ClientShaders PC" : "ClientShaders OGLES";
			ClientShaderSetup shaderSettings = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(shaderPath))).GetComponent<ClientShaderSetup>();
			shaderSettings.transform.parent = SetupsGroup;
			
			ms_clientSettings.Quality = DetectQuality();
			InitialiseQualitySettings();
			InitialiseLanguageSettings();
			InitialiseDebugSettings();
			LoadAndApplyOptionsSettings();
		}
		
		/// <summary>
		/// Diagonal pixels divided by dpi gives inches, and only screens under 7 inches get a
		/// finite threshold. For example, 1920 x 1080 at 400 dpi is about 5.5 inches; with an
		/// active height of 720 the modifier is 1.5, and a threshold DPI of 200 gives 300, so 400
		/// dpi counts as small. A dpi of 0 makes the diagonal infinite, so that screen counts as
		/// large.
		/// </summary>
		private static bool ShouldUseSmallScreenScaling()
		{
			float threshold = float.MaxValue;
			
			Vector2 screenSizePixels = new Vector2(Screen.width, Screen.height);
			float screenSizeMagnitude = screenSizePixels.magnitude;
			float screenSizeDPI = screenSizeMagnitude / Screen.dpi;
			
			if (screenSizeDPI < 7)
			{
				GameObject uiRoot = GameObject.Find("UIRoot");
				int activeheight = uiRoot.GetComponent<UIRoot>().activeHeight;
				float heightModifier = Screen.height / (float)activeheight;
				threshold = DisplaySettings.ScaleThresholdDPI * heightModifier;
			}
			
			bool isSmallScreen = Screen.dpi > threshold;
			return isSmallScreen;
		}

		private void InitialiseDebugSettings()
		{
			Debug.Log("Using LIVE Cluster");
		}
	}
}
