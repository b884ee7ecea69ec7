using System.IO;
using System.Text;

/// <summary>
/// Readers for the space-separated text that realm and battle records are saved in.
/// </summary>
public static class ParsingHelpers
{
    /// <summary>
    /// Skips whitespace, then reads up to the next whitespace or the end of the text. At the end
    /// of the text it returns an empty string.
    /// </summary>
    public static string ReadWord(TextReader reader)
    {
        while (reader.Peek() >= 0 && char.IsWhiteSpace((char)reader.Peek()))
            reader.Read();

        StringBuilder word = new StringBuilder();
        while (reader.Peek() >= 0 && !char.IsWhiteSpace((char)reader.Peek()))
            word.Append((char)reader.Read());
        return word.ToString();
    }
}
