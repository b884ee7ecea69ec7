/*
 * Fills and shows the post-battle experience panel. The constructor looks up the header, centre
 * and total widgets, the content grid and a template row, and wires Confirm to the victory phase's
 * close handler. Each Show call recolours the header for a win or a loss and destroys the rows
 * left by the previous call. It then either shows a single centre message when no breakdown is
 * awarded, or clones the template once per shown experience type and adds advisor, first-blood and
 * total lines. The grid is repositioned only after every row exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	public class StatisticsBattlePanel : BattlePanel
	{
		private readonly UISprite m_headerBackground;
		private readonly UISprite m_headerHighlight;
		private readonly UILabel  m_headerTitle;
		private readonly UILabel  m_centerLabel;
		private readonly UISprite m_totalSeparator;
		private readonly UILabel  m_totalLabel;
		private readonly UILabel  m_totalValue;
		private readonly UIGridExtended m_contentGrid;
		/// <summary>
		/// Template row that AddContentItem clones. Show keeps it hidden, so only the clones appear
		/// in the grid.
		/// </summary>
		private readonly Transform       m_contentDefaultItem;
		
		private readonly ClientBattleVictoryPhase   m_phase;
		/// <summary>
		/// Rows created by the latest Show call. ClearAllContentItems destroys and empties them
		/// before the next fill, so repeated Show calls do not stack rows.
		/// </summary>
		private readonly List<ContentItem>          m_contentItems = new List<ContentItem>();

		public StatisticsBattlePanel( ClientBattleVictoryPhase phase, GameObject panelObject )
			: base( panelObject )
		{
			m_headerTitle = GetLabel( "HeaderTitle" );
			m_headerBackground = GetSprite( "HeaderBackground" );
			m_headerHighlight = GetSprite( "HeaderHighlight" );
			m_centerLabel = GetLabel( "CenterLabel" );
			m_totalSeparator = GetSprite( "Total" );
			m_totalLabel = GetLabel( "TotalLeftLabel" );
			m_totalValue = GetLabel( "TotalRightLabel" );
			
			m_contentGrid = TransformHelpers.FindIncludingInactive( GameObject.transform, "ContentGrid" ).GetComponent<UIGridExtended>();

			m_contentDefaultItem = TransformHelpers.FindIncludingInactive( GameObject.transform, "ContentItem" );

			InitialiseButton( "Confirm", OnCloseClicked );

			m_phase = phase;
		}

		private void OnCloseClicked( GameObject button )
		{
			m_phase.OnStatPanelCloseButtonClicked();
		}

		/// <summary>
		/// Surrendering or an Easy difficulty hides the rows and the total and shows one centre
		/// message instead. Otherwise rows are built in experience-type order, followed by the
		/// advisor row, an optional first-blood row and the total.
		/// </summary>
		public void Show( bool localClientWon, KingdomsBattle.ArmyExperience experience, int militaryAdvisorBonusPercent )
		{
			m_headerTitle.text = LanguageManager.GetLocalizedString( LocalizedStringID.Experience_Title );

			var panelSettings = ClientBattle.UISettings;
			m_headerBackground.color = localClientWon ? panelSettings.WinningPanelColorBackground : panelSettings.LosingPanelColorBackground;
			m_headerHighlight.color = localClientWon ? panelSettings.WinningPanelColorForeground : panelSettings.LosingPanelColorForeground;

			// The template stays hidden here, and each clone is activated on its own in
			// AddContentItem.
			NGUITools.SetActive( m_contentDefaultItem.gameObject, false );

			ClearAllContentItems();

			// Surrender takes priority: stringID starts as the easy-battle text and is overwritten
			// when Surrendered is set, so a surrendered Easy battle shows the surrender message.
			if( experience.Surrendered || experience.Difficulty == DifficultyType.Easy )
			{
				LocalizedStringID stringID = LocalizedStringID.Experience_NoEXP_EasyBattle;
				if( experience.Surrendered )
				{
					stringID = LocalizedStringID.Experience_NoEXP_Surrendered;
				}

				m_centerLabel.text = LanguageManager.GetLocalizedString( stringID );

				NGUITools.SetActive( m_totalSeparator.gameObject, false );
				NGUITools.SetActive( m_totalLabel.gameObject, false );
				NGUITools.SetActive( m_totalValue.gameObject, false );
				NGUITools.SetActive( m_centerLabel.gameObject, true );
			}
			else
			{
				NGUITools.SetActive( m_totalSeparator.gameObject, true );
				NGUITools.SetActive( m_totalLabel.gameObject, true );
				NGUITools.SetActive( m_totalValue.gameObject, true );
				NGUITools.SetActive( m_centerLabel.gameObject, false );

				// The array index doubles as the ExperienceType value. ExperienceCounts sets the
				// loop length and ExperiencePoints is read at the same index, so both must be at
				// least that long and in ExperienceType order.
				for( int count = 0; count < experience.ExperienceCounts.Length; ++count )
				{
				    var experienceType = (ExperienceType)count;
					int points = experience.ExperiencePoints[count];

					// Victory and Defeat rows appear only with positive points. Other types appear
					// even at zero points and are greyed.
					if( IsExperienceTypeShowable( experienceType, points ) )
					{
						var contentItem = AddContentItem();

					    string preText = string.Empty;
					    if( IsExperienceTypeCountable( experienceType ) )
					    {
					        // Only enemy-kill rows get a count prefix, e.g. a count of 4 puts "4×
					        // " before the label.
					        preText = experience.ExperienceCounts[count] + "× ";
					    }

                        contentItem.Left.text = preText + GetStringFromExperienceType( experienceType, experience.Difficulty );
						contentItem.Right.text = points + " " + LanguageManager.GetLocalizedString( LocalizedStringID.ArmySetup_Header_EXP );
						// Rows with zero or negative points are greyed.
						contentItem.Left.color = points > 0 ? Color.white : Color.grey;
						contentItem.Right.color = points > 0 ? Color.white : Color.grey;
					}
				}

				string expCaption = LanguageManager.GetLocalizedString( LocalizedStringID.ArmySetup_Header_EXP );

				// Add EXP from military advisor (if applicable):
				{
        			// This row is always added. Without an associated advisor it is greyed, not
        			// omitted.
        			var militaryAdvisorContentItem = AddContentItem();

					militaryAdvisorContentItem.Left.text = string.Format( LanguageManager.GetLocalizedString( LocalizedStringID.Experience_MilitaryAdvisor ), militaryAdvisorBonusPercent );
					militaryAdvisorContentItem.Right.text = "+" + experience.AdvisorBonusExperiencePoints + " " + expCaption;
					militaryAdvisorContentItem.Left.color = experience.HasAssociatedMilitaryAdvisor ? Color.white : Color.grey;
					militaryAdvisorContentItem.Right.color = experience.HasAssociatedMilitaryAdvisor ? Color.white : Color.grey;
				}
				
				// Add first blood bonus to panel (in a different category than the Victory/Defeat EXP,
				//  since some units may have gained their kills before taking any losses):
				{
					var firstBloodBonusPercent = experience.FirstBloodBonusPercent;
					// The first-blood row exists only when the bonus percent is positive. Its
					// greying depends separately on its points being positive.
					if( firstBloodBonusPercent > 0 )
					{
						var firstBloodExperiencePoints = experience.FirstBloodBonusExperiencePoints;

                        var stringID = experience.InitialFirstBlood ? LocalizedStringID.Experience_FirstBlood_Initial : LocalizedStringID.Experience_FirstBlood_NonInitial;
						// The format argument is <x3> for an initial first blood and <x2>
						// otherwise.
						string label = experience.InitialFirstBlood ? "<x3>" : "<x2>";

						// Add the "extra" points to the new list
						var contentItem = AddContentItem();

                        contentItem.Left.text = string.Format( LanguageManager.GetLocalizedString( stringID ), label );
						contentItem.Right.text = "+" + firstBloodExperiencePoints + " " + expCaption;
						contentItem.Left.color = firstBloodExperiencePoints > 0 ? Color.white : Color.grey;
						contentItem.Right.color = contentItem.Left.color;
                    }
                }

				m_totalLabel.text = LanguageManager.GetLocalizedString( LocalizedStringID.Experience_Total );
				// The total is shown as TotalExperiencePoints provides it and is not summed from
				// the rows here.
				m_totalValue.text = experience.TotalExperiencePoints + " " + expCaption;
			}
			
			// Runs in both branches. In the no-breakdown branch the grid is empty after
			// ClearAllContentItems.
			m_contentGrid.Reposition();

			Show();
		}

		private void ClearAllContentItems()
		{
			foreach( var item in m_contentItems )
			{
				NGUITools.Destroy( item.Transform.gameObject );
			}

			m_contentItems.Clear();
		}

		private ContentItem AddContentItem()
		{
			// Each row is a clone of the template, parented under the grid. The name uses the
			// count before the add, so rows are named Item 0, Item 1 and so on.
			var contentObject = NGUITools.AddChild( m_contentGrid.gameObject, m_contentDefaultItem.gameObject );
			var contentTransform = contentObject.transform;
			contentTransform.name = "Item " + m_contentItems.Count;
					
			// The clone is activated explicitly because the template it copies was hidden in Show.
			NGUITools.SetActive( contentTransform.gameObject, true );

			var contentItem = new ContentItem
				{
					Transform = contentTransform,
					Left = TransformHelpers.FindIncludingInactive( contentTransform, "LeftLabel" ).GetComponent<UILabel>(),
					Right = TransformHelpers.FindIncludingInactive( contentTransform, "RightLabel" ).GetComponent<UILabel>(),
				};

			m_contentItems.Add( contentItem );
			return contentItem;
		}

		/// <summary>
		/// Maps an experience type to its localised label. HardVictory becomes the Insane victory
		/// text when the difficulty is Insane; Count and any unlisted type fall back to
		/// LocalizedStringID.None.
		/// </summary>
		private string GetStringFromExperienceType( ExperienceType experienceType, DifficultyType difficulty )
		{
			LocalizedStringID stringID = LocalizedStringID.None;
			switch( experienceType )
			{
				case ExperienceType.EasyVictory:
					stringID = LocalizedStringID.Experience_Victory_Normal;
					break;
				case ExperienceType.MediumVictory:
					stringID = LocalizedStringID.Experience_Victory_Challenging;
					break;
				case ExperienceType.HardVictory:
					stringID = LocalizedStringID.Experience_Victory_Brutal;
					break;
				case ExperienceType.Defeat:
					stringID = LocalizedStringID.Battle_Defeat;
					break;
				case ExperienceType.EnemyUnitKilled:
					stringID = LocalizedStringID.Experience_EnemyUnitsKilled;
					break;
				case ExperienceType.NoUnitsLost:
					stringID = LocalizedStringID.Experience_NoUnitsLost;
					break;
				case ExperienceType.HumanOpponent:
					stringID = LocalizedStringID.Experience_HumanOpponent;
					break;
				case ExperienceType.EnemyFled:
					stringID = LocalizedStringID.Experience_OpponentFled;
					break;
				case ExperienceType.Count:
					stringID = LocalizedStringID.None;
					break;

				default:
					break;
			}

			if( experienceType == ExperienceType.HardVictory && difficulty == DifficultyType.Insane )
			{
				stringID = LocalizedStringID.Experience_Victory_Insane;
			}

			return LanguageManager.GetLocalizedString( stringID );
		}

		private static bool IsExperienceTypeCountable( ExperienceType experienceType )
		{
			return experienceType == ExperienceType.EnemyUnitKilled;
		}

		/// <summary>
		/// Returns true for every type except the four victory and defeat outcomes, which need a
		/// positive count. For example, Defeat with 0 is hidden and EnemyUnitKilled with 0 is
		/// shown.
		/// </summary>
		private static bool IsExperienceTypeShowable(ExperienceType experienceType, int count)
		{
			return !(experienceType == ExperienceType.EasyVictory || 
				     experienceType == ExperienceType.MediumVictory ||
				     experienceType == ExperienceType.HardVictory ||
				     experienceType == ExperienceType.Defeat ) ||
				                     count > 0;
		}


		/// <summary>
		/// Handles to one cloned row: its transform, used to destroy it, and its left description
		/// label and right points label.
		/// </summary>
		private class ContentItem
		{
			public Transform Transform;
			public UILabel Left;
			public UILabel Right;
		}
	}
}
