using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>The login steps from the start, as the start command runs them with the returning and the
/// registering player's taps (stubs/Player/NewUser.Returning.cs, NewUser.Register.cs).</summary>
public class LoginFlowTests
{
	/// <summary>A first start plays a trial to the realm; a second start with the same PlayerPrefs logs in with
	/// the saved session to the realm, then, logged out, continues the saved trial to the realm.</summary>
	[Fact]
	public void ReturningPlayerReachesTheRealmThroughTheSavedSessionThenContinueTrial()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "LoginFlowTests-" + Guid.NewGuid() + ".txt");
		// The first start ends itself (Exit Game), so nothing it saves is cut short.
		List<string> first = FlowTests.RunPlayer(null, 90, "returning", prefs);
		FlowTests.AssertInOrder(first, "login box: StartTrial", "(ConnectCompleted)", "[NewUser] exit the game");
		// "login box: trial <saved trial name>, session <saved session>"
		string trial = first.Find(line => line.Contains("login box: trial "));
		string[] saved = trial.Substring(trial.IndexOf("login box: trial ") + 17).Split(", session ");

		List<string> second = FlowTests.RunPlayer("[NewUser] exit the game", 150, "returning", prefs);
		File.Delete(prefs);
		FlowTests.AssertInOrder(second, "login box: RefreshSession", "session " + saved[1], "(ConnectCompleted)",
			"[NewUser] log out", "login box: ContinueTrial", "trial " + saved[0] + ",", "(ConnectCompleted)");
		Assert.DoesNotContain(second, line => line.Contains("login box: StartTrial"));
	}

	/// <summary>A trial registers from the game menu (a confirm e-mail that differs and a short password are
	/// refused by the panel, sending nothing), logs out, is refused a wrong password and logs in with the
	/// right one to its own realm.</summary>
	[Fact]
	public void TrialRegistersFromTheGameMenuThenLogsInWithEmailAndPassword()
	{
		List<string> log = FlowTests.RunPlayer("[NewUser] exit the game", 150, "register");

		string trial = log.Find(line => line.Contains("login box: trial "));
		string trialName = trial.Substring(trial.IndexOf("login box: trial ") + 17).Split(',')[0];
		FlowTests.AssertInOrder(log, "(ConnectCompleted)", "[NewUser] tap Register",
			"the message reads: The second e-mail address is different", "the message reads: Password is too short",
			"login box: Register", "login box: Link", "[NewUser] log out", "login box: Login",
			"the message reads: Incorrect e-mail address or password", "login box: Login", "login box: Validate",
			"realm box: " + trialName + " connects", "(ConnectCompleted)");
		Assert.Single(log, line => line.Contains("login box: Register"));
	}
}
