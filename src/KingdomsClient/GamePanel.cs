/*
 * Provides the shared base for UI panels: it locates a panel's node under the UI root, runs a
 * four-state show/hide cycle and offers helpers that find and set up labels, buttons, sliders,
 * toggles and resource-cost displays. Show and Hide change the state and notify the
 * GamePanelManager. Faded transitions are then advanced by PanelStateUpdate, which must keep being
 * called until it returns false, and which calls FinishHiding once alpha reaches zero. The
 * constructor must find the node, because most members read Transform, m_node and the
 * manager-derived fields it fills in. InitialiseConstructionCostLabels must run before
 * ShowConstructionCost or HideConstructionCost, which read the label array it builds.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
	#region GamePanel class
	/// <summary>
	/// Derived panels supply their own content; this base owns visibility, fading and the widget
	/// helpers, and leaves the UI and realm fields null when no GamePanelManager is supplied.
	/// </summary>
	public abstract class GamePanel
	{
		/// <summary>
		/// Runs Hidden, Showing, Visible, Hiding, then Hidden again; Showing and Hiding last only
		/// while a faded transition is in progress, and an instant Show or Hide jumps straight to
		/// Visible or Hidden.
		/// </summary>
		protected enum StateType
		{
			Hidden,
			Showing,
			Visible,
			Hiding
		}
	
		/// <summary>
		/// Full fade lengths in seconds; a transition that starts part-way scales these by the
		/// alpha still to cover.
		/// </summary>
		const float ShowDuration = 0.25f;
		const float HideDuration = 0.25f;
	
		protected RenderTexture m_renderTexture;
		/// <summary>
		/// When a derived panel sets this, PanelStateUpdate tints its material with the node's
		/// alpha on every update so it fades with the panel.
		/// </summary>
		protected UITexture m_uiRenderTexture;
	
		protected StateType m_state = StateType.Hidden;
	
		/// <summary>
		/// Stays null unless the node is found and panelManager is a GamePanelManager; the same
		/// holds for m_clientRealm and ClientRealmState.
		/// </summary>
		protected readonly UIManager m_uiManager = null;
		protected readonly PanelManager m_panelManager = null;
		protected readonly ClientRealm m_clientRealm = null;
		
		/// <summary>
		/// The one widget this panel keeps highlighted, remembered so the highlight can be removed
		/// before another is applied or by RemoveUnlockHighlight.
		/// </summary>
		GameObject m_highlightedWidget = null;
		/// <summary>
		/// Real time at which the current fade began; the next field holds that fade's length after
		/// scaling by the remaining alpha.
		/// </summary>
		float m_showHideTime = 0f;
		float m_showHideDuration = 0f;
	
		/// <summary>
		/// Filled by InitialiseConstructionCostLabels with one slot per ResourceType index; slots
		/// whose label is absent stay null.
		/// </summary>
		UILabel[] m_resourceCostAmounts = null;
		/// <summary>
		/// The UIWidget on the panel root; its alpha drives every fade.
		/// </summary>
		readonly UIWidget m_node = null;
		
		// Panel methods
		protected GamePanel (PanelManager panelManager, GamePanelType panelType, Transform transform = null)
		{		
			// Assigned before the early return, so the manager reference is kept even when no node
			// is found.
			m_panelManager = panelManager;
			PanelType = panelType;
			
			// Some panels can be passed in directly
			string panelNodeName = PanelNodeName (PanelType);
			// A supplied transform wins; otherwise the node named by PanelNodeName is searched for
			// under the UI root, including inactive objects.
			Transform = transform ?? TransformHelpers.FindIncludingInactive (ClientComponent.UIRoot, panelNodeName);
			
			// Without a node the panel is left unconfigured: m_node, the realm fields and the
			// start-hidden steps below are all skipped.
			if (Transform == null)
			{
				return;
			}
			
			if (panelManager != null)
			{
				m_panelManager = panelManager;
				// The cast yields null for a plain PanelManager, in which case the UI and realm
				// references are not set.
				if (GamePanelManager != null)
				{
					m_uiManager = GamePanelManager.UIManager;
					m_clientRealm = GamePanelManager.ClientRealm;
					ClientRealmState = GamePanelManager.ClientRealmState;
				}
			}
			
			m_node = Transform.GetComponent<UIWidget> ();
			
			if (m_node != null) 
			{
				// Every panel starts transparent, inactive and Hidden, so Show is needed before it
				// appears.
				m_node.alpha = 0f;
			}
			
			m_state = StateType.Hidden;
			
			NGUITools.SetActive (Transform.gameObject, false);
		}
		
		// Implemented by panels as required
		public virtual void FirstPostRealmDeserialization () {}
		/// <summary>
		/// Hooks that derived panels override to refresh after the realm is deserialised; the base
		/// versions do nothing.
		/// </summary>
		public virtual void PostRealmDeserialization (int ackID) {}

		#region Panel Properties
		public Transform Transform { get; private set; }
		
		public ClientRealmState ClientRealmState { get; private set; }
		
		// Some panels are children of the character panel group so
		// we do not want them re-initialised just because the
		// character panel group is being initialised.
		public virtual bool CanInitialiseWhilstActive { get { return false; } }
				
		public virtual bool HideOptionsPanel { get { return true; } } // for windows based panels
		
		/// <summary>
		/// Null when the manager passed in is not a GamePanelManager, which is why callers below
		/// check it before use.
		/// </summary>
		public GamePanelManager GamePanelManager { get { return m_panelManager as GamePanelManager; } }
		/// <summary>
		/// Returns null rather than throwing for a panel whose node was not found.
		/// </summary>
		public GameObject GameObject { get { return Transform != null ? Transform.gameObject : null; } }
		
		public LanguageManager LanguageManager { get { return Client.Instance.LanguageManager; } }
				
		public GamePanelType PanelType { get; private set; }
		
		public virtual bool UserMustClose { get { return false; } }

		public virtual bool OverlayHidesNormalLayer { get { return true; } }
		
		/// <summary>
		/// The getter reads the node's active flag. The setter also snaps the root UIPanel's alpha
		/// to 1 or 0 outside the fade logic, so m_state is not changed.
		/// </summary>
		public bool Active
		{
			get
			{
				return NGUITools.GetActive (Transform.gameObject);
			}
			set
			{
				NGUITools.SetActive (Transform.gameObject, value);
				Transform.GetComponent<UIPanel> ().alpha = value ? 1 : 0;
			}
		}
		
		public bool IsOverlay
		{
			// A panel counts as an overlay when its root object sits on the UI overlay layer; Hide
			// uses this to reset the camera's visible layer.
			get { return GameObject.layer == UIManager.UIOverlayLayer; }
		}
		#endregion

		/// <summary>
		/// Turns off and forgets the highlight set by HighlightUnlock, if there is one.
		/// </summary>
		public void RemoveUnlockHighlight ()
		{
			if (m_highlightedWidget != null)
			{
				ClientRealmState.UIManager.HighlightWidget (m_highlightedWidget, false);
				m_highlightedWidget = null;
			}
		}

		public bool IsModal
		{
			get
			{
				return GamePanelInfo.IsModal (PanelType);
			}
		}

		public bool IsCellOptionsPanel
		{
			get
			{
				return GamePanelInfo.IsCellOptionsPanel (PanelType);
			}
		}
		#region Panel Queries
		/// <summary>
		/// Only Visible counts here; a panel that is still fading in reports false here and true
		/// from IsBeingShown.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return m_state == StateType.Visible;
			}
		}

		public bool IsHiding
		{
			get
			{
				return m_state == StateType.Hiding;
			}
		}

		public bool IsBeingShown
		{
			get
			{
				return m_state == StateType.Showing;
			}
		}
		#endregion
		#region Panel shown/hiding functionality
		/// <summary>
		/// Acts only from Hidden or Hiding; calls made while Showing or Visible return at once, so
		/// repeated calls don't restart the fade.
		/// </summary>
		public virtual void Show (bool fade = false)
		{
			if (m_state == StateType.Showing || m_state == StateType.Visible)
			{
				return;
			}
			
			// The object is activated before the manager is told, so the panel is live while it
			// fades in.
			NGUITools.SetActive(GameObject, true);
			
			if (GamePanelManager != null)
			{
				GamePanelManager.OnPanelStartShowing (this);
			}

			if (fade)
			{
				m_showHideTime = Time.realtimeSinceStartup;
				// A show that interrupts a hide starts from the current alpha: at alpha 0.4 the
				// fade lasts 0.25 × 0.6 = 0.15 s.
				m_showHideDuration = ShowDuration * (1 - m_node.alpha);
				m_state = StateType.Showing;
			}
			else
			{
				// Without a fade the panel is fully visible at once, and the manager gets both the
				// start and the finish notification during this call.
				m_state = StateType.Visible;
				m_node.alpha = 1f;
				
				if (GamePanelManager != null)
				{
					GamePanelManager.OnPanelFinishedShowing (this);
				}
			}
		}
		
		/// <summary>
		/// Acts only from Showing or Visible; a call made while Hidden or Hiding is ignored.
		/// </summary>
		public virtual void Hide (bool fade = false)
		{
			if (m_state == StateType.Hidden || m_state == StateType.Hiding)
			{
				return;
			}
			
			if (IsOverlay)
			{
				// Leaving an overlay sets the camera's visible layer back to the NGUI layer.
				UICamera.VisibleLayer = "NGUI";
			}
			
			if (GamePanelManager != null)
			{
				// A modal panel records its own type as the manager's previous panel type before
				// it hides.
				if (IsModal)
				{
					GamePanelManager.PreviousPanelType = PanelType;
				}
				
				if (GamePanelManager != null)
				{
					GamePanelManager.OnPanelStartHiding (this);
				}
			}
			
			if (fade)
			{
				m_showHideTime = Time.realtimeSinceStartup;
				// Scaled by the current alpha: hiding from alpha 0.4 takes 0.25 × 0.4 = 0.1 s.
				m_showHideDuration = HideDuration * m_node.alpha;
				m_state = StateType.Hiding;
			}
			else
			{
				// The instant path sets the same flags as FinishHiding, then calls it for the
				// manager notification and the render-texture cleanup.
				NGUITools.SetActive(GameObject, false);
				m_state = StateType.Hidden;
				m_node.alpha = 0f;
				FinishHiding ();
			}
		}
		#endregion

		#region Panel Updates
		/// <summary>
		/// Advances a faded transition using real time since startup, so deltaTime is not used and
		/// Time.timeScale does not slow the fade. Returns false only once the panel is Hidden; a
		/// Visible panel keeps returning true.
		/// </summary>
		public virtual bool PanelStateUpdate (float deltaTime)
		{
			switch (m_state)
			{
				case StateType.Showing:
				{
					// Fraction of the fade that has elapsed, clamped to 0..1, with a zero duration
					// finishing at once. For example, 0.075 s into a 0.15 s show the alpha is 0.5.
					float showTime = Mathf.Clamp01 (m_showHideDuration > 0f ? (Time.realtimeSinceStartup - m_showHideTime) / m_showHideDuration : 1f);
					m_node.alpha = showTime;
					
					// Reaching full alpha moves the panel to Visible and fires the
					// finished-showing notification once.
					if (m_node.alpha >= 1f)
					{
						m_state = StateType.Visible;
						
						if (GamePanelManager != null)
						{
							GamePanelManager.OnPanelFinishedShowing (this);
						}
					}
					break;
				}
				
				case StateType.Hiding:
				{
					float hideTime = Mathf.Clamp01 (m_showHideDuration > 0f ? (Time.realtimeSinceStartup - m_showHideTime) / m_showHideDuration : 1f);
					// Alpha falls from 1 to 0 over the scaled duration: 0.05 s into a 0.1 s hide
					// it is 0.5.
					float alpha = 1f - hideTime;
					m_node.alpha = alpha;
					
					// At zero the object is deactivated and FinishHiding notifies the manager and
					// releases the render texture.
					if (alpha <= 0f)
					{
						m_state = StateType.Hidden;
						NGUITools.SetActive(GameObject, false);
						FinishHiding ();
					}
					break;
				}
			}
			
			if (m_uiRenderTexture != null)
			{
				// Passes the node's alpha into the material so the render-texture image fades in
				// step with the panel.
				m_uiRenderTexture.material.SetColor ("_Bob", new UnityEngine.Color (1f, 1f, 1f, m_node.alpha));
				// Depth ends at its previous value; this pair only calls the depth setter twice.
				m_uiRenderTexture.GetComponent<UIWidget> ().depth++;
				m_uiRenderTexture.GetComponent<UIWidget> ().depth--;
			}
			
			return m_state != StateType.Hidden;
		}
		
		public virtual void PanelFrameStepUpdate (float deltaTime) {}
		#endregion
		
		#region Panel Utility Methods
		/// <summary>
		/// Builds the scene node name by replacing the last five characters of the enum name with
		/// "Node", so GameOptionsPanel becomes GameOptionsNode, and GameOptionsNodeMobile on
		/// non-desktop clients. An enum name shorter than five characters makes Substring throw.
		/// </summary>
		public static string PanelNodeName (GamePanelType panelType)
		{
			string nodeName = panelType.ToString ();
			string name = nodeName.Substring (0, nodeName.Length - "Panel".Length) + "Node";
			
			// The GameOptionsPanel is the only exception, and this needs to have "Mobile" appended
			if (panelType == GamePanelType.GameOptionsPanel && !Client.IsDesktop)
			{
				name += "Mobile";
			}
			
			return name;
		}
		#endregion
		
		/// <summary>
		/// Shortcut for a gold-only price: the cost is built with gold first and zeros for the
		/// other six amounts, and the message is never shown during the tutorial.
		/// </summary>
		public void ShowInsufficientResourcesMessage (GameObject button, int goldCost, bool forceMessageBar = false)
		{
			ShowInsufficientResourcesMessage (button, new KingdomsRealm.ConstructionCost (goldCost, 0, 0, 0, 0, 0, 0), false, forceMessageBar);
		}

		/// <summary>
		/// Reports why an action is blocked. A blocking cost takes priority and goes through the
		/// insufficient-resources path; otherwise the first error text is shown; with neither,
		/// nothing is shown.
		/// </summary>
		public void ShowPlayerActionEvaluatorBlocker (GameObject button, KingdomsRealm.PlayerActionEvaluatorResult result, bool showInTutorial = false, bool forceMessageBar = false)
		{
			if (result.BlockingCost != null)
			{
				ShowInsufficientResourcesMessage (button, result.BlockingCost, showInTutorial, forceMessageBar);
			}
			else if (result.FirstError != null)
			{
				ClientRealmState.ShowMessage (result.FirstError, showInTutorial);
			}
		}
		
		
		
		#region Finish Hiding
		/// <summary>
		/// Common end of every hide, instant or faded: marks the panel hidden and inactive, tells
		/// the manager, then lets the derived panel free its render texture.
		/// </summary>
		private void FinishHiding ()
		{
			NGUITools.SetActive (GameObject, false);
			m_state = StateType.Hidden;

			if (GamePanelManager != null)
			{
				GamePanelManager.OnPanelFinishedHiding (this);
			}
			
			DestroyRenderTexture ();
		}
		#endregion

		#region Utility methods
		/// <summary>
		/// Delegates to the manager, so it requires a GamePanelManager.
		/// </summary>
		protected void HideCurrentPanel ()
		{
			GamePanelManager.HideCurrentPanel ();
		}
		
		/// <summary>
		/// Keeps at most one widget highlighted per panel. For example, highlighting A and then B
		/// turns A off and tracks B; calling again with B and false turns B off and tracks nothing.
		/// </summary>
		protected void HighlightUnlock (GameObject widget, bool highlight)
		{
			if (m_highlightedWidget != null && m_highlightedWidget != widget)
			{
				ClientRealmState.UIManager.HighlightWidget (m_highlightedWidget, false);
			}
			
			if (widget != null)
			{
				ClientRealmState.UIManager.HighlightWidget (widget, highlight);
			}
			
			m_highlightedWidget = highlight ? widget : null;
		}
		
		/// <summary>
		/// ResourceType.Count marks an unused reward slot. A filled first slot yields the amount, a
		/// space and the type name in angle brackets; a filled second slot is appended after two
		/// spaces.
		/// </summary>
		protected static string GetBattleRewardString (KingdomsRealm.BattleReward reward)
		{
			string rewardString = string.Empty;
			
			if (reward.Type1 != ResourceType.Count)
			{
				rewardString += reward.Amount1 + " <" + reward.Type1 + ">";
			}
			
			if (reward.Type2 != ResourceType.Count)
			{
				rewardString += "  " + reward.Amount2 + " <" + reward.Type2 + ">";
			}
			
			return rewardString;
		}
		
		// Tutorial - this function is declared in order to abstract the test below, which is used in most panels.
		protected bool TutorialEnabled (Transform button)
		{
			// True when no tutorial is running; during a tutorial, the tutorial decides for each
			// button.
			return (!ClientRealmState.TutorialActive || ClientRealmState.ClientRealmTutorial.IsButtonEnabled (button.gameObject));
		}		
		
		/// <summary>
		/// Destroy the Render Texture - derived classes should implement this and set the render texture to point to null.
		/// </summary>
		protected virtual void DestroyRenderTexture ()
		{
		}
		
		#region Initialise helper functions
		protected void SetTitle (LocalizedStringID titleID)
		{
			SetTitle (LanguageManager.GetLocalizedString (titleID));
		}

		protected void SetTitle (string title)
		{
			UILabel titleLabel = GetTitleLabel ();
			titleLabel.text = title;
		}

		/// <summary>
		/// Expects a Header child beneath the panel root, with a Title child beneath that.
		/// </summary>
		protected UILabel GetTitleLabel ()
		{
			Transform titleTransform = TransformHelpers.FindIncludingInactive (TransformHelpers.FindIncludingInactive (Transform, "Header"), "Title");
			return titleTransform.GetComponent<UILabel> ();
		}
		
		protected UISprite GetSprite (string gameObjectName, Transform searchStartTransform = null)
		{
			Transform spriteTransform = TransformHelpers.FindIncludingInactive (searchStartTransform ?? Transform, gameObjectName);
			
			return spriteTransform.GetComponent<UISprite> ();
		}

		protected UITexture GetTexture (string gameObjectName, Transform searchStartTransform = null)
		{
			Transform textureTransform = TransformHelpers.FindIncludingInactive (searchStartTransform ?? Transform, gameObjectName);
			return textureTransform.GetComponent<UITexture> ();
		}

		/// <summary>
		/// A missing child returns null here, which lets InitialiseConstructionCostLabels tolerate
		/// absent cost labels.
		/// </summary>
		protected UILabel GetLabel (string gameObjectName, Transform searchStartTransform = null)
		{
			Transform labelTransform = TransformHelpers.FindIncludingInactive (searchStartTransform ?? Transform, gameObjectName);
			
			if (labelTransform == null)
			{
				return null;
			}

			return labelTransform.GetComponent<UILabel> ();
		}

		protected UILabel InitialiseLabel (string labelName, LocalizedStringID stringID, Transform searchStartTransform = null)
		{
			return InitialiseLabel (labelName, LanguageManager.GetLocalizedString (stringID), searchStartTransform);
		}
		
		protected UILabel InitialiseLabel (string labelName, string labelText, Transform searchStartTransform = null)
		{
			Transform labelTransform = TransformHelpers.FindIncludingInactive (searchStartTransform ?? Transform, labelName);
			
			UILabel label = labelTransform.GetComponent<UILabel> ();
			label.text = labelText;
			
			return label;
		}

		protected void LocalizeLabel (UILabel label, LocalizedStringID stringID)
		{
			label.text = LanguageManager.GetLocalizedString (stringID);
		}

		/// <summary>
		/// When both the label name and the ID are given, the label is searched for beneath the
		/// slider rather than the panel root.
		/// </summary>
		protected UISlider InitialiseSlider (string gameObjectName, UISliderHandle.SliderChanged onValueChanged, string labelName = null, LocalizedStringID labelID = LocalizedStringID.None)
		{
			Transform sliderTransform = TransformHelpers.FindIncludingInactive (Transform, gameObjectName);
			
			if (labelName != null && labelID != LocalizedStringID.None)
			{
				InitialiseLabel (labelName, labelID, sliderTransform);
			}
			
			sliderTransform.GetComponent<UISliderHandle> ().OnSliderChanged = onValueChanged;
			return sliderTransform.GetComponent<UISlider> ();
		}

		/// <summary>
		/// The label is found from the panel root, and the toggle is reset to off each time this
		/// runs.
		/// </summary>
		protected UIToggle InitialiseToggle (string gameObjectName, LocalizedStringID stringID, string toggleObjectName, UIToggleClick.ToggleClicked onVSyncToggleClicked)
		{
			InitialiseLabel (gameObjectName, stringID);
			
			Transform toggleTransform = TransformHelpers.FindIncludingInactive (Transform, toggleObjectName);
			toggleTransform.GetComponent<UIToggleClick> ().OnToggleClicked = onVSyncToggleClicked;
			UIToggle toggle = toggleTransform.GetComponent<UIToggle> ();
			toggle.value = false;
			
			return toggle;
		}

		protected UISprite InitialiseSprite (string spriteUIName, string spriteName, Transform searchStartTransform = null)
		{
			Transform spriteTransform = TransformHelpers.FindIncludingInactive (searchStartTransform ?? Transform, spriteUIName);
			
			UISprite sprite = spriteTransform.GetComponent<UISprite> ();
			sprite.spriteName = spriteName;
			return sprite;
		}

		protected UIButton InitialiseButton (string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled , LocalizedStringID labelID)
		{
			return InitialiseButton (gameObjectName, onClicked, onClickedDisabled, LanguageManager.GetLocalizedString (labelID));
		}
		
        /// <summary>
        /// The string argument is written as the button's text, not looked up. Both click callbacks
        /// and the ID are overwritten, so passing null clears an earlier disabled handler.
        /// BattleButton components are also registered with the battle client.
        /// </summary>
        protected UIButton InitialiseButton (string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled = null
                                                            , string labelName = null, int buttonID = 0, Transform searchStartTransform = null)
		{
			Transform buttonTransform = TransformHelpers.FindIncludingInactive (searchStartTransform ?? Transform, gameObjectName);
			
			// Configure the player button click component
			UIButtonClick playerButtonClick = buttonTransform.GetComponent<UIButtonClick> ();
			playerButtonClick.ID = buttonID;
			playerButtonClick.OnClicked = onClicked;
			playerButtonClick.OnClickedDisabled = onClickedDisabled;

			// Configure the label
			UIButton button = playerButtonClick.GetComponent<UIButton> ();
			SetButtonlabel (button, labelName);

			if (playerButtonClick is BattleButton)
			{
				ClientBattle.Instance.AddButton ((BattleButton)playerButtonClick);
			}
			
			return button;
		}

		protected void SetButtonlabel (UIButton button, LocalizedStringID labelID)
		{
			SetButtonlabel (button, LanguageManager.GetLocalizedString (labelID));
		}
		
		/// <summary>
		/// Writes the text into the first direct child that has a UILabel; deeper labels are not
		/// searched, and null text leaves the button unchanged.
		/// </summary>
		static protected void SetButtonlabel (UIButton button, string labelName)
		{
			if (labelName != null)
			{
				// The label must be on a child of the button
				foreach (Transform child in button.transform)
				{
					UILabel labelComponent = child.GetComponent<UILabel> ();
					
					if (labelComponent != null)
					{
						labelComponent.text = labelName;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Resolves to the overload that takes a label object name and a string ID, then wraps the
		/// button together with its cost value label.
		/// </summary>
		protected UICostButton InitialiseCostButton (string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled , string labelName, LocalizedStringID labelStringID, string labelValueName)
		{
			UIButton button = InitialiseButton (gameObjectName, onClicked, onClickedDisabled, labelName, labelStringID);
			return new UICostButton (button, labelValueName);
		}
		
		/// <summary>
		/// Here the label is a separate object found by name under the panel, and it receives the
		/// localised text. A null disabled callback keeps any handler already set, and the button
		/// ID is left untouched.
		/// </summary>
		protected UIButton InitialiseButton (string gameObjectName, UIButtonClick.Clicked onClicked, UIButtonClick.Clicked onClickedDisabled , string labelTitleName, LocalizedStringID labelStringID)
		{
			Transform buttonTransform = TransformHelpers.FindIncludingInactive (GameObject.transform, gameObjectName);
			
			// Configure the player button click component
			UIButtonClick playerButtonClick = buttonTransform.GetComponent<UIButtonClick> ();
			playerButtonClick.OnClicked = onClicked;
			
			if (onClickedDisabled != null)
			{
				playerButtonClick.OnClickedDisabled = onClickedDisabled;
			}

			// Configure the label
			UILabel label = TransformHelpers.FindIncludingInactive (GameObject.transform, labelTitleName).GetComponent<UILabel> ();
			
			if (label != null)
			{
				label.text = LanguageManager.GetLocalizedString (labelStringID);
			}

			return playerButtonClick.GetComponent<UIButton> ();
		}
		
		protected void InitialiseConstructionCostLabels ()
		{
			// Each index from 0 to 13 is cast to ResourceType and its name suffixed with "Amount"
			// to find the label; an index with no named member uses its number in the name.
			m_resourceCostAmounts = new UILabel[14];
			
			for (int i = 0; i < m_resourceCostAmounts.Length; i++)
			{
				m_resourceCostAmounts[i] = GetLabel ((ResourceType)i + "Amount", null);
			}
		}
		
		protected void HideConstructionCost ()
		{
			// Hides the parent of each label, which holds the resource icon, so the whole entry
			// disappears.
			foreach (UILabel label in m_resourceCostAmounts)
			{
				if (label != null)
				{
					// the label parent must not be null as these are the resource icons
					NGUITools.SetActive (label.parent.gameObject, false);
				}
			}
		}
		
		protected void ShowConstructionCost (KingdomsRealm.ConstructionCost cost)
		{
			for (int i = 0; i < m_resourceCostAmounts.Length; i++)
			{
				UILabel label = m_resourceCostAmounts[i];
				
				if (label != null)
				{
					ResourceType type = (ResourceType)i;
					int amount = cost.Amount (type);
					
					label.text = amount.ToString ();
					// Grey marks a resource the player can't yet afford: a cost of 100 against 80
					// held is grey, and against 100 held it is white.
					label.color = ClientRealmState.GetResourceAmount (type) < amount ? UnityEngine.Color.gray : UnityEngine.Color.white;

					// the label parent must not be null as these are the resource icons
					NGUITools.SetActive (label.parent.gameObject, true);
				}
			}
		}
		
		/// <summary>
		/// Either offers the shop shortcuts panel for the shortfall or falls back to the message
		/// bar. forceMessageBar skips the shortcut attempt, and so does a cost with none of the
		/// five main resources above zero.
		/// </summary>
		protected void ShowInsufficientResourcesMessage (GameObject button, KingdomsRealm.ConstructionCost cost, bool showInTutorial = false, bool forceMessageBar = false)
		{
			bool showMessageBar = true;

			// If we want to increment the txt or image in the message bar then we do not want to show the shop shortcuts panel.
			if (!forceMessageBar)
			{
				if (cost.Gold > 0 || cost.Silver > 0 || cost.Food > 0 || cost.Stone > 0 || cost.Wood > 0) //This shows in the message bar, so make sure there's a cost of a resource
				{
					// Holdings are packed in the same order as the cost (gold, silver, food,
					// stone, wood) with the last two amounts zero, so the difference below is the
					// shortfall given to the shortcuts panel.
					KingdomsRealm.ConstructionCost availableResources = new KingdomsRealm.ConstructionCost 
					(
						ClientRealmState.GetResourceAmount (ResourceType.Gold),
						ClientRealmState.GetResourceAmount (ResourceType.Silver),
						ClientRealmState.GetResourceAmount (ResourceType.Food),
						ClientRealmState.GetResourceAmount (ResourceType.Stone),
						ClientRealmState.GetResourceAmount (ResourceType.Wood),
						0,
						0
					);

					KingdomsRealm.ConstructionCost costDifference = cost - availableResources;
					
					// The message bar is skipped only when the shortcuts panel actually opened.
					showMessageBar = !GamePanelManager.UIManager.TryShowShopShortcutsPanel (button, costDifference);
				}
			}

			// should only be false if showing the shopping shortcuts panel
			if (showMessageBar)
			{
				string message = LanguageManager.GetLocalizedString (LocalizedStringID.Cost_Message_InsufficientFunds_extended);
				
				// The localised text is a format string whose placeholder receives the cost
				// string.
				ClientRealmState.ShowMessage (string.Format (message, KingdomsRealm.RealmState.CreateCostString(cost)), showInTutorial);
			}
		}

		#endregion
		#endregion
	}
	#endregion
}
