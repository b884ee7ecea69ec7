/*
 * Names seasons 0 to 3; None and Count share the value 4.
 */
using UnityEngine;

public enum SeasonType
{
	Summer,
	Autumn,
	Winter,
	Spring,
	None,
	Count = 4
}
