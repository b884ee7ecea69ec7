/*
 * Holds battle AI tuning values as integer milliseconds and percentages, and converts them to and
 * from a comma-separated string. Serialize writes a marker token and then the 21 integer fields in
 * a fixed order. Deserialize reads them back in that same order, so the two lists must always
 * change together. The read-only properties turn the stored integers into Fixed32 values:
 * milliseconds become seconds and percentages become fractions.
 */
using System;
using UnityEngine;

namespace KingdomsBattle
{
	/// <summary>
	/// The field initializers are the defaults. A new instance, including the one Deserialize
	/// creates, starts from these values before parsing overwrites them.
	/// </summary>
	[Serializable]
	public class BattleSimulationAISetup
	{
		private const String Comma = ",";

		public Int32 AssignRangeTargetTimeMsec = 1000;
		public Int32 SwapLaneTimeMsec = 1000;
		public Int32 ChargeTimeMsec = 500;
		public Int32 UsePowerTimeMsec = 2000;
		public Int32 UseArtilleryTimeMsec = 3000;
		public Int32 TauntTimeMsec = 1000;
		public Int32 FirstTauntTimeMsec = 15000;

		/// <summary>
		/// These empty string fields are not written by Serialize or read by Deserialize, so they
		/// have no effect on the string form.
		/// </summary>
		public String __________ = String.Empty;
		public Int32 Tier1ChargeChancePercent = 10;
		public Int32 Tier1UsePowerChancePercent = 30;
		public Int32 Tier1UseArtilleryChancePercent = 30;

		public String ___________ = String.Empty;
		public Int32 Tier2UsePowerChancePercent = 30;
		public Int32 Tier2UseArtilleryChancePercent = 30;
		public Int32 Tier2SwapChancePercent = 30;
		public Int32 Tier2SwapCooldownTimeMsec = 15000;
		public Int32 Tier2PerfectChargeChance = 10;
		public Int32 Tier2AverageChargeChance = 50;
		public Int32 Tier2AverageChargePerturbationMsec = 3000;

		public String ____________ = String.Empty;
		public Int32 Tier3OverwhelmThreshold = 55;
		public Int32 Tier3PerfectChargeChance = 50;
		public Int32 Tier3AverageChargeChance = 90;
		public Int32 Tier3AverageChargePerturbationMsec = 1000;

		/// <summary>
		/// Returns "x" for null. Otherwise it writes a leading "v" token and then each value
		/// followed by a comma; with the defaults that gives "v,1000,1000,500,...,1000".
		/// </summary>
		public static String Serialize(BattleSimulationAISetup o)
		{
			if (o == null) return "x";

			String v = "v,";
			v += o.AssignRangeTargetTimeMsec + Comma;
			v += o.SwapLaneTimeMsec + Comma;
			v += o.ChargeTimeMsec + Comma;
			v += o.UsePowerTimeMsec + Comma;
			v += o.UseArtilleryTimeMsec + Comma;
			v += o.TauntTimeMsec + Comma;
			v += o.FirstTauntTimeMsec + Comma;
			v += o.Tier1ChargeChancePercent + Comma;
			v += o.Tier1UsePowerChancePercent + Comma;
			v += o.Tier1UseArtilleryChancePercent + Comma;
			v += o.Tier2UsePowerChancePercent + Comma;
			v += o.Tier2UseArtilleryChancePercent + Comma;
			v += o.Tier2SwapChancePercent + Comma;
			v += o.Tier2SwapCooldownTimeMsec + Comma;
			v += o.Tier2PerfectChargeChance + Comma;
			v += o.Tier2AverageChargeChance + Comma;
			v += o.Tier2AverageChargePerturbationMsec + Comma;
			v += o.Tier3OverwhelmThreshold + Comma;
			v += o.Tier3PerfectChargeChance + Comma;
			v += o.Tier3AverageChargeChance + Comma;
			v += o.Tier3AverageChargePerturbationMsec + Comma;

			// Drops the comma added after the last value, so splitting on commas gives exactly 22
			// words and no trailing empty one.
			return v.Substring(0, v.Length - 1);
		}
		/// <summary>
		/// Trims and splits the whole string, then parses from index 0. A value that is not an
		/// integer, or too few words, makes the parse throw.
		/// </summary>
		public static BattleSimulationAISetup Deserialize(String s)
		{
			String[] parts = s.Trim().Split(',');
			Int32 i = 0;
			return Deserialize(parts, ref i);
		}
		/// <summary>
		/// Reads one setup starting at words[i] and leaves i just past it: 22 words for a setup, or
		/// 1 for the "x" null marker. This lets a caller read several objects in sequence from one
		/// shared array.
		/// </summary>
		public static BattleSimulationAISetup Deserialize(String[] words, ref Int32 i)
		{
			// The first word is always consumed. "x" yields null, and any other marker is skipped
			// without being checked.
			if (words[i++] == "x") return null;

			BattleSimulationAISetup o = new BattleSimulationAISetup();
			o.AssignRangeTargetTimeMsec = Int32.Parse(words[i++]);
			o.SwapLaneTimeMsec = Int32.Parse(words[i++]);
			o.ChargeTimeMsec = Int32.Parse(words[i++]);
			o.UsePowerTimeMsec = Int32.Parse(words[i++]);
			o.UseArtilleryTimeMsec = Int32.Parse(words[i++]);
			o.TauntTimeMsec = Int32.Parse(words[i++]);
			o.FirstTauntTimeMsec = Int32.Parse(words[i++]);
			o.Tier1ChargeChancePercent = Int32.Parse(words[i++]);
			o.Tier1UsePowerChancePercent = Int32.Parse(words[i++]);
			o.Tier1UseArtilleryChancePercent = Int32.Parse(words[i++]);
			o.Tier2UsePowerChancePercent = Int32.Parse(words[i++]);
			o.Tier2UseArtilleryChancePercent = Int32.Parse(words[i++]);
			o.Tier2SwapChancePercent = Int32.Parse(words[i++]);
			o.Tier2SwapCooldownTimeMsec = Int32.Parse(words[i++]);
			o.Tier2PerfectChargeChance = Int32.Parse(words[i++]);
			o.Tier2AverageChargeChance = Int32.Parse(words[i++]);
			o.Tier2AverageChargePerturbationMsec = Int32.Parse(words[i++]);
			o.Tier3OverwhelmThreshold = Int32.Parse(words[i++]);
			o.Tier3PerfectChargeChance = Int32.Parse(words[i++]);
			o.Tier3AverageChargeChance = Int32.Parse(words[i++]);
			o.Tier3AverageChargePerturbationMsec = Int32.Parse(words[i++]);
			return o;
		}

		/// <summary>
		/// The cast to Fixed32 comes before the division, so the division uses Fixed32 rather than
		/// Int32 division, which would truncate a value such as 1500 / 1000 to 1. The default 1000
		/// ms gives 1 second.
		/// </summary>
		public Fixed32 AssignRangeTargetTime { get { return (Fixed32)AssignRangeTargetTimeMsec / Fixed32.OneThousand; } }
		public Fixed32 SwapLaneTime { get { return (Fixed32)SwapLaneTimeMsec / Fixed32.OneThousand; } }
		public Fixed32 ChargeTime { get { return (Fixed32)ChargeTimeMsec / Fixed32.OneThousand; } }
		public Fixed32 UsePowerTime { get { return (Fixed32)UsePowerTimeMsec / Fixed32.OneThousand; } }
		public Fixed32 UseArtilleryTime { get { return (Fixed32)UseArtilleryTimeMsec / Fixed32.OneThousand; } }
		public Fixed32 TauntTime { get { return (Fixed32)TauntTimeMsec / Fixed32.OneThousand; } }
		public Fixed32 FirstTauntTime { get { return (Fixed32)FirstTauntTimeMsec / Fixed32.OneThousand; } }
		/// <summary>
		/// Percent fields are divided by one hundred, so the default 10 gives 0.1.
		/// </summary>
		public Fixed32 Tier1ChargeChance { get { return (Fixed32)Tier1ChargeChancePercent / Fixed32.OneHundred; } }
		public Fixed32 Tier1UsePowerChance { get { return (Fixed32)Tier1UsePowerChancePercent / Fixed32.OneHundred; } }
		public Fixed32 Tier1UseArtilleryChance { get { return (Fixed32)Tier1UseArtilleryChancePercent / Fixed32.OneHundred; } }
		public Fixed32 Tier2UseArtilleryChance { get { return (Fixed32)Tier2UseArtilleryChancePercent / Fixed32.OneHundred; } }
		public Fixed32 Tier2UsePowerChance { get { return (Fixed32)Tier2UsePowerChancePercent / Fixed32.OneHundred; } }
		public Fixed32 Tier2SwapChance { get { return (Fixed32)Tier2SwapChancePercent / Fixed32.OneHundred; } }
		/// <summary>
		/// Although this one is named Timer rather than Time, it converts the same way: the default
		/// 15000 ms gives 15.
		/// </summary>
		public Fixed32 Tier2SwapCooldownTimer { get { return (Fixed32)Tier2SwapCooldownTimeMsec / Fixed32.OneThousand; } }
	}
}
