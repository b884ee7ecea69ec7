/*
 * Client-side state for a collection of active realm quests. TryShowQuestReports offers the
 * rewards of the first complete, pending quest the advisor accepts and remembers it.
 * OnCelebrationPanelDismissed then issues its rewards-collected order and forgets it. Initialise
 * clears the pending flag of any loaded quest named by the realm state's active rewards label.
 */
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientRealmQuests : SharedRealmQuests
    {
        private ActiveQuestObjectivesSet m_questOffering;

        public ClientRealmQuests(ClientRealmState realmState) : base(realmState)
        {
        }

        public void OnCelebrationPanelDismissed()
        {
            if (m_questOffering != null)
            {
                ClientRealmState.IssueQuestRewardsCollectedOrder(m_questOffering.Name);
                m_questOffering = null;
            }
        }

        public override void Initialise(TextReader reader)
        {
            base.Initialise(reader);

            if (m_activeRealmQuests != null)
            {
                foreach (var activeRealmQuest in m_activeRealmQuests)
                {
                    if (ClientRealmState.ActiveRewardsQuestNameLabel == activeRealmQuest.Name && activeRealmQuest.RewardsPending)
                    {
                        activeRealmQuest.RewardsPending = false;
                    }
                }
            }
        }

        public ulong StateValue
        {
            get
            {
                if (m_activeRealmQuests == null)
                    return 0UL;

                // The quest count starts at bit 48, then summed per-quest values are ORed in:
                // collected from bit 32, time from 16, total unshifted. E.g. two quests collecting
                // 1 and 2 give count 2 and collected sum 3.
                ulong ret = ((ulong) m_activeRealmQuests.Count) << 48;

                ulong collectedSum = 0UL, totalSum = 0UL, totalTime = 0UL;

                foreach (var activeRealmQuest in m_activeRealmQuests)
                {
                    ulong newCollectedSum, newTotalSum, newTotalTime;
                    activeRealmQuest.GetStateValues(out newCollectedSum, out newTotalSum, out newTotalTime);

                    collectedSum += newCollectedSum;
                    totalSum += newTotalSum;
                    totalTime += newTotalTime;
                }

                ret |= collectedSum << 32;
                ret |= totalTime << 16;
                ret |= totalSum;

                return ret;
            }
        }

        public void FrameStepUpdate()
        {
            // do nothing
        }

        public bool TryShowQuestReports()
        {
            var panelManager = ClientRealmState.UIManager.GamePanelManager;

            // Returns while any panel is open, so a report never replaces another panel.
            if (panelManager.ActivePanel != null)
                return false;
            
            if (m_activeRealmQuests == null || !ClientRealmState.CameraControllable)
                return false;

            // At most one quest is shown per call; other pending quests wait for later calls, and
            // a quest the advisor refuses keeps its flag.
            foreach (var activeRealmQuest in m_activeRealmQuests)
            {
                if (activeRealmQuest.Complete && activeRealmQuest.RewardsPending)
                {
                    if (panelManager.TryShowTutorialAdvisor(AdvisorPanelMode.Quest, activeRealmQuest.Name, false, false, activeRealmQuest.Rewards))
                    {
                        m_questOffering = activeRealmQuest;
                        activeRealmQuest.RewardsPending = false;
                        return true;
                    }
                }
            }

            return false;
        }

        private ClientRealmState ClientRealmState
        {
            get { return (ClientRealmState)m_realmState; }
        }
    }
}
