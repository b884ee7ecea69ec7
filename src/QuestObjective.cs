/*
 * Defines a quest objective: the parameters of one goal and the rules deciding when a game action
 * advances it. The parameters are a target cell, a count, cell and mobile types, and one
 * multi-purpose integer. Progress is not kept here; each subclass's HandleGameAction reads and
 * updates the Counter and Complete of the ActiveQuestObjective passed to it. Create maps a
 * QuestObjectiveType to a subclass, hands that subclass's constructor the caller's raw data array,
 * and then stamps Type. Serialize and Initialise write and read the same eight fields in the same
 * order, so a change to one must be mirrored in the other.
 */
using System.IO;

    public abstract class QuestObjective
    {
        /// <summary>
        /// The label is stored unchanged as Instruction. X and Y start at -1, which the construct
        /// objective reads as "any cell" and ActionCell turns into no cell.
        /// </summary>
        protected QuestObjective( string instructionLabel )
        {
            Instruction = instructionLabel;
            X = Y = -1;
        }

        /// <summary>
        /// One integer shared by every typed view below, from ResourceType and StatType to
        /// TargetLevel and ExchangeAmount. Writing any one view replaces the value all the others
        /// read, so an objective can keep only one of these meanings at a time. MissionDifficulty
        /// and BattleType are the exception: they pack into separate 16-bit halves. Serialize
        /// writes the raw integer, whichever view set it.
        /// </summary>
        private int m_handyVar;

        /// <summary>
        /// An empty or null Name is written as the literal NoName and comes back as that text after
        /// Initialise.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set by Create only after the subclass constructor returns, so constructors see the
        /// default value. Serialize and Initialise neither write nor read it.
        /// </summary>
        public QuestObjectiveType Type { get; protected set; }

        /// <summary>
        /// Shares storage with Instruction: setting 25 stores the text "25", and reading parses
        /// Instruction back. int.Parse therefore throws FormatException whenever Instruction holds
        /// non-numeric text such as an instruction label.
        /// </summary>
        public int HonorValue { get { return int.Parse( Instruction ); } set { Instruction = value.ToString(); } }

        /// <summary>
        /// Holds either the constructor's label or, when HonorValue is used, a decimal number.
        /// Empty text is serialized as NoDetails.
        /// </summary>
        public string Instruction { get; protected set; }

        /// <summary>
        /// Target cell coordinates, -1 when the objective has no particular cell. Both are clamped
        /// to 0 in the checksum.
        /// </summary>
        public int X { get; protected set; }

        public int Y { get; protected set; }

        /// <summary>
        /// Number of counted events the objective needs. Subclasses compare Counter against it, and
        /// several cap Counter at it.
        /// </summary>
        public int TargetCount { get; protected set; }

        /// <summary>
        /// Written by enum name and read back with Enum.Parse. It also feeds the checksum from bit
        /// 32.
        /// </summary>
        public KingdomsRealm.MobileType MobileType { get; protected set; }

        /// <summary>
        /// Used by subclasses as a filter; AssignUnitFrom and RecruitUnitFrom treat None as "any
        /// type".
        /// </summary>
        public GridCellType CellType { get; protected set; }

        /// <summary>
        /// Each enum view is a plain cast of m_handyVar. Reading ResourceType on an objective that
        /// stored a StatType yields whichever ResourceType has that number.
        /// </summary>
        public ResourceType ResourceType { get { return (ResourceType)m_handyVar; } protected set { m_handyVar = (int)value; } }

        public StatType StatType { get { return (StatType)m_handyVar; } protected set { m_handyVar = (int)value; } }

        public MasterType MasterType { get { return (MasterType)m_handyVar; } protected set { m_handyVar = (int)value; } }

        public DifficultyType DifficultyType { get { return (DifficultyType)m_handyVar; } protected set { m_handyVar = (int)value; } }

        /// <summary>
        /// The integer views all return the same raw value, so TrackAttemptsLimit, TargetRank,
        /// TargetLevel and the others of one objective are always equal.
        /// </summary>
        public int TrackAttemptsLimit { get { return m_handyVar; } protected set { m_handyVar = value; } }

        public int ArtilleryCount { get { return m_handyVar; } protected set { m_handyVar = value; } }

        public int TargetRank { get { return m_handyVar; } protected set { m_handyVar = value; } }

        public int TargetLength { get { return m_handyVar; } protected set { m_handyVar = value; } }

        public int RegionIndex { get { return m_handyVar; } protected set { m_handyVar = value; } }

        public int TargetLevel { get { return m_handyVar; } protected set { m_handyVar = value; } }

        public int ExchangeAmount { get { return m_handyVar; } protected set { m_handyVar = value; } }

        /// <summary>
        /// Occupies the upper 16 bits. The setter ORs value &lt;&lt; 16 into the existing bits
        /// without clearing them, so it combines with a BattleType set before or after it. Upper
        /// bits already set stay set if it is assigned twice.
        /// </summary>
        public int MissionDifficulty { get { return m_handyVar >> 16; } protected set { m_handyVar |= value << 16; } }

        /// <summary>
        /// Occupies the lower 16 bits and is masked on read. Example: MissionDifficulty 2 and a
        /// BattleType numbered 3 give m_handyVar = (2 &lt;&lt; 16) | 3 = 131075; reading gives
        /// 131075 &gt;&gt; 16 = 2 and 131075 &amp; 0xFFFF = 3. The setter ORs the whole enum value,
        /// so a value above 0xFFFF would reach the difficulty bits.
        /// </summary>
        public BattleType BattleType { get { return (BattleType)( m_handyVar & 0xFFFF ); } protected set { m_handyVar |= (int)value; } }

        /// <summary>
        /// Packs the objective's parameters into one 64-bit value: X from bit 56, Y from bit 48,
        /// MobileType from bit 32, CellType from bit 24, and TargetCount in the low 32 bits.
        /// Negative X, Y or TargetCount are clamped to 0 first, so X = -1 and X = 0 give the same
        /// result. Example: X 3, Y 5, both types 0 and TargetCount 10 give (3 &lt;&lt; 56) | (5
        /// &lt;&lt; 48) | 10. m_handyVar, Name and Instruction do not contribute.
        /// </summary>
        public ulong ParamatersCheckSum { get { return ( (ulong)System.Math.Max( 0, X ) << 56 ) | ( (ulong)System.Math.Max( 0, Y ) << 48 ) | ( (ulong)MobileType << 32 ) | ( (ulong)CellType << 24 ) | (uint)System.Math.Max( 0, TargetCount ); } }

        /// <summary>
        /// Reached through ActiveQuestObjective.OnBecameActive, whose Complete flag takes this
        /// result. The base answers false, meaning not yet met; an override may inspect realmState
        /// and return true to complete the objective at once.
        /// </summary>
        public virtual bool OnBecameActive( KingdomsRealm.RealmState realmState, ActiveQuestObjective activeQuest )
        {
            return false;
        }

        /// <summary>
        /// Looks up the hex cell at (X, Y) only when X is positive. For the default -1, or for 0,
        /// it returns null without touching the grid.
        /// </summary>
        public KingdomsRealm.GridCell ActionCell( KingdomsRealm.RealmState realmState )
        {
            return X > 0 ? realmState.HexGrid.GetCell( X, Y ) : null;
        }

        /// <summary>
        /// Picks the subclass for objectiveType and forwards the label and the raw data array. Each
        /// subclass constructor interprets the array's layout itself; for example, Construct reads
        /// a cell type, then optional coordinates and a count. Constructors unbox elements with
        /// direct casts, so an element boxed as a different type throws InvalidCastException. A
        /// type with no case returns null.
        /// </summary>
        public static QuestObjective Create( string instructionLabel, QuestObjectiveType objectiveType, params object[] data )
        {
            QuestObjective realmObjective = null;
            // Some cases map to classes whose names differ from the enum member:
            // PlayTutorialBattle, FellTrees, HarvestCrops and PerformExchange. Search by the class
            // name when tracing one of these.
            switch ( objectiveType )
            {
                case QuestObjectiveType.SetupAvatar:
                    realmObjective = new QuestObjectiveSetupAvatar( instructionLabel, data );
                    break;
                case QuestObjectiveType.PlayTutorialBattle:
                    realmObjective = new QuestObjectiveWinTutorialBattle( instructionLabel, data );
                    break;
                case QuestObjectiveType.Clear:
                    realmObjective = new QuestObjectiveClear( instructionLabel, data );
                    break;
                case QuestObjectiveType.PlayMissions:
                    realmObjective = new QuestObjectivePlayMissions( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinBattleQuest:
                    realmObjective = new QuestObjectiveWinBattleQuest( instructionLabel, data );
                    break;
                case QuestObjectiveType.PlayDuel:
                    realmObjective = new QuestObjectivePlayDuel( instructionLabel, data );
                    break;
                case QuestObjectiveType.FillArmy:
                    realmObjective = new QuestObjectiveFillArmy( instructionLabel, data );
                    break;
                case QuestObjectiveType.CatchFish:
                    realmObjective = new QuestObjectiveCatchFish( instructionLabel, data );
                    break;
                case QuestObjectiveType.TrawlFish:
                    realmObjective = new QuestObjectiveTrawlFish( instructionLabel, data );
                    break;
                case QuestObjectiveType.GatherBoulders:
                    realmObjective = new QuestObjectiveGatherBoulders( instructionLabel, data );
                    break;
                case QuestObjectiveType.GatherDeadWood:
                    realmObjective = new QuestObjectiveGatherDeadWood( instructionLabel, data );
                    break;
                case QuestObjectiveType.SlayUnits:
                    realmObjective = new QuestObjectiveSlayUnits( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinBattle:
                    realmObjective = new QuestObjectiveWinBattle( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinNumberOfBattles:
                    realmObjective = new QuestObjectiveWinNumberOfBattles( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinMissionsOfDifficultyType:
                    realmObjective = new QuestObjectiveWinMissionsOfDifficultyType( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinConsecutiveBattlesOfDifficultyType:
                    realmObjective = new QuestObjectiveWinConsecutiveBattlesOfDifficultyType( instructionLabel, data );
                    break;
                case QuestObjectiveType.PayRaiderInvaderTributes:
                    realmObjective = new QuestObjectivePayRaiderInvaderTributes( instructionLabel, data );
                    break;
                case QuestObjectiveType.CraftItems:
                    realmObjective = new QuestObjectiveCraftItems( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinBattlesWithArtillery:
                    realmObjective = new QuestObjectiveWinBattlesWithArtillery( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinBattlesWithoutCavalry:
                    realmObjective = new QuestObjectiveWinBattlesWithoutCavalry( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinBattlesWithoutKnights:
                    realmObjective = new QuestObjectiveWinBattlesWithoutKnights( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinBattlesWithoutRanged:
                    realmObjective = new QuestObjectiveWinBattlesWithoutRanged( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinBattlesWithoutOrders:
                    realmObjective = new QuestObjectiveWinBattlesWithoutOrders( instructionLabel, data );
                    break;
                case QuestObjectiveType.ExpandRealm:
                    realmObjective = new QuestObjectiveExpandRealm( instructionLabel, data );
                    break;
                case QuestObjectiveType.Construct:
                    realmObjective = new QuestObjectiveConstruct( instructionLabel, data );
                    break;
                case QuestObjectiveType.MobileConstruction:
                    realmObjective = new QuestObjectiveMobileConstruction( instructionLabel, data );
                    break;
                case QuestObjectiveType.TakePickup:
                    realmObjective = new QuestObjectiveTakePickup( instructionLabel, data );
                    break;
                case QuestObjectiveType.AssignWorker:
                    realmObjective = new QuestObjectiveAssignWorker( instructionLabel, data );
                    break;
                case QuestObjectiveType.ReplaceWorker:
                    realmObjective = new QuestObjectiveReplaceWorker( instructionLabel, data );
                    break;
                case QuestObjectiveType.TrainWorkers:
                    realmObjective = new QuestObjectiveTrainWorkers( instructionLabel, data );
                    break;
                case QuestObjectiveType.FellTrees:
                    realmObjective = new QuestObjectiveForestChopped( instructionLabel, data );
                    break;
                case QuestObjectiveType.ConnectWatchTower:
                    realmObjective = new QuestObjectiveConnectWatchTower( instructionLabel, data );
                    break;
                case QuestObjectiveType.RecruitUnitFrom:
                    realmObjective = new QuestObjectiveRecruitUnitFrom( instructionLabel, data );
                    break;
                case QuestObjectiveType.AssignUnitFrom:
                    realmObjective = new QuestObjectiveAssignUnitFrom( instructionLabel, data );
                    break;
                case QuestObjectiveType.MineRocks:
                    realmObjective = new QuestObjectiveMineRocks( instructionLabel, data );
                    break;
                case QuestObjectiveType.RushCollection:
                    realmObjective = new QuestObjectiveRushCollection( instructionLabel, data );
                    break;
                case QuestObjectiveType.RecruitWorkers:
                    realmObjective = new QuestObjectiveRecruitWorkers( instructionLabel, data );
                    break;
                case QuestObjectiveType.RecruitSkilledWorkers:
                    realmObjective = new QuestObjectiveRecruitSkilledWorkers( instructionLabel, data );
                    break;
                case QuestObjectiveType.StaffBuilding:
                    realmObjective = new QuestObjectiveStaffBuilding( instructionLabel, data );
                    break;
                case QuestObjectiveType.PerformExchange:
                    realmObjective = new QuestObjectivePerformMarketExchange( instructionLabel, data );
                    break;
                case QuestObjectiveType.PurchaseGrazers:
                    realmObjective = new QuestObjectivePurchaseGrazers( instructionLabel, data );
                    break;
                case QuestObjectiveType.ShearSheep:
                    realmObjective = new QuestObjectiveShearSheep( instructionLabel, data );
                    break;
                case QuestObjectiveType.ButcherSheep:
                    realmObjective = new QuestObjectiveButcherSheep( instructionLabel, data );
                    break;
                case QuestObjectiveType.TradeCattle:
                    realmObjective = new QuestObjectiveTradeCattle( instructionLabel, data );
                    break;
                case QuestObjectiveType.SkinCattle:
                    realmObjective = new QuestObjectiveSkinCattle( instructionLabel, data );
                    break;
                case QuestObjectiveType.ConnectTowns:
                    realmObjective = new QuestObjectiveConnectTowns( instructionLabel, data );
                    break;
                case QuestObjectiveType.UpgradeBuilding:
                    realmObjective = new QuestObjectiveUpgradeBuilding( instructionLabel, data );
                    break;
                case QuestObjectiveType.HarvestCrops:
                    realmObjective = new QuestObjectiveCropHarvested( instructionLabel, data );
                    break;
                case QuestObjectiveType.CollectResources:
                    realmObjective = new QuestObjectiveCollectResources( instructionLabel, data );
                    break;
                case QuestObjectiveType.DiscoverAllRegions:
                    realmObjective = new QuestObjectiveDiscoverAllRegions( instructionLabel, data );
                    break;
                case QuestObjectiveType.UnlockPower:
                    realmObjective = new QuestObjectiveUnlockPower( instructionLabel, data );
                    break;
                case QuestObjectiveType.AssignPower:
                    realmObjective = new QuestObjectiveAssignPower( instructionLabel, data );
                    break;
                case QuestObjectiveType.UpgradeUnitRank:
                    realmObjective = new QuestObjectiveUpgradeUnitRank( instructionLabel, data );
                    break;
                case QuestObjectiveType.UpgradeUnitStat:
                    realmObjective = new QuestObjectiveUpgradeUnitStat( instructionLabel, data );
                    break;
                case QuestObjectiveType.ChooseUnitSkill:
                    realmObjective = new QuestObjectiveChooseUnitSkill( instructionLabel, data );
                    break;
                case QuestObjectiveType.BeginMasterObjective:
                    realmObjective = new QuestObjectiveBeginMasterObjective( instructionLabel, data );
                    break;
                case QuestObjectiveType.OpenRegion:
                    realmObjective = new QuestObjectiveOpenRegion( instructionLabel, data );
                    break;
                case QuestObjectiveType.Challenge:
                    realmObjective = new QuestObjectiveChallenge( instructionLabel, data );
                    break;
                case QuestObjectiveType.WinThroneWar:
                    realmObjective = new QuestObjectiveWinThroneWar( instructionLabel, data );
                    break;
                case QuestObjectiveType.BuyBattleConsumable:
                    realmObjective = new QuestObjectiveBuyBattleConsumable( instructionLabel, data );
                    break;
                case QuestObjectiveType.TrackHuntingPrey:
                    realmObjective = new QuestObjectiveTrackHuntingPrey( instructionLabel, data );
                    break;
                case QuestObjectiveType.TrackHuntingPreyLimitedAttempts:
                    realmObjective = new QuestObjectiveTrackHuntingPreyLimitedAttempts( instructionLabel, data );
                    break;
                case QuestObjectiveType.ObtainBattleRewards:
                    realmObjective = new QuestObjectiveObtainBattleRewards( instructionLabel, data );
                    break;
                case QuestObjectiveType.CompleteMasterDemands:
                    realmObjective = new QuestObjectiveCompleteMasterDemands( instructionLabel, data );
                    break;
                case QuestObjectiveType.DiscoverTomb:
                    realmObjective = new QuestObjectiveDiscoverTomb( instructionLabel, data );
                    break;
                case QuestObjectiveType.FindDeposits:
                    realmObjective = new QuestObjectiveFindDeposits( instructionLabel, data );
                    break;
                case QuestObjectiveType.FillDam:
                    realmObjective = new QuestObjectiveFillDam( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveUnitWithSkillRank:
                    realmObjective = new QuestObjectiveHaveUnitWithSkillRank( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveBuildings:
                    realmObjective = new QuestObjectiveHaveBuildings( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveActiveBuildings:
                    realmObjective = new QuestObjectiveHaveActiveBuildings( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveBuildingsFullOfCraftsmen:
                    realmObjective = new QuestObjectiveHaveBuildingsFullOfCraftsmen( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveUnitsInArmy:
                    realmObjective = new QuestObjectiveHaveUnitsInArmy( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveUnitOfRank:
                    realmObjective = new QuestObjectiveHaveUnitOfRank( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveBridgeOfLength:
                    realmObjective = new QuestObjectiveHaveBridgeOfLength( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveBuildingsOfRank:
                    realmObjective = new QuestObjectiveHaveBuildingsOfRank( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveBuildingsWithNeighboursBonus:
                    realmObjective = new QuestObjectiveHaveBuildingsWithNeighboursBonus( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveWalls:
                    realmObjective = new QuestObjectiveHaveWalls( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveResources:
                    realmObjective = new QuestObjectiveHaveResources( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveTownBuildingsOfRank:
                    realmObjective = new QuestObjectiveHaveTownBuildingsOfRank( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveConnectedTowns:
                    realmObjective = new QuestObjectiveHaveConnectedTowns( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveFullHerds:
                    realmObjective = new QuestObjectiveHaveFullHerds( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveOpenedRegion:
                    realmObjective = new QuestObjectiveHaveOpenedRegion( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveReachedLevel:
                    realmObjective = new QuestObjectiveHaveReachedLevel( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveCompletedBattleQuests:
                    realmObjective = new QuestObjectiveHaveCompletedBattleQuests( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveCompletedAllMasterDemands:
                    realmObjective = new QuestObjectiveHaveCompletedAllMasterDemands( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveReachedPVPRank:
                    realmObjective = new QuestObjectiveHaveReachedPVPRank( instructionLabel, data );
                    break;
                case QuestObjectiveType.PerformProspects:
                    realmObjective = new QuestObjectivePerformProspects( instructionLabel, data );
                    break;
                case QuestObjectiveType.HaveIrrigatedCells:
                    realmObjective = new QuestObjectiveHaveIrrigatedCells( instructionLabel, data );
                    break;
                case QuestObjectiveType.MakePerfectCharges:
                    realmObjective = new QuestObjectiveMakePerfectCharges( instructionLabel, data );
                    break;
                case QuestObjectiveType.KillUnitsWithArtillery:
                    realmObjective = new QuestObjectiveKillUnitsWithArtillery( instructionLabel, data );
                    break;
            }

            // Type is stamped after construction, so no constructor can rely on it. The null check
            // covers types with no case.
            if ( realmObjective != null )
            {
                realmObjective.Type = objectiveType;
            }

            return realmObjective;
        }

        /// <summary>
        /// Writes eight tokens, each followed by a space: Name, Instruction, TargetCount, X, Y,
        /// MobileType and CellType by enum name, then the raw m_handyVar. Placeholders stand in for
        /// an empty Name or Instruction, so no field is written as empty text. The version argument
        /// is unused here but is passed to overrides. Example: an unnamed objective labelled Build
        /// with TargetCount 2, X = Y = -1 and m_handyVar 0 starts "NoName Build 2 -1 -1 ".
        /// </summary>
        public virtual string Serialize( int version )
        {
            return string.Format( "{0} {1} {2} {3} {4} {5} {6} {7} ",
                ( !string.IsNullOrEmpty( Name ) ? Name : "NoName" ),
                ( !string.IsNullOrEmpty( Instruction ) ? Instruction : "NoDetails" ),
                TargetCount,
                X,
                Y,
                MobileType,
                CellType,
                m_handyVar
                );
        }

        /// <summary>
        /// Reads the fields back in the order Serialize writes them. Enum.Parse accepts the names
        /// Serialize writes, as well as numbers. A malformed token throws from int.Parse or
        /// Enum.Parse, leaving the fields read before it already overwritten. Type is not restored.
        /// </summary>
        public virtual void Initialise( TextReader reader, int version )
        {
            Name = ParsingHelpers.ReadWord( reader );
            Instruction = ParsingHelpers.ReadWord( reader );
            TargetCount = int.Parse( ParsingHelpers.ReadWord( reader ) );
            X = int.Parse( ParsingHelpers.ReadWord( reader ) );
            Y = int.Parse( ParsingHelpers.ReadWord( reader ) );
            MobileType = (KingdomsRealm.MobileType)System.Enum.Parse( typeof( KingdomsRealm.MobileType ), ParsingHelpers.ReadWord( reader ) );
            CellType = (GridCellType)System.Enum.Parse( typeof( GridCellType ), ParsingHelpers.ReadWord( reader ) );
            m_handyVar = int.Parse( ParsingHelpers.ReadWord( reader ) );
        }

        /// <summary>
        /// Called per game action with the active copy's progress as state. Implementations update
        /// state.Counter and state.Complete and return the resulting completion flag.
        /// </summary>
        public abstract bool HandleGameAction( GameAction action, KingdomsRealm.RealmState realmState, ActiveQuestObjective state, ActiveQuestObjectivesSet activeObjectivesSet );
    }
