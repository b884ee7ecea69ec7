/*
 * Names setups tabs; None is -1, Army 0 through Masters 4, and Count 5.
 */
using UnityEngine;

public enum SetupsPanelGroupTabType
{
	None = -1,
	Army,
	Portrait,
	Crest,
	Power,
	Masters,
	Count
}
