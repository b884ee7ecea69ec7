/*
 * Component holding a standby time range, standby percentage, angle flag and action name.
 */
using UnityEngine;

public class PosBehaviour : MonoBehaviour {
	public Vector2 StandbyTime = new Vector2(3, 5);
	public int StandbyPercentage;
	public bool StandbyAngle;
	public string AniActionName;
}
