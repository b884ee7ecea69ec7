/*
 * Drives the realm's top-down camera from two values: a look-at point on the ground and a
 * normalised zoom, where 0 is closest and 1 is farthest. These values set the camera's angle and
 * distance, the fog, the depth of field and where the ambient particles sit. Drag calls, Zoom and
 * pinch touches read in Update supply player input, TryBeginPan supplies scripted moves, and a
 * small state machine in Update picks idle, locked, autopilot or inertia behaviour. Every Update
 * ends in CollideInsideLimits, which measures the view's footprint, pushes LookAtPos back inside
 * the limit boxes built by SetBoundaries and rewrites the transform. SetSeason copies background
 * colour, permitted post effects and a fog pair from a per-season template camera.
 */
using KingdomsRealm;
using UnityEngine;
using UnityEngine.Rendering;

namespace KingdomsClient
{
    /// <summary>
    /// Built once, then driven by calling Update every frame; the camera transform is written only
    /// by UpdateCameraTransform, which is reached from Set and from the collision pass at the end
    /// of each Update.
    /// </summary>
    public class RealmCamera
    {
        /// <summary>
        /// Raised from UpdateCameraTransform, and only on calls where the camera's position or
        /// rotation actually changed.
        /// </summary>
        public delegate void OnCameraMoved();

        /// <summary>
        /// Invoked once when an autopilot pan reaches AutoPilotEnd, after the state has been
        /// restored; the stored reference is cleared right after the call.
        /// </summary>
        public delegate void OnCameraPanComplete();

        /// <summary>
        /// Set for each pan by TryBeginPan; only PanIsBlocking reads it, and only while a pan is
        /// running.
        /// </summary>
        private bool m_panBlocksSelections;
        private readonly OnCameraMoved m_onCameraMoved;
        private readonly Transform m_cameraTransform;
        /// <summary>
        /// Distance from the camera to the ground along its view ray in the starting pose; this is
        /// the distance used at NormalisedZoom 1.
        /// </summary>
        private readonly float m_maximumCameraDistance;
        /// <summary>
        /// Pitch of the starting pose, used as the zoomed-out end of the angle blend.
        /// </summary>
        private readonly float m_maximumCameraAngle;
        /// <summary>
        /// Look-at position from the last collision pass that needed no correction; always paired
        /// with m_cameraBoundsLast.
        /// </summary>
        private Vector3 m_lookatPositionLast;
        /// <summary>
        /// m_zoomDelta2 is this frame's raw zoom request, overwritten by each Zoom call and zeroed
        /// in Update; m_zoomDelta is the smoothed per-frame change actually added to
        /// NormalisedZoom.
        /// </summary>
        private float m_zoomDelta2, m_zoomDelta;
        /// <summary>
        /// Pan endpoints keep the ground position in x and z and carry the zoom level in y, so a
        /// single Lerp blends position and zoom together.
        /// </summary>
        private Vector3 m_panTarget;
        private float m_panTimePassed;
        private Vector3 m_panStartPos;
        private float m_panTime;
        private CameraStateType m_cameraState;
        /// <summary>
        /// m_deltaVelocity is the inertia velocity on the ground plane in units per second;
        /// m_velocityDirection is its direction when drag input last set it, and the glide stops
        /// once the velocity turns more than 90 degrees away from it.
        /// </summary>
        private Vector3 m_deltaVelocity, m_velocityDirection;
        /// <summary>
        /// State in effect when the current pan began; AutoPilotEnd returns to InputLocked only if
        /// this was InputLocked.
        /// </summary>
        private CameraStateType m_previousState;
        private OnCameraPanComplete m_onPanComplete;
        /// <summary>
        /// Seconds left before the ambient snow particles are rolled again.
        /// </summary>
        private float m_particleTime;
        private bool m_zoomTouch;
        private float m_zoomTouchDistancePrev;
        private Camera m_camera;
        /// <summary>
        /// Fog start (x) and end (y) distances: the far pair applies fully zoomed out, the near
        /// pair fully zoomed in.
        /// </summary>
        private Vector2 m_fogCameraFar, m_fogCameraNear;
        private Easing.Equation m_fogEasing;

        /// <summary>
        /// Index, 0 or 1, of the limit box that last corrected the view in the two-box pass; that
        /// pass starts from this box.
        /// </summary>
        private int lastBBCollide;
        /// <summary>
        /// Footprint of the view at look-at height from the last collision pass that needed no
        /// correction.
        /// </summary>
        private Bounds m_cameraBoundsLast;
        /// <summary>
        /// Screen-space drag delta that Pan turns into velocity, but only when m_dragEnable is set.
        /// </summary>
        private Vector2 m_dragDelta;
        private bool m_dragEnable;
        /// <summary>
        /// Multiplier on inertia damping: 0.25 after a flick or a stall, 1.5 from the private Drag
        /// overload, and 0 when a drag ends on a resting finger.
        /// </summary>
        private float m_damperMod;
        private GameObject m_groundDepth;
        private ScreenOverlayFakeFog m_fakeFog;
        private readonly ClientRealmState m_realmState;
        private bool m_zoomUsed;
        private float m_zoomTime;
        /// <summary>
        /// Time of the last accepted drag update; Drag and EndDrag measure their gaps against it.
        /// </summary>
        private float m_dragTime;
        /// <summary>
        /// Touch position at the last accepted drag update, used for the dead-zone test when a drag
        /// stalls.
        /// </summary>
        private Vector2 m_position;
        /// <summary>
        /// Created only when the realm renders below full screen size; Destroy releases it.
        /// </summary>
        private DynamicTexture m_RenderTexture;

        /// <summary>
        /// Index names for the four-entry offset and normal-direction arrays used in the collision
        /// code.
        /// </summary>
        private enum LimitsType
        {
            Left,
            Right,
            Down,
            Up
        }

        /// <summary>
        /// ChangeState only assigns the value, so entering a state has no side effects; the
        /// per-state work is done in Update.
        /// </summary>
        private enum CameraStateType
        {
            Idle,
            InputLocked,
            AutoPilotBegin,
            AutoPilotLoop,
            AutoPilotEnd,
            InertiaLoop,
            MoveLoop
        }

        /// <summary>
        /// Two limit boxes on the ground plane, both set by SetBoundaries; the collision code
        /// clamps the view to their union and to each box on its own.
        /// </summary>
        private readonly Bounds[] m_AABBLimits = { default(Bounds), default(Bounds) };
        /// <summary>
        /// Paths looked up with GameObject.Find on every UpdateParticles call; changing them
        /// changes which season particles follow the camera.
        /// </summary>
        private string m_nameCameraParticle = "Season/Particles Camera";
        private string m_nameCameraParticleSnow = "Season/Particles Camera/RE_snow/RE_snow";

        public RealmCamera(ClientRealmState realmState, Camera camera,
            OnCameraMoved onCameraMoved, ClientRealm realm, ClientRegionGrid regionGrid)
        {
            m_camera = camera;
            m_realmState = realmState;
            // A render texture is requested only when either axis of RealmRenderSize is below 1;
            // the manager calls CreateRenderTexture to build it.
            if (Client.PlatformQualitySettings.RealmRenderSize.x < 1f || Client.PlatformQualitySettings.RealmRenderSize.y < 1f)
            {
                m_RenderTexture = realm.DynamicTextureManager.CreateTexture(CreateRenderTexture);
            }

            camera.depthTextureMode = Client.PlatformQualitySettings.WaterEdge
                ? DepthTextureMode.Depth
                : DepthTextureMode.None;
            if (!Client.PlatformQualitySettings.HighQuality)
            {
                m_camera.hdr = false;
            }
            m_camera.clearFlags = CameraClearFlags.SolidColor;

            ParticlesDirty = false;

            m_onCameraMoved = onCameraMoved;

            m_cameraTransform = camera.transform;
            // Distance along the view ray from the starting height down to y = 0. Example: a
            // height of 20 with forward.y of -0.5 gives 40.
            m_maximumCameraDistance = m_cameraTransform.localPosition.y / Mathf.Abs(m_cameraTransform.forward.y);
            m_maximumCameraAngle = m_cameraTransform.localRotation.eulerAngles.x;
            NormalisedZoom = 1f;
            // Ground point at the view centre in the starting pose: z moves forward by the view
            // ray's z travel down to y = 0, while x stays at the camera's x. Example: position (5,
            // 20, 0) and forward (0, -0.5, 0.866) give (5, 0, 34.64).
            LookAtPos = new Vector3(m_cameraTransform.position.x, 0,
                m_cameraTransform.position.z +
                (m_cameraTransform.forward.z * m_cameraTransform.position.y) /
                Mathf.Abs(m_cameraTransform.forward.y));
            // Seeds the last accepted look-at so the first collision pass has a reference.
            m_lookatPositionLast = LookAtPos;

            // This can be null here; Update looks it up again while it is missing, because
            // SetSeason replaces post effects.
            m_fakeFog = m_camera.gameObject.GetComponent<ScreenOverlayFakeFog>();

            UpdateParticles();
            DepthOfFieldUpdate();

            // The ground depth quad is sized from the region width: three widths along x and two
            // along z. The y component is not read by CreateGroundDepth.
            CreateGroundDepth(new Vector3(regionGrid.WorldRegionSizeX * 3, 100, regionGrid.WorldRegionSizeX * 2),
                realm.EffectsGroupNode);
            // The limits must exist before the first Update, whose collision pass reads them.
            SetBoundaries(regionGrid);

            ChangeState(CameraStateType.Idle);
        }

        public float NormalisedZoom { get; private set; }
        public Vector3 LookAtPos { get; private set; }

        public bool ParticlesDirty { private get; set; }

        /// <summary>
        /// True when a pan is in progress.
        /// </summary>
        public bool IsPanning
        {
            get
            {
                return m_cameraState == CameraStateType.AutoPilotBegin ||
                    m_cameraState == CameraStateType.AutoPilotLoop;
            }
        }

        /// <summary>
        /// True when a pan is in progress and the pan is blocking selections.
        /// </summary>
        public bool PanIsBlocking { get { return IsPanning && m_panBlocksSelections; } }

        public string NameCameraParticle
        {
            get { return m_nameCameraParticle; }
            set { m_nameCameraParticle = value; }
        }

        public string NameCameraParticleSnow
        {
            get { return m_nameCameraParticleSnow; }
            set { m_nameCameraParticleSnow = value; }
        }

        public bool ZoomUsed
        {
            get { return m_zoomUsed; }
            // Setting true records the time; setting false clears the flag only once more than 0.3
            // s have passed since the last true. Example: true at 10.0 s and false at 10.2 s
            // leaves it true, while false at 10.4 s clears it.
            set
            {
                if (value == true)
                {
                    m_zoomTime = Time.time;
                    m_zoomUsed = true;
                }
                else
                {
                    if ((Time.time - m_zoomTime) > 0.3f)
                        m_zoomUsed = false;
                }
            }
        }

        // Returns true as long as the given position is inside the camera limits, including the radius
        public bool IsInsideLimits(Vector3 pos, float radius)
        {
            // Tests against the footprint from the last uncorrected collision pass, not the limit
            // boxes, and checks only x and z.
            if (pos.x < m_cameraBoundsLast.min.x - radius)
                return false;
            if (pos.z < m_cameraBoundsLast.min.z - radius)
                return false;
            if (pos.x > m_cameraBoundsLast.max.x + radius)
                return false;
            if (pos.z > m_cameraBoundsLast.max.z + radius)
                return false;

            return true;
        }

        /// <summary>
        /// True when the camera can be controlled by input.
        /// </summary>
        public bool Controllable
        {
            get
            {
                // Input control is off while locked, while the camera instructor is processing,
                // and in each of the three autopilot states.
                return !IsInputLocked && !m_realmState.CameraInstructor.IsProcessingInstructions &&
                    m_cameraState != CameraStateType.AutoPilotBegin &&
                    m_cameraState != CameraStateType.AutoPilotLoop &&
                    m_cameraState != CameraStateType.AutoPilotEnd;
            }
        }

        /// <summary>
        /// True when the force input lock is true, or the camera is panning.
        /// </summary>
        public bool IsInputLocked
        {
            private get { return m_cameraState == CameraStateType.InputLocked; }
            set
            {
                // Setting false always moves to Idle, so it also cancels a running pan or inertia
                // glide; a cancelled pan's completion callback is not called at that point.
                var camState = value ? CameraStateType.InputLocked : CameraStateType.Idle;
                ChangeState(camState);
            }
        }

        public RenderTexture CreateRenderTexture()
        {
            // Size is the screen size scaled by RealmRenderSize and truncated to whole pixels,
            // with no depth buffer and no mipmaps. Example: 1920×1080 at 0.5 gives 960×540.
            Camera.main.targetTexture = new RenderTexture((int)((float)Screen.width * Client.PlatformQualitySettings.RealmRenderSize.x),
                (int)((float)Screen.height * Client.PlatformQualitySettings.RealmRenderSize.y), 0,
                    RenderTextureFormat.ARGB32)
            {
                generateMips = false,
                useMipMap = false
            };

            // The UI camera switches to a solid clear and turns on the Render2Texture widget,
            // which shows the realm image drawn into the new target.
            var ocamera = GameObject.Find("UIRoot/UICamera");
            ocamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
            ocamera.transform.FindIncludingInactive("Render2Texture").gameObject.SetActive(true);
            ocamera.transform.FindIncludingInactive("Render2Texture").gameObject.GetComponent<UITexture>().mainTexture =
                Camera.main.targetTexture;

            return (Camera.main.targetTexture);
        }

        public void SetBoundaries(ClientRegionGrid regionGrid)
        {
            Vector2 regionSize = regionGrid.RegionWorldSize;
            // The vector is the full size of the region grid, and halving it for the centre puts
            // the box's min corner at the origin. Example: 100×100 regions in a 3×2 grid give a
            // box from (0,0,0) to (300,0,200).
            Vector3 boundsCenter = new Vector3(regionSize.x * regionGrid.RegionCountX, 0f,
                regionSize.y * regionGrid.RegionCountY);
            m_AABBLimits[0] = new Bounds(boundsCenter * 0.5f, boundsCenter);

            var cameraBorders = m_realmState.ClientRealm.CameraBorders;
            // Each side is pulled in by its border count times the hex cell width. Example:
            // CellWidth 2 and a Left of 5 move min.x from 0 to 10.
            m_AABBLimits[0].min += m_realmState.ClientHexGrid.CellWidth * cameraBorders.Left * Vector3.right;
            m_AABBLimits[0].max -= m_realmState.ClientHexGrid.CellWidth * cameraBorders.Right * Vector3.right;
            m_AABBLimits[0].min += m_realmState.ClientHexGrid.CellWidth * cameraBorders.Down * Vector3.forward;
            m_AABBLimits[0].max -= m_realmState.ClientHexGrid.CellWidth * cameraBorders.Up * Vector3.forward;

            // Both limit boxes end up identical here.
            m_AABBLimits[1] = m_AABBLimits[0];
        }

        public Bounds GetLimits()
        {
            return m_AABBLimits[0];
        }

        public void Destroy()
        {
            // Removes what the constructor and SetSeason attached: the ground depth quad, the post
            // effects copied onto the camera, and the reduced-size render target, whose removal
            // sends Camera.main back to drawing to the screen.
            if (m_groundDepth)
            {
                UnityEngine.Object.Destroy(m_groundDepth);
            }
            foreach (var posteffect in m_camera.gameObject.GetComponents<PostEffectsBase>())
            {
                // Destroy all postpro effects and let the season handle switching between them
                UnityEngine.Object.Destroy(posteffect);
            }
            if (m_RenderTexture != null)
            {
                Camera.main.targetTexture = null;
                m_RenderTexture.Destroy();
                m_RenderTexture = null;
            }
        }

        /// <summary>
        /// Copy season values to main camera
        /// </summary>
        public void SetSeason(SeasonType seasonType, CameraInfo info)
        {
            // Template cameras are found by name, for example "Main Camera " followed by the
            // season value; if none is found, the colour and post effects stay as they are and
            // only the fog pairs are reset.
            var cameraObject = GameObject.Find("Main Camera " + seasonType);
            if (cameraObject != null)
            {
                m_camera.backgroundColor = cameraObject.GetComponent<Camera>().backgroundColor;
                // Effects already on the camera are destroyed first, so effects from an earlier
                // season do not pile up.
                foreach (var posteffect in m_camera.gameObject.GetComponents<PostEffectsBase>())
                {
                    UnityEngine.Object.Destroy(posteffect);
                }

                // Copy postpro to main camera
                foreach (var posteffect in cameraObject.GetComponents<PostEffectsBase>())
                {
                    // Each effect type is copied only when its quality flag is on; the two depth
                    // of field types share one flag, as do the two bloom types and the two screen
                    // overlay types.
                    if (((posteffect as DepthOfField34) != null && Client.PlatformQualitySettings.PostProDepthOfField) ||
                        ((posteffect as DepthOfFieldScatter) != null && Client.PlatformQualitySettings.PostProDepthOfField) ||
                        ((posteffect as Bloom) != null && Client.PlatformQualitySettings.PostProBloom) ||
                        ((posteffect as FastBloom) != null && Client.PlatformQualitySettings.PostProBloom) ||
                        ((posteffect as ScreenOverlay) != null && Client.PlatformQualitySettings.PostProScreenOverlay) ||
                        ((posteffect as ScreenOverlayFakeFog) != null && Client.PlatformQualitySettings.PostProScreenOverlay) ||
                        ((posteffect as GlobalFog) != null && Client.PlatformQualitySettings.PostProGlobalFog) ||
                        ((posteffect as ContrastEnhance) != null && Client.PlatformQualitySettings.PostProContrastEnhance) ||
                        ((posteffect as ColorCorrectionCurves) != null && Client.PlatformQualitySettings.PostProColorCorrectionCurves) ||
                        ((posteffect as ColorCorrectionLut2) != null && Client.PlatformQualitySettings.PostProColorCorrectionLut))
                    {
                        GameObjectHelpers.CopyComponent(posteffect, m_camera.gameObject);
                    }
                }
            }

            // The far pair is whatever fog distances RenderSettings holds when this runs;
            // UpdateCameraTransform blends from it toward the near pair as zoom drops.
            m_fogCameraFar = new Vector2(RenderSettings.fogStartDistance, RenderSettings.fogEndDistance);
            if (info != null)
            {
                m_fogCameraNear = new Vector2(info.FogNear, info.FogFar);
                m_fogEasing = info.Curve;
            }
            else
            {
                // With no season info the near pair equals the far pair, so zooming leaves the fog
                // unchanged.
                m_fogEasing = Easing.Equation.Linear;
                m_fogCameraNear = m_fogCameraFar;
            }
        }

        public void UpdateCameraBoundariesWhenRegionGridChanged(ClientRegionGrid regionGrid, Vector3 position,
            bool panIntoNewArea)
        {
            SetBoundaries(regionGrid);
            if (panIntoNewArea)
            {
                // Pans to the position at full zoom-out over 2 s with selections blocked.
                // TryBeginPan returns false and does nothing if a pan is already running, and that
                // result is not checked here.
                TryBeginPan(position, 2f, 1f, null, true);
            }
        }

        #region methods

        public void Zoom(float v)
        {
            // Positive input lowers NormalisedZoom and moves the camera closer. Only the last call
            // before the next Update counts, because the value is overwritten rather than added
            // and Update zeroes it.
            m_zoomDelta2 = -v;
        }

        public void StartDrag()
        {
            // Returning to Idle stops an inertia glide and also ends a running pan before its
            // completion callback runs.
            ChangeState(CameraStateType.Idle);
            m_dragTime = Time.time;
        }

        public void Drag(Vector2 v, Vector3 lookAtPos)
        {
            // Multi-touch is left to the pinch zoom in Update.
            if (Input.touchCount > 1) { return; }

            // A gap of more than 0.25 s since the last accepted update counts as a stall: the
            // look-at point is left alone and velocity is cleared. The timer restarts only after
            // the touch moves beyond the dead zone from the last recorded position, and the next
            // call can then move the camera again.
            if (Time.time - m_dragTime > 0.25f)
            {
                // The dead zone is the setting times half the screen height. Example: 0.02 on a
                // 1080-pixel screen gives 10.8 pixels.
                var deadzone = Client.ClientSettings.MinMoveToDragRealm * Screen.height * 0.5f;
                if ((m_position - UICamera.lastTouchPosition).magnitude > deadzone)
                {
                    m_dragTime = Time.time;
                }
                m_deltaVelocity = Vector3.zero;
                m_damperMod = 0.25f;
                return;
            }

            // The caller supplies the new look-at point directly. The delta is kept only for the
            // inertia that EndDrag starts, and deltas of magnitude 0.1 or less are dropped.
            LookAtPos = lookAtPos;
            m_dragDelta = v.magnitude > 0.1f ? v : Vector2.zero;
            m_deltaVelocity = Vector3.zero;
            m_dragTime = Time.time;
            m_position = UICamera.lastTouchPosition;
        }

        public void EndDrag()
        {
            // Lets the next Pan call turn m_dragDelta into velocity.
            m_dragEnable = true;
            // A release within 0.1 s of the last drag update is a flick: the last delta is kept
            // for Pan to convert, with light damping. A later release means the finger rested, so
            // the delta is dropped and the damping multiplier is 0.
            if (Time.time - m_dragTime < 0.1f)
            {
                m_deltaVelocity = Vector3.zero;
                m_damperMod = 0.25f;
            }
            else
            {
                m_dragDelta = Vector2.zero;
                m_damperMod = 0;
            }
            ChangeState(CameraStateType.InertiaLoop);
        }

        public void Set(Vector3 lookAtPos, float zoom)
        {
            // Jumps with no easing and flattens y to 0. The zoom is stored as given and is clamped
            // to 0..1 only by the next Update.
            var normPos = lookAtPos;
            LookAtPos = new Vector3(normPos.x, 0, normPos.z);
            NormalisedZoom = zoom;
            CollideInsideLimits();
            UpdateCameraTransform();
        }

        public bool TryBeginPan(Vector3 target, float time, float zoom,
            OnCameraPanComplete onPanComplete, bool blockSelections = true)
        {
            // Any of the three autopilot states rejects the request and leaves the running pan
            // untouched.
            var panning = m_cameraState == CameraStateType.AutoPilotBegin ||
                m_cameraState == CameraStateType.AutoPilotLoop || m_cameraState == CameraStateType.AutoPilotEnd;
            if (panning) { return (false); }

            m_panBlocksSelections = blockSelections;
            m_panStartPos = LookAtPos;
            // Zoom is carried in y so that one Lerp in Update blends position and zoom.
            m_panStartPos.y = NormalisedZoom;
            m_panTarget = target;
            // A negative zoom means full zoom-out; any other value is clamped to 0..1. Example: -1
            // gives 1, 1.7 gives 1, and 0.4 stays 0.4.
            m_panTarget.y = zoom < 0 ? 1f : Mathf.Clamp01(zoom);
            m_panTime = time;
            m_panTimePassed = 0f;
            m_onPanComplete = onPanComplete;
            // Stored so AutoPilotEnd can go back to InputLocked when the pan started from a locked
            // camera.
            m_previousState = m_cameraState;
            ChangeState(CameraStateType.AutoPilotBegin);
            return (true);
        }

        #endregion

        public void Update()
        {
            // The applied change moves toward the request by min(1, 3·dt) each frame, and the
            // request is then cleared, so one Zoom call is spread over later frames. Example:
            // Zoom(0.1) at dt 0.02 applies -0.006, then -0.00564, each step 6% smaller, and the
            // steps add up to about -0.1.
            m_zoomDelta += (m_zoomDelta2 - m_zoomDelta) * Mathf.Min(1f, (Time.deltaTime * 3));
            m_zoomDelta2 = 0f;
            NormalisedZoom += m_zoomDelta;

            // Reaching either end of 0..1 also drops the remaining smoothed change, so it does not
            // keep pressing against the limit.
            if (NormalisedZoom > 1f)
            {
                NormalisedZoom = 1f;
                m_zoomDelta = 0;
            }
            if (NormalisedZoom < 0f)
            {
                NormalisedZoom = 0f;
                m_zoomDelta = 0;
            }

            // Looked up again while missing, because SetSeason destroys the post effects on this
            // camera and copies in new ones.
            if (!m_fakeFog)
            {
                m_fakeFog = m_camera.gameObject.GetComponent<ScreenOverlayFakeFog>();
            }
            if (m_fakeFog)
            {
                m_fakeFog.amount = NormalisedZoom;
            }

            UpdateParticles();
            DepthOfFieldUpdate();

            var realm = Client.Instance.ActiveComponent as ClientRealm;
            // Pinch zoom: the first frame with two touches only records the finger distance, and
            // later frames zoom by the change. Example: fingers 40 px further apart give
            // Zoom(0.2), which lowers the zoom and moves the camera closer.
            if (Input.touchCount >= 2 && realm != null && realm.ClientRealmState.CanDragCamera)
            {
                ZoomUsed = true;
                float distApart;
                var touch1 = Input.GetTouch(0).position;
                var touch2 = Input.GetTouch(1).position;
                distApart = Vector2.Distance(touch1, touch2);
                if (!m_zoomTouch)
                {
                    m_zoomTouchDistancePrev = distApart;
                    m_zoomTouch = true;
                }

                Zoom((distApart - m_zoomTouchDistancePrev) * 0.005f);
                m_zoomTouchDistancePrev = distApart;
            }
            else
            {
                // Reset so the next pinch records a fresh baseline instead of jumping from an old
                // distance.
                m_zoomTouch = false;
            }

            switch (m_cameraState)
            {
                case CameraStateType.Idle:
                    ControlKeyboard();
                    break;
                case CameraStateType.InputLocked:
                    // The realm cameras LookAtPos is controlled from elsewhere
                    break;
                // Begin lasts one Update: it resets the clock and switches to Loop, which starts
                // moving on the following Update.
                case CameraStateType.AutoPilotBegin:
                    m_panTimePassed = 0;
                    ChangeState(CameraStateType.AutoPilotLoop);
                    break;
                case CameraStateType.AutoPilotLoop:
                    var deltaTime = Time.deltaTime;
                    // A frame longer than 0.5 s, such as one after a hitch, advances the pan by a
                    // 30 FPS step instead, so the pan does not skip ahead.
                    if (deltaTime > 0.5f)
                    {
                        deltaTime = 0.033333335f; // FPS30
                    }
                    m_panTimePassed += deltaTime;
                    // Progress is eased with CubicInOut. Example: a 2 s pan after 1 s has linear
                    // progress 0.5, which eases to 0.5, so position and zoom are halfway. The
                    // target is re-clamped each frame by CollideReplaceTarget against the last
                    // accepted footprint.
                    var sourcePan = m_panTimePassed / m_panTime;
                    var linearPos = Mathf.Clamp01(sourcePan);
                    var transitPos = Easing.Function(Easing.Equation.CubicInOut, linearPos, 0f, 1f, 1f);
                    var startPos = m_panStartPos;
                    var panTarget = CollideReplaceTarget(new Vector3(m_panTarget.x, 0, m_panTarget.z));
                    var endPosZ = m_panTarget.y;
                    var tPos = Vector3.Lerp(startPos, new Vector3(panTarget.x, endPosZ, panTarget.z), transitPos);
                    NormalisedZoom = tPos.y;
                    // Zoom is taken from y, and y is then zeroed because LookAtPos stays on the
                    // ground plane.
                    tPos.y = 0f;
                    LookAtPos = tPos;
                    // Completion uses the unclamped progress, so the state changes on the frame
                    // the pan reaches or passes its duration; AutoPilotEnd runs on the next
                    // Update.
                    if (sourcePan >= 1f)
                    {
                        ChangeState(CameraStateType.AutoPilotEnd);
                    }
                    break;
                case CameraStateType.AutoPilotEnd:
                    // Returns to InputLocked only if the pan started locked; any other starting
                    // state, InertiaLoop included, ends in Idle.
                    var state = m_previousState == CameraStateType.InputLocked ?
                        CameraStateType.InputLocked : CameraStateType.Idle;
                    ChangeState(state);
                    m_deltaVelocity = Vector3.zero;
                    if (m_onPanComplete != null)
                    {
                        m_onPanComplete();
                        m_onPanComplete = null;
                    }
                    break;
                case CameraStateType.InertiaLoop:
                    // The glide continues while the velocity points within 90 degrees of its drag
                    // direction and a 0.1-unit box at the next position still touches a limit box;
                    // otherwise inertia ends in Idle.
                    ControlKeyboard();
                    Pan();
                    var lookAtPos = LookAtPos + m_deltaVelocity * 15.0f * Time.deltaTime;
                    if (Vector3.Angle(m_deltaVelocity, m_velocityDirection) <= 90
                        && Intersects(new Bounds(lookAtPos, new Vector3(0.1f, 0.1f, 0.1f))))
                    {
                        // Slow down
                        LookAtPos = lookAtPos;
                        // Each frame removes the fraction min(DampScale·m_damperMod·dt, 1) of the
                        // velocity. Example: DampScale 4, a multiplier of 0.25 and dt 0.02 remove
                        // 2%; a multiplier of 0 removes nothing.
                        var damping = m_deltaVelocity * Mathf.Min(ClientRealm.CameraSettings.DampScale * m_damperMod * Time.deltaTime, 1f);
                        m_deltaVelocity = m_deltaVelocity - damping;
                    }
                    else
                    {
                        // Just stop
                        m_deltaVelocity = Vector3.zero;
                        ChangeState(CameraStateType.Idle);
                    }
                    break;
            }
            // Runs in every state, so pans, drags and inertia are all held inside the limits, and
            // the camera transform is rewritten every frame.
            CollideInsideLimits();
        }

        #region private

        private void ControlKeyboard()
        {
        }

        private void Drag(float x, float y)
        {
            // Adds deltas up until the next Pan call and starts inertia with the highest damping
            // multiplier set anywhere in this class.
            m_damperMod = 1.5f;
            m_dragDelta += new Vector2(x, y);
            m_dragEnable = true;
            ChangeState(CameraStateType.InertiaLoop);
        }

        private void Pan()
        {
            if (m_dragEnable)
            {
                // Ground units per screen unit grow with camera height, so a drag moves the view
                // further when zoomed out; the sign is flipped so the look-at point moves against
                // the drag. Example: a height of 40 gives 0.03, so a 10-unit drag along x becomes
                // -0.3.
                float scale = ((0.00075f) * m_cameraTransform.position.y);
                var control = new Vector3(-m_dragDelta.x * scale, 0, -m_dragDelta.y * scale);
                // The per-frame offset becomes a per-second velocity and is added to any remaining
                // velocity; the result is capped at half of MaxVelocity while keeping its
                // direction.
                var velocity = control / Time.deltaTime * ClientRealm.CameraSettings.CameraVelocityScale + m_deltaVelocity;
                var maxVelocity = velocity.normalized * ClientRealm.CameraSettings.MaxVelocity * 0.5f;
                if (Mathf.Abs(velocity.magnitude) > Mathf.Abs(maxVelocity.magnitude))
                {
                    velocity = maxVelocity;
                }
                m_deltaVelocity = velocity;
                // The direction is recorded only when drag input arrives; Update compares later
                // velocity against it.
                m_velocityDirection = m_deltaVelocity.normalized;
                m_dragDelta = Vector2.zero;
            }
            // The position is advanced here by one frame of the per-second velocity. The caller
            // then advances it again by its scaled glide step.
            LookAtPos += m_deltaVelocity * Time.deltaTime;
            m_dragEnable = false;
        }

        private void ChangeState(CameraStateType state)
        {
            if (m_cameraState != state)
            {
                m_cameraState = state;
            }
        }

        private void UpdateCameraTransform()
        {
            var realmSetup = ClientRealm.RealmSettings;
            var oldPosition = m_cameraTransform.position;
            var oldRotation = m_cameraTransform.rotation;

            // Pitch blends from CameraMinimumAngle at zoom 0 to the starting pitch at zoom 1.
            m_cameraTransform.localRotation = Quaternion.Euler
                (Mathf.Lerp(realmSetup.CameraMinimumAngle, m_maximumCameraAngle, NormalisedZoom), 0, 0);

            // The camera sits on the look-at point and backs away along its own view axis, so the
            // look-at point stays in the view centre. Example: a minimum distance of 10, a maximum
            // of 40 and zoom 0.5 back it off by 25.
            m_cameraTransform.localPosition = LookAtPos;
            m_cameraTransform.Translate(0, 0, -(realmSetup.CameraMinimumDistance +
                (NormalisedZoom * (m_maximumCameraDistance - realmSetup.CameraMinimumDistance))), Space.Self);

            // Fog blends by eased zoom: e = 1 gives the far pair and e = 0 the near pair. Example:
            // with linear easing at zoom 0.25, the start distance is 25% far plus 75% near.
            float e = Easing.Function(m_fogEasing, NormalisedZoom, 0f, 1f, 1f);
            RenderSettings.fogStartDistance = (m_fogCameraFar.x * e) + (m_fogCameraNear.x * (1f - e));
            RenderSettings.fogEndDistance = (m_fogCameraFar.y * e) + (m_fogCameraNear.y * (1f - e));

            if (m_onCameraMoved != null)
            {
                // Compared with the pose from before this call, so a repeat call with no movement
                // does not raise the event again.
                bool trueMovement = oldPosition != m_cameraTransform.position || oldRotation != m_cameraTransform.rotation;
                if (trueMovement)
                {
                    m_onCameraMoved();
                }
            }
        }

        private void DepthOfFieldUpdate()
        {
            // Both depth of field effects blend from the Near settings at zoom 0 to the Far
            // settings at zoom 1, and the variable named close holds the weight of the Far values.
            // Example: zoom 0.25 uses 25% Far and 75% Near. Missing or disabled effects are
            // skipped.
            var close = NormalisedZoom;
            var far = 1f - NormalisedZoom;
            var dof34 = m_camera.GetComponent<DepthOfField34>();
            if (dof34 != null && dof34.enabled)
            {
                dof34.focalPoint = ((ClientRealm.CameraSettings.Far34FocalPoint) * close) +
                    ((ClientRealm.CameraSettings.Near34FocalPoint) * far);
                dof34.focalSize = ((ClientRealm.CameraSettings.Far34FocalSize) * close) +
                    ((ClientRealm.CameraSettings.Near34FocalSize) * far);
            }

            var dofscatter = m_camera.GetComponent<DepthOfFieldScatter>();
            if (dofscatter != null && dofscatter.enabled)
            {
                dofscatter.focalLength = ((ClientRealm.CameraSettings.FarFocalDiscanceDOF) * close) +
                    ((ClientRealm.CameraSettings.NearFocalDiscanceDOF) * far);
                dofscatter.focalSize = ((ClientRealm.CameraSettings.FarFocalSizeDOF) * close) +
                    ((ClientRealm.CameraSettings.NearFocalSizeDOF) * far);
                dofscatter.aperture = ((ClientRealm.CameraSettings.FarApertureDOF) * close) +
                    ((ClientRealm.CameraSettings.NearApertureDOF) * far);
            }
        }

        private void UpdateParticles()
        {
            // Nothing happens unless the particle root named by m_nameCameraParticle exists in the
            // scene.
            var particleObject = GameObject.Find(m_nameCameraParticle);
            if (particleObject != null)
            {
                // A dirty flag forces an immediate re-roll. The timer restarts and the root jumps
                // to the main camera. The snow then either plays after a 5 s pre-simulation, so
                // particles are already in place, or is cleared and stopped.
                if (ParticlesDirty)
                {
                    ParticlesDirty = false;
                    // Random.Range with float arguments can return either end of the range.
                    m_particleTime = Random.Range(ClientRealm.ParticleSettings.ParticleAmbientTimeMin,
                        ClientRealm.ParticleSettings.ParticleAmbientTimeMax);
                    particleObject.transform.position = UnityEngine.Camera.main.transform.position;
                    var ambientObject = GameObject.Find(m_nameCameraParticleSnow);
                    if (ambientObject)
                    {
                        var particle = ambientObject.GetComponent<ParticleSystem>();
                        if (particle)
                        {
                            var roll = Random.Range(0f, 100f);
                            if (roll <= ClientRealm.ParticleSettings.ParticleAmbientRollPercent)
                            {
                                particle.Simulate(5f);
                                particle.Play();
                            }
                            else
                            {
                                particle.Clear();
                                particle.Stop();
                            }
                        }
                    }
                }
                else
                {
                    // Between rolls the countdown runs and the root follows the camera each frame.
                    m_particleTime -= Time.deltaTime;
                    particleObject.transform.position = m_cameraTransform.position;
                    if (m_particleTime < 0f)
                    {
                        m_particleTime = Random.Range(ClientRealm.ParticleSettings.ParticleAmbientTimeMin,
                            ClientRealm.ParticleSettings.ParticleAmbientTimeMax);

                        var ambientObject = GameObject.Find(m_nameCameraParticleSnow);
                        if (ambientObject)
                        {
                            var particle = ambientObject.GetComponent<ParticleSystem>();
                            if (particle)
                            {
                                var roll = Random.Range(0f, 100f);
                                // The roll succeeds when the 0..100 value is at or below the
                                // percent setting. Example: a setting of 30 gives roughly a 30%
                                // chance.
                                if (roll <= ClientRealm.ParticleSettings.ParticleAmbientRollPercent)
                                {
                                    // A system that is already playing is left running. A fresh
                                    // start clears old particles and places the root at (0, 1000,
                                    // 0) for this frame; the next Update moves it back to the
                                    // camera.
                                    if (!particle.isPlaying)
                                    {
                                        particle.Clear();
                                        particleObject.transform.position = new Vector3(0, 1000, 0);
                                        particle.Play();
                                    }
                                }
                                else if (particle.isPlaying)
                                {
                                    particle.Stop();
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool Intersects(Bounds aabb)
        {
            // True when the box overlaps either limit box; Bounds.Intersects also counts boxes
            // that only touch.
            return (m_AABBLimits[0].Intersects(aabb) || m_AABBLimits[1].Intersects(aabb));
        }

        private Vector3 CollideReplaceTarget(Vector3 target)
        {
            // Offsets are negated here and subtracted below, so a positive offset moves that side
            // of the window inward. Example: min.x 10 with OffsetLeft 3 puts the window edge at
            // 13.
            float[] limits = {
                -ClientRealm.CameraSettings.OffsetLeft,
                -ClientRealm.CameraSettings.OffsetRight,
                -ClientRealm.CameraSettings.OffsetBottom,
                -ClientRealm.CameraSettings.OffsetTop
            };

            // Each window starts from a box with negative size, so the Encapsulate calls set its
            // min and max from the two corners, as long as those corner coordinates lie between
            // -500 and 500.
            Bounds[] boundsWindow =
            {
                new Bounds(Vector3.zero, Vector3.one * -1000),
                new Bounds(Vector3.zero, Vector3.one * -1000),
                new Bounds(Vector3.zero, Vector3.one * -1000)
            };
            boundsWindow[0].Encapsulate(new Vector3(m_AABBLimits[0].min.x - limits[(int)LimitsType.Left], 0,
                m_AABBLimits[0].min.z - limits[(int)LimitsType.Down]));
            boundsWindow[0].Encapsulate(new Vector3(m_AABBLimits[0].max.x + limits[(int)LimitsType.Right], 0,
                m_AABBLimits[0].max.z + limits[(int)LimitsType.Up]));
            // Pan targets get an extra 0.5 inset on each side, which the per-frame collision pass
            // does not use.
            boundsWindow[0].min += new Vector3(0.5f, 0, 0.5f);
            boundsWindow[0].max -= new Vector3(0.5f, 0, 0.5f);

            boundsWindow[1].Encapsulate(new Vector3(m_AABBLimits[1].min.x - limits[(int)LimitsType.Left], 0,
                m_AABBLimits[1].min.z - limits[(int)LimitsType.Down]));
            boundsWindow[1].Encapsulate(new Vector3(m_AABBLimits[1].max.x + limits[(int)LimitsType.Right], 0,
                m_AABBLimits[1].max.z + limits[(int)LimitsType.Up]));
            boundsWindow[1].min += new Vector3(0.5f, 0, 0.5f);
            boundsWindow[1].max -= new Vector3(0.5f, 0, 0.5f);

            Vector3[] normalDirections =
            {
                new Vector3(1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, -1),
            };

            // The last accepted footprint stands in for the view's shape, moved so that its
            // look-at point lands on the target.
            Bounds bb = m_cameraBoundsLast;

            for (int p = 0; p < 2; p++)
            {
                // A target outside a window, or exactly on its edge, is left unchanged by that
                // window; a target inside it is shifted side by side until the moved footprint
                // fits.
                if (target.x > boundsWindow[p].min.x && target.x < boundsWindow[p].max.x)
                {
                    if (target.z > boundsWindow[p].min.z && target.z < boundsWindow[p].max.z)
                    {
                        // llh and urh are the moved footprint's min and max corners. Example:
                        // window min.x 10, a footprint reaching 15 to the left of the look-at and
                        // target.x 20 give llh.x 5 and an overshoot of -5, so target.x becomes 25.
                        var llh = bb.min - m_lookatPositionLast + target;
                        var urh = bb.max - m_lookatPositionLast + target;

                        var colxn = llh.x - boundsWindow[p].min.x;
                        if (colxn < 0)
                        {
                            target -= normalDirections[(int)LimitsType.Left] * colxn;
                        }
                        // The opposite sides use negative normals, so the same subtraction moves
                        // the target back inward.
                        var colxp = boundsWindow[p].max.x - urh.x;
                        if (colxp < 0)
                        {
                            target -= normalDirections[(int)LimitsType.Right] * colxp;
                        }
                        var colzn = llh.z - boundsWindow[p].min.z;
                        if (colzn < 0)
                        {
                            target -= normalDirections[(int)LimitsType.Down] * colzn;
                        }
                        var colzp = boundsWindow[p].max.z - urh.z;
                        if (colzp < 0)
                        {
                            target -= normalDirections[(int)LimitsType.Up] * colzp;
                        }
                    }
                }
            }
            return target;
        }

        private bool CollideInsideLimits()
        {
            bool changed = false;
            bool noChanges = false;
            if (!noChanges)
            {
                UpdateCameraTransform(); // need to recalc camera's transform when LookAtPos changed, any of this func's callers' assumptions

                // -- Perform the collisions against limits
                float[] limits = {
                    -ClientRealm.CameraSettings.OffsetLeft,
                    -ClientRealm.CameraSettings.OffsetRight,
                    -ClientRealm.CameraSettings.OffsetBottom,
                    -ClientRealm.CameraSettings.OffsetTop
                };

                var cam = m_camera;
                // Corners 0 to 3 lie on the far plane and 4 to 7 on the near plane, each set in
                // viewport order: bottom-left, top-left, top-right, bottom-right.
                Vector3[] frustumCorners = new Vector3[8];
                frustumCorners[0] = cam.ViewportToWorldPoint(new Vector3(0, 0, cam.farClipPlane));
                frustumCorners[1] = cam.ViewportToWorldPoint(new Vector3(0, 1, cam.farClipPlane));
                frustumCorners[2] = cam.ViewportToWorldPoint(new Vector3(1, 1, cam.farClipPlane));
                frustumCorners[3] = cam.ViewportToWorldPoint(new Vector3(1, 0, cam.farClipPlane));
                frustumCorners[4] = cam.ViewportToWorldPoint(new Vector3(0, 0, cam.nearClipPlane));
                frustumCorners[5] = cam.ViewportToWorldPoint(new Vector3(0, 1, cam.nearClipPlane));
                frustumCorners[6] = cam.ViewportToWorldPoint(new Vector3(1, 1, cam.nearClipPlane));
                frustumCorners[7] = cam.ViewportToWorldPoint(new Vector3(1, 0, cam.nearClipPlane));

                Plane[] planes = new Plane[4];
                // The four side planes of the view frustum, in the order left, right, bottom, top;
                // each passes through two far corners and one near corner.
                planes[0] = new Plane(frustumCorners[5], frustumCorners[1], frustumCorners[0]);
                planes[1] = new Plane(frustumCorners[7], frustumCorners[3], frustumCorners[2]);
                planes[2] = new Plane(frustumCorners[4], frustumCorners[0], frustumCorners[3]);
                planes[3] = new Plane(frustumCorners[6], frustumCorners[2], frustumCorners[1]);

                Vector3[] normalDirections =
                {
                    new Vector3(1, 0, 0),
                    new Vector3(-1, 0, 0),
                    new Vector3(0, 0, 1),
                    new Vector3(0, 0, -1),
                };

                // Seeded with negative size like the limit windows; it acts as an empty box while
                // the hit points stay within ±50000.
                Bounds cameraWindowBounds = new Bounds(Vector3.zero,
                    Vector3.one * -100000);
                for (int i = 0; i < 4; i++)
                {
                    // Rays along the x and z axes from LookAtPos are cut by the left, right,
                    // bottom and top planes. A hit behind the origin gives a negative distance
                    // that GetPoint still follows, and a ray parallel to its plane yields
                    // LookAtPos itself. The box around these points is the view's footprint at
                    // look-at height.
                    Ray ray = new Ray(LookAtPos, normalDirections[i]);
                    float dist;
                    planes[i].Raycast(ray, out dist);
                    Vector3 hitPos = ray.GetPoint(dist);
                    cameraWindowBounds.Encapsulate(hitPos);
                }

                // The footprint accepted in the last uncorrected pass, used below to tell which
                // limit box the view was inside.
                Bounds bb = m_cameraBoundsLast;

                Bounds[] boundsWindow =
                {
                    new Bounds(Vector3.zero, Vector3.one*-1000),
                    new Bounds(Vector3.zero, Vector3.one*-1000),
                    new Bounds(Vector3.zero, Vector3.one*-1000)
                };
                // The same windows as in CollideReplaceTarget but without the 0.5 inset; window 2
                // is their union.
                boundsWindow[0].Encapsulate(new Vector3(m_AABBLimits[0].min.x - limits[(int)LimitsType.Left], 0,
                    m_AABBLimits[0].min.z - limits[(int)LimitsType.Down]));
                boundsWindow[0].Encapsulate(new Vector3(m_AABBLimits[0].max.x + limits[(int)LimitsType.Right], 0,
                    m_AABBLimits[0].max.z + limits[(int)LimitsType.Up]));

                boundsWindow[1].Encapsulate(new Vector3(m_AABBLimits[1].min.x - limits[(int)LimitsType.Left], 0,
                    m_AABBLimits[1].min.z - limits[(int)LimitsType.Down]));
                boundsWindow[1].Encapsulate(new Vector3(m_AABBLimits[1].max.x + limits[(int)LimitsType.Right], 0,
                    m_AABBLimits[1].max.z + limits[(int)LimitsType.Up]));

                boundsWindow[2].Encapsulate(boundsWindow[0]);
                boundsWindow[2].Encapsulate(boundsWindow[1]);

                // First clamp: each side of the footprint that crosses the union is pushed back by
                // its overshoot, which moves LookAtPos and the footprint together and zeroes the
                // velocity along that axis. Example: a union min.x of 10 and a footprint min.x of
                // 7 give -3, so LookAtPos.x grows by 3 and velocity x becomes 0.
                float collisionLeft = cameraWindowBounds.min.x - boundsWindow[2].min.x;
                if (collisionLeft < 0)
                {
                    // Each normalDirections entry has one nonzero axis, so these lines zero
                    // exactly that axis of the velocity and keep the other.
                    m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Left].x);
                    m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Left].z);

                    LookAtPos -= normalDirections[(int)LimitsType.Left] * collisionLeft;
                    cameraWindowBounds.min -= normalDirections[(int)LimitsType.Left] * collisionLeft;
                    cameraWindowBounds.max -= normalDirections[(int)LimitsType.Left] * collisionLeft;
                    changed = true;
                }
                var collisionRight = boundsWindow[2].max.x - cameraWindowBounds.max.x;
                if (collisionRight < 0)
                {
                    m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Right].x);
                    m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Right].z);

                    LookAtPos -= normalDirections[(int)LimitsType.Right] * collisionRight;
                    cameraWindowBounds.min -= normalDirections[(int)LimitsType.Right] * collisionRight;
                    cameraWindowBounds.max -= normalDirections[(int)LimitsType.Right] * collisionRight;
                    changed = true;
                }
                var collisionDown = cameraWindowBounds.min.z - boundsWindow[2].min.z;
                if (collisionDown < 0)
                {
                    m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Down].x);
                    m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Down].z);

                    LookAtPos -= normalDirections[(int)LimitsType.Down] * collisionDown;
                    cameraWindowBounds.min -= normalDirections[(int)LimitsType.Down] * collisionDown;
                    cameraWindowBounds.max -= normalDirections[(int)LimitsType.Down] * collisionDown;
                    changed = true;
                }
                var collisionUp = boundsWindow[2].max.z - cameraWindowBounds.max.z;
                if (collisionUp < 0)
                {
                    m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Up].x);
                    m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Up].z);

                    LookAtPos -= normalDirections[(int)LimitsType.Up] * collisionUp;
                    cameraWindowBounds.min -= normalDirections[(int)LimitsType.Up] * collisionUp;
                    cameraWindowBounds.max -= normalDirections[(int)LimitsType.Up] * collisionUp;
                    changed = true;
                }

                // A second pass over both boxes, starting with the one that corrected last. A box
                // clamps the view only when the view is no longer fully inside the other box and
                // the last accepted footprint was fully inside this one.
                var startIdx = lastBBCollide;
                for (int p = 0; p < 2; p++)
                {
                    var insideWnd0 = boundsWindow[startIdx ^ 1].min.x <= cameraWindowBounds.min.x
                        && boundsWindow[startIdx ^ 1].min.z <= cameraWindowBounds.min.z
                        && boundsWindow[startIdx ^ 1].max.x >= cameraWindowBounds.max.x
                        && boundsWindow[startIdx ^ 1].max.z >= cameraWindowBounds.max.z;
                    var insideCam0 = boundsWindow[startIdx].min.x <= bb.min.x
                        && boundsWindow[startIdx].min.z <= bb.min.z
                        && boundsWindow[startIdx].max.x >= bb.max.x
                        && boundsWindow[startIdx].max.z >= bb.max.z;
                    if (!insideWnd0 && insideCam0)
                    {
                        collisionLeft = cameraWindowBounds.min.x - boundsWindow[startIdx].min.x;
                        if (collisionLeft < 0)
                        {
                            m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Left].x);
                            m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Left].z);

                            LookAtPos -= normalDirections[(int)LimitsType.Left] * collisionLeft;
                            cameraWindowBounds.min -= normalDirections[(int)LimitsType.Left] * collisionLeft;
                            cameraWindowBounds.max -= normalDirections[(int)LimitsType.Left] * collisionLeft;
                            changed = true;
                        }
                        collisionRight = boundsWindow[startIdx].max.x - cameraWindowBounds.max.x;
                        if (collisionRight < 0)
                        {
                            m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Right].x);
                            m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Right].z);

                            LookAtPos -= normalDirections[(int)LimitsType.Right] * collisionRight;
                            cameraWindowBounds.min -= normalDirections[(int)LimitsType.Right] * collisionRight;
                            cameraWindowBounds.max -= normalDirections[(int)LimitsType.Right] * collisionRight;
                            changed = true;
                        }
                        collisionDown = cameraWindowBounds.min.z - boundsWindow[startIdx].min.z;
                        if (collisionDown < 0)
                        {
                            m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Down].x);
                            m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Down].z);

                            LookAtPos -= normalDirections[(int)LimitsType.Down] * collisionDown;
                            cameraWindowBounds.min -= normalDirections[(int)LimitsType.Down] * collisionDown;
                            cameraWindowBounds.max -= normalDirections[(int)LimitsType.Down] * collisionDown;
                            changed = true;
                        }
                        collisionUp = boundsWindow[startIdx].max.z - cameraWindowBounds.max.z;
                        if (collisionUp < 0)
                        {
                            m_deltaVelocity.x *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Up].x);
                            m_deltaVelocity.z *= 1f - Mathf.Abs(normalDirections[(int)LimitsType.Up].z);

                            LookAtPos -= normalDirections[(int)LimitsType.Up] * collisionUp;
                            cameraWindowBounds.min -= normalDirections[(int)LimitsType.Up] * collisionUp;
                            cameraWindowBounds.max -= normalDirections[(int)LimitsType.Up] * collisionUp;
                            changed = true;
                        }

                        // changed also counts corrections from the union clamp and from the box
                        // tested first, so this index can be recorded even when this box moved
                        // nothing.
                        if (changed)
                        {
                            lastBBCollide = startIdx;
                        }
                    }
                    // Flips between 0 and 1 so the second iteration tests the other box.
                    startIdx ^= 1;
                }
                // Only a pass that needed no correction updates the accepted footprint and look-at
                // point; these feed IsInsideLimits, CollideReplaceTarget and the next pass.
                if (!changed)
                {
                    m_cameraBoundsLast = cameraWindowBounds;
                    m_lookatPositionLast = LookAtPos;
                }
            }

            UpdateCameraTransform(); // even if noChanges==true, then just need to recalc camera's transform "false-positively"
            return changed;
        }

        private void CreateGroundDepth(Vector3 size, Transform parent)
        {
            // The quad is built only when there is more than one cloud slice; otherwise
            // m_groundDepth stays null and Destroy skips it.
            if (Client.PlatformQualitySettings.CloudSlices > 1)
            {
                // The quad is 100 units wider than the given size and shifted by -50 in x and -2
                // in y under the parent, so locally it spans x from -50 to size.x + 50 at y -2.
                var sizeX = size.x + 100;
                var sizeZ = size.z;
                var mesh = new GameObject("GroundDepth");
                mesh.transform.parent = parent;
                mesh.transform.localPosition = new Vector3(-50, -2, 0);
                var mf = mesh.AddComponent<MeshFilter>();
                var mr = mesh.AddComponent<MeshRenderer>();
                var vertices = new Vector3[]
                {
                    new Vector3(0, 0, 0),
                    new Vector3(0, 0, sizeZ),
                    new Vector3(sizeX, 0, sizeZ),
                    new Vector3(sizeX, 0, 0)
                };

                var uv = new Vector2[]
                {
                    new Vector2(0, 0),
                    new Vector2(0, 1),
                    new Vector2(1, 1),
                    new Vector2(1, 0)
                };
                // Both triangles are wound clockwise when seen from above, so under Unity's
                // front-face rule the quad faces +y.
                var tris = new int[] { 0, 1, 2, 0, 2, 3 };

                var mmmesh = new Mesh();
                mmmesh.vertices = vertices;
                mmmesh.uv = uv;
                mmmesh.triangles = tris;
                mf.mesh = mmmesh;
                // Each quad gets its own copy of the cloud material before its shader is swapped
                // by name, so the shared cloud material is not changed.
                mr.material = Object.Instantiate(ClientRealm.CloudSettings.Material);
                mr.material.shader = Shader.Find("TWD/CloudSlidersZWriteShader");
                mr.shadowCastingMode = ShadowCastingMode.Off;
                mr.receiveShadows = false;
                m_groundDepth = mesh;
            }
        }
        #endregion
    }
}
