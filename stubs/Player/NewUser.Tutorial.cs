// The tapper's flow "tutorial" (--new-user tutorial): a new player's realm tutorial, done as it asks. After the
// trial and the terms, the tapper looks at what the tutorial shows and does it: the advisor's text is read and
// the advisor closed; a highlighted button is tapped, and a highlighted icon on a cell (an action's); a
// highlighted cell is tapped (selected, or its pickup taken), or held where the hold ring is on it. At the first
// lit cell it first makes a harmless mistake, a tap on the cell beside it, which the tutorial doesn't take. In
// the tutorial's battle it taps the flashing button or the ringed unit.
using System;
using System.Linq;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddTutorialTaps()
		{
			AddTrialTaps();
			AddFollowTutorial();
		}

		/// <summary>One thing the tutorial asks, done; the step comes back until the tutorial is over.</summary>
		void AddFollowTutorial()
		{
			Add("do what the tutorial asks", () =>
			{
				Action tap = FollowTutorial();
				if (tap == null) return null;
				return () =>
				{
					tap();
					m_taps.Insert(m_next, m_taps[m_next - 1]);
				};
			});
		}

		static ClientBattle ms_statisticsClosed;
		static bool ms_mistakeMade;

		static Action FollowTutorial()
		{
			if (Battle != null)
			{
				// Once the battle is won, its statistics are closed, as after any battle.
				Action close = ms_statisticsClosed != Battle ? Click("StatisticsPanel", "Confirm") : null;
				if (close != null) return () => { Debug.Log("[NewUser] close the battle's statistics"); ms_statisticsClosed = Battle; close(); };
				return Battle.IsTutorial ? FollowBattleTutorial() : null;
			}
			ClientRealm realm = Realm;
			if (realm == null || realm.HasBlockingPendingMessage || realm.ClientRealmState.RealmCamera.PanIsBlocking) return null;
			ClientRealmState state = realm.ClientRealmState;
			if (!state.TutorialActive) return null;
			foreach (GameObject widget in state.UIManager.HighlightedWidgets.Keys)
			{
				if (!widget.activeInHierarchy || widget.GetComponent<UIButtonClick>() == null) continue;
				GameObject lit = widget;
				string advice = IsShown("AdvisorNode") ? Label(GameObject.Find("AdvisorNode").transform, "Label") : null;
				return () =>
				{
					if (advice != null) Debug.Log("[NewUser] the advisor says: " + advice);
					Debug.Log("[NewUser] tap the lit " + Path(lit.transform));
					lit.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				};
			}
			// A lit icon on a cell (an action's icon the tutorial asks for) is tapped; a lit pickup is taken by a tap
			// on its cell (below).
			foreach (GridCell iconCell in state.HexGrid.Cells)
			{
				GridCellIcon icon = state.UIManager.GetCellActionIcon(iconCell);
				if (icon == null || !state.UIManager.IsIconHighlighted(icon.GameObject) || icon.ID.StartsWith("Pickup")) continue;
				return () =>
				{
					Debug.Log("[NewUser] tap the lit " + icon.Type + " icon on the cell " + iconCell.X + "," + iconCell.Y);
					icon.GameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				};
			}
			// The portrait the advisor has painted is taken as it is, and the lord named.
			if (IsShown("PortraitSetupNode"))
			{
				Action take = Click("PortraitSetupNode", "Confirm");
				if (take != null) return () => { Debug.Log("[NewUser] take the portrait"); take(); };
			}
			if (IsShown("NameSetupNode"))
			{
				Action name = Click("NameSetupNode", "Confirm");
				if (name != null) return () => { Debug.Log("[NewUser] name the lord Aldric"); Type("NameSetupNode", "NamePlate", "Aldric"); name(); };
			}
			// The lit cell: one to select, to hold or, selected or not, whose pickup to take.
			ClientGridCell cell = (ClientGridCell)state.TutorialFocusCell;
			if (cell == state.SelectedCell && !(state.ClientRealmTutorial.IsWaitingForWorldSelection && state.CellHasCollectablePickups(cell))) cell = null;
			if (cell != null && !ms_mistakeMade)
			{
				// Once, a tap on the cell beside the lit one, which the tutorial doesn't take.
				ClientGridCell other = (ClientGridCell)cell.Neighbours.First(near => near != null);
				return () =>
				{
					Debug.Log("[NewUser] a mistake: tap the cell " + other.X + "," + other.Y + " beside the lit one");
					ms_mistakeMade = true;
					TapCell(state, other);
				};
			}
			if (cell != null)
			{
				bool hold = state.ClientRealmTutorial.IsWaitingFingerHeld;
				return () =>
				{
					Debug.Log("[NewUser] " + (hold ? "hold" : "tap") + " the lit cell " + cell.X + "," + cell.Y);
					if (hold)
						for (int i = 0; i < 5; i++) state.HandleFingerDownOnCell(cell);
					else
						TapCell(state, cell);
				};
			}
			return null;
		}

		/// <summary>A tap on a cell, as the realm has a finger's: down (where a pickup is taken), then up (where the
		/// cell is selected).</summary>
		static void TapCell(ClientRealmState state, ClientGridCell cell)
		{
			state.HandleFingerDownOnCell(cell);
			state.FingerUp(cell);
		}

		/// <summary>The battle tutorial's asks: the flashing button (the advisor's or a battle button), or the
		/// unit the selection ring is on.</summary>
		static Action FollowBattleTutorial()
		{
			FlashingButton flashing = FlashingButton.TutorialFlashingButton;
			UnitActionBattleButton action = flashing != null ? flashing.GetComponent<UnitActionBattleButton>() : null;
			if (flashing != null && flashing.gameObject.activeInHierarchy && (action == null || !action.IsRecharging))
			{
				if (!flashing.GetComponent<UIButton>().isEnabled) return null;
				string advice = IsShown("TutorialAdvisorBig") ? Label(GameObject.Find("TutorialAdvisorBig").transform, "Message") : null;
				return () =>
				{
					if (advice != null) Debug.Log("[NewUser] the battle advisor says: " + advice);
					Debug.Log("[NewUser] tap the flashing " + Path(flashing.transform));
					flashing.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				};
			}
			foreach (Transform icon in ClientBattle.UI3DGroup.transform)
			{
				if (!icon.gameObject.activeInHierarchy || !icon.name.StartsWith(ClientBattle.BattleSettings.TutorialIndicateUnitIconPrefab.name)) continue;
				UnitView ringed = null;
				foreach (UnitView unit in Battle.ClientArmyView.Units.Concat(Battle.EnemyArmyView.Units))
					if (ringed == null || Distance(unit, icon) < Distance(ringed, icon)) ringed = unit;
				Action tap = TapUnit(ringed);
				return () =>
				{
					Debug.Log("[NewUser] tap the ringed " + ringed.Model);
					tap();
				};
			}
			return null;
		}

		static float Distance(UnitView unit, Transform icon)
		{
			return Vector3.Distance(unit.Army.GetLocalTerrainPosition(unit.CentrePosition) + ClientBattle.ProjectorOffset, icon.localPosition);
		}

		static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
