/*
 * Tracks one master objective's type, target count and up to two progress counters, which
 * HandleGameAction advances as game actions arrive and IsComplete checks. Progress only moves
 * while the objective is incomplete, and most branches cap it at the target. The state can be
 * packed into one ulong through StateValue, or written as a comma-separated text record that
 * Deserialize reads back in the same field order.
 */
using System;

public class MasterObjectiveDetails
{
	const string Comma = ",";

	public MasterType MasterType;
	public MasterObjectiveType ObjectiveType;
	public int ObjectiveCount;
	public int ProgressCount1;
	public int ProgressCount2;

	public MasterObjectiveDetails()
	{
	}
	
	public MasterObjectiveDetails(MasterType masterType, MasterObjective objective)
	{
		MasterType = masterType;
		ObjectiveType = objective.ObjectiveType;
		ObjectiveCount = objective.ObjectiveValue;
	}

	public bool IsComplete
	{
		get
		{
			// Without a secondary goal only ProgressCount1 has to reach the target; with one,
			// ProgressCount2 has to reach it as well.
			return ProgressCount1 >= ObjectiveCount && (!HasSecondaryObjective || ProgressCount2 >= ObjectiveCount);
		}
	}

	public bool HasSecondaryObjective 
	{
		get
		{
			return ObjectiveType == MasterObjectiveType.HaveVeryHighAndVeryLowCells;
		}
	}

	public ulong StateValue
	{
		get
		{
			if (ObjectiveType == MasterObjectiveType.None)
				return 0;
			// Packs the fields into fixed slots: MasterType in the top byte, then 16 bits each for
			// ProgressCount1, ProgressCount2 and ObjectiveCount, and ObjectiveType in the low
			// byte. For example, type 2, progress 3 and 0, count 5 and objective type 4 give
			// 0x0200030000000504.
			ulong value = 0;
			value |= ((ulong)MasterType) << 56;
			value |= ((ulong)ProgressCount1) << 40;
			value |= ((ulong)ProgressCount2) << 24;
			value |= ((ulong)ObjectiveCount) << 8;
			value |= ((ulong)ObjectiveType);
			return value;
		}
	}

	/// <summary>
	/// Returns true only when this action leaves the objective complete. Once it is complete, every
	/// later call returns false without touching progress, and objective types not listed below
	/// also return false.
	/// </summary>
	public bool HandleGameAction (GameAction gameAction, KingdomsRealm.RealmState realmState)
	{
		if (!IsComplete)
		{
			GameActionBattleResult battleResult = gameAction as GameActionBattleResult;
			CompletedBattleInfo battleInfo = battleResult != null ? battleResult.BattleInfo : null;
			switch (ObjectiveType)
			{
				case MasterObjectiveType.TrackdownXbeasts:
					GameActionHuntingPreyTracked huntingPreyTracked = gameAction as GameActionHuntingPreyTracked;
					if (huntingPreyTracked != null)
					{
						// This branch has no cap, but the IsComplete guard stops further
						// increments once the target is reached.
						ProgressCount1++;
					}
					return IsComplete;

				case MasterObjectiveType.WinXMissionsChallengingOrHarder:
					if (battleInfo != null && battleInfo.WasMissionBattle && battleInfo.PlayerWon && battleInfo.Difficulty >= DifficultyType.Challenging)
					{
						ProgressCount1 = Math.Min(ObjectiveCount, ++ProgressCount1);
					}
					return IsComplete;

				case MasterObjectiveType.DefeatPictUnits:
					if (battleInfo != null && battleInfo.KilledEnemyPictsCount > 0 && battleInfo.Difficulty >= DifficultyType.Challenging)
					{
						ProgressCount1 = Math.Min(ObjectiveCount, ProgressCount1 + battleInfo.KilledEnemyPictsCount);
					}
					return IsComplete;

				case MasterObjectiveType.WinConsecutiveDuelsAtRank15:
				case MasterObjectiveType.WinConsecutiveDuelsAtRank18:
					if (battleInfo != null)
					{
						// battleResult is non-null whenever battleInfo is. For example, a current
						// rank of 14 with a change of 2 gives an old rank of 12, which passes the
						// cut-off of 15.
						int oldRank = realmState.PVPRank.Rank - battleResult.PVPRankchange; // currentrank - rankchange = oldrank
						int ruleCutOff = ObjectiveType == MasterObjectiveType.WinConsecutiveDuelsAtRank15 ? 15 : 18;
						if (oldRank <= ruleCutOff && battleInfo.WasDuelBattle)
						{
							if (battleInfo.PlayerWon)
							{
								ProgressCount1 = Math.Min(ObjectiveCount, ++ProgressCount1);
							}
							else
							{
								// A lost duel within the rank range breaks the streak, so progress
								// restarts from zero.
								ProgressCount1 = 0;
							}
						}
					}
					return IsComplete;

				case MasterObjectiveType.WinBrutalMissionsWith6Level3Units:
					if (battleInfo != null && battleInfo.WasMissionBattle && battleInfo.PlayerWon && battleInfo.Difficulty >= DifficultyType.Brutal)
					{
						int level3Units = 0;
						var units = realmState.MilitaryConfig.GetAssignedUnits();
						foreach (var assignedUnit in units)
						{
							MilitaryConfig.Unit unit = realmState.MilitaryConfig.GetUnit(assignedUnit.ID);
							// Only assigned units with a RankIndex of 2 or more are counted, and
							// the win counts only if there are at least six of them.
							if (unit.RankIndex >= 2)
							{
								level3Units++;
							}
						}
						if (level3Units >= 6)
						{
							ProgressCount1 = Math.Min(ObjectiveCount, ++ProgressCount1);
						}
					}
					return IsComplete;
			}
		}
		return false;
	}
	
	public static string Serialize (MasterObjectiveDetails o)
	{
		if (o == null)
			return "x";
		string res = "v,";
		res += o.MasterType + Comma;
		res += o.ObjectiveType + Comma;
		res += o.ObjectiveCount + Comma;
		res += o.ProgressCount1 + Comma;
		res += o.ProgressCount2 + Comma;

		// Drops the trailing comma, giving for example "v,<MasterType>,<ObjectiveType>,5,3,0".
		// Enums are written by name, which Enum.Parse accepts.
		return res.Substring(0, res.Length - 1);
	}

	public static MasterObjectiveDetails Deserialize (string s)
	{
		string[] words = s.Trim().Split(new char[] {','});
		int i = 0;
		return Deserialize(words, ref i);	
	}

	public static MasterObjectiveDetails Deserialize (string[] words, ref int i)
	{
		// "x" marks a null record, and any other first word is skipped as the header. i moves past
		// every field read, so a caller can read consecutive records from one array.
		if (words[i++] =="x")
			return null;
		
		MasterObjectiveDetails res = new MasterObjectiveDetails();

		res.MasterType = (MasterType)Enum.Parse(typeof(MasterType), words[i++]);
		res.ObjectiveType = (MasterObjectiveType)Enum.Parse(typeof(MasterObjectiveType), words[i++]);
		res.ObjectiveCount = int.Parse(words[i++]);
		res.ProgressCount1 = int.Parse(words[i++]);
		res.ProgressCount2 = int.Parse(words[i++]);
		
		return res;
	}
}
