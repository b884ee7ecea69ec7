namespace KingdomsComponent
{
	/// <summary>
	/// Highlights the advisor panel's confirm button, or a button standing in for it, and waits
	/// until the player clicks it.
	/// </summary>
	public class WaitAdvisorDismissed : TutorialCommand
	{
		public WaitAdvisorDismissed(bool forRegistration = false, string proxyButtonName = null)
			: base(TutorialCommandType.WaitAdvisorDismissed)
		{
			ForRegistration = forRegistration;
			ProxyButtonName = proxyButtonName;
		}

		/// <summary>
		/// The wait belongs to a registration prompt, so it is skipped for registered players.
		/// </summary>
		public bool ForRegistration { get; private set; }

		/// <summary>
		/// Path of the button that dismisses the advisor in place of its confirm button; null for
		/// the confirm button.
		/// </summary>
		public string ProxyButtonName { get; private set; }
	}
}
