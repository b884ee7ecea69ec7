/*
 * Runs a battle as a seeded, fixed-timestep simulation. Update steps it to match wall-clock time
 * or a target step, and each step updates the AI players before the battlefield. Every input that
 * shapes the outcome (seed, both military configs, consumables, and each order with its step) is
 * appended to a text recording. Snapshots of the step counter, random position and battlefield go
 * on a stack, so an order stamped in the past is applied by rewinding, running to its step,
 * executing it and replaying to the present. Merged soldier animation groups are cached per unit
 * type.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace KingdomsBattle
{
    public class BattleSimulation
    {
        public int TimestepIndex
        {
            get { return m_currentState.TimestepIndex; }
        }

        /// <summary>
        /// Write-only. The flag is stored in the simulation state, so rewinding restores it too.
        /// </summary>
        public bool EnableAIPlayers
        {
            set
            {
                m_currentState.EnableAIPlayers = value;
            }
        }

        public BattleSimulationGlobalSetup GlobalSettings { get; private set; }
        public BattleSimulationAISetup AISettings { get; private set; }
        public BattleSimulationChargeSetup ChargeSettings { get; private set; }
        public BattleSimulationRangeSetup RangeSettings { get; private set; }
        public BattleAnimSetup AnimationSettings { get; private set; }
        public BattleSystemSetup BattleSystemSettings { get; private set; }
        public BattlefieldModel Battlefield { get; private set; }
        public int RandomSeed { get; private set; }
        public RandomSequence Random { get; private set; }
        public BattleTriggerSender MetricsTriggerSender { get; private set; }
        public bool IsTutorial { get; private set; }
        public string UniqueId { get; private set; }

        /// <summary>
        /// Deserialized once from the constructor's strings; GetMilitaryConfig returns them by
        /// side.
        /// </summary>
        private readonly MilitaryConfig m_leftMilitaryConfig;
        private readonly MilitaryConfig m_rightMilitaryConfig;
        private readonly BattleOrderProcessor m_orderProcessor;

        /// <summary>
        /// Pausing records when the pause began. Resuming after steps have run rebases the start
        /// time so elapsed wall time matches the steps taken; for example, 50 steps of 0.02 s put
        /// it one second back. Before any step has run, the start time is shifted by the pause
        /// length instead.
        /// </summary>
        public bool Paused
        {
            get
            {
                return m_paused;
            }
            set
            {
                if (m_paused != value)
                {
                    if (value)
                        m_pauseStartTime = DateTime.Now;
                    else if (m_currentState.TimestepIndex != 0)
                        m_startTime = DateTime.Now - new TimeSpan((long)(m_currentState.TimestepIndex * GlobalSettings.TimestepAsDouble * 1e7));
                    else
                        m_startTime = m_startTime + (DateTime.Now - m_pauseStartTime);

                    m_paused = value;
                }
            }
        }

        private DateTime m_startTime;
        private DateTime m_pauseStartTime;
        private bool m_paused;

        /// <summary>
        /// Per-step state, copied by value into each snapshot.
        /// </summary>
        private struct SimulationState
        {
            public int TimestepIndex;
            public bool EnableAIPlayers;
        }

        /// <summary>
        /// One saved point on the timeline, restored by SetState.
        /// </summary>
        private class TimelineInfo
        {
            public SimulationState SimulationState;
            public int RandomNextIndex;
            public BattlefieldModel.TimelineInfo BattlefieldInfo;
        }

        private SimulationState m_currentState;

        private readonly Dictionary<UnitType, BattleAnimGroup> m_soldierAnimations = new Dictionary<UnitType, BattleAnimGroup>();
        /// <summary>
        /// Saved snapshots, newest on top; ProcessPastOrder pops back through them.
        /// </summary>
        private readonly Stack<TimelineInfo> m_savedStates = new Stack<TimelineInfo>();
        private readonly List<AIPlayer> m_aiPlayers = new List<AIPlayer>();
        /// <summary>
        /// Text log of every input, one line each, in the order applied.
        /// </summary>
        private readonly StringBuilder m_serverInputRecording;

        public delegate void ExecuteOrderCallback(string orderDescription, bool leftSide);
        public event ExecuteOrderCallback ExecuteOrderEvent;

        public BattleSimulation(
            bool debug,
            int randomSeed,
            BattleSimulationGlobalSetup globalSettings, BattleSimulationChargeSetup chargeSettings, BattleSimulationRangeSetup rangeSettings, BattleSimulationAISetup aiSettings, BattleSystemSetup battleSystemSettings, BattleAnimSetup animationSettings, string leftMilitaryConfigSerialized, string rightMilitaryConfigSerialized,
            BattleTriggerSender battleTriggerSender, bool isTutorial,
            int playerID, string playerName, bool isPVP = false)
        {
            UniqueId = CreateUniqueId(playerID);
            Vector2D.CreateRotations();

            m_currentState.TimestepIndex = 0;
            m_currentState.EnableAIPlayers = true;

            Random = new RandomSequence(randomSeed);
            int armyIdleTime = globalSettings.ArmyIdleTime;

            IsTutorial = isTutorial;
            MetricsTriggerSender = battleTriggerSender;

            // Starts paused. The setter only records the pause time here, and m_startTime is set
            // again below.
            Paused = true;
            RandomSeed = randomSeed;

            GlobalSettings = globalSettings;
            ChargeSettings = chargeSettings;
            RangeSettings = rangeSettings;
            AISettings = aiSettings;
            BattleSystemSettings = battleSystemSettings;
            AnimationSettings = animationSettings;
            m_leftMilitaryConfig = MilitaryConfig.Deserialize(leftMilitaryConfigSerialized);
            m_rightMilitaryConfig = MilitaryConfig.Deserialize(rightMilitaryConfigSerialized);
            Battlefield = new BattlefieldModel(this, m_leftMilitaryConfig, m_rightMilitaryConfig, armyIdleTime, isPVP);
            m_orderProcessor = new BattleOrderProcessor(Battlefield, isTutorial);

            // Only non-PvP battles get an AI, and only for the right side.
            if (!isPVP)
                CreateAIPlayer(SideType.Right);

            m_startTime = DateTime.Now;

            // Header lines are "Seed;", "Left;" and "Right;", each followed by its value.
            m_serverInputRecording = new StringBuilder();
            m_serverInputRecording.Append("Seed;");
            m_serverInputRecording.Append(randomSeed);
            m_serverInputRecording.Append(Environment.NewLine);
            m_serverInputRecording.Append("Left;");
            m_serverInputRecording.Append(leftMilitaryConfigSerialized);
            m_serverInputRecording.Append(Environment.NewLine);
            m_serverInputRecording.Append("Right;");
            m_serverInputRecording.Append(rightMilitaryConfigSerialized);
            m_serverInputRecording.Append(Environment.NewLine);
        }

        /// <summary>
        /// Adds a "Consumable;left;right" line using the values at call time, so both armies'
        /// consumables must already be set.
        /// </summary>
        public void OnConsumablesChosen()
        {
            m_serverInputRecording.Append("Consumable;");
            m_serverInputRecording.Append(Battlefield.LeftArmy.Consumable.ToString());
            m_serverInputRecording.Append(";");
            m_serverInputRecording.Append(Battlefield.RightArmy.Consumable.ToString());
            m_serverInputRecording.Append(Environment.NewLine);
        }

        public string GetInputRecording()
        {
            return m_serverInputRecording.ToString();
        }

        public void Destroy()
        {
        }

        public MilitaryConfig GetMilitaryConfig(bool leftSide)
        {
            return leftSide ? m_leftMilitaryConfig : m_rightMilitaryConfig;
        }

        public void CreateAIPlayer(SideType side)
        {
            AIPlayer player = AIPlayer.CreateAIPlayer(side == SideType.Left ? Battlefield.LeftArmy : Battlefield.RightArmy, this);
            m_aiPlayers.Add(player);
        }

        public void DestroyAllAIPlayers()
        {
            // With the list empty no AI updates run, and IsSideAIControlled reports false for both
            // sides.
            m_aiPlayers.Clear();
        }

        public bool IsSideAIControlled(SideType side)
        {
            foreach (AIPlayer player in m_aiPlayers)
                if (player.Side == side)
                    return true;

            return false;
        }

        public delegate void TimestepCallback();

        /// <summary>
        /// Runs steps from the current index up to, but not including, the target; a target at or
        /// below the current index does nothing.
        /// </summary>
        public void Update(int tostartOfTimeStep, TimestepCallback callback = null)
        {
            for (int i = m_currentState.TimestepIndex; i < tostartOfTimeStep; ++i)
                TimestepUpdateOne(callback);
        }

        public void Update(TimestepCallback callback = null, bool strictRealtime = false)
        {
            if (Paused)
                return;

            TimeSpan timeSinceStart = DateTime.Now - m_startTime;
            double elapsedTime = timeSinceStart.Ticks / 1e7;

            // The target step is elapsed time divided by the timestep, rounded up.
            int nextTimestepIndex = (int)Math.Ceiling(elapsedTime / GlobalSettings.TimestepAsDouble);

            if (!strictRealtime)
            {
                double dt = (nextTimestepIndex - m_currentState.TimestepIndex) * GlobalSettings.TimestepAsDouble;

                // When more than one second behind, the start time moves forward by the backlog
                // and no steps run, so the lag is dropped rather than caught up. Example: at step
                // 100 with 0.02 s steps and 3.5 s elapsed, target 175 is 1.5 s ahead, so start
                // moves 1.5 s later and the next call targets about step 100.
                if (dt > 1.0)
                {
                    long ticksToChange = (long)(dt * 1e7);
                    m_startTime = m_startTime + new TimeSpan(ticksToChange);
                    nextTimestepIndex = m_currentState.TimestepIndex;
                }
            }

            Update(nextTimestepIndex, callback);
        }

        /// <summary>
        /// Logs "step;True|False;description" before notifying listeners and executing the order.
        /// </summary>
        public void ExecuteOrder(string orderDescription, bool leftSide, bool clearAndSaveState = false)
        {
            m_serverInputRecording.Append(m_currentState.TimestepIndex);
            m_serverInputRecording.Append(";");
            m_serverInputRecording.Append(leftSide ? "True" : "False");
            m_serverInputRecording.Append(";");
            m_serverInputRecording.Append(orderDescription);
            m_serverInputRecording.Append(Environment.NewLine);

            if (ExecuteOrderEvent != null)
                ExecuteOrderEvent(orderDescription, leftSide);

            m_orderProcessor.ExecuteOrder(orderDescription, leftSide);

            // Clearing, then saving after the order, discards older snapshots and makes the new
            // one include the order's effect.
            if (clearAndSaveState)
            {
                m_savedStates.Clear();
                SaveState();
            }
        }

        public void SaveState()
        {
            m_savedStates.Push(GetTimelineInfo());
        }

        /// <summary>
        /// Discards snapshots until it finds one at or before the order's timestamp; if the stack
        /// empties first, Pop throws.
        /// </summary>
        public void ProcessPastOrder(BattleOrder order)
        {
            TimelineInfo info;

            do
            {
                info = m_savedStates.Pop();
            }
            while (info.SimulationState.TimestepIndex > order.TimeStamp);

            int originalTimestep = m_currentState.TimestepIndex;

            SetState(info);
            // Running to the order's step first makes ExecuteOrder log and apply the order at that
            // step.
            Update(order.TimeStamp);
            ExecuteOrder(order.Description, order.LeftSide, clearAndSaveState: true);
            Update(originalTimestep);
        }

        /// <summary>
        /// Cached per unit type, so the first unit of a type decides the merged group for every
        /// unit of that type.
        /// </summary>
        public BattleAnimGroup GetSoldierAnimations(UnitModel unitModel)
        {
            if (!m_soldierAnimations.ContainsKey(unitModel.Type))
            {
                // Argument order matters: later non-null categories override earlier ones, so Flee
                // wins over Ranged, and so on back to Attack.
                var animations = CreateFullAnimationGroup(AnimationSettings.GetGroup(unitModel.AttackGroupType), AnimationSettings.GetGroup(unitModel.DefendGroupType), AnimationSettings.GetGroup(unitModel.LocomoGroupType), AnimationSettings.GetGroup(unitModel.MeleeLocomoGroupType), AnimationSettings.GetGroup(unitModel.RangedGroupType), AnimationSettings.GetGroup(unitModel.FleeGroupType));
                m_soldierAnimations.Add(unitModel.Type, animations);
            }

            return m_soldierAnimations[unitModel.Type];
        }

        public override string ToString()
        {
            return m_currentState.TimestepIndex + " " + (m_currentState.EnableAIPlayers ? "t" : "f");
        }

        /// <summary>
        /// Tick count since system start joined to the player ID, e.g. "123456_7".
        /// </summary>
        private string CreateUniqueId(int playerID)
        {
            int ticks = Environment.TickCount;
            return ticks + "_" + playerID;
        }

        /// <summary>
        /// Captures the state struct by value, plus the random sequence position and a battlefield
        /// snapshot; SetState restores all three.
        /// </summary>
        private TimelineInfo GetTimelineInfo()
        {
            return new TimelineInfo
            {
                SimulationState = m_currentState,
                RandomNextIndex = Random.NextIndex,
                BattlefieldInfo = Battlefield.GetTimelineInfo()
            };
        }

        private void SetState(TimelineInfo timelineInfo)
        {
            m_currentState = timelineInfo.SimulationState;
            Random.NextIndex = timelineInfo.RandomNextIndex;
            Battlefield.SetTimelineInfo(timelineInfo.BattlefieldInfo);
        }

        /// <summary>
        /// Order within a step: callback, AI players, battlefield update with the index of the step
        /// being run, then the index advances.
        /// </summary>
        private void TimestepUpdateOne(TimestepCallback callback = null)
        {
            if (callback != null)
                callback();

            Fixed32 dt = GlobalSettings.TimestepAsFixed32;

            if (m_currentState.EnableAIPlayers)
                foreach (AIPlayer player in m_aiPlayers)
                    player.TimestepUpdate(dt);

            Battlefield.Update(dt, m_currentState.TimestepIndex);

            m_currentState.TimestepIndex++;
        }

        public AIPlayer GetAIPlayer(SideType side)
        {
            foreach (AIPlayer player in m_aiPlayers)
                if (player.Side == side)
                    return player;
            return null;
        }

        /// <summary>
        /// Merges the source groups slot by slot into a new group. Null groups and null categories
        /// are skipped, and a later non-null category replaces an earlier one. Category objects are
        /// shared by reference, not copied.
        /// </summary>
        private static BattleAnimGroup CreateFullAnimationGroup(params BattleAnimGroup[] sourceGroups)
        {
            var parsedGroup = new BattleAnimGroup();

            foreach (var group in sourceGroups)
            {
                if (group == null)
                    continue;

                for (int i = 0; i < (int)BattleAnimCategoryType.Count; ++i)
                {
                    if (group.Categories[i] != null)
                        parsedGroup.Categories[i] = group.Categories[i];
                }
            }

            return parsedGroup;
        }
    }
}
