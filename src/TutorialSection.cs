using System.IO;

/// <summary>
/// The part of TutorialCommandSequence the server is running: the section's first command and
/// command count, and the position reached inside it. A new section is empty (Length 0).
/// </summary>
public class TutorialSection
{
	/// <summary>
	/// Absolute index in TutorialCommandSequence.Commands of the section's first command.
	/// </summary>
	public int StartIndex { get; private set; }

	/// <summary>
	/// Number of commands in the section.
	/// </summary>
	public int Length { get; private set; }

	/// <summary>
	/// Index of the current command, counted from StartIndex.
	/// </summary>
	public int CommandIndex { get; private set; }

	/// <summary>
	/// Reads the start index, the length and the command index, one word each.
	/// </summary>
	public void Initialise(TextReader reader)
	{
		StartIndex = int.Parse(ParsingHelpers.ReadWord(reader));
		Length = int.Parse(ParsingHelpers.ReadWord(reader));
		CommandIndex = int.Parse(ParsingHelpers.ReadWord(reader));
	}
}
