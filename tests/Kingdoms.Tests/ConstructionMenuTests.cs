using System;
using System.Collections.Generic;
using KingdomsClient;
using KingdomsGameServer;
using KingdomsRealm;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The construction menu of a new player's realm as the realm box stand-in sends it: a free
/// cell selected, the menu lists what may be built there with its costs, and a building the rules
/// refuse there is refused with the evaluator's message.</summary>
[Collection("Engine")]
public class ConstructionMenuTests
{
	[Fact]
	public void AFreeCellListsWhatMayBeBuiltThereWithItsCosts()
	{
		// A section the realm can't read is logged as a warning and skipped.
		List<string> problems = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => { if (type != LogType.Log) problems.Add(text); };
		Application.logMessageReceived += onLog;
		Account account = new Account { TrialName = "trial-test" };
		ClientRealmState state = ClientRealmTests.Run(NewRealm.ClientTuning() + NewRealm.ClientRealm(account) + NewRealm.ClientRealmState(account)).ClientRealmState;

		// A tap on the free cell beside the castle (the next row down) opens the menu on its city page.
		state.FingerUp((ClientGridCell)state.HexGrid.GetCell(NewRealm.CastleX - 1, NewRealm.CastleY - 1));
		for (int i = 0; i < 5; i++) Host.Step();
		Application.logMessageReceived -= onLog;
		Assert.Empty(Host.Exceptions);
		Assert.Empty(problems);
		ConstructionOptionsPanel menu = state.UIManager.GamePanelManager.ConstructionOptionsPanel;
		Assert.True(menu.IsVisible);
		// The orders the realm sent wait for a box that isn't there; without them the buttons show what
		// the rules allow.
		state.ClientRealm.ResetAcksendReceive();
		menu.PanelFrameStepUpdate(0f);
		Assert.True(Button(menu, "Houses").isEnabled);
		Assert.True(Button(menu, "Blacksmith").isEnabled);
		Assert.False(Button(menu, "Base").isEnabled);
		Assert.True(Button(menu, "Base").transform.FindIncludingInactive("Lock").gameObject.activeSelf);

		// Far from the town the houses are refused with the rule's message in the player's language.
		GridCell far = state.HexGrid.GetCell(10, 12);
		Assert.Equal(state.UIManager.LanguageManager.GetLocalizedString(LocalizedStringID.Town_Condition_NextTo),
			PlayerActionEvaluator.EvaluateConstructionAction(state, far, GridCellType.Houses).FirstError);
	}

	static UIButton Button(ConstructionOptionsPanel menu, string name)
	{
		return menu.Transform.FindIncludingInactive(name).GetComponent<UIButton>();
	}
}
