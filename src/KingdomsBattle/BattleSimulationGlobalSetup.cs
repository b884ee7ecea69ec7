/*
 * Holds the integer tuning values of a battle simulation and turns them into one comma-separated
 * line and back. Serialize writes a marker word and then every setting in a fixed order.
 * Deserialize reads that same order back, either from a whole string or from a shared word array
 * with a running index, so a setup can sit inside a longer line. The read-only properties convert
 * the stored integers (fields suffixed Cm, Msec or Percent) into Fixed32 or double quantities on
 * every read. Nothing is cached, so a changed field shows up at the next property access.
 */
using System;

namespace KingdomsBattle
{
    [Serializable]
    public class BattleSimulationGlobalSetup
    {
        /// <summary>
        /// Separator written by Serialize; Deserialize splits on the literal ',' instead of this
        /// constant, so the two must be changed together.
        /// </summary>
        private const string Comma = ",";

        /// <summary>
        /// Tick length in milliseconds; TimestepsPerSecond divides by it, so it must stay non-zero.
        /// </summary>
        public int TimestepMsec = 20;
        public int FastVictoryTime = 180;
        public int BattlefieldLength = 110;
        public int BattlefieldWidth = 50;

        /// <summary>
        /// The underscore-named string fields carry no setting; Serialize and Deserialize skip
        /// them, so they add no words to the line.
        /// </summary>
        public string __________ = string.Empty;

        public int ArmyDistance = 60;
        public int ArmyMarchSpeedCm = 80;
        public int ArmyIdleTime = 3;
        public int ArmyFrontlineMarchDistance = 20;
        public int ArmyOtherlineMarchDistance = 25;

        public string ___________ = string.Empty;

        public int UnitDistanceX = 8;
        public int UnitDistanceY = 8;
        public int UnitSizeX = 5;
        public int UnitSizeY = 5;
        public int UnitChangeSlotMoveSpeed = 4;
        public int UnitMoveAccelerationCm = 100;
        public int UnitChargeSpeedCm = 160;
        public int UnitChargeMinDistanceCm = 300;

        public string ____________ = string.Empty;

        /// <summary>
        /// Seven radius settings, one per situation named by the suffix, each with its own Fixed32
        /// property below and its own position in the serialized line.
        /// </summary>
        public int SoldierRadiusCm = 40;
		public int SoldierRadiusSlotChangeCm = 40;
		public int SoldierRadiusRegroupCm = 40;
		public int SoldierRadiusChargeCm = 40;
		public int SoldierRadiusMeleeCm = 40;
		public int SoldierRadiusSpeedCm = 40;
		public int SoldierRadiusSpeedDyingCm = 40;
        public int SoldierRotationSpeed = 120;
        public int SoldierMoveAccelerationCm = 100;
        public int SoldierJogSpeedCm = 120;
        public int SoldierRunSpeedCm = 150;
        public int SoldierMeleeFightDistanceCm = 180;
        public int SoldierMeleeMaxEnemyCountVsInfantry = 4;
        public int SoldierMeleeMoveRotationSpeed = 180;
        public int SoldierMeleeFightRotationSpeed = 90;
        public int SoldierMeleeKillChanceRollTimeMsec = 2000;
        public int SoldierActionShortenTimeMsec = 300;
        public int SoldierActionSpeedVariationPercent = 5;
        public int SoldierFightenedFleeCheckDelayTime = 5;
        public int SoldierMeleeMaxEnemyCountVsCavalry = 3;
        public int SoldierDeadKeepChancePercent = 20;

		public string _____________ = string.Empty;

        public int CavalryMoveAccelerationCm = 100;
        public int CavalryRotationSpeed = 180;
        public int CavalryMeleeFightDistanceCm = 150;
        public int CavalryMeleeMoveRotationSpeed = 180;
        public int CavalryMeleeSlot1Angle = 45;
        public int CavalryMeleeSlot2Angle = 120;

        public string ______________ = string.Empty;

        public int TimeToTired = 300;
		public int TiredPowersTimesSlow = 3;


        /// <summary>
        /// Builds "v," followed by every setting with a comma after each, then cuts the final
        /// comma; a null setup becomes the single word "x". With all defaults the line starts
        /// "v,20,180,110,50,60," and holds 47 words: the marker plus 46 settings.
        /// </summary>
        public static string Serialize(BattleSimulationGlobalSetup o)
        {
            if (o == null)
            {
                return "x";
            }

            string line = "v" + Comma;

            line += o.TimestepMsec + Comma;
            line += o.FastVictoryTime + Comma;
            line += o.BattlefieldLength + Comma;
            line += o.BattlefieldWidth + Comma;

            line += o.ArmyDistance + Comma;
            line += o.ArmyMarchSpeedCm + Comma;
            line += o.ArmyIdleTime + Comma;
            line += o.ArmyFrontlineMarchDistance + Comma;
            line += o.ArmyOtherlineMarchDistance + Comma;

            line += o.UnitDistanceX + Comma;
            line += o.UnitDistanceY + Comma;
            line += o.UnitSizeX + Comma;
            line += o.UnitSizeY + Comma;
            line += o.UnitChangeSlotMoveSpeed + Comma;
            line += o.UnitMoveAccelerationCm + Comma;
            line += o.UnitChargeSpeedCm + Comma;
            line += o.UnitChargeMinDistanceCm + Comma;

            line += o.SoldierRadiusCm + Comma;
			line += o.SoldierRadiusSlotChangeCm + Comma;
			line += o.SoldierRadiusRegroupCm + Comma;
			line += o.SoldierRadiusChargeCm + Comma;
			line += o.SoldierRadiusMeleeCm + Comma;
			line += o.SoldierRadiusSpeedCm + Comma;
			line += o.SoldierRadiusSpeedDyingCm + Comma;
            line += o.SoldierRotationSpeed + Comma;
            line += o.SoldierMoveAccelerationCm + Comma;
            line += o.SoldierJogSpeedCm + Comma;
            line += o.SoldierRunSpeedCm + Comma;
            line += o.SoldierMeleeFightDistanceCm + Comma;
            line += o.SoldierMeleeMaxEnemyCountVsInfantry + Comma;
            line += o.SoldierMeleeMoveRotationSpeed + Comma;
            line += o.SoldierMeleeFightRotationSpeed + Comma;
            line += o.SoldierMeleeKillChanceRollTimeMsec + Comma;
            line += o.SoldierActionShortenTimeMsec + Comma;
            line += o.SoldierActionSpeedVariationPercent + Comma;
            line += o.SoldierFightenedFleeCheckDelayTime + Comma;
            line += o.SoldierMeleeMaxEnemyCountVsCavalry + Comma;
            line += o.SoldierDeadKeepChancePercent + Comma;

            line += o.CavalryMoveAccelerationCm + Comma;
            line += o.CavalryRotationSpeed + Comma;
            line += o.CavalryMeleeFightDistanceCm + Comma;
            line += o.CavalryMeleeMoveRotationSpeed + Comma;
            line += o.CavalryMeleeSlot1Angle + Comma;
            line += o.CavalryMeleeSlot2Angle + Comma;
            // TimeToTired and TiredPowersTimesSlow close the line; a setting appended after them
            // here must also be read after them in Deserialize.
            line += o.TimeToTired + Comma;
            line += o.TiredPowersTimesSlow + Comma;

            // Drops the trailing comma left by the last field, so splitting on ',' yields no empty
            // final word.
            return line.Substring(0, line.Length - 1);
        }



        /// <summary>
        /// Trims surrounding whitespace, splits the whole line and reads from index 0; the string
        /// "x" returns null. Too few words throws IndexOutOfRangeException, and a non-numeric word
        /// makes int.Parse throw FormatException.
        /// </summary>
        public static BattleSimulationGlobalSetup Deserialize (string s)
        {
            string [] words = s.Trim().Split(',');
            int i = 0;
            return Deserialize(words, ref i);
        }


        /// <summary>
        /// Reads one setup starting at words[i] and leaves i just past it: 47 words later for a
        /// setup, one word later for "x". A caller can therefore parse several objects from one
        /// split array in turn. The field order must match Serialize exactly; inserting a setting
        /// in only one of them shifts every later value into the wrong field.
        /// </summary>
        public static BattleSimulationGlobalSetup Deserialize(string [] words, ref int i)
        {
            // Consumes the marker word; anything other than "x" is passed over without inspection,
            // and a fresh default setup is then overwritten field by field.
            if (words[i++] == "x")  return null;

            var o = new BattleSimulationGlobalSetup();

            o.TimestepMsec = int.Parse(words[i++]);
            o.FastVictoryTime = int.Parse(words[i++]);
            o.BattlefieldLength = int.Parse(words[i++]);
            o.BattlefieldWidth = int.Parse(words[i++]);

            o.ArmyDistance = int.Parse(words[i++]);
            o.ArmyMarchSpeedCm = int.Parse(words[i++]);
            o.ArmyIdleTime = int.Parse(words[i++]);
            o.ArmyFrontlineMarchDistance = int.Parse(words[i++]);
            o.ArmyOtherlineMarchDistance = int.Parse(words[i++]);

            o.UnitDistanceX = int.Parse(words[i++]);
            o.UnitDistanceY = int.Parse(words[i++]);
            o.UnitSizeX = int.Parse(words[i++]);
            o.UnitSizeY = int.Parse(words[i++]);
            o.UnitChangeSlotMoveSpeed = int.Parse(words[i++]);
            o.UnitMoveAccelerationCm = int.Parse(words[i++]);
            o.UnitChargeSpeedCm = int.Parse(words[i++]);
            o.UnitChargeMinDistanceCm = int.Parse(words[i++]);

            o.SoldierRadiusCm = int.Parse(words[i++]);
			o.SoldierRadiusSlotChangeCm = int.Parse(words[i++]);
			o.SoldierRadiusRegroupCm = int.Parse(words[i++]);
			o.SoldierRadiusChargeCm = int.Parse(words[i++]);
			o.SoldierRadiusMeleeCm = int.Parse(words[i++]);
			o.SoldierRadiusSpeedCm = int.Parse(words[i++]);
			o.SoldierRadiusSpeedDyingCm = int.Parse(words[i++]);
            o.SoldierRotationSpeed = int.Parse(words[i++]);
            o.SoldierMoveAccelerationCm = int.Parse(words[i++]);
            o.SoldierJogSpeedCm = int.Parse(words[i++]);
            o.SoldierRunSpeedCm = int.Parse(words[i++]);
            o.SoldierMeleeFightDistanceCm = int.Parse(words[i++]);
            o.SoldierMeleeMaxEnemyCountVsInfantry = int.Parse(words[i++]);
            o.SoldierMeleeMoveRotationSpeed = int.Parse(words[i++]);
            o.SoldierMeleeFightRotationSpeed = int.Parse(words[i++]);
            o.SoldierMeleeKillChanceRollTimeMsec = int.Parse(words[i++]);
            o.SoldierActionShortenTimeMsec = int.Parse(words[i++]);
            o.SoldierActionSpeedVariationPercent = int.Parse(words[i++]);
            o.SoldierFightenedFleeCheckDelayTime = int.Parse(words[i++]);
            o.SoldierMeleeMaxEnemyCountVsCavalry = int.Parse(words[i++]);
            o.SoldierDeadKeepChancePercent = int.Parse(words[i++]);

            o.CavalryMoveAccelerationCm = int.Parse(words[i++]);
            o.CavalryRotationSpeed = int.Parse(words[i++]);
            o.CavalryMeleeFightDistanceCm = int.Parse(words[i++]);
            o.CavalryMeleeMoveRotationSpeed = int.Parse(words[i++]);
            o.CavalryMeleeSlot1Angle = int.Parse(words[i++]);
            o.CavalryMeleeSlot2Angle = int.Parse(words[i++]);
            o.TimeToTired = int.Parse(words[i++]);
            o.TiredPowersTimesSlow = int.Parse(words[i++]);

            return o;
        }




        /// <summary>
        /// Tick length in seconds as a double: the default 20 gives 0.02.
        /// </summary>
        public double TimestepAsDouble { get { return TimestepMsec / 1000.0; } }
        /// <summary>
        /// Same tick length as a Fixed32, computed with Fixed32 division instead of going through
        /// the double.
        /// </summary>
        public Fixed32 TimestepAsFixed32 { get { return (Fixed32)TimestepMsec / Fixed32.OneThousand; } }

        /// <summary>
        /// Integer division truncates: 20 gives 50, but 30 gives 33, whose ticks total 990 ms; 0
        /// throws DivideByZeroException, and any value above 1000 gives 0.
        /// </summary>
        public int TimestepsPerSecond { get { return 1000 / TimestepMsec; } }

        /// <summary>
        /// Each Cm setting is cast to Fixed32 and divided by Fixed32.OneHundred on every read.
        /// </summary>
        public Fixed32 ArmyMarchSpeed { get { return (Fixed32)ArmyMarchSpeedCm / Fixed32.OneHundred; } }
        public Fixed32 UnitMoveAcceleration { get { return (Fixed32)UnitMoveAccelerationCm / Fixed32.OneHundred; } }
        public Fixed32 UnitChargeSpeed { get { return (Fixed32)UnitChargeSpeedCm / Fixed32.OneHundred; } }
        public Fixed32 UnitChargeMinDistance { get { return (Fixed32)UnitChargeMinDistanceCm / Fixed32.OneHundred; } }

        /// <summary>
        /// Chooses the cavalry or the soldier acceleration field first, then applies the same
        /// division by Fixed32.OneHundred.
        /// </summary>
        public Fixed32 MoveAcceleration (bool isCavalry) { return (Fixed32) (isCavalry ? CavalryMoveAccelerationCm : SoldierMoveAccelerationCm) / Fixed32.OneHundred; }
        public Fixed32 SoldierRadius { get { return (Fixed32)SoldierRadiusCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierRadiusSlotChange { get { return (Fixed32)SoldierRadiusSlotChangeCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierRadiusRegroup { get { return (Fixed32)SoldierRadiusRegroupCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierRadiusCharge { get { return (Fixed32)SoldierRadiusChargeCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierRadiusMelee { get { return (Fixed32)SoldierRadiusMeleeCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierRadiusSpeed { get { return (Fixed32)SoldierRadiusSpeedCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierRadiusSpeedDying { get { return (Fixed32)SoldierRadiusSpeedDyingCm / Fixed32.OneHundred; } }

        public Fixed32 SoldierRunSpeed { get { return (Fixed32)SoldierRunSpeedCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierJogSpeed { get { return (Fixed32)SoldierJogSpeedCm / Fixed32.OneHundred; } }
        public Fixed32 SoldierMeleeFightDistance { get { return (Fixed32)SoldierMeleeFightDistanceCm / Fixed32.OneHundred; } }
        public Fixed32 CavalryMeleeFightDistance { get { return (Fixed32)CavalryMeleeFightDistanceCm / Fixed32.OneHundred; } }


        /// <summary>
        /// Millisecond settings are divided by Fixed32.OneThousand, the same scaling as
        /// TimestepAsFixed32, so these durations share the tick's unit.
        /// </summary>
        public Fixed32 SoldierMeleeKillChanceRollTime { get { return (Fixed32)SoldierMeleeKillChanceRollTimeMsec / Fixed32.OneThousand; } }
        public Fixed32 SoldierActionShortenTime { get { return (Fixed32)SoldierActionShortenTimeMsec / Fixed32.OneThousand; } }
        /// <summary>
        /// Percent settings are divided by Fixed32.OneHundred, turning a percent into a fraction of
        /// one.
        /// </summary>
        public Fixed32 SoldierActionSpeedVariation { get { return (Fixed32)SoldierActionSpeedVariationPercent / Fixed32.OneHundred; } }
        public Fixed32 DeadSoldierKeepChance { get { return (Fixed32)SoldierDeadKeepChancePercent / Fixed32.OneHundred; } }
    }
}
