namespace KingdomsComponent
{
	/// <summary>
	/// Shows the advisor's instruction with a message, or hides it.
	/// </summary>
	public class ShowAdvisor : TutorialCommand
	{
		public ShowAdvisor(bool show, string messageID = null)
			: base(TutorialCommandType.ShowAdvisorInstruction)
		{
			Show = show;
			MessageID = messageID;
		}

		public bool Show { get; private set; }

		/// <summary>
		/// A localisation key, or text used as it is when it starts with "&lt;".
		/// </summary>
		public string MessageID { get; private set; }
	}
}
