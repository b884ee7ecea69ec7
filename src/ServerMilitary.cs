/*
 * Edits a player's MilitaryConfig. It adds units with the next free ID and six empty equipment
 * slots, and adds or removes masteries without creating duplicates. It also replaces the army and
 * power assignments, but only after validation. The Try methods return false and leave the config
 * untouched on invalid input. On success they report which entries are new compared with the
 * previous assignment.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;

public class ServerMilitary
{
    public readonly BattleSystemSetup BattleSystemSettings;

    private readonly MilitaryConfig m_config;

    public ServerMilitary( BattleSystemSetup battleSystemSettings, MilitaryConfig config )
    {
        m_config = config;
        BattleSystemSettings = battleSystemSettings;
    }

    public MilitaryConfig.Unit AddUnit( UnitType unitType, int unitTier, int cellX, int cellY, int startingExperience = 0 )
    {
        MilitaryConfig.Unit unit = new MilitaryConfig.Unit
        {
            ID = UniqueID,
            Type = unitType,
            TierIndex = unitTier,
            GridCellX = cellX,
            GridCellY = cellY,
            IsDisconnected = cellX < 0 || cellY < 0,
            Experience = startingExperience,
        };

        // Slots 0 through 5 are cleared to None.
        for ( int itemSlot = 0; itemSlot < 6; ++itemSlot )
        {
            unit.EquipItemInSlot( itemSlot, EquipmentItemType.None );
        }

        // UniqueID reads the available units, so after this add the next call gets a higher ID.
        m_config.AddUnitToAvailableUnits( unit );

        return unit;
    }

    public void AddMaster( MasterType master )
    {
        if( !m_config.HasMastery( master ) )
        {
            m_config.AddMastery( master );
        }
    }

    public void RemoveMaster( MasterType master )
    {
        if( m_config.HasMastery( master ) )
        {
            m_config.RemoveMastery( master );
        }
    }

    public bool TrySetArmyConfig( MilitaryConfig.ArmyUnitConfig[] armyConfig, out List<MilitaryConfig.ArmyUnitConfig> unitsAdded, GatedContent gatedContent )
    {
        unitsAdded = new List<MilitaryConfig.ArmyUnitConfig>();
        // Locked cells come from gated content, so validity depends on what the player has
        // unlocked.
        var lockedCells = MilitaryConfig.GetLockedArmySlots( gatedContent );
        if( !m_config.IsValidArmyConfig( armyConfig, lockedCells ) )
        {
            return false;
        }

        var oldAssignedUnits = m_config.GetAssignedUnits();
        var newAssignedUnits = new List<MilitaryConfig.ArmyUnitConfig>( armyConfig );

        foreach( var newAssignedUnit in newAssignedUnits )
        {
            // Contains uses ArmyUnitConfig equality, so an entry counts as added unless an equal
            // entry was already assigned.
            if( !oldAssignedUnits.Contains( newAssignedUnit ) )
            {
                unitsAdded.Add( newAssignedUnit );
            }
        }

        // On the failure path nothing reaches this point, so unitsAdded stays empty and the old
        // assignment remains.
        m_config.SetAssignedUnits( newAssignedUnits );
        return true;
    }


    public List<MilitaryConfig.PowerConfig> PowersConfig { get { return m_config.GetAssignedPowers(); } }

    public bool TrySetPowerConfig( List<MilitaryConfig.PowerConfig> powerConfigs, out List<PowerType> addedPowerTypes )
    {
        addedPowerTypes = new List<PowerType>();
        if( HasInvalidPower( powerConfigs ) )
        {
            return false;
        }

        // Must run before SetAssignedPowers; afterwards every type would already count as assigned
        // and nothing would be reported as added.
        foreach( var powerConfig in powerConfigs )
        {
            if( !m_config.HasAssignedPower( powerConfig.Type ) )
            {
                addedPowerTypes.Add( powerConfig.Type );
            }
        }

        m_config.SetAssignedPowers( powerConfigs );
        return true;
    }

    public UnitType GetUnitType( int id )
    {
        MilitaryConfig.Unit unit = m_config.GetUnit( id );
        return unit != null ? unit.Type : UnitType.None;
    }

    /// <summary>
    /// Largest ID among available units plus one, e.g. IDs 2 and 5 give 6 and no units give 1; gaps
    /// are never reused.
    /// </summary>
    int UniqueID
    {
        get
        {
            int maxID = 0;

            foreach( var unit in m_config.GetAvailableUnits() )
            {
                maxID = Math.Max( maxID, unit.ID );
            }

            return maxID + 1;
        }
    }

    /// <summary>
    /// True if any non-None power type appears more than once, or any non-None type is not unlocked
    /// in the config; None entries always pass.
    /// </summary>
    bool HasInvalidPower( List<MilitaryConfig.PowerConfig> powerConfigs )
    {
        foreach( var powerConfig in powerConfigs )
        {
            int numOfMatches = 0;
            foreach( var checkConfig in powerConfigs )
            {
                // The comparison is by power type, so two entries of the same non-None type count
                // as a duplicate; empty slots may repeat.
                if( powerConfig.Type != PowerType.None && powerConfig.Type == checkConfig.Type )
                    ++numOfMatches;
            }

            if( numOfMatches > 1 )
            {
                return true;
            }
        }

        // Runs only after the duplicate check passes, so a list is rejected as soon as either rule
        // fails.
        foreach( MilitaryConfig.PowerConfig power in powerConfigs )
        {
            if( power.Type != PowerType.None && !m_config.IsPowerUnlocked( power.Type ) )
            {
                return true;
            }
        }

        return false;
    }
}
