/*
 * Sets the surrender panel's localised title, message and button text, and reports the player's
 * choice through OnAction. Surrender raises true, while Cancel and the Invisible button raise
 * false. Nothing is raised when no handler is subscribed.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class SurrenderBattlePanel : BattlePanel
	{
		public delegate void CloseCallback(bool surrenderOK);

		public event CloseCallback OnAction;

		public SurrenderBattlePanel( GameObject panelObject )
			: base( panelObject )
		{
		    InitialiseLabel( "Title", LocalizedStringID.Surrender_Title );
			InitialiseLabel( "Message", LocalizedStringID.Surrender_Description );

		    InitialiseButton( "Surrender", OnSurrenderButtonClicked, null, LocalizedStringID.UI_Action_Surrender );
            InitialiseButton( "Cancel", OnCancelButtonClicked );
		    // Clicking the Invisible button cancels, the same as Cancel.
		    InitialiseButton( "Invisible", OnCancelButtonClicked );
		}

		private void OnCancelButtonClicked( GameObject button )
		{
			if( OnAction != null )
			{
				OnAction( false );
			}
		}

		private void OnSurrenderButtonClicked( GameObject button )
		{
			if( OnAction != null )
			{
				OnAction( true );
			}
		}

	}
}
