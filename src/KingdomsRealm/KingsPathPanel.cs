/*
 * Offers a choice among the King's Path objectives of one objective set and starts the chosen
 * quest. The constructor hides the "Item" template and adds two copies of it under the grid. Setup
 * issues the "offered" order, writes the advisor text, highlights the first grid child and fills
 * the grid from the matching entries in MainQuestLineObjectiveSets. Each shown item is renamed to
 * its slot index, so Confirm can parse the name back and send it with the set index when starting
 * the quest.
 */
using System;
using UnityEngine;

namespace KingdomsRealm
{
	public class KingsPathPanel: KingdomsClient.GamePanel
	{
		private GameObject m_selectedItem;
		private int m_objectivesSetIndex;

		private readonly UIGridExtended m_grid;
		private readonly GameObject m_listItemTemplate;
		private readonly GameObject m_confirmButton;
		
		public KingsPathPanel(KingdomsClient.GamePanelManager panelManager) :
				base(panelManager, KingdomsClient.GamePanelType.KingsPathPanel)
		{
			m_grid = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Grid").GetComponent<UIGridExtended>();
			KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Kings_Path_Title);
			KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Header1").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Kings_Path_Header_Objective);
			KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Header2").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Quest_Header_Reward);
			m_confirmButton = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Confirm").gameObject;
			KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Confirm").GetComponent<KingdomsClient.UIButtonClick>().OnClicked = OnConfirmClicked;
	
			// Create the list of objectives.
			m_listItemTemplate = KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Item").gameObject;
			m_listItemTemplate.SetActive(false);
			
			// The copies are made while the template is inactive, so they start hidden until
			// ShowListItem activates them.
			NGUITools.AddChild(m_grid.gameObject, m_listItemTemplate);
			NGUITools.AddChild(m_grid.gameObject, m_listItemTemplate);
		}

		/// <summary>
		/// Returns true, marking this panel as one the user must close.
		/// </summary>
		public override bool UserMustClose { get { return true; } }
		
		public void Setup(int objectivesSetIndex)
		{
			ClientRealmState.IssueKingsPathChoiceOfferedOrder();

			m_objectivesSetIndex = objectivesSetIndex;
			// The localization key is built from the 1-based set number, so index 0 reads
			// "Kings_Path_Advisor1".
			KingdomsClient.TransformHelpers.FindIncludingInactive(Transform, "Text").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString("Kings_Path_Advisor" + (m_objectivesSetIndex + 1));
			// The first grid child is preselected before the list is filled. This highlight is
			// also what lets PanelFrameStepUpdate show Confirm.
			this.OnListItemClicked(m_grid.transform.GetChild(0).gameObject);
			
			this.ShowListItems();
		}
		
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);
			
			m_confirmButton.SetActive(m_selectedItem != null);
		}

		private void ShowListItems()
		{
			// Index 0 gives the prefix "Kings_Path1". Matching entries are expected to sit next to
			// each other in ObjectivesSets.
			string objectiveSetPrefix = "Kings_Path" + (this.m_objectivesSetIndex + 1);
			int idx = 0;
			int listObjectiveIndex = 0;
			
			foreach (QuestObjectivesSet set in MainQuestLineObjectiveSets.ObjectivesSets)
			{
				// The first entry with the prefix starts the run. The inner loop then shows each
				// following consecutive match in the next grid slot, and the outer loop stops.
				if (set.TitleLabel.StartsWith(objectiveSetPrefix))
				{
					while (MainQuestLineObjectiveSets.ObjectivesSets[idx].TitleLabel.StartsWith(objectiveSetPrefix))
					{
						this.ShowListItem(idx++, listObjectiveIndex++);
					}
					break;
				}
				
				idx++;
			}
			
			// Slots beyond the number of matched objectives, up to three, are hidden before the
			// grid re-lays out its active children.
			for (int i = listObjectiveIndex; i < 3; i++)
			{
				m_grid.transform.GetChild(i).gameObject.SetActive(false);
			}
			
			m_grid.Reposition();
		}
		
		private void ShowListItem(int objectiveSetIndex, int objectiveIndex)
		{
			GameObject listObjective = m_grid.transform.GetChild(objectiveIndex).gameObject;
			// The slot index stored as the name is what OnConfirmClicked later parses to choose
			// the objective.
			listObjective.name = objectiveIndex.ToString();
			listObjective.GetComponent<KingdomsClient.UIButtonClick>().OnClicked = this.OnListItemClicked;
			UILabel label = KingdomsClient.TransformHelpers.FindIncludingInactive(listObjective.transform, "Objective").GetComponent<UILabel>();
			label.text = LanguageManager.GetLocalizedString(MainQuestLineObjectiveSets.ObjectivesSets[objectiveSetIndex].TitleLabel);
			UILabel reward = KingdomsClient.TransformHelpers.FindIncludingInactive(listObjective.transform, "Reward").GetComponent<UILabel>();
			// Only the first reward's amount is shown, prefixed with the gold tag.
			reward.text = "<Gold>" + MainQuestLineObjectiveSets.ObjectivesSets[objectiveSetIndex].Rewards[0].Amount;
			listObjective.SetActive(true);
		}
		
		private void OnListItemClicked(GameObject listItem)
		{
			foreach (Transform listObject in m_grid.transform)
			{
				// Turns on the Highlight child of the clicked item and turns it off for every
				// other grid child.
				KingdomsClient.TransformHelpers.FindIncludingInactive(listObject, "Highlight").gameObject.SetActive(listObject == listItem.transform);
			}
			m_selectedItem = listItem;
		}

		private void OnConfirmClicked(GameObject button)
		{
			if (m_selectedItem != null)
			{
				// Sends the set index together with the selected slot, then closes the panel.
				// Nothing happens while no item is selected.
				ClientRealmState.IssueStartKingsPathQuest(m_objectivesSetIndex, int.Parse(m_selectedItem.name));
				GamePanelManager.HideCurrentPanel(false);
			}
		}
	}
}
