/*
 * Names two preparation kinds: Load (0) and Unload (1).
 */
using UnityEngine;

public enum PreparationType
{
	Preparation_Load,
	Preparation_Unload
}
