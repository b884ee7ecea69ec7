/*
 * Construction button that extends a path from the selected cell; whatever cell type it was built
 * with, CellType reports Path. When the button is disabled, TryPerform hides the construction
 * popup and shows why the action is blocked. Otherwise it builds at once if only one direction is
 * open, or lets the player pick a direction from arrow highlights.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class PathExtensionButtonAction : ConstructionButtonAction
	{
		public PathExtensionButtonAction( string buttonName, GridCellType cellType, LocalizedStringID buttonTextID ) : base( buttonName, cellType, buttonTextID )
		{
		}

		public override GridCellType CellType
		{
			get
			{
				return GridCellType.Path;
			}
		}

		public override bool TryPerform( SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState )
		{
			bool isEnabled = button.GetComponent<UIButton>().isEnabled;
			if ( !isEnabled )
			{
				realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide();

				PlayerActionEvaluatorResult result = PlayerActionEvaluator.EvaluateConstructionAction( realmState, realmState.SelectedCell, CellType );

				panel.ShowPlayerActionEvaluatorBlocker( button, result, false );

				return false;
			}

			ConstructionOptionsPanel constructionOptionsPanel = (ConstructionOptionsPanel)panel;
			if ( constructionOptionsPanel != null )
			{
				System.Collections.Generic.List<int> possibleConnections = realmState.SelectedCell.CalculatePossiblePathConnectionDirections( false );

				// With exactly one open direction, that direction's index picks the neighbour and
				// the path is built with no arrow step. Zero or two or more directions switch the
				// panel to PathExtension and show the arrows.
				if ( possibleConnections.Count == 1 )
				{
					constructionOptionsPanel.BuildPathDirectly( (ClientGridCell)realmState.SelectedCell.Neighbours[ possibleConnections[ 0 ] ] );
				}
				else
				{
					constructionOptionsPanel.SetState( PanelState.PathExtension );
					constructionOptionsPanel.ShowPathArrowHighlights( true );
				}
			}

			// TryPerform returns false on every branch.
			return false;
		}

		public override bool CanPerform(ClientRealmState realmState)
		{
			return realmState.CurrentSelection != null && realmState.CanConstruct( realmState.CurrentSelection.Cell, m_cellType );
		}
	}
}
