/*
 * Holds one prey kind's spawn and hunt settings. They can be edited in the Unity inspector and are
 * also read from and written to a space-separated text form, whose field order the reader
 * constructor and Serialize share.
 */
using System;
using System.IO;
using UnityEngine;

namespace KingdomsRealm
{
	[Serializable]
	public class PreyDetails
	{
		public HuntingPreyType PreyType;
		public int SpawnChancePercent;

		/// <summary>
		/// Hidden in the inspector but still serialized by Unity and by Serialize.
		/// </summary>
		[HideInInspector]
		public int MinResourceCount;
		[HideInInspector]
		public int MaxResourceCount;
		public int MinHuntValue;
		public int MaxHuntValue;

		public GridCellType[] SpawnCellTypes;

		public PreyDetails()
		{
		}

		public PreyDetails(TextReader reader)
		{
			// Enum values are parsed by name, so renaming a HuntingPreyType or GridCellType member
			// breaks text already stored.
			PreyType = (HuntingPreyType)Enum.Parse(typeof(HuntingPreyType), ParsingHelpers.ReadWord(reader));
			SpawnChancePercent = int.Parse(ParsingHelpers.ReadWord(reader));
			MinResourceCount = int.Parse(ParsingHelpers.ReadWord(reader));
			MaxResourceCount = int.Parse(ParsingHelpers.ReadWord(reader));
			MinHuntValue = int.Parse(ParsingHelpers.ReadWord(reader));
			MaxHuntValue = int.Parse(ParsingHelpers.ReadWord(reader));

			// A count precedes the cell types; a count of zero yields an empty array.
			var i = int.Parse(ParsingHelpers.ReadWord(reader));
			SpawnCellTypes = new GridCellType[i];
			for (int j = 0; j < i; j++)
			{
				SpawnCellTypes[j] = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
			}
		}

		/// <summary>
		/// Output ends with a trailing space, so records can be concatenated.
		/// </summary>
		public string Serialize()
		{
			string s = PreyType + " " + SpawnChancePercent + " " + MinResourceCount + " " + MaxResourceCount + " " +
				   MinHuntValue + " " + MaxHuntValue + " " + SpawnCellTypes.Length + " ";
			for (int i = 0; i < SpawnCellTypes.Length; i++)
			{
				s += SpawnCellTypes[i] + " ";
			}

			return s;
		}
	}
}
