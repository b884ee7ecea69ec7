/*
 * Names show conditions None (0) and WhenBurning (1); NumGroups is 2.
 */
using UnityEngine;

public enum ShowCondition
{
	None,
	WhenBurning,
	NumGroups
}
