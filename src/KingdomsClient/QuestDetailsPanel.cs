/*
 * Shows one quest's title, icon, reward and description with a progress counter. Setup stores the
 * quest set and fills the labels that do not change. PanelFrameStepUpdate then rebuilds the
 * description every frame through BuildQuestDescription, which first replaces the stored set with
 * the matching entry from the realm's active quests so the counter follows the latest state. Setup
 * must run before the first frame update, because the description reads the stored set. Confirm
 * just hides the panel.
 */
namespace KingdomsClient
{
	public class QuestDetailsPanel : GamePanel
	{
		private ActiveQuestObjectivesSet m_questObjectiveSet;
		public QuestDetailsPanel(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.QuestDetailsPanel, null)
		{
			SetTitle(LocalizedStringID.Quest_Name);
			TransformHelpers.FindIncludingInactive(Transform, "RewardTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Missions_Reward);			
			InitialiseButton("Confirm", OnConfirmClicked);
			// If the prefab contains a debug completion button, it is destroyed at construction so
			// it never appears in this panel.
			var debugButton = TransformHelpers.FindIncludingInactive(Transform, "DebugComplete");
			if (debugButton != null)
			{
				NGUITools.Destroy(debugButton.gameObject);
			}
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			// Rebuilt every frame so the progress counter keeps up with changes to the active
			// quest.
			TransformHelpers.FindIncludingInactive(Transform, "QuestText").GetComponent<UILabel>().text = BuildQuestDescription();
		}

		public void Setup(ActiveQuestObjectivesSet questObjectiveSet)
		{
			m_questObjectiveSet = questObjectiveSet;
			TransformHelpers.FindIncludingInactive(Transform, "QuestTitle").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(questObjectiveSet.Name);
			TransformHelpers.FindIncludingInactive(Transform, "QuestText").GetComponent<UILabel>().text = BuildQuestDescription();
			TransformHelpers.FindIncludingInactive(Transform, "QuestIcon").GetComponent<UISprite>().spriteName = IconTypeInfo.GetIconSpriteName(questObjectiveSet.IconType);

			UILabel rewardText = TransformHelpers.FindIncludingInactive(Transform, "RewardText").GetComponent<UILabel>();
			UISprite rewardIcon = TransformHelpers.FindIncludingInactive(Transform, "RewardIcon").GetComponent<UISprite>();
			// Kings path quests show the amount of their first reward entry as gold, so Rewards
			// must not be empty for them. Other quests show honour, computed from the battle
			// settings by quest name.
			if(questObjectiveSet.IsKingsPathQuest)
			{
				int coinsReward = questObjectiveSet.Rewards[0].Amount;
				rewardIcon.spriteName = "RE_resource_gold";
				rewardText.text = coinsReward.ToString();
			}
			else
			{
				int honorReward = ClientRealmState.BattleSystemSettings.CalcHonorRewardForRealmQuest(questObjectiveSet.Name);
				rewardIcon.spriteName = "RE_resource_honour";
				rewardText.text = honorReward.ToString();
			}

			UILabel title = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "Header"), "Title").GetComponent<UILabel>();
			title.text = LanguageManager.GetLocalizedString(questObjectiveSet.IsKingsPathQuest ? LocalizedStringID.KingsPath_Name : LocalizedStringID.Missions_DailyMissions);
		}

		private string BuildQuestDescription()
		{
			// Matching uses the unique quest name rather than the reference, so a newer copy of
			// the same quest replaces the stored one. If nothing matches, the stored set is kept;
			// if several match, the last one wins.
			string uniqueMissionName = m_questObjectiveSet.GetUniqueQuestName();
			foreach (var quest in ClientRealmState.ActiveRealmQuests)
			{
				if (quest.GetUniqueQuestName() == uniqueMissionName)
				{
					m_questObjectiveSet = quest;
				}
			}

			// Only the first objective feeds the counter, so Objectives must not be empty.
			ActiveQuestObjective questObjective = m_questObjectiveSet.Objectives[0];
			string questDescription = LanguageManager.GetLocalizedString(m_questObjectiveSet.Name + "_Description");

			// The counter is appended only when the first objective's target reaches the
			// threshold. A connected-towns quest with a target of 2 or less raises the threshold
			// to 3: a target of 2 gives threshold 3 and no counter, while a target of 3 keeps
			// threshold 2 and shows, say, "1/3".
			int showThreshold = 2;
			if (m_questObjectiveSet.HasObjective(QuestObjectiveType.HaveConnectedTowns) && m_questObjectiveSet.Objectives[0].TargetCount <= 2)
			{
				showThreshold++;
			}
			if (m_questObjectiveSet.Objectives[0].TargetCount >= showThreshold)
			{
				questDescription = questDescription + "\n\n" + questObjective.Counter + "/" + questObjective.TargetCount;
			}
			return questDescription;
		}

		private void OnConfirmClicked(UnityEngine.GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
		}
	}
}
