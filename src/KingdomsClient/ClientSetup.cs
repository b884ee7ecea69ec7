/*
 * Holds inspector-configured client settings components and static helpers for saved preferences
 * and quality levels. ClientSetup, ClientShaderSetup, ClientSharedUISetup and ClientRenderSetup
 * are MonoBehaviours whose public fields are set on scene objects. ClientSharedUISetup also
 * decides which crest colour pairs may appear together, and ClientRenderSetup pushes its fog and
 * ambient values into Unity's RenderSettings. ClientProfile wraps PlayerPrefs, turning each
 * preference into a typed property with a default, passing some values through Encryption and
 * saving after most writes. ClientQuality maps between quality indices 0 to 4 and platform
 * QualityType values, and ClientProfile uses it for its default quality index.
 */
using System;
using System.Linq;
using UnityEngine;

namespace KingdomsClient
{
    #region ClientSetup
    /// <summary>
    /// Inspector-set connection and input values; ServerConnectTimeout falls back to 10 when the
    /// inspector leaves it unchanged.
    /// </summary>
    public class ClientSetup : MonoBehaviour
    {
        public QualityType Quality;

        /// <summary>
        /// Drag thresholds, one per view type; nothing here checks or scales them.
        /// </summary>
        public float MinMoveToDragRealm;
        public float MinMoveToDragBattle;
        public string SaltHex;
        public string SessionID;
        public string SessionCredentials;
        public string ServiceBoxAddress;
        public string RealmBoxAddress;
        public string BattleBoxAddress;
        public string LoginBoxAddress;
        public int ServerConnectTimeout = 10;
        public BattlefieldType Battlefield;
        public string EncryptedRealmInfo;
        public TextAsset Credits;
    }
    #endregion



    #region ClientShaderSetup
    public class ClientShaderSetup : MonoBehaviour
    {
        public Shader[] ShaderAddToStandAloneBuild; // Assigned from inspector
    }
    #endregion

  
    #region ClientSharedUISetup
    /// <summary>
    /// CrestColours, CrestMenColours and DisallowedColourCombos are read with the same colour
    /// index, so each needs an entry for every colour index used.
    /// </summary>
    public class ClientSharedUISetup : MonoBehaviour
    {
        public Color WinningPanelColorForeground;
        public Color WinningPanelColorBackground;
        public Color LosingPanelColorForeground;
        public Color LosingPanelColorBackground;
        public Color[] AvatarHairColours;
        public float[] AvatarHairColourPivots;

        public Color[] CrestColours; // Assigned in from inspector
        public Color[] CrestMenColours; // Assigned in from inspector
        public Vector2[] CrestRandomColours; // Assigned in from inspector

        public string[] DisallowedColourCombos; // Indices listed separated by spaces; these colours will not display against this colour.
        /// <summary>
        /// CrestGenerator indexes this by CrestPreviewType value, one prefab per preview type, each
        /// carrying a CrestLayout component.
        /// </summary>
        public GameObject[] CrestLayouts;
        public int[] CrestPropSizes;

        /// <summary>
        /// Both directions are checked, so a pair is rejected if either colour lists the other, and
        /// a colour paired with itself is always rejected.
        /// </summary>
        public bool IsallowedColourCombo(int colourIndex1, int colourIndex2)
        {
            if (colourIndex1 == colourIndex2) return false;

            string search = colourIndex2.ToString();
            // If entry 2 is "5 7", then (2, 7) fails here and (7, 2) fails in the second loop;
            // both indices must lie within DisallowedColourCombos, and an empty token from a
            // double space never equals a number string.
            string[] values1 = DisallowedColourCombos[colourIndex1].Split(new char[] { ' ' });
            foreach (string value1 in values1)
            {
                if (search == value1) return false;
            };

            search = colourIndex1.ToString();
            string[] values2 = DisallowedColourCombos[colourIndex2].Split(new char[] { ' ' });
            foreach (string value2 in values2)
            {
                if (search == value2) return false;
            };

            return true;
        }
    }
    #endregion

    #region ClientRenderSetup
    /// <summary>
    /// Field defaults apply until the inspector overrides them; ApplySettings copies them into the
    /// global RenderSettings.
    /// </summary>
    public class ClientRenderSetup : MonoBehaviour
    {
        public Color FogColor
            = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        public FogMode FogMode
            = FogMode.ExponentialSquared;
        public float FogDensity
            = 0.01f;
        public float LinearFogStart;
        public float LinearFogEnd
            = 300.0f;
        public bool Fog;
        public Color AmbientColor
            = new Color(0.9f, 0.9f, 0.9f, 1.0f);

        public void ApplySettings(bool fog)
        {
            // Fog is on only when both the caller and the Fog field allow it; the other fog values
            // are written either way, so a later enable uses them.
            RenderSettings.fog = fog && Fog;
            RenderSettings.fogColor = FogColor;
            RenderSettings.fogMode = FogMode;
            RenderSettings.fogDensity = FogDensity;
            RenderSettings.fogStartDistance = LinearFogStart;
            RenderSettings.fogEndDistance = LinearFogEnd;
            RenderSettings.ambientLight = AmbientColor;
            // Ambient intensity is fixed at 0.5 rather than taken from a field.
            RenderSettings.ambientIntensity = 0.5f;
        }
    }
    #endregion

    #region ClientProfile
    public static class ClientProfile
    {
        #region PlayerPrefs
        /// <summary>
        /// These are the PlayerPrefs keys; renaming one leaves values saved under the old key
        /// unread.
        /// </summary>
        const string PlayerPrefsTrialUserName = "TRIAL_USERNAME";
        const string PlayerPrefsTrialUserLordName = "TrialUserLordName";
        const string PlayerPrefsRegisteredUserName = "UserName";
        const string PlayerPrefsPassword = "Password";
        const string PlayerPrefsSaveMe = "SavePassword";
        const string PlayerPrefsDorbetorAuthUserToken = "UserAuth";
        const string PlayerPrefsDorbetorAuthRefreshToken = "RefreshAuth";
        const string PlayerPrefsDorbetorAuthRefreshTokenExpiry = "RefreshAuthExpiry";
        const string PlayerPrefsDorbetorAuthAccessTokenExpiry = "AccessAuthExpiry";
        const string PlayerPrefsLoginStartPanelName = "StartingPanel";
        const string PlayerPrefsShownIntro = "ShownIntro";
        /// <summary>
        /// Camera keys are prefixes completed by RealmAndUserIdentifier, which gives one set per
        /// realm mode and user.
        /// </summary>
        const string PlayerPrefsRealmCameraPositionX = "CamX_";
        const string PlayerPrefsRealmCameraPositionY = "CamY_";
        const string PlayerPrefsRealmCameraPositionZ = "CamZ_";
        const string PlayerPrefsRealmCameraZoom = "CamZoom_";
        const string PlayerPrefsOptionLanguage = "Language";
        const string PlayerPrefsOptionQuality = "Quality";
        const string PlayerPrefsOptionResolution = "Resolution";
        const string PlayerPrefsOptionMusic = "Music";

        const string PlayerPrefsOptionSound = "Sound";
        const string PlayerPrefsOptionFullScreen = "FullScreen";
        const string PlayerPrefsOptionVsync = "VSync";
		/// <summary>
		/// A key that gets an underscore and a guid appended, giving one flag per terms id.
		/// </summary>
		const string PlayerPrefsLocalTermsAccepted = "TermsAccepted";
		const string PlayerPrefsRealmQuestFocusIndex = "RealmQuestFocusIndex";
		const string PlayerPrefsOptionBenchmarkFPS = "BenchmarkFPS";

        const string PlayerLastSession = "LastSession";
        #endregion

        public static string LastSession
        {
            get
            {
                // Returns an empty string when nothing has been stored.
                return PlayerPrefs.GetString(PlayerLastSession, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(PlayerLastSession, value);
                SaveChanges();
            }
        }

        public static int RealmQuestFocusIndex
        {
            get
            {
                return PlayerPrefs.GetInt(PlayerPrefsRealmQuestFocusIndex, 0);
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsRealmQuestFocusIndex, value);
                SaveChanges();
            }
        }

        public static Language Language
        {
            get
            {
                // Stored as the enum's integer value, with English when unset, so reordering the
                // Language enum would change what saved numbers mean.
                return (Language)PlayerPrefs.GetInt(PlayerPrefsOptionLanguage, (int)Language.English);
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionLanguage, (int)value);
                SaveChanges();
            }
        }

        public static int MusicVolumePercent
        {
            get
            {
                // Returns 100 when unset; values are stored as given.
                return PlayerPrefs.GetInt(PlayerPrefsOptionMusic, 100);
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionMusic, value);
                SaveChanges();
            }
        }

        public static int SoundVolumePercent
        {
            get
            {
                return PlayerPrefs.GetInt(PlayerPrefsOptionSound, 100);
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionSound, value);
                SaveChanges();
            }
        }

        public static int ResolutionIndex
        {
            get
            {
                // Returns -1 when unset.
                return PlayerPrefs.GetInt(PlayerPrefsOptionResolution, -1);
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionResolution, value);
                SaveChanges();
            }
        }

        public static int QualityIndex
        {
            get
            {
                int qualityDefault;
                // Default when unset is -1 on Android; elsewhere it is OSXHigh on macOS or
                // Windows1High, both of which GetQualityIndex maps to 3, so a fresh Windows
                // install reads 3.
                if (Client.IsAndroid)
                {
                    qualityDefault = -1;
                }
                else
                {
                    QualityType qualityType = Client.IsOSX ? QualityType.OSXHigh : QualityType.Windows1High;
                    qualityDefault = ClientQuality.GetQualityIndex(qualityType);
                }
                return PlayerPrefs.GetInt(PlayerPrefsOptionQuality, qualityDefault);
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionQuality, value);
                SaveChanges();
            }
        }

        public static int BenchmarkFPS
        {
            get
            {
                // Returns 0 when unset.
                return PlayerPrefs.GetInt(PlayerPrefsOptionBenchmarkFPS, 0);
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionBenchmarkFPS, value);
                SaveChanges();
            }
        }

        public static bool FullScreen
        {
            get
            {
                // Booleans are stored as 1 or 0 and any nonzero value counts as true; both full
                // screen and vsync default to on.
                return PlayerPrefs.GetInt(PlayerPrefsOptionFullScreen, 1) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionFullScreen, value ? 1 : 0);
                SaveChanges();
            }
        }

        public static bool Vsync
        {
            get
            {
                return PlayerPrefs.GetInt(PlayerPrefsOptionVsync, 1) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsOptionVsync, value ? 1 : 0);
                SaveChanges();
            }
        }

		public static string Password
		{
			// Read-only here; it is written by SetLoginData and cleared by
			// ClearRememberedUserAccount.
			get { return PlayerPrefs.GetString(PlayerPrefsPassword, string.Empty); }
		}

        public static bool RememberMe
        {
            // GetInt without a default gives 0, so an unset flag reads false; unlike most setters
            // here, this one does not call SaveChanges.
            get { return PlayerPrefs.GetInt(PlayerPrefsSaveMe) != 0; }
            set { PlayerPrefs.SetInt(PlayerPrefsSaveMe, value ? 1 : 0); }
        }

        public static string TrialUserName
        {
            get { return PlayerPrefs.GetString(PlayerPrefsTrialUserName, string.Empty); }
            set
            {
                PlayerPrefs.SetString(PlayerPrefsTrialUserName, value);
                SaveChanges();
            }
        }

        public static string TrialUserLordName
        {
            get
            {
                // Stored encrypted; an empty or missing value returns empty without calling
                // DecryptString.
                string encryptedString = PlayerPrefs.GetString(PlayerPrefsTrialUserLordName, string.Empty);
                if (String.IsNullOrEmpty(encryptedString))
                    return string.Empty;

                return Encryption.DecryptString(encryptedString);
            }
            set
            {
                // The value is encrypted before storing, including the empty string that
                // ClearTrialData passes.
                string encryptedString =  Encryption.EncryptString(value);
                PlayerPrefs.SetString(PlayerPrefsTrialUserLordName, encryptedString);
                SaveChanges();
            }
        }

        public static string RegisteredUserName
        {
            get
            {
                // Written encrypted by SetLoginData and read back the same way as
                // TrialUserLordName.
                string encryptedString = PlayerPrefs.GetString(PlayerPrefsRegisteredUserName, string.Empty);
                if (String.IsNullOrEmpty(encryptedString))
                    return string.Empty;

                return Encryption.DecryptString(encryptedString);
            }
        }

        public static string AuthRefreshToken
        {
            // Stored as given and empty when unset.
            get { return PlayerPrefs.GetString(PlayerPrefsDorbetorAuthRefreshToken, string.Empty); }
            set
            {
                PlayerPrefs.SetString(PlayerPrefsDorbetorAuthRefreshToken, value);
                SaveChanges();
            }
        }

        public static string AuthUserToken
        {
            get { return PlayerPrefs.GetString(PlayerPrefsDorbetorAuthUserToken, string.Empty); }
            set
            {
                PlayerPrefs.SetString(PlayerPrefsDorbetorAuthUserToken, value);
                SaveChanges();
            }
        }

        public static int AuthRefreshTokenExpiry
        {
            // Plain ints that default to 0; their unit is set by whoever writes them.
            get { return PlayerPrefs.GetInt(PlayerPrefsDorbetorAuthRefreshTokenExpiry, 0); }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsDorbetorAuthRefreshTokenExpiry, value);
                SaveChanges();
            }
        }

        public static int AuthAccessTokenExpiry
        {
            get { return PlayerPrefs.GetInt(PlayerPrefsDorbetorAuthAccessTokenExpiry, 0); }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsDorbetorAuthAccessTokenExpiry, value);
                SaveChanges();
            }
        }

        public static bool StartPanelIsLogin
        {
            // Only the stored text Login gives true; Start, any other text or no value gives
            // false.
            get { return PlayerPrefs.GetString(PlayerPrefsLoginStartPanelName, string.Empty) == "Login";}
            set
            {
                PlayerPrefs.SetString(PlayerPrefsLoginStartPanelName, value ? "Login" : "Start");
                SaveChanges();
            }
        }

        public static bool HasAcceptedTerms(string guid)
        {
            // The key is TermsAccepted_ plus the guid, and only a stored 1 counts as accepted.
            return PlayerPrefs.GetInt(PlayerPrefsLocalTermsAccepted + "_" + guid) == 1;
        }
        public static void AcceptTerms(string guid)
        {
            PlayerPrefs.SetInt(PlayerPrefsLocalTermsAccepted + "_" + guid, 1);
            SaveChanges();
        }

        // TRIAL USER

        public static void ClearTrialData()
        {
            // Both go through their setters, so each is saved immediately, and the lord name is
            // stored as the encrypted form of an empty string.
            TrialUserName = string.Empty;
            TrialUserLordName = string.Empty;
        }

        public static void ClearRememberedUserAccount()
        {
            // Clears the password and the remember flag but keeps the encrypted user name.
            PlayerPrefs.SetString(PlayerPrefsPassword, string.Empty);
            PlayerPrefs.SetInt(PlayerPrefsSaveMe, 0);
            SaveChanges();
        }

        public static void SetLoginData(string userName, string passwordHash, bool rememberPasswordHash)
        {
            // The user name is encrypted and the password hash is stored as passed.
            PlayerPrefs.SetString(PlayerPrefsRegisteredUserName, Encryption.EncryptString(userName));
            PlayerPrefs.SetString(PlayerPrefsPassword, passwordHash);
            PlayerPrefs.SetInt(PlayerPrefsSaveMe, rememberPasswordHash ? 1 : 0);
            SaveChanges();
        }

        public static void SetHasSeenIntro(string userName)
        {
            // The key uses the encrypted name, so GetHasSeenIntro finds it only if EncryptString
            // returns the same text for the same input.
            string encryptedName = Encryption.EncryptString(userName);
            PlayerPrefs.SetInt(PlayerPrefsShownIntro + encryptedName, 1);
            SaveChanges();
        }

        public static bool GetHasSeenIntro(string userName)
        {
            string encryptedName = Encryption.EncryptString(userName);
            // A missing key reads 0, so an unknown user has not seen the intro.
            return PlayerPrefs.GetInt(PlayerPrefsShownIntro + encryptedName) != 0;
        }

        // REALM
        public static void SetRealmCameraInfo(RealmModeType realmMode, string userName, Vector3 position, float zoom)
        {
            // All four values share one id, so they are written and read as a set.
            string id = RealmAndUserIdentifier(realmMode, userName);
            PlayerPrefs.SetFloat(PlayerPrefsRealmCameraPositionX + id, position.x);
            PlayerPrefs.SetFloat(PlayerPrefsRealmCameraPositionY + id, position.y);
            PlayerPrefs.SetFloat(PlayerPrefsRealmCameraPositionZ + id, position.z);
            PlayerPrefs.SetFloat(PlayerPrefsRealmCameraZoom + id, zoom);
            SaveChanges();
        }

        public static void GetRealmCameraInfo(RealmModeType realmMode, string userName, out Vector3 position, out float zoom)
        {
            string id = RealmAndUserIdentifier(realmMode, userName);
            // Missing keys read as 0, so with nothing stored this returns a zero position and
            // zoom; HasRealmCameraInfo tells the two cases apart.
            position = new Vector3(PlayerPrefs.GetFloat(PlayerPrefsRealmCameraPositionX + id), PlayerPrefs.GetFloat(PlayerPrefsRealmCameraPositionY + id), PlayerPrefs.GetFloat(PlayerPrefsRealmCameraPositionZ + id));
            zoom = PlayerPrefs.GetFloat(PlayerPrefsRealmCameraZoom + id);
        }

        public static bool HasRealmCameraInfo(RealmModeType realmMode, string userName)
        {
            string id = RealmAndUserIdentifier(realmMode, userName);
            // Only the X key is checked, because SetRealmCameraInfo always writes all four.
            return PlayerPrefs.HasKey(PlayerPrefsRealmCameraPositionX + id);
        }

        // PRIVATE METHODS
        private static string RealmAndUserIdentifier(RealmModeType realmMode, string userName)
        {
            // Normal mode adds no prefix, so keys for Normal are just the encrypted name.
            string realmModeString = realmMode == RealmModeType.Normal ? string.Empty : realmMode.ToString();
            string encryptedName = Encryption.EncryptString(userName);
            return realmModeString + encryptedName;
        }

        private static void SaveChanges()
        {
            // Flushes PlayerPrefs to storage after each write here instead of waiting for the
            // application to quit.
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region ClientQuality
    public static class ClientQuality
    {
        public static QualityType DetectIOSQuality()
        {
            // Returns iPad4 on every call.
            return QualityType.iPad4;
        }

        public static QualityType GetWindowsQuality(int qualityLevelIndex)
        {
            // Index 0 is the lowest quality and 4 the highest, while the enum names count the
            // other way, so 3 gives Windows1High; any other index gives Default.
            switch (qualityLevelIndex)
            {
                case 0:
                    {
                        return QualityType.Windows4VeryLow;
                    }
                case 1:
                    {
                        return QualityType.Windows3Low;
                    }
                case 2:
                    {
                        return QualityType.Windows2Middle;
                    }
                case 3:
                    {
                        return QualityType.Windows1High;
                    }
                case 4:
                    {
                        return QualityType.Windows0VeryHigh;
                    }
                default:
                    {
                        return QualityType.Default;
                    }
            }
        }

        public static QualityType GetAndroidQuality(int qualityLevelIndex)
        {
            // Uses the same index scheme as the Windows mapping, with Android types.
            switch (qualityLevelIndex)
            {
                case 0:
                    {
                        return QualityType.Android4VeryLow;
                    }
                case 1:
                    {
                        return QualityType.Android3Low;
                    }
                case 2:
                    {
                        return QualityType.Android2Middle;
                    }
                case 3:
                    {
                        return QualityType.Android1High;
                    }
                case 4:
                    {
                        return QualityType.Android0VeryHigh;
                    }
                default:
                    {
                        return QualityType.Default;
                    }
            }
        }

        /// <summary>
        /// Inverse of GetWindowsQuality and GetAndroidQuality; OSXHigh also gives 3. Other types give -1.
        /// </summary>
        public static int GetQualityIndex(QualityType quality)
        {
            switch (quality)
            {
                case QualityType.Android0VeryHigh:
                case QualityType.Windows0VeryHigh:
                    return 4;
                case QualityType.Android1High:
                case QualityType.Windows1High:
                case QualityType.OSXHigh:
                    return 3;
                case QualityType.Android2Middle:
                case QualityType.Windows2Middle:
                    return 2;
                case QualityType.Android3Low:
                case QualityType.Windows3Low:
                    return 1;
                case QualityType.Android4VeryLow:
                case QualityType.Windows4VeryLow:
                    return 0;
                default:
                    // Default and any unlisted type map to -1, the same value QualityIndex uses as
                    // its Android default.
                    return -1;
            }
        }
    }
    #endregion
}
