/*
 * Holds the ranged-combat tuning and converts it to and from one comma-separated line. Serialize
 * writes a leading "v" token, the twelve scalar fields in declaration order, the RangeTypes length
 * (or -1 for null) and each nested RangeTypeSetup inline with its own "v" prefix. Deserialize
 * reads the same tokens back in the same order through a shared index. The accessors convert the
 * stored centimetres and milliseconds to Fixed32 metres and seconds for the simulation.
 */
using System;

namespace KingdomsBattle
{
	/// <summary>
	/// Ranged tuning: projectile speeds (m/s), artillery spread and kill radii (cm), the scout
	/// circle (cm), and per range weapon its reach (m) and volley and fire delays (ms).
	/// </summary>
	[Serializable]
	public class BattleSimulationRangeSetup
	{
		/// <summary>
		/// Separator used by both Serialize methods; it must stay the character Deserialize splits
		/// on, since nested setups share the one token array.
		/// </summary>
		private const String Comma = ",";

		public Int32 ArrowSpeed = 30;
		public Int32 FlamingArrowSpeed = 25;
		public Int32 JavelinSpeed = 20;
		public Int32 CrossbowBoltSpeed = 40;
		public Int32 BallistaBoltSpeed = 40;
		public Int32 TrebuchetRockSpeed = 25;
		public Int32 MangonelJarSpeed = 25;

		/// <summary>
		/// Stored in centimetres so they serialize as integers; the Fixed32 members below divide by
		/// 100.
		/// </summary>
		public Int32 BallistaArrowKillRadiusCm = 100;
		public Int32 BallistaMinProjectileDistanceCm = 150;
		public Int32 MangonelMinProjectileDistanceCm = 0;
		public Int32 TrebuchetMinProjectileDistanceCm = 0;
		public Int32 ScoutRadiusCm = 1000;

		/// <summary>
		/// Indexed by RangeWeaponType; the None entry is never fired.
		/// </summary>
		public RangeTypeSetup[] RangeTypes =
		{
			new RangeTypeSetup { Range = 0 },
			new RangeTypeSetup { Range = 50, VolleyDelayMinMs = 4000, VolleyDelayMaxMs = 6000, FireRandomDelayMs = 500, FlurrySkillFireDelayMs = 300 },
			new RangeTypeSetup { Range = 40, VolleyDelayMinMs = 3500, VolleyDelayMaxMs = 5000, FireRandomDelayMs = 500, FlurrySkillFireDelayMs = 300 },
			new RangeTypeSetup { Range = 35, VolleyDelayMinMs = 5000, VolleyDelayMaxMs = 7000, FireRandomDelayMs = 300, FlurrySkillFireDelayMs = 500 },
			new RangeTypeSetup { Range = 20, VolleyDelayMinMs = 3000, VolleyDelayMaxMs = 4000, FireRandomDelayMs = 400, FlurrySkillFireDelayMs = 300 },
			new RangeTypeSetup { Range = 80, VolleyDelayMinMs = 6000, VolleyDelayMaxMs = 8000, FireRandomDelayMs = 200, FlurrySkillFireDelayMs = 500 },
		};

		/// <summary>
		/// Null becomes the single token "x". With the default array the line has 50 tokens: "v",
		/// twelve scalars, the length 6, and six nested setups of six tokens each.
		/// </summary>
		public static String Serialize(BattleSimulationRangeSetup o)
		{
			if (o == null) return "x";

			String v = "v,";
			v += o.ArrowSpeed + Comma;
			v += o.FlamingArrowSpeed + Comma;
			v += o.JavelinSpeed + Comma;
			v += o.CrossbowBoltSpeed + Comma;
			v += o.BallistaBoltSpeed + Comma;
			v += o.TrebuchetRockSpeed + Comma;
			v += o.MangonelJarSpeed + Comma;
			v += o.BallistaArrowKillRadiusCm + Comma;
			v += o.BallistaMinProjectileDistanceCm + Comma;
			v += o.MangonelMinProjectileDistanceCm + Comma;
			v += o.TrebuchetMinProjectileDistanceCm + Comma;
			v += o.ScoutRadiusCm + Comma;
			// -1 marks a null array, distinct from 0 for an empty one; Deserialize turns any
			// negative length back into null.
			if (o.RangeTypes == null)
			{
				v += "-1" + Comma;
			}
			else
			{
				v += o.RangeTypes.Length + Comma;
				foreach (RangeTypeSetup item in o.RangeTypes)
					v += RangeTypeSetup.Serialize(item) + Comma;
			}

			// Each value is followed by a comma, so the last one is dropped to end the line on the
			// final value.
			return v.Substring(0, v.Length - 1);
		}

		public static BattleSimulationRangeSetup Deserialize(String s)
		{
			String[] parts = s.Trim().Split(',');
			Int32 i = 0;
			return Deserialize(parts, ref i);
		}

		/// <summary>
		/// Advances i past the whole setup, so a caller can continue reading after it from the
		/// same token array.
		/// </summary>
		public static BattleSimulationRangeSetup Deserialize(String[] words, ref Int32 i)
		{
			// Only "x" is checked here; any other first token is taken as the version marker and
			// skipped.
			if (words[i++] == "x") return null;

			BattleSimulationRangeSetup o = new BattleSimulationRangeSetup();
			o.ArrowSpeed = Int32.Parse(words[i++]);
			o.FlamingArrowSpeed = Int32.Parse(words[i++]);
			o.JavelinSpeed = Int32.Parse(words[i++]);
			o.CrossbowBoltSpeed = Int32.Parse(words[i++]);
			o.BallistaBoltSpeed = Int32.Parse(words[i++]);
			o.TrebuchetRockSpeed = Int32.Parse(words[i++]);
			o.MangonelJarSpeed = Int32.Parse(words[i++]);
			o.BallistaArrowKillRadiusCm = Int32.Parse(words[i++]);
			o.BallistaMinProjectileDistanceCm = Int32.Parse(words[i++]);
			o.MangonelMinProjectileDistanceCm = Int32.Parse(words[i++]);
			o.TrebuchetMinProjectileDistanceCm = Int32.Parse(words[i++]);
			o.ScoutRadiusCm = Int32.Parse(words[i++]);
			// A negative length leaves RangeTypes null and the loop does not run, so no further
			// tokens are read for it.
			Int32 length = Int32.Parse(words[i++]);
			o.RangeTypes = length >= 0 ? new RangeTypeSetup[length] : null;
			// Each nested setup advances i by six tokens, or by one when it is "x".
			for (Int32 j = 0; j < length; j++)
				o.RangeTypes[j] = RangeTypeSetup.Deserialize(words, ref i);
			return o;
		}

		/// <summary>
		/// Centimetres to metres: the default 100 cm gives 1 m, and ScoutRadiusCm 1000 gives 10 m.
		/// </summary>
		public Fixed32 BallistaArrowKillRadius { get { return (Fixed32)BallistaArrowKillRadiusCm / Fixed32.OneHundred; } }
		public Fixed32 ScoutRadius { get { return (Fixed32)ScoutRadiusCm / Fixed32.OneHundred; } }

		/// <summary>
		/// Metres per second; ProjectileType.None and Count give 0.
		/// </summary>
		public Int32 GetProjectileSpeed(ProjectileType type)
		{
			switch (type)
			{
				case ProjectileType.Arrow: return ArrowSpeed;
				case ProjectileType.FlamingArrow: return FlamingArrowSpeed;
				case ProjectileType.Javelin: return JavelinSpeed;
				case ProjectileType.CrossbowBolt: return CrossbowBoltSpeed;
				case ProjectileType.BallistaBolt: return BallistaBoltSpeed;
				case ProjectileType.TrebuchetRock: return TrebuchetRockSpeed;
				case ProjectileType.MangonelJar: return MangonelJarSpeed;
			}
			return 0;
		}

		/// <summary>
		/// The closest two projectiles of one artillery shot may land, in metres. Other unit types
		/// give 0.
		/// </summary>
		public Fixed32 MinProjectileDistance(UnitType artilleryType)
		{
			switch (artilleryType)
			{
				// Divided by 100 as Fixed32, so the default Ballista 150 cm gives 1.5 m while
				// Mangonel and Trebuchet give 0.
				case UnitType.Ballista: return (Fixed32)BallistaMinProjectileDistanceCm / Fixed32.OneHundred;
				case UnitType.Mangonel: return (Fixed32)MangonelMinProjectileDistanceCm / Fixed32.OneHundred;
				case UnitType.Trebuchet: return (Fixed32)TrebuchetMinProjectileDistanceCm / Fixed32.OneHundred;
			}
			return Fixed32.Zero;
		}

		public RangeTypeSetup GetRangeSettings(RangeWeaponType weapon)
		{
			// Requires RangeTypes to be non-null with an entry at the weapon's enum value; each
			// getter below goes through here.
			return RangeTypes[(int)weapon];
		}

		/// <summary>
		/// Metres.
		/// </summary>
		public Int32 GetWeaponRange(RangeWeaponType weapon)
		{
			return GetRangeSettings(weapon).Range;
		}

		public Fixed32 GetFireRandomDelay(RangeWeaponType weapon)
		{
			// Milliseconds to seconds: a FireRandomDelayMs of 500 gives 0.5.
			return (Fixed32)GetRangeSettings(weapon).FireRandomDelayMs / Fixed32.OneThousand;
		}

		public Fixed32 GetFlurrySkillFireDelay(RangeWeaponType weapon)
		{
			return (Fixed32)GetRangeSettings(weapon).FlurrySkillFireDelayMs / Fixed32.OneThousand;
		}

		/// <summary>
		/// One range weapon's reach and timing. A volley waits a random time between the two
		/// volley delays; each soldier then fires after up to the fire random delay; the Flurry
		/// skill refires after its own delay.
		/// </summary>
		[Serializable]
		public class RangeTypeSetup
		{
			public Int32 Range;
			public Int32 VolleyDelayMinMs;
			public Int32 VolleyDelayMaxMs;
			public Int32 FireRandomDelayMs;
			public Int32 FlurrySkillFireDelayMs;

			/// <summary>
			/// With the second default entry, 4000 and 6000 ms give 4 and 6 seconds.
			/// </summary>
			public Fixed32 VolleyDelayMin { get { return (Fixed32)VolleyDelayMinMs / Fixed32.OneThousand; } }
			public Fixed32 VolleyDelayMax { get { return (Fixed32)VolleyDelayMaxMs / Fixed32.OneThousand; } }

			/// <summary>
			/// A setup with Range 50, delays 4000 and 6000, fire 500 and flurry 300 gives
			/// "v,50,4000,6000,500,300".
			/// </summary>
			public static String Serialize(RangeTypeSetup o)
			{
				if (o == null) return "x";

				String v = "v,";
				v += o.Range + Comma;
				v += o.VolleyDelayMinMs + Comma;
				v += o.VolleyDelayMaxMs + Comma;
				v += o.FireRandomDelayMs + Comma;
				v += o.FlurrySkillFireDelayMs + Comma;
				return v.Substring(0, v.Length - 1);
			}

			public static RangeTypeSetup Deserialize(String[] words, ref Int32 i)
			{
				// Fields are read in the order Serialize wrote them; reordering either side shifts
				// every later token, including those of the outer setup.
				if (words[i++] == "x") return null;

				RangeTypeSetup o = new RangeTypeSetup();
				o.Range = Int32.Parse(words[i++]);
				o.VolleyDelayMinMs = Int32.Parse(words[i++]);
				o.VolleyDelayMaxMs = Int32.Parse(words[i++]);
				o.FireRandomDelayMs = Int32.Parse(words[i++]);
				o.FlurrySkillFireDelayMs = Int32.Parse(words[i++]);
				return o;
			}
		}
	}
}
