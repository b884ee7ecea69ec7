/*
 * Runs the battle camera. The constructor first moves the intro cinematic markers to where the
 * armies actually stand, then turns on only the main camera and trims its post effects by quality
 * settings. It also keeps copies of the allowed effects on a hidden object, which later serves as
 * the blend source. Each Update applies pending zoom and pinch input, clamps Zoom, runs the main
 * and zoom-pan controllers, and then runs the path or zoom controller for the current State. A
 * State change marks the grass and fake meshes for rebuild on the next Update. Finish makes the
 * next Update build a seeded victory or defeat scene and hand its marker to the path camera.
 */
namespace KingdomsClient
{
	using System;
    using System.Collections.Generic;
    using System.Reflection;
    using KingdomsBattle;
    using UnityEngine;


    /// <summary>
    /// Owns the render target and the hidden default-camera object, and Destroy releases both, so a
    /// maintainer must call Destroy when the battle ends.
    /// </summary>
    public class BattleCameraManager
    {
	    /// <summary>
	    /// MyArmy is never stored: assigning it to State turns it into Path when an "Intro" marker
	    /// exists, and into Main otherwise.
	    /// </summary>
	    public enum StateType
        {
            Main,
            Zoom,
            Path,
            MyArmy
        }

        public Camera Camera { get; private set; }
        public ClientBattle ClientBattle { get; private set; }
        public BattlefieldView BattlefieldView { get; private set; }

        /// <summary>
        /// Hidden object that receives, through GameObjectHelpers.CopyComponent, the
        /// quality-allowed post effects found on the main camera at construction;
        /// SetupPostProcessingBlend reads it as the "from" side of every blend.
        /// </summary>
        private readonly GameObject m_defaultCamera;

        private readonly BattleCameraMain m_cameraMain;
        public BattleCameraMain CameraMain { get { return m_cameraMain; } }

	    private readonly BattleCameraZoomPan m_cameraZoomPan;
	    private readonly BattleCameraZoom m_cameraZoom;
	    private readonly BattleCameraPath m_cameraPath;
    	
	    /// <summary>
	    /// Scene fog distances captured before any aspect-ratio scaling, so repeated
	    /// SetupPostProcessing calls always scale from the same base.
	    /// </summary>
	    private readonly float m_linearFogStart;
	    private readonly float m_linearFogEnd;
	    private readonly BattleButton m_zoomButton;
    	
	    private StateType m_state;

	    public bool AllowPathTransitions { set { m_cameraPath.AllowTransitions = value; } }

	    /// <summary>
	    /// Kept in 0 to 1, or 0 to CameraSettings.SpritesMaxZoom with sprite soldiers, by the
	    /// clamps in Update; in Main it is also fed to the _AmountSpecular shader global.
	    /// </summary>
	    public float Zoom { get; set; }
	    public float ZoomDelta { get; private set; }

	    /// <summary>
	    /// Set by the State setter and cleared in Update right after the grass and fake meshes are
	    /// rebuilt.
	    /// </summary>
	    public bool Dirty { private get; set; }
	    public float AlphaFlag { get; set; }

	    /// <summary>
	    /// True while a two-finger pinch is in progress, so the first pinch frame only records the
	    /// finger distance and yields no zoom jump.
	    /// </summary>
	    private bool m_zoomTouch;
	    private float m_zoomTouchDistancePrev;
	    public bool CanChangeZoomTarget { get; set; }

	    public BattleCameraManager(ClientBattle clientBattle, BattlefieldView battlefieldView, BattleButton zoomButton)
	    {
            ShowBanner = true;
		    m_zoomButton = zoomButton;

		    // A render size below 1 on either axis means the scene is drawn off-screen at reduced
		    // resolution through CreateRenderTexture.
		    if (Client.PlatformQualitySettings.BattleRenderSize.x < 1.0f || Client.PlatformQualitySettings.BattleRenderSize.y < 1.0f)
		    {
			    m_RenderTexture = clientBattle.DynamicTextureManager.CreateTexture(CreateRenderTexture);
		    }

		    if (GameObject.Find("RenderSettings") != null)
		    {
			    ClientRenderSetup clientRenderSetup = GameObject.Find("RenderSettings").GetComponent<ClientRenderSetup>();
			    if (clientRenderSetup != null)
			    {
                    clientRenderSetup.ApplySettings(Client.PlatformQualitySettings.BattleFog);
			    }
		    }

		    {
			    // Both cinematic roots get their BA_man_scale helpers hidden, but m_goCameras
			    // keeps the sprite root only when soldiers render as sprites.
			    GameObject goCameras = GameObject.Find("CinematicCameras");
			    CinematicsTurnOffMan(goCameras);

                m_goCameras = goCameras;
		    }
		    {
			    GameObject goCameras = GameObject.Find("CinematicCameras_sprite");
			    CinematicsTurnOffMan(goCameras);

			    if (Client.PlatformQualitySettings.SoldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites)
			    {
                    m_goCameras = goCameras;
			    }
		    }

		    // MOVING CINEMATICS
		    {
			    // The enemy intro markers are pulled along z so they stay inside the enemy army's
			    // box; the variable names follow the marker paths as they stand.
			    Transform endPoint = m_goCameras.transform.FindChild("Intro/05_enemy_cam_start");
			    Transform startPoint = m_goCameras.transform.FindChild("Intro/06_enemy_cam_end");
			    if (endPoint && startPoint)
			    {
				    int localClientID = ClientBattle.Instance.LocalClientID;
				    ArmyView queryArmy = (localClientID == 0) ? battlefieldView.RightArmy : battlefieldView.LeftArmy;
				
				    // A box with negative extents has min 5000 and max -5000 on every axis, so the
				    // first Encapsulate collapses it onto that point; if no unit qualifies, it
				    // stays inverted.
				    Bounds queryBounds = new Bounds(Vector3.zero,
					    new Vector3(1.0f, 1.0f, 1.0f) * (-10000.0f));
				    foreach (UnitView unit in queryArmy.Units)
				    {
					    // Only units with an ID under 10 or from 100 to 108 count toward the
					    // framing boxes; the same filter is used in the two loops below.
					    bool isImportantUnit = ((unit.ID < 100 && unit.ID < 10) || (unit.ID >= 100 && unit.ID < 109));
					    if (isImportantUnit && (unit.ID != 50 && unit.ID != 150))
					    {
						    queryBounds.Encapsulate(unit.BoundingBoxGlobalMin);
						    queryBounds.Encapsulate(unit.BoundingBoxGlobalMax);
					    }
				    }

				    // Example: if the qualifying units reach z 30 and the marker sits at z 45, the
				    // marker moves to z 30 with x and y kept.
				    if (endPoint.position.z > queryBounds.max.z)
				    {
					    endPoint.position = new Vector3(endPoint.position.x, endPoint.position.y, queryBounds.max.z);
				    }
				    if (startPoint.position.z < queryBounds.min.z)
				    {
					    startPoint.position = new Vector3(startPoint.position.x, startPoint.position.y, queryBounds.min.z);
				    }
			    }
		    }

		    // Center (-40, 0, 0) with extents (10.9, 0, 22.9) gives min (-50.9, 0, -22.9) and max
		    // (-29.1, 0, 22.9); the intro markers are treated as authored around this area.
		    Bounds spawnBounds = new Bounds(new Vector3(-40.0f, 0.0f, 0.0f),
			    new Vector3(10.9f, 0, 22.9f) * 2.0f);

		    int maxLine = 0;
		    int minLine = 0;
		    {
			    // The start values are mirrored per side: client 0 takes the smallest row into
			    // minLine, and client 1 takes the largest row into minLine. Example for client 1:
			    // rows -2, -3 and -5 give minLine -2 and maxLine -5.
			    minLine = (ClientBattle.Instance.LocalClientID == 0) ? 10 : -10;
			    maxLine = (ClientBattle.Instance.LocalClientID == 0) ? -10 : 10;
			    ArmyView queryArmy = (ClientBattle.Instance.LocalClientID == 0) ? battlefieldView.LeftArmy : battlefieldView.RightArmy;
			    foreach (UnitView unit in queryArmy.Units)
			    {
				    bool isImportantUnit = ((unit.ID < 100 && unit.ID < 10) || (unit.ID >= 100 && unit.ID < 109));
				    if (isImportantUnit && (unit.ID != 50 && unit.ID != 150))
				    {
					    if (ClientBattle.Instance.LocalClientID == 0)
					    {
						    minLine = Mathf.Min(unit.Model.CurrentState.Y, minLine);
						    maxLine = Mathf.Max(unit.Model.CurrentState.Y, maxLine);
					    }
					    else
					    {
						    maxLine = Mathf.Min(unit.Model.CurrentState.Y, maxLine);
						    minLine = Mathf.Max(unit.Model.CurrentState.Y, minLine);
					    }
				    }
			    }
		    }

		    // Two inverted boxes, filled from the units that stand on minLine and on maxLine rows
		    // respectively.
		    Bounds playerArmyMaxCamera = new Bounds(Vector3.zero,
			    new Vector3(1.0f, 1.0f, 1.0f) * (-10000.0f));
		    Bounds playerArmyMinCamera = new Bounds(Vector3.zero,
			    new Vector3(1.0f, 1.0f, 1.0f) * (-10000.0f));
		    {
			    ArmyView queryArmy = (ClientBattle.Instance.LocalClientID == 0) ? battlefieldView.LeftArmy : battlefieldView.RightArmy;
			    foreach (UnitView unit in queryArmy.Units)
			    {
				    bool isImportantUnit = ((unit.ID < 100 && unit.ID < 10) || (unit.ID >= 100 && unit.ID < 109));
				    if (isImportantUnit && (unit.ID != 50 && unit.ID != 150))
				    {
					    if (unit.Model.CurrentState.Y == minLine)
					    {
						    playerArmyMinCamera.Encapsulate(unit.BoundingBoxGlobalMin);
						    playerArmyMinCamera.Encapsulate(unit.BoundingBoxGlobalMax);
					    }

					    if (unit.Model.CurrentState.Y == maxLine)
					    {
						    playerArmyMaxCamera.Encapsulate(unit.BoundingBoxGlobalMin);
						    playerArmyMaxCamera.Encapsulate(unit.BoundingBoxGlobalMax);
					    }
				    }
			    }
		    }

		    {
                Transform startPoint = m_goCameras.transform.FindChild("Intro/01_wait_cam_start");
			    Transform endPoint = m_goCameras.transform.FindChild("Intro/02_wait_cam_end");
			    if (startPoint != null && endPoint != null)
			    {
				    // The marker's z sign picks the corner used: the min corner with the minLine
				    // row box, or the min-x, max-z corner with the maxLine row box.
				    if (startPoint.position.z < 0.0f)
				    {
					    Vector3 pos1 = spawnBounds.min;
					    pos1 = battlefieldView.GetTerrainPosition(pos1, false);

					    // delta ends up as pos2 minus pos1, so both markers move by the offset
					    // from the terrain-projected spawn corner to the same corner of the army
					    // row. Example: spawn corner x -50.9 and row corner x -45 shift the
					    // markers 5.9 along x.
					    Vector3 delta = startPoint.position - pos1;

					    Vector3 pos2 = playerArmyMinCamera.min;
					    pos2 = battlefieldView.GetTerrainPosition(pos2, false);
					    delta -= (startPoint.position - pos2);

					    startPoint.position = startPoint.position + delta;
					    endPoint.position = endPoint.position + delta;
				    }
				    else
				    {
					    Vector3 pos1 = new Vector3(spawnBounds.min.x, spawnBounds.min.y, spawnBounds.max.z);
					    pos1 = battlefieldView.GetTerrainPosition(pos1, false);

					    Vector3 delta = startPoint.position - pos1;

					    Vector3 pos2 = new Vector3(playerArmyMaxCamera.min.x, playerArmyMaxCamera.min.y, playerArmyMaxCamera.max.z);
					    pos2 = battlefieldView.GetTerrainPosition(pos2, false);
					    delta -= (startPoint.position - pos2);

					    startPoint.position = startPoint.position + delta;
					    endPoint.position = endPoint.position + delta;
				    }
			    }
		    }

		    {
                Transform startPoint = m_goCameras.transform.FindChild("Intro/03_player_cam_start");
			    Transform endPoint = m_goCameras.transform.FindChild("Intro/04_player_cam_end");
			    if (startPoint != null && endPoint != null)
			    {
				    // The player intro pair uses the max-x, min-z corner of the spawn area and of
				    // the minLine row box, shifted the same way.
				    Vector3 pos1 = new Vector3(spawnBounds.max.x, spawnBounds.min.y, spawnBounds.min.z);
				    pos1 = battlefieldView.GetTerrainPosition(pos1, false);

				    Vector3 delta = startPoint.position - pos1;

				    Vector3 pos2 = new Vector3(playerArmyMinCamera.max.x, playerArmyMinCamera.min.y, playerArmyMinCamera.min.z);
				    pos2 = battlefieldView.GetTerrainPosition(pos2, false);
				    delta -= (startPoint.position - pos2);

				    startPoint.position = startPoint.position + delta;
				    endPoint.position = endPoint.position + delta;
			    }
		    }

		    // Only "Main Camera" is enabled and made current; UICamera and LoadingCamera keep
		    // their state, and every other camera is turned off.
		    foreach (Camera c in Camera.allCameras)
		    {
			    if (c.name == "Main Camera")
			    {
				    c.enabled = true;
				    Camera.SetupCurrent(c);
			    }
			    else if (c.name != "UICamera" && c.name != "LoadingCamera")
			    {
				    c.enabled = false;
			    }
		    }

		    // Read after the loop, so Camera.main resolves to the camera that was just enabled.
		    Camera = Camera.main;

		    this.ClientBattle = clientBattle;
		    this.BattlefieldView = battlefieldView;
    		
		    Zoom = 0.0f;

		    m_linearFogStart = RenderSettings.fogStartDistance;
		    m_linearFogEnd = RenderSettings.fogEndDistance;

		    m_defaultCamera = new GameObject() {name = "Camera (keep default values)"};
		    // The controllers are created after Camera, ClientBattle and BattlefieldView are set
		    // because each receives this manager.
		    m_cameraMain = new BattleCameraMain(this);
		    m_cameraZoomPan = new BattleCameraZoomPan(this);
		    m_cameraPath = new BattleCameraPath(this);
		    m_cameraZoom = new BattleCameraZoom(this);

		    m_state = StateType.Main;

		    if (!Client.PlatformQualitySettings.HighQuality)
		    {
			    Camera.hdr = false;
		    }
		    Camera.clearFlags = CameraClearFlags.Skybox;
    		
		    // Each effect on the main camera is kept and mirrored onto m_defaultCamera if its
		    // quality flag is on; a LUT effect is kept only on the main camera; every other effect
		    // is destroyed.
		    PostEffectsBase[] postsMain = Camera.gameObject.GetComponents<PostEffectsBase>();

		    foreach (PostEffectsBase p in postsMain)
		    {
			    if ((p as DepthOfField34) != null && Client.PlatformQualitySettings.PostProDepthOfField ||
			        (p as DepthOfFieldScatter) != null && Client.PlatformQualitySettings.PostProDepthOfField ||
			        (p as Bloom) != null && Client.PlatformQualitySettings.PostProBloom ||
			        (p as FastBloom) != null && Client.PlatformQualitySettings.PostProBloom ||
			        (p as ScreenOverlay) != null && Client.PlatformQualitySettings.PostProScreenOverlay ||
			        (p as GlobalFog) != null && Client.PlatformQualitySettings.PostProGlobalFog ||
			        (p as ContrastEnhance) != null && Client.PlatformQualitySettings.PostProContrastEnhance ||
			        (p as ColorCorrectionCurves) != null && Client.PlatformQualitySettings.PostProColorCorrectionCurves)
			    {
                    // Any same-type component already on m_defaultCamera is removed before the new
                    // copy is made.
                    UnityEngine.Object.Destroy(m_defaultCamera.GetComponent(p.GetType()));
				    GameObjectHelpers.CopyComponent(p, m_defaultCamera);
			    }
			    else if ((p as ColorCorrectionLut2) != null && Client.PlatformQualitySettings.PostProColorCorrectionLut)
			    {
			    }
			    else
			    {
				    GameObject.Destroy(p);
			    }
		    }

		    // The default depth-of-field copy gets zero focal length, focal size, aperture and
		    // blur, so blends toward a cinematic camera start from no blur.
		    DepthOfFieldScatter d = m_defaultCamera.GetComponent<DepthOfFieldScatter>();
		    if (d != null)
		    {
			    d.enabled = true;
			    d.focalLength = 0;
			    d.focalSize = 0;
			    d.aperture = 0;
			    d.maxBlurSize = 0;
		    }
    		

            // The hidden object must not render; only its components serve as stored values.
            if (m_defaultCamera.GetComponent<Camera>() != null)
            {
                m_defaultCamera.GetComponent<Camera>().enabled = false;
            }

		    m_cameraMain.Initialize();

		    // Cleared last so setup steps do not trigger a mesh rebuild on the first Update.
		    Dirty = false;
    	}


        /// <summary>
        /// The render target is detached from the camera before Release, and the default-camera
        /// object is destroyed.
        /// </summary>
        public void Destroy()
	    {
		    if (Camera.main.targetTexture)
		    {
			    RenderTexture t = Camera.main.targetTexture;
			    Camera.main.targetTexture = null;

			    t.Release();
		    }

		    GameObject.Destroy(m_defaultCamera);
	    }

	    public bool ShowBanner { get; set; }

	    public void Update(float deltaRealtime)
	    {
		    // The finish scene is built inside Update, one frame after Finish, and m_finishSet
		    // keeps it from running twice.
		    if (m_finishSet)
		    {
			    SetFinish();
			    m_finishSet = false;
		    }

		    // This reduces to ZoomDelta = m_delta2; because m_delta2 is then zeroed, one
		    // ZoomScroll call moves Zoom during a single Update only.
		    ZoomDelta += (m_delta2 - ZoomDelta);
		    // Only zooming in by more than 0.01 allows a target change; zooming out or holding
		    // still does not.
		    CanChangeZoomTarget = m_delta2 > 0.01f;

		    m_delta2 = 0;

		    Zoom += ZoomDelta;

            // The upper clamp depends on soldier rendering: 1 for mesh modes, and SpritesMaxZoom
            // for sprites.
            switch (Client.PlatformQualitySettings.SoldiersTech)
            {
                case PlatformQualitySettings.ESoldiersTech.None:
                case PlatformQualitySettings.ESoldiersTech.SingleMesh:
                case PlatformQualitySettings.ESoldiersTech.SingleMeshEffect:
                    if (Zoom > 1.0f)
                    {
                        Zoom = 1.0f;
                    }
                    break;
                case PlatformQualitySettings.ESoldiersTech.Sprites:
                    if (Zoom > ClientBattle.CameraSettings.SpritesMaxZoom)
                    {
                        Zoom = ClientBattle.CameraSettings.SpritesMaxZoom;
                    }
                    break;
            }

            // Zoom never goes below 0, and the delta is cleared there so later code sees no
            // motion.
            if (Zoom < 0.0f)
            {
                ZoomDelta = 0.0f;
                Zoom = 0.0f;
            }

            // The zoom button is updated only while zoom actually moves, and shown only when
            // zoomed in.
            if (ZoomDelta > 0.01f || ZoomDelta < -0.01f)
            {
                m_zoomButton.SetActive(Zoom > 0.0f);
            }

            // Set by switching to Main; the default camera's effect values and scaled fog are
            // restored once, here.
            if (m_setupPostProcessing)
            {
                m_setupPostProcessing = false;
                SetupPostProcessing(m_defaultCamera);
            }

		    m_cameraZoomPan.UpdateZoom(deltaRealtime);

		    if (ClientBattle.PlayerZoomEnabled)
		    {
			    // A pinch works only in Zoom or Main. Since m_delta2 was already consumed above,
			    // the pinch delta takes effect on the next Update.
			    if (Input.touchCount >= 2 && (State == StateType.Zoom || State == StateType.Main))
			    {
				    Vector2 v1 = Input.GetTouch(0).position;
				    Vector2 v2 = Input.GetTouch(1).position;
				
				    float dist = Vector2.Distance(v1, v2);
				
				    if (!m_zoomTouch)
				    {
					    m_zoomTouchDistancePrev = dist;
					    m_zoomTouch = true;
				    }

				    // Example: fingers moving 200 pixels farther apart between frames give 200 ×
				    // 0.0015 = 0.3 zoom.
				    ZoomScroll((dist - m_zoomTouchDistancePrev) * 0.0015f);

				    m_zoomTouchDistancePrev = dist;
			    }
			    else
			    {
				    m_zoomTouch = false;
			    }
		    }

		    // The main and zoom-pan controllers run in every state; path and zoom controllers run
		    // only in their own state.
		    m_cameraMain.Update(deltaRealtime);
		    m_cameraZoomPan.Update(deltaRealtime);

		    // The path and zoom views force full specular; the other states scale it with Zoom, so
		    // 0 removes it and 1 gives full.
		    switch (m_state)
		    {
			    case StateType.Path:
				    {
					    m_cameraPath.Update(deltaRealtime);

					    Shader.SetGlobalFloat("_AmountSpecular", 1.0f);

					    break;
				    }
			    case StateType.Zoom:
				    {
					    m_cameraZoom.Update(deltaRealtime);

					    Shader.SetGlobalFloat("_AmountSpecular", 1.0f);

					    break;
				    }
			    default:
				    {
					    Shader.SetGlobalFloat("_AmountSpecular", Zoom);

					    break;
				    }
		    }

		    // Main rebuilds grass with (0, 2, 0) and the other states with (0, 1, 0); the fake
		    // mesh is rebuilt from the main camera either way.
		    if (Dirty)
		    {
                switch (State)
                {
                    case StateType.Main:
                        BattlefieldView.BatchingGrass.CreateGrassMesh(new Vector3(0, 2, 0));
                        break;
                    default:
                        BattlefieldView.BatchingGrass.CreateGrassMesh(new Vector3(0, 1, 0));   
                        break;
                }
                BattlefieldView.BatchingFake.CreateFakeMesh(Camera.main, new Vector3(0, 1, 0));
			    Dirty = false;
		    }

            BattlefieldView.BatchingGrass.Update();
	    }


        private bool m_setupPostProcessing;

        public StateType State
	    {
		    get
		    {
			    return m_state;
		    }
		    set
		    {
			    // Assigning the current state does nothing, so mesh rebuilds and banner changes
			    // happen only on real changes.
			    if (value != m_state)
			    {
				    Dirty = true;

				    m_state = value;
				    // Banners are hidden for every new state, and only the Main branches turn them
				    // back on.
				    this.ClientBattle.ShowBanners = false;

				    switch (m_state)
				    {
					    case StateType.Main:
						    m_setupPostProcessing = true;
						    this.ClientBattle.ShowBanners = true;
						    BattlefieldView.BatchingGrass.EnableShadows(true);
						    break;
					    case StateType.MyArmy:
						    {
							    // Asking for MyArmy plays the "Intro" marker set as a path;
							    // without that marker, the state falls back to Main with banners
							    // and post effects restored.
							    Transform t = m_goCameras.transform.FindChild("Intro");
							    if (t != null)
							    {
								    m_cameraPath.Initialize(t.gameObject);
								    m_state = StateType.Path;
							    }
							    else
							    {
								    m_state = StateType.Main;

								    this.ClientBattle.ShowBanners = true;

								    m_setupPostProcessing = true;
							    }
						    }

						    break;

					    default:
						    break;
				    }
			    }
		    }
    	}

	    /// <summary>
	    /// Only the latest call before an Update counts, because the value is overwritten, not
	    /// summed.
	    /// </summary>
	    public void ZoomScroll(float delta)
	    {
		    m_cameraZoomPan.ResetSpeed();
		    m_delta2 = delta;
	    }

	    /// <summary>
	    /// Panning is ignored during multi-touch so it does not compete with pinch zoom.
	    /// </summary>
	    public void Drag(Vector2 delta)
	    {
		    if (Input.touchCount == 1)
		    {
			    m_cameraZoomPan.Drag(delta);
		    }
	    }

	    /// <summary>
	    /// Stays true once Finish has been called; the flag is never cleared.
	    /// </summary>
	    public bool IsFinish()
	    {
		    return m_finish;
	    }

	    /// <summary>
	    /// Sets both flags: m_finish for IsFinish, and m_finishSet so the next Update runs
	    /// SetFinish once.
	    /// </summary>
	    public void Finish()
	    {
            m_finish = m_finishSet = true;
	    }

        /// <summary>
        /// Leaves one unit on the field: every enemy unit and every other own unit is disabled, and
        /// a random handful of the target's soldiers are scattered in a ring around the Defeat
        /// marker.
        /// </summary>
        private void SetupDefeat(UnitView targetUnit)
        {
            BattlefieldView.SoldierEffectManager.Clear();
            
		    foreach (UnitView unit in this.ClientBattle.EnemyArmyView.Units)
		    {
			    unit.Disable();
		    }

		    foreach (UnitView unit in this.ClientBattle.ClientArmyView.Units)
		    {
			    if (unit != targetUnit)
			    {
				    unit.Disable();
			    }
		    }

		    List<SoldierView> runningSoldiers = new List<SoldierView>();
            // The int Range excludes its upper bound, so the count falls between DefeatSoldiersMin
            // and DefeatSoldiersMax minus 1.
            int runningSoldierMax = m_random.Range(ClientBattle.CameraSettings.DefeatSoldiersMin, ClientBattle.CameraSettings.DefeatSoldiersMax);
            // The last ReserveSoldierCount entries of Soldiers are reserves and are skipped.
            for (int i = 0; i < targetUnit.Soldiers.Length - targetUnit.Model.ReserveSoldierCount; i++)
            {
                SoldierView soldier = targetUnit.Soldiers[i];
		        // Soldiers that are fleeing or on fire, and any beyond the chosen count, are
		        // disabled; the picked ones are reset through Disable and then shown again.
		        if (!soldier.Model.IsFleeing && !soldier.IsOnFire && runningSoldiers.Count < runningSoldierMax)
		        {
			        runningSoldiers.Add(soldier);
                    soldier.Disable();
			        soldier.SetActive(true);
		        }
		        else
		        {
			        soldier.Disable();
		        }
            }

            // The soldiers' average position is only a fallback centre; a Defeat marker replaces
            // it with the terrain point under its scale helper.
            Vector3 previewPosition = new Vector3(0, 0, 0);
            foreach (SoldierView soldier in runningSoldiers)
            {
                previewPosition += soldier.GlobalPosition;
            }
            previewPosition /= runningSoldiers.Count;

		    {
                Transform t = m_goCameras.transform.FindChild("Defeat");
			    if (t != null)
			    {
                    GameObject goC = t.gameObject;
                    Transform tScale = goC.transform.FindChild("BA_man_scale");
                    GameObject goScale = tScale == null ? goC : tScale.gameObject;
				    goScale.gameObject.SetActive(false);
                    previewPosition = this.BattlefieldView.GetTerrainPosition(goScale.transform.position, false);
                    m_cameraPath.Initialize(goC);
				    State = StateType.Path;
			    }
		    }

            float radial = 0;
            Vector3 avgPosition = Vector3.zero;
            foreach (SoldierView runningSoldier in runningSoldiers)
            {
                // The ring step is 360 / n degrees with jitter of one eighth of a step each way.
                // Example: 4 soldiers sit near 0, 90, 180 and 270 degrees, each shifted up to
                // ±11.25.
                float ra = (360.0f / runningSoldiers.Count) * 0.125f;

                float r = m_random.Range(-ra, ra);
                r = (radial + r) * Mathf.Deg2Rad;
                
                radial += (360.0f / runningSoldiers.Count);

                float magnitude = m_random.Range(ClientBattle.CameraSettings.DefeatDistanceMin, ClientBattle.CameraSettings.DefeatDistanceMax);

                runningSoldier.Transform.position = new Vector3(Mathf.Sin(r) * magnitude, 0, Mathf.Cos(r) * magnitude);
                // The rotation is set while the soldier is still at the origin-based offset; with
                // a radius over 1, it faces back toward the ring centre, and the later translation
                // keeps that rotation.
                runningSoldier.Transform.LookAt(runningSoldier.Transform.position.normalized);
                runningSoldier.Transform.position += previewPosition;
                // Terrain is sampled from one unit above each soldier so it lands on the ground.
                runningSoldier.Transform.position = this.BattlefieldView.GetTerrainPosition(runningSoldier.Transform.position + Vector3.up, false);
                avgPosition += runningSoldier.Transform.position;
            }

            // The camera target is the mean of the final, terrain-snapped soldier positions.
            targetUnit.CameraActualizePos(avgPosition / runningSoldiers.Count, false);
        }

        /// <summary>
        /// Builds the victory tableau: every other unit and the projectiles are hidden, and the
        /// victory unit's healthy soldiers fill up to 23 arc slots in front of the marker before
        /// the path camera plays it.
        /// </summary>
        private void SetupVictory(GameObject go, UnitView victoryUnit)
        {
            BattlefieldView.SoldierEffectManager.Clear();
            
            this.ClientBattle.BattlefieldView.ProjectilesRootNode.gameObject.SetActive(false);
		    foreach (UnitView unit in this.ClientBattle.EnemyArmyView.Units)
		    {
			    unit.Disable();
		    }

		    foreach (UnitView unit in this.ClientBattle.ClientArmyView.Units)
		    {
			    if (unit != victoryUnit)
			    {
				    unit.Disable();
			    }
		    }

            // Slots lie on arcs around a point 12 units ahead of the marker, so the first slot
            // falls back on the marker itself.
            float distance = 12.0f;
            
		    Transform tScale = go.transform.FindChild("BA_man_scale");
		    GameObject goScale = tScale == null ? go : tScale.gameObject;
		    goScale.gameObject.SetActive(false);

		    Vector3 target = goScale.transform.position + goScale.transform.forward * distance;
		    List<Vector3> pos = new List<Vector3>();
		    
		    // Heading of the marker's forward vector on the ground plane, measured from +z toward
		    // +x.
		    float rad = Mathf.Atan2(goScale.transform.forward.x, goScale.transform.forward.z);
		    {
			    float angle = rad;

			    float posFactorZ = Mathf.Cos(angle) * distance;
			    float posFactorX = Mathf.Sin(angle) * distance;

			    Vector3 v = target - new Vector3(posFactorX, 0, posFactorZ);
			    pos.Add(v);
		    }

		    // Three arcs of 8, 8 and 6 slots after the first one. Distance and angle step compound
		    // per arc: 12 and 7°, then 9 and 10.5°, then 6.75 and 15.75°.
		    int[] linesCount = new int[]{5, 5, 4};
		    float[] factorDistance = new float[]{1.0f, 0.75f, 0.75f};
		    float[] factorAngle = new float[]{1.0f, 1.5f, 1.5f};
		    float[] scalarAngle = new float[]{0, 0.5f, 0.25f};

		    float posAngleDiff = 7.0f;

            for (int line = 0; line < linesCount.Length; line++)
            {
                distance *= factorDistance[line];
                posAngleDiff *= factorAngle[line];
                for (int i = 1; i < linesCount[line]; i++)
                {
                    // Each arc places mirrored pairs at ±(i·step − step·scalar). Example, second
                    // arc: 5.25°, 15.75°, 26.25° and 36.75° on both sides.
                    float angle = rad + Mathf.Deg2Rad * (i * posAngleDiff - posAngleDiff * scalarAngle[line]);

                    float posFactorZ = Mathf.Cos(angle) * distance;
                    float posFactorX = Mathf.Sin(angle) * distance;

                    Vector3 v = target - new Vector3(posFactorX, 0, posFactorZ);
                    pos.Add(v);

                    angle = rad - Mathf.Deg2Rad * (i * posAngleDiff - posAngleDiff * scalarAngle[line]);

                    posFactorZ = Mathf.Cos(angle) * distance;
                    posFactorX = Mathf.Sin(angle) * distance;

                    v = target - new Vector3(posFactorX, 0, posFactorZ);
                    pos.Add(v);
                }
            }

            int posIndex = 0;
            Vector3 avgPosition = Vector3.zero;
            // Slots go to alive, non-fleeing soldiers in array order; the rest, and any past the
            // last slot, are disabled.
            foreach (SoldierView soldier in victoryUnit.Soldiers)
            {
                if (soldier.Model.IsAlive && !soldier.Model.IsFleeing)
                {
                    if (posIndex < pos.Count)
                    {
                        Vector3 localPos = this.BattlefieldView.LocalPosition(pos[posIndex]);
                        Vector2D localPos2 = new Vector2D((Fixed32)localPos.x, (Fixed32)localPos.z);

                        // Up to 0.3 units of jitter on each local axis, kept in fixed-point so the
                        // model position and the view match.
                        localPos2 += new Vector2D((Fixed32)m_random.Range(-0.3f, 0.3f), (Fixed32)m_random.Range(-0.3f, 0.3f));

                        Vector3 shitPos = new Vector3((float)localPos2.x, 0, (float)localPos2.y);
                        // Terrain is sampled from 10 units above the slot so the soldier lands on
                        // the ground.
                        shitPos = victoryUnit.Army.GetLocalTerrainPosition(shitPos + Vector3.up * 10);

                        // The pose direction points from the arc centre out to the soldier's slot,
                        // converted to battlefield-local space.
                        Vector3 targetPos = this.BattlefieldView.LocalPosition((pos[posIndex] - target).normalized);
                        soldier.StrikeVictoryPose(new Vector2D((Fixed32)targetPos.x, (Fixed32)targetPos.z));

                        soldier.Model.CurrentState.Position = localPos2;
                        soldier.Transform.position = shitPos;
                        avgPosition += shitPos;
                        posIndex++;
                    }
                    else
                    {
                        soldier.Disable();
                    }
                }
                else
                {
                    soldier.Disable();
                }
            }
            
            // The camera target is the mean position of the placed soldiers.
            victoryUnit.CameraActualizePos(avgPosition / posIndex, true);

            m_cameraPath.Initialize(go);
            State = StateType.Path;
        }
        
        /// <summary>
        /// Picks the finish scene. If any own unit is alive, a random non-reserve unit and a random
        /// Victory marker drive SetupVictory; otherwise the longest-lived unit drives SetupDefeat.
        /// Icons and unit effects are hidden afterwards.
        /// </summary>
        private void SetFinish()
        {
            ArmyModel myArmy = this.ClientBattle.ClientArmyView.Model;

            // The seed is the sum of the unit types alive on both sides, so the same survivors
            // give the same random choices.
            int seed = 0;
            foreach (UnitModel unit in myArmy.AliveUnits)
            {
                seed += (int) unit.Type;
            }
            foreach (UnitModel unit in myArmy.EnemyArmy.AliveUnits)
            {
                seed += (int) unit.Type;
            }
            m_random = new MyRandom(seed);

            if (myArmy.AliveUnits.Count > 0)
            {
                List<UnitModel> al = new List<UnitModel>();
                foreach (UnitModel unit in myArmy.AliveUnits)
                {
                    if (!unit.CurrentState.IsReserve)
                    {
                        al.Add(unit);
                    }
                }
                // Assumes at least one alive unit is out of reserve; with none, Range(0, 0) gives
                // index 0 into an empty list.
                UnitModel vUnit = al[m_random.Range(0, al.Count)];
                UnitView victoryUnit = this.ClientBattle.ClientArmyView.GetUnit(vUnit.UniqueID);

                List<GameObject> victoryGameObjects = new List<GameObject>();
                // Markers named Victory1 through Victory9 are gathered; any missing names are
                // skipped.
                for (int i = 1; i < 10; i++)
                {
                    string name = "Victory" + i;

                    Transform t = m_goCameras.transform.FindChild(name);
                    if (t != null)
                    {
                        GameObject go = t.gameObject;
                        victoryGameObjects.Add(go);
                    }
                }

                // The victory state starts even when no Victory marker exists, in which case no
                // tableau or camera path is set up.
                victoryUnit.StartVictoryState();

                if (victoryGameObjects.Count > 0)
                {
                    GameObject go = victoryGameObjects[m_random.Range(0, victoryGameObjects.Count)];
                    SetupVictory(go, victoryUnit);
                }
            }
            else
            {
                // Only a TimeAlive strictly above the previous best wins, so ties keep the earlier
                // unit.
                UnitView unitToLeave = null;
                float bestTime = 0.0f;
                foreach (UnitView unit in this.ClientBattle.ClientArmyView.Units)
                {
                    if (unit.TimeAlive > bestTime)
                    {
                        bestTime = unit.TimeAlive;
                        unitToLeave = unit;
                    }
                }
                SetupDefeat(unitToLeave);
            }

            BattlefieldView.SoldierEffectManager.DisableIconsGroup();
            this.BattlefieldView.UnitFXRootNode.gameObject.SetActive(false);
        }

        /// <summary>
        /// Seeded wrapper so the finish scene's picks depend only on the seed built in SetFinish.
        /// </summary>
        class MyRandom
        {
            private readonly System.Random _random;

            public MyRandom(int seed)
            {
                _random = new System.Random(seed);
            }

            /// <summary>
            /// The upper bound max is passed to System.Random as is, and that bound is exclusive.
            /// </summary>
            public int Range(int min, int max)
            {
                return _random.Next(min, max);
            }

            /// <summary>
            /// Uniform value from min up to, but not including, max.
            /// </summary>
            public float Range(float min, float max)
            {
                return min + (float)_random.NextDouble() * (max - min);
            }
        }

	    /// <summary>
	    /// Restores fog to the captured distances scaled by 1.6 / aspect, then copies go's allowed
	    /// effect values onto the main camera; a CameraInfo with nonzero fog overrides the fog.
	    /// </summary>
	    public void SetupPostProcessing(GameObject go)
	    {
		    // Example: 16:9 gives coef 0.9 and pulls fog closer, while 4:3 gives 1.2 and pushes it
		    // farther.
		    float ratio = (float)Screen.width / Screen.height;
		    float coef = 1.6f / ratio;
		    RenderSettings.fogStartDistance = m_linearFogStart * coef;
		    RenderSettings.fogEndDistance = m_linearFogEnd * coef;

		    if (go)
		    {
			    PostEffectsBase[] posts = go.GetComponents<PostEffectsBase>();
			    foreach (PostEffectsBase p in posts)
			    {
				    if ((p as DepthOfField34) != null && Client.PlatformQualitySettings.PostProDepthOfField ||
				        (p as DepthOfFieldScatter) != null && Client.PlatformQualitySettings.PostProDepthOfField ||
				        (p as Bloom) != null && Client.PlatformQualitySettings.PostProBloom ||
				        (p as FastBloom) != null && Client.PlatformQualitySettings.PostProBloom ||
				        (p as ScreenOverlay) != null && Client.PlatformQualitySettings.PostProScreenOverlay ||
				        (p as GlobalFog) != null && Client.PlatformQualitySettings.PostProGlobalFog ||
				        (p as ContrastEnhance) != null && Client.PlatformQualitySettings.PostProContrastEnhance ||
				        (p as ColorCorrectionCurves) != null && Client.PlatformQualitySettings.PostProColorCorrectionCurves)
				    {
					    // Each allowed effect is copied onto the main camera's component of the
					    // same type, and the enabled flag is carried over.
					    PostEffectsBase def = Camera.main.gameObject.GetComponent(p.GetType()) as PostEffectsBase;

					    GameObjectHelpers.CopyComponent(p, def);
					    def.enabled = p.enabled;


					    // Focus visualisation is switched off on the target so a debug overlay
					    // never carries over from go.
					    DepthOfFieldScatter dofOld = def as DepthOfFieldScatter;
					    if (dofOld != null)
					    {
						    dofOld.visualizeFocus = false;
					    }

					    DepthOfField34 dof34Old = def as DepthOfField34;
					    if (dof34Old != null)
					    {
						    dof34Old.visualize = false;
					    }

				    }
			    }

			    // Fog from CameraInfo is used only when at least one of its two distances is
			    // nonzero.
			    CameraInfo info = go.GetComponent<CameraInfo>();
			    if (info != null)
			    {
				    if (info.FogFar != 0.0f || info.FogNear != 0.0f)
				    {
					    RenderSettings.fogStartDistance = info.FogNear;
					    RenderSettings.fogEndDistance = info.FogFar;
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// time 0 gives the default camera's effect values and fog; time 1 gives go's values.
	    /// </summary>
	    public void SetupPostProcessingBlend(GameObject go, float time)
	    {
		    float alpha = 1.0f - time;

		    if (go)
		    {
			    PostEffectsBase[] posts = go.GetComponents<PostEffectsBase>();

			    foreach (PostEffectsBase p in posts)
			    {
				    if ((p as DepthOfField34) != null && Client.PlatformQualitySettings.PostProDepthOfField ||
				        (p as DepthOfFieldScatter) != null && Client.PlatformQualitySettings.PostProDepthOfField ||
				        (p as Bloom) != null && Client.PlatformQualitySettings.PostProBloom ||
				        (p as FastBloom) != null && Client.PlatformQualitySettings.PostProBloom ||
				        (p as ScreenOverlay) != null && Client.PlatformQualitySettings.PostProScreenOverlay ||
				        (p as GlobalFog) != null && Client.PlatformQualitySettings.PostProGlobalFog ||
				        (p as ContrastEnhance) != null && Client.PlatformQualitySettings.PostProContrastEnhance ||
				        (p as ColorCorrectionCurves) != null && Client.PlatformQualitySettings.PostProColorCorrectionCurves)
				    {
					    // Each allowed effect is blended field by field from the m_defaultCamera
					    // copy toward go's copy, and the result is written into the main camera's
					    // component.
					    PostEffectsBase defBlend = Camera.main.gameObject.GetComponent(p.GetType()) as PostEffectsBase;
					    PostEffectsBase defOld = m_defaultCamera.GetComponent(p.GetType()) as PostEffectsBase;

					    BlendComponent(defOld, p, defBlend, time);
					    defBlend.enabled = p.enabled;
				    }
			    }

			    CameraInfo info = go.GetComponent<CameraInfo>();
			    if (info != null)
			    {
				    if (info.FogFar != 0.0f || info.FogNear != 0.0f)
				    {
					    float ratio = (float)Screen.width / Screen.height;
					    float coef = 1.6f / ratio;

					    // Example: with time 0.25, fog start is 0.25 × FogNear plus 0.75 × the
					    // aspect-scaled default start.
					    RenderSettings.fogStartDistance = info.FogNear * time + m_linearFogStart * coef * alpha;
					    RenderSettings.fogEndDistance = info.FogFar * time + m_linearFogEnd * coef * alpha;
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// Linear blend by reflection: for each public float or Color field of cdest's type, it
	    /// writes from × (1 − t) + to × t; other field types are left unchanged. cfrom and cto must
	    /// have that same type.
	    /// </summary>
	    private static void BlendComponent(Component cfrom, Component cto, Component cdest, float t)
	    {
		    FieldInfo[] f = cdest.GetType().GetFields();

		    foreach (FieldInfo info in f)
		    {
			    if (info.FieldType == typeof(float))
			    {
				    info.SetValue(cdest, (float)info.GetValue(cfrom) * (1.0f - t) + (float)info.GetValue(cto) * t);
				    continue;
			    }
			    if (info.FieldType == typeof(Color))
			    {
				    info.SetValue(cdest, (Color)info.GetValue(cfrom) * (1.0f - t) + (Color)info.GetValue(cto) * t);
			    }
		    }
	    }

	    /// <summary>
	    /// Depth-first walk that deactivates every object named BA_man_scale; the walk also
	    /// continues into the children of objects it deactivates.
	    /// </summary>
	    private static void CinematicsTurnOffMan(GameObject go)
	    {
		    if (go == null)
		    {
			    return;
		    }

		    if (go.name == "BA_man_scale")
		    {
			    go.SetActive(false);
		    }

		    for (int i = 0; i < go.transform.childCount; i++)
		    {
			    CinematicsTurnOffMan(go.transform.GetChild(i).gameObject);
		    }
	    }

	    private bool m_finish, m_finishSet;
	    /// <summary>
	    /// The cinematic root in use: CinematicCameras, or its sprite variant when soldiers render
	    /// as sprites; every marker lookup goes through it.
	    /// </summary>
	    private readonly GameObject m_goCameras;

	    /// <summary>
	    /// Zoom requested by ZoomScroll and not yet applied; Update consumes it and zeroes it.
	    /// </summary>
	    private float m_delta2;

	    /// <summary>
	    /// Creates the reduced-size target, routes the main camera into it, and shows it through
	    /// the UI camera's Render2Texture widget.
	    /// </summary>
	    RenderTexture CreateRenderTexture()
	    {
		    // Example: a 1920×1080 screen with RealmRenderSize 0.5 gives a 960×540 texture; the
		    // products are truncated toward zero.
		    RenderTexture rt = new RenderTexture((int)(Screen.width * Client.PlatformQualitySettings.RealmRenderSize.x), (int)(Screen.height * Client.PlatformQualitySettings.RealmRenderSize.y), 0, RenderTextureFormat.Default);
		    rt.generateMips = false;
		    rt.useMipMap = false;

		    Camera.main.targetTexture = rt;

		    // The UI camera now clears with the skybox because it draws the full screen.
		    GameObject goUi = GameObject.Find("UIRoot/UICamera");
		    goUi.GetComponent<Camera>().clearFlags = CameraClearFlags.Skybox;

		    GameObject goUiTexture = TransformHelpers.FindIncludingInactive(goUi.transform, "Render2Texture").gameObject;
		    goUiTexture.SetActive(true);
		    goUiTexture.GetComponent<UITexture>().mainTexture = Camera.main.targetTexture;

		    return Camera.main.targetTexture;
	    }

	    private DynamicTexture m_RenderTexture;
	    /// <summary>
	    /// Created in SetFinish before the finish-scene setup, which draws all of its random values
	    /// from it.
	    /// </summary>
	    private MyRandom m_random;
    }
}
