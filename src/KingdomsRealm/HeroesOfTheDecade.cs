/*
 * Maps a zero-based rank index to prizes. Indices 0–4 win the male pledge content or gendered duel
 * content, and later indices win the female pledge content or GatedContentType.Count for duels.
 * Gold comes from HOTDGoldRewards by index and is 0 past the array's end.
 */
namespace KingdomsRealm
{
	public static class HeroesOfTheDecade
	{
		public static GatedContentType GetPledgeGatedContentPrize(int rankIndex)
		{
			return rankIndex < 5 ? GatedContentType.HeroOfTheDecadeMale : GatedContentType.HeroOfTheDecadeFemale;
		}

		public static int GetPledgeGoldPrize(BattleSystemSetup battleSystemSettings, int rankIndex)
		{
			return GetGoldPrize(battleSystemSettings, rankIndex);
		}

		public static GatedContentType GetDuelGatedContentPrize(GenderType avatarGender, int rankIndex)
		{
			return rankIndex < 5 ? (avatarGender == GenderType.Female ? GatedContentType.HeroOfTheDecadeDuelFemale : GatedContentType.HeroOfTheDecadeDuelMale) : GatedContentType.Count;
		}

		public static int GetDuelGoldPrize(BattleSystemSetup battleSystemSettings, int rankIndex)
		{
			return GetGoldPrize(battleSystemSettings, rankIndex);
		}

		private static int GetGoldPrize(BattleSystemSetup battleSystemSettings, int rankIndex)
		{
			// rankIndex must be non-negative, since only the upper bound is checked.
			return rankIndex < battleSystemSettings.HOTDGoldRewards.Length ? battleSystemSettings.HOTDGoldRewards[rankIndex] : 0;
		}
	}
}
