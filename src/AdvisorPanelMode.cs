/// <summary>
/// The ways the advisor panel is shown. The tutorial hides the first five values in a loop, so
/// these five must stay first.
/// </summary>
public enum AdvisorPanelMode
{
	None,
	Story,
	Instruction,
	Quest,
	Registration
}
