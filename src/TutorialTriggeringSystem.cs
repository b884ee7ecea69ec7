/// <summary>
/// Names tutorial commands with implicit values, from None at 0 to TutorialComplete at 44, mixing
/// setup, camera, Wait, Highlight, Show and progression commands, most of them grouped by kind;
/// TutorialState follows with Continue as 0 and End as 1.
/// </summary>
public enum TutorialCommandType
{
	None,
	RestorePoint,
	SendMetrics,
	LockCameraInput,
	ClearSelection,
	SpawnBanditCamp,
	PrepBlacksmith,
	SetDigsiteLocation,
	DropWaterAfterSeconds,
	MoveCameraToCell,
	PanCameraToCell,
	ForceSelectCell,
	WaitSpecifiedTime,
	WaitAdvisorDismissed,
	WaitCellSelected,
	WaitCellHeld,
	WaitAvatarSetup,
	WaitConstructionOf,
	WaitCollectionOf,
	WaitHighlightedButtonSelected,
	WaitHighlightedArmyPanelSwordsmenSelected,
	WaitHighlightedIconSelected,
	WaitHighlightedPickupTaken,
	WaitHighlightedSetupsPanelGroupTabSelected,
	HighlightQuestPanel,
	HighlightWorkerPanel,
	HighlightPickup,
	HighlightButton,
	HighlightCell,
	ShowAvatarPanel,
	ShowObjectives,
	ShowHighlights,
	ShowAdvisorStory,
	ShowAdvisorInstruction,
	ShowLastCompletedObjectives,
	WaitBattleResults,
	ShowBattleResults,
	SetNextArmyPanelPage,
	AdvanceHonorLevel,
	SetPlayerResource,
	StartKingsPath,
	StartHonorLevelQuests,
	AwardAdvisor,
	HighlightAdvisorIcon,
	TutorialComplete
}

public enum TutorialState
{
	Continue,
	End
}
