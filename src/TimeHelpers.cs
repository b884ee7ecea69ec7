/*
 * Converts between seconds and day, hour, minute and second parts, using TimePeriod constants as
 * the unit sizes. Colon-separated text is parsed to seconds, seconds are formatted as zero-padded
 * clock text, and GetTimeFractions splits seconds into parts for StringHelpers' short labels.
 */
using UnityEngine;
using System;

public static class TimeHelpers
{
	static public int GetMonthSeconds()
	{
		// Uses local time, and since Day starts at 1, the first of the month already counts one
		// full day.
		DateTime dateNow = DateTime.UtcNow.ToLocalTime();

		return dateNow.Day*TimePeriod.Day + dateNow.Hour*TimePeriod.Hour + dateNow.Minute*TimePeriod.Minute + dateNow.Second;
	}

	static public int GetDays(float secondsIn)
	{
		int totalSeconds = (int)Math.Ceiling(secondsIn);

		return totalSeconds / TimePeriod.Day;
	}

	static public int GetHours(float secondsIn)
	{
		int totalSeconds = (int)Math.Ceiling(secondsIn);

		return (totalSeconds / TimePeriod.Hour)%24;
	}

	static public int GetMinutes(float secondsIn)
	{
		int totalSeconds = (int)Math.Ceiling(secondsIn);

		return (totalSeconds / TimePeriod.Minute)%60;
	}

	static public int GetUnixTime()
	{
		return (int)(DateTime.UtcNow -	new DateTime(1970, 1, 1)).TotalSeconds;
	}

	static public int TimeToSeconds(string time)
	{
		if (string.IsNullOrEmpty(time))
			return 0;

		string[] parts = time.Split(':');

		bool valid = (parts.Length >= 2) && (parts.Length <= 4);
		if (valid)
		{
			foreach(string part in parts)
			{
				int dummy;
				if (!Int32.TryParse(part,out dummy))
				{
					valid = false;
					break;
				}
			}
		}

		if (!valid)
			throw new SystemException("Invalid time specification '"+time+"'");

		int days = 0;
		int hours = 0; 
		int minutes = 0;
		int seconds = 0;

		// Three or four parts are read as days, hours, minutes and optional seconds, so "1:02:30"
		// is 1 day, 2 hours and 30 minutes; two parts are read as hours and minutes.
		if(parts.Length>2)
		{
			days = int.Parse(parts[0]);
			hours = int.Parse(parts[1]);
			minutes = int.Parse(parts[2]);

			if(parts.Length>3)
				seconds = int.Parse(parts[3]);
		}
		else
		{
			hours = int.Parse(parts[0]);
			minutes = int.Parse(parts[1]);
		}

		return seconds + (minutes*TimePeriod.Minute) + (hours*TimePeriod.Hour) + (days*TimePeriod.Day);
	}

	static public string FormatTime(int timeInSeconds, bool includeDays = false, bool includeSeconds = true)
	{
		int days = timeInSeconds/TimePeriod.Day;
		int hour = (timeInSeconds/TimePeriod.Hour)%24;
		int min = (timeInSeconds/TimePeriod.Minute)%60;
		int s = timeInSeconds%TimePeriod.Minute;

		// Each part is zero-padded by writing its tens and units digits; hours wrap at 24, so
		// whole days vanish unless includeDays is set.
		return (includeDays? days.ToString()+":" : string.Empty) + hour/10 + hour%10 + ":" + min/10 + min%10 + (includeSeconds? ":" + s/10 + s%10 : string.Empty);
	}

	static public bool CalculateRankBasedTimeDetails(int rank, int maxRank, float rankTimeRemaining, float rankTimeTotal, out float totalSeconds, out float secondsRemaining)
	{
		bool maxRankAchieved = false;

		float rankFraction = 1/(float)maxRank;
		float ourFraction = rankFraction * (float)rank;

		// With rank 2 of 5 and 30 of 100 seconds left, the fraction is 0.4 + 0.2 * 0.7 = 0.54,
		// which is below 1, so true is returned with 230 seconds remaining of 500 in total.
		float rankProgress = rankTimeRemaining/rankTimeTotal;
		float rankTimeLeft = rankFraction*(1-rankProgress);

		ourFraction += rankTimeLeft;

		float remaining = 1-ourFraction;
		if (remaining>0)
		{
			maxRankAchieved = true;

			int nextMaxRest = maxRank - rank;
			float secondsLeftAtNextRank = rankTimeTotal*(nextMaxRest-1) + rankTimeRemaining;

			totalSeconds = (float)maxRank*rankTimeTotal;
			secondsRemaining = secondsLeftAtNextRank;
		}
		else
		{
			secondsRemaining = totalSeconds = 0;
		}

		return maxRankAchieved;
	}

	public static void GetTimeFractions(float secondsIn, out int days, out int hours, out int minutes, out int seconds)
	{
		int totalSeconds = (int)Math.Ceiling(secondsIn);

		days = totalSeconds / TimePeriod.Day;
		hours = totalSeconds / TimePeriod.Hour%24;
		minutes = totalSeconds / TimePeriod.Minute %60;
		seconds = totalSeconds % TimePeriod.Minute;

		// When days are present, hours round up from the fractional hour, so 1 day and 2.5 hours
		// gives 3 hours; reaching 24 carries into days and zeroes the smaller parts, and minutes
		// are handled the same way when only hours are present.
		if (days>0)
		{
			hours = (int)Math.Ceiling(totalSeconds / (60*60f) % 24f);
			if (hours>=24)
			{
				days++;
				hours = minutes = seconds = 0;
			}
		}
		else
		if (hours>0)
		{
			minutes = (int)Math.Ceiling(totalSeconds / 60f % 60f);

			if (minutes>=60)
			{
				hours++;
				if (hours>=24)
				{
					days++;
					hours = 0;
				}

				minutes = seconds = 0;
			}
		}
	}

	/// <summary>
	/// Dynamic adds the second unit only when it is non-zero, Pair always adds it, and Single shows
	/// only the largest unit.
	/// </summary>
	public enum TimeFormat
	{
		Dynamic = 0,
		Single,
		Pair,
	}
}
