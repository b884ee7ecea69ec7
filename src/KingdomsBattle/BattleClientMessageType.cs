/*
 * Names the message kinds a battle client sends, numbered 0 to 7.
 */
namespace KingdomsBattle
{
	public enum BattleClientMessageType
	{
		Connect,
		SetupBattleDone,
		ConsumableChosen,
		ConsumablesEnd,
		BattleEnd,
		Surrender,
		Order,
		Info
	}
}
