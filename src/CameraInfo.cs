using UnityEngine;

/// <summary>
/// Settings placed on a camera object in a scene: a seasonal realm light or a node of a battle
/// camera path. Fog distances of zero mean the fog is left as it is.
/// </summary>
public class CameraInfo : MonoBehaviour
{
	/// <summary>
	/// Seconds the camera stays on this path node before it moves on.
	/// </summary>
	public float WaitTime;

	/// <summary>
	/// Seconds the camera takes to travel from this node to the next.
	/// </summary>
	public float Time;

	/// <summary>
	/// Curve of the move to the next node, and of the realm fog over the zoom range.
	/// </summary>
	public Easing.Equation Curve = Easing.Equation.Linear;

	/// <summary>
	/// Keeps the camera Height above the terrain while it travels, rather than at the nodes'
	/// own heights.
	/// </summary>
	public bool AutoHeight;
	public float Height;

	public float FogNear;
	public float FogFar;
}
