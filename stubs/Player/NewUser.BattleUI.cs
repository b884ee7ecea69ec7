// The new user's flow "battleui" (--new-user battleui): a PvE battle's own controls, tapped as a finger does.
// The lord's first swordsmen are tapped (the tap goes to the battle's fall-through object as NGUI sends it,
// at the unit's place on the screen), their skill started from the unit's actions, the ballista fired at
// the enemy once it is loaded, the War Cry power chosen (its info shows) and given to the swordsmen (the
// advisor tells of the clipped skill); then the battle ends, its statistics (the experience) are read and
// closed and the realm is back.
// Each "see" step waits until the game shows what the tap did.
using System;
using KingdomsClient;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddBattleUITaps()
		{
			AddTrialTaps();
			AddMissionTaps();
			// The battle's bar of powers and artillery is up once the fight starts.
			Add("tap the lord's swordsmen", () => IsShown("PowerButton WarCry") ? TapUnit(Swordsmen) : null);
			Add("see the swordsmen selected, their actions and info", () => IsShown("UnitActionsPanel") && IsShown("UnitInfoPanel") ? Seen("selected " + Swordsmen.Model) : null);
			Add("start the swordsmen's skill", () => Click("UnitActionsPanel", "ActiveSkill"));
			Add("see the skill on the swordsmen", () => Swordsmen.Model.HasActiveActiveSkill ? Seen(Swordsmen.Model.ActiveSkillType + " started") : null);
			// The ballista's button lights up and fills once it is loaded; it reloads after a shot.
			Add("choose the loaded ballista", () => Ballista != null && Ballista.IsEnabled && Ballista.RechargeProgress >= 1f ? Click(Ballista.name) : null);
			Add("fire the ballista at the enemy", () => TapUnit(Battle.EnemyArmyView.Units[0]));
			Add("see the ballista fire", () => Battle.ClientArmyModel.Artilleries[0].ReloadProgress < Fixed32.One ? Seen("the ballista fired and reloads") : null);
			Add("choose the War Cry", () => Click("PowerButton WarCry"));
			Add("see the War Cry's info", () => IsShown("PowerInfoPanel") ? Seen("power info") : null);
			// A person taps the unit once it is lit as a target.
			Add("give the War Cry to the swordsmen", () => Swordsmen.Highlight ? TapUnit(Swordsmen) : null);
			Add("see the War Cry on the swordsmen", () => Swordsmen.Model.ActivePowerType == PowerType.WarCry ? Seen("War Cry on " + Swordsmen.Model) : null);
			Add("read the advisor", () => Click("TutorialAdvisorBig", "Confirm"));
			Add("read on", () => Click("TutorialAdvisorBig", "Confirm"));
			Add("close the advisor", () => Click("TutorialAdvisorBig", "Confirm"));
			Add("read the battle's statistics", ReadStatistics);
			Add("close the battle's statistics", () => Click("StatisticsPanel", "Confirm"));
			Add("see the realm again", () => Realm == null ? null : () => { });
		}

		static ClientBattle Battle { get { return ClientBattle.Instance; } }

		/// <summary>The lord's first unit, the swordsmen with the skill.</summary>
		static UnitView Swordsmen { get { return Battle.ClientArmyView.Units[0]; } }

		static ButtonsBattlePanelButton Ballista
		{
			get
			{
				foreach (ButtonsBattlePanelButton button in FindObjectsOfType<ButtonsBattlePanelButton>())
					if (button.Artillery != null && button.gameObject.activeInHierarchy) return button;
				return null;
			}
		}

		/// <summary>A finger down and up on the unit's place on the screen, as NGUI sends a press that no
		/// button takes (UICamera.fallThrough).</summary>
		static Action TapUnit(UnitView unit)
		{
			return TapAt(unit.AliveCentrePositionGlobal);
		}

		/// <summary>A finger down and up on this place of the battlefield, as above.</summary>
		static Action TapAt(Vector3 place)
		{
			return () =>
			{
				UICamera.lastTouchPosition = Camera.main.WorldToScreenPoint(place);
				UICamera.fallThrough.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				UICamera.fallThrough.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			};
		}

		/// <summary>A step that taps nothing: it logs what is seen.</summary>
		static Action Seen(string what)
		{
			return () => Debug.Log("[NewUser] seen: " + what);
		}
	}
}
