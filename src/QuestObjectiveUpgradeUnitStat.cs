/*
 * Completes on the first stat upgrade of the stat type given as the first data entry.
 */
using System;
using KingdomsRealm;

/// <summary>
/// Upgrades unit's  stat 
/// Data: Stat Type
/// </summary>
public class QuestObjectiveUpgradeUnitStat : QuestObjective
{
	public QuestObjectiveUpgradeUnitStat(string instructionLabel, params object[] data)
		: base(instructionLabel)
	{
		if (data != null && data.Length > 0)
		{
			StatType = (StatType)data[0];
		}
	}

	public override bool HandleGameAction(GameAction action, RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
	{
		if (!state.Complete)
		{
			GameActionUnitStatUpgrade statIncreased = action as GameActionUnitStatUpgrade;

			if (statIncreased != null)
			{
				// StatType.None matches any stat; global:: is needed to name the enum because the
				// property called StatType hides it here.
				if (StatType == global::StatType.None || StatType == statIncreased.StatType)
				{
					state.Complete = true;
				}
			}
		}

		return state.Complete;
	}
}
