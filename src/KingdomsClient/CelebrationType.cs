/*
 * Names celebration kinds with explicit values 0 to 15, so each member keeps its number even if
 * the members are reordered.
 */
namespace KingdomsClient
{
	public enum CelebrationType
	{
		Gated = 0,
		RewardDailyGold = 1,
		RewardDailyHonour = 2,
		RewardDailySkilledWorker = 3,
		RewardDailySilver = 4,
		QuestReward = 5,
		PVP = 6,
		MasterComplete = 7,
		GoldPurchased = 8,
		RegistrationGift = 9,
		CrossPlatformGift = 10,
		PlayerGift = 11,
		VoucherGift = 12,
		RealmResetCompensationGift = 13,
		HOTDGift = 14,
		OutpostResults = 15
	}
}
