/*
 * Shows the name, portrait, rank, alive/total soldier count, active power and house colour of the
 * troop passed to FrameStepUpdate each frame, and hides the panel on null. A troop that is not a
 * UnitView is read as an ArtilleryView, with one soldier, no power and the artillery's own rank.
 * Clicking the power icon raises OnPowerIconClicked with the last shown troop cast to UnitView.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class UnitInfoBattlePanel : BattlePanel
	{
		public delegate void PowerIconClickedCallback(UnitView unit);

		public event PowerIconClickedCallback  OnPowerIconClicked;

		private readonly UISprite m_iconSprite;
		private readonly UILabel  m_nameLabel;
		private readonly UISprite m_rankSprite;
		private readonly UILabel  m_countLabel;
		private readonly UISprite m_powerSprite;
		private readonly UISprite m_powerBackgroundSprite;
        private readonly UISprite m_colourSprite;

		private TroopView m_troop;

		public UnitInfoBattlePanel( GameObject panelObject )
			: base( panelObject )
		{
			m_iconSprite = GetSprite( "Icon" );
			m_nameLabel = InitialiseLabel( "Name", null );
			m_rankSprite = GetSprite( "Rank" );
			m_countLabel = InitialiseLabel( "Count", null );
			m_powerBackgroundSprite = GetSprite( "PowerBase" );
			m_powerSprite = GetSprite( "Power" );
			m_colourSprite = GetSprite( "HouseColour" );

			InitialiseButton( "Power", PowerIconClicked );
			// Scales the panel by UIRoot's minimum height divided by 1080, e.g. minimumHeight 720
			// gives a scale of about 0.667.
			panelObject.transform.localScale = Vector3.one * ( GameObject.Find( "UIRoot" ).GetComponent<UIRoot>().minimumHeight / 1080.0f );
		}

		public void FrameStepUpdate( TroopView troop )
		{
			if( troop != null )
			{
				if( !IsVisible )
				{
					Show();
				}

                var unit = troop as UnitView;
                var artillery = troop as ArtilleryView;

                var unitType = troop.Type;
                // Units use the higher of their instance rank and tier index, e.g. rank 1 and tier
                // 2 give 2.
                var rankIndex =  unit != null ? System.Math.Max( unit.Model.InstanceSettings.RankIndex, unit.Model.TierIndex ) : artillery.Model.RankIndex;
                var aliveSoldierCount =  unit != null ? unit.Model.AliveSoldiers.Count : 1;
			    var soldierCount = unit != null ? unit.Model.SoldierCount : 1;
			    var powerType = unit != null ? unit.Model.ActivePowerType : PowerType.None;
			    // A frightened unit shows the warcry sprite whatever its power type.
			    var powerSpriteName = unit != null ? ( unit.Model.Frightened ? "BA_power_warcry" : PowerTypeInfo.GetBattlePowerSpriteName( powerType ) ) : null;

				m_nameLabel.text = LanguageManager.GetLocalizedString( UnitTypeInfo.GetNameLocalizedStringID( unitType ) );
				m_iconSprite.spriteName = UnitTypeInfo.GetSmallPortraitSpriteName( unitType ).Replace( "RE_", "BA_" );
				m_rankSprite.spriteName = ClientBattle.GetRankSpriteName( rankIndex );
				m_countLabel.text = aliveSoldierCount + "/" + soldierCount;
				// No power gives a fully transparent background.
				m_powerBackgroundSprite.color = powerType == PowerType.None ? new Color( 0, 0, 0, 0 ) : ClientBattle.BattleSettings.GetPowerColour( powerType );
				m_powerSprite.spriteName = powerSpriteName;
				m_colourSprite.color = troop.Army.Colour.ScaleRGB( HouseColourScale );

				m_troop = troop;
			}
			else if( IsVisible )
			{
				Hide();
			}
		}

		private void PowerIconClicked(GameObject button)
		{
			if( OnPowerIconClicked != null && m_troop != null )
			{
				// For a troop that is not a UnitView the cast yields null, and that null is passed
				// to the handlers.
				OnPowerIconClicked( m_troop as UnitView );
			}
		}
	}
}
