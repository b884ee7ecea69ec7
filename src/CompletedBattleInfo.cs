/*
 * Holds the outcome and statistics of one finished battle, and turns a subset of it into
 * space-separated words for the client and back. SerializeForClient writes fifteen fields in a
 * fixed order, and DeserializeForClient reads them in that same order, so the two methods must
 * change together. Fields that are not written, such as SpentSilverBraceletcount,
 * WoundedPercentages, TimeSinceBattle, DecadeIndex and both players, keep their default values
 * after reading. The virtual properties return fixed values here: Mission, false, 0 or empty.
 */
using System;
using System.IO;
using UnityEngine;

public class CompletedBattleInfo
{
    public string BattleID;

    public bool PlayerWon;

    public bool Surrendered;

    public bool Truncated;

    public int Experience;

    public bool RewardBonus;

    public DifficultyType Difficulty;

    public bool PlayerUsedPowers;

    public bool PlayerUsedConsumable;

    public int KilledEnemyUnitCount;

    public int KilledEnemyPictsCount;

    public int PerfectChargeCount;

    public int ArtilleryKillCount;

    public int SpentSilverBraceletcount;

    public string WoundedPercentages;

    public int TimeSinceBattle;

    /// <summary>
    /// Starts empty rather than null, so WasDuelBattle is false for a new instance.
    /// </summary>
    public string OpponentName = string.Empty;

    public bool Friendly;

    public int DecadeIndex;

    /// <summary>
    /// A duel side's player, by avatar ID. Only duel results have them; the client's reading of a
    /// result leaves both null.
    /// </summary>
    public class Player
    {
        public int AvatarID;
    }

    public Player LeftPlayer;

    public Player RightPlayer;

    /// <summary>
    /// Alias of PlayerUsedPowers, not a separate stored value.
    /// </summary>
    public bool UsedOrders
    {
        get
        {
            return this.PlayerUsedPowers;
        }
    }

    /// <summary>
    /// Alias of PlayerUsedConsumable; it returns whether a consumable was used, not whether one was
    /// bought.
    /// </summary>
    public bool BoughtConsumable
    {
        get
        {
            return this.PlayerUsedConsumable;
        }
    }

    public virtual string NameStringID
    {
        get
        {
            return string.Empty;
        }
        protected set
        {
        }
    }

    public virtual BattleType BattleType
    {
        get
        {
            return BattleType.Mission;
        }
    }

    public bool WasDuelBattle
    {
        get
        {
            // Only the opponent name decides this, with no check of BattleType. Reading maps the
            // empty-name placeholder back to empty, so a round trip keeps the result.
            return !string.IsNullOrEmpty(this.OpponentName);
        }
    }

    public virtual bool WasQuestBattle
    {
        get
        {
            return false;
        }
    }

    public virtual bool WasMissionBattle
    {
        get
        {
            return false;
        }
    }

    public virtual int ArtilleryCount
    {
        get
        {
            return 0;
        }
    }

    public virtual bool UsedKnights
    {
        get
        {
            return false;
        }
    }

    public virtual bool UsedCavalry
    {
        get
        {
            return false;
        }
    }

    public virtual bool UsedRangedUnits
    {
        get
        {
            return false;
        }
    }

    public string SerializeForClient()
    {
        // A null or empty name is written as the "__EMPTY__" placeholder so that its position in
        // the word sequence always holds a value. Reading turns the placeholder back into an empty
        // string.
        string text = (!string.IsNullOrEmpty(this.OpponentName)) ? this.OpponentName : "__EMPTY__";
        // The order here is the order DeserializeForClient reads. Booleans come out as "True" or
        // "False", which bool.Parse accepts, and Difficulty is written as its integer. Spaces in
        // the name become '=' so the name stays a single word, for example "Red Baron" becomes
        // "Red=Baron". The string ends with a trailing space.
        string str = '\"' + this.BattleID + "\" " + this.PlayerWon + " " + this.Surrendered + " " + this.Truncated + " " + this.Experience + " " + this.RewardBonus + " " + ((int)this.Difficulty) + " " + this.PlayerUsedPowers + " " + this.PlayerUsedConsumable + " " + this.KilledEnemyUnitCount + " " + this.KilledEnemyPictsCount + " " + this.PerfectChargeCount + " " + this.ArtilleryKillCount + " " + text.Replace(" ", "=") + " " + this.Friendly + " ";
        return str;
    }

    public static CompletedBattleInfo DeserializeForClient(TextReader reader)
    {
        CompletedBattleInfo completedBattleInfo = new CompletedBattleInfo();
        completedBattleInfo.BattleID = ParsingHelpers.ReadWord(reader);
        completedBattleInfo.PlayerWon = bool.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.Surrendered = bool.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.Truncated = bool.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.Experience = int.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.RewardBonus = bool.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.Difficulty = (DifficultyType)int.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.PlayerUsedPowers = bool.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.PlayerUsedConsumable = bool.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.KilledEnemyUnitCount = int.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.KilledEnemyPictsCount = int.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.PerfectChargeCount = int.Parse(ParsingHelpers.ReadWord(reader));
        completedBattleInfo.ArtilleryKillCount = int.Parse(ParsingHelpers.ReadWord(reader));
        // The '=' characters are turned back into spaces before the placeholder check. The
        // placeholder contains no '=', so this order does not affect it.
        completedBattleInfo.OpponentName = ParsingHelpers.ReadWord(reader).Replace("=", " ");
        completedBattleInfo.Friendly = bool.Parse(ParsingHelpers.ReadWord(reader));
        // This comparison runs after Friendly has been read, so every word the serializer wrote
        // has already been consumed from the reader.
        if (completedBattleInfo.OpponentName == "__EMPTY__")
        {
            completedBattleInfo.OpponentName = string.Empty;
        }
        return completedBattleInfo;
    }
}
