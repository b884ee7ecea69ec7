/*
 * Tracks a player's progress through a quest. ActiveQuestObjectivesSet wraps a QuestObjectivesSet
 * template and builds one ActiveQuestObjective for each template objective, at the same index,
 * optionally restoring their state from a reader. It adds up completion and progress across the
 * objectives and derives name-based strings from the title. Its dirty flag combines its own state
 * with the objectives' flags, so callers can tell when anything changed. QuestObjectivesSet holds
 * the title, flow type, icon, rewards, unlocked content and objectives; its Create overloads build
 * it either directly or from a battle-system quest setup, where each mission becomes a win-battle
 * objective.
 */
using System;
using System.IO;

using KingdomsRealm;

public class ActiveQuestObjectivesSet
{
	/// <summary>
	/// Shared template; the FlowType, IconType and Unique setters below write through to it, so
	/// anything else holding the same set sees those changes.
	/// </summary>
	private readonly QuestObjectivesSet m_objectivesSet;
	private readonly ActiveQuestObjective[] m_activeObjectives;

	private bool m_rewardsPending = false;
    /// <summary>
    /// Starts true, so a freshly built set reports Dirty until someone clears it.
    /// </summary>
    private bool m_dirty = true;
    private bool m_needsToBeDeleted;

	public GatedContentType[] UnlockedContent { get { return m_objectivesSet.UnlockedContent; } }

	public ActiveQuestObjectivesSet( QuestObjectivesSet objectivesSet, TextReader textReader = null, int version = 0 )
	{
		m_objectivesSet = objectivesSet;
		// Sized to the template, so index i here always matches template objective i.
		m_activeObjectives = new ActiveQuestObjective[ objectivesSet.Objectives.Length ];

		for ( int i = 0; i < objectivesSet.Objectives.Length; i++ )
        {
            QuestObjective objective = objectivesSet.Objectives[ i ];
            // Every objective is built with the same reader and version, in the template's order.
            ActiveQuestObjective activeObjective = new ActiveQuestObjective( objective, textReader, version );
            m_activeObjectives[ i ] = activeObjective;
        }
	}

	public bool IsKingsPathQuest { get { return Name.StartsWith( "Kings_" ); } }
    public string Name { get { return m_objectivesSet.TitleLabel; } }
    public QuestObjectivesSetFlowType FlowType { get { return m_objectivesSet.FlowType; } set { m_objectivesSet.FlowType = value; } }
    public IconType IconType { get { return m_objectivesSet.IconType; } set { m_objectivesSet.IconType = value; } }
    public bool Unique { get { return m_objectivesSet.Unique; } set { m_objectivesSet.Unique = value; } }

	public ActiveQuestObjective[] Objectives { get { return m_activeObjectives; } }
    public QuestReward[] Rewards { get { return m_objectivesSet.Rewards; } }

    /// <summary>
    /// Example: one objective at 3 of 3 (complete) and one at 1 of 5 gives completeCount 1,
    /// progressCount 4 and targetCount 8; an empty set gives all zeros.
    /// </summary>
    public void GetStateValues( out ulong completeCount, out ulong progressCount, out ulong targetCount )
    {
        completeCount = 0;
        progressCount = 0;
        targetCount = 0;

        foreach( ActiveQuestObjective objective in Objectives )
        {
            if( objective.Complete )
                ++completeCount;

            targetCount += (ulong)objective.TargetCount;
            progressCount += (ulong)objective.Counter;
        }
    }

    /// <summary>
    /// Setting the same value again leaves Dirty untouched; only a real change marks the set dirty.
    /// </summary>
    public bool RewardsPending
    {
        get { return m_rewardsPending; }
        set 
        {
            if( m_rewardsPending != value )
            { 
                Dirty = true;
                m_rewardsPending = value; 
            }
        }
    }

    public bool NeedsToBeDeleted
    {
        get { return m_needsToBeDeleted; }
        set 
        {
            if( m_needsToBeDeleted != value )
            {
                Dirty = true;
                m_needsToBeDeleted = value; 
            }
        }
    }

    /// <summary>
    /// Reads as true if the set's own flag is set or any objective is dirty.
    /// </summary>
    public bool Dirty
    {
        get 
        {
            if( m_dirty )
                return true;

            bool isAnyObjectiveDirty = false;
            foreach( var objective in Objectives )
            {
                if( objective.Dirty )
                    isAnyObjectiveDirty = true;
            }

            return isAnyObjectiveDirty;
        }
        set
        {
            // Clearing also clears every objective, so Dirty then reads false; setting true only
            // raises the set's own flag and leaves objectives as they are.
            if( !value )
            {
                foreach( var objective in Objectives )
                {
                    objective.Dirty = false;
                }
            }

            m_dirty = value;
        }

    }

    public bool HasObjective( QuestObjectiveType type )
    {
        foreach ( ActiveQuestObjective objective in Objectives )
        {
            if ( objective.Type == type )
                return true;
        }
        return false;
    }

    // Used to create guaranteed new Active Quest names that will pass overwrite
    // checks in Datastore.
    //
    // This is very hacky - it relies on knowledge of how the objective sets are
    // named to get the original quest type - but it works.  
    // Main reason for doing it this way is because we need unique quests for ToK.
    public string GetUniqueQuestName()
    {
        if( string.IsNullOrEmpty( Name ) )
            return null;

        // Assume that any name with two underscores in it
        // was generated automatically from a GameStaticDataVault quest.
        // In this case grab the first token - main category,
        // and tack the objectives onto the end.
        var splitName = Name.Split( '_' );
        var customQuestTag = splitName[ 0 ] + "_" + FlowType.ToString() + "_";
        
        foreach ( ActiveQuestObjective objective in Objectives )
        {
            // Null entries in the objectives array are skipped rather than added to the tag.
            if ( objective == null )
                continue;
            customQuestTag += objective.Type.ToString() + "_" + objective.Instruction + "_" + objective.TargetCount + "_";
        }

        customQuestTag += "ID";
        return customQuestTag;
    }

    /// <summary>
    /// Returns -1 for an empty name, or when the name has fewer than three underscore-separated
    /// tokens.
    /// </summary>
    public int GetStepNumberInChain()
    {
        if( string.IsNullOrEmpty( Name ) )
            return -1;

        string[] splitName = Name.Split( '_' );

        int stepNum = -1;
        try
        {
            // Drops the first five characters of the third token and parses the rest, so "abcde7"
            // gives 7. A token of five characters or fewer, or one with non-digits left over,
            // throws, and the catch turns that into -1.
            stepNum = Int32.Parse( splitName[ 2 ].Substring( 5 ) );
        }
        catch( Exception )
        {
            return -1;
        }

        return stepNum;
    }

    /// <summary>
    /// True when no objective is incomplete, which includes a set with no objectives.
    /// </summary>
    public bool Complete
    {
        get
        {
            foreach( ActiveQuestObjective objective in m_activeObjectives )
            {
                if( !objective.Complete )
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Follows array order, which is the template's order; returns null once every objective is
    /// complete.
    /// </summary>
    public ActiveQuestObjective FirstIncomplete
    {
        get
        {
            foreach( ActiveQuestObjective objective in m_activeObjectives )
            {
                if( !objective.Complete )
                {
                    return objective;
                }
            }

            return null;
        }
    }
}


public class QuestObjectivesSet
{
	private readonly QuestObjective[] m_objectives;
    private readonly QuestReward[] m_rewards;

	public QuestObjectivesSet()
	{
        // Leaves title, rewards and unlocked content null; the single dummy objective gives an
        // active set built from it one slot.
        m_objectives = new QuestObjective[] { new QuestObjectiveDummy( "Dummy" ) };
	}

	private QuestObjectivesSet( string objectiveTitle, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives, QuestReward[] rewards = null, GatedContentType[] unlockedContent = null, bool unique = true )
	{
        // Only the factory methods reach this constructor, and they pass unique as true unless
        // told otherwise.
        Unique = unique;

		TitleLabel = objectiveTitle;
		FlowType = flowType;
		UnlockedContent = unlockedContent;

		m_objectives = objectives;
	    m_rewards = rewards;
	}

    public bool Unique { get; set; }
    public QuestObjectivesSetFlowType FlowType { get; set; }
    public IconType IconType { get; set; }
    public string TitleLabel { get; private set; }
    public GatedContentType[] UnlockedContent { get; private set; }
	public QuestObjective[] Objectives { get { return m_objectives; } }
    public QuestReward[] Rewards { get { return m_rewards; } }

    public static QuestObjectivesSet Create( RealmState realmState, BattleSystemSetup.QuestSetup quest, GatedContentType[] unlockedContent, bool unique = true )
    {
        // Completing the quest always pays exactly one gold reward of the setup's
        // CompletionReward.
        QuestReward[] rewards = new QuestReward[] { new QuestReward( QuestRewardType.Gold, quest.CompletionReward ) };

        // MissionRepeats is read at the same index as MissionNames, so it must have at least as
        // many entries.
        QuestObjective[] objectives = new QuestObjective[ quest.MissionNames.Length ];
        for ( int iMission = 0; iMission < objectives.Length; iMission++ )
        {
            string name = quest.MissionNames[ iMission ];
            // The objective's display title comes from the mission setup's string ID, while Name
            // keeps the raw mission name used for the lookup.
            string missionTitle = realmState.GetMissionSetup( name ).NameStringID;
            objectives[ iMission ] = new QuestObjectiveWinBattle( missionTitle, quest.MissionRepeats[ iMission ] ) { Name = name, };
        }

        // Quests built from battle setups are always Ordered.
        return Create( quest.NameStringID, QuestObjectivesSetFlowType.Ordered, objectives, rewards, unlockedContent, unique );
    }

    public static QuestObjectivesSet Create( string instructionLabel, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives, IconType icon )
    {
        // IconType is set by the object initializer after construction, because the private
        // constructor has no icon parameter.
        return new QuestObjectivesSet( instructionLabel, flowType, objectives ) { IconType = icon };
    }

    public static QuestObjectivesSet Create( string instructionLabel, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives, QuestReward[] rewards, IconType icon )
    {
        return new QuestObjectivesSet( instructionLabel, flowType, objectives, rewards ) { IconType = icon };
    }

    public static QuestObjectivesSet Create( string questTitle, QuestObjectivesSetFlowType flowType, QuestObjective[] objectives, QuestReward[] rewards = null, GatedContentType[] unlockedContent = null, bool unique = true )
    {
        return new QuestObjectivesSet( questTitle, flowType, objectives, rewards, unlockedContent, unique );
    }
}
