namespace KingdomsComponent
{
	/// <summary>
	/// Turns the highlight of a button on or off.
	/// </summary>
	public class HighlightButton : TutorialCommand
	{
		public HighlightButton(string name, bool highlight)
			: base(TutorialCommandType.HighlightButton)
		{
			Name = name;
			Highlight = highlight;
		}

		/// <summary>
		/// Path of the button, from its panel node down.
		/// </summary>
		public string Name { get; private set; }

		public bool Highlight { get; private set; }
	}
}
