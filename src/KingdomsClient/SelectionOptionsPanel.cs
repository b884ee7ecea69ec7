using KingdomsRealm;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// A game panel that has a vertical list of buttons which perform capabilities
	/// </summary>
	public abstract class SelectionOptionsPanel : GamePanel
	{
		#region state

		/// <summary>
		/// Number of option buttons each panel creates.
		/// </summary>
		protected const int MaxOptions = 8;
		/// <summary>
		/// int.MinValue marks no pending acknowledgement, a value that a real message ID is not
		/// expected to take.
		/// </summary>
		protected const int NotWaitingAck = int.MinValue;

        protected UIGridExtended m_buttonGrid;

		protected IconType m_actionCellsIconType;

        /// <summary>
        /// Only show the buttons after the specified message ID has been acknowledged by this client
        /// Note: Use this mainly at startup, as this stalls all message processing if the ID is not acknowledged straight away
        /// </summary>
        public int HiddenUntilAckID = NotWaitingAck;

        // State
        protected ClientGridCell         m_selectedCell = null;
        protected ClientGridCell         m_secondaryCell = null; // The second cell linked with this action, such as choice cell of a path
        protected int m_waitingAckID = NotWaitingAck;
		/// <summary>
		/// Cells currently showing action icons; selecting one of these is blocked unless the
		/// construction popup is open.
		/// </summary>
		protected HashSet<GridCell> m_activeActionCells = new HashSet<GridCell>();
		protected ClientGridCell      m_lastSelectedCell = null;

        public bool ChangeSelectionAllowed( GridCell cell ) { return ClientRealmState.UIManager.GamePanelManager.ConstructionPopupActive || !m_activeActionCells.Contains( cell ); }

        protected readonly GameObject m_optionsButton;
        /// <summary>
        /// Buttons are built by derived panels from the m_optionsButton template.
        /// </summary>
        protected readonly List<SelectedCellOptionsButton> m_optionsButtons = new List<SelectedCellOptionsButton>( MaxOptions );

		public int ActiveButtonCount
		{
			get
			{
				int activeButtonsCount = 0;
				foreach( SelectedCellOptionsButton b in m_optionsButtons )
				{
					if( b.Active )
					{
						activeButtonsCount++;
					}
				}

				return activeButtonsCount;
			}
		}

		public GridCell Cell
		{
			get { return m_selectedCell; }
		}

		public bool IsShowingActionIcons
		{
			get
			{
				return m_activeActionCells.Count > 0;
			}
		}

		public bool IsShowingActionIconOnCell( GridCell cell )
		{
			return m_activeActionCells.Contains( cell );
		}

		#endregion

		protected SelectionOptionsPanel( GamePanelManager panelManager, GamePanelType panelType )
			: base( panelManager, panelType, null )
		{
			m_optionsButton = UnityEngine.Object.Instantiate<GameObject>( Client.IsSmallScreen ? ClientRealm.RealmUISettings.OptionsButtonSmall : ClientRealm.RealmUISettings.OptionsButton );
			// The template is kept inactive; only the copies added to the grid are shown.
			m_optionsButton.SetActive( false );
		}

		#region To be overriden

		// To be overridden

		public abstract void SetupAndShow( ClientGridCell cell );
		public abstract bool CanHandle( KingdomsRealm.GridCell cell );

		public abstract bool OnGridCellClicked( ClientGridCell cell, GameObject button );
		public virtual bool ShowCellHeights { get { return false; } }

		#endregion

		#region public methods

		public virtual void CloseInvalidCapabilityMenuPanels( GridCell selectedCell )
        { }

		public GridCellType CellType
		{
			get; protected set;
		}

		public bool IsBreakableIce
		{
			get; protected set;
		}

		public bool HasWater
		{
			get; protected set;
		}
		
		public bool IsConnected
		{
			get; protected set;
		}

        public virtual void SetState( PanelState newState )
        {
            PanelState = newState;
            m_secondaryCell = null;
            GamePanelManager.ConstructionPopupPanel.Hide( false );
        }

        protected PanelState PanelState { get; set; }

        #region Visibility

		/// <summary>
		/// Resets to the main state and moves the selection into m_lastSelectedCell, only when the
		/// panel is not already hidden.
		/// </summary>
		public override void Hide( bool fade = false )
		{
			if( m_state != StateType.Hidden )
			{
                PanelState = PanelState.Main;

                if( m_selectedCell != null )
                {
                    m_lastSelectedCell = m_selectedCell;
                    m_selectedCell = null;
                }

                ShowActionCells( false );
                GamePanelManager.ConstructionPopupPanel.Hide( false );

                base.Hide( fade );
			}
		}

        #endregion

        #endregion

        #region Frame updates

		public override void PanelFrameStepUpdate( float deltaTime )
        {
            // NGUI does not support unity events for tweeners so force reposition
            m_buttonGrid.Reposition();
        }

        #endregion

        /// <summary>
        /// On small screens the background shows only while at least one button is active; on other
        /// screens it is always off. The construction panel is never changed here.
        /// </summary>
        protected void SetDarkBackground()
        {
            // Hide the background if there are no active buttons in panel and this is not the construction panel
            // The construction panel needs to be dark until it highlights when the cell builders are displayed
            if( !( this is ConstructionOptionsPanel ) )
            {
                // The background is expected to be the panel transform's first child.
                Transform bgTransform = Transform.GetChild( 0 );
                if( bgTransform != null )
                {
                    UISprite bgSprite = bgTransform.GetComponent<UISprite>();
                    if( bgSprite != null )
                    {
                        bgSprite.enabled = ( Client.IsSmallScreen && ActiveButtonCount > 0 );
                    }

                }
            }
        }


        #region Sub-Panel Cell Icons

        /// <summary>
        /// Returns the number of active action cells
        /// </summary>
        protected int ShowActionCells( bool show, IconType actionIcon = IconType.None, HashSet<GridCell> cells = null )
        {
            // Asking to show with no selected cell returns 0 before anything is cleared.
            if( null == m_selectedCell && show )
            {
                return 0;
            }

            ClearActionIcons();

            if( show )
            {
                // Show the action cells if we have any ( e.g. haven't already taken something )
                if( m_selectedCell.HasStructure )
                {
                    // The passed set is kept as is, not copied; a null set is replaced by an
                    // empty one.
                    m_activeActionCells = cells ?? new HashSet<GridCell>();
                    m_actionCellsIconType = actionIcon;
                    ShowActionIcons();
                }
            }
            else
            {
                m_actionCellsIconType = IconType.None;
            }

            return ( null == m_activeActionCells ) ? 0 : m_activeActionCells.Count;
        }

        /// <summary>
        /// Shows the icons on the selected cells
        /// </summary>
        protected virtual void ShowActionIcons()
        {
            // Show selected cells
            foreach( GridCell cell in m_activeActionCells )
            {
                // Path connection icons are drawn as arrows from the selected cell; every other
                // icon type goes on the cell itself.
                if( m_actionCellsIconType == IconType.ConnectPath )
                {
                    ClientRealmState.ShowArrowIcon( m_selectedCell, cell, IconTypeInfo.GetIconSpriteName( m_actionCellsIconType ) );
                }
                else
                {
                    GamePanelManager.UIManager.ShowCellActionIcon( (ClientGridCell)cell, m_actionCellsIconType );
                }
            }
        }

        protected virtual void ClearActionIcons()
        {
            // Remove any UI for construction cells
            foreach( ClientGridCell cell in m_activeActionCells )
            {
                // Icons are removed by the current icon type's sprite name, so
                // m_actionCellsIconType must not change before clearing.
                GamePanelManager.UIManager.TryRemoveGridCellIcon( cell, IconTypeInfo.GetIconSpriteName( m_actionCellsIconType ) );
            }

            m_activeActionCells.Clear();
        }

        #endregion
	}


}
