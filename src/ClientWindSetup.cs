/*
 * Inspector-tuned wind values, plus separate low-quality realm wind factors for small and large
 * screens.
 */
using UnityEngine;

public class ClientWindSetup : MonoBehaviour
{
	public float WindStrength;
	public float WindVelocity;
	public float WindMacroScale;
	public float WindMicroScale;
	public float RealmWindLQSmallScreen = 1;
	public float RealmWindLQLargeScreen = 0.75f;
}
