using UnityEngine;

/// <summary>
/// Battle camera tuning: the main view's framing, the zoomed and pan views, and the defeat shot.
/// </summary>
public class ClientBattleCameraSetup : MonoBehaviour
{
    public float MainCameraSpeed = 0.1f;
    public float MainCameraBorder = 5.0f;
    /// <summary>
    /// Half widths of the framed field along Z; both at 0 frames the armies' own bounds.
    /// </summary>
    public float MainCameraWidthPos = 25.0f;
    public float MainCameraWidthNeg = 25.0f;

    public float ZoomCameraDistance = 20.0f;
    public float ZoomCameraSpeed = 0.05f;
    public float ZoomCameraFOV = 40.0f;
    public float ZoomCameraAngle = 20.0f;
    public float ZoomCameraTurn = 0.0f;
    public float ZoomCameraOffsetZ = 0.0f;
    public float ZoomCameraPanDamp = 5.0f;

    public float ZoomPanCameraSpeed = 1.0f;
    public float ZoomPanExtraBorder = 10.0f;
    public float ZoomPanExtraHeight = 0.0f;
    /// <summary>
    /// Camera height under which the unit flags are hidden.
    /// </summary>
    public float ZoomPanFlagsDisappear = 5.0f;

    /// <summary>
    /// Highest zoom when soldiers are drawn as sprites; the mesh modes stop at 1.
    /// </summary>
    public float SpritesMaxZoom = 1.0f;

    public int DefeatSoldiersMin = 3;
    public int DefeatSoldiersMax = 8;
    public float DefeatDistanceMin = 10.0f;
    public float DefeatDistanceMax = 20.0f;
}
