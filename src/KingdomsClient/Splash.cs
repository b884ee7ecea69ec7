using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Shows the TWBK logo as the game starts.
    /// </summary>
    public class Splash : MonoBehaviour
    {
        public float WaitingTime = 3.0f;

        public void Awake()
        {
            // The Kingdoms logo is shown with a tag line added below it that is language specific
            Language language = ClientProfile.Language;
            // French is used when the profile chooses it, or when no language is chosen yet and
            // the device is set to French. Every other case gets English.
            bool useFrench = language == Language.French || (language == Language.None && Application.systemLanguage == SystemLanguage.French);

            Transform cameraTransform = GameObject.Find("Camera").transform;
            GameObject splashTagLine = TransformHelpers.FindIncludingInactive(cameraTransform, useFrench ? "SplashTextFrench" : "SplashTextEnglish").gameObject;
            splashTagLine.SetActive(true);

            // Sets the y position of the tag line
            GUITexture guiTexture = splashTagLine.GetComponent<GUITexture>();
            Rect pixelInset = guiTexture.pixelInset;
            // Integer division: a height of 1080 gives -540 + 10 = -530.
            pixelInset.y = -Screen.height / 2 + 10;
            guiTexture.pixelInset = pixelInset;
        }

        public void Update()
        {
            // Decrement the count down timer (maximum step is 0.1 sec).
            WaitingTime -= Mathf.Min(0.1f, Time.deltaTime);

            if (WaitingTime <= 0.0f)
            {
                Application.LoadLevel("Login");
            }
        }
    }
}
