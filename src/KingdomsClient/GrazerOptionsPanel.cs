/*
 * Builds and drives the option-button panel shown for a selected grazer cell, and defines the
 * button wrapper it uses. The constructor clones a template button into a fixed pool. SetupAndShow
 * and PostRealmDeserialization fill that pool by asking PlayerActionEvaluator which grazer
 * capabilities apply to the selected cell. Button i shows capability i of that list, and any
 * button past the list is deactivated. A click on an enabled button sends a semicolon-separated
 * order to the server and records the returned message ID in m_waitingAckID until a matching realm
 * update clears it. A click on a disabled button instead shows why the action is blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KingdomsClient
{
	public class GrazerOptionsPanel : SelectionOptionsPanel
	{
		/// <summary>
		/// Capability whose action cells are being shown; SetupAndShow compares it with
		/// GrazerCapability.None to decide whether to try keeping that sub-state when the same cell
		/// is shown again.
		/// </summary>
		private GrazerCapability m_activeCapability;

		public GrazerOptionsPanel( GamePanelManager panelManager )
			: base( panelManager, GamePanelType.GrazerOptionsPanel )
		{
			Transform grid = Transform.FindIncludingInactive( "GrazerOptionsPanel" );
			m_buttonGrid = grid.GetComponent<UIGridExtended>();

			// Each grid cell is as wide as the template button's widget, plus extra spacing on
			// small screens, so the buttons do not overlap.
			int cellWidth = m_optionsButton.GetComponent<UIWidget>().width;
			if( Client.IsSmallScreen )
			{
				cellWidth += Client.DisplaySettings.SmallScreenSettings.AdditionalOptionsMenusButtonSpacing;
			}

			m_buttonGrid.cellWidth = cellWidth;

			// Instantiate options buttons
			m_optionsButtons.Clear();

			// Creates the full pool of MaxOptions buttons once, all inactive; later setup only
			// shows, hides and relabels them and never adds or removes any.
			for( int idx = 0; idx < MaxOptions; ++idx )
			{
				GameObject buttonGameObject = NGUITools.AddChild( grid.gameObject, m_optionsButton );
				// The index name keeps the child objects distinct in the grid.
				buttonGameObject.name = idx.ToString();
				SelectedCellOptionsButton button = new SelectedCellOptionsButton( this, buttonGameObject ) { Active = false };
				// Both handlers receive the clicked GameObject, and FindOptionsButton maps it back
				// to its wrapper.
				button.GameObject.GetComponent<UIButtonClick>().OnClicked = this.OnButtonClicked;
				button.GameObject.GetComponent<UIButtonClick>().OnClickedDisabled = this.OnButtonClickedDisabled;
				m_optionsButtons.Add( button );
			}

			m_buttonGrid.Reposition();
		}

		#region details
		//
		//	CAPABILITY DETAILS
		//

		/// <summary>
		/// Holds details on a grazer capability
		/// </summary>
		private class GrazerButtonDetails
		{
			public SelectionOptionsButtonType ButtonType { get; set; }
			public LocalizedStringID ButtonLabel { get; set; }
			public int ButtonCount { get; set; }
			public string ButtonSound { get; set; }
		}

		/// <summary>
		/// Capability details
		/// </summary>
		private static readonly Dictionary<GrazerCapability, GrazerButtonDetails> CapabilityButtonDetails = new Dictionary<GrazerCapability, GrazerButtonDetails>()
		{
            { GrazerCapability.Clear, new GrazerButtonDetails() { ButtonType = SelectionOptionsButtonType.Clear, ButtonLabel = LocalizedStringID.Structure_Action_Clear} },
            { GrazerCapability.Complete, new GrazerButtonDetails() { ButtonType = SelectionOptionsButtonType.Complete, ButtonLabel = LocalizedStringID.Structure_Action_SpeedupConstruction} },
            { GrazerCapability.CancelClear, new GrazerButtonDetails() { ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel} },
            { GrazerCapability.CancelShearing, new GrazerButtonDetails() { ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
            { GrazerCapability.CancelButchering, new GrazerButtonDetails() { ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
            { GrazerCapability.CancelSkinning, new GrazerButtonDetails() { ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
            { GrazerCapability.CancelTrading, new GrazerButtonDetails() { ButtonType = SelectionOptionsButtonType.Cancel, ButtonLabel = LocalizedStringID.Structure_Action_Cancel } },
		};

		#endregion

        #region Public Methods

        /// <summary>
        /// Evaluating with GrazerCapability.None asks only whether a grazer panel applies to the
        /// cell at all, not whether any particular action can be done.
        /// </summary>
        public override bool CanHandle( KingdomsRealm.GridCell cell )
        {
            KingdomsRealm.PlayerActionEvaluatorResult result = KingdomsRealm.PlayerActionEvaluator.EvaluateGrazerAction( ClientRealmState, cell, GrazerCapability.None );
            return result.Capable;
        }

        public override void PostRealmDeserialization( int messageID )
        {
            // The pending ack is cleared only when nothing was pending or this update carries the
            // awaited ID; an unrelated update leaves it set.
            if( m_waitingAckID == NotWaitingAck || m_waitingAckID == messageID )
            {
                m_waitingAckID = NotWaitingAck;
            }

            // Buttons are rebuilt on every realm update, whether or not the ack matched, so labels
            // and enabled states follow the new server state.
            SetupButtons();
        }

        public override bool OnGridCellClicked( ClientGridCell clickedCell, GameObject button )
        {
            // Returning false leaves grid-cell clicks unhandled by this panel.
            return false;
        }

        #endregion

        #region Setup methods

		public override void SetupAndShow( ClientGridCell cell )
		{
			bool showMainMenu = true;

			// The capability sub-state is kept only when the panel is already showing the same
			// cell; m_selectedCell still holds the previous cell here because it is reassigned
			// further down.
			bool hasCapabilityActionCells = IsVisible && m_selectedCell == cell && m_activeCapability != GrazerCapability.None;
			if( hasCapabilityActionCells )
			{
				// Check capability is still available
				showMainMenu = ShowCapabilityActionCells( m_activeCapability ) <= 0;
			}

			if( showMainMenu )
			{
				PanelState = KingdomsClient.PanelState.Main;
				// Passing None resets m_activeCapability, so a later call on the same cell starts
				// from the main menu.
				ShowCapabilityActionCells( GrazerCapability.None );
				GamePanelManager.ConstructionPopupPanel.Hide( false );
			}

			Show( false );

			// Assigned after the comparison above and before SetupButtons, which evaluates
			// capabilities against this cell.
			m_selectedCell = cell;
			
			CellType = m_selectedCell.CellType;
			HasWater = m_selectedCell.HasWater;
			IsConnected = m_selectedCell.HasConnectedPathNeighbours;
			IsBreakableIce = m_selectedCell.IsBreakableIce;

			SetupButtons();
		}

        /// <summary>
        /// Refreshes only the enabled flag of buttons already set up by SetupButtons, and keeps
        /// their labels and icons. It relies on GetCapabilities returning the same order, so that
        /// button i still matches capability i.
        /// </summary>
        private void UpdateButtonStates()
        {
            List<GrazerCapability> capabilities = GetCapabilities();
            for( int i = 0; i < m_optionsButtons.Count; ++i )
            {
                if( i < capabilities.Count )
                {
                    // A button is enabled only when the UI manager has not disabled it and the
                    // evaluator says the action can be performed now, which is stricter than
                    // merely capable.
                    m_optionsButtons[ i ].Enabled = !ClientRealmState.UIManager.IsButtonDisabled( m_optionsButtons[ i ].UIButton.gameObject ) && KingdomsRealm.PlayerActionEvaluator.EvaluateGrazerAction( ClientRealmState, m_selectedCell, capabilities[ i ] ).CanPerform;
                }
                else
                {
                    m_optionsButtons[ i ].Active = false;
                }
            }
        }

        private void SetupButtons()
		{
            // Index i of this list pairs with button i. At most seven capabilities come back, so
            // all of them fit in the pool of eight buttons.
            List<GrazerCapability> capabilities = GetCapabilities();
            for( int idx = 0; idx < m_optionsButtons.Count; ++idx )
			{
				if( idx < capabilities.Count )
				{
                    InitialiseButton( m_optionsButtons[ idx ], capabilities[ idx ] );
				}
				else
				{
					m_optionsButtons[ idx ].Active = false;
				}
			}

            m_buttonGrid.Reposition();

            // Runs after the buttons are activated, because the base method counts active buttons
            // to decide whether the background sprite shows.
            base.SetDarkBackground();
		}

        private List<GrazerCapability> GetCapabilities()
        {
            List<GrazerCapability> capabilities = new List<GrazerCapability>();
            // Tries the integer values 0 through 6 cast to GrazerCapability and keeps those the
            // evaluator marks Capable, in ascending enum order; an empty list hides every button.
            for( int idx = 0; idx < 7; ++idx )
            {
                KingdomsRealm.PlayerActionEvaluatorResult result = KingdomsRealm.PlayerActionEvaluator.EvaluateGrazerAction( ClientRealmState, m_selectedCell, (GrazerCapability)idx );
                if( result.Capable )
                {
                    capabilities.Add( (GrazerCapability)idx );
                }
            }

            return capabilities;
        }


		/// <summary>
		/// Initialises an options button
		/// </summary>
		private void InitialiseButton( SelectedCellOptionsButton button, GrazerCapability capability )
        {
			// Stored as an int so the click handlers can cast it back to recover which capability
			// the button represents.
			button.Capability = (int)capability;

            KingdomsRealm.PlayerActionEvaluatorResult evaluateResult = KingdomsRealm.PlayerActionEvaluator.EvaluateGrazerAction( ClientRealmState, m_selectedCell, capability );
            // Setting Active resets Enabled to false whenever visibility changes, so the enabled
            // state is assigned afterwards.
            button.Active = evaluateResult.Capable;

			if( button.Active )
			{
				GrazerButtonDetails buttonDetails = GetCapabilityButtonDetails( ClientRealmState, capability );
				// With no table entry the button is still activated but keeps whatever name, icon
				// and count it had before.
				if( null != buttonDetails )
				{
					button.Name = LanguageManager.GetLocalizedString(buttonDetails.ButtonLabel);
					button.ButtonType = buttonDetails.ButtonType;
					// For Complete this is the cell's speed-up cost, and the count label hides
					// itself when the value is zero.
					button.Count = buttonDetails.ButtonCount;
					button.Locked = false;
                    button.Enabled = !ClientRealmState.UIManager.IsButtonDisabled( button.UIButton.gameObject ) && evaluateResult.CanPerform;
                }
            }
        }
        
        #endregion

        #region Button handling

        /// <summary>
        /// Order of precedence is a local action first, then a switch to a sub-panel state, then a
        /// server order. Each earlier step that takes effect stops the later ones, and with the
        /// helpers as written every click reaches the server order.
        /// </summary>
        private void OnButtonClicked( GameObject button )
        {
            // Returns null for objects that are not in this panel's pool, and such clicks are
            // ignored.
            SelectedCellOptionsButton optionButton = FindOptionsButton( button );
            if( null != optionButton )
            {
                GrazerCapability capability = (GrazerCapability)optionButton.Capability;

                // Check we have any local action
                bool localActionTaken = ProcessCapabilityLocalAction( capability );

				// Check if we need to process an extra panel state
				if (!localActionTaken)
				{
					PanelState newPanelState = CapabilitiesActivePanelState(capability);
					if (newPanelState != PanelState.Main)
					{
						PanelState = newPanelState;

						// Display action cells for the grazer capability
						ShowCapabilityActionCells(capability);

						// No more processing
						localActionTaken = true;
					}
				}


                // Issue the grazer order with the server
				if( !localActionTaken )
				{
					// m_secondaryCell may be null, and it is then encoded as -1 coordinates.
					IssueServerGrazerOrder( capability, m_selectedCell, m_secondaryCell );
				}

			}
        }

        /// <summary>
        /// Records the capability as active, which SetupAndShow checks on its next call, and
        /// reports the number of action cells, zero here.
        /// </summary>
        private int ShowCapabilityActionCells( GrazerCapability capability )
        {
			m_activeCapability = capability;

            int actionCellCount = 0;

            return actionCellCount;
        }

		private void OnButtonClickedDisabled( GameObject button )
		{
			SelectedCellOptionsButton optionButton = FindOptionsButton( button );
			if( null != optionButton )
			{
				GrazerCapability capability = (GrazerCapability)optionButton.Capability;

				// Re-evaluates at click time, so the explanation matches the current realm state
				// and not the state when the button was set up.
				KingdomsRealm.PlayerActionEvaluatorResult evaluateResult = KingdomsRealm.PlayerActionEvaluator.EvaluateGrazerAction( ClientRealmState, m_selectedCell, capability );

				ShowPlayerActionEvaluatorBlocker( button, evaluateResult, false, false );

				// Blocking cells are highlighted only when the evaluator supplied a non-empty set,
				// and a null set is skipped.
				if( null != evaluateResult.BlockingCells && evaluateResult.BlockingCells.Count > 0 )
				{
					m_uiManager.SetTerrainChangeBlockingCells( evaluateResult.BlockingCells, evaluateResult.BlockingLower, true );
				}
			}
		}

		private PanelState CapabilitiesActivePanelState(GrazerCapability capability)
        {
            // Every capability maps to PanelState.Main, so OnButtonClicked never switches to a
            // sub-panel.
            return PanelState.Main;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Returns the options button matching the specified button game object
        /// </summary>
        private SelectedCellOptionsButton FindOptionsButton( GameObject button )
        {
            // Linear search, which is enough for a pool of MaxOptions buttons; it matches on
            // object identity.
            foreach( SelectedCellOptionsButton optionButton in m_optionsButtons )
            {
                if( optionButton.GameObject == button )
                {
                    return optionButton;
                }
            }

            return null;
        }

        /// <summary>
        /// Issues a capability order with the server
        /// </summary>
        private void IssueServerGrazerOrder( GrazerCapability capability, KingdomsRealm.GridCell primaryCell, KingdomsRealm.GridCell secondaryCell = null )
        {
            // Trigger order
            string orderDetails = string.Format( "{0};{1};{2};{3};{4};{5}", KingdomsRealm.RealmClientOrderType.GrazerAction, capability, primaryCell.X, primaryCell.Y, secondaryCell != null ? secondaryCell.X : -1, secondaryCell != null ? secondaryCell.Y : -1 );
            // SendClientMessage returns the message ID; storing it lets PostRealmDeserialization
            // recognise the update that answers this order. For example, Clear on primary cell
            // (3,5) with no secondary cell produces "GrazerAction;Clear;3;5;-1;-1", because
            // string.Format writes each enum as its name.
            BeginWaitingForServerUpdate( ClientRealmState.ClientRealm.SendClientMessage( orderDetails, null ) );

			// Play a sound for this capability event
			GrazerButtonDetails buttonDetails = GetCapabilityButtonDetails( ClientRealmState, capability );
			// The sound name was just written into the shared details entry, and an empty or null
			// name plays nothing.
			if( !string.IsNullOrEmpty( buttonDetails.ButtonSound ) )
			{
				SoundEngine.TriggerUISound( buttonDetails.ButtonSound );
			}

			// Only enabled flags are refreshed right away; labels are rebuilt when the realm
			// update arrives.
			UpdateButtonStates();
		}

		/// <summary>
		/// Blocks input until server has processed a message we have sent
		/// </summary>
		/// <param name="ackIDToWaitFor"></param>
		private void BeginWaitingForServerUpdate( int ackIDToWaitFor )
        {
            // Overwrites any earlier pending ID, so only the most recent order is awaited.
            m_waitingAckID = ackIDToWaitFor;
        }

        /// <summary>
        /// Hides all options buttons
        /// </summary>
        private void HideOptionsButtons()
        {
            // Deactivating also forces each button's Enabled to false through the Active setter.
            foreach( SelectedCellOptionsButton button in m_optionsButtons )
            {
                button.Active = false;
            }
        }

        /// <summary>
        /// Checks if there is any local action to take for a capability and executes it if so
        /// </summary>
		private bool ProcessCapabilityLocalAction( GrazerCapability capability )
		{
			// Returning false always passes the click on to the panel-state and server-order
			// steps.
			return false;
		}

		/// <summary>
		/// Returns a map of button details if capability is valid
		/// </summary>
		private GrazerButtonDetails GetCapabilityButtonDetails( ClientRealmState realmState, GrazerCapability capability )
		{
			// Capabilities missing from the table return null, and callers must check before using
			// the result.
			if( !CapabilityButtonDetails.ContainsKey( capability ) )
			{
				return null;
			}

			GrazerButtonDetails details = CapabilityButtonDetails[ capability ];

			// These two fields are written into the shared static instance on every lookup, so
			// they always hold the values for the most recent call for that capability.
			details.ButtonCount = GetCapabilityButtonCount( capability );
			details.ButtonSound = SoundEngine.GetGrazerActionButtonSound( capability.ToString() );

			return details;
		}

		/// <summary>
		/// Returns the count to show on the button for this capability (0 means hidden)
		/// </summary>
		private int GetCapabilityButtonCount( GrazerCapability capability )
		{
			switch( capability )
			{
				case GrazerCapability.Complete:
					{
						// Complete shows the cell's speed-up cost; every other capability falls
						// through to 0, which hides the count.
						return m_selectedCell.SpeedupCost;
					}
			}

			return 0;
		}
		#endregion
	}

	#region Button

	/// <summary>
	/// Button on the left of the selected cell options panel
	/// The button itself is considered the parent in this case
	/// </summary>
	public class SelectedCellOptionsButton
	{
		/// <summary>
		/// Capability stored as a plain int so one button type can serve panels with different
		/// capability enums.
		/// </summary>
		public int Capability { get; set; }

		/// <summary>
		/// Written by the Locked setter, which also drives the padlock child's visibility.
		/// </summary>
		private bool m_locked;

		private readonly UIButton m_button;
		private SelectionOptionsButtonType m_buttonType;
		private readonly UILabel m_nameLabel;
		private readonly UILabel m_countLabel;
        private readonly UILabel m_goldLabel;


        /// <summary>
        /// Child labels are found by name, and any that are missing stay null and are skipped by
        /// the setters. The default Generic type hides the icon group until a real type is
        /// assigned.
        /// </summary>
        public SelectedCellOptionsButton( GamePanel panel, GameObject button, SelectionOptionsButtonType buttonType = SelectionOptionsButtonType.Generic )
        {
            m_button = button.GetComponent<UIButton>();

            ButtonType = buttonType;

			m_nameLabel = ( null != button.transform.FindIncludingInactive( "Label" ) ) ? button.transform.FindIncludingInactive( "Label" ).GetComponent<UILabel>() : null;
			m_countLabel = ( null != button.transform.FindIncludingInactive( "CountLabel" ) ) ? button.transform.FindIncludingInactive( "CountLabel" ).GetComponent<UILabel>() : null;
            m_goldLabel = ( null != button.transform.FindIncludingInactive( "GoldLabel" ) ) ? button.transform.FindIncludingInactive( "GoldLabel" ).GetComponent<UILabel>() : null;

            // Hide the gold label until a cost is set
            if( null != m_goldLabel )
            {
                NGUITools.SetActive( m_goldLabel.gameObject, false );
            }

            if( null != m_countLabel )
            {
                // Cleared and hidden so that no count shows until the Count setter gets a positive
                // value.
                m_countLabel.GetComponent<UILabel>().text = string.Empty;
                NGUITools.SetActive( m_countLabel.gameObject, false );
            }

            // Set colours if we are overriding them in the skin
            m_button.UpdateColorAndOverBright( true, true );
            // Called once with each value of the first argument, so both colour states are
            // refreshed from the skin.
            m_button.UpdateColorAndOverBright( false, true );
        }

        public UIButton UIButton
		{
			// Looks up the component on every access; it is the same object m_button refers to.
			get { return GameObject.GetComponent<UIButton>(); }
		}

        public GameObject GameObject
		{
			get { return m_button.gameObject; }
		}

		public bool Active
		{
			get { return NGUITools.GetActive( m_button.gameObject ); }
			set
			{
				// Changes only on a real transition, so setting the same value leaves Enabled
				// untouched. Callers that need a given enabled state must assign Enabled after
				// Active.
				if( Active != value )
                {
					NGUIHelpers.SetActive( m_button.gameObject, value );
					m_button.GetComponent<UIWidget>().MarkAsChanged();

                    // We need to reset the enabled state when reactivating, as the button colour tweener won't update it
                    Enabled = false;
				}
			}
		}

		public bool Enabled
		{
			get { return m_button.isEnabled; }
			set
			{
				// Skips redundant writes. Child colour tweening is turned on before isEnabled
				// changes, so the children follow the new colour.
				if( m_button.isEnabled != value )
				{
					m_button.recursiveChildColorTweening = true;
                    m_button.GetComponent<UIWidget>().MarkAsChanged();
                    m_button.isEnabled = value;
                }
			}
		}

		public bool Locked
		{
			// Write-only; nothing reads m_locked back in the shown code.
			set
			{
				m_locked = value;
				Transform padlock = m_button.transform.FindIncludingInactive( "Padlock" );
				if( null != padlock )
				{
					// The padlock is shown exactly when the button is locked, and buttons without
					// a Padlock child ignore the value.
					NGUITools.SetActive( m_button.transform.FindIncludingInactive( "Padlock" ).gameObject, m_locked );
				}
			}
		}

		public string Name
		{
			set
            {
                // Buttons without a Label child silently drop the name.
                if( null != m_nameLabel )
                {
                    m_nameLabel.text = value;
                }
			}
		}

        public int GoldCost
        {
            set
            {
                if( null != m_goldLabel )
                {
                    // For example, a cost of 12 reads "12" on small screens and " 12 <Gold>"
                    // otherwise; a cost of 0 or less hides the label.
                    m_goldLabel.text = Client.IsSmallScreen ? value.ToString() : " " + value + " <Gold>";
                    NGUITools.SetActive( m_goldLabel.gameObject, value > 0 );

                    // Also adjust the position of the normal label
                    if( !Client.IsSmallScreen )
                    {
                        Vector3 nameLabelPos = m_nameLabel.transform.localPosition;
                        // On large screens the name label moves up to y 57 when a cost is shown,
                        // and back to 42 when it is not, to make room for the gold line.
                        nameLabelPos.y = value > 0 ? 57 : 42;
                        m_nameLabel.transform.localPosition = nameLabelPos;
                    }
                }
            }
        }

        public ResourceType ResourceType
		{
			set
			{
				// Buttons without a Resource child ignore the value; otherwise the sprite is
				// enabled and swapped to the icon for that resource.
				Transform resourceTransform = m_button.transform.FindIncludingInactive( "Resource" );
				if( null != resourceTransform )
				{
					UISprite spriteComponent = resourceTransform.GetComponent<UISprite>();
					spriteComponent.enabled = true;
					spriteComponent.spriteName = IconTypeInfo.GetIconSpriteName( value );
				}
			}
		}

		public SelectionOptionsButtonType ButtonType
		{
			set
			{
				// Stored even when there is no IconSprite child, in which case no visual change
				// happens.
				m_buttonType = value;

				Transform iconTransform = m_button.transform.FindIncludingInactive( "IconSprite" );
				if( null != iconTransform )
				{
					switch( m_buttonType )
					{
                        case SelectionOptionsButtonType.Generic:
						{
							// Generic buttons hide the whole icon group, the sprite's parent,
							// rather than showing an empty sprite.
							NGUITools.SetActive( iconTransform.parent.gameObject, false );
							break;
						}
						default:
						{
							UISprite spriteComponent = iconTransform.GetComponent<UISprite>();
							spriteComponent.spriteName = ButtonTypeSpriteName( m_buttonType );
							NGUITools.SetActive( iconTransform.parent.gameObject, true );
							break;
						}
					}
				}
			}
		}

		public int Count
		{
			set
			{
                // Enable/Disable the count label and ring together
				if( null != m_countLabel )
				{
					// The text is set even for zero, but the label is then hidden. For example, 25
					// shows "25", while 0 hides the label.
					m_countLabel.text = value.ToString();
					NGUITools.SetActive( m_countLabel.gameObject, value > 0 );

                    // The ring is toggled only when the label's direct parent is named CountRing,
                    // so that it appears and disappears with the count.
                    UIRect parentCount = m_countLabel.parent.name == "CountRing" ? m_countLabel.parent : null;
                    if( null != parentCount )
                    {
                        NGUITools.SetActive( parentCount.gameObject, value > 0 );
                    }
                }
			}
		}

		#region Private methods

		/// <summary>
		/// Several types share one sprite, for example Complete and PayTributeGold. Generic returns
		/// an empty string, and any type not listed falls through to null.
		/// </summary>
		private static string ButtonTypeSpriteName( SelectionOptionsButtonType buttonType )
		{
			switch( buttonType )
			{
                case SelectionOptionsButtonType.Generic:
                {
                    return string.Empty;
                }
                case SelectionOptionsButtonType.Upgrade:
				{
					return "RE_icon_upgrade";
				}
                case SelectionOptionsButtonType.Masters:
					{
						return "RE_icon_masters";
					}
                case SelectionOptionsButtonType.TrainWorkers:
                {
                    return "RE_icon_train_worker";
                }
                case SelectionOptionsButtonType.Advisors:
                {
                    return "RE_advisor_quest";
                }
                case SelectionOptionsButtonType.Cargo:
                {
                    return "RE_icon_harbour";
                }
                case SelectionOptionsButtonType.Leaderboard:
                {
                    return "RE_icon_details";
                }
                case SelectionOptionsButtonType.AddWorker:
                case SelectionOptionsButtonType.ReplaceWorker:
                {
                    return "RE_icon_add_worker";
                }
                case SelectionOptionsButtonType.AddSkilledWorker:
                case SelectionOptionsButtonType.ReplaceSkilledWorker:
                {
                    return "RE_icon_add_skilled";
                }
                case SelectionOptionsButtonType.Exchange:
                {
                    return "RE_icon_exchange";
                }
                case SelectionOptionsButtonType.BuildWall:
				{
					return "RE_icon_wall_build";
				}
                case SelectionOptionsButtonType.DestroyWall:
                {
                    return "RE_icon_wall_destroy";
                }
                case SelectionOptionsButtonType.Demolish:
                {
                    return "RE_icon_demolish";
                }
                case SelectionOptionsButtonType.Complete:
                {
                    // Complete uses the gold resource sprite, matching the speed-up gold count
                    // shown beside it.
                    return "RE_resource_gold";
                }
                case SelectionOptionsButtonType.Harvest:
                {
                    return "RE_icon_harvesting";
                }
                case SelectionOptionsButtonType.RushedHarvest:
                {
                    return "RE_icon_rushed_harvesting";
                }
                case SelectionOptionsButtonType.Fell:
                {
                    return "RE_icon_felling";
                }
                case SelectionOptionsButtonType.RushedFelling:
                {
                    return "RE_icon_rushed_felling";
                }
                case SelectionOptionsButtonType.Mine:
                {
                    return "RE_icon_mining";
                }
                case SelectionOptionsButtonType.Dig:
                {
                    return "RE_icon_rushed_mining";
                }
                case SelectionOptionsButtonType.Prospect:
                {
                    return "RE_icon_prospect";
                }
                case SelectionOptionsButtonType.BuySheep:
                {
                    return "RE_icon_sheep";
                }
                case SelectionOptionsButtonType.Shear:
                {
                    return "RE_icon_shearing";
                }
                case SelectionOptionsButtonType.Butcher:
                {
                    return "RE_icon_butchering";
                }
                case SelectionOptionsButtonType.BuyCattle:
                {
                    return "RE_icon_cattle";
                }
                case SelectionOptionsButtonType.Trade:
                {
                    return "RE_icon_trade";
                }
                case SelectionOptionsButtonType.Skin:
                {
                    return "RE_icon_skinning";
                }
                case SelectionOptionsButtonType.Connect:
                {
                    return "RE_icon_connect";
                }
                case SelectionOptionsButtonType.Clear:
                {
                    return "RE_icon_clear";
                }
                case SelectionOptionsButtonType.ExploreTomb:
                {
                    return "RE_icon_tomb_explore";
                }
                case SelectionOptionsButtonType.DestroyTomb:
                {
                    return "RE_icon_tomb_destroy";
                }
                case SelectionOptionsButtonType.Fish:
                {
                    return "RE_icon_fishing";
                }
                case SelectionOptionsButtonType.Trawl:
                {
                    return "RE_icon_trawling";
                }
                case SelectionOptionsButtonType.PayTributeGold:
                {
                    return "RE_resource_gold";
                }
                case SelectionOptionsButtonType.PayTributeSilver:
                {
                    return "RE_resource_silver";
                }
                case SelectionOptionsButtonType.PayTributeFood:
                {
                    return "RE_resource_food";
                }

                case SelectionOptionsButtonType.PayTributeStone:
                {
                    return "RE_resource_stone";
                }
                case SelectionOptionsButtonType.PayTributeWood:
                {
                    return "RE_resource_wood";
                }
                case SelectionOptionsButtonType.Battle:
				{
					return "RE_icon_battle";
				}
				case SelectionOptionsButtonType.Cancel:
				{
					return "RE_icon_cross";
				}
				case SelectionOptionsButtonType.CustomiseUnit:
                {
                    return "RE_icon_soldier";
                }
                case SelectionOptionsButtonType.Power:
                {
                    return "RE_icon_church";
                }
                case SelectionOptionsButtonType.CollectNaturalFood:
                {
                    return "RE_icon_resource_deer_collect";
                }
                case SelectionOptionsButtonType.CollectAllNaturalFood:
                {
                    return "RE_icon_resource_deer_collect_all";
                }
                case SelectionOptionsButtonType.CollectNaturalSilver:
                {
                    return "RE_icon_resource_merchant_collect";
                }
                case SelectionOptionsButtonType.CollectAllNaturalSilver:
                {
                    return "RE_icon_resource_merchant_collect_all";
                }
                case SelectionOptionsButtonType.CollectNaturalStone:
                {
                    return "RE_icon_resource_stones_collect";
                }
                case SelectionOptionsButtonType.CollectAllNaturalStone:
                {
                    return "RE_icon_resource_stones_collect_all";
                }
                case SelectionOptionsButtonType.CollectNaturalWood:
                {
                    return "RE_icon_resource_deadwood_collect";
                }
                case SelectionOptionsButtonType.CollectAllNaturalWood:
                {
                    return "RE_icon_resource_deadwood_collect_all";
                }
                case SelectionOptionsButtonType.Track:
                {
                    return "RE_icon_hunt_track";
                }
                case SelectionOptionsButtonType.Hunt:
                {
                    return "RE_icon_hunt";
                }
                case SelectionOptionsButtonType.FillDam:
                {
                    return "RE_icon_land";
                }
                case SelectionOptionsButtonType.CraftingMenu:
                {
                    return "RE_icon_blacksmith";
                }
                case SelectionOptionsButtonType.PledgingMenu:
                {
                    return "RE_icon_pledge";
                }
            }

			// Reached for button types with no case above.
			return null;
		}

		#endregion
	}

	#endregion
}
