// The taps of a player who duels (--new-user duel, with GAMESERVER_LORDLEVEL=5, the honour level that unlocks
// duels): start a trial and accept the terms, read the duelling rank on the realm's pennant and tap it, search
// for an opponent on the duel panel and cancel the search, search again and fight the duel that the search
// finds: the player watches two of the opponent's units move (one of its orders arrives late, in the
// battle's past), taps one of the player's units, its ChangeSlot action and the free place beside it, reads and
// closes the battle's statistics, back in the realm reads the post-battle panel (the rank it foresees) and
// confirms it, closes the new rank's celebration and reads the pennant again.
using System;
using System.Collections.Generic;
using KingdomsBattle;
using KingdomsClient;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddDuelTaps()
		{
			AddTrialTaps();
			Add("see the duelling rank in the realm", SeeRank);
			Add("open the duel panel from the duelling rank's pennant", () => Click("UserInfoNode", "Flag0"));
			Add("search for an opponent", () => Search(false));
			Add("cancel the search", () => Search(true));
			Add("search for an opponent again", () => Search(false));
			Add("see the duel start", SeeDuelStart);
			Add("see two of the opponent's units move beside them", () => OpponentUnitsMoved() >= 2 ? () => { } : null);
			Add("tap a unit with a free place beside it", SelectUnitToMove);
			Add("tap its ChangeSlot action", () => IsShown("UnitActionsPanel") ? Click("UnitActionsPanel", "ChangeSlot") : null);
			Add("move a unit beside it: tap the free place", () => DuelBattle == null ? null : TapAt(m_moving.Army.Battlefield.GlobalPosition(
				m_moving.GetSlotPosition(0, m_movedTo - m_moved.CurrentState.Y, DuelBattle.Simulation.GlobalSettings))));
			Add("see the unit move", () => m_moved != null && m_moved.CurrentState.Y == m_movedTo ? () => { } : null);
			Add("read the battle's statistics", ReadStatistics);
			Add("close the battle's statistics", () => Click("StatisticsPanel", "Confirm"));
			Add("read the post-battle panel", ReadPostBattle);
			Add("confirm the post-battle panel", () => Click("PostBattleNode", "Confirm"));
			Add("close the duelling rank's celebration", () => Click("CelebrationNode", "Confirm"));
			Add("see the duelling rank in the realm", SeeRank);
		}

		UnitView m_moving;
		UnitModel m_moved;
		int m_movedTo;
		readonly Dictionary<int, int> m_opponentPlaces = new Dictionary<int, int>();

		/// <summary>The duel panel's search button once it is enabled, which starts a search or, while one is on,
		/// cancels it (DuelBattlePanel.OnSearchAbortButtonClicked).</summary>
		static Action Search(bool searching)
		{
			ClientRealm realm = Realm;
			if (realm == null || realm.ClientRealmState.HasActiveOpponentSearch != searching || !IsOpen(GamePanelType.DuelBattlePanel)) return null;
			Transform button = TransformHelpers.FindIncludingInactive(Panels.GetPanel(GamePanelType.DuelBattlePanel).Transform, "Search");
			return button.GetComponent<UIButton>().isEnabled ? Click("DuelBattleNode", "Search") : null;
		}

		static ClientBattle DuelBattle
		{
			get
			{
				ClientBattle battle = FindObjectOfType<ClientBattle>();
				return battle != null && battle.IsPvP && battle.Simulation != null && !battle.Simulation.Paused ? battle : null;
			}
		}

		/// <summary>A tap on the first of the player's units with a free place beside it, which selects it.</summary>
		Action SelectUnitToMove()
		{
			ClientBattle battle = DuelBattle;
			if (battle == null) return null;
			foreach (UnitView view in battle.ClientArmyView.Units)
			{
				UnitModel unit = view.Model;
				if (!battle.ClientArmyModel.AliveUnits.Contains(unit)) continue;
				for (int side = -1; side <= 1; side += 2)
				{
					int x = unit.CurrentState.X, y = unit.CurrentState.Y + side;
					if (!unit.CanChangeSlotTo(x, y) || unit.Army.GetAliveUnit(x, y) != null) continue;
					m_moving = view;
					m_moved = unit;
					m_movedTo = y;
					return TapUnit(view);
				}
			}
			return null;
		}

		/// <summary>The duel's battle on screen: where the opponent's units stand.</summary>
		Action SeeDuelStart()
		{
			ClientBattle battle = DuelBattle;
			if (battle == null) return null;
			return () =>
			{
				foreach (UnitModel unit in battle.EnemyArmyModel.AliveUnits)
					m_opponentPlaces[unit.UniqueID] = unit.CurrentState.Y;
			};
		}

		/// <summary>The opponent's units standing beside the place they had at the start.</summary>
		int OpponentUnitsMoved()
		{
			ClientBattle battle = DuelBattle;
			if (battle == null) return 0;
			int moved = 0;
			foreach (UnitModel unit in battle.EnemyArmyModel.AliveUnits)
			{
				int y;
				if (m_opponentPlaces.TryGetValue(unit.UniqueID, out y) && unit.CurrentState.Y != y) moved++;
			}
			return moved;
		}

		/// <summary>The statistics panel's header colour (the winner's or the loser's) and its total.</summary>
		static Action ReadStatistics()
		{
			GameObject panel = GameObject.Find("StatisticsPanel");
			if (panel == null || !panel.activeInHierarchy || Click("StatisticsPanel", "Confirm") == null) return null;
			bool won = Sprite(panel, "HeaderBackground").color == ClientBattle.UISettings.WinningPanelColorBackground;
			return () => Debug.Log("[NewUser] the statistics: " + (won ? "won" : "lost") + ", " + Label(panel, "TotalRightLabel").text);
		}

		static UISprite Sprite(GameObject panel, string name)
		{
			return TransformHelpers.FindIncludingInactive(panel.transform, name).GetComponent<UISprite>();
		}

		static UILabel Label(GameObject panel, string name)
		{
			return TransformHelpers.FindIncludingInactive(panel.transform, name).GetComponent<UILabel>();
		}

		/// <summary>The duelling rank on the realm's pennant (UserInfoPanel.UpdateRank): its label and the lit pips.</summary>
		static Action SeeRank()
		{
			GameObject node = GameObject.Find("UserInfoNode");
			Transform flag = node != null && Realm != null ? TransformHelpers.FindIncludingInactive(node.transform, "Flag0") : null;
			if (flag == null || !flag.gameObject.activeInHierarchy) return null;
			int lit = 0;
			for (int pip = 0; pip < 3; pip++)
				if (!Sprite(node, "Pip" + pip).spriteName.EndsWith("_dark")) lit++;
			string rank = Label(node, "Flag0Label").text;
			return () => Debug.Log("[NewUser] the duelling rank: " + rank + " with " + lit + " medal(s)");
		}
	}
}
