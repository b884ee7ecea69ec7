using KingdomsComponent;

/// <summary>
/// One step of the realm tutorial script. Steps the client acts on are built as the matching
/// command class holding the step's arguments; steps only the server runs keep just their type.
/// </summary>
public class TutorialCommand
{
	protected TutorialCommand(TutorialCommandType type)
	{
		Type = type;
	}

	public TutorialCommandType Type { get; private set; }

	/// <summary>
	/// Builds a step from its type and its arguments in script order. Cell coordinates are ints,
	/// times and zooms floats; an argument of the wrong type throws InvalidCastException.
	/// </summary>
	public static TutorialCommand Create(TutorialCommandType type, params object[] args)
	{
		switch (type)
		{
			case TutorialCommandType.PanCameraToCell:
				return new PanCameraToCell((int)args[0], (int)args[1], (float)args[2], (float)args[3]);
			case TutorialCommandType.MoveCameraToCell:
				return new MoveCameraToCell((int)args[0], (int)args[1]);
			case TutorialCommandType.LockCameraInput:
				return new LockCameraInput((bool)args[0]);
			case TutorialCommandType.ForceSelectCell:
				return new ForceSelectCell((int)args[0], (int)args[1]);
			case TutorialCommandType.WaitSpecifiedTime:
				return new WaitSpecifiedTime((float)args[0]);
			case TutorialCommandType.WaitAdvisorDismissed:
				return new WaitAdvisorDismissed(args.Length > 0 && (bool)args[0], args.Length > 1 ? (string)args[1] : null);
			case TutorialCommandType.WaitCellSelected:
				return new WaitCellSelected((int)args[0], (int)args[1], (string)args[2]);
			case TutorialCommandType.WaitCellHeld:
				return new WaitCellHeld((int)args[0], (int)args[1], (string)args[2]);
			case TutorialCommandType.WaitHighlightedButtonSelected:
				return new WaitHighlightedButtonSelected((string)args[0], (string)args[1]);
			case TutorialCommandType.WaitHighlightedArmyPanelSwordsmenSelected:
				return new WaitHighlightedArmyPanelSwordsmenSelected((string)args[0]);
			case TutorialCommandType.WaitHighlightedIconSelected:
				// The name and advisor text alone, or with the cell's X and Y between them.
				return args.Length > 2
					? new WaitHighlightedIconSelected((string)args[0], (int)args[1], (int)args[2], (string)args[3])
					: new WaitHighlightedIconSelected((string)args[0], (string)args[1]);
			case TutorialCommandType.WaitHighlightedPickupTaken:
				return new WaitHighlightedPickupTaken((int)args[0], (int)args[1], (string)args[2]);
			case TutorialCommandType.WaitHighlightedSetupsPanelGroupTabSelected:
				return new WaitHighlightedArmyTabSelected((SetupsPanelGroupTabType)(int)args[0], (string)args[1]);
			case TutorialCommandType.HighlightQuestPanel:
				return new HighlightQuestPanel((bool)args[0]);
			case TutorialCommandType.HighlightWorkerPanel:
				return new HighlightWorkerPanel((bool)args[0]);
			case TutorialCommandType.HighlightPickup:
				return new HighlightPickup((int)args[0], (int)args[1], (bool)args[2]);
			case TutorialCommandType.HighlightButton:
				return new HighlightButton((string)args[0], (bool)args[1]);
			case TutorialCommandType.HighlightAdvisorIcon:
				return new HighlightAdvisorIcon((bool)args[0]);
			case TutorialCommandType.ShowHighlights:
				return new ShowHighlights((bool)args[0]);
			case TutorialCommandType.ShowAdvisorStory:
				// The flag shows the panel's dismiss button, which the WaitAdvisorDismissed after each story
				// waits on.
				return new ShowAdvisorStoryPanel(!(bool)args[0], (string)args[1], (AdvisorPanelMode)args[2]);
			case TutorialCommandType.ShowAdvisorInstruction:
				return new ShowAdvisor((bool)args[0], args.Length > 1 ? (string)args[1] : null);
			case TutorialCommandType.SetNextArmyPanelPage:
				return new SetNextArmyPanelPage((SetupsPanelGroupTabType)args[0]);
			default:
				return new TutorialCommand(type);
		}
	}
}
