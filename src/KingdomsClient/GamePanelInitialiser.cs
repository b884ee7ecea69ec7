/*
 * Defines objects that carry setup arguments to a panel. Each initialiser is built with the values
 * a panel needs; its Initialise then receives the panel, casts it to the expected type, forwards
 * the stored values to that panel's Setup and returns whether the panel should be shown. The base
 * class shows the panel without any setup. Only the friendly-duel confirm and celebration
 * initialisers can return DontShow.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;

namespace KingdomsClient
{
	// Base class of all panel initialisers
	public class GamePanelInitialiser
	{
		/// <summary>
		/// Return values for Initialise; DontShow means the panel should not appear.
		/// </summary>
		protected const bool DoShow = true;
		protected const bool DontShow = !DoShow;

		public GamePanelInitialiser ()
		{
		}
		
		/// <summary>
		/// Default behaviour: no setup, show the panel.
		/// </summary>
		public virtual bool Initialise (GamePanel panel)
		{
			return DoShow;
		}
	}

	public class VikingOutpostsPanelInitialiser : GamePanelInitialiser
	{
		readonly bool m_returnToBattlesPanel;
		
		public VikingOutpostsPanelInitialiser (bool returnToBattlesPanel)
		{
			m_returnToBattlesPanel = returnToBattlesPanel;
		}
		
		/// <summary>
		/// Direct casts like this throw InvalidCastException for the wrong panel type, while the
		/// as-casts used elsewhere yield null and fail on the Setup call.
		/// </summary>
		public override bool Initialise (GamePanel panel)
		{
			((VikingOutpostsPanel)panel).ReturnToBattlesPanel = m_returnToBattlesPanel;
			
			return DoShow;
		}
	}
	
	public class OutpostLeaderboardPanelInitialiser : GamePanelInitialiser
	{
		readonly bool m_showPreviousOutpost;
		readonly bool m_fromVikingOutpostsPanel;
		
		public OutpostLeaderboardPanelInitialiser (bool showPreviousOutpost, bool fromVikingOutpostsPanel)
		{
			m_showPreviousOutpost = showPreviousOutpost;
			m_fromVikingOutpostsPanel = fromVikingOutpostsPanel;
		}
		
		/// <summary>
		/// Copies both flags onto the panel before it is shown.
		/// </summary>
		public override bool Initialise (GamePanel panel)
		{
			((OutpostLeaderboardPanel)panel).ShowPreviousOutpost = m_showPreviousOutpost;
			((OutpostLeaderboardPanel)panel).FromVikingOutpostsPanel = m_fromVikingOutpostsPanel;
			return DoShow;
		}
	}
	
	
	public class RecordsPanelGroupInitialiser : GamePanelInitialiser
	{
		public RecordsPanelGroupInitialiser ()
		{
		}
		
		/// <summary>
		/// Always opens on the Heroes tab with the player tabs hidden.
		/// </summary>
		public override bool Initialise (GamePanel panel)
		{
			(panel as RecordsPanelGroup).Setup (RecordsPanelGroupTabType.Heroes, false); // don't show player tabs
			return DoShow;
		}
	}

	public class RateUsPanelInitialiser : GamePanelInitialiser
	{
		readonly bool m_fromOptionsMenu;

		public RateUsPanelInitialiser (bool fromOptionsMenu)
		{
			m_fromOptionsMenu = fromOptionsMenu;
		}
		
		public override bool Initialise (GamePanel panel)
		{
			(panel as RateUsPanel).Setup (m_fromOptionsMenu);
			return DoShow;
		}
	}

	public class DemolishPanelInitialiser : GamePanelInitialiser
	{
		private readonly GridCell m_cell;
		private readonly UIButtonClick.Clicked m_onAccept;
		private readonly UIButtonClick.Clicked m_onCancel;
		
		public DemolishPanelInitialiser (GridCell cell, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel)
		{
			m_cell = cell;
			m_onAccept = onAccept;
			m_onCancel = onCancel;
		}
		
		/// <summary>
		/// Hands the cell and both callbacks to the panel; the initialiser itself only stores them.
		/// </summary>
		public override bool Initialise (GamePanel panel)
		{
			(panel as DemolishPanel).Setup (m_cell, m_onAccept, m_onCancel);
			return DoShow;
		}
	}

	public class RaidersInvadersPanelInitialiser : GamePanelInitialiser
	{
		private readonly RaiderInvaderEvent m_raiderInvaderEvent;
		
		public RaidersInvadersPanelInitialiser (RaiderInvaderEvent raiderInvaderEvent)
		{
			m_raiderInvaderEvent = raiderInvaderEvent;
		}
		
		public override bool Initialise (GamePanel panel)
		{
			(panel as RaidersInvadersPanel).Setup (m_raiderInvaderEvent);
			return DoShow;
		}
	}
	
	public class UpgradeBuildingPanelInitialiser : GamePanelInitialiser
	{
		private readonly ClientGridCell m_cell;
		
		public UpgradeBuildingPanelInitialiser (ClientGridCell cell)
		{
			m_cell = cell;
		}
		
		public override bool Initialise (GamePanel panel)
		{
			// Version with clicked from main layer 
			(panel as UpgradeBuildingPanel).Setup (m_cell, false);
			return DoShow;
		}		
	}

    // This is the generic confirm panel initialiser and can be reconfigured by deriving from it
   public class ConfirmPanelnitialiser : GamePanelInitialiser
    {
        /// <summary>
        /// The callbacks and localised strings are kept for derived initialisers; Initialise is not
        /// overridden, so on its own this class only shows the panel.
        /// </summary>
        protected readonly UIButtonClick.Clicked m_onClicked;
        protected readonly UIButtonClick.Clicked m_onClickedDisabled;
        protected readonly string m_title;
        protected readonly string m_message;
        protected readonly string m_buttonLabel;

        /// <summary>
        /// Protected, so only a derived class can build one; the three IDs are turned into text
        /// here, in the language current at construction.
        /// </summary>
        protected ConfirmPanelnitialiser (LocalizedStringID titleID, LocalizedStringID messageID, LocalizedStringID buttonLabelID,
                                          UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled)
        {
            m_title = Client.Instance.LanguageManager.GetLocalizedString (titleID);
            m_message = Client.Instance.LanguageManager.GetLocalizedString (messageID);
            m_buttonLabel = Client.Instance.LanguageManager.GetLocalizedString (buttonLabelID);

            m_onClicked = onClicked;
            m_onClickedDisabled = onClickedDisabled;
        }
    }
    
    public class FriendlyDuelRequestPanelnitialiser : GamePanelInitialiser
    {
        private readonly int m_friendID;
        private readonly int m_timeoutSeconds;

        public FriendlyDuelRequestPanelnitialiser (int friendID, int timeoutSeconds)
        {
            m_friendID = friendID;
            m_timeoutSeconds = timeoutSeconds;
        }

        public override bool Initialise (GamePanel panel)
        {
            (panel as FriendlyDuelRequestPanel).Setup (m_friendID, m_timeoutSeconds);
            return DoShow;
        }
    }

    public class FriendlyDuelConfirmPanelnitialiser : GamePanelInitialiser
    {
        private readonly int m_friendID;
        private readonly int m_timeoutSeconds;

        public FriendlyDuelConfirmPanelnitialiser (int friendID, int timeoutSeconds)
        {
            m_friendID = friendID;
            m_timeoutSeconds = timeoutSeconds;
        }

        public override bool Initialise (GamePanel panel)
        {
            // Returns Setup's own result, so the confirm panel can decline to appear.
            return (panel as FriendlyDuelConfirmPanel).Setup (m_friendID, m_timeoutSeconds);
        }
    }
    
	public class KingsPathPanelInitialiser : GamePanelInitialiser
	{
		private readonly int m_stage;

		public KingsPathPanelInitialiser (int stage)
		{
			m_stage = stage;
		}

		public override bool Initialise (GamePanel panel)
		{
			(panel as KingsPathPanel).Setup (m_stage);
			return DoShow;
		}
	}

	public class QuestDetailsPanelInitialiser : GamePanelInitialiser
	{
		private readonly ActiveQuestObjectivesSet m_questObjectiveSet;
		
		public QuestDetailsPanelInitialiser (ActiveQuestObjectivesSet questObjectiveSet)
		{
			m_questObjectiveSet = questObjectiveSet;
		}
		
		public override bool Initialise (GamePanel panel)
		{
			((QuestDetailsPanel)panel).Setup (m_questObjectiveSet);
			return DoShow;
		}
	}	
	
	public class TrainWorkersPanelInitialiser : GamePanelInitialiser
	{
		private readonly GridCell m_castleCell;

		public TrainWorkersPanelInitialiser (GridCell castleCell)
		{
			m_castleCell = castleCell;
		}

		public override bool Initialise (GamePanel panel)
		{
			((TrainWorkersPanel)panel).Setup (m_castleCell);
			return DoShow;
		}
	}
	
	public class CourtAdvisorsPanelInitialiser : GamePanelInitialiser
	{
		public CourtAdvisorsPanelInitialiser ()
		{
		}
		
		public override bool Initialise (GamePanel panel)
		{
			((CourtAdvisorsPanel)panel).Setup ();
			return DoShow;
		}
	}
	
	public class TermsOfServicePanelInitialiser : GamePanelInitialiser
	{
		private readonly int m_preseletedIndex;
		private readonly List<TermsOfServicePanel.TermsOfServiceSelectionType> m_typesList;

		public TermsOfServicePanelInitialiser (List<TermsOfServicePanel.TermsOfServiceSelectionType> typesList, int preseletedIndex)
		{
			m_typesList = typesList;
			m_preseletedIndex = preseletedIndex;
		}

		public override bool Initialise (GamePanel panel)
		{
			((TermsOfServicePanel)panel).Setup (m_typesList, m_preseletedIndex);
			// The list reference and preselected index are handed over unchanged.
			return DoShow;
		}
	}

	public class MastersAssignmentPanelInitialiser : GamePanelInitialiser
	{
		private readonly GridCell m_assignmentCell;

		public MastersAssignmentPanelInitialiser (GridCell assignmentCell)
		{
			m_assignmentCell = assignmentCell;
		}

		public override bool Initialise (GamePanel panel)
		{
			((MastersAssignmentPanel)panel).Setup (m_assignmentCell);
			return DoShow;
		}
	}

	/// <summary>
	/// Each constructor fills only the fields its mode needs and leaves the rest at their defaults;
	/// most set m_unlockedContent to Count to mean no gated content.
	/// </summary>
	public class CelebrationPanelInitialiser : GamePanelInitialiser
	{
		private readonly CelebrationType m_celebrationType;
		private readonly GatedContentType m_unlockedContent;
		private readonly Gift m_gift;
		private readonly int m_goldAmount;
		private readonly ShopItemType m_purchaseType;
		private readonly ClientGridCell m_cellPickup;
		/// <summary>
		/// The label text and reward list are used only by the QuestReward mode.
		/// </summary>
		private readonly string m_textOrQuestNameLabel;
		private readonly QuestReward[] m_questRewards;
		private readonly MasterType m_masterType;
		
		public CelebrationPanelInitialiser (CelebrationType panelMode, Gift gift)
		{
			m_celebrationType = panelMode;
			m_unlockedContent = GatedContentType.Count;
			m_gift = gift;
		}

		public CelebrationPanelInitialiser (CelebrationType panelMode, ShopTransactionResult transactionResult)
		{
			m_celebrationType = panelMode;
			m_unlockedContent = GatedContentType.Count;
			
			m_goldAmount = transactionResult.Amount;
			// The shop item index is reinterpreted as a ShopItemType.
			m_purchaseType = (ShopItemType)transactionResult.ItemIndex;
		}
		
		public CelebrationPanelInitialiser (CelebrationType panelMode, int goldAmount = 0, ClientGridCell cellPickup = null)
		{
			m_celebrationType = panelMode;
			m_unlockedContent = GatedContentType.Count;
			m_goldAmount = goldAmount;
			m_cellPickup = cellPickup;
		}
		
		/// <summary>
		/// Gated mode; the content type decides in Initialise whether any panel appears at all.
		/// </summary>
		public CelebrationPanelInitialiser (GatedContentType unlockedContent)
		{
			m_celebrationType = CelebrationType.Gated;
			m_unlockedContent = unlockedContent;
		}

		public CelebrationPanelInitialiser (string textOrQuestNameLabel, QuestReward[] questRewards)
		{
			m_celebrationType = CelebrationType.QuestReward;
			m_unlockedContent = GatedContentType.Count;
			m_questRewards = questRewards;
			m_textOrQuestNameLabel = textOrQuestNameLabel;
		}

		public CelebrationPanelInitialiser (MasterType masterType)
		{
			m_celebrationType = CelebrationType.MasterComplete;
			m_masterType = masterType;
		}

		/// <summary>
		/// Some unlocks skip the panel entirely: King's Path, Rate Us and renown content issue the
		/// rewards-accepted order directly and return DontShow. Every other case casts to
		/// CelebrationPanel and chooses the Setup overload by celebration type.
		/// </summary>
		public override bool Initialise (GamePanel panel)
		{
			if (m_unlockedContent == GatedContentType.KingsPath || m_unlockedContent == GatedContentType.RateUs || GatedContentTypeInfo.IsRenown (m_unlockedContent))
			{
				panel.ClientRealmState.IssueUnlockRewardsAcceptedOrder (m_unlockedContent);
				return DontShow;
			}
			
			CelebrationPanel celebrationPanel = (CelebrationPanel)panel;

			switch (m_celebrationType)
			{
				case CelebrationType.Gated:
				{
					celebrationPanel.Setup (m_unlockedContent);
					break;
				}

				case CelebrationType.QuestReward:
				{
					celebrationPanel.Setup (m_textOrQuestNameLabel, m_questRewards);
					break;
				}

				case CelebrationType.MasterComplete:
				{
					celebrationPanel.Setup (m_masterType);
					break;
				}

				// Uses the amount and item type copied from the shop transaction.
				case CelebrationType.GoldPurchased:
				{
					celebrationPanel.Setup (m_celebrationType, m_goldAmount, m_purchaseType);
					break;
				}
				
				// All gift-style modes share the gift overload; m_gift is set only by the Gift
				// constructor and keeps its default otherwise.
				case CelebrationType.RegistrationGift: 
				case CelebrationType.CrossPlatformGift:
				case CelebrationType.PlayerGift: 
				case CelebrationType.VoucherGift:
				case CelebrationType.RealmResetCompensationGift: 
				case CelebrationType.HOTDGift:
				case CelebrationType.OutpostResults:
				{
					celebrationPanel.Setup (m_celebrationType, m_gift);
					break;
				}
				
				// The remaining modes use the gold amount and the optional pickup cell, which
				// default to zero and null.
				default:
				{
					celebrationPanel.Setup (m_celebrationType, m_goldAmount, m_cellPickup);
					break;
				}
			}

			return DoShow;
		}
	}
}
