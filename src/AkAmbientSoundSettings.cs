/*
 * Holds ambience choices for the inspector: ambience, season, wind, ground, thunder and rain
 * flags, and a prefab. Season defaults to Summer.
 */
using UnityEngine;

public class AkAmbientSoundSettings : MonoBehaviour
{
	public enum Ambience
	{
		Default = 0,
		Beach = 1,
	}
	
	public enum GroundType
	{
		Grass = 0,
		Snow
	}
	
	public enum Season
	{
		Spring = 0,
		Summer = 1,
		Autumn = 2,
		Winter = 3
	}
	
	public enum WindType
	{
		Warm = 0,
		Cold = 1
	}

	public Ambience ambience;
	public Season season = Season.Summer;
	public WindType windType;
	public GroundType groundType;
	public bool playThunder;
	public bool playRain;
	public GameObject ambiencePrefab;
}
