/*
 * Abstract Unity base for client scenes: it guards the Unity lifecycle callbacks, runs a per-frame
 * update, handles touch input and talks to the server over HTTP. Outgoing orders go from
 * SendClientMessage into AckSendReceive, which calls back into AckSendReceiveSendFunction to issue
 * the HTTP request. Responses and errors arrive in OnReceive and OnError, are queued under a lock,
 * and are drained by ProcessServerMessages. That drain inflates "Z|" payloads, passes them through
 * AckSendReceive and hands the text to the subclass's ProcessServerMessage. Initialise(String)
 * must run before any send, since it creates the AckSendReceive.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Prime31;

namespace KingdomsClient
{
	/// <summary>
	/// Subclasses supply Initialise, which UnityStart calls once, and the string
	/// ProcessServerMessage, which receives each decoded server message. SendClientMessage and the
	/// pending-message properties use m_ackSendReceive without a null check, so Initialise(String)
	/// has to run before them.
	/// </summary>
	public abstract class ClientComponent : MonoBehaviour
	{
		public const float DuelDisplayTimeoutSeconds = 5f;
        public static float DuelDisplayTimeout = 0f;
		/// <summary>
		/// Shared by every instance and kept across scene changes; UnityUpdate creates it lazily
		/// from the "LoadingCamera" object, and InitialiseUI loads the "Loading" scene additively
		/// while it is still null.
		/// </summary>
		protected static LoadingPanel ms_loadingPanel;
		/// <summary>
		/// FIFO of orders; FrameStepUpdate sends at most one per frame, and only when no message is
		/// in progress.
		/// </summary>
		private readonly List<string> m_queuedMessages = new List<string>();
		/// <summary>
		/// These three values are read only once, by Initialise(String) when it builds the
		/// AckSendReceive; later changes do not reach that instance.
		/// </summary>
		protected AckSendReceive m_ackSendReceive = null;
		protected Int32 m_baseSendDelay = 0;
		protected Int32 m_randomSendDelay = 0;
		protected Single m_resendMessageSeconds = 5; // Resending messages every 5 seconds.
        /// <summary>
        /// Filled by the HTTP callbacks and drained by ProcessServerMessages, both under
        /// lock(this).
        /// </summary>
        private readonly Queue<HTTPResponse> m_pendingServerMessages = new Queue<HTTPResponse>();
        /// <summary>
        /// Extra seconds added to the next frame's delta. Example: AddTime(10) with a real frame
        /// delta of 0.033 gives DeltaRealtime 10.033 and addedTime 10. It is cleared only after
        /// FrameStepUpdate returns normally.
        /// </summary>
        private static float ms_debugBigStepTime = 0.0f;
		/// <summary>
		/// Sum of every frame's DeltaRealtime since the last ResetTimeSinceConnect.
		/// </summary>
		private static float ms_timeSinceConnect = 0;
        public static string PreferredAlternativeSession = "Normal";
        private static readonly Dictionary<string, string> m_alternativeSessions = new Dictionary<string, string>();
		public bool ReloadScene { get; set; }
        /// <summary>
        /// Seconds, compared against Unix time in KeepMobileConnectionsAlive.
        /// </summary>
        private const int m_mobileConnectionKeepAliveInterval = 5;
        private int m_lastMobileConnectionKeepAlive = 0;
		private readonly DynamicTextureManager m_dynamicTextureManager = new DynamicTextureManager();
        protected abstract void Initialise();
        protected abstract Boolean ProcessServerMessage(String message);
        public DynamicTextureManager DynamicTextureManager { get { return m_dynamicTextureManager; } }
        public MessageBar MessageBar { get; private set; }
        public MessageBar LiveOpsMessageBar { get; private set; }

        public static string TWASID { get; set; }
        public static string PushNotificationToken { get; set; }

		public static Dictionary<string, string> AlternativeSessions { get { return m_alternativeSessions; } }

		public static float TimeSinceConnect { get { return ms_timeSinceConnect; } }

        public static Transform UIRoot { get; private set; }

        /// <summary>
        /// Each Unity entry point below routes exceptions to HandleException, which logs the
        /// exception and quits the application.
        /// </summary>
        public void Awake()
        {
            try
            {   UnityAwake();
            }
            catch (Exception exception)
            {   HandleException(exception);
            }
        }

        public void Start()
        {
            try
            {   UnityStart();
            }
            catch (Exception exception)
            {   HandleException(exception);
            }
        }

        public void Update()
        {
            try
            {
                UnityUpdate();
            }
            catch (Exception exception)
            {   HandleException(exception);
            }
        }

        /// <summary>
        /// Calls only the parameterless FrameStepPostUpdate overload.
        /// </summary>
        public void LateUpdate()
        {
            try
            {   FrameStepPostUpdate();
            }
            catch (Exception exception)
            {   HandleException(exception);
            }
        }

        /// <summary>
        /// "Quit" is sent only when the subclass reports a connection, because the base
        /// IsConnectedToServer is false. Teardown then runs in this order: HTTP disconnect, the
        /// subclass hook, then Destroy.
        /// </summary>
        public void OnApplicationQuit()
        {
            if (IsConnectedToServer)
            {   SendClientMessage("Quit");
            }

            WebRequest.DisconnectAll();

            ApplicationQuit();
            Destroy();
        }

        public virtual void GlobalOnButtonClicked(UIButton button)
        {
        }

		/// <summary>
		/// Returns the id that AckSendReceive assigns to the message; the optional callback is
		/// handed to AckSendReceive unchanged.
		/// </summary>
		public Int32 SendClientMessage(String message, AckSendReceive.SendCompleteCallback sendCompleteCallback = null)
		{
            Int32 id;

			m_ackSendReceive.SendMessage(message, out id, sendCompleteCallback);

			return id;
		}

		/// <summary>
		/// The added time is consumed by the next UnityUpdate; repeated calls within one frame add
		/// up.
		/// </summary>
		public static void AddTime(Single secondsToAdd)
		{
			ms_debugBigStepTime += secondsToAdd;
		}

		public bool HasPendingMessage { get { return m_ackSendReceive.HasMessageInProgress; } }
		public bool HasBlockingPendingMessage { get { return m_ackSendReceive.HasBlockingMessageInProgress; } }

		public virtual void OnApplicationFocus(Boolean focus)
		{
		}

        public void ResetAcksendReceive()
        {
            m_ackSendReceive.CancelMessageInProgress();
        }

        protected bool Destroyed { get; private set; }
        protected string AckSendReceiveAddress { get; private set; }
        protected virtual Boolean IsConnectedToServer { get { return false; } }

        public Single DeltaRealtime { get; private set; }

        /// <summary>
        /// Sends a ping order straight through SendHTTPMessage, bypassing AckSendReceive, once more
        /// than 5 whole seconds have passed. Example: last ping at 1000, a call at 1005 does
        /// nothing and a call at 1006 sends. The stored time starts at 0, so the first call always
        /// sends.
        /// </summary>
        protected void KeepMobileConnectionsAlive()
        {
            Int32 time = TimeHelpers.GetUnixTime();

            if (time > m_lastMobileConnectionKeepAlive + m_mobileConnectionKeepAliveInterval)
            {               
                SendHTTPMessage(AckSendReceiveAddress, "/?send.c&compression=1&session=" + Client.ClientSettings.SessionID + "&order=ping");
                m_lastMobileConnectionKeepAlive = time;
            }
        }

		protected virtual void FrameStepPostUpdate() { }
        protected virtual void FrameStepPostUpdate(Single deltaGameTime) { }

		protected virtual void ApplicationQuit() { }

        protected static String PushNotificationClientDeviceType
        {
            get { return "Android"; }
        }

        protected static String ClientDevice
        {
            get { return Client.IsAndroid ? SystemInfo.deviceModel : ClientFullDeviceInfo; }
        }

        /// <summary>
        /// Calls static Java methods on an Android plugin class and joins manufacturer, device and
        /// model with "@"; the using block disposes the Java class reference.
        /// </summary>
        protected static String ClientFullDeviceInfo
        {
            get
            {
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.briledex.twdandroidplugin.TWDHelpers"))
                {
                    String manufacturer = unityPlayer.CallStatic<String>("DeviceManufacturer");
                    String device = unityPlayer.CallStatic<String>("Device");
                    String deviceModel = unityPlayer.CallStatic<String>("DeviceModel");
                    
                    return manufacturer + "@" + device + "@" + deviceModel;
                }
            }
        }

        /// <summary>
        /// Setting Destroyed makes UnityUpdate stop after its resize check. The push-registration
        /// handlers removed here are the ones added in UnityStart.
        /// </summary>
        public virtual void Destroy() 
        {
			Resources.UnloadUnusedAssets();
            UIPanel.ReleaseLists();
			m_dynamicTextureManager.Destroy();
            Destroyed = true;

			GoogleCloudMessagingManager.registrationFailedEvent -= GoogleCloudMessagingManager_registrationFailedEvent;
			GoogleCloudMessagingManager.registrationSucceededEvent -= GoogleCloudMessagingManager_registrationSucceededEvent;
        }

        /// <summary>
        /// Loads a prefab by resource name, instantiates it under Client.Instance.SetupsGroup and
        /// returns its component of type T.
        /// </summary>
        protected static T CreateSetup<T>(String resourceName)
        {
			UnityEngine.Object resourceObject = Resources.Load(resourceName);

            GameObject setupObject = (GameObject)UnityEngine.Object.Instantiate(resourceObject);
            setupObject.transform.parent = Client.Instance.SetupsGroup;

            return setupObject.GetComponent<T>();
        }

        /// <summary>
        /// The address is kept for later sends and keep-alive pings. AckSendReceive gets
        /// AckSendReceiveSendFunction as its transport, so every send and resend becomes an HTTP
        /// request.
        /// </summary>
        protected void Initialise(String ackSendReceiveAddress)
        {
            AckSendReceiveAddress = ackSendReceiveAddress;
            m_ackSendReceive = new AckSendReceive(0, m_resendMessageSeconds, m_baseSendDelay, m_randomSendDelay, AckSendReceiveSendFunction);
        }

        /// <summary>
        /// Sending only when nothing is in progress keeps the queued orders in FIFO order, one in
        /// flight at a time. Ack timeouts and message bars advance by real time, not game time.
        /// </summary>
        protected virtual void FrameStepUpdate(Single deltaRealtime, Single addedTime)
        {
            // Send queued messages if there is no message in progress.
            if (!HasPendingMessage && m_queuedMessages.Count > 0)
            {
                String message = m_queuedMessages[0];
                m_queuedMessages.RemoveAt(0);
                SendClientMessage(message);
            }

            // Update the ackSendReceive timeouts.
			if (m_ackSendReceive != null)
				m_ackSendReceive.Update(deltaRealtime);

			if (MessageBar != null)
				MessageBar.FrameStepUpdate(deltaRealtime);

			if (LiveOpsMessageBar != null)
				LiveOpsMessageBar.FrameStepUpdate(deltaRealtime);
        }

        /// <summary>
        /// Builds a plain http URL by concatenating the address and the path; both the success and
        /// error callbacks end up enqueueing into m_pendingServerMessages.
        /// </summary>
        protected void SendHTTPMessage(String serverAddress, String message)
        {
            WebRequest.Send("http://" + serverAddress + message, OnError, OnReceive, null);
        }

		protected delegate void ProcessServerMessageErrorCallback(String message); 
		/// <summary>
		/// Drains every queued response while holding the lock, so HTTP callbacks that arrive
		/// during the subclass's processing wait until the drain ends. Returns true if the subclass
		/// reported handling at least one message.
		/// </summary>
		protected Boolean ProcessServerMessages(ProcessServerMessageErrorCallback errorCallback = null)
        {
            Boolean anyMessage = false;

            lock (this)
            {
                while (m_pendingServerMessages.Count > 0)
                {
                    HTTPResponse response = m_pendingServerMessages.Dequeue();

                    // Any non-200 response or empty body goes to errorCallback instead, including
                    // the 404 response that OnError creates when none was given.
                    if (response.Code == 200 && response.BytesRead > 0)
                    {               
                        if (ProcessServerMessage(response.Request, response.Bytes))
                        {
                            anyMessage = true;
                        }              
                    }
					else if (errorCallback != null)
					{
						errorCallback(response.Message);
					}
                }
            }

            return anyMessage;
        }
        
        /// <summary>
        /// Forces the UI root to a fixed 1080 height. The MessageBarNode must exist because its
        /// transform is used unchecked, whereas the live-ops bar is optional and stays null when
        /// its node is missing.
        /// </summary>
        protected virtual void InitialiseUI()
        {
            // NGUI sends events that hit no widget to this object, which is how OnPress, OnDrag
            // and OnScroll below receive them.
            UICamera.fallThrough = gameObject;

            UIRoot = GameObject.Find("UIRoot").transform;
            UIRoot.GetComponent<UIRoot>().minimumHeight = 1080;
            UIRoot.GetComponent<UIRoot>().maximumHeight = 1080;
            UIRoot.GetComponent<UIRoot>().manualHeight = 1080;

            if (ms_loadingPanel == null)
            {   Application.LoadLevelAdditive("Loading");
            }

			Transform transform = TransformHelpers.FindIncludingInactive(UIRoot, "MessageBarNode");
			MessageBar = new MessageBar(transform.gameObject);

			transform = TransformHelpers.FindIncludingInactive(UIRoot, "LiveOpsMessageBarNode");			
			if (transform != null)
				LiveOpsMessageBar = new MessageBar(transform.gameObject);
		}

		/// <summary>
		/// The message is parsed case-insensitively as a LocalizedStringID name. When it parses to
		/// a value other than None, the localized text replaces it; otherwise, including on parse
		/// failure, the raw text is shown on the login screen.
		/// </summary>
		protected static void ReturnToLogin(String message)
		{
			if (Login.InitialMessageToShow == null)
				Login.InitialMessageToShow = String.Empty;

			LocalizedStringID errorMessageID = LocalizedStringID.None;
			try
			{
				errorMessageID = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), message, true);
			}
			catch (Exception)
			{
			}
            
            if (errorMessageID != LocalizedStringID.None)
            {
                message = Client.Instance.LanguageManager.GetLocalizedString(errorMessageID);
            }
			
            Login.InitialMessageToShow = message;
			Client.Instance.GotoLogin();
		}

        protected void ResetTimeSinceConnect()
        {
            ms_timeSinceConnect = 0;
        }

		public virtual void OnFingerDown(Vector2 position, Int32 touchID) { }
		protected virtual void OnFingerUp(Vector2 position, Int32 touchID, Boolean drag) { }
		protected virtual void OnFingerDragged(Vector2 position, Int32 touchID) { }
		protected virtual void OnFingerScroll(Vector2 position, Single delta) { }

		public static LoadingPanel LoadingPanel { get { return ms_loadingPanel; } }
        /// <summary>
        /// While true, OnPress and OnDrag ignore input.
        /// </summary>
        private static Boolean IsLoading { get { return (ms_loadingPanel != null && !ms_loadingPanel.IsHidden) || Client.TextureReconnect != null; } }

        private static void HandleException(Exception exception)
        {
			Debug.LogException(exception);
            Application.Quit();
        }

        /// <summary>
        /// The "BA" scene-name test selects the quality settings. The stored screen size is the
        /// baseline for resize detection in UnityUpdate.
        /// </summary>
        private void UnityAwake()
		{
			GC.Collect();

            Time.timeScale = 1;

            Client.Instance.ActiveComponent = this;

            if (Client.Instance.OptionsSettingsPendient)
            {   Client.Instance.OptionsSettings = Client.Instance.OptionsSettingsNew;
            }

            Client.SetQualitySettings(Application.loadedLevelName.Contains("BA"));
            Client.Instance.OptionsSettingsPendient = false;

            ReloadScene = false;

			m_screenWidth = Screen.width;
			m_screenHeight = Screen.height;

            NGUIHelpers.ResetUIScale();
            InitialiseUI();

            // Turn off vsync, target 30fps.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;

        }

		private void GoogleCloudMessagingManager_registrationSucceededEvent(string token)
		{
			PushNotificationToken = token;
		}
		 
		private void GoogleCloudMessagingManager_registrationFailedEvent(string error)
		{
		}

		/// <summary>
		/// The drag threshold is a fraction of screen height chosen by subclass type; for example,
		/// 0.02 on a 1080-pixel screen gives 21.6 pixels. When neither type matches it stays 0, so
		/// any movement counts as a drag.
		/// </summary>
		private void UnityStart()
        {
			GoogleCloudMessagingManager.registrationFailedEvent += GoogleCloudMessagingManager_registrationFailedEvent;
			GoogleCloudMessagingManager.registrationSucceededEvent += GoogleCloudMessagingManager_registrationSucceededEvent;
			GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");
			GoogleCloudMessaging.checkForNotifications();

            if (this as ClientBattle)
            {
                m_minMoveDrag = Client.ClientSettings.MinMoveToDragBattle * Screen.height;
            }
            if (this as ClientRealm)
            {
                m_minMoveDrag = Client.ClientSettings.MinMoveToDragRealm * Screen.height;
            }


			Initialise();

            SimpleProfiler.FrameCountForAverage = 1;
            // Sets the baseline for the first frame's delta, so that delta is measured from Start
            // rather than from launch.
            m_realtimeSinceStartup = Time.realtimeSinceStartup;

        }

        private void UnityUpdate()
        {
			// Outside "BA" scenes, UI scaling is rebuilt when width and height both differ from
			// the stored size.
			if (!Application.loadedLevelName.Contains("BA") && Screen.width != m_screenWidth && Screen.height != m_screenHeight) 
			{
				m_screenWidth = Screen.width;
				m_screenHeight = Screen.height;
				NGUIHelpers.ResetUIScale();
				InitialiseUI();
			}

            if (Destroyed)
            {   return;
            }

			if (ms_loadingPanel == null)
			{   
				GameObject gameObject = GameObject.Find("LoadingCamera");
				if (gameObject != null)
				{   ms_loadingPanel = new LoadingPanel(gameObject.GetComponent<Camera>());
				}
			}

            float currentTime = Time.realtimeSinceStartup;
            // Real elapsed time plus any debug time added through AddTime.
            DeltaRealtime = (currentTime - m_realtimeSinceStartup) + ms_debugBigStepTime;
            m_realtimeSinceStartup = currentTime;

            m_dynamicTextureManager.FramestepUpdate(false);

            try
            {
                FrameStepUpdate(DeltaRealtime, ms_debugBigStepTime);
                ms_debugBigStepTime = 0.0f;
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }

            // Accumulated even when FrameStepUpdate threw, since HandleException does not rethrow.
            ms_timeSinceConnect += DeltaRealtime;
        }

        private void OnReceive(String message, HTTPResponse response)
        {
            lock (this)
            {   m_pendingServerMessages.Enqueue(response);
            }
        }

        /// <summary>
        /// A missing response is replaced with a 404 "ERROR" response of 0 bytes, so the failure
        /// still reaches the errorCallback of ProcessServerMessages.
        /// </summary>
        private void OnError(String message, HTTPResponse response)
        {
			if (response == null)
				response = HTTPResponse.CreateResponse(404, "ERROR", 0);

            lock (this)
            {   m_pendingServerMessages.Enqueue(response);
            }
        }

        /// <summary>
        /// A body that starts with 'Z','|' is zlib data after those two bytes and is decoded as
        /// ASCII; other bodies use Encoding.Default. A response with no request goes through
        /// AckSendReceive only when it starts with "Msg" or "Ack", while replies to "/?send.c"
        /// always do. A null result from ReceiveMessage means nothing is handed to the subclass.
        /// </summary>
        private Boolean ProcessServerMessage(String request, Byte[] inputBytes)
        {
			String message = Encoding.Default.GetString(inputBytes);

            // Bodies shorter than 2 bytes are dropped and count as unhandled.
            if(inputBytes.Length < 2)
            {
                return false;
            }
            if (inputBytes[1] == '|' && inputBytes[0] == 'Z')
            {
                Byte[] compressedBytes = new Byte[inputBytes.Length - 2];
                Buffer.BlockCopy(inputBytes, 2, compressedBytes, 0, compressedBytes.Length);            


            	byte[] decompressedBytes = ZLIBW.Decompress(compressedBytes);
				message = System.Text.Encoding.ASCII.GetString(decompressedBytes);
            }

            if (request == null)
            {
                if (message.StartsWith("Msg") || message.StartsWith("Ack"))
                {
                    message = m_ackSendReceive.ReceiveMessage(message);
                }
            }
            else if (request.Contains("/?send.c"))
            {       
                message = m_ackSendReceive.ReceiveMessage(message);
            }

            Boolean anyMessage = false;

            if (message != null)
            {
                anyMessage = ProcessServerMessage(message);             
            }

            return anyMessage;
        }

        /// <summary>
        /// The id is not used; the message is URL-escaped into the order parameter together with
        /// the session id.
        /// </summary>
        private void AckSendReceiveSendFunction(int id, string message)
        {
            SendHTTPMessage(AckSendReceiveAddress, "/?send.c&compression=1&session=" + Client.ClientSettings.SessionID + "&order=" + WWW.EscapeURL(message));
        }

		// Touch events
        public void OnPress(Boolean isDown)
        {
            if (IsLoading)
            {   return;
            }

            Int32 touchID = UICamera.currentTouchID;

            if (UICamera.currentScheme == UICamera.ControlScheme.Mouse && touchID != -1)
            {   return;
            }

            Vector2 touchPosition = UICamera.lastTouchPosition; 

            if (isDown)
            {
                m_fingerDrag = false;
                m_fingerDownPosition = touchPosition;
                OnFingerDown(touchPosition, touchID);
            }
            else
            {   OnFingerUp(touchPosition, touchID, m_fingerDrag);
            }
        }

        private Vector2 m_fingerDownPosition;
        private float m_realtimeSinceStartup;
        /// <summary>
        /// A drag starts only once the touch has moved more than m_minMoveDrag from the press
        /// point, and it stays a drag until the next press. OnFingerDragged receives the frame
        /// delta, not the position.
        /// </summary>
        private void OnDrag(Vector2 delta)
        {
            if (IsLoading)
            {   return;
            }
            Int32 touchID = UICamera.currentTouchID;

            if (UICamera.currentScheme == UICamera.ControlScheme.Mouse && touchID != -1)
            {   return;
            }

            Vector2 touchPosition = UICamera.lastTouchPosition;

			if (!m_fingerDrag)
			{
				if ((touchPosition - m_fingerDownPosition).magnitude > m_minMoveDrag)
				{	m_fingerDrag = true;
				}
			}

			if (m_fingerDrag)
			{	OnFingerDragged(delta, touchID);
			}
        }

        /// <summary>
        /// Unlike press and drag, scrolling is not blocked by IsLoading.
        /// </summary>
        private void OnScroll(float delta)
        {
            OnFingerScroll(UICamera.lastTouchPosition, delta);
        }

		private Boolean m_fingerDrag;
		private Single m_minMoveDrag;
		private Int32 m_screenWidth;
		private Int32 m_screenHeight;
	}
}
