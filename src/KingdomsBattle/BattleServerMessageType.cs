/*
 * Names the message kinds a battle server sends, numbered 0 to 6.
 */
namespace KingdomsBattle
{
	public enum BattleServerMessageType
	{
		SetupBattle,
		StartBattle,
		BattleOrder,
		StartVictory,
		StartConsumables,
		LiveOpsMessage,
		TimeSync
	}
}
