/*
 * Frames both armies in the initial 3D battle view by moving the camera each frame while keeping
 * its stored rotation and field of view. Initialize caches the camera's current pose and seeds a
 * box around the non-reserve alive units of both armies, and Update must run after it. Each Update
 * eases that box toward the units' current box, projects its bordered ground corners into viewport
 * space, and backs the camera away along its view axis until that area fits. The resulting pose is
 * stored, exposed through Position and Rotation, and flattened up and right axes are published.
 */
using UnityEngine;
using KingdomsBattle;


namespace KingdomsClient
{
    // Kamera ktora je pouzita v prvotnom pohlade (3D).
    public class BattleCameraMain
    {
        /// <summary>
        /// Camera up axis with its y removed and normalized after each Update; it becomes zero when
        /// the camera's up axis is vertical.
        /// </summary>
        public Vector3 TransformUp { get; private set; }
        public Vector3 TransformRight { get; private set; }

        public Vector3 Position { get { return m_keepPosition; } }
        public Quaternion Rotation { get { return m_keepRotation; } }
        public float FOV { get { return m_keepFOV; } }

        private const float CameraFollowZoomFactor = 1.0f;
        private const float CameraFollowMoveFactor = 10f;
        private readonly BattleCameraManager m_cameraManager;

        /// <summary>
        /// Pose kept between frames; Update writes it back onto the camera before projecting, so
        /// the viewport math uses the last computed pose rather than whatever other code left on
        /// the transform.
        /// </summary>
        private float m_keepFOV;
	    private Vector3 m_keepPosition;
	    private Quaternion m_keepRotation;

        private Vector3 m_realCameraPosition;

	    /// <summary>
	    /// Smoothed world-space box around the units, moved toward the live box each frame instead
	    /// of jumping.
	    /// </summary>
	    private Bounds m_actualBounds;

        public BattleCameraMain(BattleCameraManager cameraManager)
        {
            m_cameraManager = cameraManager;
        }

	    public void Initialize()
	    {
		    m_keepFOV = m_cameraManager.Camera.fieldOfView;

		    var trans = m_cameraManager.Camera.transform;
		    m_keepPosition = trans.position;
		    m_keepRotation = trans.rotation;

            m_realCameraPosition = trans.position;

            // A default Bounds is a zero-size box at the origin, so the seeded box also contains
            // the world origin.
            m_actualBounds = new Bounds();
            UnitsBounds(m_cameraManager.BattlefieldView.LeftArmy, ref m_actualBounds);
            UnitsBounds(m_cameraManager.BattlefieldView.RightArmy, ref m_actualBounds);

            // When the two width settings don't sum to zero, the box's z range is fixed to
            // -MainCameraWidthNeg..MainCameraWidthPos, so only x and y follow the units.
            if (ClientBattle.CameraSettings.MainCameraWidthPos + ClientBattle.CameraSettings.MainCameraWidthNeg != 0)
            {
                m_actualBounds.min = new Vector3(m_actualBounds.min.x, m_actualBounds.min.y, ClientBattle.CameraSettings.MainCameraWidthNeg * -1);
                m_actualBounds.max = new Vector3(m_actualBounds.max.x, m_actualBounds.max.y, ClientBattle.CameraSettings.MainCameraWidthPos * 1);
            }
	    }

        public void Update(float deltaTime)
        {
            m_cameraManager.Camera.fieldOfView = m_keepFOV;

            var trans = m_cameraManager.Camera.transform;
            trans.position = m_keepPosition;
            trans.rotation = m_keepRotation;

            var armyLeft = m_cameraManager.BattlefieldView.LeftArmy;
            var armyRight = m_cameraManager.BattlefieldView.RightArmy;
            // The box only changes while both armies have alive units; otherwise the camera keeps
            // framing the last box.
            if (armyLeft.Model.AliveUnits.Count > 0 && armyRight.Model.AliveUnits.Count > 0)
            {
                // Size -1000 gives min 500 and max -500 on each axis, an inverted box:
                // encapsulating a point within ±500 sets both edges from it, so the box starts at
                // the first unit rather than the origin.
                var newBounds = new Bounds(Vector3.zero, Vector3.one * -1000);
                UnitsBounds(armyLeft, ref newBounds);
                UnitsBounds(armyRight, ref newBounds);

                if (ClientBattle.CameraSettings.MainCameraWidthPos + ClientBattle.CameraSettings.MainCameraWidthNeg != 0)
                {
                    newBounds.min = new Vector3(newBounds.min.x, newBounds.min.y, ClientBattle.CameraSettings.MainCameraWidthNeg * -1);
                    newBounds.max = new Vector3(newBounds.max.x, newBounds.max.y, ClientBattle.CameraSettings.MainCameraWidthPos * 1);
                }

                // Use smoothing to avoid camera jumping
                var ratio = Mathf.Min(1.0f, ClientBattle.CameraSettings.MainCameraSpeed * deltaTime * 50);

                // Each edge moves the fraction ratio of the way to its target; with
                // MainCameraSpeed 0.2 and deltaTime 0.02, ratio is 0.2, so an x edge 10 units off
                // moves 2, while z moves a hundredth of that rate.
                m_actualBounds.max += new Vector3(
                    (newBounds.max.x - m_actualBounds.max.x) * ratio,
                    (newBounds.max.y - m_actualBounds.max.y) * ratio,
                    (newBounds.max.z - m_actualBounds.max.z) * ratio * 0.01f);
                m_actualBounds.min += new Vector3(
                    (newBounds.min.x - m_actualBounds.min.x) * ratio,
                    (newBounds.min.y - m_actualBounds.min.y) * ratio,
                    (newBounds.min.z - m_actualBounds.min.z) * ratio * 0.01f);
            }
            var border = ClientBattle.CameraSettings.MainCameraBorder;

            // Corners of the box grown by MainCameraBorder on x and z; their heights come from the
            // terrain below.
            var corners = new Vector3[]
                              {
                                  new Vector3(m_actualBounds.min.x - border, 0, m_actualBounds.min.z - border),
                                  new Vector3(m_actualBounds.max.x + border, 0, m_actualBounds.min.z - border),
                                  new Vector3(m_actualBounds.min.x - border, 0, m_actualBounds.max.z + border),
                                  new Vector3(m_actualBounds.max.x + border, 0, m_actualBounds.max.z + border)
                              };
            var cornerMid = Vector3.up * 2 + m_cameraManager.BattlefieldView.GetTerrainPosition((corners[0] + corners[1] + corners[2] + corners[3]) / 4, false);
            var bounds = new Bounds();
            // The viewport-space box starts at the projected centre and grows to hold each
            // projected corner, all lifted 2 units above the terrain.
            bounds.center = m_cameraManager.Camera.WorldToViewportPoint(cornerMid);

            foreach (var c in corners)
            {
                var repos = m_cameraManager.Camera.WorldToViewportPoint(Vector3.up * 2 + m_cameraManager.BattlefieldView.GetTerrainPosition(c, false));
                bounds.Encapsulate(repos);
            }

            var finalpos = bounds.center;
            // Extents divided by 0.5 is the full span as a fraction of the screen: corners from
            // viewport x 0.1 to 0.9 give extents 0.4 and horizontalSize 0.8.
            var horizontalSize = bounds.extents.x / 0.5f;
            var verticalSize = bounds.extents.y / 0.5f;

            // The larger fraction decides how far to back off, so both width and height fit.
            var requiredDistance = Mathf.Max(horizontalSize, verticalSize) * CameraFollowZoomFactor;

            var boundsCenter = finalpos;
            boundsCenter.z = CameraFollowMoveFactor * m_cameraManager.Camera.nearClipPlane;
            boundsCenter = m_cameraManager.Camera.ViewportToWorldPoint(boundsCenter);

            // Plane through (0, -1, 0) with an upward normal, that is the level y = -1.
            var fwdPlane = new Plane(Vector3.up, -Vector3.up);
            float distToPlane;

            // Casting backward from the centre point, a hit at distance d gives a depth multiplier
            // of 10 - d floored at 1, so a hit at 4 gives 6; a miss leaves 10.
            if(fwdPlane.Raycast(new Ray(boundsCenter, -m_cameraManager.Camera.transform.forward), out distToPlane))
            {
                distToPlane = CameraFollowMoveFactor - distToPlane;

                if(distToPlane < 1)
                {
                    distToPlane = 1;
                }
            }
            else
            {
                distToPlane = CameraFollowMoveFactor;
            }

            // The box centre at this depth becomes the camera position, then the camera is pushed
            // back along its own view axis by requiredDistance × depth, e.g. 0.8 × 3 = 2.4 units.
            var depth = distToPlane * m_cameraManager.Camera.nearClipPlane;
            finalpos.z = depth;
            finalpos = (m_cameraManager.Camera.ViewportToWorldPoint(finalpos));

	        trans.localPosition = finalpos;
	        trans.Translate(new Vector3(0, 0, -requiredDistance * depth), Space.Self);
	        trans.rotation = m_keepRotation;

		    // The computed pose becomes the stored pose restored at the start of the next Update.
		    m_keepRotation = trans.rotation;
		    m_keepPosition = trans.position;

	        // Adding the full difference makes the real position equal the stored one.
	        m_realCameraPosition += m_keepPosition - m_realCameraPosition;
	        trans.position = m_realCameraPosition;

	        TransformUp = new Vector3(trans.up.x, 0, trans.up.z);
	        TransformUp = TransformUp.normalized;
	        TransformRight = new Vector3(trans.right.x, 0, trans.right.z);
	        TransformRight = TransformRight.normalized;
        }

        /// <summary>
        /// Grows bounds by the global bounding-box corners of each alive unit whose current state
        /// is not reserve, so reserve units don't affect framing.
        /// </summary>
        private static void UnitsBounds(ArmyView army, ref Bounds bounds)
        {
            foreach (var uid in army.Model.AliveUnits)
            {
                 if (!uid.CurrentState.IsReserve)
                 {
                     var uv = army.GetUnit(uid.UniqueID);
                     bounds.Encapsulate(uv.BoundingBoxGlobalMin);
                     bounds.Encapsulate(uv.BoundingBoxGlobalMax);
                 }
            }
        }
    }
}
