// The tapper's "rewards" flow (--new-user rewards): a lord back in his realm, as the realm box's settings make him
// (GAMESERVER_LOGINDAY, GAMESERVER_LORDLEVEL 3, GAMESERVER_DECADEEND; README), opens the screens the game shows
// for what he comes back to: the day's chest on the castle tapped shows the daily rewards, claimed; the battles
// panel's quest battles show the battle quest under way, and its Exit goes back to the battles; the heroes seen
// and closed, the decade's end shows its winners, confirmed. Each screen is seen active and closed with its own
// button. It decides nothing for the game.
using System;
using KingdomsClient;
using KingdomsGameServer;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddRewardsTaps()
		{
			AddTrialTaps();
			Add("see the realm", () => Realm != null && IsOpen(GamePanelType.RealmMenuPanel) ? Nothing : null);

			// A finger on the castle, where the day's chest is, takes it (ClientRealm's drag start:
			// HandleFingerDownOnCell); Claim takes the reward and the chest goes.
			Add("tap the chest on the castle", () =>
			{
				ClientRealm realm = Realm;
				// A finger down while the camera pans to a place is not taken; a person waits for it to stop.
				if (realm == null || realm.HasBlockingPendingMessage || realm.ClientRealmState.RealmCamera.PanIsBlocking) return null;
				return () => realm.ClientRealmState.HandleFingerDownOnCell(Castle);
			});
			AddSeen(GamePanelType.DailyRewardPanel);
			AddClose(GamePanelType.DailyRewardPanel, GamePanelType.DailyRewardPanel, false, "Claim");
			Add("see the chest taken", Within(5f, () => Realm != null && !Realm.ClientRealmState.ClientGridCellPickups.Contains(Castle, true), "the chest is taken", "the chest stays"));

			// The battles' quest battles: the battle quest under way; Exit goes back to the battles.
			Add("tap the realm menu's battles button", () => Click("RealmMenuNode", "BattlesButton"));
			AddSeen(GamePanelType.BattleTypePanel);
			Add("tap the quest battles", () => Click("BattleTypeNode", "BattleType1"));
			AddSeen(GamePanelType.QuestBattlePanel);
			AddClose(GamePanelType.QuestBattlePanel, GamePanelType.QuestBattlePanel, false, "Exit");
			AddSeen(GamePanelType.BattleTypePanel);
			AddClose(GamePanelType.BattleTypePanel, GamePanelType.BattleTypePanel, false, "Exit");

			// The records' heroes, filled, closed: then the decade's end shows (UIManager's popups), confirmed.
			Add("tap the realm menu's records button", () => Click("RealmMenuNode", "RecordsButton"));
			AddSeen(GamePanelType.HeroesPanel);
			AddClose(GamePanelType.RecordsPanelGroupPanel, GamePanelType.HeroesPanel, false, "Exit");
			AddSeen(GamePanelType.DecadeEndPanel);
			AddClose(GamePanelType.DecadeEndPanel, GamePanelType.DecadeEndPanel, false, "Confirm");

			Add("rewards done", () => Nothing);
		}
	}
}
