// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the realm box stand-in's
// keeping of a player's place in the realm tutorial. The script is the client's (TutorialCommandSequence);
// the stand-in keeps, per account, the step the player has reached and sends it in every realm state as the
// Tutorial token, in the words ClientRealmTutorial.Initialise reads: the section's index, then its first
// step, its length and the step reached in it (TutorialSection). A section is a run of the steps the client
// runs itself; the steps it leaves to the server (ClientRealmTutorial.TryProcessPendingCommand) lie between
// the sections and are passed over: the stand-in runs none of them. Each TutorialAdvance moves the place one
// step on; ClientTutorialComplete ends the tutorial, and a place past the script's end tells the client so.
using System;
using System.Collections.Generic;
using System.Text;
using KingdomsComponent;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmTutorial
	{
		/// <summary>The steps the client leaves to the server.</summary>
		static readonly TutorialCommandType[] ms_serverSteps =
		{
			TutorialCommandType.RestorePoint, TutorialCommandType.SendMetrics, TutorialCommandType.SpawnBanditCamp,
			TutorialCommandType.PrepBlacksmith, TutorialCommandType.SetDigsiteLocation, TutorialCommandType.DropWaterAfterSeconds,
			TutorialCommandType.WaitConstructionOf, TutorialCommandType.WaitCollectionOf, TutorialCommandType.HighlightCell,
			TutorialCommandType.ShowObjectives, TutorialCommandType.ShowLastCompletedObjectives, TutorialCommandType.AdvanceHonorLevel,
			TutorialCommandType.SetPlayerResource, TutorialCommandType.StartKingsPath, TutorialCommandType.StartHonorLevelQuests,
			TutorialCommandType.AwardAdvisor,
		};

		/// <summary>What a new realm has where the script sends the player before any step builds it, by the
		/// advice of the step that selects the cell (WaitCellSelected): the blacksmith the script prepares
		/// (PrepBlacksmith).</summary>
		static readonly Dictionary<string, GridCellType> ms_layout = new Dictionary<string, GridCellType>
		{
			{ "Advisor_Action_SelectBlacksmith", GridCellType.Blacksmith },
		};

		/// <summary>The script's structure at a cell while the tutorial runs (ms_layout); None elsewhere.</summary>
		public static GridCellType LayoutAt(int x, int y)
		{
			foreach (TutorialCommand command in TutorialCommandSequence.Commands)
			{
				WaitCellSelected select = command as WaitCellSelected;
				if (select != null && select.X == x && select.Y == y && ms_layout.ContainsKey(select.AdvisorText))
					return ms_layout[select.AdvisorText];
			}
			return GridCellType.None;
		}

		static int Steps { get { return TutorialCommandSequence.Commands.Length; } }

		static bool IsServerStep(int step)
		{
			return Array.IndexOf(ms_serverSteps, TutorialCommandSequence.Commands[step].Type) >= 0;
		}

		/// <summary>True while the player's tutorial runs.</summary>
		public static bool Running(Account account)
		{
			return account.TutorialStep < Steps;
		}

		/// <summary>The stand-in's setting (GAMESERVER_TUTORIAL): where a new account's tutorial starts. Unset, at
		/// the script's start; a number n, at the script's n-th RestorePoint (where a player's tutorial resumes);
		/// "done", past its end, as the realm of a player who finished it (no Tutorial token).</summary>
		public static string StartAt = Environment.GetEnvironmentVariable("GAMESERVER_TUTORIAL");

		/// <summary>A new account's place (StartAt): the first step there the client runs.</summary>
		public static void Start(Account account)
		{
			if (StartAt == "done") return;
			int restorePoints = StartAt != null ? int.Parse(StartAt) : 0;
			account.TutorialStep = 0;
			for (int step = 0; restorePoints > 0 && step < Steps; step++)
			{
				if (TutorialCommandSequence.Commands[step].Type == TutorialCommandType.RestorePoint && --restorePoints == 0)
					account.TutorialStep = step;
			}
			account.TutorialSection = 0;
			SkipServerSteps(account);
		}

		/// <summary>TutorialAdvance: the next step; past the steps left to the server, the next section.</summary>
		public static void Advance(Account account)
		{
			if (!Running(account)) return;
			int from = ++account.TutorialStep;
			SkipServerSteps(account);
			// The honour level the script raises the player to unlocks that level's buildings, which the next
			// state tells (GatedContent: the unlocked, then the newly unlocked, which the client celebrates).
			for (int step = from; step < account.TutorialStep; step++)
				if (TutorialCommandSequence.Commands[step].Type == TutorialCommandType.AdvanceHonorLevel)
					account.TutorialUnlocks = NewRealm.HonorLevelUnlocks[0];
		}

		/// <summary>ClientTutorialComplete: the place goes past the script's end.</summary>
		public static void Complete(Account account)
		{
			account.TutorialStep = Steps;
			account.TutorialSection++;
		}

		static void SkipServerSteps(Account account)
		{
			if (account.TutorialStep >= Steps || !IsServerStep(account.TutorialStep)) return;
			while (account.TutorialStep < Steps && IsServerStep(account.TutorialStep))
				account.TutorialStep++;
			account.TutorialSection++;
		}

		/// <summary>The Tutorial token and the place, while the tutorial runs or just after its end (once, so
		/// the client ends it); nothing otherwise.</summary>
		public static string Token(Account account)
		{
			if (account.TutorialStep > Steps) return "";
			int start = account.TutorialStep, end = account.TutorialStep;
			while (start > 0 && !IsServerStep(start - 1)) start--;
			while (end < Steps && !IsServerStep(end)) end++;
			StringBuilder text = new StringBuilder().Append((char)ClientRealmStateSerializationToken.Tutorial);
			text.Append(account.TutorialSection).Append(' ').Append(start).Append(' ').Append(end - start).Append(' ')
				.Append(account.TutorialStep - start).Append('\n');
			if (account.TutorialStep == Steps) account.TutorialStep++;
			return text.ToString();
		}

		/// <summary>The answer to TutorialAdvance and ClientTutorialComplete: a realm state holding the place.</summary>
		public static string State(Account account)
		{
			string unlocks = "";
			if (account.TutorialUnlocks != null)
			{
				// The script waits on one celebration: the first is told as newly unlocked.
				unlocks = (char)ClientRealmStateSerializationToken.GatedContent + "" + account.TutorialUnlocks.Length + " " +
					string.Join(" ", account.TutorialUnlocks) + " 1 " + account.TutorialUnlocks[0] + "\n";
				account.TutorialUnlocks = null;
			}
			return RealmServerMessageType.ClientRealmState + "\n" + Token(account) + unlocks + RealmAnswers.BattleResult(account) +
				(char)ClientRealmStateSerializationToken.ClientRealmStateEnd + "\n";
		}
	}
}
