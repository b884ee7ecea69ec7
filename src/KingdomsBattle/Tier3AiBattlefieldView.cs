/*
 * Snapshots the own 3x3 army and the enemy's front column into value structs, then looks for slot
 * swaps that lower the combined score of the two slots involved. AddPossibleSwapTargets keeps the
 * two highest-scoring movable units and tries each legal swap for them: it swaps in the snapshot,
 * rescores both slots, then swaps back. Each swap that lowers the score is reported with the
 * reduction as its priority. Tier3AiPossibleTargetList holds the two best entries by score and
 * picks between them.
 */
using System.Collections.Generic;

namespace KingdomsBattle
{
	public class Tier3AiUnitMatchup
	{
		public UnitModel OwnUnit;
		public UnitModel EnemyUnit;
	}

	public class Tier3AiSwapResult
	{
		public int X, Y, SwapX, SwapY;
	}

	public class Tier3AiBattlefieldView
	{
		readonly ArmyUnit[] m_enemyArmy;
		readonly ArmyUnit[,] m_ownArmy;
		readonly BattleSimulation m_simulation;
		readonly ArmyModel m_ownArmyInSimulation;

		public Tier3AiBattlefieldView (ArmyModel ownArmy, ArmyModel enemyArmy, BattleSimulation simulation)
		{
			m_simulation = simulation;
			m_enemyArmy = new ArmyUnit[3];
			m_ownArmy = new ArmyUnit[3, 3];
			m_ownArmyInSimulation = ownArmy;

			for (int y = 0; y < 3; ++y)
			{
				UnitModel unit = enemyArmy.GetAliveUnit(0, y);

				// A dead enemy unit counts as an empty slot, so the enemy row entry gets type None
				// and zero alive fraction.
				if (unit != null && unit.IsDead)
					unit = null;

				m_enemyArmy[y] = new ArmyUnit {
					Type = (unit != null) ? unit.MeleeType : MeleeType.None,
					AliveFraction = (unit != null) ? unit.AliveFraction : Fixed32.Zero,
					X = 0, Y = y,
					HasRangeAttack = (unit != null && unit.HasRangeAttack)
				};

				for (int x = 0; x < 3; ++x)
				{
					unit = ownArmy.GetAliveUnit(x, y);

					m_ownArmy[x, y] = new ArmyUnit {
						Type = (unit != null) ? unit.MeleeType : MeleeType.None,
						AliveFraction = (unit != null) ? unit.AliveFraction : Fixed32.Zero,
						X = x, Y = y,
						HasRangeAttack = (unit != null && unit.HasRangeAttack)
					};
				}
			}
		}

		/// <summary>
		/// Value type, so the grid holds copies; Swap moves these copies but leaves their X and Y
		/// fields at the slot they were read from.
		/// </summary>
		struct ArmyUnit
		{
			public MeleeType Type;
			public Fixed32 AliveFraction;
			public int X;
			public int Y;
			public bool HasRangeAttack;
		}

		public void AddPossibleSwapTargets (Tier3AiPossibleTargetList<Tier3AiSwapResult> matchups)
		{
			Tier3AiPossibleTargetList<ArmyUnit> possibleTargets = new Tier3AiPossibleTargetList<ArmyUnit>(m_simulation);

			for (int y = 0; y < 3; ++y)
			{
				for (int x = 0; x < 3; ++x)
				{
					Fixed32 score = EvaluateUnitInCurrentSetup(x, y);
					ArmyUnit unit = m_ownArmy[x, y];
					UnitModel realUnit = m_ownArmyInSimulation.GetUnit(x, y);

					// Only units that may change slot and are not in melee are candidates; the
					// score is computed first but unused for skipped slots.
					if (realUnit == null || !realUnit.CanChangeSlot || realUnit.IsInMelee)
						continue;

					if (unit.Type != MeleeType.None)
						possibleTargets.Add(score, unit);
				}
			}

			foreach (ArmyUnit ourUnit in possibleTargets.GetAllEntries())
			{
				if (ourUnit.Type == MeleeType.None)
					continue;

				foreach (ArmyUnit onBattlefield in GetPossibleSwaps(ourUnit))
				{
					Fixed32 scoreBefore1 = EvaluateUnitInCurrentSetup(ourUnit.X, ourUnit.Y);
					Fixed32 scoreBefore2 = EvaluateUnitInCurrentSetup(onBattlefield.X, onBattlefield.Y);
					Fixed32 resultScoreOld = scoreBefore1 + scoreBefore2;

					// Temporary swap so the two slots can be rescored; the second Swap restores
					// the snapshot for the following iterations.
					Swap(ourUnit.X, ourUnit.Y, onBattlefield.X, onBattlefield.Y);

					scoreBefore1 = EvaluateUnitInCurrentSetup(ourUnit.X, ourUnit.Y);
					scoreBefore2 = EvaluateUnitInCurrentSetup(onBattlefield.X, onBattlefield.Y);
					Fixed32 resultScoreNew = scoreBefore1 + scoreBefore2;

					Swap(ourUnit.X, ourUnit.Y, onBattlefield.X, onBattlefield.Y);

					// Equal scores add nothing. A drop such as old 3 to new 1 is added with
					// priority 2.
					if (resultScoreNew > resultScoreOld)
						continue;

					if (resultScoreNew < resultScoreOld)
					{
						Tier3AiSwapResult swap = new Tier3AiSwapResult {
							X = ourUnit.X,
							Y = ourUnit.Y,
							SwapX = onBattlefield.X,
							SwapY = onBattlefield.Y
						};

						matchups.Add(resultScoreOld - resultScoreNew, swap);
					}
				}
			}
		}

		/// <summary>
		/// Returns copies of every other slot, empty ones included, that the real unit may move to
		/// according to CanChangeSlotTo.
		/// </summary>
		List<ArmyUnit> GetPossibleSwaps (ArmyUnit unit)
		{
			List<ArmyUnit> result = new List<ArmyUnit>();
			UnitModel unitType = m_ownArmyInSimulation.GetUnit(unit.X, unit.Y);

			if (unitType != null)
			{
				for (int y = 0; y < 3; ++y)
				{
					for (int x = 0; x < 3; ++x)
					{
						if (x == unit.X && y == unit.Y)
							continue;

						if (!unitType.CanChangeSlotTo(x, y, false))
							continue;

						result.Add(m_ownArmy[x, y]);
					}
				}
			}

			return result;
		}

		void Swap (int x1, int y1, int x2, int y2)
		{
			ArmyUnit tmp = m_ownArmy[x1, y1];
			m_ownArmy[x1, y1] = m_ownArmy[x2, y2];
			m_ownArmy[x2, y2] = tmp;
		}

		/// <summary>
		/// When only one side has a type, the missing type is taken from the other side. With
		/// neither, the score is zero. A ranged attacker doubles the score, and an alive fraction
		/// of zero or less counts as one. Example: modifier 1, ranged gives 2; own fraction 0.5
		/// gives 1; column 2 then divides by four, giving 0.25.
		/// </summary>
		Fixed32 EvaluateUnitInCurrentSetup (int x, int y)
		{
			ArmyUnit enemy = m_enemyArmy[y];
			ArmyUnit our = m_ownArmy[x, y];
			Fixed32 score;

			if (enemy.Type != MeleeType.None || our.Type != MeleeType.None)
			{
				MeleeType ourType = (our.Type != MeleeType.None) ? our.Type :
					(enemy.Type != MeleeType.None) ? enemy.Type : MeleeType.Melee;

				MeleeType enemyType = (enemy.Type != MeleeType.None) ? enemy.Type : ourType;
				score = (Fixed32)m_simulation.BattleSystemSettings.MeleeDefenceMods[(int)enemyType, (int)ourType];

				if (our.HasRangeAttack)
					score *= Fixed32.Two;
			}
			else
			{
				score = Fixed32.Zero;
			}

			score *= (our.AliveFraction > Fixed32.Zero) ? our.AliveFraction : Fixed32.One;
			score *= (enemy.AliveFraction > Fixed32.Zero) ? enemy.AliveFraction : Fixed32.One;

			if (x == 1)
				score /= Fixed32.Two;

			if (x == 2)
				score /= Fixed32.Four;

			return score;
		}
	}

	/// <summary>
	/// Two-slot best list; scores start at zero, so entries with negative scores are never kept.
	/// </summary>
	public class Tier3AiPossibleTargetList<T>
	{
		T[] m_entries;
		Fixed32[] m_scores;
		BattleSimulation m_simulation;

		public Tier3AiPossibleTargetList (BattleSimulation simulation)
		{
			m_entries = new T[2];
			m_entries[0] = default(T);
			m_entries[1] = default(T);

			m_scores = new Fixed32[2];
			m_scores[0] = Fixed32.Zero;
			m_scores[1] = Fixed32.Zero;
			m_simulation = simulation;
		}

		public void Add (Fixed32 h, T entry)
		{
			// Ties go to the front, pushing the previous best down; with 5 and 3 held, adding 5
			// leaves 5 (new) and 5.
			if (h >= m_scores[0])
			{
				m_entries[1] = m_entries[0];
				m_scores[1] = m_scores[0];
				m_entries[0] = entry;
				m_scores[0] = h;
			}
			else if (h >= m_scores[1])
			{
				m_scores[1] = h;
				m_entries[1] = entry;
			}
		}

		public T GetTarget ()
		{
			// The runner-up competes only if it reaches 80 percent of the best: with best 10, a 7
			// loses outright and a 9 gets an even roll.
			if (m_scores[1] < m_scores[0] * Fixed32.OneTenth * (Fixed32)8)
				return m_entries[0];

			return m_simulation.Random.Roll(Fixed32.Half) ? m_entries[0] : m_entries[1];
		}

		public T[] GetAllEntries ()
		{
			return m_entries;
		}
	}
}
