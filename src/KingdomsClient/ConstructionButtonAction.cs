/*
 * Performs the action of a construction button for one grid cell type and maps cell types to their
 * building sprite names. TryPerform treats the button's enabled state as the gate. A click on a
 * disabled button re-runs the construction evaluator to show why the action is blocked and to
 * highlight the cells that block it. A click on an enabled button returns the panel to its main
 * state. It then either shows a not-available message, does nothing for clearing, or opens the
 * construction popup, whose callback issues the construct order. TryPerform returns false on every
 * path.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ConstructionButtonAction : ButtonAction
	{
		/// <summary>
		/// The cell type this button builds. It is fixed at construction and read through CellType.
		/// </summary>
		protected readonly GridCellType m_cellType;

		public ConstructionButtonAction(string buttonName, GridCellType cellType, LocalizedStringID buttonTextID ) : base( buttonName, buttonTextID )
		{
			m_cellType = cellType;
		}

        /// <summary>
        /// Only this constructor sets NonLocalizedName. The localized constructor leaves it null.
        /// </summary>
        public ConstructionButtonAction(string buttonName, GridCellType cellType, string nonlocalizedButtonText) : base(buttonName, nonlocalizedButtonText)
		{
			m_cellType = cellType;
            NonLocalizedName = nonlocalizedButtonText;
        }

        public override GridCellType CellType
		{
			get
			{
				return m_cellType;
			}
		}

        public string NonLocalizedName { private set; get; }

		public override bool TryPerform( SelectionOptionsPanel panel, GameObject button, ClientRealmState realmState )
		{
			// A click on a disabled button is not ignored. It leads to the explanation below.
			bool isEnabled = button.GetComponent<UIButton>().isEnabled;
			if ( !isEnabled )
			{
				realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide();

				// The evaluator is run against the selected cell to get both the blocking reason
				// and any cells that block the action.
				PlayerActionEvaluatorResult result = PlayerActionEvaluator.EvaluateConstructionAction( realmState, realmState.SelectedCell, CellType );

				// The tutorial variant of the blocker is used only when the tutorial is active and
				// this button is the highlighted widget.
				bool bShowTutorialBlocker = realmState.TutorialActive && realmState.UIManager.IsWidgetHighlighted(button);

				panel.ShowPlayerActionEvaluatorBlocker( button, result, bShowTutorialBlocker );

				if ( result.BlockingCells != null )
				{
					// The second argument is true only for terrain lowering, so the blocking cells
					// are marked differently for lowering than for every other type.
					realmState.UIManager.SetTerrainChangeBlockingCells( result.BlockingCells, m_cellType == GridCellType.Lowering, false );
				}

				return false;
			}

			// The panel is returned to its main state before any of the outcomes below.
			panel.SetState( PanelState.Main );
			switch ( m_cellType )
			{
				// GridCellType.None shows a not-available message and makes sure the popup is
				// closed.
				case GridCellType.None:
					realmState.ShowMessage( LocalizedStringID.Building_Message_NotAvailable );
					realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide();
					break;

				// Clearing takes no further action here.
				case GridCellType.Clearing:
					break;

				default:
					// The popup is shown for the current selection's cell. Its callback closes the
					// popup and then issues the start order for the cell type the popup hands
					// back, cast from int.
					realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Show( realmState.CurrentSelection.Cell, m_cellType, delegate( int cellType )
					{
						realmState.UIManager.GamePanelManager.ConstructionPopupPanel.Hide();
						realmState.IssueConstructStartOrder( (GridCellType)cellType );
					} );
					break;
			}

			return false;
		}

		public override bool CanPerform(ClientRealmState realmState)
		{
			// A null selection returns false without calling CanConstruct.
			return realmState.CurrentSelection != null && realmState.CanConstruct( realmState.CurrentSelection.Cell, m_cellType );
		}

        /// <summary>
        /// Maps a cell type to a building sprite name. Several groups of non-building types share
        /// the generic "RE_building_normal" sprite, and any type not listed returns null.
        /// </summary>
        public static string SpriteName(GridCellType cellType)
        {
            switch (cellType)
            {
                case GridCellType.Base: return "RE_building_castle";
                case GridCellType.Farm: return "RE_building_farm";
                case GridCellType.WoodCutter: return "RE_building_woodcutter";
                case GridCellType.Digsite: return "RE_building_landfill";
                case GridCellType.Quarry: return "RE_building_quarry";
                case GridCellType.Tavern: return "RE_building_tavern";
                case GridCellType.Church: return "RE_building_church";
                case GridCellType.Market: return "RE_building_market";
                case GridCellType.Blacksmith: return "RE_building_blacksmith";
                case GridCellType.Slums: return "RE_building_slums";
                case GridCellType.Houses: return "RE_building_houses";
                case GridCellType.Mansions: return "RE_building_mansion";
                case GridCellType.SheepFarm: return "RE_building_sheep";
                case GridCellType.CattleFarm: return "RE_building_cattle";
                case GridCellType.Barracks: return "RE_building_barracks";
				case GridCellType.VikingBarracks: return "RE_building_viking_barracks";
                case GridCellType.ArcheryRange: return "RE_building_archery_range";
                case GridCellType.Stables: return "RE_building_stable";
                case GridCellType.KnightsQuarters: return "RE_building_knights_manor";
				case GridCellType.Workshop: return "RE_building_workshop";

                case GridCellType.Path: return "RE_building_road";
                case GridCellType.Dam: return "RE_building_dam";
                case GridCellType.Bridge: return "RE_building_bridge";
                case GridCellType.Harbour: return "RE_building_harbour";
                case GridCellType.Raising: return "RE_building_raise_terrain";
                case GridCellType.Lowering: return "RE_building_lower_terrain";

                // Terrain, deposit, natural, hunting, camp and other non-building types fall back
                // to the generic sprite.
                case GridCellType.Clearing:
                case GridCellType.Tomb:
                case GridCellType.StoneDeposit:
                case GridCellType.CoalDeposit:
                case GridCellType.SilverDeposit:
                case GridCellType.GoldDeposit:
                case GridCellType.Barren:
                case GridCellType.Riverbed:
                case GridCellType.Grass:
                case GridCellType.PineForest:
                case GridCellType.DecidForest:
                case GridCellType.Crop:
                case GridCellType.DecidStumps:
                case GridCellType.PineStumps:
                case GridCellType.Ruins:
                case GridCellType.FishingBoat:
                case GridCellType.TownWall:
                case GridCellType.Fish:
                case GridCellType.EnemyTowerBase:
				case GridCellType.EnemyTower:
                case GridCellType.BanditCamp:
				case GridCellType.InvaderCamp:
				case GridCellType.RaiderCamp:
                case GridCellType.Sand:
                case GridCellType.Sea:
				case GridCellType.Tree:
                    return "RE_building_normal";

                case GridCellType.NaturalFood:
                case GridCellType.NaturalWood:
                case GridCellType.NaturalStone:
                case GridCellType.NaturalSilver:
                    return "RE_building_normal";

                case GridCellType.HuntingBears:
                case GridCellType.HuntingBoars:
                case GridCellType.HuntingWolves:
                    return "RE_building_normal";

                case GridCellType.None: return "RE_building_normal";
                default:
                    break;
            }

            // Reached only for types not listed above, so callers can receive null.
            return null;
        }
	}
}
