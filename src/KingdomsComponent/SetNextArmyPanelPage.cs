namespace KingdomsComponent
{
	/// <summary>
	/// Chooses the tab the setups panel group opens on.
	/// </summary>
	public class SetNextArmyPanelPage : TutorialCommand
	{
		public SetNextArmyPanelPage(SetupsPanelGroupTabType pageTab)
			: base(TutorialCommandType.SetNextArmyPanelPage)
		{
			PageTab = pageTab;
		}

		/// <summary>
		/// Tab the setups panel group opens on next.
		/// </summary>
		public SetupsPanelGroupTabType PageTab { get; private set; }
	}
}
