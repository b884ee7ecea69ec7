/*
 * Runs a panel where the player picks one of four season cards and pays gold to set that season.
 * Clicking a card moves the glow to it and stores it as the selection. PanelFrameStepUpdate
 * enables the buy button only while a card is selected and the cost is affordable, and buying
 * issues a set-season order for the selected card's season and closes the panel. Show and Hide
 * both clear the selection, so each opening starts with no card chosen.
 */
using UnityEngine;
using KingdomsClient;
using KingdomsRealm;
public class SetSeasonPanel : GamePanel
{
	public SetSeasonPanel( GamePanelManager panelManager )
		: base( panelManager, GamePanelType.SetSeasonPanel )
	{
		SetTitle( LocalizedStringID.FortuneTeller_Title );
		InitialiseLabel("FortuneTellerTitleLabel", LocalizedStringID.FortuneTeller_Header_Name);
		InitialiseLabel("FortuneTellerTextLabel", LocalizedStringID.FortuneTeller_Description);
		// Init exit button
		InitialiseButton( "Exit", OnExitClicked );
		m_buyButton = InitialiseButton( "BuyButton", OnBuyButtonClicked, OnBuyButtonClickedDisabled, LocalizedStringID.UI_Action_Buy );

		// Card buttons are named "1Season" to "4Season"; each one's ButtonSeason component
		// supplies the season shown on its "SeasonName" label.
		for(int i = 0; i < 4; i++)
		{
			 UIButton button = InitialiseButton( (i + 1) +"Season", OnSeasonButtonClicked);
			 
			 SeasonType season = button.GetComponent<ButtonSeason>().Season;
			 InitialiseLabel("SeasonName", GetSeasonStringID(season), button.transform);
		}
	}
	
	
	public override void Show( bool fade = false )
	{
        InitialiseLabel( "BuyCost", SetSeasonCost.Gold + " <GOLD>" );
		m_selectedSeasonButton = null;
		UpdateSeasonLabel();
		Color[] seasonHeaderColourPairs = ClientRealm.RealmUISettings.SeasonPanelHeaderColourPairs;
		// Two colour entries per season, header then highlight, are laid out the same way as in
		// SeasonInfoPanel.
		int seasonIndex = (int) ClientRealmState.Season * 2;
		UIWidget header = TransformHelpers.FindIncludingInactive( Transform, "Header" ).GetComponent< UIWidget >();
		header.color = seasonHeaderColourPairs[ seasonIndex + 0 ];

		UIWidget highlight = TransformHelpers.FindIncludingInactive( Transform, "Highlight" ).GetComponent< UIWidget >();
		highlight.color = seasonHeaderColourPairs[ seasonIndex + 1 ];

		
		base.Show( fade );

	}
		
	
	
	public override void PanelFrameStepUpdate(float deltaTime)
    {
		// Re-evaluated every frame, so the button follows the player's gold and selection with no
		// other updates needed.
		m_buyButton.isEnabled = ( ClientRealmState.CanAfford( SetSeasonCost ) && m_selectedSeasonButton != null );
    }

	public override void Hide( bool fade = false )
	{
		// Only an open panel clears its glow and selection and runs the base hide.
		if ( m_state != StateType.Hidden )
		{
			if ( m_selectedSeasonButton != null )
			{
				SetButtonGlow( m_selectedSeasonButton, false );
				m_selectedSeasonButton = null;
			}
			base.Hide( fade );
		}
	}
	
	/// <summary>
	/// Recomputed on every read from the astrologer card gold cost; the gold goes in the first cost
	/// field and the other six fields are zero.
	/// </summary>
	private ConstructionCost SetSeasonCost
	{
		get 
		{
			int tokenCost = ClientRealmState.BattleSystemSettings.GetGoldCost( GoldCostType.AstrologerCard);
			return new ConstructionCost( tokenCost, 0, 0, 0, 0, 0, 0 );
		}
	}
	
	private void OnSeasonButtonClicked( GameObject button )
    {
		// Only one card glows at a time: the previous selection loses its glow before the new one
		// gains it.
		if(m_selectedSeasonButton != null)
		{
			SetButtonGlow( m_selectedSeasonButton, false);
		}
		SetButtonGlow( button, true );
		m_selectedSeasonButton = button;
		UpdateSeasonLabel();
	}

	/// <summary>
	/// Shows the chosen season's name, or the choose-a-card prompt when nothing is selected.
	/// </summary>
	private void UpdateSeasonLabel()
	{
		LocalizedStringID seasonString = LocalizedStringID.FortuneTeller_Header_ChooseCard;
		if ( m_selectedSeasonButton != null )
		{
			SeasonType season = m_selectedSeasonButton.GetComponent<ButtonSeason>().Season;
			seasonString = GetSeasonStringID( season );
		}
		InitialiseLabel("SeasonsTitleLabel", seasonString);
	}
	
	private static void SetButtonGlow( GameObject button, bool glow )
	{
		 NGUITools.SetActive( TransformHelpers.FindIncludingInactive( button.transform, "EdgeGlow" ).gameObject, glow);
	}
	
	private void OnBuyButtonClicked( GameObject button )
    {
        // Expects a selected card, since the buy button is only enabled while
        // m_selectedSeasonButton is set.
        ClientRealmState.HandleGameAction( new ClientGameActionSeasonBought() );
		
		SeasonType selectedSeason = m_selectedSeasonButton.GetComponent<ButtonSeason>().Season;
		ClientRealmState.IssueSetSeasonOrder( selectedSeason );
        GamePanelManager.HideCurrentPanel();
    }
	
	private void OnBuyButtonClickedDisabled( GameObject button )
    {
		// Explains why buying is disabled, checking for a missing selection before checking the
		// cost.
		if ( m_selectedSeasonButton == null)
		{
			ClientRealmState.ShowMessage( LocalizedStringID.FortuneTeller_Message_ChooseCard );
		}
		else if ( !ClientRealmState.CanAfford( SetSeasonCost ) )
        {
            ShowInsufficientResourcesMessage( button, SetSeasonCost );
        }
    }
	
	private void OnExitClicked( GameObject button )
    {
	
        GamePanelManager.HideCurrentPanel();
    }
	
	private static LocalizedStringID GetSeasonStringID( SeasonType season )
	{
		switch( season )
		{
			case SeasonType.Spring:
				return LocalizedStringID.FortuneTeller_Header_Spring;
			case SeasonType.Summer:
				return LocalizedStringID.FortuneTeller_Header_Summer;
			case SeasonType.Autumn:
				return LocalizedStringID.FortuneTeller_Header_Autumn;
			case SeasonType.Winter:
				return LocalizedStringID.FortuneTeller_Header_Winter;
			default:
				return LocalizedStringID.None;
		}
	}

	private readonly UIButton m_buyButton;
	/// <summary>
	/// Null while no card is chosen.
	/// </summary>
	private GameObject m_selectedSeasonButton = null;
}
