/*
 * Keeps one ClientMobileSetup per mobile type in a static table shared by every instance, rebuilt
 * from text and looked up by type.
 */
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientMobilesSetup : MonoBehaviour
	{
		public GameObject[] SheepModels;
		public GameObject[] ShearedSheepModels;
		public GameObject[] CattleModels;

		private static readonly Dictionary<MobileType, ClientMobileSetup> Setups = new Dictionary<MobileType, ClientMobileSetup>();
		public static ClientMobileSetup GetMobileSetup(MobileType mobileType)
		{
			if (Setups == null || !Setups.ContainsKey(mobileType))
				return null;
			return Setups[mobileType];
		}

		public static void DeserializeMobileSetups(StringReader reader)
		{
			// Clearing first lets a reload replace all entries. Each entry is a type name followed
			// by that type's own block, and a repeated type makes Add throw.
			Setups.Clear();
			int numSetups = int.Parse(ParsingHelpers.ReadWord(reader));
			for (int i = 0; i < numSetups; ++i)
			{
				MobileType mobileType = (MobileType) System.Enum.Parse(typeof (MobileType), ParsingHelpers.ReadWord(reader));
				Setups.Add(mobileType, new ClientMobileSetup(reader));
			}
		}

	}
}
