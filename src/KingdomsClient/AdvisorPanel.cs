using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// An advisor panel that displays information about what is shown in the current panel, highlighted buttons, hints as to what the state requires etc
	/// </summary>
	public class AdvisorPanel : GamePanel, IAdvisorPanel
	{
		/// <summary>
		/// m_cancelButton is never assigned here, so the cancel toggle in Setup only runs if it is
		/// non-null.
		/// </summary>
		private readonly UIButton m_dismissButton;
		private readonly UIButton m_cancelButton;

		public AdvisorPanel( PanelManager panelManager ) : base( panelManager, GamePanelType.AdvisorPanel )
		{
			m_dismissButton = InitialiseButton( "Confirm", OnConfirmClicked );
		}

		/// <summary>
		/// Returns true, allowing the panel to be set up again while already showing.
		/// </summary>
		public override bool CanInitialiseWhilstActive
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns false, so options panels remain open while this advisor is shown.
		/// </summary>
		public override bool HideOptionsPanel
		{
			get
			{
				return false;
			}
		}

		public void Setup( string text, bool hideDismiss, bool showCancel )
		{
			InitialiseLabel( "Label", text );

			NGUITools.SetActive( m_dismissButton.gameObject, !hideDismiss );

			if ( m_cancelButton != null )
			{
				NGUITools.SetActive( m_cancelButton.gameObject, showCancel );
			}
		}

		private void OnConfirmClicked( GameObject button )
		{
			GamePanelManager.OnAdvicePanelDismissed( this );
		}
	}

}
