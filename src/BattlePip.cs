/*
 * Unity component that tags its game object with a pip kind (inland or beach) and a MissionType.
 */
using UnityEngine;


public class BattlePip : MonoBehaviour
{

	public enum Type
	{
		InLand = 0,
		Beach = 1
	}

	public Type PipType;
	public MissionType MissionType;


}
