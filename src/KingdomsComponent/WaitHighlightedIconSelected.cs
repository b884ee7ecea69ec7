namespace KingdomsComponent
{
	/// <summary>
	/// Highlights the cell icons of one type, on one cell or on every cell, and waits until the
	/// player clicks one of them.
	/// </summary>
	public class WaitHighlightedIconSelected : TutorialCommand
	{
		/// <summary>
		/// Icons of this type on any cell.
		/// </summary>
		public WaitHighlightedIconSelected(string name, string advisorText)
			: base(TutorialCommandType.WaitHighlightedIconSelected)
		{
			Name = name;
			AdvisorText = advisorText;
		}

		/// <summary>
		/// Icons of this type on the given cell.
		/// </summary>
		public WaitHighlightedIconSelected(string name, int x, int y, string advisorText)
			: this(name, advisorText)
		{
			CellSpecified = true;
			X = x;
			Y = y;
		}

		/// <summary>
		/// The icon type's name, as the cell icons are named.
		/// </summary>
		public string Name { get; private set; }

		public bool CellSpecified { get; private set; }

		public int X { get; private set; }

		public int Y { get; private set; }

		public string AdvisorText { get; private set; }
	}
}
