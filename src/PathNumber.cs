/*
 * Component storing a minimum and maximum path count plus an activable flag.
 */
using UnityEngine;

public class PathNumber : MonoBehaviour {
	public int PathsMin;
	public int PathsMax;
	public bool Activable;
}
