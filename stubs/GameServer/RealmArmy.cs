// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the lord's army as the realm box
// sends it (ClientRealmState's MilitaryConfig, UnitsHealingTimers and a Pickups token), written with the project's own
// writers. It is the battle's (StandInBattle.PlayerArmy) in the slots the lord's level has unlocked (a new lord's
// ballista, at the back, is out of the army); a new lord's has no experience and no one wounded; a lord
// back in his realm (GAMESERVER_LORDLEVEL set, as NewRealm's other settings for him) has experience to spend on
// every unit but the ballista, which are stationed at the second town's castle (RealmBuildings, of the tier that lets
// a unit reach the third rank), his first swordsmen at the second rank, a second power of his own (the Shield Wall,
// not assigned), wounded spearmen out of the army and an artefact waiting at that town's church (a power to unlock).
// The numbers are the stand-in's own.
using System;
using System.Collections.Generic;
using System.Text;
using KingdomsRealm;

namespace KingdomsGameServer
{
	public static class RealmArmy
	{
		/// <summary>A lord back in his realm: the realm box's setting of his level is set.</summary>
		static readonly bool ms_returning = Environment.GetEnvironmentVariable("GAMESERVER_LORDLEVEL") != null;

		/// <summary>The experience each of a returning lord's units has to spend.</summary>
		public const int Experience = 300;
		/// <summary>The returning lord's wounded unit (his second spearmen, after the battle's units) and the seconds it
		/// takes to heal.</summary>
		public const int WoundedUnitID = 7;
		const int HealingSeconds = 3600;

		/// <summary>The lord's army as the realm sends it: the battle's, a unit in a slot his honour level hasn't unlocked
		/// (MilitaryConfig.GetGatedContentTypeForSlot, NewRealm.Unlocked) out of the army but his.</summary>
		public static MilitaryConfig Army()
		{
			MilitaryConfig army = StandInBattle.PlayerArmy();
			List<GatedContentType> unlocked = NewRealm.Unlocked();
			army.SetAssignedUnits(army.GetAssignedUnits().FindAll(slot =>
			{
				GatedContentType gate = MilitaryConfig.GetGatedContentTypeForSlot(new Vector2D((Fixed32)slot.SlotX, (Fixed32)slot.SlotY));
				return gate == GatedContentType.Count || unlocked.Contains(gate);
			}));
			if (!ms_returning) return army;
			// The wounded unit, spearmen out of the army (a wounded unit in it would keep the army from battle).
			army.AddUnitToAvailableUnits(new MilitaryConfig.Unit { ID = WoundedUnitID, Type = UnitType.Spearmen });
			foreach (MilitaryConfig.Unit unit in army.GetAvailableUnits())
				if (!unit.IsArtillery)
				{
					unit.Experience = Experience;
					unit.GridCellX = RealmBuildings.CastleX;
					unit.GridCellY = RealmBuildings.CastleY;
				}
			// The first swordsmen have reached the second rank, their point in the skill and ten stat upgrades (the
			// least before the next rank, BattleSystemSetup.MinimumStatBeforeUpgradingRank), the attack not at its limit.
			MilitaryConfig.Unit first = army.GetUnit(1);
			first.RankIndex = 1;
			first.AttackBuffUpgrade = 4;
			first.DefenceBuffUpgrade = 6;
			return WithPowers(army, new[] { PowerType.WarCry, PowerType.ShieldWall }, new[] { PowerType.WarCry });
		}

		/// <summary>The tokens that follow the army, for a returning lord (nothing for a new lord): his wounded unit
		/// (UnitsHealingTimers: the count, then each unit's ID and timer) and the artefact waiting at the second town's
		/// church, whose power he may unlock (Pickups: the cell, its package: the church's, one, from the church).</summary>
		public static string State()
		{
			if (!ms_returning) return "";
			string church = RealmBuildings.ChurchX + " " + RealmBuildings.ChurchY;
			return (char)ClientRealmStateSerializationToken.UnitsHealingTimers + "1 " + WoundedUnitID + " " +
				EventTimer.Serialize(new EventTimer(HealingSeconds), false) + "\n" +
				(char)ClientRealmStateSerializationToken.Pickups + "1 " + church + " 1 " + ResourceType.Church + " 1 " + church + " " + GridCellType.Church + "\n";
		}

		/// <summary>The army's units and slots with these powers his (at rank 1) and these assigned. The powers a lord
		/// has are only in the army's text (MilitaryConfig has no setter for them): its last words are the powers he
		/// has, those assigned and the masteries (none here).</summary>
		public static MilitaryConfig WithPowers(MilitaryConfig army, PowerType[] available, PowerType[] assigned)
		{
			MilitaryConfig units = new MilitaryConfig { AITier = army.AITier };
			foreach (MilitaryConfig.Unit unit in army.GetAvailableUnits()) units.AddUnitToAvailableUnits(unit);
			units.SetAssignedUnits(army.GetAssignedUnits());
			string text = MilitaryConfig.Serialize(units);
			StringBuilder powers = new StringBuilder(text.Substring(0, text.Length - ",0,0,0".Length));
			foreach (PowerType[] list in new[] { available, assigned })
			{
				powers.Append(',').Append(list.Length);
				foreach (PowerType power in list)
					powers.Append(',').Append(MilitaryConfig.PowerConfig.Serialize(new MilitaryConfig.PowerConfig { Type = power, Rank = 1 }));
			}
			return MilitaryConfig.Deserialize(powers.Append(",0").ToString());
		}
	}
}
