/*
 * Holds inspector-set model prefabs, loop limits for three animations, and translation and
 * rotation speeds as plain data with no logic.
 */
using UnityEngine;

public class ClientNaturalFoodSetup : MonoBehaviour 
{
	public GameObject[] DeerModels;	
	public int MaxBreathingLoops = 2;
	public int MaxBleatingLoops = 2;
	public int MaxEatingLoops = 2;
	public float TranslationVelocity    = 0.005f;
	public float RotationVelocity       = 0.005f;  
	public float TranslationAnimationVelocity = 0.5f;     	
}
