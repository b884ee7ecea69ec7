/*
 * Holds charge tuning values as integer milliseconds, percentages and centimetre speeds, and
 * provides a comma-separated string form and lookups that pick values for a unit. Serialize and
 * Deserialize handle the 34 integer fields in one fixed order behind a leading marker token, so
 * both lists must be kept in step. Each lookup branches first on whether the unit is cavalry and
 * then on its armour type, and returns the matching field as a Fixed32. Milliseconds are divided
 * by one thousand, while percentages and centimetres are divided by one hundred. GetDuration
 * routes the three timed charge phases to the private per-phase helpers.
 */
using System;
using UnityEngine;

namespace KingdomsBattle
{
	/// <summary>
	/// The field initializers are the defaults. Every armour type starts with the same durations
	/// and speed, so differences come only from edited values.
	/// </summary>
	[Serializable]
	public class BattleSimulationChargeSetup
	{
		private const String Comma = ",";

		/// <summary>
		/// Delay slots 1 and 2 feed GetUnitChargeDelay. Slot 0 has no field and always means no
		/// delay.
		/// </summary>
		public Int32 UnitChargeDelay1Ms = 1000;
		public Int32 UnitChargeDelay2Ms = 2000;
		public Int32 ChargeKillChanceDecreasePercent = 10;
		/// <summary>
		/// Stored as a percentage; OverChargeFactor turns the default 125 into 1.25.
		/// </summary>
		public Int32 OverChargeFactorPercent = 125;
		public Int32 InfantryStrikeTimeMs = 530;
		public Int32 CavalryStrikeTimeMs = 200;
		/// <summary>
		/// Each armour type, and cavalry, has four fields. The Start, Max and End durations are
		/// read by the Faster, Optimal and Slower phases, and the speed is read by OptimalSpeed.
		/// </summary>
		public Int32 ClothStartDurationMs = 1000;
		public Int32 ClothMaxDurationMs = 1000;
		public Int32 ClothEndDurationMs = 1000;
		public Int32 ClothMaxSpeedCm = 300;
		public Int32 SoftLeatherStartDurationMs = 1000;
		public Int32 SoftLeatherMaxDurationMs = 1000;
		public Int32 SoftLeatherEndDurationMs = 1000;
		public Int32 SoftLeatherMaxSpeedCm = 300;
		public Int32 HardLeatherStartDurationMs = 1000;
		public Int32 HardLeatherMaxDurationMs = 1000;
		public Int32 HardLeatherEndDurationMs = 1000;
		public Int32 HardLeatherMaxSpeedCm = 300;
		public Int32 ChainMailStartDurationMs = 1000;
		public Int32 ChainMailMaxDurationMs = 1000;
		public Int32 ChainMailEndDurationMs = 1000;
		public Int32 ChainMailMaxSpeedCm = 300;
		public Int32 ScaleArmourStartDurationMs = 1000;
		public Int32 ScaleArmourMaxDurationMs = 1000;
		public Int32 ScaleArmourEndDurationMs = 1000;
		public Int32 ScaleArmourMaxSpeedCm = 300;
		public Int32 SemiPlateStartDurationMs = 1000;
		public Int32 SemiPlateMaxDurationMs = 1000;
		public Int32 SemiPlateEndDurationMs = 1000;
		public Int32 SemiPlateMaxSpeedCm = 300;
		public Int32 CavalryStartDurationMs = 1000;
		public Int32 CavalryMaxDurationMs = 1000;
		public Int32 CavalryEndDurationMs = 1000;
		public Int32 CavalryMaxSpeedCm = 300;

		/// <summary>
		/// Returns "x" for null. Otherwise it writes "v," and then every field in declaration
		/// order, each followed by a comma.
		/// </summary>
		public static String Serialize(BattleSimulationChargeSetup o)
		{
			if (o == null) return "x";

			String v = "v,";
			v += o.UnitChargeDelay1Ms + Comma;
			v += o.UnitChargeDelay2Ms + Comma;
			v += o.ChargeKillChanceDecreasePercent + Comma;
			v += o.OverChargeFactorPercent + Comma;
			v += o.InfantryStrikeTimeMs + Comma;
			v += o.CavalryStrikeTimeMs + Comma;
			v += o.ClothStartDurationMs + Comma;
			v += o.ClothMaxDurationMs + Comma;
			v += o.ClothEndDurationMs + Comma;
			v += o.ClothMaxSpeedCm + Comma;
			v += o.SoftLeatherStartDurationMs + Comma;
			v += o.SoftLeatherMaxDurationMs + Comma;
			v += o.SoftLeatherEndDurationMs + Comma;
			v += o.SoftLeatherMaxSpeedCm + Comma;
			v += o.HardLeatherStartDurationMs + Comma;
			v += o.HardLeatherMaxDurationMs + Comma;
			v += o.HardLeatherEndDurationMs + Comma;
			v += o.HardLeatherMaxSpeedCm + Comma;
			v += o.ChainMailStartDurationMs + Comma;
			v += o.ChainMailMaxDurationMs + Comma;
			v += o.ChainMailEndDurationMs + Comma;
			v += o.ChainMailMaxSpeedCm + Comma;
			v += o.ScaleArmourStartDurationMs + Comma;
			v += o.ScaleArmourMaxDurationMs + Comma;
			v += o.ScaleArmourEndDurationMs + Comma;
			v += o.ScaleArmourMaxSpeedCm + Comma;
			v += o.SemiPlateStartDurationMs + Comma;
			v += o.SemiPlateMaxDurationMs + Comma;
			v += o.SemiPlateEndDurationMs + Comma;
			v += o.SemiPlateMaxSpeedCm + Comma;
			v += o.CavalryStartDurationMs + Comma;
			v += o.CavalryMaxDurationMs + Comma;
			v += o.CavalryEndDurationMs + Comma;
			v += o.CavalryMaxSpeedCm + Comma;

			// Removes the final trailing comma so a split gives exactly 35 words.
			return v.Substring(0, v.Length - 1);
		}
		/// <summary>
		/// Trims, splits on commas and parses from index 0. A malformed integer or too few words
		/// makes it throw.
		/// </summary>
		public static BattleSimulationChargeSetup Deserialize(String s)
		{
			String[] parts = s.Trim().Split(',');
			Int32 i = 0;
			return Deserialize(parts, ref i);
		}
		/// <summary>
		/// Consumes 35 words for a setup, or 1 for the "x" null marker. It leaves i at the next
		/// unread word so a caller can keep parsing a shared array.
		/// </summary>
		public static BattleSimulationChargeSetup Deserialize(String[] words, ref Int32 i)
		{
			// Any first word other than "x" is skipped as the marker without being checked.
			if (words[i++] == "x") return null;

			BattleSimulationChargeSetup o = new BattleSimulationChargeSetup();
			o.UnitChargeDelay1Ms = Int32.Parse(words[i++]);
			o.UnitChargeDelay2Ms = Int32.Parse(words[i++]);
			o.ChargeKillChanceDecreasePercent = Int32.Parse(words[i++]);
			o.OverChargeFactorPercent = Int32.Parse(words[i++]);
			o.InfantryStrikeTimeMs = Int32.Parse(words[i++]);
			o.CavalryStrikeTimeMs = Int32.Parse(words[i++]);
			o.ClothStartDurationMs = Int32.Parse(words[i++]);
			o.ClothMaxDurationMs = Int32.Parse(words[i++]);
			o.ClothEndDurationMs = Int32.Parse(words[i++]);
			o.ClothMaxSpeedCm = Int32.Parse(words[i++]);
			o.SoftLeatherStartDurationMs = Int32.Parse(words[i++]);
			o.SoftLeatherMaxDurationMs = Int32.Parse(words[i++]);
			o.SoftLeatherEndDurationMs = Int32.Parse(words[i++]);
			o.SoftLeatherMaxSpeedCm = Int32.Parse(words[i++]);
			o.HardLeatherStartDurationMs = Int32.Parse(words[i++]);
			o.HardLeatherMaxDurationMs = Int32.Parse(words[i++]);
			o.HardLeatherEndDurationMs = Int32.Parse(words[i++]);
			o.HardLeatherMaxSpeedCm = Int32.Parse(words[i++]);
			o.ChainMailStartDurationMs = Int32.Parse(words[i++]);
			o.ChainMailMaxDurationMs = Int32.Parse(words[i++]);
			o.ChainMailEndDurationMs = Int32.Parse(words[i++]);
			o.ChainMailMaxSpeedCm = Int32.Parse(words[i++]);
			o.ScaleArmourStartDurationMs = Int32.Parse(words[i++]);
			o.ScaleArmourMaxDurationMs = Int32.Parse(words[i++]);
			o.ScaleArmourEndDurationMs = Int32.Parse(words[i++]);
			o.ScaleArmourMaxSpeedCm = Int32.Parse(words[i++]);
			o.SemiPlateStartDurationMs = Int32.Parse(words[i++]);
			o.SemiPlateMaxDurationMs = Int32.Parse(words[i++]);
			o.SemiPlateEndDurationMs = Int32.Parse(words[i++]);
			o.SemiPlateMaxSpeedCm = Int32.Parse(words[i++]);
			o.CavalryStartDurationMs = Int32.Parse(words[i++]);
			o.CavalryMaxDurationMs = Int32.Parse(words[i++]);
			o.CavalryEndDurationMs = Int32.Parse(words[i++]);
			o.CavalryMaxSpeedCm = Int32.Parse(words[i++]);
			return o;
		}

		/// <summary>
		/// The cast comes before the division, so the division uses Fixed32 and not truncating
		/// Int32 division.
		/// </summary>
		public Fixed32 OverChargeFactor { get { return (Fixed32)OverChargeFactorPercent / Fixed32.OneHundred; } }
		public Fixed32 ChargeKillChanceDecrease { get { return (Fixed32)ChargeKillChanceDecreasePercent / Fixed32.OneHundred; } }

		/// <summary>
		/// Picks the cavalry or infantry strike time and converts it from milliseconds; the
		/// defaults give 0.2 and 0.53.
		/// </summary>
		public Fixed32 GetStrikeTime(Boolean isCavalry)
		{
			Fixed32 ms = (Fixed32)(isCavalry ? CavalryStrikeTimeMs : InfantryStrikeTimeMs);
			return ms / Fixed32.OneThousand;
		}
		/// <summary>
		/// Index 0, and any index other than 1 or 2, gives zero. Index 2 with the defaults gives 2.
		/// </summary>
		public Fixed32 GetUnitChargeDelay(Int32 delayIndex)
		{
			switch (delayIndex) {
				case 0:
					return Fixed32.Zero;
				case 1:
					return (Fixed32)UnitChargeDelay1Ms / Fixed32.OneThousand;
				case 2:
					return (Fixed32)UnitChargeDelay2Ms / Fixed32.OneThousand;
			}

			return Fixed32.Zero;
		}
		/// <summary>
		/// Start and End return the largest Fixed32 value rather than a configured time. Of the
		/// three middle phases, Faster reads the Start duration fields, Optimal reads Max and
		/// Slower reads End. An unlisted phase gives zero.
		/// </summary>
		public Fixed32 GetDuration(UnitModel unit, UnitModel.ChargePhase chargePhase)
		{
			switch (chargePhase) {
				case UnitModel.ChargePhase.Start:
					return Fixed32.MaxValue;
				case UnitModel.ChargePhase.Faster:
					return (Fixed32)GetFasterDurationMs(unit) / Fixed32.OneThousand;
				case UnitModel.ChargePhase.Optimal:
					return (Fixed32)GetOptimalDurationMs(unit) / Fixed32.OneThousand;
				case UnitModel.ChargePhase.Slower:
					return (Fixed32)GetSlowerDurationMs(unit) / Fixed32.OneThousand;
				case UnitModel.ChargePhase.End:
					return Fixed32.MaxValue;
			}

			return Fixed32.Zero;
		}
		/// <summary>
		/// Cavalry is checked before armour, so a cavalry unit uses CavalryMaxSpeedCm whatever its
		/// Armour. The centimetre value is divided by one hundred, so the default 300 gives 3. An
		/// armour type not listed yields zero.
		/// </summary>
		public Fixed32 OptimalSpeed(UnitModel unit)
		{
			if (unit.IsCavalry) {
				return (Fixed32)CavalryMaxSpeedCm / Fixed32.OneHundred;
			}
			switch (unit.Armour) {
				case ArmourType.Cloth:
					return (Fixed32)ClothMaxSpeedCm / Fixed32.OneHundred;
				case ArmourType.SoftLeather:
					return (Fixed32)SoftLeatherMaxSpeedCm / Fixed32.OneHundred;
				case ArmourType.HardLeather:
					return (Fixed32)HardLeatherMaxSpeedCm / Fixed32.OneHundred;
				case ArmourType.ChainMail:
					return (Fixed32)ChainMailMaxSpeedCm / Fixed32.OneHundred;
				case ArmourType.ScaleArmour:
					return (Fixed32)ScaleArmourMaxSpeedCm / Fixed32.OneHundred;
				case ArmourType.SemiPlate:
					return (Fixed32)SemiPlateMaxSpeedCm / Fixed32.OneHundred;
			}

			return Fixed32.Zero;
		}

		/// <summary>
		/// Serves the Faster phase. Like the other two helpers, it returns raw milliseconds and
		/// gives 0 for an unlisted armour type, which GetDuration turns into a zero duration.
		/// </summary>
		private Int32 GetFasterDurationMs(UnitModel unit)
		{
			if (unit.IsCavalry) {
				return CavalryStartDurationMs;
			}
			switch (unit.Armour) {
				case ArmourType.Cloth:
					return ClothStartDurationMs;
				case ArmourType.SoftLeather:
					return SoftLeatherStartDurationMs;
				case ArmourType.HardLeather:
					return HardLeatherStartDurationMs;
				case ArmourType.ChainMail:
					return ChainMailStartDurationMs;
				case ArmourType.ScaleArmour:
					return ScaleArmourStartDurationMs;
				case ArmourType.SemiPlate:
					return SemiPlateStartDurationMs;
			}

			return 0;
		}
		/// <summary>
		/// Serves the Optimal phase by reading the Max duration fields, with cavalry checked first.
		/// </summary>
		private Int32 GetOptimalDurationMs(UnitModel unit)
		{
			if (unit.IsCavalry) {
				return CavalryMaxDurationMs;
			}
			switch (unit.Armour) {
				case ArmourType.Cloth:
					return ClothMaxDurationMs;
				case ArmourType.SoftLeather:
					return SoftLeatherMaxDurationMs;
				case ArmourType.HardLeather:
					return HardLeatherMaxDurationMs;
				case ArmourType.ChainMail:
					return ChainMailMaxDurationMs;
				case ArmourType.ScaleArmour:
					return ScaleArmourMaxDurationMs;
				case ArmourType.SemiPlate:
					return SemiPlateMaxDurationMs;
			}

			return 0;
		}
		/// <summary>
		/// Serves the Slower phase by reading the End duration fields, with cavalry checked first.
		/// </summary>
		private Int32 GetSlowerDurationMs(UnitModel unit)
		{
			if (unit.IsCavalry) {
				return CavalryEndDurationMs;
			}
			switch (unit.Armour) {
				case ArmourType.Cloth:
					return ClothEndDurationMs;
				case ArmourType.SoftLeather:
					return SoftLeatherEndDurationMs;
				case ArmourType.HardLeather:
					return HardLeatherEndDurationMs;
				case ArmourType.ChainMail:
					return ChainMailEndDurationMs;
				case ArmourType.ScaleArmour:
					return ScaleArmourEndDurationMs;
				case ArmourType.SemiPlate:
					return SemiPlateEndDurationMs;
			}

			return 0;
		}
	}
}
