/*
 * Construction-menu action for bridges. A disabled button asks the action evaluator why bridge
 * construction is blocked on the selected cell and shows that blocker. An enabled button switches
 * the construction panel into bridge-extension state and shows arrow highlights. Both paths return
 * false.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class BridgeConstructionButtonAction : ConstructionButtonAction
	{
		public BridgeConstructionButtonAction( string buttonName, GridCellType cellType, LocalizedStringID buttonTextID ) : base( buttonName, cellType, buttonTextID )
		{
		}

		/// <summary>
		/// This is always Bridge, whatever cell type the constructor passes on.
		/// </summary>
		public override GridCellType CellType
		{
			get
			{
				return GridCellType.Bridge;
			}
		}

		public override bool TryPerform( SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState )
		{
			bool isEnabled = button.GetComponent<UIButton>().isEnabled;
			if ( !isEnabled )
			{
				// The evaluation result is used only to show the player what blocks the bridge
				// here.
				PlayerActionEvaluatorResult result = PlayerActionEvaluator.EvaluateConstructionAction( realmState, realmState.SelectedCell, CellType );

				panel.ShowPlayerActionEvaluatorBlocker( button, result, false );

				return false;
			}

			ConstructionOptionsPanel constructionOptionsPanel = panel as ConstructionOptionsPanel;
			if ( constructionOptionsPanel != null )
			{
				constructionOptionsPanel.SetState( PanelState.BridgeExtension );
				constructionOptionsPanel.ShowBridgeArrowHighlights( true );
			}

			return false;
		}

		public override bool CanPerform(ClientRealmState realmState)
		{
			// With no current selection there is no cell to test, so nothing can be performed.
			return realmState.CurrentSelection != null && realmState.CanConstruct( realmState.CurrentSelection.Cell, m_cellType );
		}
	}
}
