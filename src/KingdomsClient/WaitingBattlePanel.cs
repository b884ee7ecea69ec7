namespace KingdomsClient
{
	/// <summary>
	/// Panel to notify the user about a pending action
	/// </summary>
	public class WaitingBattlePanel : BattlePanel
	{
		public WaitingBattlePanel( UnityEngine.GameObject panelObject )
			: base( panelObject )
		{
		}
	}
}
