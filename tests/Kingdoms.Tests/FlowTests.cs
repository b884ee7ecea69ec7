using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>The client's flows from the start, as the start command runs them: the Player with the
/// server stand-ins in its process (--servers) and a new user's taps (--new-user). The Player runs in a
/// process of its own, as the client's TLS needs its process set up before anything else runs; its
/// log tells the steps.</summary>
public class FlowTests
{
	/// <summary>Runs the Player (the new user's taps, or the flow's) until a log line contains `until` (or, for
	/// null, until it ends itself) or the seconds pass, with a new PlayerPrefs file or the one given and the stand-ins'
	/// settings given (environment variables of its process only); the log lines.</summary>
	internal static List<string> RunPlayer(string until, int seconds, string flow = null, string prefs = null, Dictionary<string, string> settings = null)
	{
		string folder = AppContext.BaseDirectory;
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(folder, "Player.dll") + "\" --servers --new-user " + flow + " --seconds " + seconds)
		{
			WorkingDirectory = folder,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		start.Environment["UNITY_PLAYERPREFS_PATH"] = prefs ?? Path.Combine(Path.GetTempPath(), "FlowTests-" + Guid.NewGuid() + ".txt");
		// The flows other than the tutorial's play a realm past the realm tutorial, as a player who finished it.
		if (flow != "tutorial") start.Environment["GAMESERVER_TUTORIAL"] = "done";
		if (settings != null) foreach (KeyValuePair<string, string> setting in settings) start.Environment[setting.Key] = setting.Value;
		List<string> log = new List<string>();
		using (Process player = Process.Start(start))
		{
			player.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
			player.BeginErrorReadLine();
			// A Player past its time is stopped even when it prints nothing (its output then ends).
			System.Threading.Timer stop = new System.Threading.Timer(state => { try { player.Kill(); } catch (Exception) { } }, null, (seconds + 30) * 1000, -1);
			for (string line = player.StandardOutput.ReadLine(); line != null; line = player.StandardOutput.ReadLine())
			{
				lock (log) log.Add(line);
				if (until != null && line.Contains(until)) break;
			}
			stop.Dispose();
			if (!player.HasExited) player.Kill();
			player.WaitForExit();
		}
		lock (log) return new List<string>(log);
	}

	/// <summary>A new user, as the start command runs: Splash, Login (the device benchmarked), a trial
	/// started at the login box, the terms server's documents accepted, the intro, the realm built from
	/// the realm box's messages (ConnectCompleted), a PvE mission fought against the battle box (the
	/// simulation runs to a winner and the outcome goes back), the realm again, and a purchase in the
	/// shop that the store ends unpaid.</summary>
	[Fact]
	public void NewUserPlaysFromTheStartThroughABattleBackToTheRealm()
	{
		List<string> log = RunPlayer("[NewUser] see the purchase end unpaid", 120);

		string[] steps =
		{
			"Benchmark FPS", "[NewUser] start a trial", "login box: StartTrial", "accepted tos-1", "Intro: seen",
			"(ConnectCompleted)", "[NewUser] fight a PvE mission", "realm box: PvE battle", "battle box: starting the battle",
			"battle box: battle over", "[NewUser] close the battle's statistics", "(ConnectCompleted)",
			"realm box: shop transaction started", "[NewUser] see the purchase end unpaid",
		};
		AssertInOrder(log, steps);
	}

	/// <summary>Each step is in a log line after the previous step's line.</summary>
	internal static void AssertInOrder(List<string> log, params string[] steps)
	{
		int at = -1;
		foreach (string step in steps)
		{
			int next = log.FindIndex(at + 1, line => line.Contains(step));
			Assert.True(next > at, "no \"" + step + "\" after line " + at + ":\n" + string.Join("\n", log));
			at = next;
		}
	}
}
