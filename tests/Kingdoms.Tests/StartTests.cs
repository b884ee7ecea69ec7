using System;
using System.Collections.Generic;
using System.IO;
using KingdomsPlayer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The engine stand-in is one global player, as Unity's: tests that run it share this collection
/// so they don't run at the same time.</summary>
[Collection("Engine")]
public class StartTests
{
	/// <summary>The start: the Player's first scene runs Splash in the engine's loop; Splash shows its
	/// tag line and, after its three seconds, loads Login (here the host is asked for Login and the run
	/// stops there).</summary>
	[Fact]
	public void SplashShowsTagLineThenLoadsLoginAfterThreeSeconds()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid() + ".txt"));
		Host.Reset();
		SceneTable.Install();
		Func<string, Host.SceneObject[]> table = Host.SceneSource;
		List<string> asked = new List<string>();
		float loginAskedAt = -1f;
		Host.SceneSource = name =>
		{
			asked.Add(name);
			if (name != "Login") return table(name);
			loginAskedAt = Time.time;
			return null;
		};

		Host.LoadFirstScene(SceneTable.FirstScene);
		Host.Run(0, 10f, false);

		Assert.Equal(new[] { "Splash", "Login" }, asked);
		Assert.InRange(loginAskedAt, 3f, 3.1f);
		Assert.Empty(Host.Exceptions);
		Assert.True(GameObject.Find("Camera/SplashTextEnglish").activeSelf);
	}
}
