using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// An advisor panel that displays information about what is shown in the current panel, highlighted buttons, hints as to what the state requires etc
	/// </summary>
	public class AdvisorSmallPanel : GamePanel, IAdvisorPanel
	{
		// Data 
		private readonly UILabel m_label;
		private readonly UIButton m_focusButton;

		public AdvisorSmallPanel( PanelManager panelManager ) : base( panelManager, GamePanelType.AdvisorSmallPanel )
		{
			m_label = GetLabel( "Label" );
			m_focusButton = InitialiseButton( "AdvisorPanelFocus", OnAdvicePanelFocus );
		}

		public override bool CanInitialiseWhilstActive
		{
			get
			{
				return true;
			}
		}

		// exposed properties
		public string Text
		{
			get
			{
				return m_label != null ? m_label.text : string.Empty;
			}
		}

		/// <summary>
		/// The extra flags exist to match the other advisor panels' Setup and are ignored.
		/// </summary>
		public void Setup( string text, bool unused = false, bool unused2 = false )
		{
			m_label.text = text;
			NGUITools.SetActive( m_focusButton.gameObject, true );
		}

		/// <summary>
		/// Does nothing outside the tutorial; the focus button shows only while it waits for a
		/// world selection that has a focus cell. enableFocus is ignored.
		/// </summary>
		public void UpdateFocus( bool enableFocus )
		{
			if ( !ClientRealmState.TutorialActive )
			{
				return;
			}

			bool show = ClientRealmState.ClientRealmTutorial.IsWaitingForWorldSelection && ClientRealmState.ClientRealmTutorial.FocusCell != null;
			m_focusButton.gameObject.SetActive( show );
		}

		private void OnAdvicePanelFocus( GameObject button )
		{
			GamePanelManager.OnAdvisorSmallFocus();
		}
	}

	public class AdvisorVerySmallPanel : GamePanel, IAdvisorPanel
	{
		private readonly UILabel m_label;

		public AdvisorVerySmallPanel( PanelManager panelManager ) : base( panelManager, GamePanelType.AdvisorVerySmallPanel )
		{
			m_label = GetLabel( "Label" );
		}

		public override bool CanInitialiseWhilstActive
		{
			get
			{
				return true;
			}
		}

		public void Setup( string text, bool unused = false, bool unused2 = false )
		{
			m_label.text = text;

			// This panel is in the bottom left corner, and will be occluded by the setups panel group if that panel is open, so we want to move up the advisor a little
			if ( Client.IsSmallScreen )
			{
				// The horizontal offset applies only while the setups group is visible; the
				// vertical offset always applies on small screens.
				Vector2 offset = Client.DisplaySettings.SmallScreenSettings.VerySmallAdvisorOffset;
				if ( !GamePanelManager.IsSetupsPanelGroupVisible )
				{
					offset.x = 0.0f;
				}

				Transform panelTransform = Transform.FindIncludingInactive( "AdvisorVerySmallPanel" );
				panelTransform.localPosition = offset;
			}
		}
	}
}
