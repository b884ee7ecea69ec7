/*
 * Names resource kinds 0 to 13; Count, None and Any all equal 14, and Treasure is 32768, bit 15.
 */
using System;
using UnityEngine;

[Serializable]
public enum ResourceType
{
	Gold,
	Silver,
	Food,
	Stone,
	Wood,
	Worker,
	SkilledWorker,
	Soldier,
	Church,
	Honour,
	CraftingMaterial,
	SilverBracelets,
	CraftedItem,
	FailedCraftedItem,
	Count,
	None = 14,
	Any = 14,
	Treasure = 32768
}
