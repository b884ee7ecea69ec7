/*
 * Names slope wall variants from Random (0) through Castle and Harbour to Bridge (3).
 */
using UnityEngine;

public enum SlopeWallVariation
{
	Random,
	Castle,
	Harbour,
	Bridge
}
