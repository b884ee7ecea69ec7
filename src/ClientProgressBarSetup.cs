/*
 * Holds inspector colours for a progress bar's empty and full ends, plus a brightness value.
 */
using UnityEngine;

public class ClientProgressBarSetup : MonoBehaviour
{
	public Color Depleted;
	public Color Full;
	public float Brightness;
}
