using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Helper string manipulation functions
/// </summary>
public static class StringHelpers
{
    /// <summary>
    /// Removes all spaces from the string.
    /// </summary>
    /// <param name="s">String to operate on</param>
    /// <returns>String result with all spaces removed.</returns>
    public static string RemoveSpaces(this string s)
    {
        // Only the plain space character is removed; tabs and other whitespace stay.
        return s.Replace(" ", string.Empty);
    }

    /// <summary>
    /// Repeats a string a defined number of times.
    /// </summary>
    /// <param name="s">String to repeat.</param>
    /// <param name="count">Count of repetitions.</param>
    /// <returns>Resulting string.</returns>
    public static string Repeat(this string s, int count)
    {
        string result = string.Empty;
        // A count of zero or less returns an empty string.
        for (int i = 0; (i < count); i++)
        {
            result += s;
        }

        return result;
    }

    /// <summary>
    /// Insert a space in a PascalCased string at the point of each capital letter where there's not 
    /// already a space there. E.g. SplitCamel("PascalCased") returns "Pascal Cased".
    /// </summary>
    /// <param name="s">String to operate on.</param>
    /// <returns>Resulting string.</returns>
    public static string SplitCamel(this string s)
    {
        // Splits between an uppercase run and a following capitalised word, before any capital
        // that follows a non-capital, and between a letter and a non-letter; for example
        // "HTMLPage2" becomes "HTML Page 2".
        Regex r = new Regex(@"(?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
        return r.Replace(s, " ");
    }

    /// <summary>
    /// Shows at most the two largest non-zero units. Dynamic drops a zero second unit, Pair always
    /// shows it, Single shows only the largest. For example, 3661 seconds gives "1h 2m", because
    /// minutes are rounded up once hours are present.
    /// </summary>
    public static string FormatTimePartialUnlocalized(float timeSeconds, TimeHelpers.TimeFormat format = TimeHelpers.TimeFormat.Dynamic)
    {
        int days, hours, minutes, seconds;

        TimeHelpers.GetTimeFractions(timeSeconds,out days,out hours,out minutes,out seconds);

        if (days>0)
        {
            if ((format == TimeHelpers.TimeFormat.Pair) || ((format == TimeHelpers.TimeFormat.Dynamic) && (hours>0)))
            {
                return string.Format("{0}d {1}h", days, hours);
            }
            else
            {
                return string.Format("{0}d", days);
            }
        }
        else if (hours>0)
        {
            if ((format == TimeHelpers.TimeFormat.Pair) || ((format == TimeHelpers.TimeFormat.Dynamic) && (minutes>0)))
            {
                return string.Format("{0}h {1}m", hours, minutes);
            }
            else
            {
                return string.Format("{0}h", hours);
            }
        }
        else if (minutes>0)
        {
            if ((format == TimeHelpers.TimeFormat.Pair) || ((format == TimeHelpers.TimeFormat.Dynamic) && (seconds>0)))
            {
                return string.Format("{0}m {1}s",minutes,seconds);
            }
            else
            {
                return string.Format("{0}m",minutes);
            }
        }
        else
        {
            // Under a minute, only seconds are shown, including "0s".
            return string.Format("{0}s",seconds);
        }
    }
}
