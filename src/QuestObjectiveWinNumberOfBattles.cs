/*
 * Counts won battles, optionally limited to a set of battle types, and completes at a target
 * count. The first data entry is the target and every later entry is a battle type kept in
 * m_battleTypes. Serialize and Initialise handle the battle types for format version 0 only, after
 * the base class data.
 */
using System.Collections.Generic;
using System.IO;
using System;
using KingdomsRealm;

/// <summary>
/// Wins an amount of battles
/// </summary>
public class QuestObjectiveWinNumberOfBattles : QuestObjective
{
	/// <summary>
	/// An empty list means any battle type counts.
	/// </summary>
	readonly List<BattleType> m_battleTypes = new List<BattleType>();

	public QuestObjectiveWinNumberOfBattles(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null)
		{
			if (data.Length > 0)
			{
				TargetCount = (int)data[0];
			}

			if (data.Length > 1)
			{
				// Every entry from index 1 onward is taken as a battle type, in order.
				for (int i = 1; i < data.Length; ++i)
				{
					m_battleTypes.Add((BattleType)data[i]);
				}
			}
		}
	}

	public override void Initialise(TextReader reader, int version)
	{
		base.Initialise(reader, version);

		// V0 included battletypes
		if (version == 0)
		{
			List<BattleType> battleTypes = new List<BattleType>();
			// The count word comes first, then that many integer battle types, matching what
			// Serialize writes for version 0; reading them moves the reader past this objective's
			// data.
			int numBattleTypes = int.Parse(ParsingHelpers.ReadWord(reader));

			for (int i = 0; i < numBattleTypes; ++i)
			{
				battleTypes.Add((BattleType)int.Parse(ParsingHelpers.ReadWord(reader)));
			}
		}
	}

	public override string Serialize(int version)
	{
		string result = string.Empty;

		if (version == 0)
		{
			// Writes the count then each type's integer value, each followed by a space, so two
			// types give three numbers; other versions append nothing.
			result = m_battleTypes.Count + " ";

			foreach (BattleType battleType in m_battleTypes)
			{
				result += (int)battleType + " ";
			}
		}

		return base.Serialize(version) + result;
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionBattleResult battleResult = action as GameActionBattleResult;

			if (battleResult != null)
			{
				// Only count victories above the tutorial difficulty, unless raids are wanted
				bool isBanditRaid = m_battleTypes.Contains(BattleType.Invaders) || m_battleTypes.Contains(BattleType.Raiders);
				// When Invaders or Raiders is among the wanted types the difficulty check is
				// skipped, so wins at any difficulty can count.
				if (battleResult.BattleInfo.PlayerWon && (isBanditRaid || battleResult.BattleInfo.Difficulty > DifficultyType.TutorialWin))
				{
                    // A win adds one, capped at the target, only if no types were listed or the
                    // battle's type is listed.
                    if(m_battleTypes.Count == 0 || m_battleTypes.Contains(battleResult.BattleInfo.BattleType))
                    {
                        int battleCount = 1;
                        state.Counter = Math.Min(TargetCount, state.Counter + battleCount);

                        if (state.Counter >= TargetCount)
                        {
                            state.Complete = true;
                        }
                    }
				}
			}
		}

		return state.Complete;
	}
}
