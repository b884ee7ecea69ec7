/*
 * Fills a panel describing the current season: its title, header colours, icon, a list of up to
 * nine effect bullets and a countdown to the season's end. Show asks GetSeasonEffectValue for each
 * bullet's modifier as a whole percentage, where 100 means unchanged. It turns that value into a
 * localized word with DescriptionFromSeasonalPercentage, colours it, inserts it into the bullet's
 * localized text and hides bullets that have no effect. PanelFrameStepUpdate refreshes the
 * remaining-time label every frame.
 */
using System;
using System.Linq;
using UnityEngine;
using KingdomsClient;
using KingdomsRealm;

public class SeasonInfoPanel : GamePanel
{
	/// <summary>
	/// Number of bullet children read under "BulletPoints"; bullet n uses the text key
	/// "Season_&lt;season&gt;_Effect&lt;n&gt;", with n running from 1 to 9.
	/// </summary>
	private const int MaxDisplayedEffects = 9;
	/// <summary>
	/// Marker values at the top of the int range, kept apart from the scaled percentages; Decay and
	/// StopGrowing stand for winter effects that have no percentage.
	/// </summary>
	private const int NoEffect = int.MaxValue;
	private const int DecayEffect = int.MaxValue - 1;
	private const int StopGrowingEffect = int.MaxValue - 2;
	
	public SeasonInfoPanel( PanelManager panelManager )
		: base( panelManager, GamePanelType.SeasonInfoPanel )
	{
		SetTitle( LocalizedStringID.Season_Header_SeasonEffect );
		// Init exit button
		InitialiseButton( "Exit", OnExitClicked );
	}
	
	public override void Show( bool fade = false )
    {
			SeasonType season = ClientRealmState.Season;
			
			SetTitle( LanguageManager.GetLocalizedString( "Season_Title_" + season ) );
			
            InitialiseLabel( "SeasonEffectTitle", LocalizedStringID.AdvInfoPanel_Header_SeasonEffect );
            
			UIWidget header = TransformHelpers.FindIncludingInactive( Transform, "Header" ).GetComponent< UIWidget >();
			// The colour table holds two entries per season, header then highlight: a season whose
			// enum value is 2 uses entries 4 and 5.
			header.color = ClientRealm.RealmUISettings.SeasonPanelHeaderColourPairs[ (int)season * 2 + 0 ];

			UIWidget highlight = TransformHelpers.FindIncludingInactive( Transform, "Highlight" ).GetComponent< UIWidget >();
			highlight.color = ClientRealm.RealmUISettings.SeasonPanelHeaderColourPairs[ (int)season * 2 + 1 ];
			
			TransformHelpers.FindIncludingInactive( Transform, "SeasonIcon" ).GetComponent< UISprite >().spriteName =
				"RE_season_window_" + season.ToString().ToLower();
			
			int maxBulletWidth = 0;
			var bulletPoints    = TransformHelpers.FindIncludingInactive( Transform, "BulletPoints" );
			for ( int i = 0; i < MaxDisplayedEffects; i++ )
			{
				bool firstBullet = i == 0;
				var bulletObj = bulletPoints.GetChild( i ).gameObject;
				UILabel bulletLabel = bulletObj.GetComponent< UILabel >();
				string bulletText = LanguageManager.GetLocalizedString( "Season_" + season + "_Effect" + (i + 1));
				bool timeBased;
				int effectValue = GetSeasonEffectValue( season, i, out timeBased );
				// Chooses between the two good/bad colours: for time-based effects a value below
				// 100 takes entry 0, and for reward effects a value above 100 does.
				bool worse = timeBased ? ( effectValue < 100 ) : ( effectValue > 100 );
				// A value of exactly 100 means no change, and NoEffect means the bullet has no
				// effect this season; either way the text is left unformatted.
				bool isActive = effectValue != NoEffect && effectValue != 100;
				if ( isActive)
				{
					string effect = DescriptionFromSeasonalPercentage( effectValue, timeBased );
					string coloredEffect = HTMLHelpers.Colour( effect, ( worse ? ClientRealm.RealmUISettings.SeasonPanelGoodBadColours[ 0 ] : ClientRealm.RealmUISettings.SeasonPanelGoodBadColours[ 1 ] ) );
					// The localized text is expected to contain a {0} placeholder that receives
					// the coloured word.
					bulletText = string.Format(bulletText, coloredEffect);
				}
				bool showEffect = firstBullet || ( isActive && !string.IsNullOrEmpty( bulletText ) ); //show 1st section since it's the Seasons Effect header
				bulletObj.SetActive( showEffect );
				if ( !showEffect)
				{
					continue;
				}
				bulletLabel.text = "<BULLET>  " + bulletText;
				// Tracks the widest printed bullet so far, used below to centre the block.
				int labelWidth   = (int)bulletLabel.CalculatePrintedSize().x;
				if ( labelWidth > maxBulletWidth )
				{
					maxBulletWidth = labelWidth;
				}
			}

			// reposition the bullets
			bulletPoints.GetComponent<UIGridExtended>().Reposition();
			int gridWidth = bulletPoints.GetComponent< UIWidget >().width;
			// Takes half of the narrower of the widest bullet and the grid, negated: a widest
			// bullet of 300 and a grid of 400 give x = -150. Integer division truncates, so a
			// width of 301 also gives -150.
			int gridLeftPos = -Mathf.Min( maxBulletWidth, gridWidth ) / 2; 
			Vector3 newBulletPos = bulletPoints.localPosition;
			newBulletPos.x = gridLeftPos;
			bulletPoints.localPosition = newBulletPos;
			
			// Set season time
			
			string seasonTime = LanguageManager.GetLocalizedString( season.ToString() + "Time_Message" );
			TransformHelpers.FindIncludingInactive( Transform, "SeasonTimeTitle" ).GetComponent< UILabel >().text = seasonTime;
			
            base.Show( fade );
    }

    public override void PanelFrameStepUpdate(float deltaTime)
    {
		  // The remaining time is the duration times the unfinished fraction: a duration of 600 at
		  // progress 0.25 leaves 450.
		  string timeString =
                    UIManager.FormatTimePartial( ClientRealmState.SeasonDuration * ( 1.0f - ClientRealmState.SeasonProgress ),
                        TimeHelpers.TimeFormat.Dynamic );
		TransformHelpers.FindIncludingInactive( Transform, "Time" ).GetComponent< UILabel >().text = timeString;
    }

    private void OnExitClicked( GameObject button )
    {
        GamePanelManager.HideCurrentPanel();
    }
    
	
	/// <summary>
	/// Maps a season and bullet index to that season's modifier scaled by 100 and truncated, so 0.8
	/// becomes 80 and 1.25 becomes 125. timeBased stays true except for the butcher reward bullets.
	/// Indices with no case, and index 0 outside spring, fall through to NoEffect.
	/// </summary>
	private int GetSeasonEffectValue( SeasonType season, int effect, out bool timeBased )
	{
		timeBased = true;
		switch ( season )
		{
			case SeasonType.Summer:
			{
				switch ( effect )
				{
					case 0:
						// default
						break;
					case 1:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Blacksmith ) );
					case 2:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Crop ) );
					case 3:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Tree ) );
					case 4:
						return (int)( 100 * ClientRealmState.SeasonalExtractionTimeModifier( season, GridCellType.Quarry ) );
					case 5:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Grass ) );
					case 6:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Tavern ) );
					case 7:
						timeBased = false;
						return (int)( 100 * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Butcher ) );
				}
				break;
			}
			case SeasonType.Autumn:
			{
				switch ( effect )
				{
					case 0:
						// default
						break;
					case 1:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Tavern ) );
					case 2:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Blacksmith ) );
					case 3:
						return (int)( 100 * ClientRealmState.SeasonalExtractionTimeModifier( season, GridCellType.Quarry ) );
					case 4:
						timeBased = false;
						return (int)( 100 * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Butcher ) );
					case 5:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Crop ) );
					case 6:
						return (int)( 100 * ClientRealmState.SeasonalConstructionOrUpgradeTimeModifier() );
					case 7:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Tree ) );
					case 8:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Grass ) );
				}
				break;
			}
			case SeasonType.Winter:
			{
				switch ( effect )
				{
					case 0:
						// default
						break;
					case 1: 
						// preservation effect is no longer used.
						break;
					case 2:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Tavern ) );
					case 3:
						return (int)( 100 * ClientRealmState.SeasonalConstructionOrUpgradeTimeModifier() );
					case 4:
						timeBased = false;
						return (int)( 100 * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Butcher ) );
					case 5:
						// Returned as markers instead of percentages;
						// DescriptionFromSeasonalPercentage turns them into their own strings.
						return DecayEffect;
					case 6:
						return StopGrowingEffect;
					case 7:
						return (int)( 100 * ClientRealmState.SeasonalExtractionTimeModifier( season, GridCellType.Quarry ) );
				}
				break;
			}
			case SeasonType.Spring:
			{
				switch ( effect )
				{
					case 0:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Crop ) );
					case 1:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Grass ) );
					case 2:
						return (int)( 100 * ClientRealmState.SeasonalExtractionTimeModifier( season, GridCellType.Quarry ) );
					case 3:
						return (int)( 100 * ClientRealmState.SeasonalConstructionOrUpgradeTimeModifier() );
					case 4:
						return (int)( 100 * ClientRealmState.SeasonalProductionTimeModifier( GridCellType.Tavern ) );
					case 5:
						timeBased = false;
						return (int)( 100 * ClientRealmState.SeasonalGrazerActionRewardModifier( GrazerActionType.Butcher ) );
				}
				break;
			}
		}
		return NoEffect;
	}
	
	/// <summary>
	/// The markers are checked first because both are greater than 100 and would otherwise take the
	/// slower/more branch. For example, a time-based 120 gives Season_Slower and 150 or more gives
	/// Season_MuchSlower; a reward-based 40 gives Season_MuchLess and 70 gives Season_Less.
	/// </summary>
	private string DescriptionFromSeasonalPercentage( int effectValue, bool timeBased )
	{
		if ( effectValue == DecayEffect )
		{
			return LanguageManager.GetLocalizedString( LocalizedStringID.Season_Decay );
		}
		if ( effectValue == StopGrowingEffect )
		{
			return LanguageManager.GetLocalizedString( LocalizedStringID.Season_StopGrowing );
		}
		if ( effectValue > 100 )
		{
			return LanguageManager.GetLocalizedString( 
				( effectValue >= 150 ? ( timeBased ? "Season_MuchSlower" : "Season_MuchMore" ) 
					: ( timeBased ? "Season_Slower" : "Season_More" ) ) );
		}
		if ( effectValue < 100 )
		{
			return LanguageManager.GetLocalizedString( ( effectValue <= 50 ? ( timeBased ? "Season_MuchFaster" : "Season_MuchLess" ) 
				: ( timeBased ? "Season_Faster" : "Season_Less" ) ) );
		}
		// Reached only for exactly 100, which Show never passes here because it treats 100 as
		// inactive.
		return "normal";
	}
}
