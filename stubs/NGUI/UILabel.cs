// Stand-in for NGUI's UILabel (NGUI 3.x UI library: a text widget): not its code. It holds the
// text; there are no fonts, so text is measured as if every character were half the font size
// wide and each line the font size (plus spacingY) high.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	private string m_text = "";

	public string text { get { return m_text; } set { m_text = value ?? ""; } }
	public int fontSize { get; set; } = 16;
	public int spacingY { get; set; }
	/// <summary>Whether long numbers may be shortened on display (the game's addition to NGUI).</summary>
	public bool truncateNumbers { get; set; }
	/// <summary>Whether the box collider follows the text size (the game's addition to NGUI).</summary>
	public bool autoResizeBoxCollider { get; set; }

	/// <summary>Size of the label's own text, wrapped to the label's width.</summary>
	public Vector2 printedSize
	{
		get { return MeasureLines(SplitToLines(m_text)); }
	}

	/// <summary>Size of the label's own text on unwrapped lines.</summary>
	public Vector2 CalculatePrintedSize()
	{
		return CalculatePrintedSize(m_text);
	}

	/// <summary>Size of the text on unwrapped lines, in this label's font size.</summary>
	public Vector2 CalculatePrintedSize(string value)
	{
		return MeasureLines((value ?? "").Split('\n'));
	}

	/// <summary>The text broken into the lines that fit the label's width, words kept whole where they fit.</summary>
	public string[] SplitToLines(string value)
	{
		int maxChars = Mathf.Max(1, (int)(width / CharWidth));
		List<string> lines = new List<string>();
		foreach (string paragraph in (value ?? "").Split('\n'))
		{
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				string candidate = line.Length == 0 ? word : line + " " + word;
				if (candidate.Length <= maxChars)
				{
					line = candidate;
					continue;
				}
				if (line.Length > 0)
				{
					lines.Add(line);
				}
				line = word;
				while (line.Length > maxChars)
				{
					lines.Add(line.Substring(0, maxChars));
					line = line.Substring(maxChars);
				}
			}
			lines.Add(line);
		}
		return lines.ToArray();
	}

	private float CharWidth { get { return fontSize * 0.5f; } }

	private Vector2 MeasureLines(string[] lines)
	{
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return new Vector2(longest * CharWidth, lines.Length * (fontSize + spacingY) - spacingY);
	}
}
