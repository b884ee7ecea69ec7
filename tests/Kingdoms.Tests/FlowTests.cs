using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The client's flows from the start, as the start command runs them: the Player with the
/// server stand-ins in its process (--servers) and a new user's taps (--new-user). The Player runs in a
/// process of its own, as the client's TLS needs its process set up before anything else runs; its
/// log tells the steps.</summary>
public class FlowTests
{
	/// <summary>Runs the Player until a log line contains `until` or the seconds pass; the log lines.</summary>
	static List<string> RunPlayer(string until, int seconds)
	{
		string folder = AppContext.BaseDirectory;
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(folder, "Player.dll") + "\" --servers --new-user --seconds " + seconds)
		{
			WorkingDirectory = folder,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		start.Environment["UNITY_PLAYERPREFS_PATH"] = Path.Combine(Path.GetTempPath(), "FlowTests-" + Guid.NewGuid() + ".txt");
		List<string> log = new List<string>();
		using (Process player = Process.Start(start))
		{
			player.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
			player.BeginErrorReadLine();
			Stopwatch watch = Stopwatch.StartNew();
			for (string line = player.StandardOutput.ReadLine(); line != null; line = player.StandardOutput.ReadLine())
			{
				lock (log) log.Add(line);
				if (line.Contains(until) || watch.Elapsed.TotalSeconds > seconds + 30) break;
			}
			if (!player.HasExited) player.Kill();
			player.WaitForExit();
		}
		lock (log) return new List<string>(log);
	}

	static int IndexOf(List<string> log, string text)
	{
		return log.FindIndex(line => line.Contains(text));
	}

	/// <summary>A new user: Splash, Login (the device benchmarked), a trial started at the login box, the
	/// terms server's documents accepted, the intro, then the realm: the client connects to the realm
	/// box and builds the new realm it sends (ConnectCompleted).</summary>
	[Fact]
	public void NewUserStartsATrialAcceptsTheTermsAndConnectsToTheRealm()
	{
		List<string> log = RunPlayer("(ConnectCompleted)", 60);

		int[] steps =
		{
			IndexOf(log, "Benchmark FPS"),
			IndexOf(log, "[NewUser] start a trial"),
			IndexOf(log, "login box: StartTrial"),
			IndexOf(log, "accepted tos-1"),
			IndexOf(log, "Intro: seen"),
			IndexOf(log, "connects; sending the realm"),
			IndexOf(log, "the client has built the realm (ConnectCompleted)"),
		};
		Assert.True(steps.All(i => i >= 0), string.Join("\n", log));
		Assert.Equal(steps.OrderBy(i => i), steps);
	}
}
