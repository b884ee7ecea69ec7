/*
 * Runs the realm's in-game UI layer each frame on top of a GamePanelManager. It keeps the icons
 * placed over grid cells, the pulsing tutorial highlights and the selection options panel in step
 * with ClientRealmState. It also queues one-off popups such as rewards, battle results and
 * unlocks, and shows them one at a time. FrameStepUpdate drives everything: it rescales the UI for
 * the screen aspect, tries the popups in priority order, retries highlights whose targets did not
 * exist yet, animates brightness, refreshes cell icons and handles Escape. Highlight requests that
 * cannot be met at once are parked in pending collections and retried each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
	//==================================================
	// CLASS		: UIManager
	//==================================================
	public class UIManager
	{
		/// <summary>
		/// Target width-to-height ratio used by AspectSizeAdjustment; narrower screens get the
		/// whole GameUI scaled down by aspect / MinAspect.
		/// </summary>
		private const float MinAspect = 1.7f;

		public class HighlightDetails
		{
			/// <summary>
			/// A startTime of zero or less is replaced by the tutorial's shared highlight start, so
			/// widgets highlighted separately pulse in phase. A Lifetime of -1 (the default) never
			/// expires, because UpdateHighlightedItems only counts down positive lifetimes.
			/// </summary>
			public HighlightDetails(bool highlight, bool recursive, float lifetime = -1, float startTime = 0, float cycleTime = 1)
			{
				if (startTime <= 0)
				{
					startTime = ClientRealmTutorial.HighlightTimeStart;
				}
				StartTime = startTime;
				CycleTime = cycleTime;
				Highlight = highlight;
				Recursive = recursive;
				Lifetime = lifetime;
			}

			public float			Lifetime { get; set; }
			public float			StartTime { get; private set; }
			public float			CycleTime { get; private set; }
			public bool				Highlight { get; private set; }
			public bool				Recursive { get; private set; }
		}

		public readonly GamePanelManager GamePanelManager;
		public readonly CellHighlight SelectionHighlight;

		/// <summary>
		/// Widgets whose brightness is being animated this frame. Entries arrive here only from
		/// m_pendingWidgetHighlights, once the widget is active in the hierarchy.
		/// </summary>
		public readonly Dictionary<UnityEngine.GameObject,UIManager.HighlightDetails> HighlightedWidgets = new Dictionary<UnityEngine.GameObject, UIManager.HighlightDetails>();
		/// <summary>
		/// Widget highlight requests waiting for their widget to become activeInHierarchy;
		/// ProcessPendingHighlights moves them into HighlightedWidgets.
		/// </summary>
		private readonly Dictionary<UnityEngine.GameObject, UIManager.HighlightDetails> m_pendingWidgetHighlights = new Dictionary<UnityEngine.GameObject, UIManager.HighlightDetails>();
		/// <summary>
		/// Per-cell icon-type highlight requests made before a matching icon existed; retried each
		/// frame through TryHighlightCellIconsOfType.
		/// </summary>
		private readonly Dictionary<GridCell, string> m_pendingCellIconHighlights = new Dictionary<GridCell, string>();
		/// <summary>
		/// Button paths that could not be resolved yet, with the highlight on/off value of the
		/// first request for that path; later requests for the same path are not stored.
		/// </summary>
		private readonly Dictionary<string, bool> m_pendingButtonPathHighlights = new Dictionary<string, bool>();
		/// <summary>
		/// Cell whose pickup icons should be highlighted as soon as the cell has at least one icon;
		/// cleared once that happens.
		/// </summary>
		private ClientGridCell m_pendingPickupHighlightCell;
		/// <summary>
		/// Animated icons stepped each frame by UpdateCellIcons until their Update returns true.
		/// </summary>
		private readonly List<AnimatedIcon> m_animatedIcons = new List<AnimatedIcon>();

		/// <summary>
		/// Every icon shown over a cell, keyed by cell. Lookups by ID, type or GameObject all scan
		/// these lists, and the first icon in a list sets the fade distance for the whole cell.
		/// </summary>
		private readonly Dictionary<GridCell, List<GridCellIcon>> m_gridCellIconLists = new Dictionary<GridCell, List<GridCellIcon>>();

		/// <summary>
		/// Set by UpdateCellIcons when blocked water sources are first seen, and consumed by the
		/// water-sources popup, so that popup appears once per blocked episode.
		/// </summary>
		private bool m_showWaterSourcesBlocked = false;
		private bool m_terrainChangeBlockedLowering;
		private HashSet<GridCell> m_terrainChangeBlockingCells;

		private ConstructionPanelUnlockAnimator m_constructionPanelUnlockAnimator;

		private bool m_ignoreButtonClickForShortcutsPanel = false;
		private readonly ShopShortcutsPopup m_shopShortcutsPopupPanel = null;
		
		/// <summary>
		/// Sprites pulsing on the tutorial's shared timer. Several un-highlight paths clear this
		/// whole set, not just one entry.
		/// </summary>
		private readonly Dictionary<UnityEngine.GameObject, UIManager.HighlightDetails> m_highlightedSprites = new Dictionary<UnityEngine.GameObject, UIManager.HighlightDetails>();
		public static readonly int UIBaseLayer = LayerMask.NameToLayer("NGUI");
		public static readonly int UIOverlayLayer = LayerMask.NameToLayer("NGUI2");
		/// <summary>
		/// Set true by other code to stop Escape from opening the game menu in the current frame;
		/// FrameStepUpdate resets it at the end of every frame.
		/// </summary>
		public static bool EscapeHandled { private get; set; }

		/// <summary>
		/// Neighbour-bonus icon per contributing cell; its key set is compared with the new
		/// contributors to decide whether to rebuild.
		/// </summary>
		private readonly Dictionary<ClientGridCell, GridCellIcon> m_neighbourBonusIcons = new Dictionary<ClientGridCell, GridCellIcon>();
		private readonly UnityEngine.GameObject m_gridCellIconsPanel;

		/// <summary>
		/// King's path stages already shown, so each stage's options panel appears at most once for
		/// the life of this UIManager.
		/// </summary>
		private readonly HashSet<int> m_displayedKingsPathCoices = new HashSet<int>();
		/// <summary>
		/// Icons added by ShowBlockedWaterSource; also stored in m_gridCellIconLists, so removal
		/// goes through TryRemoveGridCellIcon as well as this list.
		/// </summary>
		private readonly List<GridCellIcon> m_blockedWaterSourceIcons = new List<GridCellIcon>();

		private readonly ClientRealmState m_clientRealmState;
		public ClientRealmState ClientRealmState { get { return m_clientRealmState; } }

		private readonly UnityEngine.GameObject m_goGameUI;
		/// <summary>
		/// Popup attempts in priority order. ShowOrderedPopupPanels calls them in turn and stops at
		/// the first that returns true, so at most one popup opens per frame and earlier entries
		/// take precedence.
		/// </summary>
		private readonly List<Func<bool>> m_orderedPopupPanels;

		/// <summary>
		/// Must run after the UI root exists: it resolves panels by name from
		/// ClientComponent.UIRoot and "UIRoot/UICamera/GameUI", builds the GamePanelManager,
		/// applies small-screen layout and then records the resource bar positions.
		/// </summary>
		public UIManager(ClientRealmState clientRealmState, LanguageManager languageManager)
		{
			// Pre-emptively load additional UI assets (Atlases etc) to prevent huge slowdown while interacting with UI
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIFontAtlas");
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIIconAtlas");
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIKitAtlas");
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIKitAtlas_uncompressed");
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIPortraitAtlas");
			Resources.Load("AtlasAndFontPrefabs/RE_2DUIRenderAtlas");

			LanguageManager = languageManager;
			m_clientRealmState = clientRealmState;
			GamePanelManager = new GamePanelManager(this, m_clientRealmState.ClientRealm, m_clientRealmState);

			// Order matters: for example, the post-battle panel wins over everything else in the
			// same frame, and the registration panel and water-sources popup only appear when
			// nothing above them is waiting.
			m_orderedPopupPanels = new List<Func<bool>>()
			{
				TryShowPostBattlePanel,
				TryShowRegistrationOrCrossPlatformGoldReward,
				TryShowRealmResetCompensationGoldReward,
				TryShowShopTransactionResult,
				TryShowEndOfDecade,
				TryShowGiftResult,
				TryShowUnlockedGatedContent,
				TryShowQuestReports,
				TryShowCompletedMasters,
				TryShowKingsPathOptions,
				TryShowRaiderInvaderEvent,
				TryShowRegistrationPanel,
				TryShowWaterSourcesBlockedPopupWithCameraPan,
			};

			// Parent object for every GridCellIcon created by this class.
			m_gridCellIconsPanel = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "GridCellIcons").gameObject;

			SelectionHighlight = HighlightRenderer.CreateCellHighlight();
			NGUIHelpers.SetActive(ClientComponent.UIRoot.gameObject, true);
			
			m_goGameUI = GameObject.Find("UIRoot/UICamera/GameUI");

			// create shop shortcuts popup (we don't do shop shortcuts in outposts)
			Transform shortcutsPopupPanelRoot = TransformHelpers.FindIncludingInactive(m_goGameUI.transform, "ShopShortcutsNode");
			// In outposts the shortcuts popup stays null, and every use of
			// m_shopShortcutsPopupPanel checks for null first.
			if (ClientRealmState.RealmMode != RealmModeType.Outpost)
				m_shopShortcutsPopupPanel = new ShopShortcutsPopup(shortcutsPopupPanelRoot, GamePanelManager, LanguageManager);
			
			// Small screens get separate scale factors for modal and non-modal panels, the
			// construction menu, the top panel and the seasons wheel, all taken from
			// DisplaySettings.SmallScreenSettings.
			if (Client.IsSmallScreen)
			{
				Transform nonModalPanels = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "NonModalPanels");
				nonModalPanels.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.NonModalPanelsScale;

				Transform modalPanels = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ModalPanels");
				modalPanels.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.ModalPanelsScale;

				Transform realmMenuPanel = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "RealmMenuPanel");
				NGUITools.SetActive(realmMenuPanel.gameObject, false);
				Transform realmMenuPanelSmall = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "RealmMenuPanelSmall");
				NGUITools.SetActive(realmMenuPanelSmall.gameObject, true);
				// The full-size realm menu is destroyed at once, and the small one is renamed
				// "RealmMenuPanel", so later lookups by that name find the small variant.
				UnityEngine.Object.DestroyImmediate(realmMenuPanel.gameObject);
				realmMenuPanel = realmMenuPanelSmall;
				realmMenuPanel.name = "RealmMenuPanel";

				Transform constructionMenuPanel = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ConstructionOptionsPanel");
				constructionMenuPanel.transform.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalConstructionMenuScale;

				Transform topPanel = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "TopPanel");
				topPanel.GetComponent<UIAnchor>().pixelOffset = Client.DisplaySettings.SmallScreenSettings.TopPanelPixelOffset;
				topPanel.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalTopPanelScale;

				Transform sw = TransformHelpers.FindIncludingInactive(topPanel, "SeasonsWheel");
				sw.localPosition = Client.DisplaySettings.SmallScreenSettings.SeasonsWheelPosition;
				sw.localScale = Vector3.one * Client.DisplaySettings.SmallScreenSettings.AdditionalSeasonsWheelScale;
			}

			Transform topPanelTransform = TransformHelpers.FindIncludingInactive(m_goGameUI.transform, "TopPanel");
			// Bar positions are the icons' local positions times the effective top panel scale.
			// For example, a top panel localScale.x of 0.8 on a small screen with
			// NonModalPanelsScale 0.9 gives a multiplier of 0.72.
			float topPanelScale = topPanelTransform.localScale.x * (Client.IsSmallScreen ? Client.DisplaySettings.SmallScreenSettings.NonModalPanelsScale : 1);

			TopPanelTransform = topPanelTransform;
			GoldBarPosition = topPanelScale * TransformHelpers.FindIncludingInactive(topPanelTransform, "GoldIcon").localPosition;
			SilverBarPosition = topPanelScale * TransformHelpers.FindIncludingInactive(topPanelTransform, "SilverIcon").localPosition;
			FoodBarPosition = topPanelScale * TransformHelpers.FindIncludingInactive(topPanelTransform, "FoodIcon").localPosition;
			StoneBarPosition = topPanelScale * TransformHelpers.FindIncludingInactive(topPanelTransform, "StoneIcon").localPosition;
			WoodBarPosition = topPanelScale * TransformHelpers.FindIncludingInactive(topPanelTransform, "WoodIcon").localPosition;
			CraftingMaterialBarPosition = topPanelScale * TransformHelpers.FindIncludingInactive(topPanelTransform, "CraftingMaterialIcon").localPosition;
		}

		/// <summary>
		/// Asks for confirmation before ordering the water sources to be unblocked; cancelling does
		/// nothing.
		/// </summary>
		public void OnWaterSourceBlockedIconClicked()
		{
			string title = LanguageManager.GetLocalizedString(LocalizedStringID.Water_Sources_Blocked_Confirm_Unblock_Title);
			string message = LanguageManager.GetLocalizedString(LocalizedStringID.Water_Sources_Blocked_Confirm_Unblock_Message);
			GamePanelManager.TryShowSimpleConfirmationPanel(title, message,
				() => { ClientRealmState.IssueUnblockWaterSourcesOrder(); },
				() => { });
		}

		/// <summary>
		/// Builds one star per rank step, capped at three. rankIndex 0 gives one star, 1 gives two,
		/// and 2 or more gives three; a negative index gives an empty string because the loop never
		/// runs.
		/// </summary>
		public static string GetRankString(int rankIndex, string starSymbol = "<Star>")
		{
			string rankString = string.Empty;
			for (int i = 0; i <= Math.Min(2, rankIndex); ++i)
			{
				rankString += starSymbol;
			}
			return rankString;
		}

		public Transform TopPanelTransform { get; private set; }
		public Vector3 GoldBarPosition { get; private set; }
		public Vector3 SilverBarPosition { get; private set; }
		public Vector3 FoodBarPosition { get; private set; }
		public Vector3 StoneBarPosition { get; private set; }
		public Vector3 WoodBarPosition { get; private set; }
		public Vector3 CraftingMaterialBarPosition { get; private set; }


		/// <summary>
		/// Forwards realm deserialization to the panel manager, passing the ack ID and first-load
		/// flag through unchanged.
		/// </summary>
		public void PostRealmDeserialization(int ackID, bool first)
		{
			if (GamePanelManager != null)
			{
				GamePanelManager.PostRealmDeserialization(ackID, first);
			}
		}

		// Determines whether a NGUIHighlight MonoBehaviour Button is relevant to the current state of the game and tutorial
		// This is so we can disable buttons while a server instruction is active
		public bool IsButtonDisabled(GameObject buttonObj)
		{
			bool hasHandler = buttonObj.GetComponent<UIButtonClick>() != null && buttonObj.GetComponent<UIButtonClick>().HandlePress; // Button only matters if it handles clicks
			bool isEnabled = !ClientRealmState.HasBlockingPendingOrder;
		
			// If not busy with a server instruction, is the button enabled or disabled by the client tutorial?
			if (isEnabled && ClientRealmState.TutorialActive)
			{
				isEnabled = ClientRealmState.ClientRealmTutorial.IsButtonEnabled(buttonObj);
			}

			// As written, a button that handles presses and is not in m_highlightedSprites is
			// always reported disabled. Any other button is disabled only while a blocking order
			// is pending or the tutorial disables it.
			if (hasHandler && !IsIconHighlighted(buttonObj)) // Ignore highlighted icons.  We want to highlight buttons for help;  not always disable them (they issue their own feedback when they are esp. not enabled).
			{
				return true;
			}

			return !isEnabled; // True if CAN'T use button
		}

		public ClientGridCell HighlightedPickupCell { get; private set; }
		public LanguageManager LanguageManager { get; private set; }
		
		public bool Dirty { get; set; }

		//------------------------------------------------------------------------------
		public static string CreateHighlightedNeighbourBonusText(string bonusText, HashSet<GridCellType> presentTypes)
		{
			// Splits the text on '<' and '>' and tries to parse each piece as a GridCellType,
			// skipping pieces that fail to parse and duplicate types. Each "<Name>" tag found is
			// then coloured white if that type is in presentTypes, otherwise gray. For example,
			// "<Name> bonus" with Name present becomes the white-coloured tag followed by "
			// bonus".
			List<string> rawLines = new List<string>(bonusText.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries));
			List<string> typeStrings = new List<string>();
			List<GridCellType> types = new List<GridCellType>();
			for (int i = 0; i < rawLines.Count; ++i)
			{
				try
				{
					GridCellType type = (GridCellType)Enum.Parse(typeof(GridCellType), rawLines[i]);
					if (!types.Contains(type))
					{
						types.Add(type);
						typeStrings.Add(rawLines[i]);
					}
				}
				catch(Exception)
				{
				}
			}
			for (int i = 0; i < typeStrings.Count; ++i)
			{
				string typeString = "<" + typeStrings[i] + ">";
				Color colour = presentTypes.Contains(types[i]) ? Color.white : Color.gray;
				bonusText = bonusText.Replace(typeString, HTMLHelpers.Colour(typeString, colour));
			}
			return bonusText;
		}

		#region Time Text
		//------------------------------------------------------------------------------
		public static string FormatTimePartial(float timeSeconds, TimeHelpers.TimeFormat format = TimeHelpers.TimeFormat.Dynamic)
		{
			LanguageManager lm = KingdomsClient.Client.Instance.LanguageManager;

			int days;
			int hours;
			int minutes;
			int seconds;
			TimeHelpers.GetTimeFractions(timeSeconds, out days, out hours, out minutes, out seconds);

			// Uses only the largest non-zero unit and at most the next one down. Pair always shows
			// both, even when the smaller is zero; Dynamic shows both only when the smaller is
			// non-zero; other formats show the larger unit only. With zero days, hours and
			// minutes, only seconds are shown.
			if (days > 0)
			{
				if (format == TimeHelpers.TimeFormat.Pair || (format == TimeHelpers.TimeFormat.Dynamic && hours > 0))
				{
					return string.Format(lm.GetLocalizedString(LocalizedStringID.Infopanel_Days_Hours), days, hours);
				}
				else
				{
					return string.Format(lm.GetLocalizedString(LocalizedStringID.Infopanel_Days), days);
				}
			}
			else if (hours > 0)
			{
				if (format == TimeHelpers.TimeFormat.Pair || (format == TimeHelpers.TimeFormat.Dynamic && minutes > 0))
				{
					return string.Format(lm.GetLocalizedString(LocalizedStringID.Infopanel_Hours_Minutes), hours, minutes);
				}
				else
				{
					return string.Format(lm.GetLocalizedString(LocalizedStringID.Infopanel_Hours), hours);
				}
			}
			else if (minutes > 0)
			{
				if (format == TimeHelpers.TimeFormat.Pair || (format == TimeHelpers.TimeFormat.Dynamic && seconds > 0))
				{
					return string.Format(lm.GetLocalizedString(LocalizedStringID.Infopanel_Minutes_Seconds), minutes, seconds);
				}
				else
				{
					return string.Format(lm.GetLocalizedString(LocalizedStringID.Infopanel_Minutes), minutes);
				}
			}

			// Seconds left
			return string.Format(lm.GetLocalizedString(LocalizedStringID.Infopanel_Seconds), seconds);
		}
		#endregion

		/// <summary>
		/// Every UI button click gives the shortcuts popup a chance to close unless the click
		/// belongs to it.
		/// </summary>
		public void GlobalOnButtonClicked(UIButton button)
		{
			TryHideVisibleShopShortcutsPanel(button);
		}

		public void OnFingerDown()
		{
			TryHideVisibleShopShortcutsPanel(null);
		}

		/// <summary>
		/// Returns false in outposts, where no popup exists. The ignore flag lets the click that
		/// opened the popup pass through TryHideVisibleShopShortcutsPanel without closing it again.
		/// </summary>
		public bool TryShowShopShortcutsPanel(GameObject button, ConstructionCost shortage)
		{
			if (m_shopShortcutsPopupPanel != null)
			{
				m_shopShortcutsPopupPanel.Show(button, ClientRealmState, shortage);

				// We don't want to hide the panel again following the button click that we assume opened this panel, so remember to ignore the next attempt to hide for this
				m_ignoreButtonClickForShortcutsPanel = true;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Passing null clears the blocking cells but keeps the last lowering flag. The cells and
		/// flag are handed to SelectionHighlight.FrameStepUpdate every frame until replaced.
		/// </summary>
		public void SetTerrainChangeBlockingCells(HashSet<GridCell> blockingCells, bool lowering, bool autoEnable = false)
		{
			if (autoEnable)
			{
				SelectionHighlight.EnableInfoHeightLevels(true);
			}
			m_terrainChangeBlockingCells = blockingCells;
			if (blockingCells != null)
			{
				m_terrainChangeBlockedLowering = lowering;
			}
			SelectionHighlight.ShowBlockingCells(blockingCells != null ? ClientRealmState.SelectedCell : null);
		}

		/// <summary>
		/// Counts as highlighted while the request is still pending, before the widget becomes
		/// active.
		/// </summary>
		public bool IsWidgetHighlighted(GameObject widget)
		{
			return HighlightedWidgets.ContainsKey(widget) || m_pendingWidgetHighlights.ContainsKey(widget);
		}

		public bool IsShowingConstructionPanelUnlocks
		{
			get { return m_constructionPanelUnlockAnimator != null && !m_constructionPanelUnlockAnimator.IsComplete; }
		}

		/// <summary>
		/// Finishes the animation at once, hides the construction panel snapshots and drops the
		/// animator, so IsShowingConstructionPanelUnlocks turns false.
		/// </summary>
		public void HideConstructionPanelUnlocks()
		{
			if (m_constructionPanelUnlockAnimator != null)
			{
				m_constructionPanelUnlockAnimator.Finish();
				GamePanelManager.ConstructionOptionsPanel.HideSnapshots();
				m_constructionPanelUnlockAnimator = null;
			}
		}

		/// <summary>
		/// unlockTypes must contain at least one entry: its first type picks which construction
		/// page snapshot is shown. The selection is cleared first so no options panel sits over the
		/// snapshot.
		/// </summary>
		public void ShowConstructionPanelUnlocks(List<GridCellType> unlockTypes)
		{
			m_clientRealmState.ClearSelection();
			ConstructionPanelPageType panelTypeToShow = GamePanelManager.ConstructionOptionsPanel.FindButtonsPageType(unlockTypes[0].ToString());
			GameObject snapshotPanel = GamePanelManager.ConstructionOptionsPanel.ShowSnapshot(panelTypeToShow);
			m_constructionPanelUnlockAnimator = new ConstructionPanelUnlockAnimator(m_clientRealmState, snapshotPanel, unlockTypes);
		}

		/// <summary>
		/// Walks the whole hex grid and casts each cell to ClientGridCell, so every cell in
		/// HexGrid.Cells is expected to be one. Runs every frame from UpdateCellIcons.
		/// </summary>
		public void UpdateStructureIcons()
		{
			ClientGridCell cell;
			GridCell[,] cellArray = m_clientRealmState.HexGrid.Cells;
			for (int i = 0; i < cellArray.GetLength(0); ++i)
			{
				for (int j = 0; j < cellArray.GetLength(1); ++j)
				{
					cell = cellArray[i, j] as ClientGridCell;
					if (cell.HasStructure)
					{
						cell.ClientStructure.UpdateIcons();
					}
				}
			}
		}

		/// <summary>
		/// An empty or omitted name matches any icon, so the call then just asks whether the cell
		/// has any icon.
		/// </summary>
		public bool CellHasActionIcon(GridCell cell, string actionIconName = "")
		{
			if (m_gridCellIconLists.ContainsKey(cell))
			{
				foreach (GridCellIcon icon in m_gridCellIconLists[cell])
				{
					if (icon.ID == actionIconName || string.IsNullOrEmpty(actionIconName))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reverse lookup from an icon GameObject to its cell by scanning every cell's list;
		/// returns null if no list holds it.
		/// </summary>
		public GridCell ActionIconCell(GameObject icon)
		{
			foreach (KeyValuePair<GridCell, List<GridCellIcon>> pair in m_gridCellIconLists)
			{
				foreach (GridCellIcon gridCellIcon in pair.Value)
				{
					if (gridCellIcon.GameObject == icon)
					{
						return pair.Key;
					}
				}
			}
			return null;
		}

		public void DismissAdvicePanel()
		{
			GamePanelManager.OnAdvicePanelDismissed(null);
		}

		/// <summary>
		/// True only while the construction options panel is visible, the path resolves to a
		/// transform, and that panel reports the last path segment as its active page tab.
		/// </summary>
		public bool IsActiveTabButton(string buttonPath)
		{
			if (!GamePanelManager.ConstructionOptionsPanel.IsVisible)
			{
				return false;
			}
			Transform parent;
			string buttonName;
			Transform buttonTransform = FindTransformInHierarchicalPosition(buttonPath, out parent, out buttonName);
			return buttonTransform != null && GamePanelManager.ConstructionOptionsPanel.IsActivePageTab(buttonName);
		}

		public void HighlightPickup(int x, int y, bool highlight)
		{
			HighlightPickup((ClientGridCell)m_clientRealmState.HexGrid.GetCell(x, y), highlight);
		}

		/// <summary>
		/// Switching off clears every entry in m_highlightedSprites, not only this cell's icons,
		/// and forgets the highlighted cell. Switching on for a cell that has no icons yet parks
		/// the cell for ProcessPendingHighlights to retry next frame.
		/// </summary>
		public void HighlightPickup(ClientGridCell cell, bool highlight)
		{
			if (!highlight)
			{
				foreach (KeyValuePair<GameObject,HighlightDetails> pair in m_highlightedSprites)
				{
					GameObject widget = pair.Key;
					HighlightDetails settings = pair.Value;
					if (settings.Recursive)
					{
						BrightenSpritesRecursive(widget, 0);
					}
					else
					{
						BrightenSprite(widget, 0);
					}
				}
				m_highlightedSprites.Clear();
				HighlightedPickupCell = null;
			}
			else if (cell != null && m_gridCellIconLists.ContainsKey(cell) && m_gridCellIconLists[cell].Count > 0)
			{
				HighlightedPickupCell = cell;
				List<GridCellIcon> icons = m_gridCellIconLists[cell];
				foreach (GridCellIcon icon in icons)
				{
					HighlightSprite(icon.GameObject, true);
				}
			}
			else
			{
				// No icons exist for leaf/bush on this cell
				// Check again in next frame for new icons - just to catch newly created icons
				m_pendingPickupHighlightCell = cell;
			}
		}

		/// <summary>
		/// The quest panel itself brightens only its own widget; the quests tab brightens its whole
		/// subtree.
		/// </summary>
		public void HighlightQuestPanel(bool highlight)
		{
			GameObject go = GamePanelManager.GetPanel(GamePanelType.QuestsInfoPanel).GameObject;
			HighlightSprite(go, highlight, false);

			GameObject go2 = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "RealmQuestsTab").gameObject;
			HighlightSprite(go2, highlight);
		}

		/// <summary>
		/// Highlighting is delegated to CellInfoPanel.HighlightWorkers. Un-highlighting resets and
		/// clears all tutorial-timed sprites.
		/// </summary>
		public void HighlightWorkerPanel(bool highlight)
		{
			if (!highlight)
			{
				foreach (KeyValuePair<GameObject,HighlightDetails> pair in m_highlightedSprites)
				{
					GameObject widget = pair.Key;
					HighlightDetails settings = pair.Value;
					if (settings.Recursive)
					{
						BrightenSpritesRecursive(widget, 0);
					}
					else
					{
						BrightenSprite(widget, 0);
					}
				}
				m_highlightedSprites.Clear();
			}
			else
			{
				CellInfoPanel panel = GamePanelManager.GetPanel(GamePanelType.CellInfoPanel) as CellInfoPanel;
				panel.HighlightWorkers();
			}
		}

		/// <summary>
		/// Highlights the "Icon" child of the user info panel on the tutorial timer; switching off
		/// resets and clears every tutorial-timed sprite.
		/// </summary>
		public void HighlightAdvisorIcon(bool highlight)
		{
			if (!highlight)
			{
				foreach (KeyValuePair<GameObject,HighlightDetails> pair in m_highlightedSprites)
				{
					GameObject widget = pair.Key;
					HighlightDetails settings = pair.Value;
					if (settings.Recursive)
					{
						BrightenSpritesRecursive(widget, 0);
					}
					else
					{
						BrightenSprite(widget, 0);
					}
				}
				m_highlightedSprites.Clear();
			}
			else
			{
				GamePanel panel = GamePanelManager.GetPanel(GamePanelType.UserInfoPanel);
				GameObject iconGO = TransformHelpers.FindIncludingInactive(panel.Transform, "Icon").gameObject;
				HighlightSprite(iconGO, true);
			}
		}

		/// <summary>
		/// Returns true when the highlight was applied. An unresolved path is queued in
		/// m_pendingButtonPathHighlights with its on/off value and returns false;
		/// ProcessPendingHighlights calls this method again to retry.
		/// </summary>
		public bool TryHighlightButton(string buttonPath, bool highlight)
		{
			// Cell info panel buttons can be highlighted but they won't be found in the normal way, just call it directly
			if (buttonPath.StartsWith("CellInfoPanel/"))
			{
				buttonPath = buttonPath.Replace("CellInfoPanel/", string.Empty);
				CellInfoPanel panel = GamePanelManager.GetPanel(GamePanelType.CellInfoPanel) as CellInfoPanel;
				return panel.HighlightButton(buttonPath, highlight);
			}

			Transform parent;
			string buttonName;
			Transform buttonTransform = FindTransformInHierarchicalPosition(buttonPath, out parent, out buttonName);

			if (buttonTransform == null)
			{
				// Only the first request for a path is queued, so a later opposite request for the
				// same unresolved path is dropped until the first one resolves.
				if (!m_pendingButtonPathHighlights.ContainsKey(buttonPath)) // Try again later; maybe gizmos haven't been generated yet by server response
				{
					m_pendingButtonPathHighlights.Add(buttonPath, highlight);
				}
				return false;
			}

			// Will the button path require displaying a construction page first?
			if (highlight && !NGUIHelpers.GetActive(buttonTransform.parent.gameObject) && TryShowConstructionPageForButton(buttonPath))
			{
				// After the construction page switch the button is searched again under the same
				// parent, so the transform that is now displayed gets the highlight.
				buttonTransform = TransformHelpers.FindIncludingInactive(parent, buttonName); // Now we can highlight the button that will be displayed properly
			}

			// Make sure we can found it and that button is actually shown
			if (buttonTransform != null)
			{
				HighlightWidget(buttonTransform.gameObject, highlight);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Switching on only queues the widget as pending; it starts pulsing after
		/// ProcessPendingHighlights finds it active. A widget already in HighlightedWidgets keeps
		/// its original details, because promotion skips existing keys. Switching off resets
		/// brightness to 0 and drops both the active and the pending entry.
		/// </summary>
		public void HighlightWidget(GameObject widget, bool highlight, float lifetime = -1, float startTime = 0, float cycleTime = 1)
		{
			if (!highlight)
			{
				if (HighlightedWidgets.ContainsKey(widget))
				{
					HighlightDetails settings = HighlightedWidgets[widget];
					if (settings.Recursive)
					{
						BrightenSpritesRecursive(widget, 0);
					}
					else
					{
						BrightenSprite(widget, 0);
					}
					HighlightedWidgets.Remove(widget);
				}

				if (m_pendingWidgetHighlights.ContainsKey(widget))
				{
					m_pendingWidgetHighlights.Remove(widget);
				}
			}
			else if (!m_pendingWidgetHighlights.ContainsKey(widget))
			{
				m_pendingWidgetHighlights.Add(widget, new HighlightDetails(true, true, lifetime, startTime, cycleTime));
			}
		}

		/// <summary>
		/// Icons are kept in insertion order and stepped by UpdateCellIcons.
		/// </summary>
		public void ShowAnimatedIcon(AnimatedIcon icon)
		{
			m_animatedIcons.Add(icon);
			
			// Some animated icons must always overlap the next animated icon, because they can represent two selectable entities that overlap on the map (e.g. Structure Worker Icon and a Grazer Sheepdog icon).
			if (icon is WorkerAdjustmentAnimatedIcon)
			{
				// Hard-code adjust the order of the icon components to make sure workers appear before the grazers
				Transform iconTransform = TransformHelpers.FindIncludingInactive(icon.GameObject.transform, "Icon");
				Transform ringTransform = TransformHelpers.FindIncludingInactive(icon.GameObject.transform, "Ring");
				
				// Depth grows with the icon count, so newer worker icons draw above older ones.
				// For example, as the third animated icon its Icon gets depth 6 and its Ring gets
				// 7.
				if (iconTransform != null) iconTransform.GetComponent<UIWidget>().depth = (m_animatedIcons.Count * 2);
				if (ringTransform != null) ringTransform.GetComponent<UIWidget>().depth = (m_animatedIcons.Count * 2) + 1;
			}
		}

		/// <summary>
		/// Destroys the icon's objects and stops updating it.
		/// </summary>
		public void RemoveAnimatedIcon(AnimatedIcon icon)
		{
			icon.Destroy();
			m_animatedIcons.Remove(icon);
		}

		/// <summary>
		/// The order is deliberate: aspect and popups are settled before panels update, pending
		/// highlights are promoted before they are animated, and both per-frame flags are reset
		/// last so they only affect the current frame.
		/// </summary>
		public void FrameStepUpdate(float deltaTime, bool hasBlockingPendingOrder)
		{
			AspectSizeAdjustment();
			
			ShowOrderedPopupPanels();
			
			GamePanelManager.FrameStepUpdate(deltaTime);

			UpdateHighlightedItems(deltaTime);
			UpdateTutorialComponents();

			SetSelectionOptionsPanel(m_clientRealmState.SelectedCell);
			if (SelectionHighlight != null)
			{
				SelectionHighlight.FrameStepUpdate(m_terrainChangeBlockingCells, m_terrainChangeBlockedLowering);
			}
			UpdateCellIcons();
			if (m_shopShortcutsPopupPanel != null && m_shopShortcutsPopupPanel.IsVisible)
				m_shopShortcutsPopupPanel.FrameStepUpdate();

			if(m_constructionPanelUnlockAnimator != null)
			{
				m_constructionPanelUnlockAnimator.FrameStepUpdate();
			}

			// Set height levels visible only in construction options panel
			EnableInfoHeightLevels(GamePanelManager.IsPanelVisible(GamePanelType.ConstructionOptionsPanel) && GamePanelManager.ConstructionOptionsPanel.ShowCellHeights);

			// Show neighbours bonuses icons if the construction options panel is visible
			if (ClientRealmState.SelectedCell != null)
			{
				if (GamePanelManager.ConstructionPopupPanel.Active)
				{
					ShowNeighbourBonusIcons(ClientRealmState.SelectedCell, GamePanelManager.ConstructionPopupPanel.CellType, !GamePanelManager.ConstructionPopupPanel.ShownForUpgrade && !GamePanelManager.ConstructionPopupPanel.IsConfirmAction);
				}
				else
				{
					ShowNeighbourBonusIcons(ClientRealmState.SelectedCell);
				}
			}

			// Escape shows the game menu, but only while no mouse buttons are down - for scroll wheel
			if (GamePanelManager.RealmMenuPanel.Active && Input.GetKeyDown(KeyCode.Escape))
			{
				// Checks mouse buttons 0 to 2; if any is held, Escape is ignored this frame.
				bool anyMouse = false;
				for (int i = 0; i < 3; ++i)
				{
					anyMouse = anyMouse || Input.GetMouseButton(i);
				}
				if (!anyMouse)
				{
					TryHideVisibleShopShortcutsPanel(null);
					// Escape opens the game menu only if no other code set EscapeHandled this
					// frame and no overlay panel is active.
					if (!EscapeHandled && (GamePanelManager.ActivePanel == null || !GamePanelManager.ActivePanel.IsOverlay))
					{
						GamePanelManager.ShowGameMenuPanel();
					}
				}
			}

			// The ignore flag lasts only one frame, so a missed click cannot leave the shortcuts
			// popup impossible to close.
			m_ignoreButtonClickForShortcutsPanel = false; // Clear ignore flag if an NGUI click didn't happen this frame
			EscapeHandled = false; // Reset
		}

		/// <summary>
		/// Depth-first: children are brightened before the object itself. A null object is ignored.
		/// </summary>
		public void BrightenSpritesRecursive(GameObject go, float level)
		{
			if (go != null)
			{
				foreach (Transform child in go.transform)
				{
					BrightenSpritesRecursive(child.gameObject, level);
				}
				BrightenSprite(go, level);
			}
		}

		public bool IsShowingConstructionOptions
		{
			get { return GamePanelManager.ActiveOptionsPanel == GamePanelManager.ConstructionOptionsPanel; }
		}

		//--------------------------------------------------------------------------------
		public bool TryShowContextualAdvisor(string pageText, bool showCancel = false)
		{
			// Shows the story-mode tutorial advisor with the given page text, forwarding false and
			// showCancel to the panel manager, and returns whether it was shown.
			return GamePanelManager.TryShowTutorialAdvisor(AdvisorPanelMode.Story, pageText, false, showCancel);
		}

		// Wrapper for button click that hides the shortcuts panel if requested the right way
		private void TryHideVisibleShopShortcutsPanel(UIButton button)
		{
			// If we don't ignore the button, hide the shortcuts popup
			if (!m_ignoreButtonClickForShortcutsPanel && m_shopShortcutsPopupPanel != null && m_shopShortcutsPopupPanel.IsVisible && !m_shopShortcutsPopupPanel.IsMyButton(button))
			{
				// Skipped when the popup was just opened by this click, does not exist, is already
				// hidden, or the click came from one of its own buttons.
				m_shopShortcutsPopupPanel.Hide();
			}

			m_ignoreButtonClickForShortcutsPanel = false; // Always reset this variable
		}
		/// <summary>
		/// Only switches pages when the construction options panel is the active options panel;
		/// otherwise returns false and the button is searched as-is.
		/// </summary>
		private bool TryShowConstructionPageForButton(string buttonName)
		{
			// Try assume we want to show a construction page
			if (GamePanelManager.ActiveOptionsPanel == GamePanelManager.ConstructionOptionsPanel)
			{
				return GamePanelManager.ConstructionOptionsPanel.TryShowButtonsPage(buttonName);
			}

			return false;
		}

		/// <summary>
		/// For example, 1024x768 gives an aspect of about 1.333, so the scale is about 0.784; at
		/// 1.7 or wider the scale is 1.
		/// </summary>
		private void AspectSizeAdjustment()
		{
			GameObject go = m_goGameUI;
			if (go != null)
			{
				float aspect = (float)Screen.width / Screen.height;
				
				if (aspect < MinAspect)
				{
					float scale = aspect / MinAspect;
					ScaleAspect = scale;
					go.transform.localScale = new Vector3(scale, scale, scale);
				}
				else
				{
					ScaleAspect = 1;
					go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
			}
		}

		public float ScaleAspect { get; private set; }

		/// <summary>
		/// Nothing is shown during a realm cross-fade. After a popup opens, the selection and its
		/// highlight are cleared so selection feedback does not show behind the popup.
		/// </summary>
		private void ShowOrderedPopupPanels()
		{
			if(ClientRealmState.IsCrossFading)
			{
				return;
			}

			// While a modal panel is open, popups wait unless a shop result is pending or the
			// Voucher finance tab is current. They also proceed when the registration panel is
			// active with its gold reward pending and a non-zero compensation reward.
			if (GamePanelManager.HasActiveModalPanel && ClientRealmState.LastShopTransactionResult == null
				&& GamePanelManager.CurrentFinancePanelGroupTab != FinancesPanelGroupTabType.Voucher)
			{
				if ((GamePanelManager.ActivePanelType != GamePanelType.RegistrationPanel) || !ClientRealmState.ShowRegistrationGoldReward
					|| ClientRealmState.RealmResetCompensationGoldReward == 0)
				{
					return;
				}
			}
			
			bool requestedSelectionClearing = false;
			foreach (Func<bool> tryShow in m_orderedPopupPanels)
			{
				if (tryShow())
				{
					requestedSelectionClearing = true;
					break;
				}
			}
			
			// Clear UI prior to queued posting so that we don't see GUI 'click' feedback appearing behind a post battle panel or other. Advisors aren't harming anyone.
			// Don't clear the selection if we did not show a popup panel.
			// This can happen because of the ordering of the pop-ups vs. the rewards processing order.
			// This could lead to players never seeing the results of the realm reset.
			if (!requestedSelectionClearing)
			{
				return; 
			}

			m_clientRealmState.ClearSelection();
			SelectionHighlight.Hide();
		}

		/// <summary>
		/// Battle results are never shown during the tutorial.
		/// </summary>
		private bool TryShowPostBattlePanel()
		{
			return !ClientRealmState.TutorialActive && ClientRealmState.BattleResults != null && GamePanelManager.TryShowPostBattlePanel(ClientRealmState.BattleResults);
		}

		/// <summary>
		/// Clears ShowRegistration only when the panel actually opened, so a failed attempt is
		/// retried next frame.
		/// </summary>
		private bool TryShowRegistrationPanel()
		{
			if (ClientRealmState.ShowRegistration && GamePanelManager.TryShowRegistrationPanel())
			{
				ClientRealmState.ShowRegistration = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// After the advisor opens, the camera's forward ray picks the cell being looked at. The
		/// whole grid is scanned for water sources, and the camera pans to the nearest one at its
		/// current zoom. The flag is cleared whether or not a pan happened.
		/// </summary>
		private bool TryShowWaterSourcesBlockedPopupWithCameraPan()
		{
			if (m_showWaterSourcesBlocked && GamePanelManager.TryShowPanel(GamePanelType.AdvisorPanel, new AdvisorPanelInitialiser(LanguageManager.GetLocalizedString(LocalizedStringID.Water_Sources_Blocked), false)))
			{
				// Calculate closest water source to current camera position
				Ray lookRay = new Ray(Camera.main.transform.position, Camera.main.transform.forward);

				ClientGridCell castCell = ((ClientHexGrid)ClientRealmState.HexGrid).GetCell(lookRay);
				if (castCell != null)
				{
					List<Vector3> waterSources = new List<Vector3>();
				
					// Find all water sources
					GridCell[,] cellArray = m_clientRealmState.HexGrid.Cells;
					for (int i = 0; i < cellArray.GetLength(0); ++i)
					{
						for (int j = 0; j < cellArray.GetLength(1); ++j)
						{
							ClientGridCell cell = cellArray[i, j] as ClientGridCell;
							if (cell.IsWaterSource)
							{
								waterSources.Add(cell.Position);
							}
						}
					}
				
					// Compare horizontal distance, all heights are same
					float bestLengthSoFar = float.MaxValue;
					// Distance is measured from the looked-at cell to each source, keeping the
					// smallest.
					Vector3 bestSourceSoFar = Vector3.zero;
					Vector3 castCellPosition = ((ClientHexGrid)ClientRealmState.HexGrid).GetCell(lookRay).Position;
					foreach (Vector3 source in waterSources)
					{
						float len = (source - castCellPosition).magnitude;
						if (len < bestLengthSoFar)
						{
							bestLengthSoFar = len;
							bestSourceSoFar = source;
						}
					}
				
					Vector3 gotoPos = bestSourceSoFar;
				
					// Finally pan camera at that water source
					m_clientRealmState.TryPanCamera(gotoPos, 1f, m_clientRealmState.RealmCamera.NormalisedZoom);
				}

				m_showWaterSourcesBlocked = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// An already open decade-end panel is hidden and then shown again, which refreshes its
		/// contents.
		/// </summary>
		private bool TryShowEndOfDecade()
		{
			if (ClientRealmState.TutorialActive)
			{
				return false; // No decade ends during tutorial
			}
			if (ClientRealmState.HeroesCategoriesDetails != null && ClientRealmState.HeroesCategoriesDetails.DecadeEnded)
			{
				if (GamePanelManager.ActivePanelType == GamePanelType.DecadeEndPanel)
				{
					GamePanelManager.HideCurrentPanel();
				}
				return GamePanelManager.TryShowDecadeEndPanel();
			}
			return false;
		}
		
		/// <summary>
		/// Waits while unlocked content is pending so the unlock celebrations come first. Realm
		/// quests are asked before battle quests.
		/// </summary>
		private bool TryShowQuestReports()
		{
			if (ClientRealmState.HasPendingUnlockedContent)
			{
				return false; // Quests complete during unlocked content gets shown first
			}
			return (ClientRealmState.RealmQuests != null && ClientRealmState.RealmQuests.TryShowQuestReports())
				|| (ClientRealmState.BattleQuests != null && ClientRealmState.BattleQuests.TryShowQuestReports());
		}

		/// <summary>
		/// Shows the oldest queued event and removes it only if its panel opened.
		/// </summary>
		private bool TryShowRaiderInvaderEvent()
		{
			if (ClientRealmState.TutorialActive)
			{
				return false; // There are no raider/invader events during the tutorial
			}

			if (ClientRealmState.RaiderInvaderEvents.Count > 0 && GamePanelManager.TryShowRaidersInvadersPanel(ClientRealmState.RaiderInvaderEvents[0]))
			{
				ClientRealmState.RaiderInvaderEvents.RemoveAt(0);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Waits while completed masters are queued, since TryShowCompletedMasters is earlier in
		/// the popup order.
		/// </summary>
		private bool TryShowKingsPathOptions()
		{
			if (ClientRealmState.LastCompletedMasters.Count > 0)
			{
				return false; // Master interlude comes first
			}

			// We don't include this in the CelebrationPopupPanel list because the ordering of those panels already happens elsewhere and fits better closer to decade end
			if (ClientRealmState.RealmQuests != null && ClientRealmState.RealmQuests.KingsPathAdvanced && !m_displayedKingsPathCoices.Contains(ClientRealmState.RealmQuests.KingsPathStage) && GamePanelManager.TryShowKingsPathPanel(ClientRealmState.RealmQuests.KingsPathStage))
			{
				ClientRealmState.RealmQuests.KingsPathAdvanced = false;
				m_displayedKingsPathCoices.Add(ClientRealmState.RealmQuests.KingsPathStage);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps icons for blocked water sources, steps animated icons, shows or hides each cell's
		/// icons by camera distance, and updates structure icons.
		/// </summary>
		private void UpdateCellIcons()
		{
			if (ClientRealmState.WaterSourcesBlocked)
			{
				// Show icon for 1st source blocked
				if (m_blockedWaterSourceIcons.Count <= 0)
				{
					// An empty icon list means this is the first frame of the blocked state, which
					// arms the one-time popup.
					m_showWaterSourcesBlocked = true;
				}

				// Iterates a copy of the source cells. ShowBlockedWaterSource returns the existing
				// icon for a cell that already has one, so repeated frames add nothing.
				List<GridCell> waterSources = new List<GridCell>(ClientRealmState.WaterSources.Keys);
				foreach (GridCell cell in waterSources)
				{
					ShowBlockedWaterSource((ClientGridCell)cell);
				}

				// Remove any icons no longer needed after unblocking - IE : they were local source blocked but not the realm scope source blocked
				for (int i = 0; i < m_blockedWaterSourceIcons.Count; ++i)
				{
					// Icons for cells no longer in WaterSources are removed; the index is stepped
					// back after RemoveAt so the next icon is not skipped.
					GridCellIcon blockedWaterSourceIcon = m_blockedWaterSourceIcons[i];
					if (!ClientRealmState.WaterSources.ContainsKey(blockedWaterSourceIcon.Cell))
					{
						TryRemoveGridCellIcon(blockedWaterSourceIcon);
						m_blockedWaterSourceIcons.RemoveAt(i);
						i--;
					}
				}
			}
			else
			{
				foreach (GridCellIcon icon in m_blockedWaterSourceIcons)
				{
					TryRemoveGridCellIcon(icon);
				}
				m_blockedWaterSourceIcons.Clear();
			}

			// Show animated icons
			for (int i = 0; i < m_animatedIcons.Count; )
			{
				// An Update result of true takes the icon off the list; the index only advances
				// when the icon stays.
				if (m_animatedIcons[i].Update())
				{
					m_animatedIcons.Remove(m_animatedIcons[i]);
				}
				else
				{
					++i;
				}
			}

			// Icons are set active only when the cell, shifted 25 units along -x, is inside the
			// camera limits for the fade distance.
			foreach (KeyValuePair<GridCell, List<GridCellIcon>> pair in m_gridCellIconLists)
			{
				ClientGridCell cell = (ClientGridCell)pair.Key;
				List<GridCellIcon> cellIcons = pair.Value;
				if (cellIcons.Count > 0)
				{
					// Get icon fade distance for map culling
					float iconFadeDistance;
					// The first icon of the list decides the fade distance for every icon on the
					// cell: 150 for region plates and blocked water, 50 for all others.
					switch (cellIcons[0].Type)
					{
						case IconType.RegionPlateGrasswell: // The moving region icons can be seen from much further away
						case IconType.RegionPlateWedgeford:
						case IconType.RegionPlateBrookshire:
						case IconType.RegionPlateCastamire:
						case IconType.RegionPlateAvamore:
						case IconType.WaterSourcesBlocked:
							iconFadeDistance = 150;
							break;
						default:
							iconFadeDistance = 50;
							break;
					}

					// Ensure icon is fully on screen to not show the icons outside boundary
					bool needActive = m_clientRealmState.RealmCamera.IsInsideLimits(cell.Position - new Vector3(25, 0, 0), iconFadeDistance);

					// SetActive is only called when the state actually changes.
					foreach (GridCellIcon icon in cellIcons)
					{
						// Fade icons because not close enough to camera to show (performance)
						if (icon.GameObject.activeSelf != needActive)
						{
							icon.GameObject.SetActive(needActive);
						}

						if (needActive)
						{
							// Action icons are shown disabled while a blocking order is pending.
							switch (icon.Type)
							{
								case IconType.Shearing:
								case IconType.Skinning:
								case IconType.TerrainLower:
								case IconType.TerrainRaise:
								case IconType.Harvesting:
								case IconType.Trading:
								case IconType.Mining:
								case IconType.AddTree:
								case IconType.Butchering:
								case IconType.Felling:
									icon.ShowEnabled(!ClientRealmState.HasBlockingPendingOrder);
									break;
							}
							icon.Update();
						}
					}
				}
			}

			// Update structure flashes
			UpdateStructureIcons();
		}

		/// <summary>
		/// Shows one master per call and removes it from the queue only after its panel opened.
		/// </summary>
		private bool TryShowCompletedMasters()
		{
			if (ClientRealmState.LastCompletedMasters.Count > 0)
			{
				MasterType masterType = ClientRealmState.LastCompletedMasters.First();
				if (GamePanelManager.TryShowMastersCompletePanel(masterType))
				{
					ClientRealmState.LastCompletedMasters.Remove(masterType);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Highlighting adds the sprite to the tutorial-timed set once; a second call keeps the
		/// first recursive setting. Un-highlighting resets its brightness to 0 before removing it.
		/// </summary>
		public void HighlightSprite(GameObject sprite, bool highlight, bool recursive = true)
		{
			if (!highlight)
			{
				if (m_highlightedSprites.ContainsKey(sprite))
				{
					HighlightDetails settings = m_highlightedSprites[sprite];
					if (settings.Recursive)
					{
						BrightenSpritesRecursive(sprite, 0);
					}
					else
					{
						BrightenSprite(sprite, 0);
					}
					m_highlightedSprites.Remove(sprite);
				}
			}
			else if (!m_highlightedSprites.ContainsKey(sprite))
			{
				m_highlightedSprites.Add(sprite, new HighlightDetails(true, recursive));
			}
		}

		/// <summary>
		/// The path is split on '/'. Every segment but the last is walked down from UIRoot,
		/// including inactive objects, and the last segment names the target. parent and buttonName
		/// are always set, with parent null when a segment is missing.
		/// </summary>
		public Transform FindTransformInHierarchicalPosition(string path, out Transform parent, out string buttonName)
		{
			string[] names = path.Split('/');
			buttonName = names[names.Length - 1];
			parent = ClientComponent.UIRoot;

			if (names[0] != null)
			{
				for (int i = 0; i < names.Length - 1; ++i)
				{
					parent = TransformHelpers.FindIncludingInactive(parent, names[i]);
					if (parent == null)
					{
						break;
					}
				}
			}
			if (parent == null)
			{
				return null;
			}

			// If we're looking for a button which was set as construction options - try searching for prepended tab names too (e.g. A_Button)
			bool lookingForConstructionButton = (names.Length == 1) || (names.Length > 1 && names[names.Length - 2].EndsWith("Options"));
			// Applies to single-name paths or to paths whose parent segment ends in "Options". For
			// "XOptions/Btn", the lookup tries "Btn", then "A_Btn", "B_Btn" and so on up to
			// "Y_Btn", and finally "Btn" again.
			if (lookingForConstructionButton)
			{
				Transform found = TransformHelpers.FindIncludingInactive(parent, buttonName);
				if (found != null)
				{
					return found;
				}
			
				for (char c = 'A'; c < 'Z'; ++c)
				{
					string nameToFind = c + "_" + buttonName;
					found = TransformHelpers.FindIncludingInactive(parent, nameToFind);

					if (found != null)
					{
						return found;
					}
				}
			}

			return TransformHelpers.FindIncludingInactive(parent, buttonName);
		}

		/// <summary>
		/// Shows the compensation as a gift of one gold element and zeroes the amount after the
		/// panel opens, so it appears once.
		/// </summary>
		private bool TryShowRealmResetCompensationGoldReward()
		{
			if (ClientRealmState.TutorialActive)
			{
				return false;
			}

			if (ClientRealmState.RealmResetCompensationGoldReward > 0)
			{
				int reward = ClientRealmState.RealmResetCompensationGoldReward;

				Gift gift = new Gift()
				{
					GifterName = CelebrationType.RealmResetCompensationGift.ToString(),
					GifterValue = reward,
					Elements = new Gift.GiftElement[]
					{
						new Gift.GiftElement()
						{
							Type = GiftElementType.Gold,
							Value = reward,
						}
				}
				};

				if (GamePanelManager.TryShowGiftCelebrationPanel(gift))
				{
					ClientRealmState.RealmResetCompensationGoldReward = 0;
					return true;
				}
			}
			return false;
		}

		private bool TryShowRegistrationOrCrossPlatformGoldReward()
		{
			if (ClientRealmState.TutorialActive)
			{
				return false;
			}

			// The registration reward takes precedence; the cross-platform reward is only tried
			// while no registration reward is pending.
			if (ClientRealmState.ShowRegistrationGoldReward)
			{
				if (TryShowGoldReward(BattleSystemSetup.PlayerGoldRewardTypes.RegistrationGold, CelebrationType.RegistrationGift))
				{
					ClientRealmState.ShowRegistrationGoldReward = false;
					return true;
				}
			}
			else if (ClientRealmState.ShowCrossPlatformGoldReward)
			{
				if (TryShowGoldReward(BattleSystemSetup.PlayerGoldRewardTypes.CrossPlatformGold, CelebrationType.CrossPlatformGift))
				{
					ClientRealmState.ShowCrossPlatformGoldReward = false;
					return true;
				}
			}
			return false;
		}

		private bool TryShowGoldReward(BattleSystemSetup.PlayerGoldRewardTypes rewardType, CelebrationType celebrationType)
		{
			if (ClientRealmState.TutorialActive)
			{
				return false;
			}

			// The amount comes from GoldAwardedToPlayers indexed by the reward type. When it is
			// zero nothing is shown and false is returned, so the caller's flag stays set.
			int reward = ClientRealmState.BattleSystemSettings.GoldAwardedToPlayers[(int)rewardType];
			if (reward > 0)
			{
				Gift gift = new Gift()
				{
					GifterName = celebrationType.ToString(),
					GifterValue = reward,
					Elements = new Gift.GiftElement[]
					{
						new Gift.GiftElement()
						{
							Type = GiftElementType.Gold,
							Value = reward,
					}
				}
				};
				return GamePanelManager.TryShowGiftCelebrationPanel(gift);
			}
			return false;
		}
		/// <summary>
		/// The stored gift is cleared only after its celebration panel opened.
		/// </summary>
		private bool TryShowGiftResult()
		{
			if (ClientRealmState.TutorialActive)
			{
				return false; // No shops or gifts during the tutorial
			}

			Gift gift = ClientRealmState.LastGiftResult;
			if (gift != null && GamePanelManager.TryShowGiftCelebrationPanel(gift))
			{
				ClientRealmState.LastGiftResult = null;
				return true;
			}
			return false;
		}

		private bool TryShowShopTransactionResult()
		{
			if (ClientRealmState.TutorialActive)
			{
				return false; // No shops or gifts during the tutorial
			}

			ShopTransactionResult shopTransactionResult = ClientRealmState.LastShopTransactionResult;
			if (shopTransactionResult != null)
			{
				// A Loans tab panel is hidden first so the result panel can open.
				if (GamePanelManager.CurrentFinancePanelGroupTab == FinancesPanelGroupTabType.Loans)
				{
					GamePanelManager.HideCurrentPanel(); // It might be showing an intro popup right now, so hide it
				}

				if (shopTransactionResult.Succeeded)
				{
					if (GamePanelManager.TryShowTransactionCelebrationPanel(shopTransactionResult))
					{
						ClientRealmState.LastShopTransactionResult = null;
						return true;
					}
				}
				else if (GamePanelManager.TryShowWarningPanel(LocalizedStringID.Shop_Message_TransactionFailed, null, OnShopTransactionFailMessageCancel, shopTransactionResult.Message))
				{
					ClientRealmState.LastShopTransactionResult = null;
					return true;
				}
			}
			return false;
		}

		private void OnShopTransactionFailMessageCancel(GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
		}

		/// <summary>
		/// Silently accepts FellAll, HarvestAll and renown unlocks and keeps looping; RateUs shows
		/// its own panel; any other unlock stops the loop and gets a celebration panel.
		/// GatedContentType.Count marks "nothing to celebrate yet".
		/// </summary>
		private bool TryShowUnlockedGatedContent()
		{
			if (m_clientRealmState.HasPendingUnlockedContent)
			{
				GatedContentType itemToAccept = GatedContentType.Count;
				// The loop relies on the accept order changing HasPendingUnlockedContent or the
				// head of LastUnlocked; otherwise the same item is read again.
				do
				{
					itemToAccept = m_clientRealmState.GatedContent.LastUnlocked.First();
					if (itemToAccept == GatedContentType.FellAll || itemToAccept == GatedContentType.HarvestAll || itemToAccept == GatedContentType.RateUs || GatedContentTypeInfo.IsRenown(itemToAccept))
					{
						// Just accept sheep herding unlock (no celebration for that), and same for FellAll
						if (itemToAccept == GatedContentType.RateUs)
						{
							if (GamePanelManager.TryShowRateUsPanel(false))
							{
								ClientRealmState.IssueUnlockRewardsAcceptedOrder(itemToAccept); // Award potential reward once "RateUs" panel has been fully resolved (panel may only shows once per realm)
								return true;
							}
							else
							{
								return false; // Assume panel manager couldn't display because another panel was active (player may have gone into their profile and selected ADD COMMENTs). Try display again later.
							}
						}
						else
						{
							// Just accept sheep herding unlock / renown unlock (no celebration for that)
							ClientRealmState.IssueUnlockRewardsAcceptedOrder(itemToAccept);
							itemToAccept = GatedContentType.Count;
						}
					}
				}
				while (m_clientRealmState.HasPendingUnlockedContent && itemToAccept == GatedContentType.Count);

				if (itemToAccept != GatedContentType.Count)
				{
					// The first master unlock is celebrated with the Masters celebration instead
					// of its own type.
					if (itemToAccept == m_clientRealmState.ClientGatedContent.FirstMasterUnlock)
					{
						// Masters have a celebration to show for 1st master unlock in a different way to other unlock
						itemToAccept = GatedContentType.Masters;
					}
					return GamePanelManager.TryShowCelebrationPanel(itemToAccept);
				}
			}
			return false;
		}

		/// <summary>
		/// A tower not connected to the castle by a path only shows a message.
		/// </summary>
		private void HandleEnemyTowerSelection(GridCell cell)
		{
			if (!cell.IsPathOrEnemyTowerConnectedToCastle)
			{
				m_clientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Condition_BuildRoad, false);
			}
			else if (GamePanelManager.ActivePanelType == GamePanelType.EnemyTowerPanel)
			{
				// If the panel is already visible, go back to normal state if no longer active tower
				if (!cell.Active)
				{
					GamePanelManager.HideCurrentPanel(false);
				}
			}
			else if (GamePanelManager.CanAutoDismissPanel)
			{
				// An active tower opens its panel; an inactive one explains itself with a frozen
				// or flooded message, and other inactive states show nothing.
				if (cell.Active)
				{
					if (GamePanelManager.CanAutoDismissPanel)
					{
						GamePanelManager.TryShowEnemyTowerPanel(cell, m_clientRealmState.HexGrid.RegionGrid.ProgressIndex);
					}
				}
				else if (cell.IsIce)
				{
					ClientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Message_Frozen, false);
				}
				else if (cell.IsFlooded)
				{
					m_clientRealmState.ShowMessage(LocalizedStringID.EnemyTower_Message_Flooded, false);
				}
			}
		}

		private void UpdateTutorialComponents()
		{
			// Update any used advisor panel
			GamePanelManager.UpdateAdvisorPanel();
		}
		/// <summary>
		/// The argument is time since the highlight started, not a frame delta. Within each 1.7 s
		/// cycle, three 0.4 s sine pulses run in the first 1.2 s, then 0.5 s stay dark. For
		/// example, t = 0.2 gives sin(π/2) = 1, t = 1.5 gives 0, and t = 1.9 wraps to 0.2 and gives
		/// 1.
		/// </summary>
		private float TutorialBrighteningLevel(float deltaTime)
		{
			float level = 0;

			// Pause between highlights
			float timeThroughInterval = deltaTime % 1.7f;
			if (timeThroughInterval > 0 && timeThroughInterval < 1.2f)
			{
				// Ranged from 0-1 active highlight element
				float timeThroughHighlightCycle = timeThroughInterval % 0.4f;

				level = Mathf.Sin(Mathf.PI * (timeThroughHighlightCycle / 0.4f));
			}
			return level;
		}

		/// <summary>
		/// Pending requests are promoted before animating, so new highlights start pulsing in the
		/// same frame they become active.
		/// </summary>
		private void UpdateHighlightedItems(float deltaTime)
		{
			ProcessPendingHighlights();

			// Expired widgets are collected first and removed after the loop, because
			// HighlightWidget changes HighlightedWidgets.
			List<GameObject> toRemove = new List<GameObject>();
			foreach (KeyValuePair<GameObject,HighlightDetails> pair in HighlightedWidgets)
			{
				GameObject widget = pair.Key;
				HighlightDetails settings = pair.Value;

				float elapsedTime = Time.time - settings.StartTime;
				if (settings.Recursive)
				{
					// Tutorial highlights use the shared pulse pattern. Otherwise brightness is a
					// single sine hump per CycleTime; for example, with CycleTime 1 and 0.25 s
					// elapsed the level is sin(π/4) ≈ 0.71.
					BrightenSpritesRecursive(widget, settings.Highlight ? TutorialBrighteningLevel(elapsedTime) : Mathf.Sin(Mathf.PI * (elapsedTime % settings.CycleTime / settings.CycleTime)));
				}
				else
				{
					BrightenSprite(widget, settings.Highlight ? TutorialBrighteningLevel(elapsedTime) : Mathf.Sin(Mathf.PI * (elapsedTime % settings.CycleTime / settings.CycleTime)));
				}

				// Lifetime counts down by the frame's deltaTime, and only positive lifetimes
				// expire.
				if (settings.Lifetime > 0f)
				{
					settings.Lifetime -= deltaTime;
					if (settings.Lifetime <= 0f)
					{
						toRemove.Add(widget);
					}
				}
			}
			foreach (GameObject remove in toRemove)
			{
				HighlightWidget(remove, false);
			}
			// All tutorial-timed sprites share the tutorial's highlight start, so they pulse
			// together.
			foreach (KeyValuePair<GameObject,HighlightDetails> pair in m_highlightedSprites)
			{
				GameObject widget = pair.Key;
				HighlightDetails settings = pair.Value;
				if (settings.Recursive)
				{
					BrightenSpritesRecursive(widget, TutorialBrighteningLevel(Time.time - ClientRealmTutorial.HighlightTimeStart));
				}
				else
				{
					BrightenSprite(widget, TutorialBrighteningLevel(Time.time - ClientRealmTutorial.HighlightTimeStart));
				}
			}
		}

		/// <summary>
		/// Sets overbright on the object's UIWidget; an object without one is left unchanged.
		/// </summary>
		private void BrightenSprite(GameObject go, float level)
		{
			UIWidget sprite = go.GetComponent<UIWidget>();
			if (sprite != null)
			{
				sprite.overbright = level;
			}
		}

		private void ProcessPendingHighlights()
		{
			// Only one pending button path is retried per frame: the key Keys.First() returns. It
			// stays queued until the highlight succeeds.
			if(m_pendingButtonPathHighlights.Count > 0)
			{
				string path = m_pendingButtonPathHighlights.Keys.First();
				if (TryHighlightButton(path, m_pendingButtonPathHighlights[path]))
				{
					m_pendingButtonPathHighlights.Remove(path);
				}
			}

			// Matching cells are collected and removed after the loop, because the pending
			// dictionary cannot change while it is enumerated.
			List<GridCell> toRemove = new List<GridCell>();
			foreach (KeyValuePair<GridCell, string> pair in m_pendingCellIconHighlights)
			{
				if (TryHighlightCellIconsOfType(pair.Key, pair.Value, true))
				{
					toRemove.Add(pair.Key);
				}
			}
			foreach (GridCell cell in toRemove)
			{
				m_pendingCellIconHighlights.Remove(cell);
			}

			// The pending pickup cell is highlighted as soon as it has at least one icon.
			if (m_pendingPickupHighlightCell != null)
			{
				if (m_gridCellIconLists.ContainsKey(m_pendingPickupHighlightCell) && m_gridCellIconLists[m_pendingPickupHighlightCell].Count > 0)
				{
					HighlightPickup(m_pendingPickupHighlightCell, true);
					m_pendingPickupHighlightCell = null;
				}
			}

			// A copy is iterated so that entries can be removed from m_pendingWidgetHighlights
			// inside the loop.
			Dictionary<GameObject, HighlightDetails> toCheck = new Dictionary<GameObject, HighlightDetails>(m_pendingWidgetHighlights);
			foreach (GameObject widget in toCheck.Keys)
			{
				// Widgets that are still inactive stay pending and are checked again next frame.
				if (widget.activeInHierarchy)
				{
					// Ensure tutorial button is enabled, otherwise it won't be considered pressable in the UI layer and thus won't highlight.
					// We could check the whitelist in some way here, but do it in tutorial instead to avoid confusion with 2 places to check.
					if (ClientRealmState.ClientRealmTutorial != null && ClientRealmState.ClientRealmTutorial.Enabled)
					{
						UIButton button = widget.GetComponent<UIButton>();
						if (button != null)
						{
							button.isEnabled = true;
						}
					}

					m_pendingWidgetHighlights.Remove(widget);
					if (!HighlightedWidgets.ContainsKey(widget))
					{
						HighlightedWidgets.Add(widget, toCheck[widget]);
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the cell info panel and highlight for the same selection without the enemy,
		/// pickup and options-panel handling of ChangeSelectionActual.
		/// </summary>
		public void OnItemReselected(SelectionItem selectionItem)
		{
			ClientGridCell cell = selectionItem != null ? selectionItem.Cell : null;
			if (cell != null)
			{
				GamePanelManager.CellInfoPanel.Setup(selectionItem);
				SelectionHighlight.Show(selectionItem);
			}
			else
			{
				GamePanelManager.CellInfoPanel.Hide(false);
				SelectionHighlight.Hide();
			}
		}

		/// <summary>
		/// Return true if the selection item should be allowed to change (it may not be if a panel needs dismissing first).
		/// </summary>
		public bool TryChangeSelection(SelectionItem selectionItem)
		{
			// A panel that cannot be auto-dismissed, or an options panel that refuses the new
			// cell, keeps the current selection.
			if (!GamePanelManager.CanAutoDismissPanel)
			{
				return false;
			}
			if (GamePanelManager.ActiveOptionsPanel != null && selectionItem != null && !GamePanelManager.ActiveOptionsPanel.ChangeSelectionAllowed(selectionItem.Cell))
			{
				return false;
			}

			// The map input was sometimes confused when the player dismisses panels by tapping the map/cell
			// It was also easy to tap the wrong cell the 1st time after dismissing a panel
			// So finger up handling was modified to request a dismiss on finger up, and a reselect if the same cell was hit
			// But GUI area requires new handling:
			// When a GUI area is clicked, we need to eat the next map finger up, or it will reselect the cell under the GUI icon (if relevant).
			// Detecting this on finger up leads to a delayed GUI response (laggy feel), so we just detect it on the next finger down
			if (m_clientRealmState.DismissNextFingerUp)
			{
				m_clientRealmState.DismissNextFingerUp = false;
				return false;
			}

			ChangeSelectionActual(selectionItem);
			return true;
		}

		/// <summary>
		/// forced marks a selection made while loading: resource pickups are not taken. It also
		/// forces an options panel refresh when an options panel is open for a different cell type.
		/// </summary>
		public void ChangeSelectionActual(SelectionItem selectionItem, bool forced = false)
		{
			ClientGridCell cell = selectionItem != null ? selectionItem.Cell : null;
			if (cell != null)
			{
				GamePanelManager.CellInfoPanel.Setup(selectionItem);
				SelectionHighlight.Show(selectionItem);

				if (cell.IsCompleteEnemyTower)
				{
					HandleEnemyTowerSelection(cell);
				}
				else if (cell.IsInvaderCamp || cell.IsRaiderCamp)
				{
					GamePanelManager.TryShowEnemyInvaderPanel(cell);
				}

				if (!forced) // ignore when loading
				{
					ClientRealmState.TryTakeResourcePickups(cell);
				}
			}
			else
			{
				GamePanelManager.CellInfoPanel.Hide(false);
				SelectionHighlight.Hide();
			}

			// Update neighbours bonus icons
			ShowNeighbourBonusIcons(cell);

			bool wasNotAlreadyOpen = cell != null && GamePanelManager.ActiveOptionsPanel != null && !(GamePanelManager.ActiveOptionsPanel.CellType == cell.CellType);
			SetSelectionOptionsPanel(cell, forced && wasNotAlreadyOpen);
		}

		/// <summary>
		/// Compares the new contributing cells with those that already have icons and rebuilds only
		/// when the sets differ. For example, previous {A, B} and new {A, B} changes nothing; new
		/// {A} leaves B unmatched and rebuilds; new {A, C} finds C missing and rebuilds.
		/// </summary>
		public void ShowNeighbourBonusIcons(ClientGridCell cell, GridCellType changeType = GridCellType.None, bool show = true)
		{
			// Icons are also suppressed until the contextual advisor has shown its neighbour bonus
			// advice.
			if (!show || (cell == null && changeType == GridCellType.None) || (ClientRealmState.ContextualAdvisor != null && !ClientRealmState.ContextualAdvisor.HasShownNeighbourBonusAdvice))
			{
				ClearNeighbourBonusIcons();
				return;
			}
			// Without an explicit type, the cell's own type is used.
			if (cell != null && changeType == GridCellType.None)
			{
				changeType = cell.CellType;
			}

			NeighbousBonusDetails details = new NeighbousBonusDetails(cell, changeType);
			if (details.BonusType != NeighboursBonusType.None)
			{
				// If the are already cells highlighted, we need to clear the highlighted icons if there are new or less cells
				bool changedCells = false;
				HashSet<ClientGridCell> lastContributingCells = new HashSet<ClientGridCell>(m_neighbourBonusIcons.Keys);
				foreach (ClientGridCell cellToCheck in details.ContributingNeighbours)
				{
					if (!lastContributingCells.Contains(cellToCheck))
					{
						changedCells = true;
						break;
					}
					else
					{
						lastContributingCells.Remove(cellToCheck);
					}
				}
				// Leftover entries mean some previous contributors no longer contribute.
				changedCells = changedCells || lastContributingCells.Count > 0; // We didn't remove all cells from the previous icons
				if (changedCells)
				{
					// Refresh icons
					ClearNeighbourBonusIcons();
					foreach (ClientGridCell cellToHighlight in details.ContributingNeighbours)
					{
						m_neighbourBonusIcons.Add(cellToHighlight, ShowCellBonusIcon(cellToHighlight, IconType.NeighbourBonus, false));
					}
				}
			}
			else
			{
				ClearNeighbourBonusIcons();
			}
		}

		/// <summary>
		/// Removes each neighbour-bonus icon through TryRemoveGridCellIcon so the cell lists stay
		/// consistent, then forgets them all.
		/// </summary>
		public void ClearNeighbourBonusIcons()
		{
			foreach (KeyValuePair<ClientGridCell, GridCellIcon> cellWithBonus in m_neighbourBonusIcons)
			{
				TryRemoveGridCellIcon(cellWithBonus.Key, IconType.NeighbourBonus);
			}
			m_neighbourBonusIcons.Clear();
		}

		/// <summary>
		/// True only when an options panel is active and reports an action icon on the cell.
		/// </summary>
		public bool CellHasOptionsIcon(GridCell cell)
		{
			return GamePanelManager.ActiveOptionsPanel != null && GamePanelManager.ActiveOptionsPanel.IsShowingActionIconOnCell(cell);
		}

		/// <summary>
		/// During the tutorial, both this method and OnGridCellClicked pass the cell's first icon
		/// type to the tutorial, and only this call's tutorial result is returned.
		/// </summary>
		public bool OnGridCellIconClicked(ClientGridCell cell, string typeName)
		{
			OnGridCellClicked(cell);
			if (m_clientRealmState.TutorialActive)
			{
				// The first icon in the cell's list stands for the whole cell.
				GridCellIcon icon = (cell != null && m_gridCellIconLists.ContainsKey(cell)) ? m_gridCellIconLists[cell].First() : null;
				if (icon != null)
				{
					return m_clientRealmState.ClientRealmTutorial.OnGridCellIconClicked(cell, icon.Type.ToString());
				}
			}
			return false;
		}

		/// <summary>
		/// Returns whether the active options panel handled the click; with no options panel it
		/// returns false.
		/// </summary>
		public bool OnGridCellClicked(ClientGridCell cell, GameObject button = null)
		{
			if (m_clientRealmState.TutorialActive)
			{
				GridCellIcon icon = (cell != null && m_gridCellIconLists.ContainsKey(cell)) ? m_gridCellIconLists[cell].First() : null;
				if (icon != null)
				{
					m_clientRealmState.ClientRealmTutorial.OnGridCellIconClicked(cell, icon.Type.ToString());
				}
			}
			return GamePanelManager.ActiveOptionsPanel != null && GamePanelManager.ActiveOptionsPanel.OnGridCellClicked(cell, button);
		}

		/// <summary>
		/// Runs every frame with the selected cell, and also after each selection change.
		/// </summary>
		private void SetSelectionOptionsPanel(ClientGridCell cell, bool forceRefresh = false)
		{
			SelectionOptionsPanel requiredPanel = null;
			// Locked cells and cells with an invader lock get no options panel. Otherwise the
			// first panel that can handle the cell wins, in the order construction, structure,
			// grazer.
			if (cell != null && cell.LockType == GridCellLockingType.Unlocked && !cell.HasInvaderLock)
			{
				if (GamePanelManager.ConstructionOptionsPanel.CanHandle(cell))
				{
					requiredPanel = GamePanelManager.ConstructionOptionsPanel;
				}
				else if (GamePanelManager.StructureOptionsPanel.CanHandle(cell))
				{
					requiredPanel = GamePanelManager.StructureOptionsPanel;
				}
				else if (GamePanelManager.GrazerOptionsPanel.CanHandle(cell))
				{
					requiredPanel = GamePanelManager.GrazerOptionsPanel;
				}
			}

			// Is there a modal panel that might be blocking this change?
			bool isAnyModalPanelShowing = GamePanelManager.HasActiveModalPanel && (GamePanelManager.ActivePanel.PanelType != GamePanelType.AdvisorPanel); // We ignore advisor panels, as when they are covering the selection options, the player can't relevantly select new tiles anyway
			// While a non-advisor modal is open, the panel is not swapped; only capabilities
			// invalid for the new cell are closed.
			if(isAnyModalPanelShowing && requiredPanel != null)
			{
				// We can't change the selection options while a modal panel is shown
				// But we can take any selection-dependent capability away that isn't available under the new cell type
				requiredPanel.CloseInvalidCapabilityMenuPanels(cell);
			}
			else
			{
				// Detect whether we need to swap in the required options panel for selection change
				bool haveSelectionPanel = GamePanelManager.ActiveOptionsPanel != null; // We have a selection options panel already showing
				bool differentCellState = (GamePanelManager.ActiveOptionsPanel != null) && (GamePanelManager.ActiveOptionsPanel.Cell != cell); // Cell state is different to that of selection options panel currently relevant
				bool differentCellType = haveSelectionPanel && (requiredPanel == GamePanelManager.ActiveOptionsPanel) && (cell != null && (cell.CellType != GamePanelManager.ActiveOptionsPanel.CellType)); // Cell type of currently-valid options panel won't allow a pure capability display update
				bool differentIceType = haveSelectionPanel && (requiredPanel == GamePanelManager.ActiveOptionsPanel) &&
					(cell != null && (cell.IsBreakableIce != GamePanelManager.ActiveOptionsPanel.IsBreakableIce ||
					cell.HasWater != GamePanelManager.ActiveOptionsPanel.HasWater)); // Needed for refreshing tab buttons for water bucket show/hide
				bool differentConnectedType = haveSelectionPanel && (requiredPanel == GamePanelManager.ActiveOptionsPanel) &&
					(cell != null && cell.HasConnectedPathNeighbours != GamePanelManager.ActiveOptionsPanel.IsConnected); // Only track this if we have any differing states between connecteds / non-connected. Otherwise we break the connected grey out when changing 1 connected to another.

				if(GamePanelManager.ActiveOptionsPanel != null && GamePanelManager.ConstructionPopupActive)
				{
					if (GamePanelManager.ConstructionPopupPanel.CellType == GridCellType.Path || GamePanelManager.ConstructionPopupPanel.CellType == GridCellType.Bridge)
					{
						differentConnectedType = false; // We don't want to re-initalise the selection panel and pathbuilder if the selection state has changed
					}
				}

				// A refresh is needed when the required panel differs, or when the same panel
				// shows a different cell, cell type, ice or water state, or path connection.
				bool requireSelectionPanelRefresh = (requiredPanel != GamePanelManager.ActiveOptionsPanel) || differentCellState || differentCellType || differentIceType || differentConnectedType;
				// When a modal is showing and no panel is required, the existing options panel is
				// hidden and no new one is shown.
				if (forceRefresh || requireSelectionPanelRefresh || (haveSelectionPanel && isAnyModalPanelShowing))
				{
					if (haveSelectionPanel)
					{
						GamePanelManager.ActiveOptionsPanel.Hide(false);
						GamePanelManager.ActiveOptionsPanel = null;

						SelectionHighlight.EnableInfoHeightLevels(false);
					}

					// Show required panel if active panel is either required panel or is null
					if (requiredPanel != null && !isAnyModalPanelShowing)
					{
						requiredPanel.SetupAndShow(cell);
						GamePanelManager.ActiveOptionsPanel = requiredPanel;
					}
				}
			}
		}

		public Vector2 GridCellIconDimensions
		{
			get { return new Vector2(ClientRealm.RealmUISettings.GridCellIconPrefab.GetComponent<UISprite>().drawingDimensions.x, ClientRealm.RealmUISettings.GridCellIconPrefab.GetComponent<UISprite>().drawingDimensions.y); }
		}

		/// <summary>
		/// Only tutorial-timed sprites count; widgets in HighlightedWidgets do not.
		/// </summary>
		public bool IsIconHighlighted(GameObject iconObj)
		{
			return m_highlightedSprites.ContainsKey(iconObj);
		}

		/// <summary>
		/// Returns the first cell holding an icon with this ID, or null for an empty ID or no
		/// match.
		/// </summary>
		public GridCell HighlightedIconCell(string iconID)
		{
			if (!string.IsNullOrEmpty(iconID))
			{
				foreach (KeyValuePair<GridCell, List<GridCellIcon>> pair in m_gridCellIconLists)
				{
					foreach (GridCellIcon icon in pair.Value)
					{
						if (icon.ID == iconID)
						{
							return pair.Key;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Switching off ignores iconType, resets and clears every tutorial-timed sprite, and drops
		/// the cell's pending request. Switching on with a null cell highlights matching icons on
		/// all cells.
		/// </summary>
		public bool TryHighlightCellIconsOfType(GridCell cell, string iconType, bool highlight)
		{
			if (!highlight)
			{
				foreach (KeyValuePair<GameObject,HighlightDetails> pair in m_highlightedSprites)
				{
					GameObject widget = pair.Key;
					HighlightDetails settings = pair.Value;
					if (settings.Recursive)
					{
						BrightenSpritesRecursive(widget, 0);
					}
					else
					{
						BrightenSprite(widget, 0);
					}
				}
				if (cell != null && m_pendingCellIconHighlights.ContainsKey(cell))
				{
					m_pendingCellIconHighlights.Remove(cell);
				}
				m_highlightedSprites.Clear();
				return true;
			}
			else
			{
				// Icons are matched by their IconType name, not their ID.
				bool found = false;
				if (cell == null)
				{
					// Highlight any cell
					foreach (KeyValuePair<GridCell, List<GridCellIcon>> pair in m_gridCellIconLists)
					{
						foreach (GridCellIcon icon in pair.Value)
						{
							if (icon.Type.ToString() == iconType)
							{
								HighlightSprite(icon.GameObject, true);
								found = true; // Don't break; highlight all matching
							}
						}
					}
				}
				else if (m_gridCellIconLists.ContainsKey(cell))
				{
					List<GridCellIcon> gridIcons = m_gridCellIconLists.ContainsKey(cell) ? m_gridCellIconLists[cell] : null;
					if (gridIcons != null)
					{
						// Use a copy of the icons, in case highlight affects the gridIcons list (like per capability icon in construction options panel)
						List<GridCellIcon> checkedIcons = new List<GridCellIcon>(gridIcons);
						foreach (GridCellIcon icon in checkedIcons)
						{
							if (icon.Type.ToString() == iconType)
							{
								HighlightSprite(icon.GameObject, true);
								found = true; // Don't break; highlight all matching
							}
						}
					}
				}

				// Couldn't find displayed grid icon - wait for server to show - check later
				if (!found && cell != null && !m_pendingCellIconHighlights.ContainsKey(cell))
				{
					// A specific cell with no matching icon is queued once for retry. A null cell
					// is never queued.
					m_pendingCellIconHighlights.Add(cell, iconType);
				}

				return found;
			}
		}

		/// <summary>
		/// Returns the tower's existing plate if one with this region's ID is already shown.
		/// </summary>
		public GridCellIcon ShowRegionIconPlate(ClientGridCell towerCell, int regionIndex)
		{
			if (!m_gridCellIconLists.ContainsKey(towerCell))
			{
				m_gridCellIconLists.Add(towerCell, new List<GridCellIcon>());
			}
			// Region plate icon types are consecutive, so index 0 gives RegionPlateGrasswell.
			IconType iconType = IconType.RegionPlateGrasswell + regionIndex; // Icon types for region icons go in sequence
			string ID = iconType.ToString();
			List<GridCellIcon> list = m_gridCellIconLists[towerCell];

			foreach (GridCellIcon icon in list)
			{
				if (icon.ID == ID)
				{
					return icon;
				}
			}

			// The string key uses regionIndex + 2; index 0 looks up "Region2_Name".
			string regionName = LanguageManager.GetLocalizedString("Region" + (regionIndex + 2) + "_Name"); // Region progress index + 1 = structure index - need the region grid progress index to get the constant settings on the structure type
			RegionPlateGridCellIcon regionPlate = new RegionPlateGridCellIcon(m_clientRealmState, m_gridCellIconsPanel, ClientRealm.RealmUISettings.RegionPlateGridCellIconPrefab, towerCell, ID, iconType, regionName);
			list.Add(regionPlate);
			return regionPlate;
		}

		/// <summary>
		/// The sprite name doubles as the icon ID, so a second call for the same type on a cell
		/// updates the existing icon.
		/// </summary>
		public GridCellIcon ShowCellActionIcon(ClientGridCell cell, IconType iconType)
		{
			return ShowGridCellIcon(cell, Vector3.zero, IconTypeInfo.GetIconSpriteName(iconType), iconType, Color.white, Vector3.one, true, 0, true, false);
		}

		public GridCellIcon ShowCellBonusIcon(ClientGridCell cell, IconType iconType, bool circularFrame)
		{
			return ShowGridCellIcon(cell, Vector3.zero, IconTypeInfo.GetIconSpriteName(iconType), iconType, Color.white, Vector3.one, circularFrame, 0, false, false);
		}

		/// <summary>
		/// An icon with the same ID on the cell is updated in place instead of duplicated.
		/// interactive turns both the click handler and the collider on or off.
		/// </summary>
		public GridCellIcon ShowGridCellIcon(ClientGridCell cell, Vector2 offset, string id, IconType sprite, Color colour, Vector3 scale, bool circularFrame = true, float angle = 0, bool interactive = false, bool handlePress = true)
		{
			// The small-screen factor is applied on every call, to new and existing icons alike.
			if (Client.IsSmallScreen)
			{
				scale *= Client.DisplaySettings.SmallScreenSettings.CellIconScale;
			}

			GridCellIcon icon = GetCellActionIcon(cell, id);
			if (icon != null)
			{
				// Already exists, just update settings instead of creating
				icon.Offset = offset;
				icon.Colour = colour;
				icon.Scale = scale;
				icon.Angle = angle;
				icon.ShowCircleFrame = circularFrame;
			}
			else
			{
				icon = new GridCellIcon(m_clientRealmState, m_gridCellIconsPanel, ClientRealm.RealmUISettings.GridCellIconPrefab, cell, offset, id, sprite, colour, scale, circularFrame, angle, interactive);
				AddCellIcon(cell, icon);
			}

			// handlePress decides whether IsButtonDisabled treats this icon as a press-handling
			// button.
			UIButtonClick button = icon.GameObject.GetComponent<UIButtonClick>();
			if (button != null)
			{
				button.enabled = interactive;
				button.HandlePress = handlePress;
			}

			BoxCollider collider = icon.GameObject.GetComponent<BoxCollider>();
			if (collider != null)
			{
				collider.enabled = interactive;
			}
			return icon;
		}

		/// <summary>
		/// Returns the removed icon, or null if the cell has none with this ID.
		/// </summary>
		public GridCellIcon TryRemoveGridCellIcon(ClientGridCell cell, string id, out bool wasHighlighted)
		{
			wasHighlighted = false;
			GridCellIcon icon = GetCellActionIcon(cell, id);

			if (icon == null)
			{
				return null;
			}

			// Removing a highlighted icon clears every tutorial-timed sprite through
			// HighlightPickup.
			if (m_highlightedSprites.ContainsKey(icon.GameObject))
			{
				HighlightPickup(cell, false);
				wasHighlighted = true;
			}
			icon.Destroy();

			List<GridCellIcon> icons = m_gridCellIconLists[cell];
			// The top-priority type is read before removal. If the removed icon had that type,
			// every remaining icon is reactivated, including any hidden by
			// HideGridCellIconsExcept.
			IconType lastMainIconType = GetPriorityCellIconType(cell);
			icons.Remove(icon);

			// Make sure just new main display icon is not disabled
			if (icon.Type == lastMainIconType)
			{
				foreach (GridCellIcon listIcon in icons)
				{
					NGUITools.SetActive(listIcon.GameObject, true);
				}
			}

			return icon;
		}

		/// <summary>
		/// Deactivates every other icon on the cell; removing the top-priority icon later
		/// reactivates them.
		/// </summary>
		public void HideGridCellIconsExcept(GridCell cell, string id)
		{
			if (m_gridCellIconLists.ContainsKey(cell))
			{
				List<GridCellIcon> icons = m_gridCellIconLists[cell];
				foreach (GridCellIcon icon in icons)
				{
					if (icon.ID != id)
					{
						NGUITools.SetActive(icon.GameObject, false);
					}
				}
			}
		}

		/// <summary>
		/// Icons created through ShowCellActionIcon or ShowCellBonusIcon use the sprite name as ID,
		/// so they are removed through the same name here.
		/// </summary>
		private GridCellIcon TryRemoveGridCellIcon(ClientGridCell cell, IconType iconType)
		{
			bool wasHighlighted;
			return TryRemoveGridCellIcon(cell, IconTypeInfo.GetIconSpriteName(iconType), out wasHighlighted);
		}

		public GridCellIcon TryRemoveGridCellIcon(ClientGridCell cell, string id)
		{
			bool wasHighlighted;
			return TryRemoveGridCellIcon(cell, id, out wasHighlighted);
		}

		public GridCellIcon TryRemoveGridCellIcon(GridCellIcon icon)
		{
			bool wasHighlighted;
			return TryRemoveGridCellIcon(icon.Cell, icon.ID, out wasHighlighted);
		}

		/// <summary>
		/// With HeightLevelsVisiblePanel set, closing the construction options panel turns height
		/// levels off.
		/// </summary>
		public void OnPanelHidden(GamePanel panel)
		{
			if (ClientRealm.RealmUISettings != null && ClientRealm.RealmUISettings.HeightLevelsVisiblePanel && panel.PanelType == GamePanelType.ConstructionOptionsPanel)
			{
				SelectionHighlight.EnableInfoHeightLevels(false);
			}
		}

		/// <summary>
		/// Without HeightLevelsVisiblePanel, height levels come on when the construction options
		/// panel opens on a tab whose name contains "ConstructionTab". FrameStepUpdate sets them
		/// again every frame from ShowCellHeights.
		/// </summary>
		public void OnPanelShowing(GamePanel panel)
		{
			if (ClientRealm.RealmUISettings != null && !ClientRealm.RealmUISettings.HeightLevelsVisiblePanel && panel.PanelType == GamePanelType.ConstructionOptionsPanel && GamePanelManager.ConstructionOptionsPanel.GetActiveTabName().Contains("ConstructionTab"))
			{
				SelectionHighlight.EnableInfoHeightLevels(true);
			}
		}

		/// <summary>
		/// Pans to the tutorial focus cell, using 1 for both the speed and zoom arguments, only
		/// while the camera is controllable.
		/// </summary>
		public void OnAdvicePanelFocus()
		{
			if (m_clientRealmState.CameraControllable)
			{
				ClientGridCell cell = m_clientRealmState.TutorialFocusCell as ClientGridCell;
				if (cell != null)
				{
					m_clientRealmState.TryPanCamera(cell.Position, 1f, 1f);
				}
			}
		}

		/// <summary>
		/// An empty ID returns the cell's first icon; no list or no match returns null.
		/// </summary>
		public GridCellIcon GetCellActionIcon(GridCell cell, string iconID = "")
		{
			if (m_gridCellIconLists.ContainsKey(cell))
			{
				foreach (GridCellIcon icon in m_gridCellIconLists[cell])
				{
					if (string.IsNullOrEmpty(iconID) || icon.ID == iconID)
					{
						return icon;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the existing blocked-water icon for the cell if there is one, so calling this
		/// every frame creates each icon only once.
		/// </summary>
		private GridCellIcon ShowBlockedWaterSource(ClientGridCell sourceCell)
		{
			if (!m_gridCellIconLists.ContainsKey(sourceCell))
				m_gridCellIconLists.Add(sourceCell, new List<GridCellIcon>());

			string ID = IconType.WaterSourcesBlocked.ToString();
			List<GridCellIcon> icons = m_gridCellIconLists[sourceCell];
			foreach (GridCellIcon icon in icons)
			{
				if (icon.ID == ID)
				{
					return icon;
				}
			}

			BlockedWaterSourceGridCellIcon blockedWaterIcon = new BlockedWaterSourceGridCellIcon(m_clientRealmState, m_gridCellIconsPanel, ClientRealm.RealmUISettings.WaterSourceBlockedGridCellIconPrefab, sourceCell, ID, IconType.WaterSourcesBlocked);
			icons.Add(blockedWaterIcon);

			// Also tracked in m_blockedWaterSourceIcons so UpdateCellIcons can remove it when the
			// source is no longer blocked.
			m_blockedWaterSourceIcons.Add(blockedWaterIcon);

			return blockedWaterIcon;
		}


		#region Multiple Cell Icon Management
		/// <summary>
		/// Creates the cell's list on first use and ignores an icon that is already listed.
		/// </summary>
		private void AddCellIcon(GridCell cell, GridCellIcon icon)
		{
			if (!m_gridCellIconLists.ContainsKey(cell))
			{
				m_gridCellIconLists.Add(cell, new List<GridCellIcon>());
			}
			if (!m_gridCellIconLists[cell].Contains(icon))
			{
				m_gridCellIconLists[cell].Add(icon);
			}
		}

		/// <summary>
		/// Returns the type with the highest positive priority. For example, priorities 3 and 5
		/// give the type with 5; if none is above 0, or the cell has no list, it returns
		/// IconType.None.
		/// </summary>
		private IconType GetPriorityCellIconType(GridCell cell)
		{
			// Work out cell type to display
			IconType type = IconType.None;
			if (m_gridCellIconLists.ContainsKey(cell))
			{
				int priority = 0;
				foreach (GridCellIcon icon in m_gridCellIconLists[cell])
				{
					int possiblePriority = IconTypeInfo.GridCellIconPriority(icon.Type);
					if (possiblePriority > priority)
					{
						priority = possiblePriority;
						type = icon.Type;
					}
				}
			}
			return type;
		}
		#endregion

		//================================================
		private void EnableInfoHeightLevels(bool enable)
		{
			// Guards against a missing selection highlight, since this runs every frame.
			if (SelectionHighlight != null)
			{
				SelectionHighlight.EnableInfoHeightLevels(enable);
			}
		}
	}
}
