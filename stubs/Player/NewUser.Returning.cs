// The returning player's flow (--new-user returning), for two starts with the same PlayerPrefs file. On the
// first start (no saved session) the player starts a trial, accepts the terms, sees the realm and exits the
// game from its menu. On the second start the game logs in with the saved session; the server stand-ins
// forgot the player when the first start stopped, so the terms are asked for again and accepted. In the
// realm the player logs out from the game menu (which clears the saved session), continues the trial from
// the start panel, accepts the terms again, sees the realm and exits the game. Each start ends itself:
//   P=$(mktemp -u); for start in 1 2; do UNITY_PLAYERPREFS_PATH=$P dotnet run --project stubs/Player -- --servers --new-user returning; done
using System;
using KingdomsClient;
using UnityEngine;

namespace KingdomsPlayer
{
	public partial class NewUser
	{
		void AddReturningTaps()
		{
			if (ClientProfile.LastSession == string.Empty)
			{
				AddTrialTaps();
				Add("see the realm", SeeRealm);
				AddExitGameTaps();
				return;
			}
			Add("accept the terms", () => Click("AcceptButton"));
			Add("see the realm", SeeRealm);
			Add("open the game menu", OpenGameMenu);
			Add("log out", () => Click("GameMenuNode", "5LogOut"));
			Add("continue the trial", () => Click("StartGameNode", "StartGameButton"));
			Add("accept the terms", () => Click("AcceptButton"));
			Add("see the realm", SeeRealm);
			AddExitGameTaps();
		}

		void AddExitGameTaps()
		{
			Add("open the game menu", OpenGameMenu);
			Add("exit the game", () => Click("GameMenuNode", "6ExitGame"));
		}

		/// <summary>No tap: the realm is on screen (built, no message pending).</summary>
		static Action SeeRealm()
		{
			return Realm == null ? null : () => { };
		}

		/// <summary>The realm menu's options button, which opens the game menu.</summary>
		static Action OpenGameMenu()
		{
			return Realm == null ? null : Click("RealmMenuNode", "OptionsButton");
		}
	}
}
