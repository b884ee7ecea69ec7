namespace KingdomsRealm
{
    /// <summary>
    /// One reward paid when a quest objectives set is completed.
    /// </summary>
    public class QuestReward
    {
        public QuestReward(QuestRewardType rewardType, int amount)
        {
            RewardType = rewardType;
            Amount = amount;
        }

        public QuestRewardType RewardType { get; private set; }

        public int Amount { get; private set; }
    }
}
