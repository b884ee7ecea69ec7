using System;
using System.IO;
using System.Text;

/// <summary>
/// Readers for the space-separated text that realm and battle records are saved in.
/// </summary>
public static class ParsingHelpers
{
    /// <summary>
    /// Skips whitespace, then reads up to the next whitespace or the end of the text. At the end
    /// of the text it returns an empty string. A word in double quotes (CompletedBattleInfo's
    /// battle ID) runs to the closing quote and is returned without them.
    /// </summary>
    public static string ReadWord(this TextReader reader)
    {
        while (reader.Peek() >= 0 && char.IsWhiteSpace((char)reader.Peek()))
            reader.Read();

        StringBuilder word = new StringBuilder();
        if (reader.Peek() == '"')
        {
            reader.Read();
            while (reader.Peek() >= 0 && reader.Peek() != '"')
                word.Append((char)reader.Read());
            reader.Read();
            return word.ToString();
        }
        while (reader.Peek() >= 0 && !char.IsWhiteSpace((char)reader.Peek()))
            word.Append((char)reader.Read());
        return word.ToString();
    }

    /// <summary>
    /// Reads the next word, which the writer puts there as expected (a brace opening a list);
    /// another word means the reader is out of step, and throws.
    /// </summary>
    public static string ReadWord(TextReader reader, string expected)
    {
        string word = ReadWord(reader);
        if (word != expected)
            throw new InvalidDataException("Expected '" + expected + "', read '" + word + "'");
        return word;
    }

    /// <summary>
    /// The words of the next line that has any, split at white space; blank lines are skipped.
    /// Throws at the end of the text.
    /// </summary>
    public static string[] ReadLine(TextReader reader)
    {
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
            {
                throw new EndOfStreamException();
            }
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                return words;
            }
        }
    }

    /// <summary>
    /// Reads an enum value: server saves write its name, client saves its number. serverData must
    /// match the writer, or the parse throws.
    /// </summary>
    public static int ReadToken<TEnum>(TextReader reader, bool serverData = false)
    {
        string word = ReadWord(reader);
        return serverData ? Convert.ToInt32(Enum.Parse(typeof(TEnum), word)) : int.Parse(word);
    }

    /// <summary>
    /// Reads a flag: server saves write True/False, client saves 1/0.
    /// </summary>
    public static bool ReadTokenBool(TextReader reader, bool serverData)
    {
        string word = ReadWord(reader);
        return serverData ? bool.Parse(word) : int.Parse(word) != 0;
    }

    /// <summary>
    /// Reads a one-character token: white space is skipped and the next character is taken as the
    /// enum's value, so 'A' (65) gives the member with value 65. What follows the character is left
    /// for the section it opens. Throws at the end of the text, so a token loop can't run on
    /// forever.
    /// </summary>
    public static TEnum ReadTokenChar<TEnum>(TextReader reader)
    {
        int character;
        do
        {
            character = reader.Read();
            if (character < 0)
            {
                throw new EndOfStreamException();
            }
        } while (char.IsWhiteSpace((char)character));
        return (TEnum)Enum.ToObject(typeof(TEnum), character);
    }
}
