/*
 * Client-side battle quest state that shows a completed quest's rewards and reports progress.
 * TryShowQuestReports shows the active quest's rewards in the advisor panel and remembers that
 * quest. OnCelebrationPanelDismissed later issues the rewards-collected order for it, so the two
 * run in that order.
 */
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientBattleQuests : SharedBattleQuests
    {
        /// <summary>
        /// Set only by TryShowQuestReports and cleared once its collected order is issued; null
        /// means no shown reward is awaiting dismissal.
        /// </summary>
        private ActiveQuestObjectivesSet m_questOffering;

        public ClientBattleQuests(RealmState realmState)
            : base(realmState)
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

            // A quest already named by the realm state's active rewards label loses its pending
            // flag after loading, so it is not offered a second time.
            if (ActiveBattleQuest != null && ClientRealmState.ActiveRewardsQuestNameLabel == ActiveBattleQuest.Name && ActiveBattleQuest.RewardsPending)
            {
                ActiveBattleQuest.RewardsPending = false;
            }
        }

        /// <summary>
        /// Battle quests are played in the order of the battle quest setups, so every quest before
        /// the active one is complete, and the active one too once it is. With none active, no
        /// quest is complete while battle quests are locked, and all of them are afterwards.
        /// </summary>
        public int CompletedQuestCount
        {
            get
            {
                var setups = m_realmState.BattleQuestsSetup;
                // If the active quest's name matches no setup, the loop stops at setups.Length.
                // E.g. active quest at index 2 gives 2 while running and 3 once complete; null
                // setups are skipped.
                if (ActiveBattleQuest == null)
                {
                    return m_realmState.GatedContent.IsUnlocked(GatedContentType.BattleQuests) ? setups.Length : 0;
                }
                int index = 0;
                while (index < setups.Length && (setups[index] == null || setups[index].NameStringID != ActiveBattleQuest.Name))
                {
                    ++index;
                }
                return ActiveBattleQuest.Complete ? index + 1 : index;
            }
        }

        /// <summary>
        /// Packs progress with OR: collected sum shifted left 32, total time shifted 16, total sum
        /// unshifted; e.g. 3, 5 and 7 give (3&lt;&lt;32)|(5&lt;&lt;16)|7. Zero with no active
        /// quest.
        /// </summary>
        public ulong StateValue
        {
            get
            {
                if (ActiveBattleQuest == null)
                    return 0UL;

                ulong ret = 0UL;

                ulong collectedSum, totalSum, totalTime;
                ActiveBattleQuest.GetStateValues(out collectedSum, out totalSum, out totalTime);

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
            if (ActiveBattleQuest == null || !ClientRealmState.CameraControllable)
                return false;

            var panelManager = ClientRealmState.UIManager.GamePanelManager;
            // The advisor is tried only when the quest is complete, its rewards are pending and no
            // battle results are shown; on success the flag is cleared so it shows once.
            if (ActiveBattleQuest.Complete && ActiveBattleQuest.RewardsPending && ClientRealmState.BattleResults == null && panelManager.TryShowTutorialAdvisor(AdvisorPanelMode.Quest, ActiveBattleQuest.Name, false, false, ActiveBattleQuest.Rewards))
            {
                m_questOffering = ActiveBattleQuest;
                ActiveBattleQuest.RewardsPending = false;
                return true;
            }

            return false;
        }

        private ClientRealmState ClientRealmState
        {
            get { return (ClientRealmState)m_realmState; }
        }
    }
}
