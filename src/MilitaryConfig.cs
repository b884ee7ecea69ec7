using System;
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// A player's military: the units they own, the ones placed in the army grid, the powers they
/// have and the ones taken into battle, their masteries, and for computer armies the AI tier.
/// The text form is one comma-separated line in the order of Serialize, "x" for null, every list
/// preceded by its length (-1 for null) and enums written by name.
/// </summary>
[Serializable]
public class MilitaryConfig
{
    private const string Comma = ",";

    public int AITier;
    public int PowerCooldownReductionPercent;

    /// <summary>
    /// Set when a new config arrives from the server, cleared once the UI has shown it. Not part
    /// of the text form.
    /// </summary>
    [NonSerialized]
    public bool Dirty;

    private List<Unit> m_availableUnits = new List<Unit>();
    private List<ArmyUnitConfig> m_assignedUnits = new List<ArmyUnitConfig>();
    private List<PowerConfig> m_availablePowers = new List<PowerConfig>();
    private List<PowerConfig> m_assignedPowers = new List<PowerConfig>();
    private List<MasterType> m_masteries = new List<MasterType>();

    public MilitaryConfig()
    {
    }

    #region Units

    public List<Unit> GetAvailableUnits()
    {
        return m_availableUnits;
    }

    public void AddUnitToAvailableUnits(Unit unit)
    {
        m_availableUnits.Add(unit);
    }

    /// <summary>
    /// Null when no available unit has this ID.
    /// </summary>
    public Unit GetUnit(int id)
    {
        foreach (Unit unit in m_availableUnits)
        {
            if (unit.ID == id)
                return unit;
        }
        return null;
    }

    public bool HasUnit(UnitType unitType)
    {
        foreach (Unit unit in m_availableUnits)
        {
            if (unit.Type == unitType)
                return true;
        }
        return false;
    }

    public List<ArmyUnitConfig> GetAssignedUnits()
    {
        return m_assignedUnits;
    }

    public void SetAssignedUnits(List<ArmyUnitConfig> assignedUnits)
    {
        m_assignedUnits = new List<ArmyUnitConfig>(assignedUnits);
    }

    /// <summary>
    /// Assigned units that are not artillery.
    /// </summary>
    public int GetAssignedSoldierUnitsCount()
    {
        int count = 0;
        foreach (ArmyUnitConfig slot in m_assignedUnits)
        {
            Unit unit = GetUnit(slot.ID);
            if (unit != null && !UnitTypeInfo.IsArtillery(unit.Type))
                count++;
        }
        return count;
    }

    /// <summary>
    /// True when units are assigned and every one of them is artillery.
    /// </summary>
    public bool IsArtilleryAssignedOnly()
    {
        return m_assignedUnits.Count > 0 && GetAssignedSoldierUnitsCount() == 0;
    }

    public bool IsAnyAssignedUnitDisconnected()
    {
        foreach (ArmyUnitConfig slot in m_assignedUnits)
        {
            Unit unit = GetUnit(slot.ID);
            if (unit != null && unit.IsDisconnected)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Assigned units other than excludeUnitId whose active skill is skillType.
    /// </summary>
    public int GetAssignedUnitCountWithSkill(SkillType skillType, BattleSystemSetup battleSystemSetup, int excludeUnitId)
    {
        int count = 0;
        foreach (ArmyUnitConfig slot in m_assignedUnits)
        {
            Unit unit = GetUnit(slot.ID);
            if (unit != null && unit.ID != excludeUnitId && unit.GetActiveSkillType(battleSystemSetup) == skillType)
                count++;
        }
        return count;
    }

    /// <summary>
    /// The sum of tier and rank indexes over the assigned units, capped at the last army rank of
    /// the reward table.
    /// </summary>
    public int GetArmyRank(BattleSystemSetup battleSystemSetup)
    {
        int rank = 0;
        foreach (ArmyUnitConfig slot in m_assignedUnits)
        {
            Unit unit = GetUnit(slot.ID);
            if (unit != null)
                rank += unit.TierIndex + unit.RankIndex;
        }
        return Math.Min(rank, battleSystemSetup.RewardTable.Silver.Length - 1);
    }

    /// <summary>
    /// An army is valid when every entry names a different unit of this config, stands on its own
    /// slot inside the grid and off the locked slots, and every unit other than artillery has a
    /// unit in front of it in its lane.
    /// </summary>
    public bool IsValidArmyConfig(ArmyUnitConfig[] armyConfig, IntVector2[] lockedSlots)
    {
        for (int i = 0; i < armyConfig.Length; i++)
        {
            ArmyUnitConfig slot = armyConfig[i];
            Unit unit = GetUnit(slot.ID);
            if (unit == null)
                return false;
            if (slot.SlotX < 0 || slot.SlotX >= BattleSystemSetup.ArmySlotCountX || slot.SlotY < 0 || slot.SlotY >= BattleSystemSetup.ArmySlotCountY)
                return false;

            if (lockedSlots != null)
            {
                foreach (IntVector2 locked in lockedSlots)
                {
                    if (locked.X == slot.SlotX && locked.Y == slot.SlotY)
                        return false;
                }
            }

            bool slotInFront = slot.SlotX == 0;
            for (int j = 0; j < armyConfig.Length; j++)
            {
                if (j == i)
                    continue;
                ArmyUnitConfig other = armyConfig[j];
                if (other.ID == slot.ID || (other.SlotX == slot.SlotX && other.SlotY == slot.SlotY))
                    return false;
                if (other.SlotX == slot.SlotX - 1 && other.SlotY == slot.SlotY)
                    slotInFront = true;
            }

            if (!slotInFront && !UnitTypeInfo.IsArtillery(unit.Type))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Slots are numbered 1 to 9 from the front column, lane by lane; slots 6 to 9 are gated.
    /// Ungated slots give GatedContentType.Count.
    /// </summary>
    public static GatedContentType GetGatedContentTypeForSlot(Vector2D slot)
    {
        int slotNumber = (int)slot.x * BattleSystemSetup.ArmySlotCountY + (int)slot.y + 1;
        switch (slotNumber)
        {
            case 6: return GatedContentType.ArmySlot6;
            case 7: return GatedContentType.ArmySlot7;
            case 8: return GatedContentType.ArmySlot8;
            case 9: return GatedContentType.ArmySlot9;
        }
        return GatedContentType.Count;
    }

    /// <summary>
    /// The army grid slots whose gate is still locked.
    /// </summary>
    public static IntVector2[] GetLockedArmySlots(GatedContent gatedContent)
    {
        List<IntVector2> lockedSlots = new List<IntVector2>();
        for (int x = 0; x < BattleSystemSetup.ArmySlotCountX; x++)
        {
            for (int y = 0; y < BattleSystemSetup.ArmySlotCountY; y++)
            {
                GatedContentType gate = GetGatedContentTypeForSlot(new Vector2D(x, y));
                if (gate != GatedContentType.Count && !gatedContent.IsUnlocked(gate))
                    lockedSlots.Add(new IntVector2(x, y));
            }
        }
        return lockedSlots.ToArray();
    }

    #endregion

    #region Powers

    public List<PowerConfig> GetAvailablePowers()
    {
        return m_availablePowers;
    }

    public bool IsPowerUnlocked(PowerType powerType)
    {
        foreach (PowerConfig power in m_availablePowers)
        {
            if (power.Type == powerType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The rank the player has reached in this power, 0 when it is not unlocked.
    /// </summary>
    public int GetPowerRank(PowerType powerType)
    {
        foreach (PowerConfig power in m_availablePowers)
        {
            if (power.Type == powerType)
                return power.Rank;
        }
        return 0;
    }

    /// <summary>
    /// The number of real power types, which is also how many churches a realm may build.
    /// </summary>
    public int PowerTypeCount()
    {
        return (int)PowerType.Count - 1;
    }

    public List<PowerConfig> GetAssignedPowers()
    {
        return m_assignedPowers;
    }

    public PowerConfig GetAssignedPowerAtIndex(int index)
    {
        return m_assignedPowers[index];
    }

    public void SetAssignedPowers(List<PowerConfig> assignedPowers)
    {
        m_assignedPowers = new List<PowerConfig>(assignedPowers);
    }

    public void ClearAssignedPowers()
    {
        m_assignedPowers.Clear();
    }

    public void AddPowerToAssignedPowers(PowerConfig powerConfig)
    {
        m_assignedPowers.Add(powerConfig);
    }

    public bool HasAssignedPower(PowerType powerType)
    {
        foreach (PowerConfig power in m_assignedPowers)
        {
            if (power.Type == powerType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The rank the power is taken into battle with, 0 when it is not assigned.
    /// </summary>
    public int GetAssignedPowerRank(PowerType powerType)
    {
        foreach (PowerConfig power in m_assignedPowers)
        {
            if (power.Type == powerType)
                return power.Rank;
        }
        return 0;
    }

    #endregion

    #region Masteries

    public bool HasMastery(MasterType master)
    {
        return m_masteries.Contains(master);
    }

    public void AddMastery(MasterType master)
    {
        m_masteries.Add(master);
    }

    public void RemoveMastery(MasterType master)
    {
        m_masteries.Remove(master);
    }

    #endregion

    #region Serialization

    public static string Serialize(MilitaryConfig o)
    {
        if (o == null)
        {
            return "x";
        }
        string s = "v,";
        s += o.AITier + Comma;
        s += o.PowerCooldownReductionPercent + Comma;
        s += o.m_availableUnits.Count + Comma;
        foreach (var item in o.m_availableUnits)
        {
            s += Unit.Serialize(item) + Comma;
        }
        s += o.m_assignedUnits.Count + Comma;
        foreach (var item in o.m_assignedUnits)
        {
            s += ArmyUnitConfig.Serialize(item) + Comma;
        }
        s += o.m_availablePowers.Count + Comma;
        foreach (var item in o.m_availablePowers)
        {
            s += PowerConfig.Serialize(item) + Comma;
        }
        s += o.m_assignedPowers.Count + Comma;
        foreach (var item in o.m_assignedPowers)
        {
            s += PowerConfig.Serialize(item) + Comma;
        }
        s += o.m_masteries.Count + Comma;
        foreach (var item in o.m_masteries)
        {
            s += item + Comma;
        }
        return s.Substring(0, s.Length - 1);
    }

    /// <summary>
    /// Surrounding whitespace is trimmed first. Too few words throw IndexOutOfRangeException, a
    /// bad number FormatException and an unknown enum name ArgumentException.
    /// </summary>
    public static MilitaryConfig Deserialize(string s)
    {
        string[] words = s.Trim().Split(',');
        int i = 0;
        return Deserialize(words, ref i);
    }

    public static MilitaryConfig Deserialize(string[] words, ref int i)
    {
        if (words[i++] == "x")
        {
            return null;
        }
        MilitaryConfig o = new MilitaryConfig();
        o.AITier = int.Parse(words[i++]);
        o.PowerCooldownReductionPercent = int.Parse(words[i++]);
        int length = int.Parse(words[i++]);
        for (int j = 0; j < length; j++)
        {
            o.m_availableUnits.Add(Unit.Deserialize(words, ref i));
        }
        length = int.Parse(words[i++]);
        for (int j = 0; j < length; j++)
        {
            o.m_assignedUnits.Add(ArmyUnitConfig.Deserialize(words, ref i));
        }
        length = int.Parse(words[i++]);
        for (int j = 0; j < length; j++)
        {
            o.m_availablePowers.Add(PowerConfig.Deserialize(words, ref i));
        }
        length = int.Parse(words[i++]);
        for (int j = 0; j < length; j++)
        {
            o.m_assignedPowers.Add(PowerConfig.Deserialize(words, ref i));
        }
        length = int.Parse(words[i++]);
        for (int j = 0; j < length; j++)
        {
            o.m_masteries.Add((MasterType)Enum.Parse(typeof(MasterType), words[i++]));
        }
        return o;
    }

    #endregion

    /// <summary>
    /// One unit the player owns: type, tier, rank, experience, stat upgrades, skill points,
    /// equipment and paid-for medals, and the realm cell it lives in.
    /// </summary>
    [Serializable]
    public class Unit
    {
        public const int EquipmentSlotCount = 6;
        public const int MedalCount = 4;

        public int ID;
        public UnitType Type;
        public int TierIndex;
        public int RankIndex;
        public int Experience;
        public int GridCellX;
        public int GridCellY;
        public bool IsDisconnected;
        public MasterEffectType MasterEffectType;

        public int AttackBuffTotal;
        public int DefenceBuffTotal;
        public int ChargeBuffTotal;
        public int RangeAttackBuffTotal;
        public int AttackBuffUpgrade;
        public int DefenceBuffUpgrade;
        public int ChargeBuffUpgrade;
        public int RangeAttackBuffUpgrade;

        private int[] m_skillRanks = new int[BattleSystemSetup.UnitMaxSkillCount];
        private EquipmentItemType[] m_equipment = new EquipmentItemType[EquipmentSlotCount];
        private bool[] m_medalsEquipped = new bool[MedalCount];

        public Unit()
        {
        }

        public bool IsMilitia
        {
            get { return UnitTypeInfo.IsMilitia(Type); }
        }

        public bool IsArtillery
        {
            get { return UnitTypeInfo.IsArtillery(Type); }
        }

        public int GetSkillRank(int skillIndex)
        {
            return m_skillRanks[skillIndex];
        }

        /// <summary>
        /// The slot of the one skill with points, -1 when none has any.
        /// </summary>
        private int ActiveSkillIndex
        {
            get
            {
                for (int i = 0; i < m_skillRanks.Length; i++)
                {
                    if (m_skillRanks[i] > 0)
                        return i;
                }
                return -1;
            }
        }

        /// <summary>
        /// The skill in the unit setup's slot that has points, None when no slot has any.
        /// </summary>
        public SkillType GetActiveSkillType(BattleSystemSetup battleSystemSetup)
        {
            int index = ActiveSkillIndex;
            if (index < 0)
                return SkillType.None;
            var skills = battleSystemSetup.GetUnitSetup(Type, TierIndex).Skills;
            return skills != null && index < skills.Length && skills[index] != null ? skills[index].Type : SkillType.None;
        }

        public int GetActiveSkillRank(BattleSystemSetup battleSystemSetup)
        {
            int index = ActiveSkillIndex;
            return GetActiveSkillType(battleSystemSetup) == SkillType.None ? 0 : m_skillRanks[index];
        }

        public int GetActiveSkillValue(BattleSystemSetup battleSystemSetup)
        {
            SkillType skillType = GetActiveSkillType(battleSystemSetup);
            return skillType == SkillType.None ? 0 : battleSystemSetup.GetSkillValue(skillType, GetActiveSkillRank(battleSystemSetup));
        }

        public EquipmentItemType GetEquipmentItemTypeForSlot(int slotIndex)
        {
            return m_equipment[slotIndex];
        }

        public void EquipItemInSlot(int slotIndex, EquipmentItemType itemType)
        {
            m_equipment[slotIndex] = itemType;
        }

        public bool HasEquipmentItem(EquipmentItemType itemType)
        {
            return Array.IndexOf(m_equipment, itemType) >= 0;
        }

        /// <summary>
        /// Medals are numbered David 0, George 1, Andrew 2, Eustace 3.
        /// </summary>
        public bool IsMedalEquipped(int medalIndex)
        {
            return m_medalsEquipped[medalIndex];
        }

        public void SetMedalEquippedState(int medalIndex, bool equipped)
        {
            m_medalsEquipped[medalIndex] = equipped;
        }

        public static string Serialize(Unit o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.ID + Comma;
            s += o.Type + Comma;
            s += o.TierIndex + Comma;
            s += o.RankIndex + Comma;
            s += o.Experience + Comma;
            s += o.GridCellX + Comma;
            s += o.GridCellY + Comma;
            s += o.IsDisconnected + Comma;
            s += o.MasterEffectType + Comma;
            s += o.AttackBuffTotal + Comma;
            s += o.DefenceBuffTotal + Comma;
            s += o.ChargeBuffTotal + Comma;
            s += o.RangeAttackBuffTotal + Comma;
            s += o.AttackBuffUpgrade + Comma;
            s += o.DefenceBuffUpgrade + Comma;
            s += o.ChargeBuffUpgrade + Comma;
            s += o.RangeAttackBuffUpgrade + Comma;
            s += o.m_skillRanks.Length + Comma;
            foreach (var item in o.m_skillRanks)
            {
                s += item + Comma;
            }
            s += o.m_equipment.Length + Comma;
            foreach (var item in o.m_equipment)
            {
                s += item + Comma;
            }
            s += o.m_medalsEquipped.Length + Comma;
            foreach (var item in o.m_medalsEquipped)
            {
                s += item + Comma;
            }
            return s.Substring(0, s.Length - 1);
        }

        public static Unit Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            Unit o = new Unit();
            o.ID = int.Parse(words[i++]);
            o.Type = (UnitType)Enum.Parse(typeof(UnitType), words[i++]);
            o.TierIndex = int.Parse(words[i++]);
            o.RankIndex = int.Parse(words[i++]);
            o.Experience = int.Parse(words[i++]);
            o.GridCellX = int.Parse(words[i++]);
            o.GridCellY = int.Parse(words[i++]);
            o.IsDisconnected = bool.Parse(words[i++]);
            o.MasterEffectType = (MasterEffectType)Enum.Parse(typeof(MasterEffectType), words[i++]);
            o.AttackBuffTotal = int.Parse(words[i++]);
            o.DefenceBuffTotal = int.Parse(words[i++]);
            o.ChargeBuffTotal = int.Parse(words[i++]);
            o.RangeAttackBuffTotal = int.Parse(words[i++]);
            o.AttackBuffUpgrade = int.Parse(words[i++]);
            o.DefenceBuffUpgrade = int.Parse(words[i++]);
            o.ChargeBuffUpgrade = int.Parse(words[i++]);
            o.RangeAttackBuffUpgrade = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            o.m_skillRanks = new int[length];
            for (int j = 0; j < length; j++)
            {
                o.m_skillRanks[j] = int.Parse(words[i++]);
            }
            length = int.Parse(words[i++]);
            o.m_equipment = new EquipmentItemType[length];
            for (int j = 0; j < length; j++)
            {
                o.m_equipment[j] = (EquipmentItemType)Enum.Parse(typeof(EquipmentItemType), words[i++]);
            }
            length = int.Parse(words[i++]);
            o.m_medalsEquipped = new bool[length];
            for (int j = 0; j < length; j++)
            {
                o.m_medalsEquipped[j] = bool.Parse(words[i++]);
            }
            return o;
        }
    }

    /// <summary>
    /// One unit placed in the army grid: SlotX is the column from the front, SlotY the lane.
    /// Two configs are equal when all three values are.
    /// </summary>
    [Serializable]
    public class ArmyUnitConfig
    {
        public int ID;
        public int SlotX;
        public int SlotY;

        public ArmyUnitConfig()
        {
        }

        public override bool Equals(object obj)
        {
            ArmyUnitConfig other = obj as ArmyUnitConfig;
            return other != null && other.ID == ID && other.SlotX == SlotX && other.SlotY == SlotY;
        }

        public override int GetHashCode()
        {
            return (ID * 31 + SlotX) * 31 + SlotY;
        }

        public static string Serialize(ArmyUnitConfig o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.ID + Comma;
            s += o.SlotX + Comma;
            s += o.SlotY + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static ArmyUnitConfig Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            ArmyUnitConfig o = new ArmyUnitConfig();
            o.ID = int.Parse(words[i++]);
            o.SlotX = int.Parse(words[i++]);
            o.SlotY = int.Parse(words[i++]);
            return o;
        }
    }

    /// <summary>
    /// A power at a rank, with the master effects and cooldown bonus that apply to it.
    /// </summary>
    [Serializable]
    public class PowerConfig
    {
        public PowerType Type;
        public int Rank;
        public List<MasterEffectType> MasterEffects = new List<MasterEffectType>();
        public int PowerCooldownBonus;

        public PowerConfig()
        {
        }

        public static string Serialize(PowerConfig o)
        {
            if (o == null)
            {
                return "x";
            }
            string s = "v,";
            s += o.Type + Comma;
            s += o.Rank + Comma;
            s += o.PowerCooldownBonus + Comma;
            if (o.MasterEffects == null)
            {
                s += "-1" + Comma;
            }
            else
            {
                s += o.MasterEffects.Count + Comma;
                foreach (var item in o.MasterEffects)
                {
                    s += item + Comma;
                }
            }
            return s.Substring(0, s.Length - 1);
        }

        public static PowerConfig Deserialize(string[] words, ref int i)
        {
            if (words[i++] == "x")
            {
                return null;
            }
            PowerConfig o = new PowerConfig();
            o.Type = (PowerType)Enum.Parse(typeof(PowerType), words[i++]);
            o.Rank = int.Parse(words[i++]);
            o.PowerCooldownBonus = int.Parse(words[i++]);
            int length = int.Parse(words[i++]);
            o.MasterEffects = length >= 0 ? new List<MasterEffectType>(length) : null;
            for (int j = 0; j < length; j++)
            {
                o.MasterEffects.Add((MasterEffectType)Enum.Parse(typeof(MasterEffectType), words[i++]));
            }
            return o;
        }
    }
}
