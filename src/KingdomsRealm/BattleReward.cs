/*
 * Pairs two resource types with their amounts as one battle reward.
 */
namespace KingdomsRealm
{
    public class BattleReward
    {
        public ResourceType Type1, Type2;
        public int Amount1, Amount2;
    }

}
