/// <summary>
/// Two hunting objectives driven by prey-tracked actions. One counts tracked prey up to a target;
/// the other completes on the first tracking whose attempt count stays within a limit. Each reads
/// its single parameter from the first data entry, and neither checks completion before handling an
/// action.
/// </summary>
public class QuestObjectiveTrackHuntingPrey : QuestObjective
{
    public QuestObjectiveTrackHuntingPrey(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
         if (data != null && data.Length > 0)
        {
            this.TargetCount = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionHuntingPreyTracked preyTrackedAction = action as GameActionHuntingPreyTracked;
        if (preyTrackedAction != null)
        {
            // Each tracked action adds one, clamped at TargetCount, so tracking again after
            // completion leaves the counter unchanged.
            state.Counter = System.Math.Min(this.TargetCount, state.Counter + 1);
            if (state.Counter >= this.TargetCount)
            {
                state.Complete = true;
            }
        }
        return state.Complete;
    }
}


public class QuestObjectiveTrackHuntingPreyLimitedAttempts : QuestObjective
{
    public QuestObjectiveTrackHuntingPreyLimitedAttempts(string instructionLabel, params object[] data)
        : base(instructionLabel)
    {
         if (data != null && data.Length > 0)
        {
            this.TrackAttemptsLimit = (int)data[0];
        }
    }

    public override bool HandleGameAction(GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet)
    {
        GameActionHuntingPreyTracked preyTrackedAction = action as GameActionHuntingPreyTracked;
        // The limit is inclusive: with a limit of 3, a tracking that took 3 attempts completes,
        // while one with 4 changes nothing.
        if (preyTrackedAction != null && preyTrackedAction.TrackAttempts <= this.TrackAttemptsLimit)
        {
            state.Complete = true;   
        }
        return state.Complete;
    }
}
