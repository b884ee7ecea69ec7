/*
 * Holds inspector-set camera values: four edge offsets, movement velocity and damping limits, and
 * depth-of-field settings for far and near views. The class has no logic of its own.
 */
using UnityEngine;

public class ClientCameraSetup : MonoBehaviour
{
    public float OffsetLeft;
    public float OffsetTop;
    public float OffsetRight;
    public float OffsetBottom;

    public float CameraVelocityScale;
    public float DampScale;
    public float MaxVelocity;

    /// <summary>
    /// The depth-of-field and focal fields start with these defaults, which inspector values
    /// replace; the offset and velocity fields default to zero.
    /// </summary>
    public float FarFocalDiscanceDOF = 429.26f;
    public float FarFocalSizeDOF = 0.4f;
    public float FarApertureDOF = 26.0f;

    public float NearFocalDiscanceDOF = 300.0f;
    public float NearFocalSizeDOF = 2.0f;
    public float NearApertureDOF = 26.0f;

    public float Far34FocalPoint = 460.0f;
    public float Near34FocalPoint = 275.0f;

    public float Far34FocalSize = 40.0f;
    public float Near34FocalSize = 80.0f;
}
